/*
 * Exposes an int id, which Extension.Find matches list items by.
 */
namespace Krowten.Core
{
	public interface IIdentifier
	{
		int id { get; }
	}
}
