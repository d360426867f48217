/*
 * Matchmaking screen. While searching, it counts a timer up and pops in an avatar cell at a random
 * free anchor under cellsRoot for each player in a match broadcast. Once matched, it counts down
 * five seconds and then hands over to the battle loading screen. The anchors form a pool: each
 * cell takes one out of _cellAnchors and returns it when removed or when OnEnter clears all cells,
 * so no two cells share an anchor. _state decides what Update does with _timer: Match counts up
 * and Ready counts down.
 */
using Google.Protobuf;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Client;
using EvviDor.Model;
using EvviDor.Shared.Tool;
using Fennono;
using Random = UnityEngine.Random;

namespace EvviDor.UI
{
    public class MatchMakingUiew : MatchUiew<MatchMakingUiew>
    {
        /// <summary>
        /// 取消匹配的按钮
        /// </summary>
        public Button cancelButton;

        public Transform cellsRoot;
        public float maxCellOffset = 48f;
        public Transform playerCell;
        public Text matchStatus;
        public Text matchCount;
        public Text matchTimer;

        private List<Transform> _cellAnchors;

        /// <summary>
        /// 计时器
        /// </summary>
        private float _timer;

        private List<Transform> _cells;

        private int _state = Match;
        private const int Match = 1;
        private const int Ready = 2;

        protected override void Awake()
        {
            base.Awake();
            _cells = new List<Transform>(50);
            // The pool starts with every direct child of cellsRoot.
            int numCellAnchors = cellsRoot.childCount;
            _cellAnchors = new List<Transform>(numCellAnchors);
            for (int i = 0; i < numCellAnchors; i++)
            {
                _cellAnchors.Add(cellsRoot.GetChild(i));
            }
        }

        public override void OnEnter()
        {
            _state = Match;
            // Old avatars are destroyed on re-entry, and their anchors are put back in _cellAnchors.
            _cells.ForEach(c => { _cellAnchors.Add(c.parent); Destroy(c.gameObject); });
            _cells.Clear();
            matchCount.gameObject.SetActive(false);
            matchStatus.gameObject.SetActive(true);
            cancelButton.gameObject.SetActive(true);
        }

        public void AddPlayerCell(int pid, string avatarUrl)
        {
            // 找随机位置
            int num = _cellAnchors.Count;
            // A free anchor is required: with an empty pool, Random.Range(0, 0) returns 0 and the
            // indexer throws.
            int i = Random.Range(0, num);
            Transform anchor = _cellAnchors[i];
            _cellAnchors.RemoveAt(i);

            Transform cell = Instantiate(playerCell, anchor, false);
            // The target scale is one random uniform factor between 0.5 and 1.
            StartCoroutine(PopPlayerCell(cell, Vector3.one * Random.Range(0.5f, 1f)));
            // 抖动
            cell.transform.localPosition += new Vector3(Random.Range(-maxCellOffset, maxCellOffset), Random.Range(-maxCellOffset, maxCellOffset));
            cell.Find("Mask/Head").GetComponent<Image>().sprite = AssetCache.GetAvatar(avatarUrl);
            // The name holds pid as text so that OnRemoveMatchPlayers can find the cell by
            // comparing names.
            cell.name = pid.ToString();
            _cells.Add(cell);
            matchCount.text = _cells.Count.ToString();
        }

        private IEnumerator PopPlayerCell(Transform cell, Vector2 scale)
        {
            cell.localScale = Vector3.zero;
            // The Vector2 comparison ignores z and is approximate. MoveTowards advances 2 units of
            // vector length per second toward a target whose z is 0; for a factor of 0.8 the
            // distance is about 1.13, so the pop takes roughly 0.57 seconds.
            while ((Vector2)cell.localScale != scale)
            {
                cell.localScale = Vector3.MoveTowards(cell.localScale, scale, 2 * Time.deltaTime);
                yield return null;
            }
        }

        private void Update()
        {
            switch (_state)
            {
                case Match:
                    {
                        float preTimer = _timer;
                        _timer += Time.deltaTime;
                        // The label is rewritten only when the whole-second part changes. For
                        // example, going from 4.98 to 5.01 updates it, but going from 5.01 to 5.03
                        // does not.
                        if ((int)_timer != (int)preTimer)
                        {
                            matchTimer.text = Client.Util.TimeToText(_timer);
                        }
                        break;
                    }
                case Ready:
                    {
                        float preTimer = _timer;
                        _timer -= Time.deltaTime;
                        if ((int)_timer != (int)preTimer)
                        {
                            matchTimer.text = Client.Util.TimeToText(_timer);
                        }
                        // Once the countdown reaches zero, the screen closes, the battle loading
                        // view opens and the scene moves from lobby to battle.
                        if (_timer <= 0)
                        {
                            Close();
                            BaseUiew<LoadBattleUiew>.Open(false);
                            Singleton<SceneController>.Instance.LobbyToBattle();
                        }
                        break;
                    }
            }
        }

        private void SetTime(float time)
        {
            _timer = time;
            matchStatus.text = Client.Util.TimeToText(time);
        }

        public void OnMatchedWaitLoading(byte[] data)
        {
            // Starts the Ready countdown at five seconds; Update counts it down from there.
            SetTime(5f);
            _state = Ready;
            matchStatus.gameObject.SetActive(false);
            cancelButton.gameObject.SetActive(false);
            matchCount.gameObject.SetActive(true);
        }

        public void OnClickCancel()
        {
            Singleton<Muhammad>.Instance.StartLoading(1, 5f, null);
            MasterClient.Send<CancelOpponentReq>(EMsgType.MsgCancelOpponent, new CancelOpponentReq());
            // In offline test mode no reply arrives, so the cancel result is applied at once.
            if (Test.offline)
            {
                OnMatchCanceled(null);
            }
        }

        public void OnMatchCanceled(byte[] data)
        {
            Close();
            Singleton<Muhammad>.Instance.FinishLoading(this);
        }

        public void OnAddMatchPlayers(byte[] data)
        {
            // Cells are spawned one at a time, with a random pause of 0.1 to 0.2 seconds between
            // them.
            StartCoroutine(SpawnPlayerCells(MatchPlayerListBrd.Parser.ParseFrom(data)));
        }

        private IEnumerator SpawnPlayerCells(MatchPlayerListBrd data)
        {
            int count = data.MatchPlayerInfos.Count;
            for (int i = 0; i < count; i++)
            {
                var info = data.MatchPlayerInfos[i];
                // The loop index i, not a player id, is passed as pid and becomes the cell's name.
                AddPlayerCell(i, info.Head);
                yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
            }
        }
        
        public void OnRemoveMatchPlayers(CancelOpponentBrd data)
        {
            for (int i = 0; i < _cells.Count; i++)
            {
                Transform cell = _cells[i];
                // Names are compared case-insensitively with the broadcast PlayerId. Only the
                // first matching cell is removed, and returning right after RemoveAt keeps the
                // loop index valid.
                if (cell.name.Equals(data.PlayerId.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    _cellAnchors.Add(cell.parent);
                    Destroy(cell.gameObject);
                    _cells.RemoveAt(i);
                    return;
                }
            }
        }
    }
}
