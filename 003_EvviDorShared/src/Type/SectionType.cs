/*
 * Two range helpers. SectionValue is a float span with nullable bounds, where null means unset;
 * Set, SetLeft and SetRight only widen it, and the Expand methods push its bounds outward.
 * HashSection keeps keyed, inclusive [min, max] ranges of any comparable type, each of which may
 * expire after a set time. Its Hit reports whether a value falls inside any live range and removes
 * expired ranges as it goes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvviDor.Shared.Interface;

namespace EvviDor.Shared.Type
{
    public class SectionValue
    {
        public float? min;
        public float? max;

        /// <summary>
        /// Excludes both ends and is false while either bound is unset; e.g. min 1 and max 3 give
        /// true for 2 but false for 1 and 3.
        /// </summary>
        public bool Inside(float value)
        {
            return min != null && max != null && value > min && value < max;
        }

        public void SetRight(float value)
        {
            if (max == null || value > max)
                max = value;
        }
        public void SetLeft(float value)
        {
            if (min == null || value < min)
                min = value;
        }

        /// <summary>
        /// Builds a span around c; e.g. c 5, left 2 and right 1 give 3 to 6, merged with any
        /// existing bounds.
        /// </summary>
        public void Set(float c, float left, float right)
        {
            Set(c - left, c + right);
        }
        /// <summary>
        /// Only widens the span; e.g. existing bounds 0..10 with Set(2, 12) become 0..12.
        /// </summary>
        public void Set(float left, float right)
        {
            if (min == null || left < min)
                min = left;
            if (max == null || right > max)
                max = right;
        }

        public void Clear()
        {
            min = max = null;
        }


        public void Expand(float value)
        {
            LeftExpand(value);
            RightExpand(value);
        }

        public void Expand(float left, float right)
        {
            LeftExpand(left);
            RightExpand(right);
        }

        /// <summary>
        /// On an unset bound, the value becomes the bound itself rather than an offset; otherwise
        /// min moves down by value, e.g. min 4 with value 1 gives 3.
        /// </summary>
        public void LeftExpand(float value)
        {
            if (min == null)
                min = value;
            else
                min = min - value;
        }

        /// <summary>
        /// On an unset bound, the value becomes the bound itself; otherwise max moves up by value,
        /// e.g. max 4 with value 1 gives 5.
        /// </summary>
        public void RightExpand(float value)
        {
            if (max != null)
                max = max + value;
            else
                max = value;
        }

        /// <summary>
        /// True when the given span covers the section; an unset bound counts as covered, so a
        /// cleared section is inside every span.
        /// </summary>
        public bool Outside(float left, float right)
        {
            return (min == null || left <= min) && (max == null || right >= max);
        }
    }

    public class HashSection<T> where T : IComparable<T>
    {
        /// <summary>
        /// Add logs an error once the count reaches the capacity given to the constructor, yet
        /// still adds the range.
        /// </summary>
        private List<Value> values;
        public HashSection(int count)
        {
            values = new List<Value>(count);
        }

        /// <summary>
        /// Expired ranges met before a match are removed, and stepping i back keeps the next
        /// element from being skipped; ranges after the first hit are not checked for expiry.
        /// </summary>
        public bool Hit(T value)
        {
            int length = values.Count;
            for (int i = 0; i < length; i++)
            {
                var sect = values[i];
                if (!sect)
                {
                    values.RemoveAt(i--);
                    length--;
                    continue;
                }
                if (sect.Hit(value))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Value is a struct, so the copy is modified and written back. Only the first range with
        /// the hash changes, and a hash that is not found is ignored.
        /// </summary>
        public void ModifyMax(int hash, T max)
        {
            for (int i = 0; i < values.Count; i++)
            {
                var val = values[i];
                if (val.hash == hash)
                {
                    val.max = max;
                    values[i] = val;
                    break;
                }
            }
        }

        public void ModifyMin(int hash, T min)
        {
            for (int i = 0; i < values.Count; i++)
            {
                var val = values[i];
                if (val.hash == hash)
                {
                    val.min = min;
                    values[i] = val;
                    break;
                }
            }
        }

        /// <summary>
        /// For an existing hash, the bounds are replaced, and a positive time restarts its life
        /// while a non-positive time keeps the old life and tick. A new range with a non-positive
        /// time has life 0 and never expires.
        /// </summary>
        public void Add(int hash, T min, T max, float time = -1f)
        {
            Value value;
            for (int i = 0; i < values.Count; i++)
            {
                var sect = values[i];
                if (sect.hash == hash)
                {
                    sect.min = min;
                    sect.max = max;
                    sect.TimeLength(time);
                    values[i] = sect;
                    return;
                }
            }
            value = new Value(hash, min, max);
            value.TimeLength(time);
            if (values.Capacity <= values.Count)
                Debug.LogError("section value overflow");
            values.Add(value);
        }

        public void Add(string hash, T min, T max, float time = -1f) => Add(hash.GetHashCode(), min, max, time);

        /// <summary>
        /// Add keeps hashes unique, so at most one range is removed.
        /// </summary>
        public void Remove(int hash)
        {
            for (int i = 0; i < values.Count; i++)
            {
                if (values[i].hash == hash)
                    values.RemoveAt(i);
            }
        }

        public void Clear()
        {
            values.Clear();
        }

        public struct Value
        {
            public int hash;
            public float life;
            public float tick;
            public T min;
            public T max;

            /// <summary>
            /// life 0 keeps the range permanent until TimeLength gives it a positive time.
            /// </summary>
            public Value(int hash, T min, T max)
            {
                this.hash = hash;
                this.min = min;
                this.max = max;
                life = tick = 0f;
            }

            public void TimeLength(float time)
            {
                if (time > 0)
                {
                    life = time;
                    tick = Time.time;
                }
            }

            /// <summary>
            /// Includes both ends, unlike SectionValue.Inside; e.g. min 1 and max 3 hit 1, 2 and 3.
            /// </summary>
            public bool Hit(T value)
            {
                return value.CompareTo(min) >= 0 &&
                        value.CompareTo(max) <= 0;
            }

            public static implicit operator bool(Value entry)
            {
                // Life 0 means permanent; otherwise the life counts from the Add that set it.
                return entry.life <= 0f || Time.time - entry.tick <= entry.life;
            }
        }
    }
}
