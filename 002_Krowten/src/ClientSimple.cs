/*
 * Runs one UNET client as a Unity component and keeps the client-side tables of networked objects.
 * StartClient initializes the transport, configures a NetworkClient, registers message handlers
 * and connects, optionally through the latency simulator. Incoming messages resolve their target
 * by net id, looking first in spawned objects and then in scene objects, and pass the rest of the
 * reader to that object. Spawn messages are decoded by the overridable OnCreateSpawnMessage and
 * are built either by a registered spawn handler or from a registered prefab. Static helpers work
 * through the instance set in Awake, so they need this component to have woken first.
 */
using Krowten.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

namespace Krowten
{
    public class ClientSimple : MonoBehaviour
    {
        /// <summary>
        /// Local port the client binds to when started through the parameterless StartClient.
        /// </summary>
        [SerializeField] protected int localPort = 3333;
        public NetworkClient client;
        /// <summary>
        /// Set in Awake; every static method here dereferences it.
        /// </summary>
        internal static ClientSimple instance;
        /// <summary>
        /// Assigned when the connect message arrives, after the OnClientConnect hook has run.
        /// </summary>
        public static NetworkConnection clientConnection;
        [SerializeField] protected ConnectionConfig connectionConfig;
        [SerializeField] protected GlobalConfig globalConfig;
        [SerializeField] protected int maxConnections = 1;
        [SerializeField] public string address;
        [SerializeField] public int port = 6666;
        [SerializeField] private LogFilter.FilterLevel _logLevel = LogFilter.FilterLevel.Debug;
        /// <summary>
        /// Applied to the connection with SetMaxDelay once it connects.
        /// </summary>
        private float _maxDelay = 0.01f;
        /// <summary>
        /// Used only when useSimulator is set, together with the packet loss percentage below.
        /// </summary>
        [SerializeField] private int _simulatedLatency = 10;
        [SerializeField] private float _packetLossPercentage = 1;
        public bool useSimulator;
        /// <summary>
        /// Scene objects keyed by sceneId, not by net id; they join through RegisterSceneObject or
        /// the scan in StartClient.
        /// </summary>
        private Dictionary<int, SceneObject> _scenedObjects = new Dictionary<int, SceneObject>();
        /// <summary>
        /// Custom spawn and unspawn callbacks keyed by prefab id.
        /// </summary>
        private Dictionary<int, SpawnHandler> _spawnHandlers = new Dictionary<int, SpawnHandler>();
        /// <summary>
        /// Objects created from spawn messages or RegisterObject, keyed by net id.
        /// </summary>
        private Dictionary<int, ClientObject> _spawnedObjects = new Dictionary<int, ClientObject>();
        /// <summary>
        /// Searched front to back by FindRegObject, so the first entry with a given prefabId wins.
        /// </summary>
        [HideInInspector] public List<ClientObject> registeredObjects;
        /// <summary>
        /// NonSerialized keeps Unity from saving it; StartClient reads it to decide whether to stop
        /// a running client first.
        /// </summary>
        [NonSerialized]
        public bool isClientActive = false;



        /// <summary>
        /// Log level is forced to Fatal here, so LogFilter.logDebug is false and every debug log in
        /// this class stays silent unless the level is raised later. DontDestroyOnLoad keeps the
        /// client alive across scene loads, and runInBackground keeps it serviced while the window
        /// is unfocused.
        /// </summary>
        protected virtual void Awake()
        {
            instance = this;
            LogFilter.currentLogLevel = LogFilter.Fatal;
            DontDestroyOnLoad(gameObject);
            Application.runInBackground = true;
            InitSerializer();
        }

