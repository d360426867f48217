/*
 * Exposes static shared instances: a generic per-type singleton holder and one team, player and
 * room model.
 */
namespace EvviDor.Model
{
    public class ModelBase<T> where T : new()
    {
        public static T Instance = new T();
    }

    public static class Models
    {
        public static TeamModel team = new TeamModel();
        public static PlayerModel player = new PlayerModel();
        public static MatchRoomModel room = new MatchRoomModel();
    }
}
