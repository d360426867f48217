/*
 * Pools Bullshit objects and registers spawn and unspawn callbacks with ClientSimple under the
 * template's identity, so objects the network spawns come from the pool, are placed at the spawn
 * position and are parented under this manager.
 */
using DragonBones;
using Krowten;
using UnityEngine;
using EvviDor.Shared.Tool;
using Random = UnityEngine.Random;

namespace EvviDor.Client
{
    public class BullshitManager : MonoBehaviour
    {
        public Bullshit bullshit;
        private ObjectPool<Bullshit> bullshitPool;

		private void Awake()
	    {
            bullshitPool = new ObjectPool<Bullshit>(bullshit, 300);
            ClientSimple.RegisterSpawnHandler(bullshit.identity, SpawnBullshit, UnspawnBullshit);
	    }

	    private ClientObject SpawnBullshit(Krowten.Core.ISpawnData spawnData)
	    {
	        Bullshit b = bullshitPool.Spawn();
            b.transform.position = spawnData.Position;
	        b.transform.SetParent(transform);

	        return b.identity;
	    }

	    /// <summary>
	    /// Only deactivates the object; the pool itself is not called here.
	    /// </summary>
	    private void UnspawnBullshit(ClientObject bull)
	    {
	        bull.gameObject.SetActive(false);
	    }
	}

   
}
