// Stand-in for the game's battle server process: `dotnet run --project stubs/BattleServer [-- port]`; the port is
// the setting EVVIDOR_BATTLE_PORT (7001 by default) unless given. Runs until stdin ends, Ctrl+C or SIGTERM.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace EvviDor.Stubs.Battle
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 && int.TryParse(args[0], out int p) ? p : BattleServer.PortSetting();
            var server = new BattleServer();
            server.Start(port);
            var done = new ManualResetEventSlim();
            System.Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            // With stdin redirected from nothing, stdin never ends the server: only a signal does.
            if (!System.Console.IsInputRedirected)
                new Thread(() => { while (System.Console.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
            using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, ctx => { ctx.Cancel = true; done.Set(); });
            done.Wait();
            server.Stop();
            return 0;
        }
    }
}
