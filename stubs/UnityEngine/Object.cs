// Stand-in for Unity's Object: identity, name, "destroyed equals null", and the Instantiate/Destroy/Find entry points.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int id = --lastId;
        string objectName = "";
        internal bool destroyed;

        public string name { get => GetName(); set => SetName(value); }
        /// <summary>
        /// The stored name is returned even after destroy, where Unity throws a
        /// MissingReferenceException for a destroyed object.
        /// </summary>
        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) => objectName = value;

        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
            => Cloner.Clone(original, parent, instantiateInWorldSpace, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Cloner.Clone(original, null, false, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => Cloner.Clone(original, parent, true, (position, rotation));

        /// Destroys the object at the end of the frame (or after t seconds).
        public static void Destroy(Object obj, float t = 0f) => Host.DestroyLater(obj, t);
        public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target) => Host.KeepOnLoad(target);

        public static T FindObjectOfType<T>() where T : Object
        {
            var all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        /// The active GameObjects of the type, or the components of the type on active GameObjects.
        /// Only on the main thread, as in Unity (another thread, such as a socket's callback, gets an exception).
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            if (System.Threading.Thread.CurrentThread != Host.mainThread)
                throw new System.InvalidOperationException("FindObjectsOfType can only be called from the main thread.");
            var found = new List<T>();
            foreach (var go in Host.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (var c in go.components)
                    if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }
    }
}
