// Stand-in for Unity's SerializeField: a private field that Instantiate and JsonUtility treat as serialized.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
