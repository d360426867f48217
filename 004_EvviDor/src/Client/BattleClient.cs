/*
 * Battle network client, kept as a static singleton from Awake, which also turns vsync off so the
 * set frame rate takes effect. StartBattleClient sets the address, starts the client and only then
 * registers handlers for time sync, positions, exceptions, battle info and reconnects. A battle
 * info message loads the matching scene. In test mode the load is synchronous and a join request
 * follows one second later; otherwise the load is asynchronous. The class keeps a uid-to-Player
 * map and a cache of position receivers by object id. ConnectionValidate, when polled, drops the
 * client once the connection is lost during play.
 */
using Krowten;
using Krowten.Core;
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using EvviDor.Shared.Type;
using EvviDor.Shared.Tool;

namespace EvviDor.Client
{
    public class BattleClient : ClientSimple
    {

        public string deathMatchScene;
        public string competitionScene;               
        /// <summary>
        /// Set in Awake and cleared by Destruction.
        /// </summary>
        public static BattleClient instance;
        public bool useIpAsId;
        /// <summary>
        /// The current time from the server. Kept in sync from OnTimeMessage(...)
        /// </summary>
        public static float time = 100;
        public event Action<float> onSyncTime;
        /// <summary>
        /// Set by BattleSceneAsync. Reset to null by every StartBattleClient call, and left null by
        /// the synchronous load path.
        /// </summary>
        public static AsyncOperation sceneOperation;
        public int frameRate = 60;
        /// <summary>
        /// Frames between connection checks in ConnectionValidate.
        /// </summary>
        int connInterval = 10;
        /// <summary>
        /// One shared instance is refilled for every spawn, so the object OnCreateSpawnMessage
        /// returns changes with the next spawn message.
        /// </summary>
        static SpawnMessage _spawnMessage = new SpawnMessage();
        private Dictionary<int, Player> _players = new Dictionary<int, Player>();
        private Dictionary<int, ISyncPosition> positionMap = new Dictionary<int, ISyncPosition>();
        public BattleClient()
        {
        }
        protected override void Awake()
        {
            base.Awake();
            instance = this;
            // Unity ignores targetFrameRate while vsync is on, so vsync is turned off first.
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = frameRate;
        }
        /// <summary>
        /// Checks only on frames that are multiples of connInterval, such as 10, 20 and 30, and
        /// only while a BattleController exists and is playing. On a lost connection it tells the
        /// controller and nulls the client. Later calls then stop at the first check, and
        /// IsConnected returns false.
        /// </summary>
        public void ConnectionValidate()
        {
            if (client == null)
            {
                return;
            }
            if (Time.frameCount % connInterval == 0)//测试重连成功效果
            {
                var bc = Singleton<BattleController>.instance;
                if (bc == null)
                {
                    return;
                }
                if (!bc.IsPlaying())
                {
                    return;
                }
                if (!client.isConnected)
                {
                    Debug.LogError("client lost connection, reconnect");
                    bc.ConnectionLost();
                    client = null;
                }
            }
        }
        /// <summary>
        /// Stops the client, then clears the singleton and destroys the object.
        /// </summary>
        public void Destruction()
        {
            StopClient();
            instance = null;
            Destroy(gameObject);
        }
        protected override void InitSerializer()
        {
            Serializer.Initialize(new MsgPckSerializer());
        }
        /// <summary>
        /// Needs the client object, so it runs after StartClient.
        /// </summary>
        void RegisterHandlers()
        {
            client.RegisterHandler(Shared.Type.Msg.SyncTime, OnTimeMessage);
            client.RegisterHandler(Shared.Type.Msg.Position, OnPositionMessage);
            client.RegisterHandler(Shared.Type.Msg.Exception, OnExceptionMessage);
            client.RegisterHandler(Shared.Type.Msg.BattleInfo, OnBattleInfoMessage);
            client.RegisterHandler(Shared.Type.Msg.Reconnect, OnReconnectMessage);
        }

        private void OnReconnectMessage(NetworkMessage msg)
        {
            Debug.Log("reconnected");
        }

