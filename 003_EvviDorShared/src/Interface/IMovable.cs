/*
 * Single query reporting whether an object can currently move.
 */
using UnityEngine;

namespace EvviDor.Shared.Interface
{
    public interface IMovable
    {
        bool Movable();
    }
}
