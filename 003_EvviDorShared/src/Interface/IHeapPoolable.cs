/*
 * Poolable object that also exposes a readable and settable active state.
 */
namespace EvviDor.Shared.Interface
{
    public interface IHeapPoolable : IPoolable
    {
        bool IsActive();
        void SetActive(bool value);
    }
}