        void OnPositionMessage(NetworkMessage msg)
        {
            var reader = msg.reader;
            // The id is sent packed as an unsigned value and used as an int key.
            var id = (int)reader.ReadPackedUInt32();
            ISyncPosition sync;
            // The component is looked up once per id and then cached while it lives. Ids with no
            // matching object or component are dropped unread, and the lookup is retried on the
            // next message.
            if (!positionMap.TryGetValue(id, out sync) || !(sync as UnityEngine.Object))
            {
                var cc = Find(id);
                if (!cc)
                {
                    return;
                }
                positionMap[id] = sync = cc.GetComponent<ISyncPosition>();
            }
            sync?.OnSyncPosition(reader);
        }
        void OnExceptionMessage(NetworkMessage msg)
        {
            // Exception payload: a code byte followed by a string, both only logged.
            var code = (ExCode)msg.reader.ReadByte();
            var content = msg.reader.ReadString();
            Debug.LogWarning(code + ":" + content);
        }
        void OnTimeMessage(NetworkMessage msg)
        {
            // Stored before the event fires, so listeners that read the static field also see the
            // new value.
            time = msg.reader.ReadSingle();
            if (onSyncTime != null)
            {
                onSyncTime(time);
            }
        }
        /// <summary>
        /// Address and port must be set before StartClient, and handlers registered after it.
        /// </summary>
        public void StartBattleClient(string networkIp, int networkPort, int nativePort)
        {
            port = networkPort;
            address = networkIp;
            sceneOperation = null;
            StartClient(nativePort);
            RegisterHandlers();
        }
        /// <summary>
        /// Uses the configured local port.
        /// </summary>
        public void StartBattleClient(string networkIp, int networkPort)
        {
            StartBattleClient(networkIp, networkPort, localPort);
        }
        /// <summary>
        /// Reconnects with the stored address, port and local port.
        /// </summary>
        public void StartBattleClient()
        {
            StartBattleClient(address, port, localPort);
        }
        public bool IsConnected()
        {
            return client != null && this.client.isConnected;
        }
        public void BattleJoin(int uid)
        {
            BattleJoin(client.connection, uid);
        }
        public event Action onBattleJoined;
        /// <summary>
        /// The uid must be written between StartPost and FinishPost. The response callback raises
        /// onBattleJoined and then logs the returned error code.
        /// </summary>
        public void BattleJoin(NetworkConnection conn, int uid)
        {
            var writer = Messager.StartPost(Shared.Type.Msg.JoinBattle, rep => {
                if (onBattleJoined != null)
                    onBattleJoined();

                Console.Log("贪玩大井!进入!Code:" + rep.error);
            });
            writer.WritePackedInt32(uid);
            Messager.FinishPost(conn);
        }
        void OnBattleInfoMessage(NetworkMessage msg)
        {
            Console.Log("[BattleInfo]贪玩大井!启动!");
            // Reads the battle info, whose mode selects the scene.
            var info = msg.ReadMessage<BattleInfoMessage>();
            if (Test.startFromBattle)
            {
                Console.Log("[Debug]自动大井!");
                BattleScene(info.mode);
                // Invoke calls DebugBattleJoin by name after one second, after the scene has
                // loaded synchronously on the line above.
                Invoke("DebugBattleJoin", 1);
            }
            else
            {
                BattleSceneAsync(info.mode);
                Console.Log("[Release]手动大井!");
            }


        }
        private void DebugBattleJoin()
        {
			// Uses the hash of the local IPv4 string, or a random uid from 0 to 9998, since the
			// int Range excludes its maximum. The IP path throws if the host has no IPv4 address.
			BattleJoin(useIpAsId ? GetLocalIpAddress().GetHashCode() : UnityEngine.Random.Range(0, 9999));
        }
        public void AddPlayer(Player player)
        {
            // A player with the same uid replaces the earlier entry.
            _players[player.uid] = player;
        }
        public Player FindPlayer(int uid)
        {
            Player player;
            _players.TryGetValue(uid, out player);
            // Returns null when the uid is unknown.
            return player;
        }
        public void ChangePlayer(Player p, int chId)
        {
            // The uid is written with plain Write and the character id packed; the response is
            // only logged.
            var writer = new NetworkWriter();
            writer.Write(p.uid);
            writer.WritePackedInt32(chId);
            Messager.Send(client.connection, Shared.Type.Msg.ChangePlayer, writer, res =>
            {
                Console.Log("角色更换:" + p.name);
                Debug.Log("change player response:" + res.error);
            });
        }
        public void BattleSceneAsync(GameMode mode)
        {
            // Modes other than these two load nothing and log nothing, which leaves sceneOperation
            // unchanged.
            switch (mode)
            {
                case GameMode.Competition:
                    sceneOperation = SceneManager.LoadSceneAsync(competitionScene);
                    break;
                case GameMode.DeathMatch:
                    sceneOperation = SceneManager.LoadSceneAsync(deathMatchScene);
                    break;
            }
        }
        public void BattleScene(GameMode mode)
        {
            switch (mode)
            {
                case GameMode.Competition:
                    SceneManager.LoadScene(competitionScene);
                    break;
                case GameMode.DeathMatch:
                    SceneManager.LoadScene(deathMatchScene);
                    break;
                default:
                    Debug.LogError("game mode none");
                    break;
            }
        }
        protected override void OnClientConnect(NetworkConnection conn)
        {
            Debug.Log("OnClientConnect:" + conn);
        }
        protected override void OnClientDisconnect(NetworkConnection conn)
        {
            Debug.Log("OnClientDisconnect:" + conn);
        }
        protected override void OnClientError(NetworkConnection conn, int errorCode)
        {
            Debug.LogError("OnClientError:" + (NetworkError)errorCode);
        }
        void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                Debug.Log("on focus");
            }
        }
        void OnApplicationQuit()
        {
            // Tears down only while connected; a client already dropped by ConnectionValidate is
            // left as it is.
            if (IsConnected())
                Destruction();
        }
        protected override ISpawnData OnCreateSpawnMessage(NetworkMessage msg)
        {
            // Fills and returns the shared static instance.
            msg.ReadMessage(_spawnMessage);
            return _spawnMessage;
        }

        /// <summary>
        /// 获取本机IPV4地址 
        /// </summary>
        /// <returns></returns>
        public static string GetLocalIpAddress()
        {
            //获取本地的IP地址  
            IPHostEntry ipHost = Dns.GetHostEntry(Dns.GetHostName());
            // Returns the first IPv4 address in the order the DNS host entry lists them, and
            // throws SystemException if there is none.
            foreach (IPAddress ip in ipHost.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            throw new SystemException("No network adapters with an IPv4 address in the system!");
        }
    }
}
