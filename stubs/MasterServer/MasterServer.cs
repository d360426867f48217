// Stand-in for the game's master server: a TCP listener on 127.0.0.1 speaking the client's MsgPacker framing with the
// Fennono messages. It keeps its state in memory (accounts, tokens, verify codes, the server list, who is online) and
// computes every answer from that state and the request. Each reply goes back under the request's opcode.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Google.Protobuf;
using Fennono;

namespace EvviDor.Stubs
{
    public class MasterServer
    {
        private class VerifyCode
        {
            public string code;
            public DateTime sentAt;
        }

        /// How long a verify code stays valid, and how soon the same mobile may ask for another.
        public TimeSpan codeLifetime = TimeSpan.FromMinutes(5);
        public TimeSpan resendInterval = TimeSpan.FromSeconds(60);

        /// The game servers that ServerList offers; Start fills in this server's own address and port.
        public readonly List<ServerInfo> servers = new List<ServerInfo>
        {
            new ServerInfo { Id = 1, Name = "1区", Status = ServerInfo.Types.EServerStatus.Idle },
            new ServerInfo { Id = 2, Name = "2区", Status = ServerInfo.Types.EServerStatus.Idle },
        };

        public int Port { get; private set; }

        // Replies are logged with their default values too, so that a Succeed result shows.
        private static readonly JsonFormatter Json = new JsonFormatter(JsonFormatter.Settings.Default.WithFormatDefaultValues(true));
        // A mobile number as RegisterPanel checks it: 11 digits starting with 1.
        private static readonly Regex MobileRegex = new Regex(@"^1\d{10}$");

        // All state below is guarded by _lock; requests are handled one at a time.
        private readonly object _lock = new object();
        private readonly Dictionary<int, Account> _accounts = new Dictionary<int, Account>();
        private readonly Dictionary<string, VerifyCode> _codes = new Dictionary<string, VerifyCode>();
        private readonly Dictionary<int, Connection> _online = new Dictionary<int, Connection>();
        private readonly List<Connection> _connections = new List<Connection>();
        private readonly Dictionary<EMsgType, Func<Connection, byte[], (IMessage, IMessage)>> _handlers =
            new Dictionary<EMsgType, Func<Connection, byte[], (IMessage, IMessage)>>();
        private readonly Random _random = new Random();
        private int _nextPlayerId = 10001;
        private int _nextConnectionId = 1;
        private TcpListener _listener;

        public MasterServer()
        {
            On(EMsgType.MsgHeartBeat, HeartBeatReq.Parser, HeartBeat);
            On(EMsgType.MsgSendVerifyCode, SendVerifyCodeReq.Parser, SendVerifyCode);
            On(EMsgType.MsgLogin, LoginReq.Parser, Login);
            On(EMsgType.MsgRegPlayer, RegPlayerReq.Parser, RegPlayer);
            On(EMsgType.MsgServerList, ServerListReq.Parser, ServerList);
            On(EMsgType.MsgSelectServer, SelectServerReq.Parser, SelectServer);
            On(EMsgType.MsgLogout, LogoutReq.Parser, Logout);
            On(EMsgType.MsgPlayerInfo, PlayerInfoReq.Parser, PlayerInfo);
            On(EMsgType.MsgCheckNickName, CheckNickNameReq.Parser, CheckNickName);
            On(EMsgType.MsgSetNickName, SetNickNameReq.Parser, SetNickName);
        }

        private void On<TReq>(EMsgType opCode, MessageParser<TReq> parser, Func<Connection, TReq, IMessage> handler)
            where TReq : IMessage<TReq>
        {
            _handlers[opCode] = (connection, data) =>
            {
                var request = parser.ParseFrom(data);
                return (request, handler(connection, request));
            };
        }

        /// Listens on 127.0.0.1 at the port (0 takes a free one; Port tells which).
        public void Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            lock (_lock)
            {
                foreach (var server in servers)
                {
                    server.Address = IPAddress.Loopback.ToString();
                    server.Port = Port;
                }
            }
            new Thread(Accept) { IsBackground = true, Name = "master accept" }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
            lock (_lock)
            {
                foreach (var connection in _connections.ToArray())
                    connection.Close();
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    client.NoDelay = true;
                    Connection connection;
                    lock (_lock)
                    {
                        connection = new Connection(this, client, _nextConnectionId++);
                        _connections.Add(connection);
                    }
                    Console.WriteLine("[#" + connection.id + "] connected from " + client.Client.RemoteEndPoint);
                    connection.Start();
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // Stop closed the listener.
            }
        }

        internal void Closed(Connection connection)
        {
            lock (_lock)
            {
                _connections.Remove(connection);
                if (connection.account != null && _online.TryGetValue(connection.account.id, out var c) && c == connection)
                    _online.Remove(connection.account.id);
            }
            Console.WriteLine("[#" + connection.id + "] closed");
        }

