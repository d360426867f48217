/*
 * Defines a player profile with its chosen role and a team of mates built on that profile. A
 * profile can be filled from a player-info response, which falls back to a default avatar when the
 * response has none.
 */
using EvviDor.Shared.Config;

namespace EvviDor.Model
{
    public class TeamModel
    {
        public Team8Model[] mates;

        /// <summary>
        /// Reads index 0 directly, so it throws when mates is null or empty; check HasMate first.
        /// </summary>
        public Team8Model mate1
        {
            get
            {
                return mates[0];
            }
        }

        public bool HasMate()
        {
            return mates != null && mates.Length > 0;
        }
    }

    public class PlayerModel
    {
        public int id;
        public string nickName;
        public string avatar;
        /// <summary>
        /// 段位
        /// </summary>
        public int rank;
        /// <summary>
        /// 金币
        /// </summary>
        public int coin;
        //player role info
        public int roleId;
        public PlayerConfig roleConfig;

        /// <summary>
        /// Keeps roleId and roleConfig in step. The config must not be null, since its id is read
        /// first.
        /// </summary>
        public void SetRole(PlayerConfig config)
        {
            roleId = config.id;
            roleConfig = config;
        }

        /// <summary>
        /// Copies name, head, gold and level only; id and role fields keep their previous values.
        /// </summary>
        public void ParseFrom(Fennono.PlayerInfoRes res)
        {
            nickName = res.NickName;
            avatar = res.Head;
            coin = res.Gold;
            rank = res.Level;
            if (string.IsNullOrEmpty(avatar))
            {
                avatar = DefaultAvatar;
            }
        }

        private const string DefaultAvatar = "avatar_001";
    }

    public class Team8Model : PlayerModel
    {
        public bool leader;
        public Fennono.TeamPlayer team8;
    }

}
