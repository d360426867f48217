/*
 * Values for Serializer's type argument; the JSON base version ignores them.
 */
namespace Krowten.Core
{
	public class SerializeType
	{
		public const int Uncompress = 1;
		public const int Compress = 2;
	}
}
