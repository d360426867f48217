/*
 * Routes each incoming message type, once ClientStart has run, to a handler that resolves the
 * target ClientObject and passes it the rest of the reader. Objects are tracked in three tables:
 * scene-placed objects keyed by sceneId, spawned objects keyed by netId, and optional custom
 * spawn/unspawn delegates keyed by prefab id. Registered prefabs sit in a list that is searched
 * only when no custom spawn delegate exists. Start stores the singleton that the static helpers go
 * through, so those helpers need Start to have run first. Spawn messages are decoded by
 * OnCreateSpawnMessage, which a subclass supplies.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using Krowten.Core;

namespace Krowten
{
    public class Client : NetworkManager
    {
        /// <summary>
        /// Prefab list that FindRegObject searches by prefabId when SpawnObject has no custom spawn
        /// delegate for the id; it stays public so it can be filled outside code while hidden from
        /// the inspector.
        /// </summary>
        [HideInInspector]
        public List<ClientObject> registeredObjects;
        /// <summary>
        /// Set in Start; every static helper except GetRtt dereferences it directly.
        /// </summary>
        internal static Client instance;
        /// <summary>
        /// Keyed by sceneId rather than netId, so lookups by netId have to scan the values.
        /// </summary>
        Dictionary<int, SceneObject> _scenedObjects = new Dictionary<int, SceneObject>();
        Dictionary<int, ClientObject> _spawnedObjects = new Dictionary<int, ClientObject>();
        /// <summary>
        /// Looked up with the spawn message's SpawnId when spawning and with the object's prefabId
        /// when unspawning, so both must carry the same prefab id.
        /// </summary>
        Dictionary<int, SpawnHandler> _spawnHandlers = new Dictionary<int, SpawnHandler>();

        protected virtual void Start() 
        {
            instance = this;
            // Virtual so a subclass can install its own Serializer before any message arrives.
            InitSerializer();
        }

        public void ClientStart()
        {
            StartClient();
            // StartClient creates the NetworkManager's client, so handlers can only be registered
            // after it.
            RegisterHandlers();
        }

        protected virtual void InitSerializer()
        {
            Serializer.Initialize(new Serializer());
        }

        void RegisterHandlers()
        {
            client.RegisterHandler(Msg.Spawn, OnSpawnMessage);
            client.RegisterHandler(Msg.SceneSpawn, OnSceneSpawnMessage);
            client.RegisterHandler(Msg.Rpc, OnRpcMessage);
            client.RegisterHandler(Msg.PubVar, OnPubVarsMessage);
            client.RegisterHandler(Msg.PriVar, OnPriVarsMessage);
            client.RegisterHandler(Msg.Authority, OnAuthorityMessage);
            client.RegisterHandler(Msg.Destroy, OnDestroyMessage);
            client.RegisterHandler(Msg.SyncListAdd, OnSyncListAdd);
            client.RegisterHandler(Msg.SyncListRemove, OnSyncListRemove);
            client.RegisterHandler(Msg.SyncListUpdate, OnSyncListUpdate);
            client.RegisterHandler(Msg.SyncListClear, OnSyncListClear);
            // Response messages are not tied to an object and go straight to Messager.
            client.RegisterHandler(Msg.Response, Messager.OnResponse);
        }

        /// <summary>
        /// reigster a object' instance placed in scene.
        /// </summary>
        /// <param name="obj"></param>
        public static void RegisterSceneObject(SceneObject obj)
        {
            instance.RegisterSceneObjectInternal(obj);
        }

        void RegisterSceneObjectInternal(SceneObject obj)
        {
            // On a duplicate sceneId the first object is kept and the newcomer is only logged.
            if (_scenedObjects.ContainsKey(obj.sceneId))
            {
                Debug.LogError("scene object duplicated:" + obj.name);
                return;
            }

            _scenedObjects[obj.sceneId] = obj;
        }

        /// <summary>
        /// Find the  object which spawned by net id.
        /// <see cref="ClientObject"/>
        /// </summary>
        /// <param name="netId"></param>
        /// <returns></returns>
        public ClientObject FindObject(int netId)
        {
            ClientObject obj;
            // Spawned objects take precedence; scene objects are found only through the linear
            // netId scan.
            if (_spawnedObjects.TryGetValue(netId, out obj))
                return obj;

            return FindSceneObjectOfNetId(netId);
        }

        /// <summary>
        /// Looks only on the object's own GameObject, unlike the static Find&lt;T&gt;, which also
        /// searches children.
        /// </summary>
        public T FindObject<T>(int netId) where T : ClientObject
        {
            var obj = FindObject(netId);
            // Unity's overloaded truth test treats both null and destroyed objects as missing.
            if (!obj)
                return null;

            return obj.GetComponent<T>();
        }

        public static ClientObject Find(int netId)
        {
            return instance.FindObject(netId);
        }

        public static T Find<T>(int netId) where T : Component
        {
            var obj = instance.FindObject(netId);
            if (!obj)
                return null;

            return obj.GetComponentInChildren<T>();
        }

        /// <summary>
        /// Returns the first behaviour in the object's cached list that is a T.
        /// </summary>
        public static T FindNetCom<T>(int netId) where T : NetBehaviour
        {
            var obj = instance.FindObject(netId);
            if (!obj)
                return null;

            return obj.Find<T>();
        }

        /// <summary>
        /// Linear scan that returns the first prefab with a matching id, or null.
        /// </summary>
        public ClientObject FindRegObject(int prefabId)
        {
            for (int i = 0; i < registeredObjects.Count; ++i)
            {
                var obj = registeredObjects[i];
                if (obj.prefabId == prefabId)
                    return obj;
            }

            return null;
        }

        public SceneObject FindSceneObject(int sceneId)
        {
            SceneObject obj;
            _scenedObjects.TryGetValue(sceneId, out obj);

            return obj;
        }

        /// <summary>
        /// Scene objects only get a netId once OnSceneSpawnMessage has run, so before that this
        /// finds nothing for them.
        /// </summary>
        public SceneObject FindSceneObjectOfNetId(int netId)
        {
            foreach (var obj in _scenedObjects.Values)
            {
                if (obj.netId == netId)
                    return obj;
            }

            return null;
        }

        /// <summary>
        /// return client-server rtt, if client is not running , return <see cref="int.MaxValue"/>
        /// </summary>
        /// <returns></returns>
        public static int GetRtt()
        {
            // Covers the case where no Client has run Start yet.
            if (!instance)
                return int.MaxValue;

            return instance.GetRttInternal();
        }

        internal int GetRttInternal()
        {
            // client stays null until StartClient has been called.
            if (client == null)
                return int.MaxValue;

            return client.GetRTT();
        }


        /// <summary>
        /// Here SpawnId is read as a sceneId, whereas OnSpawnMessage reads it as a prefab id. Scene
        /// objects are never added to _spawnedObjects, so FindObject reaches them through the netId
        /// scan.
        /// </summary>
        void OnSceneSpawnMessage(NetworkMessage msg)
        {
            var spawn = OnCreateSpawnMessage(msg);
            var obj = FindSceneObject(spawn.SpawnId);
            if(!obj)
            {
                Debug.LogError("scene object not found:" + spawn.SpawnId.ToString());
                return;
            } 

            obj.netId = spawn.NetId;
            // Only the public initial payload is applied to scene objects, so sync lists are read
            // after the vars.
            if(spawn.Payload1.Length > 0)
                obj.OnSpawnPayload(new NetworkReader(spawn.Payload1), true, true);
            // Runs after the payload so that OnNetSpawn callbacks already see the initial values.
            obj.NetworkSpawn();

            if (LogFilter.logDebug)
                Debug.LogFormat("spawn scene object {0}:netId : {1}", obj.name, spawn.NetId.ToString());
        }


        /// <summary>
        /// A registered spawn delegate wins; a handler whose spawn delegate is null falls back to
        /// cloning the registered prefab. Returns null when neither exists.
        /// </summary>
        ClientObject SpawnObject(ISpawnData spawn)
        {
            SpawnHandler handler;
            
             if (_spawnHandlers.TryGetValue(spawn.SpawnId, out handler) && handler.spawn != null)
                return handler.spawn(spawn);

            var obj = FindRegObject(spawn.SpawnId);
            if (!obj) return null;
            // Instantiating a component clones its whole GameObject and returns the clone's
            // ClientObject.
            return Instantiate(obj, spawn.Position, spawn.Rotation);
        }

        /// <summary>
        /// Pairs with SpawnObject: a custom unspawn delegate takes over from Destroy, for example
        /// to return the object to a pool.
        /// </summary>
        void UnSpawnObject(ClientObject obj)
        {
            SpawnHandler handler;
            if (_spawnHandlers.TryGetValue(obj.prefabId, out handler) && handler.unspawn != null)
                handler.unspawn(obj);
            else
                Destroy(obj.gameObject);
        }

        /// <summary>
        /// Subclasses must override this to decode the message body, because both spawn handlers
        /// read SpawnId, NetId and the payloads from its result.
        /// </summary>
        protected virtual ISpawnData OnCreateSpawnMessage(NetworkMessage msg)
        {
            return null;
        }


        /// <summary>
        /// The order is fixed: the netId is assigned, then public data (vars and sync lists), then
        /// private vars, and finally the spawn callbacks.
        /// </summary>
        void OnSpawnMessage(NetworkMessage msg)
        {
            var spawn =  OnCreateSpawnMessage(msg);

            var obj = SpawnObject(spawn);
            if(!obj)
            {
                Debug.LogError("[spawn]error:" + spawn.SpawnId.ToString());
                return;
            }

            RegisterObjectInternal(obj, spawn.NetId); 

            // Payload1 carries public vars followed by sync lists; Payload2 carries private vars
            // only, which is why it is passed pubvar false.
            if (spawn.Payload1.Length > 0)
                obj.OnSpawnPayload(new NetworkReader(spawn.Payload1), true, true);

            if(spawn.Payload2.Length > 0)
                obj.OnSpawnPayload(new NetworkReader(spawn.Payload2), true, false);

            obj.NetworkSpawn();
        }

        /// <summary>
        /// register a object manually.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="netId"></param>
        public static void RegisterObject(ClientObject obj, int netId)
        {
            instance.RegisterObjectInternal(obj, netId);
        }

        /// <summary>
        /// On a duplicate netId the existing entry is kept and the new object's netId is left
        /// unchanged.
        /// </summary>
        void RegisterObjectInternal(ClientObject obj, int netId)
        {
            if(_spawnedObjects.ContainsKey(netId))
            {
                Debug.LogError("duplicated net id:" + obj.name + " id:" + netId.ToString());
                return;
            }

            obj.netId = netId;
            _spawnedObjects[netId] = obj;
            if (LogFilter.logDebug)
                Debug.LogFormat("[spawn]{0}:netId:{1} at:{2}", obj.name, obj.netId.ToString(), obj.transform.position.ToString());
        }

        /// <summary>
        /// init is false, so OnSpawnPayload reads only var data and skips sync lists; the object
        /// reference is read from the message before the payload.
        /// </summary>
        void OnPubVarsMessage(NetworkMessage msg)
        {
            var obj = msg.reader.ReadObject();
            if (obj)
                obj.OnSpawnPayload(msg.reader, false, true);
        }

        void OnPriVarsMessage(NetworkMessage msg)
        {
            var obj = msg.reader.ReadObject();
            if (obj)
                obj.OnSpawnPayload(msg.reader, false, false);
        }

        /// <summary>
        /// Storing the connection is what makes the object's authority true and lets it send
        /// commands.
        /// </summary>
        void OnAuthorityMessage(NetworkMessage msg)
        {
            var obj = msg.reader.ReadObject();
            if(!obj)
            {
                if (LogFilter.logDebug)
                    Debug.LogWarning("authority object not found");

                return;
            }

            obj.StartAuthority(msg.conn);

            if (LogFilter.logDebug)
                Debug.LogFormat("authority : {0}", obj.name);
        }

        /// <summary>
        /// Expected layout: object reference, packed component id, packed RPC code, then arguments
        /// read by the behaviour's dispatcher. This matches the header that
        /// ClientObject.StartCommand writes.
        /// </summary>
        void OnRpcMessage(NetworkMessage msg)
        {
            var reader = msg.reader;
            var obj = reader.ReadObject();
            if(!obj)
            {
                if(LogFilter.logDebug)
                    Debug.LogWarning("rpc obj not found");

                return;
            }

            var com = obj.Find((int)reader.ReadPackedUInt32());
            if(!com)
            {
                if (LogFilter.logDebug)
                    Debug.LogWarning("rpc behvr not found");

                return;
            }

            com.RpcDispatcher((int)reader.ReadPackedUInt32(), msg);
        }

        void OnDestroyMessage(NetworkMessage msg)
        {
            var obj = msg.reader.ReadObject();
            if(!obj)
            {
                if (LogFilter.logDebug)
                    Debug.LogWarning("destroy object not found");

                return;
            }

            // The entry is removed first, then behaviours get OnNetDestroy while still alive, and
            // only then is the object unspawned or destroyed.
            _spawnedObjects.Remove(obj.netId);
            obj.NetworkDestroy();
            UnSpawnObject(obj);
        }

        /// <summary>
        /// Each sync list handler forwards its operation code; ClientObject then reads the
        /// component id and the operation data.
        /// </summary>
        void OnSyncListAdd(NetworkMessage msg)
        {
            var obj = msg.reader.ReadObject();
            if(!obj)
            {
                if (LogFilter.logDebug)
                    Debug.LogWarning("synclist add object not found");
                return;
            }

            obj.OnSyncList(Msg.SyncListAdd, msg.reader);
        }

        void OnSyncListClear(NetworkMessage msg)
        {
            var obj = msg.reader.ReadObject();
            if (!obj)
            {
                if (LogFilter.logDebug)
                    Debug.LogWarning("synclist remove object not found");
                return;
            }

            obj.OnSyncList(Msg.SyncListClear, msg.reader);
        }

        void OnSyncListRemove(NetworkMessage msg)
        {
            var obj = msg.reader.ReadObject();
            if (!obj)
            {
                if (LogFilter.logDebug)
                    Debug.LogWarning("synclist remove object not found");
                return;
            }

            obj.OnSyncList(Msg.SyncListRemove, msg.reader);
        }

        void OnSyncListUpdate(NetworkMessage msg)
        {
            var obj = msg.reader.ReadObject();
            if (!obj)
            {
                if (LogFilter.logDebug)
                    Debug.LogWarning("synclist update object not found");
                return;
            }

            obj.OnSyncList(Msg.SyncListUpdate, msg.reader);
        }

        /// <summary>
        /// The first handler registered for a prefab id wins; later ones are dropped, with a
        /// warning only under debug logging.
        /// </summary>
        void RegisterSpawnHandlerInternal(ClientObject obj, System.Func<ISpawnData, ClientObject> spawn, System.Action<ClientObject> unspawn)
        {
            if (_spawnHandlers.ContainsKey(obj.prefabId))
            {
                if (LogFilter.logDebug)
                    Debug.LogWarning("duplicated spawn handler:" + obj.name);

                return;
            }

            _spawnHandlers[obj.prefabId] = new SpawnHandler()
            {
                spawn = spawn, 
                unspawn = unspawn
            };
        }

        /// <summary>
        /// obj is used only for its prefabId, so the prefab itself can be passed.
        /// </summary>
        public static void RegisterSpawnHandler(ClientObject obj, System.Func<ISpawnData, ClientObject> spawn, System.Action<ClientObject> unspawn)
        {
            instance.RegisterSpawnHandlerInternal(obj, spawn, unspawn);
        }
    }

    /// <summary>
    /// Either delegate may be null, and the default path is then used: instantiating the registered
    /// prefab, or Destroy.
    /// </summary>
    public class SpawnHandler
    {
        public System.Func<ISpawnData, ClientObject> spawn;
        public System.Action<ClientObject> unspawn;
    }
}
