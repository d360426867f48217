// Stand-in for Unity's AsyncOperation: an operation that finishes later; coroutines can wait on it.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> onCompleted;

        public bool isDone { get; private set; }
        public float progress { get; protected internal set; }
        public bool allowSceneActivation { get; set; } = true;

        /// Raised when the operation finishes; a handler added after that is called at once.
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value?.Invoke(this); else onCompleted += value; }
            remove => onCompleted -= value;
        }

        /// Marks the operation done and raises completed (for the stand-in parts that run operations).
        protected internal void Complete()
        {
            if (isDone) return;
            isDone = true;
            progress = 1f;
            var handlers = onCompleted;
            onCompleted = null;
            handlers?.Invoke(this);
        }
    }
}
