/*
 * Computes a stat from a base value and keyed modifiers. Adder, Percent and Force add an entry, or
 * overwrite an existing one with the same key, and then recompute. Recalculate walks the entries
 * in insertion order and keeps only the highest layer present. It yields the newest force value if
 * one is active, and otherwise (base + adders) × (1 + percents), then raises onValueChange.
 * Reading value first prunes timed-out entries. Entries with length float.MaxValue are persistent
 * and survive Clear, while ForceClear drops everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvviDor.Shared.Type
{
    public class ScaleValue
    {
        /// <summary>
        /// Holds entries in insertion order, which Recalculate follows; _scaleDict maps the same
        /// objects by key, so both collections must always change together.
        /// </summary>
        readonly List<Value> _scaleList = new List<Value>(50);
        /// <summary>
        /// Scratch set reused by Clear, so entries are gathered first and not removed from the list
        /// while it is being scanned.
        /// </summary>
        readonly HashSet<Value> _clearsets = new HashSet<Value>();
        readonly IDictionary<int, Value> _scaleDict = new Dictionary<int, Value>();

        /// <summary>
        /// Result of the last Recalculate; the value setter overwrites it directly, and the next
        /// Recalculate replaces it again.
        /// </summary>
        private float _realValue;
        private float _baseValue;
        public event Action<float> onValueChange;

        public float value
        {
            // Drops expired entries first, which triggers a recalculation, so a timed modifier
            // ends on the first read after it expires.
            get
            {
                TimeScalesUpdate();
                return _realValue;
            }
            set
            {
                _realValue = value;
            }
        }

        public float baseValue
        {
            get { return _baseValue; }
            set
            {
                _baseValue = value;
                Recalculate();
            }
        }

        /// <summary>
        /// Example: base 10 with Adder +5 and Percent +0.5 on layer 0 gives (10 + 5) × 1.5 = 22.5;
        /// if a layer 1 Adder +2 is also present, the layer 0 entries are ignored and the result is
        /// (10 + 2) × 1 = 12.
        /// </summary>
        public void Recalculate()
        {
            byte level = 0;
            float adder = 0;
            float scale = 1f;
            float force = 0;
            float forceVal = 0;
            float time = Time.time;
            _realValue = _baseValue;
            int count = _scaleList.Count;
            for (int i = 0; i < count; i++)
            {
                var entry = _scaleList[i];
                // Expired entries are skipped here but stay in the list until TimeScalesUpdate
                // removes them.
                if (entry.Timeout(time))
                    continue;
                // A higher layer discards everything gathered from lower ones, and lower-layer
                // entries that come later are skipped.
                if (level < entry.layer)
                {
                    adder = 0;
                    scale = 1f;
                    force = 0;
                    forceVal = 0;
                    level = entry.layer;
                }
                else if (entry.layer < level)
                    continue;
                switch (entry.type)
                {
                    case ScaleType.Adder:
                        adder += entry.value;
                        break;
                    case ScaleType.Percent:
                        scale += entry.value;
                        break;
                    case ScaleType.Force:
                        // Compares start times rather than values, so the force added or refreshed
                        // most recently wins; on a tie, the earlier entry in the list is kept.
                        if (force < entry.start)
                        {
                            force = entry.start;
                            forceVal = entry.value;
                        }
                        break;
                }
            }
            // force holds a start time, so an active force replaces the whole result and all
            // adders and percents of its layer are ignored.
            if (force > 0) _realValue = forceVal;
            else _realValue = (_realValue + adder) * scale;

            if (onValueChange != null)
                onValueChange(_realValue);
        }

        /// <summary>
        /// Removes one expired entry per pass and then restarts, because Remove changes the list
        /// being indexed; each removal also runs Recalculate.
        /// </summary>
        public void TimeScalesUpdate()
        {
            int count = _scaleList.Count;
            if (count <= 0) return;
            float time = Time.time;
            for (int i = 0; i < count; i++)
            {
                var entry = _scaleList[i];
                if (entry.Timeout(time))
                {
                    Remove(entry);
                    TimeScalesUpdate();
                    return;
                }
            }
        }

        /// <summary>
        /// Removes every non-persistent entry from both the list and the dictionary, then
        /// recalculates once.
        /// </summary>
        public void Clear()
        {
            _clearsets.Clear();
            int count = _scaleList.Count;
            for (int i = 0; i < count; i++)
            {
                var entry = _scaleList[i];
                if (!entry.persistent)
                    _clearsets.Add(entry);
            }
            foreach (var entry in _clearsets)
            {
                _scaleDict.Remove(entry.key);
                _scaleList.Remove(entry);
            }
            Recalculate();
        }

        public void ForceClear()
        {
            _scaleDict.Clear();
            _scaleList.Clear();
            Recalculate();
        }

        public bool TryGet(int key, out Value val)
        {
            return _scaleDict.TryGetValue(key, out val);
        }
        public bool TryGet(int key, out float val)
        {
            val = 0;
            if (_scaleDict.TryGetValue(key, out var ent))
            {
                val = ent.value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reusing a key overwrites that entry in place, keeping its list position, and restarts
        /// its clock. A time of 0 never expires but still counts as non-persistent, so Clear
        /// removes it; only float.MaxValue survives Clear.
        /// </summary>
        private void Add(int key, float val, float time, ScaleType type, byte layer)
        {
            if (_scaleDict.TryGetValue(key, out var s))
            {
                s.type = type;
                s.value = val;
                s.length = time;
                s.layer = layer;
                s.start = Time.time;
            }
            else
            {
                var value = new Value()
                {
                    key = key,
                    type = type,
                    value = val,
                    length = time,
                    layer = layer,
                    start = Time.time
                };
                _scaleList.Add(value);
                _scaleDict[key] = value;
            }
            Recalculate();
        }

        public void Adder(int key, float val, float time = 0f, byte layer = 0)
        {
            Add(key, val, time, ScaleType.Adder, layer);
        }

        public void Force(int key, float val, float time = 0f, byte layer = 0)
        {
            Add(key, val, time, ScaleType.Force, layer);
        }

        public void Percent(int key, float val, float time = 0f, byte layer = 0)
        {
            Add(key, val, time, ScaleType.Percent, layer);
        }

        /// <summary>
        /// String keys are reduced to their GetHashCode value, so two strings with equal hashes
        /// share one entry.
        /// </summary>
        public void Adder(string key, float val, float time = 0f, byte layer = 0)
        {
            Adder(key.GetHashCode(), val, time, layer);
        }

        public void Force(string key, float val, float time = 0f, byte layer = 0)
        {
            Force(key.GetHashCode(), val, time, layer);
        }

        public void Percent(string key, float val, float time = 0f, byte layer = 0)
        {
            Percent(key.GetHashCode(), val, time, layer);
        }

        /// <summary>
        /// Removes the entry from both collections by its key and object, then recalculates.
        /// </summary>
        public void Remove(Value val)
        {
            _scaleDict.Remove(val.key);
            _scaleList.Remove(val);
            Recalculate();
        }

        public bool Remove(int key)
        {
            if (_scaleDict.TryGetValue(key, out var value))
            {
                Remove(value);
                return true;
            }
            return false;
        }

        public bool Remove(string key)
        {
            return Remove(key.GetHashCode());
        }

        /// <summary>
        /// True while any modifier is registered, including expired ones that have not been pruned
        /// yet.
        /// </summary>
        public bool dirty => _scaleDict.Count > 0;

        /// <summary>
        /// Longest length among the entries, where persistent ones count as float.MaxValue; 0 when
        /// there are none.
        /// </summary>
        public float maxTime
        {
            get
            {
                if (_scaleList.Count > 0)
                {
                    return _scaleList.Max(v => v.length);
                }
                return 0;
            }
        }

        public class Value
        {
            public int key;
            public ScaleType type;
            public float value;
            public float length;
            public float start;
            public byte layer;
            public bool persistent { get { return length >= float.MaxValue; } }

            /// <summary>
            /// Lengths of 0 or less, or float.MaxValue, never time out; any other length expires
            /// once more than length seconds have passed since start.
            /// </summary>
            public bool Timeout(float time)
            {
                return length < float.MaxValue && length > 0 && (time - start) > length;
            }
        }
        /// <summary>
        /// Starts with no modifiers, so value equals the base until one is added.
        /// </summary>
        public ScaleValue(float value)
        {
            _baseValue = _realValue = value;
        }

        /// <summary>
        /// The conversion reads value, so it also prunes expired entries.
        /// </summary>
        public static implicit operator float(ScaleValue entry)
        {
            return entry.value;
        }
    }
}
