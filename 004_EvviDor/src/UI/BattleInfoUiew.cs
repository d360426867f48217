/*
 * Runs the in-battle heads-up display. UpdateUiew does the per-frame work: it advances the battle
 * timer and refreshes the latency text every rttFrameInterval frames. When cautionInterval fires,
 * it also re-aims the caution arrows and the arrow toward the first-ranked player. SetOrAddRank
 * merges incoming rows into _rankInfos by uid, sorts them by rank and copies them into the fixed
 * rows made in Start; the first row's owner becomes the arrow target. InitTeam builds team rows
 * from teamOptions and SetSlotRank later fills them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Krowten;
using Krowten.Core;
using EvviDor.Client;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;
using UnityEngine.UI;

namespace EvviDor.UI
{
    public class BattleInfoUiew : BaseUiew<BattleInfoUiew>
    {
        public Text time;
        public Text kill;
        public Text assist;
        public Text death;
        public Text wifi;
        /// <summary>
        /// Frame stride for polling the round-trip time: 30 means one read every 30 frames. It is
        /// used as a modulus, so it must not be zero.
        /// </summary>
        public int rttFrameInterval = 30;
        public Text score;
        public BattleInfoTeamSlot teamSlot;
        public RectTransform teamAnchor;
        public Countdown battleTime;
        /// <summary>
        /// 配置排名颜色
        /// </summary>
        public TeamSlotOption[] teamOptions;
        public RectTransform teamMarkArea;
        public GameObject teamMarkPrefab;
        public Sprite myTeamIcon;
        public Sprite otherTeamIcon;
        public RectTransform rankArea;
        public RectTransform rankSlotPrefab;

        /// <summary>
        /// Wraps rankSlotPrefab's own child texts rather than a copy, while the ranked rows are
        /// instantiated from that same transform in Start.
        /// </summary>
        private RankSlot _selfRankSlot;
        /// <summary>
        /// One row per displayed place; row i is fixed to rank i (0 is first), and maxRankCount
        /// rows are created.
        /// </summary>
        private List<RankSlot> _rankSlots;
        private List<Caution> _cautions;
        private RectTransform _canvasRect;
        public int maxRankCount = 8;
        private Camera _mainCamera;
        public RectTransform cautionArrow;
        public RectTransform no1Arrow;
        private float _halfWidth;
        private float _halfHeight;
        private RectTransform _firstArrow;
        private Transform _firstMan;
        public Interval cautionInterval;
        /// <summary>
        /// Every rank entry received so far, one per uid. Entries are updated in place and are not
        /// removed here.
        /// </summary>
        private List<RankInfo> _rankInfos;
        /// <summary>
        /// Starts at 0, so a first reading of 0 leaves the wifi text as authored.
        /// </summary>
        private int _lastRtt;
        [Serializable]
        public class TeamSlotOption : IIdentifier
        {
            [NonSerialized]
            public int teamId;
            public int rank;
            public Color color;
            [NonSerialized]
            public BattleInfoTeamSlot team;
            /// <summary>
            /// Returns rank, so an option is identified by the place it colours rather than by a
            /// team.
            /// </summary>
            public int id
            {
                get
                {
                    return rank;
                }
            }
        }

        public class TeamMark: IIdentifier
        {
            public Image icon;
            public Text score;
            public RectTransform transform;
            public int id { get; set; }
        }

        public class RankSlot
        {
            public int rank;
            public bool self;
            public Text number;
            public Text nickName;
            public Text score;
            public Image avatar;
            public RankInfo data;

            /// <summary>
            /// Expects children named Rank, Score, Name and Avatar/Avatar under root. The self row
            /// always shows its number. Other rows show a one-based number only from the fourth
            /// place on (rank 3 shows "4"), while places 0 to 2 hide it.
            /// </summary>
            public RankSlot(Transform root, int rank, bool self = false)
            {
                this.self = self;
                this.rank = rank;
                number = root.Find("Rank").GetComponent<Text>();
                score = root.Find("Score").GetComponent<Text>();
                nickName = root.Find("Name").GetComponent<Text>();
                avatar = root.Find("Avatar/Avatar").GetComponent<Image>();
                if (self)
                {
                    number.text = "-";
                    number.gameObject.SetActive(true);
                    return;
                }
                if (rank >= 3)
                {
                    number.text = (rank + 1).ToString();
                    number.gameObject.SetActive(true);
                }
                else
                {
                    number.gameObject.SetActive(false);
                }
            }

            public void Clear()
            {
                // Clears the RankInfo object itself, and that object is the one held in
                // _rankInfos, so the stored entry is zeroed too.
                data.Clear();
                // Blanks name and score; the number text changes only for the self row.
                SetRankSlot(rank + 1, string.Empty, string.Empty);
            }

            public bool Same(RankSlot other)
            {
                // Two slots match only when both hold a non-zero uid and those uids are equal;
                // empty slots never match.
                return HasRank() && other.HasRank() && data.uid == other.data.uid;
            }

            public bool HasRank()
            {
                // A uid of 0 marks an empty or cleared slot.
                return data != null && data.uid != 0;
            }

            public void SetRankSlot(int num, string name, string value)
            {
                // Only the self row rewrites its number; ranked rows keep the number set when they
                // were built.
                if (self)
                {
                    number.text = num.ToString();
                }
                score.text = value;
                nickName.text = name;
            }

            public void SetRankSlot(RankInfo info)
            {
                data = info;
                var player = BattleClient.instance.FindPlayer(info.uid);
                // Falls back to "Unknown:" plus the uid when the player is not found. The shown
                // place is one-based, so rank 0 displays as 1.
                string name = player ? player.nickName : "Unknown:" + info.uid;
                SetRankSlot(info.rank + 1, name, info.score.ToString());
            }
        }

        protected override void Awake()
        {
            base.Awake();
            _mainCamera = CameraBehaviour.instance.mainCamera;
            _cautions = new List<Caution>(50);
            _rankInfos = new List<RankInfo>(50);
            // Built with rank 0 and self set, so this row starts with "-" as its number.
            _selfRankSlot = new RankSlot(rankSlotPrefab, 0, true)
              ;
            _rankSlots = new List<RankSlot>(maxRankCount);
            _canvasRect = GetComponent<RectTransform>();
            // Half extents of the canvas rect, used to clamp arrows inside it. They are read once
            // here, so later canvas size changes are not picked up.
            _halfWidth = _canvasRect.rect.width/2;
            _halfHeight = _canvasRect.rect.height/2;
         
        }

        void Start()
        {
            InitRankSlots();
            // One shared arrow for the first-ranked player. It is created hidden and is only shown
            // or hidden afterwards by UpdateCautions and SetOrAddRank.
            _firstArrow = Instantiate(no1Arrow, transform, false);
            _firstArrow.gameObject.SetActive(false);
        }

        public void SetScore(int value)
        {
            score.text = value.ToString();
        }

        public TeamMark AddTeam(int teamId)
        {
            return null;
        }


        public void SetAsMain(Player player)
        {
            _selfRankSlot.SetRankSlot(0, player.nickName, "-");
        }

        public void SetTeamScore(int teamId, int score)
        {
            TeamMark teamMark = AddTeam(teamId);
            var killTarget = BattleController.instance.config.killTarget;
            // Places the mark along teamMarkArea at score / killTarget of its width. With
            // killTarget 20, score 5 and width 400, the mark sits at x = 100.
            float per = (float)score / killTarget;
            float width = teamMarkArea.sizeDelta.x;
            float x = width * per;
            teamMark.score.text = score.ToString();
            teamMark.transform.anchoredPosition = new Vector2(x, 0);
        }

        public void InitTeam(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Places with no matching option are skipped. Each option found gets its own row
                // under teamAnchor, coloured by SetTeamSlot.
                var option = teamOptions.Find(i);
                if (option != null)
                {
                    option.team = Instantiate(teamSlot, teamAnchor, false);
                    option.team.SetTeamSlot(option);
                }
            }
        }
        
        /// <summary>
        /// 初始化排名格子
        /// </summary>
        private void InitRankSlots()
        {
            for (int i = 0; i < maxRankCount; i++)
            {
                var slot = Instantiate(rankSlotPrefab, rankArea, false);
                var rank = new RankSlot(slot, i);
                // Every row starts with placeholder dashes; for non-self rows the number argument
                // is ignored.
                rank.SetRankSlot(0, "-", "-");
                _rankSlots.Add(rank);
            }
        }

        /// <summary>
        /// Updates the entry with the same uid in place, or appends a new one. Slots that already
        /// reference that entry stay current without being reassigned. For duplicate uids in one
        /// batch, the last values win.
        /// </summary>
        private void AddOrUpdateRank(RankRawData data)
        {
            int count =_rankInfos.Count;
            for (int i = 0; i < count; i++)
            {
                var rankInfo = _rankInfos[i];
                if (rankInfo.uid == data.uid)
                {
                    rankInfo.rank = data.rank;
                    rankInfo.score = data.score;
                    return;
                }
            }
            _rankInfos.Add(new RankInfo
            {
                uid = data.uid,
                rank = data.rank,
                score = data.score
            });
        }

        public void SetOrAddRank(RankRawData[] datas)
        {
            for (int i = 0; i < datas.Length; i++)
            {
                AddOrUpdateRank(datas[i]);
            }
            // RankInfo.CompareTo orders by rank only. List.Sort is unstable, so entries with equal
            // rank may end up in any order.
            _rankInfos.Sort();
            int count = _rankInfos.Count;
            int slotCount = _rankSlots.Count;
            for (int i = 0; i < count; i++)
            {
                var rankInfo = _rankInfos[i];
                // The Unity bool check handles the case of no local player. When the entry is the
                // local player's, the self row shows the one-based place and the score.
                if (Player.local && rankInfo.uid == Player.local.uid)
                {
                    _selfRankSlot.SetRankSlot(rankInfo.rank + 1, Player.local.nickName, rankInfo.score.ToString());
                }
                // Each entry goes to the row whose fixed rank equals its rank. Ranks at or above
                // maxRankCount have no row and appear only in the self row, and only when they
                // belong to the local player.
                for (int j = 0; j < slotCount; j++)
                {
                    RankSlot slot = _rankSlots[j];
                    if (slot.rank == rankInfo.rank)
                    {
                        slot.SetRankSlot(rankInfo);
                    }
                }
            }

            // Assumes InitRankSlots created at least one row, which requires maxRankCount greater
            // than 0.
            RankSlot first = _rankSlots[0];
            if (first.HasRank())
            {
                var player = BattleClient.instance.FindPlayer(first.data.uid);
                // When the leader is another known player, their transform becomes the arrow
                // target. When the leader is the local player or is unknown, the arrow is hidden
                // and the target cleared. If the first row is still empty, the previous target is
                // kept.
                if (player && player != Player.local)
                {
                    _firstMan = player.transform;
                }
                else
                {
                    _firstArrow.gameObject.SetActive(false);
                    _firstMan = null;
                }
            }
        }

        /// <summary>
        /// 因为收到顺序不同而导致的重复状态, 后清除前
        /// </summary>
        private void ClearDuplicatedRank()
        {
            for (int i = 0; i < _rankSlots.Count; i++)
            {
                var a = _rankSlots[i];
                for (int j = i + 1; j < _rankSlots.Count; j++)
                {
                    var b = _rankSlots[j];
                    if (a != b && a.Same(b))
                    {
                        b.Clear();
                    }
                }
            }
        }


	    public void UpdateUiew()
        {
	        // Driven from outside once per frame. It runs the timer, then the latency text, then
	        // the arrows.
	        battleTime.UpdateCounting();
	        UpdateRtt();
	        UpdateCautions();
	    }

	    private void UpdateCautions()
	    {
	        // Arrows are re-aimed only on frames where cautionInterval.Boom() returns true.
	        if(!cautionInterval.Boom())
	            return;
	        int len = _cautions.Count;
	        for (int i = 0; i < len; i++)
	        {
	            var cau = _cautions[i];
	            // Destroyed targets test false, so their arrows stay where they were last aimed.
	            if (cau.target)
	            {
	                AdjustArrow(cau.arrow, cau.target.position);
	            }
	        }
	        if (_firstMan)
	        {
	            Vector2 pos = _firstMan.position;
	            var last = _firstArrow.gameObject.activeSelf;
	            var cur = CameraBehaviour.instance.IsInsight(pos);
	            // Toggles against the arrow's previous visibility: if it was shown and the leader
	            // is now on screen it hides, and if it was hidden and the leader is off screen it
	            // shows. It is aimed only when it was shown at the start of this pass, so a newly
	            // shown arrow is first aimed on the next interval.
	            if (last && cur)
	            {
	                _firstArrow.gameObject.SetActive(false);
	            }
	            if (!last && !cur)
	            {
	                _firstArrow.gameObject.SetActive(true);
	            }
	            if (last)
	            {
                    AdjustArrow(_firstArrow, _firstMan.position);
	            }
	        }
	    }

        void UpdateRtt()
        {
            // Polls only on frames divisible by rttFrameInterval and rewrites the text only when
            // the value changed; readings of 48 then 48 leave the text alone.
            if (Time.frameCount % rttFrameInterval == 0)
            {
                int rtt = ClientSimple.GetRtt();
                if (_lastRtt != rtt)
                {
                    wifi.text = rtt + "MS";
                    _lastRtt = rtt;
                }
            }
        }

        private void AdjustArrow(RectTransform arrow, Vector2 pos)
        {
            // Viewport coordinates run from 0 to 1, and subtracting half the canvas size centres
            // them. A target at viewport (0.75, 0.5) on an 800x600 canvas lands at (200, 0).
            Vector2 ViewportPosition = _mainCamera.WorldToViewportPoint(pos);
            Vector2 WorldObject_ScreenPosition = new Vector2(
            ((ViewportPosition.x * _canvasRect.sizeDelta.x) - (_canvasRect.sizeDelta.x * 0.5f)),
            ((ViewportPosition.y * _canvasRect.sizeDelta.y) - (_canvasRect.sizeDelta.y * 0.5f)));

            Vector3 vec = new Vector3();
            // Atan2 gives the angle from the canvas centre in degrees, offset by 270. For (200, 0)
            // the z rotation is 270, and for (0, 300) it is 360.
            vec.z = Mathf.Atan2(WorldObject_ScreenPosition.y, WorldObject_ScreenPosition.x)* Mathf.Rad2Deg + 270;
            arrow.localEulerAngles = vec;

            //限制方位指针在UI上的位置
            arrow.anchoredPosition = new Vector2(Mathf.Clamp(WorldObject_ScreenPosition.x, -_halfWidth, _halfWidth),
                Mathf.Clamp(WorldObject_ScreenPosition.y, -_halfHeight, _halfHeight));
        }

        /// <summary>
        /// Works in two passes. It first destroys arrows whose target is no longer in the list,
        /// then adds an arrow for each listed target that has none.
        /// </summary>
        public void UpdateNearPlayer(List<Transform> players)
        {
            for (int i = 0; i < _cautions.Count; i++)
            {
                var caus = _cautions[i];
                if (!players.Contains(caus.target))
                {
                   caus.Destroy();
                    _cautions.RemoveAt(i);
                    // Stepping the index back after RemoveAt keeps the element that shifted into
                    // slot i from being skipped.
                    i--;
                }
            }
            var count = players.Count;
            for (int i = 0; i < count; i++)
            {
                var player = players[i];
                if (FindCaution(player) == null)
                {
                    AddCaution(player);
                }
            }
        }

        private Caution FindCaution(Transform owner)
        {
            var count = _cautions.Count;
            for (int i = 0; i < count; i++)
            {
                var caus = _cautions[i];
                if (caus.target == owner)
                {
                    return caus;
                }
            }
            return null;
        }

	    public void AddCaution(Transform target)
	    {
            var arrow = Instantiate(cautionArrow, transform, false);
            _cautions.Add(new Caution
	        {
	            arrow = arrow,
	            target = target
	        });
            this.cautionInterval.Reset();
        }

	    public void SetKill(int count)
	    {
	        kill.text = count.ToString();
	    }

	    public void SetDeath(int count)
	    {
	        death.text = count.ToString();
	    }

	    public void SetAssist(int count)
	    {
	        assist.text = count.ToString();
	    }

	    public void SetTime(float count)
	    {
	        time.text = Client.Util.TimeToText(count);
	    }

	    public void OnClickSetting()
	    {
	        BaseUiew<SettingUiew>.Open(false);
	    }

        /// <summary>
        /// Sets all three counters at once from a KillShred; its support value fills the assist
        /// text.
        /// </summary>
        public void UpdateKillShred(KillShred data)
        {
            kill.text = data.kill.ToString();
            death.text = data.death.ToString();
            assist.text = data.support.ToString();
        }

        public void SyncBattleTime(float value)
        {
            battleTime.SyncTime(value);
        }

        /// <summary>
        /// 功能按钮
        /// </summary>
        public void OnClickOperation()
        {
            OpenUIPanel(UIPanelName.Operation);
        }
        public void OnClickRoleInfo()
        {
            UIManager.instance.OpenUI<BattleRoleInfoUiew>(0);
        }

        public void OnClickStatistic()
        {
            UIManager.instance.OpenUI<BattleStatisticUiew>(0);
        }

        /// <summary>
        /// Looks up the option for this place. Member icons are refilled only when a different team
        /// now holds that place, while the score is written on every call. Places with no option
        /// are ignored, and option.team must already exist from InitTeam.
        /// </summary>
        public void SetSlotRank(RankData data, TeamInfo team)
        {
            var option = teamOptions.Find(data.rank);
            if (option != null)
            {
                if (option.teamId != data.id)
                {
                    option.team.SetTeamInfo(team);
                    option.teamId = data.id;
                }
                option.team.SetScore(data.score);
            }
        }
    }
}
