using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvviDor.Shared.Tool
{
    /// <summary>
    /// <para>
    /// Abstract generic pool class.  Each sort of pool is
    /// derived from this class.  There are two rough types of pools:
    /// component pools, which instantiate T objects which are also
    ///     components, and are actual enabled/disabled scripts.
    /// object pools, which instantiate T Objects which aren't
    ///     necessarily components.  There are more addmittedly with
    ///     non-king enabled/disabled patterns, for instance objects
    ///     which have a proper Active property.  Each new class
    ///     derived from this should override the IsAlive, Destroy,
    ///     IsActive, SetActive, and SpawnObject methods to deal with how
    ///     it objects of that type are spawned and recycled.
    /// </para>
    /// </summary>
    public abstract class BasePool<T>  
    {
        /// <summary>
        /// Entries stay in the list for the pool's lifetime; recycling only deactivates them, so
        /// indices stay stable.
        /// </summary>
        protected T prefab;
        protected List<T> pool;

        /// <summary>
        /// Default initial capacity. In Cycle mode the first Capacity entries are reused once the
        /// list is full.
        /// </summary>
        protected const int DefaultCapacity = 10;
        // next slot to reuse when the pool cycles instead of growing.
        protected int poolIndex = 0;

        /// <summary>
        /// With Overflow, Spawn always grows the pool when no inactive entry exists; with Cycle, a
        /// full pool reuses its slots in turn.
        /// </summary>
        public PoolOverType overType = PoolOverType.Overflow;

        /// <summary>  Descendant classes must override this to determine if obj exists.
        /// </summary>
        protected abstract bool IsAlive(T entry);

        /// <summary>  Descendant classes must override this to return if any supplied
        /// objects are active.
        /// </summary>
        protected abstract bool IsActive(T entry);

        /// <summary>
        /// Descendant classes must override this to toggle a game object from live
        /// to deactivated or reverse.
        /// </summary>
        protected abstract void SetActive(T entry, bool value);

        /// <summary>
        /// Descendant classes must override this to respond when the pool is over-filled.
        /// </summary>
        protected abstract void Destroy(T entry);

        /// <summary>
        /// Descendant classes must override this to create a new entry.
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        protected abstract T SpawnObject(T entry);

        /// <summary>
        /// Core pool method. Descendant classes must override, with spawn creating
        /// variables suitable for it.
        /// </summary>
        public abstract T Spawn(T prefab);
        
        protected BasePool(T prefab, int capacity)
        {
            this.prefab = prefab;
            // The list capacity is what Cycle mode compares the count against.
            pool = new List<T>(capacity);
        }

        protected BasePool(T prefab) : this(prefab, DefaultCapacity)
        {
        }

        protected BasePool() : this(default, DefaultCapacity)
        {
        }

        protected BasePool(int capacity) : this(default, capacity)
        {
        }

        /// <summary>
        /// Article count in pool.
        /// </summary>
        public int Count => pool.Count;

        public T this[int key]
        {
            get => pool[key];
            set => pool[key] = value;
        }

        public T Spawn()
        {
            return Spawn(prefab);
        }

        /// <summary>
        /// <para> Inverse of Spawn.Return a T to the pool.
        /// Attempts to determine which T it is. If not
        /// able for some reason, Destroy() is called on it, which for the moment is 
        /// mostly diagnostic.
        /// </para>
        /// </summary>
        public void Recycle(T obj)
        {
            // An object the pool never created is passed to Destroy instead of being deactivated.
            if (pool.Contains(obj))
                SetActive(obj, false);
            else
                Destroy(obj);
        }

        /// <summary>
        /// Indices outside the pool are ignored without an error.
        /// </summary>
        public void RecycleAt(int index)
        {
            if (index >= 0 && pool.Count > index )
            { 
                SetActive(pool[index], false);
                
            }
        }

        /// <summary>
        /// <para> Makes all Ts in the pool that are active inactive. </para>
        /// </summary>
        public void RecycleAll()
        {
            for (int j = 0; j < pool.Count; j++)
            {
                T obj = pool[j];
                if (IsAlive(obj) && IsActive(obj))
                    SetActive(obj, false);
            }
        }

        /// <summary>
        /// <para> destroys all the objects in the pool. </para>
        /// </summary>
        public void Clear()
        {
            foreach (T go in pool)
                if (IsAlive(go))
                    Destroy(go);

            // Clearing drops every entry, including dead ones that were not destroyed.
            pool.Clear();
        }
    }

    /// <summary>
    /// <para>
    /// Abstract generic pool class.  Each sort of pool is
    /// derived from this class.
    /// </para>
    /// </summary>
    public abstract class AbstractPool<T> : BasePool<T> where T : Interface.IPoolable
    {
        protected AbstractPool(T prefab, int capacity) : base(prefab, capacity)
        {
        }

        protected AbstractPool(T prefab) : base(prefab)
        {
        }

        protected AbstractPool() : base(DefaultCapacity)
        {
        }

        protected AbstractPool(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// <para>Core pool method:  get a T (and instantiates one if none
        /// available).  See definition of BasePool&lt;T;&gt;.spawn.</para>
        /// </summary>
        public override T Spawn(T entry)
        {
            T retVal;
            int poolSize = pool.Count;
            // The first alive, inactive entry is reused; j is passed on so the entry knows its
            // slot.
            for (int j = 0; j < poolSize; j++)
            {
                // look for an available T
                retVal = pool[j];
                if (IsAlive(retVal) && !IsActive(retVal))
                {
                    SetActive(retVal, true);
                    retVal.PoolReset(false, j);
                    return retVal;
                }
            }

            if (overType == PoolOverType.Cycle)
            {
                // Cycle through the top slots of the pool, rather
                // than expand the pool." 
                if (poolSize >= pool.Capacity)
                {
                    int index = poolIndex;
                    T entry1 = pool[index];
                    poolIndex++;
                    // The index wraps at the current count, so slots 0..count-1 are handed out in
                    // turn whether or not they are still active.
                    if (poolIndex >= poolSize) poolIndex = 0;
                    // A dead slot falls through, and a new object is added after all.
                    if (IsAlive(entry1))
                    {
                        SetActive(entry1, true);
                        entry1.PoolReset(false, index);
                        return entry1;
                    }
                }
            }

            retVal = SpawnObject(entry);

            // true marks a newly created object; poolSize is its index once it is added.
            retVal.PoolReset(true, poolSize);

            pool.Add(retVal);
            return retVal;
        }
    }

    /// <summary>
    /// <para>
    /// Implementation of AbstractPool&lt;T&gt; for IHeapPoolable types.
    /// See comments on BasePool, but this folks are ones that
    /// are concrete object classes that implement their own already and aren't
    /// monobehaviours.
    /// </para>
    /// </summary>
    public class HeapPool<T> : AbstractPool<T>  where T : Interface.IHeapPoolable, new()
    {
        public HeapPool(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// <para> Tell the object to take care of clean-up. </para>
        /// </summary>
        protected override void Destroy(T entry)
        {
            // Heap objects have no engine object to destroy, so "destroy" here only deactivates
            // the entry.
            if (entry.IsActive())
                SetActive(entry, false);
        }

        /// <summary>
        /// <para> See comments on BasePool.  For these objects
        /// we have methods we can assume. </para>
        /// </summary>
        protected override bool IsActive(T entry)
        {
            return entry.IsActive();
        }

        protected override bool IsAlive(T entry)
        {
            // A class instance stays alive for as long as the pool holds a reference to it.
            return entry != null;
        }

        /// <summary>
        /// <para> Toggle active status. </para>
        /// </summary>
        protected override void SetActive(T entry, bool value)
        {
            entry.SetActive(value);
        }

        protected override T SpawnObject(T entry)
        {
            return new T();
        }
    }

    /// <summary>
    /// <para>
    /// Implementation of AbstractPool&lt;T&gt; for components.
    /// See comments on BasePool.
    /// </para>
    /// </summary>
    public class ObjectPool<T> : AbstractPool<T> where T : MonoBehaviour, Interface.IPoolable
    {
        public ObjectPool(T prefab, int capacity) : base(prefab, capacity)
        {
        }

        public ObjectPool(T prefab) : base(prefab)
        {
        }

        public ObjectPool() : base(DefaultCapacity)
        {
        }

        public ObjectPool(int capacity) : base(capacity)
        {
        }

        protected override bool IsAlive(T entry)
        {
            return entry != null;
        }

        /// <summary>
        /// <para> For Components, we just get the game object and
        /// destroy it. </para>
        /// </summary>
        protected override void Destroy(T entry)
        {
            UnityEngine.Object.Destroy(entry.gameObject);
        }

        protected override void SetActive(T entry, bool value)
        {
            entry.gameObject.SetActive(value);
        }

        protected override bool IsActive(T entry)
        {
            return entry.gameObject.activeSelf;
        }

        protected override T SpawnObject(T entry)
        {
            return UnityEngine.Object.Instantiate<T>(entry);
        }
    }

    /// <summary> 
    /// <para>
    /// Implementation of BasePool&lt;T&gt; for components.
    /// See comments on BasePool.  This differs from ObjectPool only because
    /// spawner can set transform positions and rotations, since objects of this
    /// type are commonly funivalent to be Transform objects (projectiles, etc).
    /// </para>
    /// </summary>
    public class ComponentPool<T> : BasePool<T> where T : UnityEngine.Component
    {
        public ComponentPool(T prefab, int capacity) : base(prefab, capacity)
        {
        }

        public ComponentPool(T prefab) : base(prefab)
        {
        }

        public ComponentPool() : base(DefaultCapacity)
        {
        }

        public ComponentPool(int capacity) : base(capacity)
        {
        }

        public override T Spawn(T entry)
        {
            // Spawning without a position places the object at the world origin.
            return Spawn(entry, Vector3.zero);
        }
        
        public T Spawn(Vector3 pos)
        {
            return Spawn(prefab, pos);
        }
        
        public T Spawn(T entry, Vector3 pos)
        {
            T retObj;
            int count = pool.Count;
            for (int j = 0; j < count; j++)
            {
                retObj = pool[j];
                // The implicit bool on a Unity Object is false once it has been destroyed, so
                // destroyed entries are skipped.
                if (retObj && !retObj.gameObject.activeSelf)
                {
                    retObj.transform.position = pos;
                    retObj.gameObject.SetActive(true);
                    
                    return retObj;
                }
            }

            if (overType == PoolOverType.Cycle)
            {
                // Cycle through the top slots of the pool, rather
                // than expand the pool.
            
                
                if (count >= pool.Capacity)
                {
                    T ret = pool[poolIndex];
                    poolIndex++;
                    if (poolIndex >= count) poolIndex = 0;
                    if (ret)
                    {
                        ret.transform.position = pos;
                        ret.gameObject.SetActive(true);
                        
                        return ret;
                    }
                }
            }

            // Unlike AbstractPool, new objects get no PoolReset call; the position is the only
            // thing reset.
            retObj = UnityEngine.Object.Instantiate(entry, pos, Quaternion.identity);
            pool.Add(retObj);
            
            return retObj;
        }

        protected override bool IsAlive(T entry)
        {
            return entry != null;
        }

        /// <summary>
        /// <para> For Components, we just get the game object and
        /// destroy it. </para>
        /// </summary>
        protected override void Destroy(T entry)
        {
            UnityEngine.Object.Destroy(entry.gameObject);
        }

        protected override void SetActive(T entry, bool value)
        {
            entry.gameObject.SetActive(value);
        }

        protected override bool IsActive(T entry)
        {
            return entry.gameObject.activeSelf;
        }

        protected override T SpawnObject(T entry)
        {
            return UnityEngine.Object.Instantiate<T>(entry);
        }
    }
}