        internal void Dispatch(Connection connection, EMsgType opCode, byte[] data)
        {
            lock (_lock)
            {
                if (!_handlers.TryGetValue(opCode, out var handler))
                {
                    Console.WriteLine(Who(connection) + opCode + " (" + data.Length + " bytes): no handler, no reply");
                    return;
                }
                var who = Who(connection);
                IMessage request, reply;
                try
                {
                    (request, reply) = handler(connection, data);
                }
                catch (Exception e)
                {
                    Console.WriteLine(who + opCode + ": no reply: " + e.Message);
                    return;
                }
                Console.WriteLine(who + opCode + " " + request + " -> " + Json.Format(reply));
                connection.Send(opCode, reply);
            }
        }

        /// Sends a message to the player's connection; false when that player is not online.
        public bool SendTo(int playerId, EMsgType opCode, IMessage message)
        {
            lock (_lock)
            {
                if (!_online.TryGetValue(playerId, out var connection))
                    return false;
                Console.WriteLine(Who(connection) + "push " + opCode + " " + Json.Format(message));
                connection.Send(opCode, message);
                return true;
            }
        }

        /// The verify code last sent to the mobile and not yet used, or null: what the SMS would have carried.
        public string VerifyCodeOf(string mobile)
        {
            lock (_lock)
            {
                return _codes.TryGetValue(mobile, out var code) ? code.code : null;
            }
        }

        private static string Who(Connection connection)
        {
            return "[#" + connection.id + (connection.account != null ? " p" + connection.account.id : "") + "] ";
        }

        // ---- accounts ----

        private Account FindByMobile(string mobile)
        {
            foreach (var account in _accounts.Values)
                if (account.mobile == mobile)
                    return account;
            return null;
        }

        private Account FindByToken(string token)
        {
            foreach (var account in _accounts.Values)
                if (account.token == token)
                    return account;
            return null;
        }

        private Account NewAccount(string mobile)
        {
            var account = new Account { id = _nextPlayerId++, mobile = mobile, token = NewToken() };
            _accounts.Add(account.id, account);
            return account;
        }

        private static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// Null when the mobile's code is right and still fresh (and then it is used up), otherwise whether it is wrong
        /// (false) or missing or expired (true).
        private bool? CheckCode(string mobile, string code)
        {
            if (!_codes.TryGetValue(mobile ?? string.Empty, out var sent) || DateTime.UtcNow - sent.sentAt > codeLifetime)
                return true;
            if (sent.code != code)
                return false;
            _codes.Remove(mobile);
            return null;
        }

        private void LogIn(Connection connection, Account account)
        {
            if (connection.account != null)
                _online.Remove(connection.account.id);
            if (_online.TryGetValue(account.id, out var other) && other != connection)
                other.account = null;
            if (account.token == null)
                account.token = NewToken();
            connection.account = account;
            _online[account.id] = connection;
        }

        // ---- handlers: each returns the reply that goes back under the request's opcode ----

        private IMessage HeartBeat(Connection connection, HeartBeatReq req)
        {
            return new HeartBeatRes { Result = HeartBeatRes.Types.EResult.Succeed };
        }

        private IMessage SendVerifyCode(Connection connection, SendVerifyCodeReq req)
        {
            var result = SendVerifyCodeRes.Types.EResult.Succeed;
            var exists = FindByMobile(req.Mobile) != null;
            if (!MobileRegex.IsMatch(req.Mobile))
                result = SendVerifyCodeRes.Types.EResult.MobileError;
            else if (req.VcType == SendVerifyCodeReq.Types.EVCType.Register && exists)
                result = SendVerifyCodeRes.Types.EResult.PlayerExist;
            else if (req.VcType == SendVerifyCodeReq.Types.EVCType.Login && !exists)
                result = SendVerifyCodeRes.Types.EResult.PlayerNotExist;
            else if (_codes.TryGetValue(req.Mobile, out var last) && DateTime.UtcNow - last.sentAt < resendInterval)
                result = SendVerifyCodeRes.Types.EResult.TooFrequently;
            if (result != SendVerifyCodeRes.Types.EResult.Succeed)
                return new SendVerifyCodeRes { Result = result };

            var code = new VerifyCode { code = _random.Next(10000).ToString("D4"), sentAt = DateTime.UtcNow };
            _codes[req.Mobile] = code;
            // No SMS here: the console shows the code so that the user can type it.
            Console.WriteLine("verify code for " + req.Mobile + ": " + code.code);
            // LoginUiew puts the code of the reply into its input.
            return new SendVerifyCodeRes { Result = result, VerifyCode = code.code };
        }

