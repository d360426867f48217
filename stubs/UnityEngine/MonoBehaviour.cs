// Stand-in for Unity's MonoBehaviour: a script with Unity's lifecycle messages, coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableSent, started, startQueued;
        Callbacks callbacksCache;
        internal Callbacks callbacks => callbacksCache ?? (callbacksCache = Callbacks.For(GetType()));

        /// The GameObject became active in the hierarchy (or this was added to an active one): Awake, then OnEnable.
        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Callbacks.Call(this, callbacks.Awake);
            }
            if (enabled && !enableSent && !destroyed && gameObject.activeInHierarchy) SendEnable();
        }

        internal void Deactivate()
        {
            if (enableSent) SendDisable();
            Host.StopCoroutines(this);
        }

        internal override void EnabledChanged()
        {
            if (enabled && awoken && !enableSent && gameObject.activeInHierarchy) SendEnable();
            else if (!enabled && enableSent) SendDisable();
        }

        void SendEnable()
        {
            enableSent = true;
            Callbacks.Call(this, callbacks.OnEnable);
            if (!started && !startQueued)
            {
                startQueued = true;
                Host.pendingStarts.Add(this);
            }
        }

        void SendDisable()
        {
            enableSent = false;
            Callbacks.Call(this, callbacks.OnDisable);
        }

        /// Start, before the first Update; an IEnumerator Start runs as a coroutine.
        internal void RunStart()
        {
            startQueued = false;
            if (started || destroyed || !enableSent) return;
            started = true;
            if (Callbacks.Call(this, callbacks.Start) is IEnumerator routine) StartCoroutine(routine);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            co.Resume();
            if (!co.done) Host.coroutines.Add(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() => Host.StopCoroutines(this);

        /// Calls the named method after time seconds (the behaviour may be disabled meanwhile, not destroyed).
        public void Invoke(string methodName, float time) => Host.invocations.Add(new Host.Invocation(this, methodName, Time.time + time));
        public void CancelInvoke(string methodName) => Host.invocations.RemoveAll(i => i.target == this && i.method == methodName);
    }
}
