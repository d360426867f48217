// Stand-in for DragonBones' UnityArmatureComponent: the component that holds an armature and plays its
// animations (advanced each frame by Time.deltaTime); nothing is drawn.
using UnityEngine;

namespace DragonBones
{
    public class UnityArmatureComponent : MonoBehaviour
    {
        Armature built;

        /// The armature, made from this object's children when first asked for.
        public Armature armature => built ?? (built = new Armature(transform));
        public Animation animation => armature.animation;

        void Update() => built?.animation.AdvanceTime(Time.deltaTime);
    }
}
