/*
 * Reset hook for pooled objects, given an init flag and an index.
 */
namespace EvviDor.Shared.Interface
{
    public interface IPoolable
    {
        void PoolReset(bool init, int index);
    }
}
