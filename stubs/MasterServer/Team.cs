// Stand-in for the master server's team rooms and matchmaking: teams of connected accounts (a host and the players who
// agreed to the host's invitation, which lapses after inviteLifetime unanswered), their roles, skins and ready marks,
// kicks, matching (after matchWait the team is put in a room of its own and every member gets the room broadcast with
// the battle server's address and port from EVVIDOR_BATTLE_HOST / EVVIDOR_BATTLE_PORT, and the battle server gets the
// room's seats), and the GM commands.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Fennono;

namespace EvviDor.Stubs
{
    public partial class MasterServer
    {
        public class Team
        {
            public int hostId;
            /// The members in the order they joined, the host first.
            public readonly List<int> members = new List<int>();
            public readonly HashSet<int> ready = new HashSet<int>();
            public readonly Dictionary<int, int> roles = new Dictionary<int, int>();
            public readonly Dictionary<int, int> skins = new Dictionary<int, int>();
            /// Set while the team is matching, until it is put in a room or the matching is cancelled.
            public Timer matching;
            /// The room the team was put in, 0 before.
            public int roomId;

            /// Ends the matching, if the team is matching.
            public void StopMatching()
            {
                matching?.Dispose();
                matching = null;
            }
        }

        /// How long a matching team waits before it is put in a room (the time the search screen shows).
        public TimeSpan matchWait = TimeSpan.FromSeconds(2);

        private readonly Dictionary<int, Team> _teams = new Dictionary<int, Team>();
        /// How long an invitation that is not answered stands; after it the invitation has lapsed.
        public TimeSpan inviteLifetime = TimeSpan.FromSeconds(30);

        /// Invitations not yet answered: the inviters of each invited player, with when each invited.
        private readonly Dictionary<int, Dictionary<int, DateTime>> _invites = new Dictionary<int, Dictionary<int, DateTime>>();
        private int _nextRoomId = 1;

        private void OnTeams()
        {
            On(EMsgType.MsgInviteFriendList, InviteFriendListReq.Parser, InviteFriendList);
            On(EMsgType.MsgInviteFriend, InviteFriendReq.Parser, InviteFriend);
            On(EMsgType.MsgAgreeInvite, AgreeInviteReq.Parser, AgreeInvite);
            On(EMsgType.MsgSelectRole, SelectRoleReq.Parser, SelectRole);
            On(EMsgType.MsgGameReady, GameReadyReq.Parser, GameReady);
            On(EMsgType.MsgCancelGameReady, CancelGameReadyReq.Parser, CancelGameReady);
            On(EMsgType.MsgKickTeamPlayer, KickTeamPlayerReq.Parser, KickTeamPlayer);
            On(EMsgType.MsgMatchOpponent, MatchOpponentReq.Parser, MatchOpponent);
            On(EMsgType.MsgCancelOpponent, CancelOpponentReq.Parser, CancelOpponent);
            On(EMsgType.MsgPmCmd, PmCmdReq.Parser, PmCmd);
        }

        /// The player's team, null when the player is in none.
        public Team TeamOf(int playerId)
        {
            lock (_lock)
                return _teams.TryGetValue(playerId, out var team) ? team : null;
        }

        /// The player's team; a player in none becomes the host of a new one.
        private Team OwnTeam(Account account)
        {
            if (!_teams.TryGetValue(account.id, out var team))
            {
                team = new Team { hostId = account.id };
                team.members.Add(account.id);
                _teams[account.id] = team;
            }
            return team;
        }

        /// Takes the player out of the team; when the host leaves, the next member hosts, and a team left empty stops
        /// matching.
        private void LeaveTeam(Account account)
        {
            if (!_teams.Remove(account.id, out var team))
                return;
            team.members.Remove(account.id);
            team.ready.Remove(account.id);
            if (team.hostId == account.id && team.members.Count > 0)
                team.hostId = team.members[0];
            if (team.members.Count == 0)
                team.StopMatching();
        }

        private void SendToTeam(Team team, int except, EMsgType opCode, IMessage message)
        {
            foreach (var id in team.members.ToArray())
                if (id != except)
                    SendTo(id, opCode, message);
        }

        private FriendPlayer FriendPlayerOf(Account a, Team team)
        {
            return new FriendPlayer
            {
                PlayerId = a.id, Nick = a.nickName, Head = a.head,
                RoldId = team != null && team.roles.TryGetValue(a.id, out var role) ? role : 0,
                SkinId = team != null && team.skins.TryGetValue(a.id, out var skin) ? skin : 0,
            };
        }

