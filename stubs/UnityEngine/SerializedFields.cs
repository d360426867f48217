// Stand-in for Unity's serialization rules: which fields Unity would serialize (used by Instantiate and JsonUtility).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        static readonly ConcurrentDictionary<Type, FieldInfo[]> cache = new ConcurrentDictionary<Type, FieldInfo[]>();

        /// Public fields and [SerializeField] ones of serializable types, base class first, without [NonSerialized],
        /// static or readonly ones. The stand-in's own components keep their state in private fields, all of them count.
        public static FieldInfo[] Of(Type type) => cache.GetOrAdd(type, t =>
        {
            var chain = new List<Type>();
            for (; t != null && !IsEngineBase(t); t = t.BaseType) chain.Insert(0, t);
            var fields = new List<FieldInfo>();
            foreach (var c in chain)
                foreach (var f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !IsSerializable(f.FieldType)) continue;
                    if (f.IsPublic || c.Assembly == typeof(Object).Assembly || f.IsDefined(typeof(SerializeField), false))
                        fields.Add(f);
                }
            return fields.ToArray();
        });

        static bool IsEngineBase(Type t) => t == typeof(object) || t == typeof(ValueType) || t == typeof(Object)
            || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
            || t == typeof(ScriptableObject) || t == typeof(Transform);

        public static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (IsList(t)) return IsElement(t.GetGenericArguments()[0]);
            return IsSerializableClass(t);
        }

        static bool IsElement(Type t) => !t.IsArray && !IsList(t) && IsSerializable(t);

        public static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// A [Serializable] class or struct of the project's (or the stand-in's), not of the framework.
        public static bool IsSerializableClass(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface
            && !t.ContainsGenericParameters && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
            && !(t.Namespace ?? "").StartsWith("System");

        /// Gives null lists, arrays and [Serializable] class fields an empty instance, as Unity's serializer does
        /// for a component it creates.
        public static void FillNulls(object target)
        {
            foreach (var f in Of(target.GetType()))
            {
                if (f.GetValue(target) != null || f.FieldType == typeof(string) || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                if (f.FieldType.IsArray) f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (!f.FieldType.IsValueType) f.SetValue(target, New(f.FieldType));
            }
        }

        /// A new instance, constructed as Unity does (field initializers run) where there is a parameterless constructor.
        public static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true)
            : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
    }
}
