/*
 * Holds one match room's id, address, port, token and a flat list of players gathered from every
 * team. Players can be looked up by id.
 */
using System.Collections.Generic;
using EvviDor.Shared.Config;

namespace EvviDor.Model
{
    public class MatchRoomModel
    {
        public int roomId;
        public int bsPort;
        public string bsAddress;
        public string roomToken;
        public List<Fennono.TeamPlayer> players;

        public MatchRoomModel()
        {
            // The capacity of 32 only presizes the list; AddPlayers can still add more.
            players = new List<Fennono.TeamPlayer>(32);
        }

        public bool HasToken()
        {
            return !string.IsNullOrEmpty(roomToken);
        }

        public void AddPlayers(IList<Fennono.RoomTeam> data)
        {
            // Clearing first makes each call replace the list, so calling again with the same
            // teams does not duplicate players.
            players.Clear();
            for (int i = 0; i < data.Count; i++)
            {
                foreach (var player in data[i].TeamPlayers)
                {
                    players.Add(player);
                }
            }
        }

        /// <summary>
        /// Linear scan that returns the first player whose PlayerId matches. Returns null when none
        /// does, including when the list is empty.
        /// </summary>
        public Fennono.TeamPlayer FindPlayer(int id)
        {
            for (int i = 0; i < players.Count; i++)
            {
                var player = players[i];
                if (player.PlayerId == id)
                {
                    return player;
                }
            }
            return null;
        }

    }
}
