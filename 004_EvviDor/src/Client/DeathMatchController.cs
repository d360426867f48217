/*
 * Client controller for the death-match mode. On awake it builds pools for item ships and shooting
 * stars and registers them as spawn handlers, so network spawns take their objects from the pools.
 * It also passes battle time syncs on to the battle info view. Game state changes drive the UI: a
 * countdown in Prepare, closing the loading view in Battle, and in End switching off the local
 * player, freezing time and opening the end screen. Network handlers read kill, result and ranking
 * data for the battle views, and player events open or close the death and role views.
 */
using UnityEngine;
using EvviDor.UI;
using EvviDor.Shared.Type;
using EvviDor.Shared.Tool;
using UnityEngine.Networking;
using EvviDor.Model;
using Krowten;
using EvviDor.Shared.Config;

namespace EvviDor.Client
{
    public class DeathMatchController : BattleController
    {

        [SerializeField]
        private ItemShip itemShip;
        [SerializeField]
        private ShootingStar shootingStar;
        [SerializeField]
        private BattleTutorial tutorial;

        /// <summary>
        /// Ships and stars spawned over the network come from these pools rather than from new
        /// instances.
        /// </summary>
        private ObjectPool<ItemShip> shipool;
        private ObjectPool<ShootingStar> starpool;

        public override GameMode gameMode
        {
            get
            {
                return GameMode.DeathMatch;
            }
        }

        private float _rebornTime;
        
        protected override void OnAwake()
        {
            base.OnAwake();

            _rebornTime = config.rebornTime;
            
            this.shipool = new ObjectPool<ItemShip>(this.itemShip, 50);
            this.starpool = new ObjectPool<ShootingStar>(this.shootingStar, 100);

            // Each prefab's identity links incoming spawn messages to the functions below. An
            // unspawned ship is only deactivated, not destroyed.
            ClientSimple.RegisterSpawnHandler(itemShip.identity, SpawnShip, UnspawnShip);
            ClientSimple.RegisterSpawnHandler(shootingStar.identity, SpawnStar, UnspawnStar);

            BattleClient.instance.onSyncTime += OnSyncTime;
        }

        private void Start()
        {
			// The views open in this order and the pad view comes first, because the tutorial
			// below anchors itself to the pad view's transform.
			BaseUiew<PadUiew>.Open();
			BaseUiew<BattleInfoUiew>.Open();
            BaseUiew<BattleReportUiew>.Open();
            BaseUiew<MiniMapUiew>.Open();
            tutorial.TryStart(BaseUiew<PadUiew>.current.transform);
        }

        private void Update()
        {
            BaseUiew<BattleInfoUiew>.current.UpdateUiew();
        }
		
		private void OnSyncTime(float time)
		{
			BaseUiew<BattleInfoUiew>.current.SyncBattleTime(time);
		}

        void UnspawnShip(ClientObject clientObject)
        {
            clientObject.gameObject.SetActive(false);
        }
        ClientObject SpawnShip(Krowten.Core.ISpawnData spawnData)
        {
            var ship = this.shipool.Spawn();
            ship.transform.position = spawnData.Position;
            // Each ship also gets a marker on the mini map at its spawn position.
            BaseUiew<MiniMapUiew>.current.SpawnItem(spawnData.Position);
            return ship.identity;
        }

        void UnspawnStar(ClientObject clientObject)
        {
        }
        ClientObject SpawnStar(Krowten.Core.ISpawnData spawnData)
        {
            var star = this.starpool.Spawn();
            star.SetPosition(spawnData.Position); 
            return star.identity;
        }