        public void StartClient()
        {
            StartClient(localPort);
        }
        /// <summary>
        /// The order matters: the transport is initialized before the client exists, the client is
        /// configured before it connects, and handlers are registered before Connect so the connect
        /// message is caught.
        /// </summary>
        public void StartClient(int nativePort)
        {
            if (LogFilter.logDebug) { Debug.Log("StartClient"); }
            // Restarting shuts down the previous client and clears every lookup table first, so no
            // spawned object or handler carries over between sessions.
            if (isClientActive) StopClient();
            // Scene objects register only in their Awake, so those of a scene still loaded are taken again.
            foreach (var obj in FindObjectsOfType<SceneObject>()) _scenedObjects[obj.sceneId] = obj;
            isClientActive = true;
            NetworkTransport.Init(globalConfig);
            // hostPort binds the client to the given local port instead of an arbitrary one.
            client = new NetworkClient { hostPort = nativePort, };
            client.Configure(connectionConfig, maxConnections);
            RegisterClientMessages(client);
            if (useSimulator)
            {
                client.ConnectWithSimulator(address, port,
                    _simulatedLatency, _packetLossPercentage);
            }
            else client.Connect(address, port);
            // Runs right after the connect request, before the server has confirmed the
            // connection.
            OnStartClient();
        }

        /// <summary>
        /// OnStopClient runs first, while the tables and the client are still intact; the client is
        /// null-checked because StopClient may run when no client was created.
        /// </summary>
        public virtual void StopClient()
        {
            if (LogFilter.logDebug) { Debug.Log("StopClient"); }
            OnStopClient();
            isClientActive = false;
            _scenedObjects.Clear();
            _spawnHandlers.Clear();
            _spawnedObjects.Clear();
            if (client != null)
            {
                client.Disconnect();
                client.Shutdown();
                client = null;
            }
        }

        /// <summary>
        /// Maps the three UNET system messages and the project's Msg ids to handlers; Response
        /// messages go straight to Messager.OnResponse.
        /// </summary>
        internal void RegisterClientMessages(NetworkClient host)
        {
            host.RegisterHandler(MsgType.Connect, OnClientConnectMessage);
            host.RegisterHandler(MsgType.Disconnect, OnClientDisconnectMessage);
            host.RegisterHandler(MsgType.Error, OnClientErrorMessage);

            host.RegisterHandler(Msg.Spawn, OnSpawnMessage);
            host.RegisterHandler(Msg.SceneSpawn, OnSceneSpawnMessage);
            host.RegisterHandler(Msg.Rpc, OnRpcMessage);

            host.RegisterHandler(Msg.PubVar, OnPubVarsMessage);
            host.RegisterHandler(Msg.PriVar, OnPriVarsMessage);
            host.RegisterHandler(Msg.Authority, OnAuthorityMessage);
            host.RegisterHandler(Msg.Destroy, OnDestroyMessage);
            host.RegisterHandler(Msg.SyncListAdd, OnSyncListAdd);
            host.RegisterHandler(Msg.SyncListRemove, OnSyncListRemove);
            host.RegisterHandler(Msg.SyncListUpdate, OnSyncListUpdate);
            host.RegisterHandler(Msg.SyncListClear, OnSyncListClear);
            host.RegisterHandler(Msg.Response, Messager.OnResponse);
        }

        /// <summary>
        /// One instance is shared by every error message, and each ReadMessage overwrites its
        /// fields.
        /// </summary>
        internal static ErrorMessage errorMessage = new ErrorMessage();

        internal void OnClientConnectMessage(NetworkMessage netMsg)
        {
            if (LogFilter.logDebug) { Debug.Log("OnClientConnect"); }
            OnClientConnect(netMsg.conn);
            netMsg.conn.SetMaxDelay(_maxDelay);
            clientConnection = netMsg.conn;
        }

        internal void OnClientDisconnectMessage(NetworkMessage netMsg)
        {
            if (LogFilter.logDebug) { Debug.Log("OnClientDisconnect"); }
            OnClientDisconnect(netMsg.conn);
        }

        internal void OnClientErrorMessage(NetworkMessage netMsg)
        {
            if (LogFilter.logDebug) { Debug.Log("OnClientError"); }
            netMsg.ReadMessage(errorMessage);
            OnClientError(netMsg.conn, errorMessage.errorCode);
        }

        /// <summary>
        /// Empty hooks for subclasses; each is called from the matching start, stop, connect,
        /// disconnect or error path above.
        /// </summary>
        protected virtual void OnStartClient() { }
        protected virtual void OnClientConnect(NetworkConnection conn) { }
        protected virtual void OnClientDisconnect(NetworkConnection conn) { }
        protected virtual void OnStopClient() { }
        protected virtual void OnClientError(NetworkConnection conn, int errorCode) { }

