/*
 * StateGate extends SimpleState with a pool of BladeRunner entries, one per acting IStateActor,
 * and lets those actors drive and veto state changes. StartActor registers or restarts an actor.
 * It then either moves to the actor's state or sets the current state's length to the longest
 * actor time. CanActor and CanState decide whether a new actor or state may enter. StateUpdate
 * advances every runner and recycles finished ones before the base update. The file also holds
 * StateInfo, extension tests on actor timing, and SyncBits, numeric sync codes grouped by kind.
 */
using System;
using Krowten.Core;
using UnityEngine;
using EvviDor.Shared.Interface;
using EvviDor.Shared.Tool;

namespace EvviDor.Shared.Type
{
    public class StateGate : SimpleState, IIdentifier
    {
        /// <summary>
        /// Active runners are the current actors, and inactive ones are free slots that Spawn
        /// reuses. Every lookup scans the whole list.
        /// </summary>
        public HeapPool<BladeRunner> runners;
        
        public StateGate(int native) : base(native)
        {
            runners = new HeapPool<BladeRunner>(10);
        }

        /// <summary>
        /// A known actor is restarted rather than added twice. If its state is not current,
        /// ActorStating switches to it. Otherwise the current length becomes the longest actor
        /// time, with elapsed time zeroed when restart is set.
        /// </summary>
        public void StartActor(IStateActor actor, bool restart = false)
        {
             var blade = FindActor(actor);
             if (blade != null)
                 blade.Restart();
             else
                 AddActor(actor);

             if (!IsState(actor.state))
                 ActorStating(actor, restart);
             else
                 UpdateStateTime(restart);
        }

        /// <summary>
        /// new stateActor coming, doesn't change current state & time
        /// </summary>
        /// <param name="actor"></param>
        public void AddActor(IStateActor actor)
        {
            // Existing active actors hear about the newcomer before its runner is spawned, so the
            // newcomer is not told about itself.
            for (int i = runners.Count, j = 0; j < i; j++)
            {
                var runner = runners[j];
                if (runner.IsActive())
                {
                    runner.actor.OnActor(actor);
                }
            }

            // Spawn reuses the first inactive runner or creates a new one.
            runners.Spawn().StartActor(actor);
        }

        public bool ActorStating(IStateActor actor, bool restart = false)
        {
            // A stateless actor, with state at or below 0 or stateTime 0, changes nothing and
            // returns false. State 3 with stateTime 2 calls GotoState(3, 2, restart).
            if (!actor.Stateless())
            {
                GotoState(actor.state, actor.stateTime, restart);
                return true;
            }
            return false;
        }
        
        public bool ActorStating(IStateActor actor, float time, bool restart = false)
        {
            if (!actor.Stateless())
            {
                // Same test, but the caller's time replaces the actor's stateTime.
                GotoState(actor.state, time, restart);
                return true;
            }
            return false;
        }

        /// <summary>
        /// update state time as max actor time
        /// </summary>
        private void UpdateStateTime(bool reset = false)
        {
            if (reset)
            {
                currentState.time = 0;
            }

            // Active actors in this state with times 1.5 and 3 give a length of 3; with none, the
            // length is 0.
            currentState.length = MaxActorTime();
        }
        
        public bool OnActorTimeChange(IStateActor actor, bool reset = false)
        {
            // Only an actor in the current state may change its timing. Otherwise nothing changes
            // and false is returned.
            if (IsState(actor.state))
            {
                if (reset)
                {
                    var blade = FindActor(actor);
                    // A reset restarts both this actor's timer and the state's elapsed time.
                    if (blade != null)
                        blade.timer = 0;
                }

                    
                UpdateStateTime(reset);
                return true;
            }
            return false;
        }
        
        public bool TryFindActor(IStateActor actor, out BladeRunner blade)
        {
            blade = FindActor(actor);
            return blade != null;
        }

        public BladeRunner FindActor(IStateActor actor)
        {
            // Only active runners match, and the actor is compared by reference.
            for (int i = runners.Count, j = 0; j < i; j++)
            {
                BladeRunner runner = runners[j];
                if (runner.IsActive() && runner.actor == actor)
                    return runner;
            }

            return null;
        }

        public void KickActor(IStateActor actor)
        {
            BladeRunner runner = FindActor(actor);
            if (runner != null)
            {
                runner.Quit();
            }
        }
        
        public void BreakActors()
        {
            for (int i = runners.Count, j = 0; j < i; j++)
            {
                var runner = runners[j];
                if (runner.IsActive())
                    runner.actor.OnBreak();
            }
        }
        
        public void OnBuffChange(IBuff buff)
        {
            for (int i = runners.Count, j = 0; j < i; j++)
            {
                var runner = runners[j];
                if (runner.IsActive())
                    runner.actor.OnBuff(buff);
            }
        }
        
        /// <summary>
        /// update actors
        /// </summary>
        private void BladeRunnerUpdate()
        {
            // The count is taken once, so a runner spawned during an update waits until the next
            // pass.
            for (int i = runners.Count, j = 0; j < i; j++)
            {
                bool state;
                var runner = runners[j];
                // An exception is logged and counts as finished, so the failing runner is recycled
                // and the loop goes on.
                try
                {
                    state = runner.Update();
                }
                catch (System.Exception e)
                {
                    state = true;
                    Debug.LogError(e.Message);
                }
                
                if (state)
                {
                    // Recycle deactivates the runner, freeing its slot for the next Spawn.
                    runners.Recycle(runner);
                }
            }
        }
        
