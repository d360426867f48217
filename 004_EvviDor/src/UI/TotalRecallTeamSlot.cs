/*
 * A team row on the result screen. It builds player slots under its anchor and passes the like,
 * report and friend toggles on to each of them. SetTeamSlotData must run before the Enabled
 * methods, because it creates the array they loop over.
 */
using System;
using EvviDor.Model;
using Google.Protobuf.Collections;
using UnityEngine;
using UnityEngine.UI;
using Fennono;

namespace EvviDor.UI
{
    public class TotalRecallTeamSlot : MonoBehaviour
    {
        public Image rankIcon;
        public Text rankNumber;
        public Image slotBack;

        public Text killAmount;
        public Text deathAmount;
        [NonSerialized] public int index;

        public RectTransform playerSlotAnchor;
        public TotalRecallPlayerSlot playerSlot;
        private TotalRecallPlayerSlot[] _playerSlots;

        public void EnabledLikeButtons(bool value)
        {
            for (int i = 0; i < this._playerSlots.Length; i++)
            {
                this._playerSlots[i].EnabledLike(value);
            }
        }

        public void EnabledReportButtons(bool value)
        {
            for (int i = 0; i < this._playerSlots.Length; i++)
            {
                this._playerSlots[i].EnabledReport(value);
            }
        }

        public void EnabledFriendButtons(bool value)
        {
            for (int i = 0; i < this._playerSlots.Length; i++)
            {
                this._playerSlots[i].EnabledFriend(value);
            }
        }

        /// <summary>
        /// The rank icon and the background share one colour.
        /// </summary>
        public void SetSlotColor(Color color)
        {
            this.rankIcon.color = color;
            this.slotBack.color = color;
        }

        public void SetTeamSlotData(GameBalanceRes msg)
        {
            var players = msg.PlayerScores;
            // Creates one slot per score in the whole message, in message order. Each call creates
            // a new array and new instances.
            this._playerSlots = new TotalRecallPlayerSlot[players.Count];
            for (int i = 0; i < players.Count; i++)
            {
                var playerSlot = Instantiate(this.playerSlot, this.playerSlotAnchor, false);
                playerSlot.SetPlayerData(players[i]);
                this._playerSlots[i] = playerSlot;
            }
        }
    }
}
