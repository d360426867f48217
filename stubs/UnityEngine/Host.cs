// Stand-in for Unity's player loop: the stand-in's own API that runs frames and keeps the live objects.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Host
    {
        /// Seconds of game time that one Frame() advances (before Time.timeScale).
        public static float frameDelta = 1f / 60f;

        /// Called each frame after the posted actions, before Start/FixedUpdate/Update.
        public static event Action onFrame;

        /// The scene handle of objects kept by DontDestroyOnLoad; new root objects join activeScene.
        internal const int KeptScene = -1;
        internal static int activeScene;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(Object obj, float at)> delayedDestroys = new List<(Object, float)>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();

        internal sealed class Invocation
        {
            public readonly MonoBehaviour target;
            public readonly string method;
            public readonly float at;
            public Invocation(MonoBehaviour target, string method, float at) { this.target = target; this.method = method; this.at = at; }
        }

        /// The thread that runs the frames (the one that last ran Frame or Reset), Unity's main thread: the only one
        /// that may look objects up.
        internal static Thread mainThread = Thread.CurrentThread;

        /// Queues an action from any thread; it runs on the main thread at the start of the next frame.
        public static void Post(Action action) => posted.Enqueue(action);

        /// Runs one frame, in Unity's order.
        public static void Frame()
        {
            mainThread = Thread.CurrentThread;
            Time.Advance(frameDelta);
            while (posted.TryDequeue(out var action)) Run(action);
            // Input is handled after the Starts of objects made in the last frame, as Unity's EventSystem does in its Update.
            RunStarts();
            Run(onFrame);
            RunStarts();
            while (Time.fixedDeltaTime > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Each(cb => cb.FixedUpdate);
                Physics2D.Step();
                Time.inFixedStep = false;
            }
            RunStarts();
            Each(cb => cb.Update);
            RunInvocations();
            RunCoroutines();
            Each(cb => cb.LateUpdate);
            EndOfFrame();
        }

        /// Makes a root GameObject a prefab asset: outside every scene (scene changes keep it), never active in the
        /// hierarchy, so nothing added to it or its children wakes; Instantiate makes live copies of it.
        public static void MarkPrefab(GameObject root)
        {
            if (root.transform.parent != null) { Debug.LogError("Only a root GameObject can be a prefab: " + root.name); return; }
            bool was = root.activeInHierarchy;
            root.isPrefab = true;
            if (was) root.HierarchyActiveChanged(false);
        }

        /// Destroys every object at once (DontDestroyOnLoad ones too), empties the queues and resets Time.
        public static void Reset()
        {
            mainThread = Thread.CurrentThread;
            foreach (var go in objects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            pendingStarts.Clear();
            coroutines.Clear();
            invocations.Clear();
            destroyQueue.Clear();
            delayedDestroys.Clear();
            while (posted.TryDequeue(out _)) { }
            activeScene = 0;
            Time.Reset();
            if (reset != null) reset();
        }

        /// Raised by Reset, for the stand-in's other queues (scene loads due).
        internal static event Action reset;

        /// The root objects of a scene (activeScene, KeptScene, ...), for SceneManager.
        internal static List<GameObject> Roots(int scene)
            => objects.FindAll(go => go.transform.parent == null && go.sceneHandle == scene && !go.isPrefab);

        /// Ends at once every object not kept by DontDestroyOnLoad, as a scene change does.
        internal static void DestroyUnkept()
        {
            foreach (var go in objects.ToArray())
                if (go.transform.parent == null && go.sceneHandle != KeptScene && !go.isPrefab) DestroyNow(go);
        }

        static void Run(Action action)
        {
            try { action?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void RunStarts()
        {
            while (pendingStarts.Count > 0)
            {
                var batch = pendingStarts.ToArray();
                pendingStarts.Clear();
                foreach (var mb in batch) mb.RunStart();
            }
        }

        static void Each(Func<Callbacks, MethodInfo> message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && mb.enableSent && !mb.destroyed)
                    Callbacks.Call(mb, message(mb.callbacks));
        }

        static void RunInvocations()
        {
            foreach (var inv in invocations.ToArray())
            {
                if (Time.time < inv.at || !invocations.Remove(inv) || inv.target.destroyed) continue;
                var method = Callbacks.Find(inv.target.GetType(), inv.method);
                if (method == null) Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
                else Callbacks.Call(inv.target, method);
            }
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.Ready()) co.Resume();
            coroutines.RemoveAll(co => co.done);
        }

        /// A coroutine waiting on one that just finished goes on at once, as in Unity.
        internal static void ResumeWaitersOf(Coroutine finished)
        {
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.IsWaitingFor(finished)) co.Resume();
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines)
                if (co.owner == owner) co.done = true;
        }

        static void EndOfFrame()
        {
            foreach (var d in delayedDestroys.ToArray())
                if (Time.time >= d.at && delayedDestroys.Remove(d)) destroyQueue.Add(d.obj);
            while (destroyQueue.Count > 0)
            {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyLater(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null)) return;
            if (delay > 0f) delayedDestroys.Add((obj, Time.time + delay));
            else destroyQueue.Add(obj);
        }

        /// Ends the object now: OnDisable, OnDestroy, then it is detached and equals null.
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    var all = new List<GameObject>();
                    Collect(go, all);
                    foreach (var g in all)
                        foreach (var c in g.components.ToArray())
                            if (c is MonoBehaviour mb) mb.Deactivate();
                    foreach (var g in all)
                        foreach (var c in g.components.ToArray())
                            if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Callbacks.Call(mb, mb.callbacks.OnDestroy);
                    go.transform.parent?.children.Remove(go.transform);
                    foreach (var g in all)
                    {
                        g.destroyed = true;
                        objects.Remove(g);
                        foreach (var c in g.components) Forget(c);
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour behaviour)
                    {
                        behaviour.Deactivate();
                        if (behaviour.awoken) Callbacks.Call(behaviour, behaviour.callbacks.OnDestroy);
                    }
                    c.gameObject.components.Remove(c);
                    Forget(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var child in go.transform.children) Collect(child.gameObject, into);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (!(c is MonoBehaviour mb)) return;
            behaviours.Remove(mb);
            pendingStarts.Remove(mb);
            invocations.RemoveAll(i => i.target == mb);
            StopCoroutines(mb);
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (ReferenceEquals(go, null)) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.sceneHandle = KeptScene;
        }
    }
}
