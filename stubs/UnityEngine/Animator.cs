// Stand-in for Unity's Animator: holds the state last played, its speed and the triggers set; animates nothing
// (every state lasts one second, there are no clips).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        float playSpeed = 1f;
        int state;
        readonly HashSet<string> triggers = new HashSet<string>();

        public float speed { get => playSpeed; set => playSpeed = value; }

        public void Play(string stateName) => Play(StringToHash(stateName));
        public void Play(int stateNameHash) => state = stateNameHash;
        public void SetTrigger(string name) => triggers.Add(name);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(1f);

        /// Unity's hash of a state name (the same name gives the same hash).
        static int StringToHash(string name) => Shader.PropertyToID("Animator:" + name);
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(float length) { this.length = length; }

        public float length { get; }
    }
}
