/*
 * Pop-up listing team rankings. ApplyData merges incoming RankData into _records, sorts by rank,
 * trims to showCount and hands the result to the PlayerRecordBars in order. _records persists
 * between calls, so each call updates a running list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Client;
using EvviDor.Shared.Config;
using EvviDor.Shared.Type;

namespace EvviDor.UI {
    public class BattleStatisticUiew : BaseUiew<BattleStatisticUiew> {

        public PlayerRecordBar[] PlayerRecordBars;
        public Button ClostBtn;
        /// <summary>
        /// Maximum number of records kept after sorting.
        /// </summary>
        public int showCount = 10;

        private List<RankData> _records = new List<RankData>();

        protected override void Awake () {
            base.Awake ();
            // Set after base.Awake, which replaces uiewType.
            uiewType.IsClearOther = false;
            uiewType.UiPanelName = UIPanelName.DetailStatistic;
            uiewType.UiPanelType = UIPanelType.PopUp;
            uiewType.UiPanelShowMode = UIPanelShowMode.Normal;
            uiewType.UiPanelLucencyType = UIPanelLucencyType.Lucency;
            uiewType.ObjectOnLoadType = ObjectOnLoadType.Destroy;
        }

        private void Start () {
            ClostBtn.onClick.AddListener (OnClickClose);
        }

        /// <summary>
        /// Only entries whose id resolves to a team are kept in _records, and the bars are filled
        /// from those records.
        /// </summary>
        public void ApplyData (RankData[] datas) {
            for (int i = 0; i < datas.Length; i++) {
                var rank = datas[i];
                var team = TeamConfig.FindTeam (rank.id);
                if (team) {
                    AddOrUpdate (rank);
                }
            }
            
            OrderRecords ();
            CleanOutsider ();
            UpdateStatistic (_records.ToArray ());
        }

        /// <summary>
        /// Matches on id, so an id already listed is never added a second time; a new id is
        /// appended.
        /// </summary>
        private void AddOrUpdate (RankData data) {
            for (int i = 0; i < _records.Count; i++) {
                var record = _records[i];
                if (record.id == data.id) {
                    record.score = data.score;
                    record.rank = data.rank;
                    return;
                }
            }
            _records.Add (data);
        }

        private void OrderRecords () {
            // OrderBy is stable, so equal ranks keep their insertion order.
            _records = _records.OrderBy (r => r.rank).ToList ();
        }

        /// <summary>
        /// Removes the entry at index showCount until only showCount remain. With 13 records and
        /// showCount 10, it runs three times and drops the three highest rank values.
        /// </summary>
        private void CleanOutsider () {
            if (_records.Count > showCount) {
                _records.RemoveAt (showCount);
                CleanOutsider ();
            }
        }

        /// <summary>
        /// Bar i shows record i, so PlayerRecordBars needs at least as many bars as there are
        /// records.
        /// </summary>
        public void UpdateStatistic (RankData[] records) {
            for (int i = 0; i < records.Length; i++) {
                PlayerRecordBars[i].SetPlayerRecord (records[i]);
            }
        }

        public void OnClickClose () {
            UIManager.instance.HideUI<BattleStatisticUiew> (this);
        }
    }
}