        /// The friends (players who follow each other) who are online.
        private IMessage InviteFriendList(Connection connection, InviteFriendListReq req)
        {
            var me = connection.account;
            if (me == null)
                return new InviteFriendListRes { Result = InviteFriendListRes.Types.EResult.UnknowError };
            var res = new InviteFriendListRes { Result = InviteFriendListRes.Types.EResult.Succeed };
            foreach (var id in new SortedSet<int>(me.follows))
            {
                var a = _accounts[id];
                if (a.follows.Contains(me.id) && _online.ContainsKey(a.id))
                    res.Friends.Add(new FriendInfo { PlayerId = a.id, NickName = a.nickName, Head = a.head, Level = a.level, Gender = a.gender, Online = true });
            }
            return res;
        }

        private IMessage InviteFriend(Connection connection, InviteFriendReq req)
        {
            var me = connection.account;
            if (me == null)
                return new InviteFriendRes { Result = InviteFriendRes.Types.EResult.UnknowError };
            var friend = Find(req.FriendId);
            if (friend == null || friend == me)
                return new InviteFriendRes { Result = InviteFriendRes.Types.EResult.FriendNotExitst };
            if (!_online.ContainsKey(friend.id))
                return new InviteFriendRes { Result = InviteFriendRes.Types.EResult.NotOnline };
            if (_teams.TryGetValue(friend.id, out var theirs) && theirs.roomId != 0)
                return new InviteFriendRes { Result = InviteFriendRes.Types.EResult.InGame };
            if (theirs != null && theirs.members.Count > 1)
                return new InviteFriendRes { Result = InviteFriendRes.Types.EResult.AlreadyBeInvite };
            if (!_invites.TryGetValue(friend.id, out var inviters))
                _invites[friend.id] = inviters = new Dictionary<int, DateTime>();
            if (inviters.TryGetValue(me.id, out var sentAt) && !Lapsed(sentAt))
                return new InviteFriendRes { Result = InviteFriendRes.Types.EResult.AlreadyInvite };
            inviters[me.id] = DateTime.UtcNow;
            OwnTeam(me);
            SendTo(friend.id, EMsgType.MsgBeFriendInviteBrd, new BeFriendInviteBrd
            {
                FriendId = me.id, FriendNick = me.nickName, FriendHead = me.head, From = req.From, GameMode = req.GameMode,
            });
            return new InviteFriendRes { Result = InviteFriendRes.Types.EResult.Succeed };
        }

        /// Whether an invitation sent then has lapsed unanswered.
        private bool Lapsed(DateTime sentAt) => DateTime.UtcNow - sentAt >= inviteLifetime;

        /// Joins the inviter's team; the members already there get the new member.
        private IMessage AgreeInvite(Connection connection, AgreeInviteReq req)
        {
            var me = connection.account;
            if (me == null)
                return new AgreeInviteRes { Result = AgreeInviteRes.Types.EResult.UnknowError };
            var team = TeamOf(req.FriendId);
            if (team != null && team.members.Contains(me.id))
                return new AgreeInviteRes { Result = AgreeInviteRes.Types.EResult.AlreadyAgree };
            if (team == null || !_invites.TryGetValue(me.id, out var inviters) || !inviters.Remove(req.FriendId, out var sentAt) || Lapsed(sentAt))
                return new AgreeInviteRes { Result = AgreeInviteRes.Types.EResult.InviteNotExist };
            LeaveTeam(me);
            SendToTeam(team, me.id, EMsgType.MsgAgreeInviteBrd, new AgreeInviteBrd { FriendPlayer = FriendPlayerOf(me, team) });
            team.members.Add(me.id);
            _teams[me.id] = team;
            return new AgreeInviteRes { Result = AgreeInviteRes.Types.EResult.Succeed };
        }

        private IMessage SelectRole(Connection connection, SelectRoleReq req)
        {
            var me = connection.account;
            if (me == null || req.RoleId <= 0)
                return new SelectRoleRes { Result = SelectRoleRes.Types.EResult.UnknowError };
            var team = OwnTeam(me);
            if (team.ready.Contains(me.id))
                return new SelectRoleRes { Result = SelectRoleRes.Types.EResult.UnknowError };
            team.roles[me.id] = req.RoleId;
            return new SelectRoleRes { Result = SelectRoleRes.Types.EResult.Succeed };
        }

        /// A member who is not the host marks ready with a role; the other members get the mark.
        private IMessage GameReady(Connection connection, GameReadyReq req)
        {
            var me = connection.account;
            var team = me == null ? null : TeamOf(me.id);
            if (team == null || team.hostId == me.id || req.RoleId <= 0 || !team.ready.Add(me.id))
                return new GameReadyRes { Result = GameReadyRes.Types.EResult.UnknowError };
            team.roles[me.id] = req.RoleId;
            if (req.SkinId != 0)
                team.skins[me.id] = req.SkinId;
            SendToTeam(team, me.id, EMsgType.MsgGameReadyBrd, new GameReadyBrd { PlayerId = me.id, RoleId = req.RoleId, SkinId = req.SkinId });
            return new GameReadyRes { Result = GameReadyRes.Types.EResult.Succeed };
        }

