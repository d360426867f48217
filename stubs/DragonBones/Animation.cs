// Stand-in for DragonBones' Animation: the animation player of an armature; it starts states by name (any name,
// there is no animation data) and fades out the ones a new state replaces.
using System.Collections.Generic;

namespace DragonBones
{
    public class Animation
    {
        readonly List<AnimationState> states = new List<AnimationState>();

        public AnimationState lastAnimationState { get; private set; }

        /// Plays the animation alone; playTimes -1 uses the data's count, which is looping here.
        public AnimationState Play(string animationName = null, int playTimes = -1)
            => FadeIn(animationName ?? lastAnimationState?.name, 0f, playTimes, 0, null, AnimationFadeOutMode.All);

        public AnimationState FadeIn(string animationName, float fadeInTime = -1f, int playTimes = -1, int layer = 0,
            string group = null, AnimationFadeOutMode fadeOutMode = AnimationFadeOutMode.SameLayerAndGroup)
        {
            if (string.IsNullOrEmpty(animationName)) return null;
            foreach (var s in states)
            {
                bool fade;
                switch (fadeOutMode)
                {
                    case AnimationFadeOutMode.SameLayer: fade = s.layer == layer; break;
                    case AnimationFadeOutMode.SameGroup: fade = s.group == group; break;
                    case AnimationFadeOutMode.SameLayerAndGroup: fade = s.layer == layer && s.group == group; break;
                    case AnimationFadeOutMode.All: fade = true; break;
                    default: fade = false; break;
                }
                if (fade) s.FadeOut();
            }
            states.RemoveAll(s => s.fadedOut);
            var state = new AnimationState { name = animationName, group = group, layer = layer, playTimes = playTimes < 0 ? 0 : playTimes };
            states.Add(state);
            return lastAnimationState = state;
        }

        /// The latest state of that name, or null.
        public AnimationState GetState(string animationName) => states.FindLast(s => s.name == animationName);

        public List<AnimationState> GetStates() => states;

        internal void AdvanceTime(float passedTime)
        {
            foreach (var s in states.ToArray()) s.Advance(passedTime);
            states.RemoveAll(s => s.fadedOut);
        }
    }
}
