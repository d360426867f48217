/*
 * Groups players into teams by their teamId, creating a team on the first add.
 */
using System.Collections.Generic;
using UnityEngine;
using EvviDor.Shared.Tool;

namespace EvviDor.Client
{
    public class TeamManager : Singleton<TeamManager>
    {
        public Dictionary<int, TeamInfo> teams;

        protected override void OnAwake()
        {
            teams = new Dictionary<int, TeamInfo>();
        }

        /// <summary>
        /// Returns null when no team has this id.
        /// </summary>
        public TeamInfo Find(int teamId)
    {
        TeamInfo team;
        teams.TryGetValue(teamId, out team);
        return team;
    }

    /// <summary>
    /// Adding the same player twice lists it twice.
    /// </summary>
    public void Add(Player player)
    {
        TeamInfo team;
        sbyte id = player.teamId;
        if (!teams.TryGetValue(id, out team))
        {
            // 5 is only the starting capacity of the member list, not a size limit.
            TeamInfo newTeam = new TeamInfo(id, 5);
            teams[id] = newTeam;
            team = newTeam;
        }
        team.members.Add(player);
    }

    /// <summary>
    /// A team emptied here stays in the dictionary.
    /// </summary>
    public void Remove(Player player)
    {
        TeamInfo team;
        sbyte id = player.teamId;
        if (teams.TryGetValue(id, out team))
        {
            team.members.Remove(player);
        }
    }

    }

    public class TeamInfo
    {
        public int id;
        public int rank;
        public int score;
        
        public List<Player> members;

        /// <summary>
        /// count sets the members list's initial capacity.
        /// </summary>
        public TeamInfo(int id, int count)
        {
            this.id = id;
            members = new List<Player>(count);
        }
    }
}
