/*
 * A capture point that tracks the players entering its trigger. While the server marks it ready
 * and exactly one living player is inside, a progress bar fills over ActiveDuration and then
 * CommandOccupy is called with that player's netId. While it is not ready, it shows a cooldown bar
 * filling over CdDuration. The ready flag changes only through OnPubVars from the server.
 */
using Krowten;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace EvviDor.Client
{
    public class Tower : NetBehaviour
    {
        public float                    ActiveDuration = 4f;
        public float                    CdDuration     = 5f;
        public Image                    ProgressBar;
        public Text                     ProgressText;
        public bool                     ready          { get; set; }
        private float                   _curTime;
        private SpriteRenderer          _sprite;
        private List<Player>            _occipierList = new List<Player>(); 

        void Awake()
        {
            this.ready = true;
            this._curTime = 0;
            ProgressBar.fillAmount = 0;
            this._sprite = GetComponent<SpriteRenderer>();
        }

        void Update()
        {
            if (ready)
            {
                _sprite.color               = Color.white;
                ProgressText.text           = "激活中";
                // Dead players are dropped before counting, so a dead occupant no longer blocks or
                // wins the capture.
                _occipierList.RemoveAll(player => player.dead);

                // Only a single occupant makes progress; an empty or contested tower resets the
                // timer and hides the bar.
                if (_occipierList.Count == 1)
                {
                    _curTime += Time.deltaTime;
                    if (!ProgressBar.gameObject.activeInHierarchy)
                    {
                        ProgressBar.gameObject.SetActive(true);
                    }
                    ProgressBar.fillAmount = _curTime / ActiveDuration;

                    if (_curTime >= ActiveDuration)
                    {
                        ProgressBar.fillAmount = 1;
                        // The timer restarts after the call, so a sole occupant who stays triggers
                        // it again every ActiveDuration.
                        CommandOccupy(_occipierList[0].netId);
                        _curTime = 0;
                    }
                }
                else
                {
                    _curTime = 0;
                    if (ProgressBar.gameObject.activeInHierarchy)
                    {
                        ProgressBar.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                ProgressText.text = "冷却中";
                _sprite.color     = Color.gray;
                _curTime         += Time.deltaTime;
                ProgressBar.fillAmount = _curTime / CdDuration;

                // Reaching CdDuration hides the bar and restarts the count but does not set ready,
                // which waits for the server.
                if (_curTime >= CdDuration)
                {
                    ProgressBar.fillAmount = 1;
                    ProgressBar.gameObject.SetActive(false);
                    _curTime         = 0;
                }
            }

        }

        protected override void OnPubVars(NetworkReader reader, bool init)
        {
            // Reads a single boolean, the ready flag, from the published state.
            OnTowerReady(reader.ReadBoolean());
        }

        void OnTowerReady(bool value)
        {
            // The capture or the cooldown shown starts anew with the server's state.
            if (ready != value) _curTime = 0;
            ready = value;
        }

        public void CommandOccupy(int pid)
        {
            
        }

        void OnTriggerEnter2D(Collider2D collider)
        {
            var player = collider.GetComponent<Player>();
            if (player != null)
            {
                // An entry is added for each collider that enters, and each exit removes one
                // entry, so enters and exits stay balanced.
                this._occipierList.Add(player);
            }
        }

        void OnTriggerExit2D(Collider2D collider)
        {
            var player = collider.GetComponent<Player>();
            if (player != null && this._occipierList.Contains(player))
            {
                this._occipierList.Remove(player);
            }
        }
    }
}