        /// <summary>
        /// Called from Awake; a subclass can override it to install a different serializer.
        /// </summary>
        protected virtual void InitSerializer()
        {
            Serializer.Initialize(new Serializer());
        }
        /// <summary>
        /// Looks in spawned objects first, then scans scene objects for a matching netId; a scene
        /// object matches only after a scene-spawn message has set its netId. Returns null when
        /// neither matches.
        /// </summary>
        public ClientObject FindObject(int netId)
        {
            if (_spawnedObjects.TryGetValue(netId, out var obj))
                return obj;
            return FindSceneObjectOfNetId(netId);
        }

        /// <summary>
        /// Reads the component from the found object itself, not from its children.
        /// </summary>
        public T FindObject<T>(int netId) where T : ClientObject
        {
            var o = FindObject(netId);
            if (!o) return null;
            return o.GetComponent<T>();
        }

        public static ClientObject Find(int netId)
        {
            return instance.FindObject(netId);
        }

        /// <summary>
        /// Unlike FindObject&lt;T&gt;, this searches the object's children as well, and accepts any
        /// Component type.
        /// </summary>
        public static T Find<T>(int netId) where T : Component
        {
            var o = instance.FindObject(netId);
            if (!o) return null;
            return o.GetComponentInChildren<T>();
        }
        /// <summary>
        /// Resolves the object by net id, then leaves the choice of behaviour to ClientObject's own
        /// Find.
        /// </summary>
        public static T FindNetCom<T>(int netId) where T : NetBehaviour
        {
            var o = instance.FindObject(netId);
            if (!o) return null;
            return o.Find<T>();
        }

        public ClientObject FindRegObject(int prefabId)
        {
            for (int i = 0; i < registeredObjects.Count; ++i)
            {
                var obj = registeredObjects[i];
                if (obj.prefabId == prefabId) return obj;
            }
            return null;
        }
        /// <summary>
        /// TryGetValue leaves obj null on a miss, so an unknown sceneId returns null.
        /// </summary>
        public SceneObject FindSceneObject(int sceneId)
        {
            _scenedObjects.TryGetValue(sceneId, out var obj);
            return obj;
        }
        /// <summary>
        /// Linear scan over all scene objects, so its cost grows with their number.
        /// </summary>
        public SceneObject FindSceneObjectOfNetId(int netId)
        {
            foreach (var s in _scenedObjects.Values)
            {
                if (s.netId == netId)
                    return s;
            }
            return null;
        }
        /// <summary>
        /// Returns int.MaxValue when there is no instance or no client, so a missing client reads
        /// as the largest possible delay.
        /// </summary>
        public static int GetRtt()
        {
            if (!instance) return int.MaxValue;
            return instance.GetRttInternal();
        }

        internal int GetRttInternal()
        {
            if (client == null) return int.MaxValue;
            return client.GetRTT();
        }
        #region client scene
        /// <summary>
        /// The scene object already exists, so nothing is instantiated: it only receives its net
        /// id, the first payload and the NetworkSpawn call. It is not added to the spawned table
        /// and is later found through FindSceneObjectOfNetId.
        /// </summary>
        private void OnSceneSpawnMessage(NetworkMessage msg)
        {
            var spawn = OnCreateSpawnMessage(msg);
            var obj = FindSceneObject(spawn.SpawnId);
            if (!obj)
            {
                Debug.LogError("scene object not found:"
                    + spawn.SpawnId);
                return;
            }
            obj.netId = spawn.NetId;
            if (spawn.Payload1.Length > 0)
            {
                obj.OnSpawnPayload(new NetworkReader(spawn.Payload1), true, true);
            }
            obj.NetworkSpawn();

            if (LogFilter.logDebug)
            {
                Debug.LogFormat("spawn scene object {0}:"
                     + "netId : {1}", obj.name, spawn.NetId);
            }
        }
        #endregion
        #region spawn
        /// <summary>
        /// SpawnId is used as the prefab id. A registered handler with a non-null spawn callback
        /// takes priority; otherwise the matching registered prefab is instantiated at the sent
        /// position and rotation. Returns null when neither exists.
        /// </summary>
        private ClientObject SpawnObject(ISpawnData spawn)
        {

            if (_spawnHandlers.TryGetValue(spawn.SpawnId, out var handler))
            {
                if (handler.spawn != null)
                    return handler.spawn(spawn);
            }
            var prefab = FindRegObject(spawn.SpawnId);
            if (!prefab) return null;
            return Instantiate(prefab, spawn.Position, spawn.Rotation);
        }

