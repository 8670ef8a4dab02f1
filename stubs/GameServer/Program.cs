// Game server stand-in: `dotnet run --project stubs/GameServer [--port N]` serves http://localhost:3000 by default.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 3000, level = 0;
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--urls") port = new Uri(args[i + 1]).Port;
                else if (args[i] == "--level") level = int.Parse(args[i + 1]);
            using (new Server(port) { UserLevel = level }.Start())
            {
                Console.WriteLine("Game server stand-in on http://localhost:" + port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
