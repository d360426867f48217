/*
 * Team data whose realm decides alliance and hostility. The lookups by id resolve the teams with
 * FindTeam first. A missing team counts as hostile and never as an ally.
 */
using UnityEngine;
namespace EvviDor.Shared.Config
{
	public class TeamConfig : ConfigObject<TeamConfig>
	{
		[Header("队伍名称")]
		public string teamName;

		[Header("队伍阵营")]
		public int realm;

		[Header("队伍颜色")]
		public Color color;

		public bool NoTeam(){
			// Id 0 marks the no-team entry.
			return id == 0;
		}
		public bool Neutral(){
			// Realm 0 is neutral: hostile to every team and allied with none, including teams of
			// its own realm.
			return realm == 0;
		}
		public override string Name
		{
			get
			{
				return teamName;
			}
		}
		public bool IsHostile(TeamConfig other){
			return IsHostile (this, other);
		}
		public bool IsAlly(TeamConfig other){
			return IsAlly (this, other);
		}
		public static TeamConfig FindTeam(int id){
			for (int i = 0; i < configs.Length; i++) {
				var t = configs [i];
				if (t.id == id)
					return t;
			}
			return null;
		}
		public static bool IsAlly(TeamConfig t1, TeamConfig t2){
			// Neutral teams are checked first, so two neutral teams are not allies even though
			// both realms are 0.
			if (t1.Neutral() || t2.Neutral())
				return false;
			return t1.realm == t2.realm;
		}
		public static bool IsAlly(int t1, int t2){
			var team1 = FindTeam (t1);
			if (team1 == null)
				return false;
			var team2 = FindTeam (t2);
			if (team2 == null)
				return false;
			return IsAlly (team1, team2);
		}
		public static bool IsHostile(TeamConfig t1, TeamConfig t2){
			// This mirrors IsAlly, except that a team with a non-zero realm is hostile neither to
			// itself nor to its realm mates.
			if (t1.Neutral() || t2.Neutral())
				return true;
			return t1.realm != t2.realm;
		}
		public static bool IsHostile(int t1, int t2){
			var team1 = FindTeam (t1);
			// An id with no matching entry makes the pair hostile.
			if (team1 == null)
				return true;
			var team2 = FindTeam (t2);
			if (team2 == null)
				return true;
			return IsHostile (team1, team2);
		}
	}
}
