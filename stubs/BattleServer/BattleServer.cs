// Stand-in for the game's battle server: listens on 127.0.0.1, reads each client's frames on its own thread and
// runs the battle on one loop thread (every connect, message, disconnect and tick in turn), so the battle state
// needs no locks.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EvviDor.Shared.Config;

namespace EvviDor.Stubs.Battle
{
    public sealed class BattleServer
    {
        /// <summary>Positions go out at this rate (ticks per second).</summary>
        public const int TickRate = 20;
        /// <summary>The time goes out every this many ticks.</summary>
        public const int TimeEveryTicks = 5;

        readonly BlockingCollection<Action> _events = new BlockingCollection<Action>();
        readonly List<Connection> _connections = new List<Connection>();
        readonly Stopwatch _clock = Stopwatch.StartNew();
        readonly Action<string> _log;
        TcpListener _listener;
        Thread _acceptThread, _loopThread;
        volatile bool _running;

        public Battle battle { get; }
        public int port { get; private set; }

        public BattleServer(Action<string> log = null)
        {
            _log = log ?? (line => System.Console.WriteLine("[BattleServer] " + line));
            battle = new Battle(() => (float)_clock.Elapsed.TotalSeconds, _log);
        }

        /// <summary>The port from the setting EVVIDOR_BATTLE_PORT, 7001 by default.</summary>
        public static int PortSetting()
        {
            var s = Environment.GetEnvironmentVariable("EVVIDOR_BATTLE_PORT");
            return int.TryParse(s, out int p) && p >= 0 && p <= 65535 ? p : 7001;
        }

        /// <summary>Listens on 127.0.0.1:port (0: any free port) and returns the port listened on.</summary>
        public int Start(int port)
        {
            if (_running)
                throw new InvalidOperationException("battle server already started");
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            this.port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _running = true;
            _loopThread = new Thread(Loop) { IsBackground = true, Name = "BattleServer loop" };
            _loopThread.Start();
            _acceptThread = new Thread(Accept) { IsBackground = true, Name = "BattleServer accept" };
            _acceptThread.Start();
            _log("listening on 127.0.0.1:" + this.port);
            return this.port;
        }

        /// <summary>Stops listening, closes every connection and ends the threads.</summary>
        public void Stop()
        {
            if (!_running)
                return;
            _running = false;
            try { _listener.Stop(); } catch (Exception) { }
            _acceptThread?.Join(2000);
            _events.Add(() => { });
            _loopThread?.Join(2000);
            lock (_connections)
            {
                foreach (var c in _connections)
                    c.Close();
                _connections.Clear();
            }
            _log("stopped");
        }

        /// <summary>Runs an action on the loop thread (for example Battle.SetSeat from a test or the room).</summary>
        public void Post(Action action) => _events.Add(action);

        void Accept()
        {
            while (_running)
            {
                TcpClient tcp;
                try
                {
                    tcp = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    break;
                }
                var conn = new Connection(tcp);
                lock (_connections)
                    _connections.Add(conn);
                _events.Add(() => battle.OnConnect(conn));
                new Thread(() => conn.Run(
                    (c, type, body) => _events.Add(() =>
                    {
                        if (type == SeatsMsgType)
                            ReadSeats(c, body);
                        else
                            battle.OnMessage(c, type, body);
                    }),
                    c =>
                    {
                        lock (_connections)
                            _connections.Remove(c);
                        _events.Add(() => battle.OnDisconnect(c));
                    })) { IsBackground = true, Name = "BattleServer " + conn }.Start();
            }
        }

        /// <summary>The messages of the master server's link (stubs/MasterServer/Team.cs SendSeats): a room's seats, and the
        /// battle's standing sent back at its end.</summary>
        public const short SeatsMsgType = 2001, StandingMsgType = 2002;

        /// <summary>i32 roomId, pu count × {i32 uid, i32 role, i32 skin, str name}: each player's seat for when it joins;
        /// the link gets the standing at the end. Each room is one team of the battle: its first room team 1, its
        /// second team 2, a later room (no such team in Configs/TeamConfig) team 0.</summary>
        void ReadSeats(Connection master, byte[] body)
        {
            var reader = new UnityEngine.Networking.NetworkReader(body);
            int roomId = reader.ReadInt32();
            if (!battle.masters.Contains(master))
                battle.masters.Add(master);
            int team = battle.masters.IndexOf(master) + 1;
            sbyte teamId = (sbyte)(TeamConfig.FindTeam(team) != null ? team : 0);
            for (uint n = reader.ReadPackedUInt32(); n > 0; n--)
            {
                int uid = reader.ReadInt32();
                var seat = new Seat { roleId = reader.ReadInt32(), skinId = reader.ReadInt32(), name = reader.ReadString(), teamId = teamId };
                battle.SetSeat(uid, seat);
                _log($"room {roomId}: seat uid={uid} role={seat.roleId} skin={seat.skinId} team={seat.teamId} name={seat.name}");
            }
        }

        void Loop()
        {
            double tickLength = 1.0 / TickRate;
            double nextTick = _clock.Elapsed.TotalSeconds + tickLength;
            while (_running)
            {
                double now = _clock.Elapsed.TotalSeconds;
                if (now >= nextTick)
                {
                    Run(() => battle.Tick(TimeEveryTicks));
                    nextTick += tickLength;
                    if (nextTick < now)
                        nextTick = now + tickLength;
                    continue;
                }
                if (_events.TryTake(out var action, (int)Math.Ceiling((nextTick - now) * 1000)))
                    Run(action);
            }
        }

        void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                _log("error: " + e);
            }
        }
    }
}
