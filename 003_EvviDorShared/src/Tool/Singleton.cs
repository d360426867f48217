/*
 * Gives each MonoBehaviour subclass T one scene-wide instance in a static field. Awake sets it,
 * Instance finds it lazily by a scene search, and CreateIfNull creates it on demand. A later copy
 * destroys its own GameObject in Awake, and OnAwake runs only for the kept copy. ThreadDispatcher
 * builds on it to run actions queued from other threads inside its Update.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Krowten.Core;
using UnityEngine;

namespace EvviDor.Shared.Tool
{
    /// <summary>
    /// singleton component in scene
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        [SerializeField] private bool _dontDestroyOnLoad = false;
        
        /// <summary>
        /// This public field is set by Awake, CreateIfNull and Shutdown. Reading it directly skips
        /// the scene search that Instance does.
        /// </summary>
        public static T instance;

        public static T Instance
        {
            get
            {
                if (!instance)
                {
                    // The scene is searched only when the field is empty or its object destroyed,
                    // and the result is cached.
                    instance = FindObjectOfType<T>();
                    Debug.Log("singleton find in scene");
                    if (!instance)
                        Debug.LogWarningFormat("singleton {0} not found", typeof(T));
                }
                   
                return instance;
            }
        }

        public static void CreateIfNull()
        {
            if (instance == null)
            {
                // AddComponent runs this component's Awake at once, and that Awake sets instance
                // before this assignment.
                instance = new GameObject().AddComponent<T>();
                Debug.Log("create singleton:" + instance);
            }
                
        }
        
        void Awake()
        {
            // A second copy destroys its own GameObject, so the first instance always wins; the
            // instance may already be this one, found by Instance before this Awake ran.
            if (instance && instance != this)
            {
                Debug.LogErrorFormat("duplicated singleton:{0}", typeof(T));
                Destroy(gameObject);
                return;
            }

            if (_dontDestroyOnLoad)
                DontDestroyOnLoad(gameObject);

            // GetComponentInChildren checks this GameObject first, so this normally finds the
            // component itself.
            instance = GetComponentInChildren<T>();
            
            OnAwake();
        }

        public void Shutdown()
        {
            // The field is cleared before the destroy so that Instance searches the scene again.
            instance = default;
            Destroy(gameObject);
        }

        protected virtual void OnAwake(){}
    }

    public class ThreadDispatcher : Singleton<ThreadDispatcher>
    {
        /// <summary>
        /// When set, OnAwake disables the component, so Unity stops calling Update and the owner
        /// must call Update itself.
        /// </summary>
        [SerializeField] private bool _manual;
        
        private readonly ConcurrentQueue<System.Action> _calls = new ConcurrentQueue<System.Action>();

        protected override void OnAwake()
        {
            base.OnAwake();
            enabled = !_manual;
        }

        public void AddCall(System.Action call)
        {
            // Socket threads add calls, so the queue is a concurrent one.
            _calls.Enqueue(call);
        }

        public void Update()
        {
            // The queue is drained until empty, so a call added while draining also runs this
            // frame.
            while (_calls.TryDequeue(out var call))
            {
                call.Invoke();
            }
        }

        public static void Add(System.Action call)
        {
            Instance.AddCall(call);
        }
    }
}
