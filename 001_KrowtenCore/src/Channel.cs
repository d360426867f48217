/*
 * Channel numbers passed to SendWriter; Messager sends everything on Reliable.
 */
namespace Krowten.Core
{
    public class Channel
    {
        public const int Reliable = 0;
        public const int Unreliable = 1;
    }
}
