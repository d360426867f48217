/*
 * Time window measured against Unity's Time.time, where timer marks when the window began and
 * length how long it lasts. Start and Boom restart the window, percent and left report progress
 * through it, and outside/inside say whether it has elapsed. Reset moves timer to float.MinValue,
 * so the window reads as long over.
 */
using System;
using UnityEngine;

namespace EvviDor.Shared.Type
{
    [Serializable]
    public class Interval
    {
        public float length;
        [NonSerialized]
        public float timer;
        /// <summary>
        /// Raised by both Start overloads but not by Boom or by the percent setter.
        /// </summary>
        public event Action<Interval> onStart;
        public Interval() : this(0)
        {
        }

        public Interval(float time)
        {
            Reset(time);
        }

        public float left => length * (1 - percent);
        public float percent
        {
            get
            {
                float time = Time.time - timer;
                if (time < 0) return 0;
                if (time > length) return 1;
                return time / length;
            }
            set
            {
                // Values outside 0..1 are ignored rather than clamped.
                if (value < 0 || value > 1)
                    return;
                // Backdates timer so that percent reads back as value; e.g. length 2 and value
                // 0.25 put timer 0.5 s before now.
                timer = Time.time - value * length;
            }
        }

        public bool outside
        {
            get { return Time.time - timer > length; }
        }

        public bool inside => !outside;

        public void Start(float time)
        {
            length = time;
            timer = Time.time;
            if (onStart != null) onStart(this);
        }

        public void Start()
        {
            timer = Time.time;
            if (onStart != null) onStart(this);
        }

        public bool Boom()
        {
            float time = Time.time;
            // Fires at most once per length: when the window has elapsed, it restarts at now and
            // returns true.
            bool stat = time - timer > length;
            if (stat) timer = time;
            return stat;
        }

        public void Reset()
        {
            timer = float.MinValue;
        }

        public void Reset(float time)
        {
            Reset();
            length = time;
        }

        /// <summary>
        /// True when the interval is disabled (length zero or less) or when its window has elapsed.
        /// </summary>
        public static implicit operator bool(Interval c)
        {
            return c.length <= 0 || c.outside;
        }
    }
}
