/*
 * Keeps this object at a fixed offset from another transform. It updates in LateUpdate, so it
 * reads the target's position after that frame's movement.
 */
using UnityEngine;

namespace EvviDor.Client {
    public class Follower : MonoBehaviour {
        public Vector3 offset { get; set; }
        public Transform follow { get; set; }
        
        Transform _transform;

        void Awake() {
            _transform = transform;
        }

        void LateUpdate() {
            // Nothing moves while follow is unset or its object has been destroyed.
            if (!follow) {
                return;
            }

            _transform.position = follow.position + offset;
        }
    }
}