        private IMessage CancelGameReady(Connection connection, CancelGameReadyReq req)
        {
            var me = connection.account;
            var team = me == null ? null : TeamOf(me.id);
            if (team == null || team.matching != null || team.roomId != 0 || !team.ready.Remove(me.id))
                return new CancelGameReadyRes { Result = CancelGameReadyRes.Types.EResult.UnknowError };
            SendToTeam(team, me.id, EMsgType.MsgCancelGameReadyBrd, new CancelGameReadyBrd { PlayerId = me.id });
            return new CancelGameReadyRes { Result = CancelGameReadyRes.Types.EResult.Succeed };
        }

        /// The host takes a member out of the team; the members left and the kicked one get the broadcast.
        private IMessage KickTeamPlayer(Connection connection, KickTeamPlayerReq req)
        {
            var me = connection.account;
            var team = me == null ? null : TeamOf(me.id);
            if (team == null)
                return new KickTeamPlayerRes { Result = KickTeamPlayerRes.Types.EResult.TeamNotExist };
            if (team.hostId != me.id)
                return new KickTeamPlayerRes { Result = KickTeamPlayerRes.Types.EResult.NoAuthority };
            var kicked = Find(req.PlayerId);
            if (kicked == null || kicked == me || !team.members.Contains(kicked.id))
                return new KickTeamPlayerRes { Result = KickTeamPlayerRes.Types.EResult.TeamPlayerNotExist };
            SendToTeam(team, me.id, EMsgType.MsgKickTeamPlayerBrd, new KickTeamPlayerBrd { PlayerId = kicked.id });
            LeaveTeam(kicked);
            return new KickTeamPlayerRes { Result = KickTeamPlayerRes.Types.EResult.Succeed };
        }

        /// The host starts matching once every other member is ready: all members get the start broadcast and the
        /// list of players found (the team), and after matchWait the room broadcast.
        private IMessage MatchOpponent(Connection connection, MatchOpponentReq req)
        {
            var me = connection.account;
            if (me == null || req.RoleId <= 0)
                return new MatchOpponentRes { Result = MatchOpponentRes.Types.EResult.UnknowError };
            var team = OwnTeam(me);
            if (team.hostId != me.id)
                return new MatchOpponentRes { Result = MatchOpponentRes.Types.EResult.UnknowError };
            if (team.matching != null || team.roomId != 0)
                return new MatchOpponentRes { Result = MatchOpponentRes.Types.EResult.Waiting, RoomId = team.roomId };
            foreach (var id in team.members)
                if (id != me.id && !team.ready.Contains(id))
                    return new MatchOpponentRes { Result = MatchOpponentRes.Types.EResult.NotAllFriendReady };
            team.roles[me.id] = req.RoleId;
            team.skins[me.id] = req.SkinId;
            SendToTeam(team, 0, EMsgType.MsgStartOpponentBrd, new StartOpponentBrd { CountDownSec = (int)matchWait.TotalSeconds });
            var found = new MatchPlayerListBrd();
            foreach (var id in team.members)
                found.MatchPlayerInfos.Add(new MatchPlayerInfo { Head = _accounts[id].head });
            SendToTeam(team, 0, EMsgType.MsgMatchPlayerListBrd, found);
            team.matching = new Timer(_ => PutInRoom(team), null, matchWait, Timeout.InfiniteTimeSpan);
            return new MatchOpponentRes { Result = MatchOpponentRes.Types.EResult.Waiting };
        }

        /// Any member stops the team's matching; the others get the broadcast.
        private IMessage CancelOpponent(Connection connection, CancelOpponentReq req)
        {
            var me = connection.account;
            var team = me == null ? null : TeamOf(me.id);
            if (team == null)
                return new CancelOpponentRes { Result = CancelOpponentRes.Types.EResult.UnknowError };
            if (team.matching == null)
                return new CancelOpponentRes { Result = CancelOpponentRes.Types.EResult.AlreadyCancel };
            team.StopMatching();
            SendToTeam(team, me.id, EMsgType.MsgCancelOpponentBrd, new CancelOpponentBrd { PlayerId = me.id });
            return new CancelOpponentRes { Result = CancelOpponentRes.Types.EResult.Succeed };
        }

