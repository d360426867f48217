// Stand-in for Unity's Coroutine: an IEnumerator run across frames; nested IEnumerators run inside it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        float resumeAt;
        int yieldFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        /// Whether what the coroutine last yielded lets it go on now (never in the frame it yielded).
        internal bool Ready()
        {
            if (Time.frameCount <= yieldFrame) return false;
            switch (waitingFor)
            {
                case WaitForSeconds _: return Time.time >= resumeAt;
                case WaitForSecondsRealtime _: return Time.unscaledTimeNow >= resumeAt;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                // Any other yielded value lets the coroutine go on in the next frame in this stub,
                // unlike Unity, which resumes a WaitForEndOfFrame at the end of the frame it was
                // yielded in.
                default: return true;
            }
        }

        internal bool IsWaitingFor(Coroutine other) => waitingFor == other;

        /// Runs the coroutine up to its next yield.
        internal void Resume()
        {
            while (!done && stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); break; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                waitingFor = top.Current;
                yieldFrame = Time.frameCount;
                if (waitingFor is IEnumerator nested) { stack.Push(nested); continue; }
                if (waitingFor is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                if (waitingFor is WaitForSecondsRealtime r) resumeAt = Time.unscaledTimeNow + r.seconds;
                return;
            }
            done = true;
            Host.ResumeWaitersOf(this);
        }
    }
}