        /// <summary>
        /// Uses the handler's unspawn callback when one is set for the object's prefabId, and
        /// destroys the GameObject otherwise.
        /// </summary>
        private void UnSpawnObject(ClientObject obj)
        {
            if (_spawnHandlers.TryGetValue(obj.prefabId, out var handler))
            {
                if (handler.unspawn != null)
                { handler.unspawn(obj); return; }
            }
            Destroy(obj.gameObject);
        }
        /// <summary>
        /// Both spawn handlers decode their message through this; the base returns null, so a
        /// subclass supplies the decoding into ISpawnData.
        /// </summary>
        protected virtual ISpawnData OnCreateSpawnMessage(NetworkMessage msg)
        {
            return null;
        }
        /// <summary>
        /// The object is registered under its net id before any payload is read, so lookups by that
        /// id already succeed during payload handling and NetworkSpawn. Payload1 gets the same
        /// third flag as public-variable updates and Payload2 that of private ones; the second flag
        /// is true only on these spawn paths.
        /// </summary>
        private void OnSpawnMessage(NetworkMessage msg)
        {
            var spawn = OnCreateSpawnMessage(msg);
            var obj = SpawnObject(spawn);
            if (!obj)
            {
                Debug.LogError("[spawn]error:" + spawn.SpawnId);
                return;
            }
            RegisterObjectInternal(obj, spawn.NetId);
            if (spawn.Payload1.Length > 0)
            {
                obj.OnSpawnPayload(new NetworkReader(spawn.Payload1), true, true);
            }
            if (spawn.Payload2.Length > 0)
            {
                obj.OnSpawnPayload(new NetworkReader(spawn.Payload2), true, false);
            }
            obj.NetworkSpawn();
        }
        /// <summary>
        /// Lets code outside the spawn path put an object it created itself into the net id table.
        /// </summary>
        public static void RegisterObject(ClientObject obj, int netId)
        {
            instance.RegisterObjectInternal(obj, netId);
        }
        /// <summary>
        /// On a duplicate net id the existing entry is kept, and the new object's netId is left
        /// unchanged.
        /// </summary>
        internal void RegisterObjectInternal(ClientObject obj, int netId)
        {
            if (_spawnedObjects.ContainsKey(netId))
            {
                Debug.LogError("duplicated net id:" + obj.name
                   + " id:" + netId);
                return;
            }
            obj.netId = netId;
            _spawnedObjects[netId] = obj;
            if (LogFilter.logDebug)
            {
                Debug.LogFormat("[spawn]{0}:netId:{1} at:{2}",
                    obj.name, obj.netId, obj.transform.position);
            }
        }

        public static void RegisterSceneObject(SceneObject obj)
        {
            instance.RegisterSceneObjectInternal(obj);
        }
        /// <summary>
        /// A second object with the same sceneId is rejected, and the first one stays registered.
        /// </summary>
        internal void RegisterSceneObjectInternal(SceneObject obj)
        {
            if (_scenedObjects.ContainsKey(obj.sceneId))
            {
                Debug.LogError("scene object duplicated:" + obj.name);
                return;
            }
            _scenedObjects[obj.sceneId] = obj;
        }
        #endregion


        /// <summary>
        /// The message starts with the target's packed net id; the rest of the reader is handed to
        /// the object as a public-variable update. Unknown ids drop the message.
        /// </summary>
        private void OnPubVarsMessage(NetworkMessage msg)
        {
            var obj = msg.reader.ReadObject();
            if (obj) obj.OnSpawnPayload(msg.reader, false, true);
        }

        /// <summary>
        /// Same layout as public variables, with the third flag false to mark private variables.
        /// </summary>
        private void OnPriVarsMessage(NetworkMessage msg)
        {
            var obj = msg.reader.ReadObject();
            if (obj) obj.OnSpawnPayload(msg.reader, false, false);
        }

