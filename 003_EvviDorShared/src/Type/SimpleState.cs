/*
 * Per-actor state helpers. BuffGate holds at most one buff per BuffType, refreshing a duplicate
 * instead of adding it, and reports adds, removals, timeouts and clears through onBuffChange.
 * BladeRunner drives one IStateActor by calling OnEnter, then OnExecute each frame with the
 * elapsed time, then OnExit once stateTime is passed, after which it stops. SimpleState tracks the
 * current, default and next StateInfo, and every change to a new id points the next state back at
 * the default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvviDor.Shared.Interface;

namespace EvviDor.Shared.Type
{
    public class BuffGate
    {
        /// <summary>
        /// A public list: adding to it directly skips the one-per-type rule and the change events.
        /// </summary>
        public List<IBuff> buffs;

        public event Action<int, IBuff> onBuffUpdate;
        public event Action<BuffOp, int, IBuff> onBuffChange; //add,timeout,remove,clear

        public BuffGate(int count = 10)
        {
            buffs = new List<IBuff>(count);
        }

        /// <summary>
        /// Sets one bit per buff type present, shifted by the enum value; e.g. types 0 and 3 give
        /// 9. C# masks int shift counts to five bits, so type values of 32 or more wrap around.
        /// </summary>
        public int BuffBits()
        {
            int bits = 0;
            for (int i = 0; i < buffs.Count; i++)
            {
                bits |= 1 << (byte)buffs[i].type;
            }
            return bits;
        }

        public IBuff FindBuff(BuffType type)
        {
            for (int i = 0; i < buffs.Count; i++)
            {
                var buff = buffs[i];
                if (buff.type == type)
                    return buff;
            }
            return null;
        }

        public IBuff FindBuff(BuffType type, out int index)
        {
            for (int i = 0; i < buffs.Count; i++)
            {
                var buff = buffs[i];
                if (buff.type == type)
                {
                    index = i;
                    return buff;
                }
            }
            index = -1;
            return null;
        }

        public void AddBuff(IBuff[] datas)
        {
            for (int i = 0; i < datas.Length; i++)
            {
                AddBuff(datas[i]);
            }
        }

        /// <summary>
        /// A second buff of a type already held is not stored: the stored buff takes the new length
        /// and is Reset, keeping its list index. The event still receives the incoming data rather
        /// than the stored buff.
        /// </summary>
        public void AddBuff(IBuff data)
        {
            int index;
            var oldData = FindBuff(data.type, out index);
            if (oldData == null)
            {
                buffs.Add(data);
                index = buffs.Count - 1;
            }
            else
            {
                oldData.length = data.length;
                oldData.Reset();
            }
            if (onBuffChange != null)
                onBuffChange(BuffOp.Add, index, data);
        }

        /// <summary>
        /// Removes the first buff of that type, which AddBuff keeps unique, and reports the index
        /// it held.
        /// </summary>
        public void RemoveBuff(BuffType type)
        {
            for (int i = 0; i < buffs.Count; i++)
            {
                var buff = buffs[i];
                if (buff.type == type)
                {
                    buffs.RemoveAt(i);
                    if (onBuffChange != null)
                        onBuffChange(BuffOp.Remove, i, buff);
                    return;
                }
            }
        }

        /// <summary>
        /// Raises Clear only when there was something to remove, passing index -1 and a null buff.
        /// </summary>
        public void Clear()
        {
            if (!(buffs.Count > 0))
                return;
            buffs.Clear();
            if (onBuffChange != null)
                onBuffChange(BuffOp.Clear, -1, null);
        }

        /// <summary>
        /// Ticks buffs in list order. When one reports done it is removed and the loop stops, so at
        /// most one timeout is handled per call, and the buffs after it get no update that call.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < buffs.Count; i++)
            {
                var buff = buffs[i];
                if (buff.Update())
                {
                    buffs.RemoveAt(i);
                    if (onBuffChange != null)
                        onBuffChange(BuffOp.Timeout, i, buff);
                    return;
                }
                if (onBuffUpdate != null)
                    onBuffUpdate(i, buff);
            }
        }
    }

    public class BladeRunner : IHeapPoolable
    {
        public enum BladePhase : byte
        {
            Start,
            Stop
        }
        /// <summary>
        /// Seconds since the actor entered; set to -1 once the runner stops.
        /// </summary>
        public float timer;
        public BladePhase phase;
        public IStateActor actor;

        /// <summary>
        /// False once the actor is cleared or its component check fails, and Update then reports
        /// the runner as done.
        /// </summary>
        public bool alive
        {
            get { return actor != null && actor.component; }
        }

        /// <summary>
        /// Needs an actor. True during the actor's last exclusiveTime seconds, provided
        /// exclusiveTime is positive and no longer than stateTime; e.g. stateTime 2 and
        /// exclusiveTime 0.5 hold from timer 1.5 on, where timeLeft ≤ 0.5.
        /// </summary>
        public bool InAtomic()
        {
            var exTime = actor.exclusiveTime;
            return exTime > 0 && exTime <= actor.stateTime && exTime >= timeLeft;
        }

        public BladeRunner()
        {
        }

        public BladeRunner(IStateActor actor)
        {
            // A timeless actor is logged as an error but is still kept.
            if (actor.Timeless())
                Debug.LogError("bladerunner:actor timeless");
            phase = BladePhase.Start;
            timer = 0;
            this.actor = actor;
        }

        public void OnState(int value)
        {
            if (alive)
                actor.OnState(value);
        }

        public float timeLeft
        {
            get { return actor.stateTime - timer; }
        }

        private void FinishStatement()
        {
            timer = -1f;
            phase = BladePhase.Stop;
        }

        /// <summary>
        /// Sets the actor and calls OnEnter without touching timer or phase, which keep whatever
        /// PoolReset or earlier use left.
        /// </summary>
        public void StartActor(IStateActor actor)
        {
            this.actor = actor;
            this.actor.OnEnter();
        }

        /// <summary>
        /// Rewinds the timer and re-enters only while the runner is active; a stopped or dead
        /// runner is left unchanged.
        /// </summary>
        public void Restart()
        {
            if (IsActive())
            {
                timer = 0;
                actor.OnEnter();
            }
        }
        public void Quit()
        {
            if (IsActive())
            {
                actor.OnExit();
                actor = null;
                FinishStatement();
            }
        }

        /// <summary>
        /// Returns true when the runner is finished. OnExecute runs before the time check, so the
        /// actor gets one call with a timer past stateTime before OnExit. E.g. stateTime 0.1 with
        /// 0.05 s frames executes at 0, 0.05, 0.1 and 0.15, then exits.
        /// </summary>
        public bool Update()
        {
            if (phase == BladePhase.Stop)
                return true;
            if (!alive)
                return true;

            actor.OnExecute(timer);
            if (timer > actor.stateTime)
            {
                actor.OnExit();
                actor = null;
                FinishStatement();
                return true;
            }

            timer += Time.deltaTime;
            return false;
        }

        /// <summary>
        /// Both actors must accept each other, and actor must be set.
        /// </summary>
        public bool Compatible(IStateActor other)
        {
            return other.Compatible(actor) && actor.Compatible(other);
        }

        /// <summary>
        /// Rearms the runner while keeping the current actor reference.
        /// </summary>
        public void PoolReset(bool init, int index)
        {
            timer = 0;
            phase = BladePhase.Start;
        }

        public bool IsActive()
        {
            return phase == BladePhase.Start && alive;
        }

        /// <summary>
        /// false stops the runner; true rearms it with timer 0 without calling OnEnter.
        /// </summary>
        public void SetActive(bool value)
        {
            if (!value)
            {
                FinishStatement();
            }
            else
            {
                PoolReset(true,0);
            }
        }
    }


    public class SimpleState
    {
        public StateInfo currentState;
        public StateInfo defaultState;
        public StateInfo nextState;
        public event Action<int> onStateChange;

        public SimpleState(int native)
        {
            // The native id becomes both the default and the next state, with length
            // float.MaxValue so it never ends on its own.
            defaultState = nextState = new StateInfo() { id = native, length = float.MaxValue };
        }
        public int id => currentState.id;

        /// <summary>
        /// Writing s[id] = seconds enters that state for that long; reading ignores the key and
        /// returns the current state's time.
        /// </summary>
        public float this[int key]
        {
            set
            {
                GotoState(key, value);
            }
            get
            {
                return currentState.time;
            }
        }

        public bool IsState(int value)
        {
            return currentState.id == value;
        }
        public bool IsNative()
        {
            return currentState.id == defaultState.id;
        }

        public bool IsPersist() => currentState.length >= float.MaxValue;

        /// <summary>
        /// Native and persistent states stay put; any other state moves to nextState once
        /// currentState.Stating() returns true.
        /// </summary>
        public virtual void StateUpdate()
        {
            if (IsNative())
                return;
            if (IsPersist())
                return;
            if (currentState.Stating())
            {
                GotoState(nextState);
            }
        }

        public void GotoState(StateInfo next, bool reset = false)
        {
            GotoState(next.id, next.length, reset);
        }

        /// <summary>
        /// Going to the current id again only updates its length, and its time if reset is true,
        /// and raises no event. A new id gets a fresh StateInfo, resets nextState to the default,
        /// then calls OnStateChange before the event.
        /// </summary>
        public void GotoState(int value, float time = float.MaxValue, bool reset = false)
        {
            if (currentState.id == value)
            {
                currentState.length = time;
                if (reset)
                    currentState.time = 0;
            }
            else
            {
                currentState = new StateInfo()
                {
                    id = value,
                    length = time,
                };
                nextState = defaultState;
                OnStateChange(value);
                if (onStateChange != null)
                    onStateChange(value);
            }
        }

        /// <summary>
        /// Hook for subclasses that runs before onStateChange subscribers.
        /// </summary>
        protected virtual void OnStateChange(int stateId)
        {
        }
    }
}