        private IMessage Login(Connection connection, LoginReq req)
        {
            Account account;
            switch (req.LoginType)
            {
                case LoginReq.Types.ELoginType.Guest:
                    account = NewAccount(null);
                    break;
                case LoginReq.Types.ELoginType.Token:
                    account = string.IsNullOrEmpty(req.Token) ? null : FindByToken(req.Token);
                    if (account == null)
                        return new LoginRes { Result = LoginRes.Types.EResult.TokenExpired };
                    break;
                case LoginReq.Types.ELoginType.Mobile:
                    account = FindByMobile(req.Mobile);
                    if (account == null)
                        return new LoginRes { Result = LoginRes.Types.EResult.UserNotExist };
                    var wrong = CheckCode(req.Mobile, req.VerifyCode);
                    if (wrong == true)
                        return new LoginRes { Result = LoginRes.Types.EResult.VerifyCodeTimeout };
                    if (wrong == false)
                        return new LoginRes { Result = LoginRes.Types.EResult.VerifyCodeError };
                    break;
                default:
                    return new LoginRes { Result = LoginRes.Types.EResult.UnknowError };
            }
            LogIn(connection, account);
            // RoomNum stays empty: no account is in a room at login yet.
            return new LoginRes { Result = LoginRes.Types.EResult.Succeed, PlayerId = account.id, Token = account.token };
        }

        private IMessage RegPlayer(Connection connection, RegPlayerReq req)
        {
            if (FindByMobile(req.Mobile) != null)
                return new RegPlayerRes { Result = RegPlayerRes.Types.EResult.PlayerExist };
            var wrong = CheckCode(req.Mobile, req.VerifyCode);
            if (wrong == true)
                return new RegPlayerRes { Result = RegPlayerRes.Types.EResult.VerifyCodeTimeout };
            if (wrong == false)
                return new RegPlayerRes { Result = RegPlayerRes.Types.EResult.VerifyCodeError };
            var account = NewAccount(req.Mobile);
            return new RegPlayerRes { Result = RegPlayerRes.Types.EResult.Succeed, Token = account.token };
        }

        private IMessage ServerList(Connection connection, ServerListReq req)
        {
            var res = new ServerListRes { Result = ServerListRes.Types.EResult.Succeed };
            res.ServerInfos.AddRange(servers);
            return res;
        }

        private IMessage SelectServer(Connection connection, SelectServerReq req)
        {
            if (connection.account == null)
                return new SelectServerRes { Result = SelectServerRes.Types.EResult.UnknowError };
            var server = servers.Find(s => s.Id == req.ServerId);
            if (server == null)
                return new SelectServerRes { Result = SelectServerRes.Types.EResult.NotExist };
            if (server.Status == ServerInfo.Types.EServerStatus.Maintenance)
                return new SelectServerRes { Result = SelectServerRes.Types.EResult.NotOpen };
            connection.account.serverId = server.Id;
            return new SelectServerRes { Result = SelectServerRes.Types.EResult.Succeed };
        }

        private IMessage Logout(Connection connection, LogoutReq req)
        {
            var account = connection.account;
            if (account == null)
                return new LogoutRes { Result = LogoutRes.Types.EResult.UnknowError };
            // The saved token no longer logs in: the next automatic login gets TokenExpired.
            account.token = null;
            _online.Remove(account.id);
            connection.account = null;
            return new LogoutRes { Result = LogoutRes.Types.EResult.Succeed };
        }

        private IMessage PlayerInfo(Connection connection, PlayerInfoReq req)
        {
            var account = connection.account;
            if (account == null)
                return new PlayerInfoRes { Result = PlayerInfoRes.Types.EResult.PlayerNotExist };
            return new PlayerInfoRes
            {
                Result = PlayerInfoRes.Types.EResult.Succeed,
                PlayerId = account.id,
                UserName = account.mobile ?? string.Empty,
                NickName = account.nickName,
                Gold = account.gold,
                Head = account.head,
                Level = account.level,
            };
        }

        /// Succeed, NickNameForbidden (empty, or not only letters, digits and '_') or NickNameExist (another
        /// account has it).
        private CheckNickNameRes.Types.EResult NickNameResult(Connection connection, string nickName)
        {
            if (string.IsNullOrEmpty(nickName))
                return CheckNickNameRes.Types.EResult.NickNameForbidden;
            foreach (var c in nickName)
                if (!char.IsLetterOrDigit(c) && c != '_')
                    return CheckNickNameRes.Types.EResult.NickNameForbidden;
            foreach (var account in _accounts.Values)
                if (account != connection.account && account.nickName == nickName)
                    return CheckNickNameRes.Types.EResult.NickNameExist;
            return CheckNickNameRes.Types.EResult.Succeed;
        }

        private IMessage CheckNickName(Connection connection, CheckNickNameReq req)
        {
            return new CheckNickNameRes { Result = NickNameResult(connection, req.NickName) };
        }

        private IMessage SetNickName(Connection connection, SetNickNameReq req)
        {
            if (connection.account == null)
                return new SetNickNameRes { Result = SetNickNameRes.Types.EResult.UnknowError };
            // SetNickNameRes numbers its results as CheckNickNameRes does.
            var result = (SetNickNameRes.Types.EResult)NickNameResult(connection, req.NickName);
            if (result == SetNickNameRes.Types.EResult.Succeed)
                connection.account.nickName = req.NickName;
            return new SetNickNameRes { Result = result };
        }
    }
}