        /// <summary>
        /// Only the object's StartAuthority is called, with the connection the message came on.
        /// </summary>
        private void OnAuthorityMessage(NetworkMessage msg)
        {
            var obj = msg.reader.ReadObject();
            if (!obj)
            {
                if (LogFilter.logDebug)
                {
                    Debug.LogWarning("authority object not found");
                }
                return;
            }
            obj.StartAuthority(msg.conn);
            if (LogFilter.logDebug)
            {
                Debug.LogFormat("authority : {0}", obj.name);
            }
        }

        /// <summary>
        /// Layout: packed net id, packed behaviour index, packed RPC code, then the arguments left
        /// in the reader. It stops quietly at the first lookup that fails.
        /// </summary>
        private void OnRpcMessage(NetworkMessage msg)
        {
            var reader = msg.reader;
            var obj = reader.ReadObject();
            if (!obj)
            {
                if (LogFilter.logDebug)
                {
                    Debug.LogWarning("rpc obj not found");
                }
                return;
            }
            var beh = obj.Find((int)reader.ReadPackedUInt32());
            if (!beh)
            {
                if (LogFilter.logDebug)
                {
                    Debug.LogWarning("rpc behvr not found");
                }
                return;
            }
            beh.RpcDispatcher((int)reader.ReadPackedUInt32(), msg);
        }

        /// <summary>
        /// The net id is removed before NetworkDestroy and unspawning, so the id no longer resolves
        /// to this object during those calls.
        /// </summary>
        private void OnDestroyMessage(NetworkMessage msg)
        {
            var obj = msg.reader.ReadObject();
            if (!obj)
            {
                if (LogFilter.logDebug)
                {
                    Debug.LogWarning("destroy object not found");
                }
                return;
            }
            _spawnedObjects.Remove(obj.netId);
            obj.NetworkDestroy();
            UnSpawnObject(obj);
        }
        /// <summary>
        /// All four sync-list handlers share one layout: a packed net id, then data the object
        /// routes to a list. Each passes its own Msg id so the list knows which operation to apply.
        /// </summary>
        private void OnSyncListAdd(NetworkMessage msg)
        {
            var o = msg.reader.ReadObject();
            if (!o)
            {
                if (LogFilter.logDebug)
                {
                    Debug.LogWarning("synclist add object not found");
                }
                return;
            }
            o.OnSyncList(Msg.SyncListAdd, msg.reader);
        }

        private void OnSyncListClear(NetworkMessage msg)
        {
            var o = msg.reader.ReadObject();
            if (!o)
            {
                if (LogFilter.logDebug)
                {
                    Debug.LogWarning("synclist remove object not found");
                }
                return;
            }
            o.OnSyncList(Msg.SyncListClear, msg.reader);
        }
        private void OnSyncListRemove(NetworkMessage msg)
        {
            var o = msg.reader.ReadObject();
            if (!o)
            {
                if (LogFilter.logDebug)
                {
                    Debug.LogWarning("synclist remove object not found");
                }
                return;
            }
            o.OnSyncList(Msg.SyncListRemove, msg.reader);
        }
        private void OnSyncListUpdate(NetworkMessage msg)
        {
            var o = msg.reader.ReadObject();
            if (!o)
            {
                if (LogFilter.logDebug)
                {
                    Debug.LogWarning("synclist update object not found");
                }
                return;
            }
            o.OnSyncList(Msg.SyncListUpdate, msg.reader);
        }
        #region spawn handler

        /// <summary>
        /// Keyed by the prefabId of the object passed in; a duplicate is ignored, and the first
        /// handler stays. StartClient clears this table on restart, so handlers must be registered
        /// again after each restart.
        /// </summary>
        private void RegisterSpawnHandlerInternal(ClientObject obj
            , Func<ISpawnData, ClientObject> spawn
            , Action<ClientObject> unspawn)
        {
            if (_spawnHandlers.ContainsKey(obj.prefabId))
            {
                if (LogFilter.logDebug)
                {
                    Debug.LogWarning("duplicated spawn handler:" + obj.name);
                }
                return;
            }
            _spawnHandlers[obj.prefabId] = new SpawnHandler
            {
                spawn = spawn,
                unspawn = unspawn
            };
        }

        public static void RegisterSpawnHandler(ClientObject obj
            , Func<ISpawnData, ClientObject> spawn
            , Action<ClientObject> unspawn)
        {
            instance.RegisterSpawnHandlerInternal(obj, spawn, unspawn);
        }
        #endregion
    }


}
