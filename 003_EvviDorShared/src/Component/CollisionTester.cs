/*
 * Filters a 2D contact through a set of switchable checks and, when all enabled checks pass,
 * applies damage and raises onSuccess. Awake caches the transform root, a DamageInjector on this
 * object and an ITeam from the parents, but only for the tests that are switched on at that
 * moment. CollisionTest runs the checks in a fixed order: root, then layer, then team, then
 * damage. It returns false at the first check that fails, so neither the injector nor the event
 * runs. The two short overloads only supply the contact point.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using EvviDor.Shared.Interface;
using EvviDor.Shared.Config;
namespace EvviDor.Shared.Component
{
	public class CollisionTester : MonoBehaviour
	{
		[Serializable]
		public class CollisionEvent : UnityEvent<CollisionTester, Collider2D>{}

		public bool debug;

		public bool rootTest = true;
		public bool teamTest = true;
		public bool layerTest = true;
		public bool damageTest = true;
		public LayerMask layer;
		public CollisionEvent onSuccess;

		protected ITeam team;
		protected DamageInjector injector;
		protected Transform root;

		void Awake()
		{
			if (rootTest)
				root = transform.root;
			if (damageTest)
				injector = GetComponent<DamageInjector>();
			if (teamTest)
				team = GetComponentInParent<ITeam>();
		}

		public bool CollisionTest(RaycastHit2D hit){
			return CollisionTest (hit.collider, hit.point);
		}
		public bool CollisionTest(Collider2D col){
			// With no hit point available, the collider's own position serves as the damage point.
			return CollisionTest (col, col.transform.position);
		}
		public bool CollisionTest(Collider2D col, Vector2 point)
		{
			if (debug)Debug.LogFormat ("[owner:{0}][col:{1}]", root, col);
			if (rootTest)
			{
				if (debug)Debug.Log("root test");
				// Rejects anything under the same hierarchy root, so the owner never hits itself
				// or its own children.
				if (col.transform.root == root) return false;
			}
			if (layerTest)
			{
				if (debug)Debug.Log("start layer test");
				if (!LayerTest(col.gameObject.layer))return false;
			}
			if (teamTest)
			{
				if (!TeamTest (col))
					return false;
			}
			if (damageTest)
			{
				if (debug)Debug.Log ("start injector");
				if (injector)injector.Injector(col.gameObject, point);
			}
			onSuccess.Invoke (this, col);
			return true;
		}
		public bool TeamTest(Collider2D col){
			if (debug)Debug.Log ("team test");
			if (team != null)
			{
				var target = col.GetComponentInParent<ITeam>();
				if (debug)Debug.Log ("team test target:" + (target != null ? target.ToString() : "null"));
				// A target with no ITeam in its parents passes; only a known, non-hostile team
				// blocks the hit.
				if (target != null && !TeamTest(target))return false;
			}
			return true;
		}
		bool LayerTest(int colLayer)
		{
			// Shift binds tighter than &, so for layer 8 this tests bit 256 of the mask.
			return (layer.value & 1 << colLayer) != 0;
		}
		bool TeamTest(ITeam other)
		{
			// Both ids are resolved through TeamConfig, where an unknown id counts as hostile.
			return TeamConfig.IsHostile(team.teamId, other.teamId);
		}
	}
}
