/*
 * Shows the end-of-match result screen. OnEnter hides the three friend cells, starts a loading
 * wait keyed "BattleRecall" with a 10-second limit and sends a GameBalanceReq for the current
 * room. The reply comes back through the handler registered in Awake, OnMasterBattleData, which
 * ends that wait and passes the parsed GameBalanceRes to OnBattleResults. That method fills in the
 * gold and score gains, the player's own place, the leader cell, one new cell for each other
 * player and up to three friend cells. The return button goes back to the lobby, and the again
 * button opens a hosted match.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using EvviDor.Client;
using EvviDor.Model;
using EvviDor.Shared.Tool;
using Google.Protobuf.Collections;
using UnityEngine;
using UnityEngine.UI;
using Fennono;
using PlayerScore = Fennono.PlayerScore;

namespace EvviDor.UI
{
    public class BattleTotalRecall : BaseUiew<BattleTotalRecall>
    {
        [Serializable]
        public class SlotOption
        {
            public int index;
            public RectTransform anchor;
            public Color color;
        }

        public Text coinText;
        public Text expText;
        public Text selfRank;

        public RectTransform cellLayout;
        public TotalRecallPlayerSlot leaderCell;
        public TotalRecallPlayerSlot cellPrefab;

        public Transform friendCell1;
        public Transform friendCell2;
        public Transform friendCell3;

        protected override void Awake()
        {
            base.Awake();
            // Awake runs once per instance, so this handler is registered once, and every later
            // reply of this message type reaches OnMasterBattleData.
            MasterClient.Register(EMsgType.MsgGameBalanceReq, new MsHandler(OnMasterBattleData));

        }

        public SlotOption[] slotOptions;


        private void SpawnTeamSlots()
        {
        }

        public override void OnEnter()
        {
            friendCell1.gameObject.SetActive(false);
            friendCell2.gameObject.SetActive(false);
            friendCell3.gameObject.SetActive(false);
            Muhammad.Loading("BattleRecall", 10f, "获取结果中");
            MasterClient.Send<GameBalanceReq>(EMsgType.MsgGameBalanceReq, new GameBalanceReq() { RoomId = Models.room.roomId });
        }

        public override void OnExit()
        {
            coinText.text = string.Empty;
            expText.text = string.Empty;
        }

        public void OnClickReturn()
        {
            UIManager.instance.OpenUI<LobbyUiew>();
            UIManager.instance.CloseUI(this);
        }

        public void OnClickAgain()
        {
            StartMatchUiew.Open()
                          .AsHost();
            LobbyController.current.TryCreateOneMatch();

            Close();
        }

        public void OnClickShare()
        {
        }

        public void OnLikeValueChange(bool value)
        {
        }

        public void OnReportValueChange(bool value)
        {
        }

        public void OnFriendValueChange(bool value)
        {
        }

        void OnBattleResults(GameBalanceRes res)
        {
            // Counts the friends seen so far, which decides which of the three friend cells the
            // next friend fills.
            var count = 0;
            Muhammad.Instance.FinishLoading(this);
            coinText.text = res.GoldAdd.ToString();

            expText.text = res.ScoreAdd.ToString();

            // Scores are sorted by the server's zero-based Rank, so cells are added and friends
            // are counted from first place down.
            var scores = res.PlayerScores.OrderBy(p => p.Rank).ToArray();

            foreach (var score in scores)
            {
                if (score.PlayerId == Models.player.id)
                {
                    // Rank is zero-based, so rank 0 among four scores reads "1/4".
                    selfRank.text = (score.Rank + 1).ToString() + "/" + res.PlayerScores.Count;
                }

                // Rank 0 fills the fixed leader cell. Every other score gets a new cell added at
                // the end of the layout, which keeps the rank order.
                if (score.Rank == 0)
                {
                    leaderCell.SetLeaderItem(score);
                }
                else
                {
                    var cell = Instantiate(this.cellPrefab, this.cellLayout, false);
                    cell.SetPlayerData(score);
                    cell.transform.SetAsLastSibling();
                }
                if (score.IsFriend)
                {
                    Transform cell = null;
                    // The first three friends in rank order take friendCell1 to friendCell3. A
                    // fourth friend still raises count but finds no cell and is skipped.
                    if (count == 0)
                        cell = friendCell1;
                    if (count == 1)
                        cell = friendCell2;
                    if (count == 2)
                        cell = friendCell3;
                    if (cell)
                        SetFriendCell(cell, score.Rank, score.PlayerNickName, score.PlayerHead);
                    count++;
                }

            }
        }

        public void SetFriendCell(Transform cell, int rank, string alias, string avatar)
        {
            // The avatar is cleared rather than loaded; the zero-based server rank is shown
            // one-based, as in the player cells.
            cell.Find("AvatarMask/Avatar").GetComponent<Image>().sprite = null;
            cell.Find("Rank").GetComponent<Text>().text = (rank + 1).ToString();
            cell.Find("Name").GetComponent<Text>().text = alias;
            cell.gameObject.SetActive(true);
        }

        private void OnMasterBattleData(byte[] data)
        {
            // Ends the loading wait started under the same key in OnEnter before the result is
            // shown.
            Muhammad.Loaded("BattleRecall");
            OnBattleResults(GameBalanceRes.Parser.ParseFrom(data));
        }
    }
}
