/*
 * Holds per-player bush state: bushable is bushTime read as a bool, and dead turns true once the
 * tracked transform is destroyed.
 */
using UnityEngine;
using EvviDor.Shared.Type;

namespace EvviDor.Client
{
    public class Busher
    {
        public IBushit bushit;
        public Transform transform;

        public Interval bushTime = new Interval();
        public bool bushable => bushTime;

        public bool bushing;
        public bool insideBush;

        public bool dead => !transform;

        public bool CanBush()
        {
            return !bushing && bushable;
        }
    }
}
