/*
 * Wraps a value together with a default it can be reset to, and dirty is true whenever the value
 * differs from the default by Equals. The bool, float and int subclasses fix the type and require
 * a starting value.
 */
using System;

namespace EvviDor.Shared.Type
{
    [Serializable]
    public class DirtyValue<T> where T : IEquatable<T>
    {
        public T value;
        public T defaultValue { get; set; }

        public bool dirty => !defaultValue.Equals(value);

        public DirtyValue(T defVal)
        {
            value = defVal;
            defaultValue = defVal;
        }

        public DirtyValue() { }

        public void Reset()
        {
            value = defaultValue;
        }

        /// <summary>
        /// Lets the wrapper be read directly as its value.
        /// </summary>
        public static implicit operator T(DirtyValue<T> obj)
        {
            return obj.value;
        }
    }

    [Serializable]
    public class DirtyBool : DirtyValue<bool>
    {
        public DirtyBool(bool value) : base(value) { }
    }
    [Serializable]
    public class DirtyFloat : DirtyValue<float>
    {
        public DirtyFloat(float value) : base(value) { }
    }
    [Serializable]
    public class DirtyInt : DirtyValue<int>
    {
        public DirtyInt(int value) : base(value) { }
    }
}
