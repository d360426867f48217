/*
 * Shows battle-loading progress while the client connects to the battle server and loads the
 * battle scene, then joins the battle. OnEnter resets the per-entry flags. Update then waits for
 * BattleClient to report a connection, and after 30 seconds without one it shows a retry box. Once
 * connected, it pushes scene-load progress to the slider each frame until the load finishes and
 * JoinBattle is scheduled.
 */
using UnityEngine;
using UnityEngine.UI;
using Fennono;
using EvviDor.Client;

namespace EvviDor.UI
{
    public class LoadBattleUiew : BaseUiew<LoadBattleUiew> {
        
        private int _lastPercent;
        
        private float _connectBattleTime;

        public Slider progress;

        public Transform friendCell;

        private bool _connect;

        private bool _overTime;

        private bool _isJoin;
        
        protected override void Awake()
        {
            base.Awake();
            // Keeps this view alive across scene loads, since it must keep polling while the
            // battle scene replaces the current one.
            DontDestroyOnLoad(gameObject);
        }

        public override void OnEnter()
        {
            _lastPercent = 0;
            _connectBattleTime = 0;
            _connect = false;
            _overTime = false;
            _isJoin = false;
            // In offline test mode the connection wait is skipped and the scene switch is
            // requested directly.
            if (Test.offline)
            {
                Shared.Tool.Singleton<SceneController>.Instance.LobbyToBattle();
            }
        }

        private void UpdateShow(object obj)
        {
            var brd = (LoadingBrd) obj;
            Debug.Log($"[LoadBattleView]id:{brd.PlayerId} percent:{brd.Percent.ToString("f0")}");
        }

        public void AddFriend(string alias, string avatar)
        {
            var item = Instantiate(friendCell, friendCell.parent, false);
            item.Find("NickName").GetComponent<Text>().text = alias;
            item.Find("Mask/Avatar").GetComponent<Image>().sprite = null;
            item.gameObject.SetActive(true);
        }

        private void Update()
        {
            if (BattleClient.instance != null && !_connect && !_overTime)
            {
                _connectBattleTime += Time.deltaTime;
                if (BattleClient.instance.IsConnected())
                {
                    _connect = true;
                }

                // After 30 seconds without a connection the component disables itself, which stops
                // Update and freezes the timer until the message box's OK callback runs Reconnect.
                if (_connectBattleTime >= 30f)
                {
                    //超时
                    enabled = false;
                    Shared.Tool.Singleton<Muhammad>.Instance.MessageBoxLite("连接超时", ()=>Reconnect());
                }
            }
            if(_connect && !_isJoin) {
                UploadLoadProgress();
            }
        }

        private void Reconnect()
        {
            // Resetting the timer gives the next attempt a fresh 30 seconds, and since _connect is
            // still false, polling resumes.
            _connectBattleTime = 0;
            enabled = true;
        }
        
        private void UploadLoadProgress() {
            var operation = BattleClient.sceneOperation;
            if (operation == null)
            {
                return;
            }
            var percent = 0;
            if (operation.isDone) {
                percent = 100;
                // Setting _isJoin stops Update from calling this method again, so JoinBattle is
                // scheduled once. Invoke looks the method up by name, so renaming JoinBattle
                // breaks the call without a compile error.
                _isJoin = true;
                Invoke("JoinBattle", 1);
            }
            else {
                // Progress is scaled so that 0.9 maps to 100: 0.45 gives 450 / 9 = 50.
                percent = (int)(operation.progress * 1000f / 9f);
            }
            // The slider is written only when the integer percent changes.
            if (percent == _lastPercent) {
                return;
            }

            _lastPercent = percent;
            progress.value = percent;
        }

        private void JoinBattle()
        {
            BattleClient.instance.BattleJoin(Model.Models.player.id);
        }
    }
}
