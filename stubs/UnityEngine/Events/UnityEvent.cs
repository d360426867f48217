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
        /// target's method of that name, given the event's arguments, or argument (an Object, int, float, string or
        /// bool, as the inspector offers), or nothing, as its parameters ask.
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            var call = new PersistentCall { target = target, methodName = methodName };
            switch (argument)
            {
                case null: break;
                case Object o: call.argument = o; call.mode = 1; break;
                case int i: call.intArgument = i; call.mode = 2; break;
                case float f: call.floatArgument = f; call.mode = 3; break;
                case string t: call.stringArgument = t; call.mode = 4; break;
                case bool b: call.boolArgument = b; call.mode = 5; break;
                default: throw new ArgumentException("the inspector takes no argument of type " + argument.GetType());
            }
            persistentCalls.Add(call);
        }

        public void AddListener(TAction call) => listeners.Add(call);
        public void RemoveListener(TAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        protected TAction[] Listeners => listeners.ToArray();

        protected void InvokePersistent(params object[] args)
        {
            foreach (var call in persistentCalls.ToArray())
            {
                if (!call.target) continue;
                bool fixedArgument = call.mode != 0;
                var methods = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                var given = fixedArgument ? new object[] { call.Argument } : args;
                // Among overloads, the one whose parameters take the arguments, as the inspector binds by signature.
                var method = Array.Find(methods, m => m.Name == call.methodName && Takes(m.GetParameters(), given))
                    ?? Array.Find(methods, m => m.Name == call.methodName && m.GetParameters().Length == 0);
                if (method == null) { Debug.LogError("Missing method " + call.methodName + " on " + call.target); continue; }
                int count = method.GetParameters().Length;
                try { method.Invoke(call.target, count == 0 ? null : given); }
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
        // The fixed argument, kept as the inspector keeps it: mode 0 none, 1 Object, 2 int, 3 float, 4 string, 5 bool.
        public int mode;
        public Object argument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;

        public object Argument => mode switch { 1 => argument, 2 => intArgument, 3 => floatArgument, 4 => stringArgument, 5 => boolArgument, _ => null };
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
