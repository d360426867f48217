/*
 * Moves a RigidMover in a straight line toward a target at constant speed, one physics step at a
 * time. OnStartMovement sets the start, the target and the speed. When the target is reached,
 * onFinish fires and the mover disables itself.
 */
using System;
using UnityEngine;
namespace EvviDor.Shared.Component
{
	public class LandMover : RigidMover
	{
		protected Vector2 targetPosition;

		public override MoverType type { get { return MoverType.Land; } }

		protected virtual void FixedUpdate()
		{
			if (Start()) {
				FixedMoving ();
				if (Finish ())
					Shutdown ();
			}
		}
		protected virtual bool Start()
		{
			return position != targetPosition;
		}
		protected virtual void FixedMoving()
		{
			// MoveTowards never overshoots, so the exact equality in Finish is eventually met.
			position = Vector2.MoveTowards(position, targetPosition, Time.fixedDeltaTime * moveSpeed);
		}
		protected virtual bool Finish()
		{
			return position == targetPosition;
		}
		protected virtual void Shutdown()
		{
			if (onFinish != null)onFinish();
			Enabled(false);
		}
		public event Action onFinish;
		public override void OnStartMovement (Vector2 from, Vector2 vector, float value)
		{
			position = from;
			transform.position = from;
			targetPosition = from + vector;
			switch (moveBy)
			{
			case MoveBy.Speed : moveSpeed = value; break;
			// Turns a duration into a speed: a vector of (3,4) over 2 s gives 5 / 2 = 2.5 units
			// per second.
			case MoveBy.Time : moveSpeed = vector.magnitude / value; break;
			}
		}
	}
}
