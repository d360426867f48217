// Stand-in for Unity's message dispatch: finds Awake/Start/Update/... by name on a script type (cached) and calls them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class Callbacks
    {
        static readonly Dictionary<Type, Callbacks> cache = new Dictionary<Type, Callbacks>();

        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnTriggerEnter2D, OnTriggerExit2D;

        public static Callbacks For(Type type)
        {
            lock (cache)
                return Cached(type);
        }

        static Callbacks Cached(Type type)
        {
            if (!cache.TryGetValue(type, out var cb))
                cache[type] = cb = new Callbacks
                {
                    Awake = Find(type, "Awake"), OnEnable = Find(type, "OnEnable"), Start = Find(type, "Start"),
                    Update = Find(type, "Update"), LateUpdate = Find(type, "LateUpdate"),
                    FixedUpdate = Find(type, "FixedUpdate"), OnDisable = Find(type, "OnDisable"),
                    OnDestroy = Find(type, "OnDestroy"),
                    OnTriggerEnter2D = Find(type, "OnTriggerEnter2D", typeof(Collider2D)),
                    OnTriggerExit2D = Find(type, "OnTriggerExit2D", typeof(Collider2D)),
                };
            return cb;
        }

        /// An instance method of any visibility with those parameters (none by default), searched from the type up its
        /// script base classes.
        public static MethodInfo Find(Type type, string name, params Type[] parameters)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                var m = t.GetMethod(name, flags, null, parameters, null);
                // Unity calls a message that returns void, or IEnumerator (run as a coroutine), and no other.
                if (m != null && (m.ReturnType == typeof(void) || m.ReturnType == typeof(System.Collections.IEnumerator))) return m;
            }
            return null;
        }

        /// Calls the method with those arguments; an exception is logged, as Unity does, and the frame goes on.
        public static object Call(object target, MethodInfo method, params object[] args)
        {
            if (method == null) return null;
            try { return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }
    }
}
