/*
 * Holds numeric windows keyed by an int hash, each spanning center+left to center+right. A window
 * can expire life seconds after it was stored. Hit asks whether any live window contains a value
 * and prunes expired windows as it scans. AddTime builds windows relative to the current
 * Time.time, and the expand methods widen an existing window in place.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvviDor.Shared.Type
{
    public class TimeSection
    {
        /// <summary>
        /// The constructor sets the initial capacity; Add logs an error once that capacity is
        /// reached but still appends.
        /// </summary>
        List<Value> values;

        public TimeSection(int count)
        {
            values = new List<Value>(count);
        }

        public bool Hit(float value)
        {
            var size = values.Count;
            for (int i = 0; i < size; i++)
            {
                var v = values[i];
                // Expired windows are removed here. The scan stops at the first hit, so expired
                // entries after it stay until a later call.
                if (!v)
                {
                    values.RemoveAt(i--);
                    size--;
                    continue;
                }
                if (v.Hit(value)) return true;
            }
            return false;
        }

        /// <summary>
        /// A window with the same hash replaces the old one, which also restarts its life from the
        /// current time.
        /// </summary>
        public void Add(int hash, float left, float right, float center = 0F, float time = -1)
        {
            var value = new Value(hash, left, right, center, time);
            for (int i = 0; i < values.Count; i++)
            {
                if (values[i].hash == hash)
                {
                    values[i] = value;
                    return;
                }
            }
            if(!(values.Capacity > values.Count)) Debug.LogError("section value overflow");
            values.Add(value);
        }

        public void Add(string hash, float left, float right, float center = 0F, float time = -1)
        {
            Add(hash.GetHashCode(), left, right, center, time);
        }

        public void RExpand(int hash, float right)
        {
            for (int i = 0; i < values.Count; i++)
            {
                var v = values[i];
                if (v.hash == hash)
                {
                    v.right += right;
                    // The bounds are cached, so max has to be recomputed after right changes,
                    // since Hit reads only min and max.
                    v.max = v.right + v.center;
                    values[i] = v;
                    return;
                }
            }
        }

        public void LExpand(int hash, float left)
        {
            for (int i = 0; i < values.Count; i++)
            {
                var v = values[i];
                if (v.hash == hash)
                {
                    v.left += left;
                    v.min = v.left + v.center;
                    values[i] = v;
                    return;
                }
            }
        }

        public void Remove(int hash)
        {
            for (int i = 0; i < values.Count; i++)
            {
                if (values[i].hash == hash) values.RemoveAt(i);
            }
        }

        public void Clear()
        {
            values.Clear();
        }

        public void AddTime(int hash, float time, float delay = 0F, float length = -1)
        {
            // The window runs from now+delay to now+time: at Time.time 10, time 0.3 with delay 0.1
            // gives 10.1 to 10.3. A delay at or beyond time creates no window, and the default
            // length of -1 means the window never expires.
            if (delay >= time) return;
            Add(hash, delay, time, Time.time, length);
        }

        public void AddTime(string hash, float time, float delay = 0F, float length = -1)
        {
            AddTime(hash.GetHashCode(), time, delay, length);
        }

        public void AddTime(Object hash, float time, float delay = 0F, float length = -1)
        {
            AddTime(hash.GetInstanceID(), time, delay, length);
        }

        public struct Value
        {
            public int hash;
            public float life;
            public float tick;
            public float left;
            public float right;
            public float center;
            public float min;
            public float max;

            public Value(int hash, float left, float right, float center) : this(hash, left, right, center, 0F) { }

            public Value(int hash, float left, float right, float center, float life)
            {
                tick = Time.time;
                this.life = life;
                this.hash = hash;
                this.left = left;
                this.right = right;
                this.center = center;
                min = center + left;
                max = center + right;
            }

            public bool Hit(float value)
            {
                return (value >= min) && (value <= max);
            }

            public static implicit operator bool(Value entry)
            {
                // A life of zero or less keeps an entry alive forever, which is what the
                // four-argument constructor gives. Otherwise the entry lives for life seconds
                // after tick.
                return (entry.life <= 0F) || ((Time.time - entry.tick) <= entry.life);
            }
        }
    }
}