        private void PutInRoom(Team team)
        {
            lock (_lock)
            {
                if (team.matching == null)
                    return;
                team.StopMatching();
                team.roomId = _nextRoomId++;
                var host = Environment.GetEnvironmentVariable("EVVIDOR_BATTLE_HOST");
                if (!int.TryParse(Environment.GetEnvironmentVariable("EVVIDOR_BATTLE_PORT"), out var port))
                    port = 7001;
                var roomTeam = new RoomTeam();
                foreach (var id in team.members)
                {
                    var a = _accounts[id];
                    roomTeam.TeamPlayers.Add(new TeamPlayer
                    {
                        PlayerId = a.id, PlayerNickName = a.nickName, PlayerHead = a.head, Online = _online.ContainsKey(a.id),
                        RoleId = team.roles.TryGetValue(id, out var role) ? role : 0,
                        SkinId = team.skins.TryGetValue(id, out var skin) ? skin : 0,
                    });
                }
                SendToTeam(team, 0, EMsgType.MsgRoomBrd, new RoomBrd
                {
                    RoomId = team.roomId, BattleSrvIp = string.IsNullOrEmpty(host) ? "127.0.0.1" : host, BattleSrvPort = port,
                    RoomTeams = { roomTeam },
                });
                SendSeats(string.IsNullOrEmpty(host) ? "127.0.0.1" : host, port, team.roomId, roomTeam);
            }
        }

        /// The messages of the two stand-ins (not of the client): the room's seats to the battle server, and the
        /// battle's standing back from it.
        public const short SeatsMsgType = 2001, StandingMsgType = 2002;

        /// Hands the room's seats to the battle server, so that each player joins with the role, skin and name picked
        /// in the team room (a frame of the UNET stand-in's framing: i32 roomId, pu count × {i32 uid, i32 role, i32
        /// skin, str name}), and keeps the link until the battle's standing comes back (pu count × {i32 uid, str name,
        /// i32 score}, best first), which makes the room's result. A battle server that is not listening misses the
        /// seats, gives its players roles by join order, and the room gets no result.
        private void SendSeats(string host, int port, int roomId, RoomTeam team)
        {
            var w = new UnityEngine.Networking.NetworkWriter();
            w.StartMessage(SeatsMsgType);
            w.Write(roomId);
            w.WritePackedUInt32((uint)team.TeamPlayers.Count);
            foreach (var p in team.TeamPlayers)
            {
                w.Write(p.PlayerId);
                w.Write(p.RoleId);
                w.Write(p.SkinId);
                w.Write(p.PlayerNickName);
            }
            w.FinishMessage();
            var frame = w.ToArray();
            Task.Run(() =>
            {
                try
                {
                    using var tcp = new TcpClient(host, port);
                    var stream = tcp.GetStream();
                    stream.Write(frame, 0, frame.Length);
                    // The battle server's frames: [u16 body length][i16 type][body]; all but the standing are skipped.
                    var head = new byte[4];
                    while (true)
                    {
                        stream.ReadExactly(head);
                        var body = new byte[BitConverter.ToUInt16(head, 0)];
                        stream.ReadExactly(body);
                        if (BitConverter.ToInt16(head, 2) != StandingMsgType)
                            continue;
                        var reader = new UnityEngine.Networking.NetworkReader(body);
                        var standing = new List<(int, string, int)>();
                        for (uint n = reader.ReadPackedUInt32(); n > 0; n--)
                            standing.Add((reader.ReadInt32(), reader.ReadString(), reader.ReadInt32()));
                        RoomResult(roomId, standing);
                        return;
                    }
                }
                catch (Exception e) when (e is SocketException || e is System.IO.IOException)
                {
                    Console.WriteLine("room " + roomId + ": no standing from the battle server at " + host + ":" + port + ": " + e.Message);
                }
            });
        }

        /// GM commands: "gold N" and "level N" add to the player's gold or set the level; "score N" sets the score.
        private IMessage PmCmd(Connection connection, PmCmdReq req)
        {
            var me = connection.account;
            if (me == null)
                return new PmCmdRes { Result = PmCmdRes.Types.EResult.UnknowError, ErrorMsg = "not logged in" };
            var words = (req.Cmd ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length != 2 || !int.TryParse(words[1], out var n))
                return new PmCmdRes { Result = PmCmdRes.Types.EResult.UnknowError, ErrorMsg = "usage: gold|level|score <number>" };
            switch (words[0])
            {
                case "gold": me.gold += n; break;
                case "level": me.level = n; break;
                case "score": me.score = n; break;
                default:
                    return new PmCmdRes { Result = PmCmdRes.Types.EResult.UnknowError, ErrorMsg = "unknown command " + words[0] };
            }
            return new PmCmdRes { Result = PmCmdRes.Types.EResult.Succeed };
        }
    }
}
