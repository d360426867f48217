/*
 * Exposes a team id as a signed byte, allowing 256 distinct values.
 */
namespace EvviDor.Shared.Interface
{
    public interface ITeam
    {
        sbyte teamId { get; }
    }
}
