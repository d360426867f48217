// Stand-in for the master server's battle results: a room's battle reports its standing when it ends (RoomResult,
// what the battle server tells the master server), and each player of that room asks for the results
// (GameBalanceReq): the players by rank with their scores, and the asker's coins and score from its own place.
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using Fennono;

namespace EvviDor.Stubs
{
    public partial class MasterServer
    {
        /// The coins a result gives for each player the asker beat, and for itself.
        public int goldPerPlace = 10;

        /// Each ended room's standing, best first: player id, nickname in the battle, score.
        private readonly Dictionary<int, List<(int id, string name, int score)>> _results =
            new Dictionary<int, List<(int, string, int)>>();

        /// The battle of a room ended with this standing, best first (player id, nickname in the battle, score): the
        /// room's teams may match again.
        public void RoomResult(int roomId, IEnumerable<(int id, string name, int score)> standing)
        {
            lock (_lock)
            {
                _results[roomId] = standing.ToList();
                foreach (var team in _teams.Values)
                    if (team.roomId == roomId)
                        team.roomId = 0;
            }
        }

        private IMessage GameBalance(Connection connection, GameBalanceReq req)
        {
            var me = connection.account;
            if (me == null)
                return new GameBalanceRes { Result = GameBalanceRes.Types.EResult.UnknowError };
            if (!_results.TryGetValue(req.RoomId, out var standing) || standing.All(p => p.id != me.id))
                return new GameBalanceRes { Result = GameBalanceRes.Types.EResult.RoomNotExist };
            var res = new GameBalanceRes { Result = GameBalanceRes.Types.EResult.Succeed };
            for (int rank = 0; rank < standing.Count; rank++)
            {
                var (id, name, score) = standing[rank];
                var account = Find(id);
                res.PlayerScores.Add(new PlayerScore
                {
                    PlayerId = id, PlayerNickName = account?.nickName ?? name, PlayerHead = account?.head ?? string.Empty,
                    Rank = rank, GameScore = score,
                    IsFriend = account != null && me.follows.Contains(id) && account.follows.Contains(me.id),
                });
                if (id == me.id)
                {
                    res.GoldAdd = goldPerPlace * (standing.Count - rank);
                    res.ScoreAdd = score;
                }
            }
            return res;
        }
    }
}
