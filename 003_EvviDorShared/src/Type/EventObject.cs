/*
 * Runs a callback only while a Unity host object still exists; Invoke returns false once the host
 * is null or destroyed, even if no callback is set.
 */
using UnityEngine;
using System;

namespace EvviDor.Shared.Type
{
    public class EventObject<T>
    {
        public Action<T> handler;
        public UnityEngine.Object host;

        public bool Invoke(T arg)
        {
            if (!host)
                return false;
            if (handler != null)
                handler(arg);
            return true;
        }
    }
}
