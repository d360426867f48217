/*
 * Instantiates a prefab at an anchor and raises onSpawn with the copy. With setParent it is
 * parented to the anchor, keeping world position if stayWorldPosition is set; otherwise it is
 * placed at the anchor's position with no rotation. With auto set, it spawns once in Awake.
 */
using UnityEngine;
using UnityEngine.Events;

namespace EvviDor.Shared.Tool
{
	public class PrefabSpawner : MonoBehaviour
	{
		public bool auto;
		public GameObject prefab;
		public Transform anchor;
		public bool setParent;
		public bool stayWorldPosition;
		
		public SpawnEvent onSpawn;

		[System.Serializable] public class SpawnEvent : UnityEvent<GameObject>{}

		void Awake()
		{
			if(auto) Spawn();
		}

		public GameObject Spawn()
		{
			var ret = setParent?
				Instantiate(prefab, anchor, stayWorldPosition):
				Instantiate(prefab, anchor.position, Quaternion.identity);
			onSpawn.Invoke(ret);
			return ret;
		}
		
		public T Spawn<T>() where T : MonoBehaviour
		{
			var ret = Spawn();
			// Null when the copy's root object has no T.
			return ret.GetComponent<T>();
		}
	}
}
