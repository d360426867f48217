// Stand-in for Unity's UnityEvent: the persistent calls set in the inspector (a target and a method name, copied by
// Instantiate with the target pointed at the copy), then the runtime listeners (not copied), called by Invoke.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        [NonSerialized] readonly List<TAction> listeners = new List<TAction>();
        List<PersistentCall> persistentCalls = new List<PersistentCall>();

        /// The stand-in's own, for the player program's scene and prefab data: a call wired in the inspector, to the
        /// target's method of that name, given the event's arguments, or argument, or nothing, as its parameters ask.
        public void AddPersistentListener(Object target, string methodName, Object argument = null)
            => persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });

        public void AddListener(TAction call) => listeners.Add(call);
        public void RemoveListener(TAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        protected TAction[] Listeners => listeners.ToArray();

        protected void InvokePersistent(params object[] args)
        {
            foreach (var call in persistentCalls.ToArray())
            {
                if (!call.target) continue;
                bool fixedArgument = !ReferenceEquals(call.argument, null);
                var methods = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                var given = fixedArgument ? new object[] { call.argument } : args;
                // Among overloads, the one whose parameters take the arguments, as the inspector binds by signature.
                var method = Array.Find(methods, m => m.Name == call.methodName && Takes(m.GetParameters(), given))
                    ?? Array.Find(methods, m => m.Name == call.methodName && m.GetParameters().Length == 0);
                if (method == null) { Debug.LogError("Missing method " + call.methodName + " on " + call.target); continue; }
                int count = method.GetParameters().Length;
                try { method.Invoke(call.target, count == 0 ? null : fixedArgument ? new object[] { call.argument } : args); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        static bool Takes(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length) return false;
            for (int i = 0; i < args.Length; i++)
                if (args[i] == null ? parameters[i].ParameterType.IsValueType : !parameters[i].ParameterType.IsInstanceOfType(args[i])) return false;
            return true;
        }
    }

    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public Object argument;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { InvokePersistent(); foreach (var call in Listeners) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (var call in Listeners) call(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0, arg1); foreach (var call in Listeners) call(arg0, arg1); }
    }
}
