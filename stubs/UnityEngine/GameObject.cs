// Stand-in for Unity's GameObject: a named, activatable holder of components, with a Transform first.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        /// The scene of a root object (Host.activeScene or Host.KeptScene); children belong to their root's.
        internal int sceneHandle;
        /// A prefab asset (see Host.MarkPrefab): outside the scenes and never active in the hierarchy.
        internal bool isPrefab;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            sceneHandle = Host.activeScene;
            Attach(new Transform());
            Host.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// This stub keeps any int because it makes no range check, unlike Unity, which takes only
        /// layers 0 to 31 and logs an error for any other value.
        /// </summary>
        public int layer { get; set; }
        internal int scene => transform.root.gameObject.sceneHandle;

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null ? !isPrefab : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) HierarchyActiveChanged(!was);
        }

        internal void SetActiveQuietly(bool value) => active = value;

        /// Runs Awake/OnEnable (or OnDisable) over this object and its children whose activeInHierarchy changed.
        internal void HierarchyActiveChanged(bool nowActive)
        {
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (nowActive) mb.Activate(); else mb.Deactivate();
            }
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.active) child.gameObject.HierarchyActiveChanged(nowActive);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Host.behaviours.Add(mb);
                if (activeInHierarchy) mb.Activate();
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(transform)) transform.ReplaceWith((Transform)Activator.CreateInstance(type, true));
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            SerializedFields.FillNulls(c);
            Attach(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() => All<T>(this, false, true).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var found = All<T>(this, true, includeInactive);
            return found.Count > 0 ? found[0] : default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => All<T>(this, true, includeInactive).ToArray();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (var c in t.gameObject.components)
                    if (c is T found) return found;
            }
            return default;
        }

        static List<T> All<T>(GameObject go, bool children, bool includeInactive, List<T> into = null)
        {
            into = into ?? new List<T>();
            if (!includeInactive && !go.activeInHierarchy) return into;
            foreach (var c in go.components)
                if (c is T t) into.Add(t);
            if (children)
                foreach (var child in go.transform.children)
                    All(child.gameObject, true, includeInactive, into);
            return into;
        }
    }
}
