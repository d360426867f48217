/*
 * Contract for an actor run by integer state ids. It reports its state, level and timings, checks
 * compatibility with another actor or a state id, and receives callbacks for entering, executing,
 * exiting, breaking, buffs and other actors.
 */
using System;
using UnityEngine;

namespace EvviDor.Shared.Interface
{
    public interface IStateActor
    {
        int state { get; }
        int level { get; }
        float stateTime { get; }
        float exclusiveTime { get; }

        bool Compatible(IStateActor other);
        bool Compatible(int stateId);

        UnityEngine.Component component { get; }

        void OnState(int stateId);
        bool OnBuff(Type.IBuff buff);
        void OnExecute(float time);
        void OnEnter();
        void OnExit();
        void OnBreak();
        void OnActor(IStateActor actor);
    }
}
