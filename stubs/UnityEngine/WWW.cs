// Engine stand-in: WWW (real HTTP through HttpClient, run in the background and polled by
// coroutines; file:// and local paths read from disk) and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient s_client = new HttpClient(new HttpClientHandler
        {
            AutomaticDecompression = DecompressionMethods.None,
            UseCookies = false,
            AllowAutoRedirect = true,
        })
        { Timeout = Timeout.InfiniteTimeSpan };

        readonly CancellationTokenSource m_cts = new CancellationTokenSource();
        volatile bool m_done;
        string m_error;
        byte[] m_bytes = new byte[0];
        Dictionary<string, string> m_headers = new Dictionary<string, string>();
        long m_total = -1;
        long m_received;
        AssetBundle m_bundle;
        readonly string m_url;

        public WWW(string url) : this(url, (byte[])null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_url = url ?? string.Empty;
            if (IsLocal(m_url))
            {
                ReadFile();
                return;
            }
            HttpRequestMessage req;
            try
            {
                req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, m_url);
            }
            catch (Exception e)
            {
                m_error = e.Message;
                m_done = true;
                return;
            }
            string contentType = "application/x-www-form-urlencoded";
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> h in headers)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) { contentType = h.Value; continue; }
                    if (string.Equals(h.Key, "Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                    req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            if (postData != null)
            {
                req.Content = new ByteArrayContent(postData);
                req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            CancellationToken token = m_cts.Token;
            Task.Run(() => Send(req, token));
        }

        static bool IsLocal(string url)
        {
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return true;
            return url.IndexOf("://", StringComparison.Ordinal) < 0 && Path.IsPathRooted(url);
        }

        void ReadFile()
        {
            string path = m_url;
            try
            {
                if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) path = new Uri(path).LocalPath;
                m_bytes = File.ReadAllBytes(path);
                m_received = m_total = m_bytes.Length;
            }
            catch (Exception)
            {
                m_error = "Couldn't open file " + path;
            }
            m_done = true;
        }

        async Task Send(HttpRequestMessage req, CancellationToken token)
        {
            try
            {
                using (HttpResponseMessage resp = await s_client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                {
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers)
                        headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers)
                        headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    headers["STATUS"] = string.Format("HTTP/{0}.{1} {2} {3}", resp.Version.Major, resp.Version.Minor, (int)resp.StatusCode, resp.ReasonPhrase);
                    m_headers = headers;
                    m_total = resp.Content.Headers.ContentLength ?? -1;
                    MemoryStream ms = new MemoryStream();
                    using (Stream s = await resp.Content.ReadAsStreamAsync(token).ConfigureAwait(false))
                    {
                        byte[] buf = new byte[16384];
                        int n;
                        while ((n = await s.ReadAsync(buf, 0, buf.Length, token).ConfigureAwait(false)) > 0)
                        {
                            ms.Write(buf, 0, n);
                            Interlocked.Add(ref m_received, n);
                        }
                    }
                    m_bytes = ms.ToArray();
                    if (!resp.IsSuccessStatusCode)
                        m_error = string.Format("{0} {1}", (int)resp.StatusCode, resp.ReasonPhrase);
                }
            }
            catch (OperationCanceledException)
            {
                m_error = "aborted";
            }
            catch (Exception e)
            {
                Exception inner = e;
                while (inner.InnerException != null) inner = inner.InnerException;
                m_error = inner.Message;
            }
            finally
            {
                req.Dispose();
                m_done = true;
            }
        }

        public bool isDone { get { return m_done; } }

        public float progress
        {
            get
            {
                if (m_done) return 1f;
                long total = m_total, received = Interlocked.Read(ref m_received);
                if (total <= 0) return 0f;
                return Math.Min(0.99f, (float)received / total);
            }
        }

        public string error { get { return m_done ? m_error : null; } }

        public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }

        // Keys upper-case as Unity gives them ("CONTENT-TYPE", "SERVER-TIME"), plus "STATUS".
        public Dictionary<string, string> responseHeaders
        {
            get { return m_done ? m_headers : new Dictionary<string, string>(); }
        }

        // A blank bundle once the download succeeded.
        public AssetBundle assetBundle
        {
            get
            {
                if (!m_done || m_error != null) return null;
                if (m_bundle == null) m_bundle = new AssetBundle(m_url);
                return m_bundle;
            }
        }

        /// <summary>
        /// After a successful download this gives a new blank 4 by 4 texture and never reads the
        /// downloaded bytes. Unity decodes the downloaded JPG or PNG data into the texture.
        /// </summary>
        public Texture2D texture { get { return m_done && m_error == null ? new Texture2D(4, 4) : null; } }
        public Texture2D textureNonReadable { get { return texture; } }

        public void Dispose()
        {
            if (!m_done)
            {
                try { m_cts.Cancel(); } catch (ObjectDisposedException) { }
            }
        }

        // Downloads as a plain WWW; the version and CRC are not checked here.
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc = 0)
        {
            return new WWW(url);
        }

        public static string EscapeURL(string s)
        {
            if (s == null) return null;
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }

        public static string UnEscapeURL(string s)
        {
            if (s == null) return null;
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }
    }

    // A form-urlencoded body (field order kept).
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> kv in m_fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(WWW.EscapeURL(kv.Key)).Append('=').Append(WWW.EscapeURL(kv.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
