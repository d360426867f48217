// Stand-in for the game's master server: a TCP listener on 127.0.0.1 speaking the client's MsgPacker framing with the
// Fennono messages. It keeps its state in memory (accounts with their profiles, follows, likes, doodle loadouts,
// mails; tokens, verify codes, the server list, who is online; teams, invitations and rooms in Team.cs) and
// computes every answer from that state and the request. Each reply goes back under the request's opcode. It keeps one
// player of its own (house), which follows every new account; every new account gets the welcome mail.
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
    public partial class MasterServer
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

        /// The player the server keeps of its own (nickname Evvi), followed by no one at start.
        public readonly Account house;
        /// The doodle slots a loadout has (SaveEmoji's slot ids 0 up to this).
        public int doodleSlots = 4;
        /// The welcome mail that every new account gets, with its attachments: Item attachments carry an item type id,
        /// or "gold" for coins.
        public readonly Mail welcomeMail = new Mail
        {
            Channel = Mail.Types.Channel.System, Title = "Welcome", Content = "A gift for your first days",
            Attachments = { new Attachment { AttachmentType = Attachment.Types.AttachmentType.Item, AttachmentData = "gold", Count = 100 } },
        };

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
        private int _nextMailId = 1;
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
            On(EMsgType.MsgPlayerMyInfo, PlayerMyInfoReq.Parser, PlayerMyInfo);
            On(EMsgType.MsgPlayerOtherInfo, PlayerOtherInfoReq.Parser, PlayerOtherInfo);
            On(EMsgType.MsgPlayerEditInfo, EditPlayerInfoReq.Parser, EditPlayerInfo);
            On(EMsgType.MsgPlayerLike, PlayerLikeReq.Parser, PlayerLike);
            On(EMsgType.MsgPlayerFollow, PlayerFollowReq.Parser, PlayerFollow);
            On(EMsgType.MsgPlayerCancelFollow, PlayerCancelFollowReq.Parser, PlayerCancelFollow);
            On(EMsgType.MsgPlayerFollowList, PlayerFollowListReq.Parser, PlayerFollowList);
            On(EMsgType.MsgPlayerFollowerList, PlayerFollowerListReq.Parser, PlayerFollowerList);
            On(EMsgType.MsgMyFriend, MyFriendReq.Parser, MyFriend);
            On(EMsgType.MsgFriendApplyList, FriendApplyListReq.Parser, FriendApplyList);
            On(EMsgType.MsgGetEmojiData, GetEmojiDataReq.Parser, GetEmojiData);
            On(EMsgType.MsgSaveEmoji, SaveEmojiReq.Parser, SaveEmoji);
            On(EMsgType.MsgMailList, MailListReq.Parser, MailList);
            On(EMsgType.MsgMailAward, MailAwardReq.Parser, MailAward);
            On(EMsgType.MsgGameBalanceReq, GameBalanceReq.Parser, GameBalance);
            OnTeams();
            // The server's own player: another player for every account to look at, like and follow. It follows
            // each new account.
            house = NewAccount(null);
            house.token = null;
            house.nickName = "Evvi";
            house.signature = "Hello from the master server";
            house.gender = 2;
            house.score = 1200;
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
                {
                    _online.Remove(connection.account.id);
                    LeaveTeam(connection.account);
                }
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
            if (house == null)
                return account;
            house.follows.Add(account.id);
            var mail = welcomeMail.Clone();
            mail.MailId = _nextMailId++;
            mail.PlayerId = account.id;
            mail.RecvTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
            account.mails.Add(mail);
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

        // ---- the lobby: profiles, follows, friends, doodle loadout, mails ----

        /// The account of that player id, null if there is none.
        public Account Account(int playerId)
        {
            lock (_lock)
                return Find(playerId);
        }

        private Account Find(int playerId)
        {
            return _accounts.TryGetValue(playerId, out var account) ? account : null;
        }

        private int Followers(Account account)
        {
            var n = 0;
            foreach (var other in _accounts.Values)
                if (other.follows.Contains(account.id))
                    n++;
            return n;
        }

        private IMessage PlayerMyInfo(Connection connection, PlayerMyInfoReq req)
        {
            var a = connection.account;
            if (a == null)
                return new PlayerMyInfoRes { Result = PlayerMyInfoRes.Types.EResult.UnknowError };
            return new PlayerMyInfoRes
            {
                Result = PlayerMyInfoRes.Types.EResult.Succeed, PlayerId = a.id, NickName = a.nickName, Head = a.head,
                Gender = a.gender, Score = a.score, Province = a.province, City = a.city, Age = a.age, Stars = a.stars,
                Signature = a.signature, Like = a.likedBy.Count, Follow = Followers(a),
            };
        }

        private IMessage PlayerOtherInfo(Connection connection, PlayerOtherInfoReq req)
        {
            var a = Find(req.PlayerId);
            if (a == null)
                return new PlayerOtherInfoRes { Result = PlayerOtherInfoRes.Types.EResult.PlayerNotExist };
            var me = connection.account;
            return new PlayerOtherInfoRes
            {
                Result = PlayerOtherInfoRes.Types.EResult.Succeed, PlayerId = a.id, NickName = a.nickName, Head = a.head,
                Gender = a.gender, Score = a.score, Province = a.province, City = a.city, Age = a.age, Stars = a.stars,
                Signature = a.signature, IsLike = me != null && a.likedBy.Contains(me.id),
                IsFollow = me != null && me.follows.Contains(a.id), Like = a.likedBy.Count, Follow = Followers(a),
            };
        }

        private IMessage EditPlayerInfo(Connection connection, EditPlayerInfoReq req)
        {
            var a = connection.account;
            if (a == null || a.id != req.PlayerId)
                return new EditPlayerInfoRes { Result = EditPlayerInfoRes.Types.EResult.PlayerNotExist };
            if (req.NickName != a.nickName && NickNameResult(connection, req.NickName) != CheckNickNameRes.Types.EResult.Succeed)
                return new EditPlayerInfoRes { Result = EditPlayerInfoRes.Types.EResult.NickNameForbidden };
            a.nickName = req.NickName;
            a.head = req.Head;
            a.gender = req.Gender;
            a.province = req.Province;
            a.city = req.City;
            a.age = req.Age;
            a.stars = req.Stars;
            a.signature = req.Signature;
            return new EditPlayerInfoRes { Result = EditPlayerInfoRes.Types.EResult.Succeed };
        }

        private IMessage PlayerLike(Connection connection, PlayerLikeReq req)
        {
            var a = Find(req.TargetPlayerId);
            if (a == null || connection.account == null)
                return new PlayerLikeRes { Result = PlayerLikeRes.Types.EResult.PlayerNotExist };
            if (!a.likedBy.Add(connection.account.id))
                return new PlayerLikeRes { Result = PlayerLikeRes.Types.EResult.AlreadyLike, NewLike = a.likedBy.Count };
            return new PlayerLikeRes { Result = PlayerLikeRes.Types.EResult.Succeed, NewLike = a.likedBy.Count };
        }

        private IMessage PlayerFollow(Connection connection, PlayerFollowReq req)
        {
            var a = Find(req.TargetPlayerId);
            var me = connection.account;
            if (a == null || me == null)
                return new PlayerFollowRes { Result = PlayerFollowRes.Types.EResult.PlayerNotExist };
            if (a == me)
                return new PlayerFollowRes { Result = PlayerFollowRes.Types.EResult.CannotFollowSelf, NewFollow = Followers(a) };
            var result = me.follows.Add(a.id) ? PlayerFollowRes.Types.EResult.Succeed : PlayerFollowRes.Types.EResult.AlreadyFollow;
            return new PlayerFollowRes { Result = result, NewFollow = Followers(a) };
        }

        private IMessage PlayerCancelFollow(Connection connection, PlayerCancelFollowReq req)
        {
            var a = Find(req.TargetPlayerId);
            var me = connection.account;
            if (a == null || me == null)
                return new PlayerCancelFollowRes { Result = PlayerCancelFollowRes.Types.EResult.PlayerNotExist };
            var result = me.follows.Remove(a.id) ? PlayerCancelFollowRes.Types.EResult.Succeed : PlayerCancelFollowRes.Types.EResult.PlayerNotFollow;
            return new PlayerCancelFollowRes { Result = result, NewFollow = Followers(a) };
        }

        private FollowPlayer FollowPlayerOf(Account a, bool eachOther)
        {
            return new FollowPlayer
            {
                PlayerId = a.id, NickName = a.nickName, Head = a.head, Level = a.level, Gender = a.gender,
                Online = _online.ContainsKey(a.id), Score = a.score, From = EAddFromType.AddFromGame, FollowEachOther = eachOther,
            };
        }

        /// The accounts from begIdx on, at most maxCnt of them (all when 0), in id order.
        private static IEnumerable<T> Page<T>(IEnumerable<T> list, int begIdx, int maxCnt)
        {
            var page = System.Linq.Enumerable.Skip(list, begIdx);
            return maxCnt > 0 ? System.Linq.Enumerable.Take(page, maxCnt) : page;
        }

        private IMessage PlayerFollowList(Connection connection, PlayerFollowListReq req)
        {
            var me = connection.account;
            if (me == null)
                return new PlayerFollowListRes { Result = PlayerFollowListRes.Types.EResult.UnknowError };
            var res = new PlayerFollowListRes { Result = PlayerFollowListRes.Types.EResult.Succeed };
            var follows = new SortedSet<int>(me.follows);
            foreach (var id in Page(follows, req.BegIdx, req.MaxCnt))
                res.FollowPlayers.Add(FollowPlayerOf(_accounts[id], _accounts[id].follows.Contains(me.id)));
            return res;
        }

        private IMessage PlayerFollowerList(Connection connection, PlayerFollowerListReq req)
        {
            var me = connection.account;
            if (me == null)
                return new PlayerFollowerListRes { Result = PlayerFollowerListRes.Types.EResult.UnknowError };
            var res = new PlayerFollowerListRes { Result = PlayerFollowerListRes.Types.EResult.Succeed };
            var followers = new List<Account>();
            foreach (var a in _accounts.Values)
                if (a.follows.Contains(me.id))
                    followers.Add(a);
            followers.Sort((x, y) => x.id.CompareTo(y.id));
            foreach (var a in Page(followers, req.BegIdx, req.MaxCnt))
                res.FollowPlayers.Add(FollowPlayerOf(a, me.follows.Contains(a.id)));
            return res;
        }

        /// Friends are the players who follow each other; no friend applications are kept, so the apply list is empty.
        private IMessage MyFriend(Connection connection, MyFriendReq req)
        {
            var me = connection.account;
            if (me == null)
                return new MyFriendRes { Result = MyFriendRes.Types.EResult.UnknowError };
            var res = new MyFriendRes { Result = MyFriendRes.Types.EResult.Succeed };
            foreach (var id in new SortedSet<int>(me.follows))
            {
                var a = _accounts[id];
                if (a.follows.Contains(me.id))
                    res.Friends.Add(new FriendInfo { PlayerId = a.id, NickName = a.nickName, Head = a.head, Level = a.level, Gender = a.gender, Online = _online.ContainsKey(a.id) });
            }
            return res;
        }

        private IMessage FriendApplyList(Connection connection, FriendApplyListReq req)
        {
            if (connection.account == null)
                return new FriendApplyListRes { Result = FriendApplyListRes.Types.EResult.UnknowError };
            return new FriendApplyListRes { Result = FriendApplyListRes.Types.EResult.Succeed };
        }

        private IMessage GetEmojiData(Connection connection, GetEmojiDataReq req)
        {
            var me = connection.account;
            if (me == null)
                return new GetEmojiDataRes { Result = GetEmojiDataRes.Types.EResult.UnknowError };
            var res = new GetEmojiDataRes { Result = GetEmojiDataRes.Types.EResult.Succeed };
            foreach (var slot in me.emojis)
                res.Emojis.Add(new Emoji { DoodleSoltId = slot.Key, EmojiId = slot.Value });
            return res;
        }

        private IMessage SaveEmoji(Connection connection, SaveEmojiReq req)
        {
            var me = connection.account;
            if (me == null)
                return new SaveEmojiRes { Result = SaveEmojiRes.Types.EResult.UnknowError };
            if (req.DoodleSoltId < 0 || req.DoodleSoltId >= doodleSlots)
                return new SaveEmojiRes { Result = SaveEmojiRes.Types.EResult.PlanNotExist };
            me.emojis[req.DoodleSoltId] = req.EmojiId;
            return new SaveEmojiRes { Result = SaveEmojiRes.Types.EResult.Succeed };
        }

        private IMessage MailList(Connection connection, MailListReq req)
        {
            var me = connection.account;
            if (me == null)
                return new MailListRes { Result = MailListRes.Types.EResult.UnknowError };
            var res = new MailListRes { Result = MailListRes.Types.EResult.Succeed };
            foreach (var mail in me.mails)
            {
                var list = mail.Channel == Mail.Types.Channel.Friend ? res.Friend : mail.Channel == Mail.Types.Channel.Msg ? res.Msg
                    : mail.Channel == Mail.Types.Channel.Gift ? res.Gift : res.System;
                list.Add(mail);
            }
            return res;
        }

        /// Takes the mail's attachments: "gold" items add to the gold (the client has no bag to fill: nothing asks for it).
        private IMessage MailAward(Connection connection, MailAwardReq req)
        {
            var me = connection.account;
            var mail = me?.mails.Find(m => m.MailId == req.MailId);
            if (mail == null)
                return new MailAwardRes { Result = MailAwardRes.Types.EResult.MailNotExist, MailId = req.MailId };
            if (mail.Awarded)
                return new MailAwardRes { Result = MailAwardRes.Types.EResult.MailAlreadyAwarded, MailId = req.MailId };
            foreach (var a in mail.Attachments)
            {
                if (a.AttachmentType != Attachment.Types.AttachmentType.Item)
                    continue;
                if (a.AttachmentData == "gold")
                    me.gold += a.Count;
            }
            mail.Awarded = true;
            mail.Readed = true;
            return new MailAwardRes { Result = MailAwardRes.Types.EResult.Succeed, MailId = req.MailId };
        }
    }
}
