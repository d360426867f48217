/*
 * Client version of the shared mover that keeps the player's behaviour in step with driven
 * movement. It clears footsteps when driving starts and resets the next position to each driven
 * point. It aims the player toward the target of a forced move.
 */
using UnityEngine;

using EvviDor.Shared.Component;

namespace EvviDor.Client {
    public class MoveBehaviour : EvviDor.Shared.Component.MoveBehaviour {
        Player rider { get; set; }

        protected override void Awake() {
            base.Awake();
            rider = GetComponent<Player>();
        }

        protected override void OnStartDriveMovement() {
            rider.behaviour.CleanFootstep();
        }

        protected override void OnDriverMoving(Vector2 pos) {
            rider.behaviour.ResetNextPosition(pos);
            position = pos;
        }
        
        protected override void OnStartForceMovement(Vector2 from, Vector2 to, float time, IMoveDriver driver) {
            // Targeting receives the direction from the current position to the destination, not
            // the destination itself.
            rider.behaviour.Targeting(to - rider.position);
        }
    }
}
