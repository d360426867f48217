/*
 * Raw rank row: a uid, a byte rank up to 255, and a ushort score up to 65535.
 */
namespace EvviDor.UI
{
    public struct RankRawData
    {
        public int uid;
        public byte rank;
        public ushort score;
    }
}
