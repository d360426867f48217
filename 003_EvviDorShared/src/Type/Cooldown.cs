/*
 * Counts a timer up to length, advancing it either one unit per Update call or by the frame's
 * delta time, scaled by speed. On reaching length it latches ready and raises onReady once, and it
 * stays ready until Reset.
 */
using System;
using UnityEngine;
using MessagePack;

namespace EvviDor.Shared.Type
{
    [Serializable, MessagePackObject()]
    public class Cooldown
	{
		[Key(0)]
		public float length;

		[Key(1)]
		public float speed = 1;

		[Key(2)]
		public bool useDelta;

		public event Action onReady;

		[Key(3)]
		public bool ready { get; set; }

		[Key(4)]
		public float timer { get; set; }

		[IgnoreMember]
		public float percent => Mathf.Clamp01(timer / length);

        [IgnoreMember]
		public float left => length - timer;

		public bool Update()
		{
			// The timer is clamped to length. For example, with length 3, speed 1 and no delta,
			// the third call reaches 3, sets ready and returns true.
			if(!ready)
				if((timer = Mathf.Min(length, timer + (useDelta ? Time.deltaTime : 1f) * speed)) >= length)
				{
					ready = true;
					onReady?.Invoke();
				}

			return ready;
		}

		public bool JustReady()
		{
			// Returns true only on the call that makes the cooldown ready, because later calls
			// find ready already set.
			return !ready && Update();
		}

		public void AddSpeed(float value)
		{
			speed += value;
		}

		public void SetTimer(float value)
		{
			timer = Mathf.Max(0f, value);
		}

		public void Reset()
		{
			Reset(false);
		}

		public void Reset(bool value)
		{
			timer = value ? length : 0f;
			ready = value;
		}

		public void Fill()
		{
			timer = length;
		}

		public Cooldown()
		{
		}

		public Cooldown(bool ready)
		{
			this.ready = ready;
		}

		public Cooldown(Cooldown cd)
		{
			ready = cd.ready;
			length = cd.length;
			timer = cd.timer;
			speed = cd.speed;
			useDelta = cd.useDelta;
			onReady = cd.onReady;
		}

		public static implicit operator bool(Cooldown c)
		{
			return c.ready;
		}
	}
}
