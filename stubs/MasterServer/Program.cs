// Stand-in for the game's master server process: listens on 127.0.0.1 at EVVIDOR_MASTER_PORT (default 7000) until
// Ctrl+C.
using System;
using System.Threading;

namespace EvviDor.Stubs
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port;
            if (!int.TryParse(Environment.GetEnvironmentVariable("EVVIDOR_MASTER_PORT"), out port))
                port = 7000;
            var server = new MasterServer();
            server.Start(port);
            Console.WriteLine("master server listening on 127.0.0.1:" + server.Port + " (Ctrl+C stops it)");
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
        }
    }
}
