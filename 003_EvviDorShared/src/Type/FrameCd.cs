/*
 * Frame-count cooldown: cd is true on frames where Unity's frame count modulo frame equals step.
 */
using System;
using UnityEngine;

namespace EvviDor.Shared.Type
{
    [Serializable]
    public struct FrameCd
    {
        public int frame;
        public int step;

        public FrameCd(int frame, int step)
        {
            this.frame = frame;
            this.step = step;
        }

        public FrameCd(int frame) : this(frame, 0)
        { }

        /// <summary>
        /// frame must be nonzero because it is a divisor; e.g. frame 3, step 1 is true on frames 1,
        /// 4, 7 and so on.
        /// </summary>
        public bool cd => Time.frameCount % frame == step;
    }
}
