// Stand-in for DragonBones' AnimationState: one playing animation, advanced by its Animation; every animation
// lasts one second here (there is no animation data), playTimes 0 loops.
using System.Collections.Generic;

namespace DragonBones
{
    public class AnimationState
    {
        internal readonly List<string> boneMask = new List<string>();

        public string name { get; internal set; }
        internal string group;
        internal int layer, playTimes;
        internal float currentTime;
        public float totalTime { get; internal set; } = 1f;
        public float timeScale = 1f;
        /// Seconds over which the state fades out once it completes; negative for never (it stays, not playing).
        public float autoFadeOutTime = -1f;
        public bool isPlaying { get; internal set; } = true;
        internal bool fadedOut;
        float fadeLeft = -1f;

        /// Restricts the state to the named bone (and its children when recursive: here the name only).
        public void AddBoneMask(string boneName, bool recursive = true)
        {
            if (!boneMask.Contains(boneName)) boneMask.Add(boneName);
        }

        internal void Advance(float passedTime)
        {
            if (isPlaying)
            {
                currentTime += passedTime * timeScale;
                if (playTimes == 0 || currentTime < totalTime * playTimes) return;
                currentTime = totalTime * playTimes;
                isPlaying = false;
                fadeLeft = autoFadeOutTime;
            }
            else if (fadeLeft >= 0f && (fadeLeft -= passedTime) <= 0f) fadedOut = true;
        }

        internal void FadeOut()
        {
            isPlaying = false;
            fadedOut = true;
        }
    }
}
