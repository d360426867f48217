// Stand-in for the master server's player records: one account per player (login, profile, follows, doodle
// loadout, mails), kept in memory only.
using System.Collections.Generic;

namespace EvviDor.Stubs
{
    public class Account
    {
        public int id;
        /// Null for a guest account.
        public string mobile;
        /// The login token; null after a logout until the next login gives a new one.
        public string token;
        public string nickName = string.Empty;
        public string head = string.Empty;
        public int gold;
        public int level;
        /// The server chosen with SelectServer, 0 before any.
        public int serverId;

        // The profile that PlayerMyInfo shows and EditPlayerInfo changes; province and city are indexes of the
        // client's lists, gender 0 none, 1 male, 2 female.
        public int gender;
        public int province;
        public int city;
        public int age;
        public int stars;
        public string signature = string.Empty;
        public int score;
        /// The players who liked this one, and the ones this one follows.
        public readonly HashSet<int> likedBy = new HashSet<int>();
        public readonly HashSet<int> follows = new HashSet<int>();
        /// The doodle loadout: emoji id by doodle slot.
        public readonly SortedDictionary<int, int> emojis = new SortedDictionary<int, int>();
        public readonly List<Fennono.Mail> mails = new List<Fennono.Mail>();
    }
}
