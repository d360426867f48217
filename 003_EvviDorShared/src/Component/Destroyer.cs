/*
 * Gives a GameObject a lifetime. While enabled it is registered with the shared
 * UpdateSystem<Destroyer>, and each OnUpdate checks whether lifeTime seconds have passed since
 * timer. On expiry Shutdown runs once: it fires end and then, according to type, deactivates the
 * object, destroys it or disables this component. Enabling calls Reset, which rearms Shutdown,
 * restarts the timer and fires start, so a reactivated object gets a fresh lifetime.
 */
using UnityEngine;
using UnityEngine.Events;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.Shared.Component
{
    public class Destroyer : MonoBehaviour, IUpdater
    {
        public bool debug;
        public UnityEvent start = new UnityEvent();
        public UnityEvent end = new UnityEvent();
        public LifeType type;
        public float lifeTime;
        float timer;
        bool shutdown;
        /// <summary>
        /// Setting a value of 0 or less disables the component and takes it out of the update list.
        /// A positive value enables it, and if it was disabled, OnEnable also calls Reset and fires
        /// start.
        /// </summary>
        public float LifeTime
        {
            get => lifeTime;
            set
            {
                lifeTime = value;
                timer = Time.time; // get new start time
                bool state = value > 0;
                if (enabled != state) enabled = state;
            }
        }
        /// <summary>
        /// timer is overwritten with the stop time in Shutdown, so after shutdown these timing
        /// properties count from that moment.
        /// </summary>
        public bool timeup
        {
            get
            {
                return Time.time - timer >= lifeTime;
            }
        }
        public float timeLeft
        {
            get
            {
                return Mathf.Max(0, lifeTime - (Time.time - timer));
            }
        }
        public float timePass
        {
            get
            {
                return Time.time - timer;
            }
        }
        void OnEnable()
        {
            Reset();
            Singleton<UpdateSystem<Destroyer>>.instance.AddUpdater(this);
        }
        void OnDisable()
        {
            Singleton<UpdateSystem<Destroyer>>.instance.RemoveUpdater(this);
        }

        public void OnUpdate()
        {
            float time = Time.time;
            float dif = time - timer;
            // With lifeTime 0 the first update already meets the condition, so the object shuts
            // down one frame after it is enabled.
            if (dif >= lifeTime)
            {
                Shutdown(time);
            }
        }
        public void Shutdown(float time, bool timeout = true)
        {
            // The guard keeps end and the LifeType action to once per lifetime; only Reset clears
            // it.
            if (shutdown) return;
            if (debug) Debug.Log("lifeTime:" + lifeTime.ToString("f3") + " timer:" + timer.ToString("f3"));
            timer = time;//record stop time
            shutdown = true;
            // Passing timeout as false shuts down without invoking end.
            if (timeout) // timeout, destroy event not triggered
                end.Invoke();
            // None and NetDestroy take no action here; the component stays registered and later
            // updates return at the guard.
            switch (type)
            {
                case LifeType.Pool:
                    // Deactivating runs OnDisable, which removes this entry mid-pass and makes the
                    // update loop reindex.
                    gameObject.SetActive(false);
                    break;
                case LifeType.Destroy:
                    Destroy(gameObject);
                    break;
                case LifeType.Disable:
                    enabled = false;
                    break;
            }
        }
        public void Reset()
        {
            shutdown = false;
            timer = Time.time;
            start.Invoke();
        }
        /// <summary>
        /// Ends go's lifetime now, with end fired and its LifeType applied. Only a Destroyer on go
        /// itself is looked up, and without one nothing happens.
        /// </summary>
        public static void Recycle(GameObject go)
        {
            var des = go.GetComponent<Destroyer>();
            if (des) des.Shutdown(Time.time);
        }
    }
}
