/*
 * Keeps a client-side copy of a server-synced gauge (current value, max, min and recovery speed)
 * and reports changes through onValueChange. The server can send the gauge on either the public or
 * the private variable stream, and watch picks which one is applied. An init packet carries
 * current, max and speed in that order. Later packets carry only the fields whose dirty bit is
 * set. Between packets, Recovering and the cost, add, set and max setters change the value
 * locally, clamping it to the min and max.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using Krowten;
using Krowten.Core;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.Client
{
    public class SyncStamina : NetBehaviour
    {
        /// <summary>
        /// Decides which sync stream is applied: public vars for Public, private vars for
        /// Private. Any other value applies neither.
        /// </summary>
        public WatchType watch = WatchType.Public;

        [NonSerialized]
        public float value;

        public float maxValue;

        public float minValue;

        [NonSerialized]
        public ScaleValue speed;

        #region Events
        public event Action onValueChange;
        #endregion

        /// <summary>
        /// Dirty-bit indices tested against the stream; they must match the numbering the server
        /// uses.
        /// </summary>
        private const int CurrentValue = 1;
        private const int MaxValue = 2;
        private const int MinValue = 3;
        private const int RecoverSpeed = 4;

        private void Awake()
        {
            // Speed starts at zero, so Recovering does nothing until a sync supplies a rate.
            speed = new ScaleValue(0);
        }

        private void InitValue(NetworkReader r)
        {
            // Init does not carry minValue, so that field keeps its inspector value until a later
            // MinValue update arrives.
            value = r.ReadPackedUInt32();
            maxValue = r.ReadPackedUInt32();
            OnSetSpeed(r.ReadSingle());

            if (onValueChange != null)
                onValueChange();
        }

        protected override void OnPubVars(NetworkReader r, bool init)
        {
            if (watch != WatchType.Public)
                return;

            if (init)
            {
                InitValue(r);
                return;
            }

            bool change = false;
            // The fields are read in the order current, max, speed, min, which is the stream's
            // order rather than the order of the constants. Reordering these blocks would misread
            // the stream.
            if (IsDirty1(CurrentValue))
            {
                value = r.ReadPackedUInt32();
                change = true;
            }

            if (IsDirty1(MaxValue))
            {
                maxValue = r.ReadPackedUInt32();
                change = true;
            }

            if (IsDirty1(RecoverSpeed))
            {
                OnSetSpeed(r.ReadSingle());
                change = true;
            }

            if (IsDirty1(MinValue))
            {
                minValue = r.ReadPackedUInt32();
                change = true;
            }

            if (change && onValueChange != null)
                onValueChange();
        }

        protected override void OnPriVars(NetworkReader r, bool init)
        {
            if (watch != WatchType.Private)
                return;

            if (init)
            {
                InitValue(r);
                return;
            }

            bool change = false;
            if (IsDirty2(CurrentValue))
            {
                value = r.ReadPackedUInt32();
                change = true;
            }

            if (IsDirty2(MaxValue))
            {
                maxValue = r.ReadPackedUInt32();
                change = true;
            }

            if (IsDirty2(RecoverSpeed))
            {
                OnSetSpeed(r.ReadSingle());
                change = true;
            }

            if (IsDirty2(MinValue))
            {
                minValue = r.ReadPackedUInt32();
                change = true;
            }

            if (change && onValueChange != null)
                onValueChange();
        }

        private void OnSetSpeed(float speedValue)
        {
            speed.baseValue = speedValue;
            speed.ForceClear();
        }

        public virtual void Recovering()
        {
            if (speed > 0)
            {
                // A full gauge is left alone, so no change event fires every frame while at max.
                if (value >= maxValue)
                    return;

                // For example, value 40, speed 10 and deltaTime 0.1 give 41, which is then clamped
                // to the range from minValue to maxValue.
                float newValue = value + speed * Time.deltaTime;
                value = Mathf.Clamp(newValue, minValue, maxValue);

                if (onValueChange != null)
                    onValueChange();
            }
        }

        public bool CostValue(int cost)
        {
            // Nothing changes when the value is too low. For example, value 3 with cost 5 returns
            // false.
            if (value < cost)
                return false;

            AddValue(-cost);
            return true;
        }

        public void SetValue(float newValue)
        {
            if (value == newValue)
                return;

            float old = value;
            value = Mathf.Clamp(newValue, minValue, maxValue);

            // Clamping can leave the value where it was, for example when adding to a full gauge.
            // In that case no event fires.
            if (old == value)
                return;

            if (onValueChange != null)
                onValueChange();
        }

        public void AddValue(float addValue)
        {
            if (addValue == 0)
                return;

            SetValue(value + addValue);
        }

        public void SetMaxValue(float newMax)
        {
            if (newMax == maxValue)
                return;

            maxValue = newMax;
            // Lowering the max below the current value pulls the value down to it. Raising the max
            // leaves the value alone, and then no event fires.
            SetValue(Mathf.Min(newMax, value));
        }
    }
}
