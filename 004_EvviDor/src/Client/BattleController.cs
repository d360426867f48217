/*
 * Holds the client's view of the battle phase and passes it on. On awake it loads its GameConfig
 * by the serialized id and registers four server message handlers on BattleClient's client.
 * Game-state messages set the state property. On a real change, that property first calls the
 * overridable OnStateChange and then raises onBattleState, with a flag telling whether the old
 * state was None. Players join that event through OnPlayerSpawn and leave it in OnPlayerDestroy.
 * The other handlers and player hooks are empty virtual methods that subclasses fill in.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using EvviDor.Shared.Config;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.Client
{
    public class BattleController : Singleton<BattleController>
    {
        /// <summary>
        /// OnAwake passes this id to ConfigObject&lt;GameConfig&gt;.Find to fill config. The
        /// ConfigId attribute ties the field to GameConfig entries.
        /// </summary>
        [ConfigId(typeof(GameConfig)), SerializeField]
        private int _configId;

        [NonSerialized]
        public GameConfig config;

        public MatchMode matchMode = MatchMode.MatchMaking;

        private GameState _state;
        public event Action<bool, GameState> onBattleState;//第一参数true为初始化切换；第二参数：新状态

        public GameState state
        {
            get
            {
                return _state;
            }

            set
            {
                // Reports whether the previous state was None, which marks the first switch after
                // init.
                var first = _state == GameState.None;
                // Assigning the current value again does nothing: neither the hook nor the event
                // fires, so listeners see each transition only once.
                if (_state != value)
                {
                    _state = value;
                    // The subclass hook runs before the event's subscribers, so their handlers
                    // already see any work the hook does.
                    OnStateChange(first, value);
                    if (onBattleState != null)
                        onBattleState(first, value);
                }
            }
        }
        public virtual GameMode gameMode { get { return GameMode.None; } }

        public bool IsPlaying()
        {
            // Prepare up to but not including End counts as playing, so this relies on the order of
            // the GameState values.
            return (GameState.Prepare <= _state && _state < GameState.End);
        }

        protected override void OnAwake()
        {
            _state = GameState.None;

            config = ConfigObject<GameConfig>.Find(_configId);

            var client = BattleClient.instance.client;

            //服务器下发击杀/结算数据
            client.RegisterHandler(Msg.KillInfo, OnKillData);
            //服务器下发游戏状态
            client.RegisterHandler(Msg.GameState, OnGameState);
            //服务器下发玩家数据
            client.RegisterHandler(Msg.Statistic, OnStatisticData);
            //服务器下发结算结果
            client.RegisterHandler(Msg.BattleResult, OnBattleResult);
        }

        public virtual void OnStatisticData(NetworkMessage data)
        {

        }

        private void OnGameState(NetworkMessage msg)
        {
            // The state arrives as one byte cast straight to GameState, so the server's byte
            // values must line up with this enum's values.
            state = (GameState)msg.reader.ReadByte();

            if (LogFilter.logDebug)
                Debug.LogWarning("[GameState]" + state.ToString());
        }

        public virtual void ConnectionLost()
        {
        }

        protected virtual void OnStateChange(bool init, GameState value)
        {
        }

        protected virtual void OnBattleResult(NetworkMessage msg)
        {

        }
        protected virtual void OnKillData(NetworkMessage msg)
        {

        }
        public virtual void OnPlayerDeath(Player player)
        {

        }
        public virtual void OnPlayerRebirth(Player player)
        {

        }

        public virtual void OnBattleRecord(KillShred record)
        {
        }

        public virtual void OnPlayerTeam(Player player)
        {

        }
        public virtual void OnPlayerAuthority(Player player)
        {

        }
        public virtual void OnPlayerSpawn(Player player)
        {
            // Until OnPlayerDestroy removes this subscription, the controller's event keeps a
            // reference to the player and keeps calling it.
            onBattleState += player.OnGameState;
        }
        public virtual void OnPlayerDestroy(Player player)
        {
            onBattleState -= player.OnGameState;
        }
        public virtual void UpdateScore(int score)
        {

        }
    }
}