        public override void StateUpdate()
        {
            BladeRunnerUpdate();
            base.StateUpdate();
        }

        public void PersistState(int state)
        {
            // A length of float.MaxValue is what StateInfo.IsPersist treats as never ending.
            GotoState(state, float.MaxValue, false);
        }

        public void AddStateTime(float time)
        {
            // A persistent state's length is left alone.
            if (!IsPersist()) 
            {
                currentState.length += time;
            }
        }
        
        public void AddStateTime(int type, float time)
        {
            if (IsState(type)) 
                AddStateTime(time);
        }
        
        /// <summary>
        /// other actor, check if compatible with current state
        /// </summary>
        public bool CanActor(IStateActor actor)
        {
            // The actor must first accept this gate's id. Any active atomic runner, or any active
            // runner incompatible with the actor, then refuses it. With no active runners the
            // actor is accepted.
            if (!actor.Compatible(id))
                return false;

            for (int i = runners.Count, j=0; j < i; j++)
            {
                BladeRunner runner = runners[j];
                if (!runner.IsActive())
                    continue;
                
                if (runner.InAtomic() ||
                    !runner.Compatible(actor))
                    return false;
            }
            return true;
        }

        public bool TryState(int value, float time)
        {
            if (CanState(value))
            {
                GotoState(value, time, false);
                return true;
            }         
            return false;
        }

        public bool CanState(int other)
        {
            // A native gate accepts any state. Otherwise an atomic actor blocks all changes, and a
            // new id must be at least the current one: from 3, states 3 or 5 pass but 2 does not.
            if (IsNative())
                return true;
                
            if (InAtomic())
                return false;

            return other >= currentState.id;
        }

        public bool CanState(IStateActor actor)
        {
            // A stateless actor skips the state-order test but must still pass CanActor.
            return (actor.Stateless() || CanState(actor.state)) && CanActor(actor);
        }

/// <summary>
/// check if state group has atomic actor
/// </summary>
public bool InAtomic()
{
    for (int i = runners.Count, j = 0; j < i; j++)
    {
        BladeRunner runner = runners[j];
        // Any active runner in an atomic phase blocks both CanState and CanActor.
        if (runner.IsActive() && runner.InAtomic())
            return true;
    }
    return false;
}

protected override void OnStateChange(int stateId)
{
    for (int i = runners.Count, j = 0; j < i; j++)
    {
        var runner = runners[j];
        if (runner.IsActive())
            runner.OnState(stateId);
    }
}

private float MaxActorTime()
{
    // The maximum starts at 0, so negative (timeless) times never raise the result.
    float time = 0;
    for (int i = runners.Count, j = 0; j < i; j++)
    {
        BladeRunner runner = runners[j];
        if (runner.IsActive() && 
            runner.actor.state == currentState.id)
            time = Mathf.Max(time, runner.actor.stateTime);
    }
    return time;
}
}

public struct StateInfo
{
    public int id;
    public float time, length;

    public bool IsPersist()
    {
        // PersistState sets this length, so the state never ends by time.
        return length >= float.MaxValue;
    }
    
    public bool Stating()
    {
        // Returns true once elapsed time reaches length, without advancing it, so a length of 0 is
        // done at the first call. Otherwise it adds this frame's deltaTime: a length of 1 at 60
        // frames per second gives about 60 false calls first.
        if (time >= length)
            return true;
        
        time += Time.deltaTime;
        return false;
    }
}

public static class StateExtend
{
    /// <summary>
    /// A stateTime above 0 is timed, below 0 timeless, and exactly 0 stateless.
    /// </summary>
    public static bool Timed(this IStateActor actor)
    {
        return actor.stateTime > 0;
    }
    
    public static bool Timeless(this IStateActor actor)
    {
        return actor.stateTime < 0;
    }
    
    public static bool Stateless(this IStateActor actor)
    {
        // State ids at or below 0 also count as stateless, whatever the time.
        return actor.state <= 0 || actor.stateTime == 0;
    }

    public static bool Atomic(this IStateActor actor)
    {
        return actor.exclusiveTime > 0;
    }
}

/// <summary>
/// sync type items
/// </summary>
public class SyncBits
{
    /// <summary>
    /// sync if modified
    /// </summary>
    public const int PlayerHp = 1;
    public const int PlayerMaxHp = 2;
    public const int PlayerState = 3;
    public const int PlayerMoveSpeed = 4;
    public const int PlayerStamina = 5;
    public const int PlayerItem = 6;
    public const int PlayerDefense = 7;
    public const int PlayerDamage = 8;
    public const int BattleShred = 9;
    
    /// <summary>
    /// send when hold
    /// </summary>
    public const int PlayerWooden = 1;
    /// <summary>
    /// Numbering restarts in each group, so 2 means PlayerMaxHp, PlayerForm or SkillCdReset
    /// depending on which group is being read.
    /// </summary>
    public const int PlayerForm = 2;

    /// <summary>
    /// skill sync
    /// </summary>
    public const int SkillCdLength = 1;
    public const int SkillCdReset = 2;
    public const int SkillCost = 3;
}
}
