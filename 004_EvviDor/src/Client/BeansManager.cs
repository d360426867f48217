/*
 * Keeps the client's copy of the server's beans in step. Network handlers read bean records (id,
 * score, position) and either spawn pooled Bean objects at once or queue them to be spawned a few
 * per frame. Live beans are tracked by id in _beansMap so that destroy and suck messages can find
 * them, and a destroy or suck for a bean that is still queued simply drops it from the queue. Each
 * frame, sucked beans move toward their sucker and go back to the pool when they arrive or when
 * the sucker is gone.
 */
using System.Collections.Generic;
using System.Linq;
using Krowten;
using Krowten.Core;
using UnityEngine;
using UnityEngine.Networking;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.Client
{
    public partial class BeansManager : MonoBehaviour
    {
        public bool spawnDelay;
        public int spawnOneFrame;
        public int maxBeansAmount;
        public int volumeHorCount;
        public int volumeVerCount;
        public float suckSpeed;
        public Bean beanPrefab;
        public Bean pandaBeanPrefab;
        public Sprite[] beanIcons;
        public Vector2 volumeCut;

        private ObjectPool<Bean> _beansPool;
        private Dictionary<int, Bean> _beansMap;
        private List<SuckBean> _suckedBeans;
        private List<BeanData> _spawnQueue;
        private Vector2 _totalSize;

        public struct SuckBean
        {
            public Transform sucker;
            public Bean bean;
        }

        public partial struct BeanData
        {
            public int id;
            public Vector2 pos;
            public int score;

            public BeanData(int id, Vector2 pos, int score)
            {
                this.id = id;
                this.pos = pos;
                this.score = score;
            }

            public override int GetHashCode()
            {
                return id;
            }
        }

        public BeansManager()
        {
            spawnDelay = true;
            spawnOneFrame = 2;
            maxBeansAmount = 500;
            volumeHorCount = 12;
            volumeVerCount = 6;
            volumeCut = new Vector2(20, 20);
            suckSpeed = 4f;
        }

        void Awake()
        {
            _suckedBeans = new List<SuckBean>(100);
            _beansMap = new Dictionary<int, Bean>();
            _spawnQueue = new List<BeanData>(maxBeansAmount/2);
            // The pool is created with twice maxBeansAmount, and _totalSize is the map size minus
            // volumeCut, so MapComposer.instance must exist before this Awake runs.
            _beansPool = new ObjectPool<Bean>(beanPrefab, maxBeansAmount*2);
            _totalSize = MapComposer.instance.mapVector - volumeCut;

            BattleClient.instance.client.RegisterHandler(Shared.Type.Msg.SpawnBeans, OnSpawnBeansMessage);
            BattleClient.instance.client.RegisterHandler(Shared.Type.Msg.DestroyBeans, OnDestroyBeansMessage);
            BattleClient.instance.client.RegisterHandler(Shared.Type.Msg.Popcorn, OnPopcornMessage);
            BattleClient.instance.client.RegisterHandler(Shared.Type.Msg.SuckBeans, OnSuckBeansMessage);
        }

        void Update()
        {
            UpdateSpawnQueue();
            UpdateSuckedBeans();
        }

        /// <summary>
        /// Spawns at most spawnOneFrame beans from the head of the queue each frame and starts each
        /// one growing; the loop is also capped by the queue size read at the start.
        /// </summary>
        private void UpdateSpawnQueue()
        {
            int total = _spawnQueue.Count;
            if (total <= 0) return;
            for (int spawned = 0; spawned < spawnOneFrame && spawned < total; spawned++)
            {
                var beanData = _spawnQueue[0];
                var bean = SpawnBean(beanData);
                bean.StartGrowing();
                _spawnQueue.RemoveAt(0);
            }
        }

        private void UpdateSuckedBeans()
        {
            int i = _suckedBeans.Count;
            if (i <= 0) return;
            // This is how far a sucked bean moves this frame; with suckSpeed 4 and a 0.02 s frame
            // that is 0.08 units.
            var step = Time.deltaTime*suckSpeed;
            for (int j = 0; j < i; j++)
            {
                bool recycle = true;
                var suck = _suckedBeans[j];
                // A destroyed sucker tests false, which leaves recycle true, so the bean goes back
                // to the pool.
                if (suck.sucker)
                {
                    var pos = suck.bean.trans.position;
                    var targetPos = suck.sucker.position;
                    var vec = Vector2.MoveTowards(pos, targetPos, step);
                    suck.bean.trans.position = vec;
                    pos = vec;
                    // MoveTowards lands exactly on the target once the remaining distance is
                    // within step, so equality marks arrival.
                    if (targetPos != pos)
                    {
                        recycle = false;
                    }
                }
                
                if (recycle)
                {
                    // Shrinking the count and stepping j back keeps the index on the entry that
                    // shifted into the removed slot.
                    i--;
                    _beansPool.Recycle(suck.bean);
                    _suckedBeans.RemoveAt(j);
                    if ((--j) < 0)
                        return;
                }
            }
        }
        private Vector2 Sbytes2Vector(float x, float y)
        {
            // Multiplies normalized coordinates by _totalSize; with a _totalSize.x of 100, an x of
            // 0.5 gives 50.
            return new Vector2(x*_totalSize.x, y*_totalSize.y);
        }

        /// <summary>
        /// Reads one bean record as an Int16 id, a byte score and then a packed position, and this
        /// order must match what the sender writes.
        /// </summary>
        private BeanData ReadBeanData(NetworkReader reader)
        {
            var id  = reader.ReadInt16();
            var score = reader.ReadByte();
            var pos = reader.ReadShortVector2();
            return new BeanData(id, pos, score);
        }

        private void Vector2Sbytes(Vector2 pos, out sbyte sx, out sbyte sy)
        {
            // Divides by _totalSize to normalize the position before it is packed into two sbytes.
            Vector2 vec = new Vector2(pos.x/_totalSize.x, pos.y/_totalSize.y);
            Shared.Tool.Util.SbyteVector(vec, out sx, out sy);
        }

        #region message handler

        /// <summary>
        /// Client on message spawn beans.
        /// </summary>
        void OnSpawnBeansMessage(NetworkMessage netMsg)
        {
            var reader = netMsg.reader;
            // The message starts with an Int32 count, followed by that many bean records.
            int len = reader.ReadInt32();
            bool delay = false;
            for (int i = 0; i < len; i++)
            {
                var beanData = ReadBeanData(reader);
                if (spawnDelay)
                {
                    _spawnQueue.Add(beanData);
                    delay = true;
                }
                else
                {
                    SpawnBean(beanData).StartGrowing();
                }
            }
            if (delay)
            {
                var val = _spawnQueue.Count;
                // With more than 800 beans queued, the whole queue is spawned next frame;
                // otherwise 10 spawn per frame, so 300 queued beans take 30 frames.
                spawnOneFrame = val > 800 ? val : 10;
            }
        }

        private Bean SpawnBean(BeanData data)
        {
            // Each spawn takes a pooled bean, gives it a random icon and registers it by id,
            // replacing any older entry with the same id.
            var bean = _beansPool.Spawn();
            bean.transform.position = data.pos;
            bean.Init((short)data.id, beanIcons.Random(), data.score);
            _beansMap[data.id] = bean;
            return bean;
        }

        /// <summary>
        /// Client on message destroy beans.
        /// </summary>
        void OnDestroyBeansMessage(NetworkMessage netMsg)
        {
            short key = netMsg.reader.ReadInt16();
            // The queue is checked first, so a bean destroyed before it was spawned never appears.
            if (RemoveFromSpawnQueue(key))
            {
                return;
            }
            if (RemoveFromScene(key))
            {
                return;
            }
            Debug.LogError("destroy not exists bean:" + key);
        }

        void OnSuckBeansMessage(NetworkMessage netMsg)
        {
            var id = netMsg.reader.ReadInt16();
            // A queued bean is dropped without reading the sucker object that follows the id.
            if (RemoveFromSpawnQueue(id))
            {
                return;
            }
            Bean bean;
            if (_beansMap.TryGetValue(id, out bean))
            {
                var obj = netMsg.reader.ReadObject();
                // If the sucker object can't be resolved on this client, no sucking starts and the
                // bean stays where it is.
                if (obj)
                {
                    _suckedBeans.Add(new SuckBean
                                     {
                                         bean   = bean,
                                         sucker = obj.transform
                                     });
                }
            }
        }

        /// <summary>
        /// Client on message popcorn.
        /// </summary>
        void OnPopcornMessage(NetworkMessage netMsg)
        {
            var reader = netMsg.reader;
            // read popcorn point pos.
            Vector2 popcornPos = reader.ReadVector2();
            // Popcorn beans are spawned at once, never queued, and fly from the popcorn point to
            // their own position; here the count is a packed UInt32, unlike the Int32 in spawn
            // messages.
            uint length = reader.ReadPackedUInt32();
            for (int i = 0; i < length; i++)
            {
                var beanData = ReadBeanData(reader);
                SpawnBean(beanData).StartPopcorn(popcornPos, beanData.pos);
            }
        }

        #endregion
        #region message internal

        private bool RemoveFromSpawnQueue(int id)
        {
            // A linear search that removes only the first queued record with this id.
            for (int i = _spawnQueue.Count, j = 0; j < i; j++)
            {
                if (_spawnQueue[j].id == id)
                {
                    _spawnQueue.RemoveAt(j);
                    return true;
                }
            }
            return false;
        }

        private bool RemoveFromScene(int id)
        {
            Bean bean;
            if (_beansMap.TryGetValue(id, out bean))
            {
                // The bean is recycled by its pool index and dropped from the map, so later
                // lookups for this id fail.
                _beansPool.RecycleAt(bean.index);
                _beansMap.Remove(id);
                return true;
            }
            return false;
        }

        #endregion

    }
}
