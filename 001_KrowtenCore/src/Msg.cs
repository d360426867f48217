namespace Krowten.Core
{
    /// <summary>
    /// Message type ids; every value must stay unique.
    /// </summary>
    public class Msg
    {
        public const short PriVar = 50;
        public const short PubVar = 51;
        public const short Spawn = 52;
        public const short SceneSpawn = 53;
        public const short Authority = 54;
        public const short Destroy = 55;
        public const short Rpc = 56;
        /// <summary>
        /// Carries the replies, matched to their requests by the registered id.
        /// </summary>
        public const short Response = 57;
        /// <summary>
        /// SyncList operations occupy ids 90 to 93.
        /// </summary>
        public const short SyncListAdd = 90;
        public const short SyncListRemove = 91;
        public const short SyncListUpdate = 92;
        public const short SyncListClear = 93;
    }
}
