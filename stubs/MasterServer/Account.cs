// Stand-in for the master server's player records: one account per player, kept in memory only.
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
    }
}
