/*
 * Lets an object accept or reject a buff and react to buff operations.
 */
using EvviDor.Shared.Type;

namespace EvviDor.Shared.Interface
{
    public interface IBuffable
    {
        bool BuffFilter(Type.IBuff buff);
        void OnBuffed(BuffOp op, int ind, IBuff buff);
    }
}
