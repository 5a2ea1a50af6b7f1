// Stands in for the game's server: the start. It serves on 127.0.0.1 until Ctrl+C. Settings (environment):
// GARROVIO_SERVER_PORT (default 8143, the Player's default GARROVIO_SERVER), GARROVIO_SERVER_VERSION (the
// version it answers; default "1.0", the System scene's SystemVersion), GARROVIO_SERVER_DATA (the file where
// the players are kept; default ~/.garrovio-server.json).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = int.Parse(Environment.GetEnvironmentVariable("GARROVIO_SERVER_PORT") ?? "8143");
            string version = Environment.GetEnvironmentVariable("GARROVIO_SERVER_VERSION") ?? "1.0";
            string data = Environment.GetEnvironmentVariable("GARROVIO_SERVER_DATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".garrovio-server.json");
            using (ManualResetEventSlim stop = new ManualResetEventSlim())
            using (Server server = new Server(port, version, data, Console.Out))
            using (PosixSignalRegistration term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); }))
            {
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                server.Start();
                Console.WriteLine("[server] game server stand-in on {0}, version {1}, {2} players kept in {3}",
                    server.Address, version, server.PlayerCount, data);
                stop.Wait();
            }
            return 0;
        }
    }
}
