// Game server stand-in: answers each request path with the JSON document kept for it under data/.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
    public class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string dataDir;
        // The one piece of state: a new player until /users/update brings tutorial_finish.
        public bool Registered;
        // A player level for the preset data other than the file's (0: keep the file's), set by tests.
        public int UserLevel;

        public int Port { get; }

        public Server(int port, string dataDir = null)
        {
            Port = port;
            this.dataDir = dataDir ?? Path.Combine(AppContext.BaseDirectory, "data");
            listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        public static int FreePort()
        {
            var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public Server Start()
        {
            listener.Start();
            Task.Run(Loop);
            return this;
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); } catch { return; }
                try { Answer(ctx); } catch (Exception e) { Console.Error.WriteLine(e); }
                finally { try { ctx.Response.Close(); } catch { } }
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            var path = ctx.Request.Url.AbsolutePath;
            string form = "";
            if (ctx.Request.HasEntityBody)
                using (var r = new StreamReader(ctx.Request.InputStream)) form = r.ReadToEnd();
            Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + (form.Length > 0 ? " " + form : ""));
            var res = ctx.Response;
            res.AddHeader("SERVER-TIME", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
            if (path.EndsWith(".unity3d") || path.StartsWith("/devbundle/"))
            {
                Write(ctx, new byte[16], "application/octet-stream");
                return;
            }
            var file = Path.Combine(dataDir, path.Trim('/').TrimEnd('/'));
            // A file `<name>@<key>=<value>.json` answers instead when the query or form carries that pair.
            foreach (var pair in (ctx.Request.Url.Query.TrimStart('?') + "&" + form).Split('&'))
                if (pair.Contains('=') && !pair.Contains('/') && File.Exists(file + "@" + pair + ".json")) { file += "@" + pair; break; }
            // A file `<from>-<to>.json` answers for a number in that range that has none of its own.
            if (!File.Exists(file) && !File.Exists(file + ".json") && long.TryParse(Path.GetFileNameWithoutExtension(path), out var id) && Directory.Exists(Path.GetDirectoryName(file)))
                foreach (var f in Directory.GetFiles(Path.GetDirectoryName(file), "*-*.json"))
                {
                    var range = Path.GetFileNameWithoutExtension(f).Split('-');
                    if (range.Length == 2 && long.TryParse(range[0], out var from) && long.TryParse(range[1], out var to) && from <= id && id <= to) file = f;
                }
            if (!File.Exists(file)) file += ".json";
            if (!File.Exists(file))
            {
                res.StatusCode = 404;
                Write(ctx, Encoding.UTF8.GetBytes("{}"), "application/json");
                return;
            }
            if (path.TrimEnd('/') == "/users/update" && form.Contains("tutorial_finish"))
                Registered = true;
            var text = File.ReadAllText(file);
            if (path.StartsWith("/users/preset_data"))
            {
                var doc = JsonNode.Parse(text);
                doc["data"]["user"]["game_status"] = Registered ? 2 : 0;
                if (UserLevel > 0) doc["data"]["user"]["level"] = UserLevel;
                doc["data"]["consts"]["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                // AP counts as last updated when the preset is served, so it recovers from there.
                doc["data"]["user"]["int_ap_updated_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                // The player logs in as the preset is served (the own user page's last login).
                doc["data"]["user"]["updated_at_i"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                text = doc.ToJsonString();
            }
            // A message's negative created_at or helped_at counts seconds before now (the guild
            // field animates only attacks under a minute old, a help call is open three minutes).
            if (path.StartsWith("/users/messages") && text.Contains("_at\": -"))
            {
                var doc = JsonNode.Parse(text);
                foreach (var kv in doc["data"]["messages"].AsObject())
                    foreach (var m in kv.Value.AsArray())
                        foreach (var key in new[] { "created_at", "helped_at" })
                            if (m[key] != null && (long)m[key] < 0)
                                m[key] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (long)m[key];
                text = doc.ToJsonString();
            }
            Write(ctx, Encoding.UTF8.GetBytes(text), "application/json");
        }

        static void Write(HttpListenerContext ctx, byte[] body, string type)
        {
            var res = ctx.Response;
            res.ContentType = type;
            if ((ctx.Request.Headers["Accept-Encoding"] ?? "").Contains("gzip"))
            {
                var ms = new MemoryStream();
                using (var gz = new GZipStream(ms, CompressionLevel.Fastest, true)) gz.Write(body, 0, body.Length);
                body = ms.ToArray();
                res.AddHeader("Content-Encoding", "gzip");
            }
            res.ContentLength64 = body.Length;
            res.OutputStream.Write(body, 0, body.Length);
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