        protected override void OnStateChange(bool init, GameState value)
        {

            switch (value)
            {
                case GameState.Prepare:
					BaseUiew<LoadBattleUiew>.Close();
					var cdView = BaseUiew<BattleStartCdUiew>.Open();
					cdView.StartCount(config.prepareTime);
                    break;
                case GameState.Battle:
                    // If Prepare was never seen, the loading view is still open, so it is closed
                    // here, but only while it is still shown.
                    if (BaseUiew<LoadBattleUiew>.isShown)
                    {
						BaseUiew<LoadBattleUiew>.Close();
                    }
                    break;

                case GameState.End:
                    {
						BaseUiew<PadUiew>.Close();
						BaseUiew<DeathUiew>.Close();
                        // The local player's behaviour is switched off first. TimeScale then sets
                        // the time scale to zero, and TimeController raises it back toward normal
                        // over three seconds.
                        Player.local.SwitchBehaviour(false);

                        TimeController.instance.TimeScale(0f, 3f, true);
                        
						BaseUiew<BattleEndUiew>.Open();
                    }
                    break;
            }
        }

        public override void ConnectionLost()
        {
            Muhammad.Loading("LostConn", 5.0f, "连接丢失, 即将退出");
            // Invoke finds the method by its name string, so renaming QuitTheGame would silently
            // break the exit after the five-second notice.
            Invoke("QuitTheGame", 5.0f);
        }

        void QuitTheGame()
        {
            SceneController.instance.Reboot();
        }

        
        protected override void OnKillData(NetworkMessage msg)
        {
            // Kill data outside Battle is still in the message but left unread and dropped.
            if (state == GameState.Battle)
            {
                // Reads two packed ints, killer first and then killed, in the order they appear in
                // the message.
                BaseUiew<BattleReportUiew>.current.AddKillData(new KillData
                {
                    Killer = msg.reader.ReadPackedInt32(),
                    Killed = msg.reader.ReadPackedInt32()
                });
            }
        }

        protected override void OnBattleResult(NetworkMessage msg)
        {
            var result = msg.ReadMessage<BattleResultMessage>();
            BaseUiew<BattleEndUiew>.current.SetResults(result.rank, result.members);
        }

        public override void OnStatisticData(NetworkMessage msg)
        {
            var reader = msg.reader;
            // Each entry holds a packed uid, a one-byte rank and a two-byte score. A count of zero
            // leaves the ranking untouched.
            int length = (int)reader.ReadPackedUInt32();
            if (length <= 0)
            {
                return;
            }

            RankRawData[] ranks = new RankRawData[length];
            for (int i = 0; i < length; i++)
            {
                int uid = (int)reader.ReadPackedUInt32();
                byte rank = reader.ReadByte();
                ushort score = reader.ReadUInt16();
                ranks[i] = new RankRawData{uid=uid,rank=rank,score = score};
            }
            BaseUiew<BattleInfoUiew>.current.SetOrAddRank(ranks);
        }
        
        public override void OnPlayerAuthority(Player player)
        {
            var view = BaseUiew<BattleInfoUiew>.current;
            view.SetAsMain(player);
            
            // Opens the role info view if it isn't already open, then refreshes it for the player
            // that now has authority.
            var roleInfo = BaseUiew<BattleRoleInfoUiew>.GetOrOpen(true);
            roleInfo.RefreshRoleInfo();
        }

        public override void OnPlayerDeath(Player player)
        {
            // No death countdown once the match is at End, since the end screen takes over.
            if (player.authority&&state!=GameState.End)
            {
                // The countdown uses the rebornTime that OnAwake cached from config.
                BaseUiew<DeathUiew>.GetOrOpen(false).StartDeathTime(this._rebornTime);
            }
        }
        public override void OnPlayerRebirth(Player player)
        {
            if (player.authority)
            {
				UIManager.instance.CloseUI<DeathUiew>();
            }
        }

        public override void OnBattleRecord(KillShred data)
        {
            // Does nothing when no battle info view is open.
            if (BaseUiew<BattleInfoUiew>.current)
            {
                BaseUiew<BattleInfoUiew>.current.UpdateKillShred(data);
            }
        }

        public override void OnPlayerTeam(Player player)
        {
            TeamManager.instance.Add(player);
        }
        public override void UpdateScore(int score)
        {
            if (BaseUiew<BattleInfoUiew>.current)
            {
                BaseUiew<BattleInfoUiew>.current.SetScore(score);
            }
        }
    }
}
