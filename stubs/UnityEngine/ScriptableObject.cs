// Stand-in for Unity's ScriptableObject: a data asset object (not in a scene), made by CreateInstance.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// A new instance; its Awake and OnEnable run at once, as in Unity.
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            var cb = Callbacks.For(type);
            Callbacks.Call(so, cb.Awake);
            Callbacks.Call(so, cb.OnEnable);
            return so;
        }
    }
}
