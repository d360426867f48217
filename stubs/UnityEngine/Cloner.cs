// Stand-in for Unity's Instantiate: copies a hierarchy and its serialized fields, pointing inner references at the copies.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class Cloner
    {
        const int MaxDepth = 10;
        readonly Dictionary<Object, Object> map = new Dictionary<Object, Object>();
        readonly List<(Component from, Component to)> pairs = new List<(Component, Component)>();

        public static T Clone<T>(T original, Transform parent, bool worldSpace, (Vector3 position, Quaternion rotation)? placement) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var cloner = new Cloner();
            if (!(original is GameObject) && !(original is Component))
            {
                var type = original.GetType();
                var copy = original is ScriptableObject ? ScriptableObject.CreateInstance(type) : (Object)SerializedFields.New(type);
                cloner.CopyFields(original, copy, 0);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var root = cloner.Copy(source);
            root.name = source.name + "(Clone)";
            foreach (var (from, to) in cloner.pairs) cloner.CopyFields(from, to, 0);

            var t = root.transform;
            if (placement.HasValue) { t.position = placement.Value.position; t.rotation = placement.Value.rotation; }
            else if (parent == null || worldSpace) { t.position = source.transform.position; t.rotation = source.transform.rotation; }
            if (parent != null) t.SetParent(parent, worldSpace);
            root.SetActiveQuietly(source.activeSelf);
            if (root.activeInHierarchy) root.HierarchyActiveChanged(true);
            return (T)cloner.map[original];
        }

        /// A copy of the object and its children, inactive, with the components created but their fields not yet set.
        GameObject Copy(GameObject source)
        {
            var copy = new GameObject(source.name);
            copy.SetActiveQuietly(false);
            copy.layer = source.layer;
            map[source] = copy;
            var st = source.transform;
            if (st.GetType() != typeof(Transform)) copy.AddComponent(st.GetType());
            var ct = copy.transform;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            map[st] = ct;
            pairs.Add((st, ct));
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)cc).enabled = b.enabled;
                copy.Attach(cc);
                map[c] = cc;
                pairs.Add((c, cc));
            }
            foreach (var child in st.children)
            {
                var cc = Copy(child.gameObject);
                cc.transform.SetParent(ct, false);
                cc.SetActiveQuietly(child.gameObject.activeSelf);
            }
            return copy;
        }

        void CopyFields(object from, object to, int depth)
        {
            (from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in SerializedFields.Of(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, depth));
            (to as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        object CopyValue(object value, Type type, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
                return value is Object o && map.TryGetValue(o, out var mapped) ? mapped : value;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return value;
            if (type.IsValueType && type.Assembly == typeof(Object).Assembly) return value;
            if (type.IsArray)
            {
                var source = (Array)value;
                var element = type.GetElementType();
                var array = Array.CreateInstance(element, source?.Length ?? 0);
                for (int i = 0; i < array.Length; i++) array.SetValue(CopyValue(source.GetValue(i), element, depth), i);
                return array;
            }
            if (SerializedFields.IsList(type))
            {
                var element = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                if (value != null)
                    foreach (var item in (IList)value) list.Add(CopyValue(item, element, depth));
                return list;
            }
            if (depth >= MaxDepth) return type.IsValueType ? value : null;
            // A [Serializable] class or struct: Unity has no null for it, a missing one comes back as a new instance.
            var copy = SerializedFields.New(type);
            if (value != null) CopyFields(value, copy, depth + 1);
            return copy;
        }
    }
}
