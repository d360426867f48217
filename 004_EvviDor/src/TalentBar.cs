/*
 * Shows one set of talent choices at a time in a grid of round buttons and queues further sets by
 * uid. SetTalentId stores each uid's ids in _talentDic and its arrival order in _talentUidList,
 * and the first set is drawn at once. A press inside a button's circle sends that talent for the
 * current uid through TalentMonitor. It then drops the head of the queue and draws the next set,
 * or hides the grid when no set is left.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using EvviDor.Client;
using EvviDor.Shared.Config;
using System.Collections.Generic;

public class TalentBar : Selectable
{
    public RectTransform[] TalentBtnRectTransforms;
    public RectTransform TalentGrid;
    List<TalentBtn> _talentBtnList;
    float _radius;
    TalentMonitor _talentMonitor;
    Dictionary<int, int[]> _talentDic;
    List<int> _talentUidList;
    int _curUid;
    protected override void Awake()
    {
        base.Awake();
        _curUid = -1;
        _talentBtnList = new List<TalentBtn>();
        _talentDic = new Dictionary<int, int[]>();
        _talentUidList = new List<int>();
        // The hit radius for every button comes from the first button's image: half its height, so
        // all images are treated as circles of that same size.
        _radius = TalentBtnRectTransforms[0].GetComponentInChildren<Image>().rectTransform.rect.height * 0.5f;
        foreach (var t in TalentBtnRectTransforms)
        {
            Image img = t.GetComponentInChildren<Image>(true);
            Text tex = t.GetComponentInChildren<Text>(true);
            TalentBtn tb = new TalentBtn
            {
                TalentIcon = img,
                TalentText = tex,
                ImageRectTransform = img.GetComponent<RectTransform>(),
                ParentRectTransform = img.transform.parent.GetComponent<RectTransform>()
            };
            _talentBtnList.Add(tb);
        }
        TalentGrid.gameObject.SetActive(false);
    }
    /// <summary>
    /// Rejects arrays longer than the button list. When nothing is pending, uid becomes current and
    /// its icons and descriptions are drawn now; buttons past tid.Length keep their earlier Tid and
    /// sprite. A uid that is already queued is not added again.
    /// </summary>
    public void SetTalentId(int uid, int[] tid)
    {
        if (tid.Length > _talentBtnList.Count)
        {
            Debug.LogError("tid length must not more than 3!");
            return;
        }
        if (_talentDic.Count <= 0)
        {
            _curUid = uid;
            TalentGrid.gameObject.SetActive(true);
            for (int i = 0; i < tid.Length; ++i)
            {
                _talentBtnList[i].Tid = tid[i];
                var tc = ConfigObject<TalentConfig>.Find(tid[i]);
                var spr = Resources.Load<Sprite>("Texture/Talent/" + tc.pic);
                _talentBtnList[i].TalentIcon.sprite = spr;
                _talentBtnList[i].TalentText.text = tc.desc;
            }
        }
        if (!_talentDic.ContainsKey(uid))
        {
            _talentUidList.Add(uid);
            _talentDic.Add(uid, tid);
        }
    }
    public void ClearTalent()
    {
        TalentGrid.gameObject.SetActive(false);
        _talentUidList.Clear();
        _talentDic.Clear();
    }
    /// <summary>
    /// Redraws the buttons from _curUid's entry; if that uid has no entry, the buttons stay as they
    /// were.
    /// </summary>
    void ShowNextTalent()
    {
        int[] t;
        _talentDic.TryGetValue(_curUid, out t);
        if (t != null)
        {
            for (int i = 0; i < t.Length; ++i)
            {
                _talentBtnList[i].Tid = t[i];
                var tc = ConfigObject<TalentConfig>.Find(t[i]);
                var spr = Resources.Load<Sprite>("Texture/Talent/" + tc.pic);
                _talentBtnList[i].TalentIcon.sprite = spr;
                _talentBtnList[i].TalentText.text = tc.desc;
            }
        }
    }
    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        foreach (var t in _talentBtnList)
        {
            // The pointer is mapped into the parent's local space so it can be compared with the
            // image's localPosition.
            var localPos = CalcUguiLocalPos(t.ParentRectTransform, eventData);
            float dis = (new Vector3(localPos.x,localPos.y)-t.ImageRectTransform.localPosition).magnitude;
            if (dis <= _radius && TalentGrid.gameObject.activeInHierarchy)
            {
                CommandTalent(t.Tid);
                // The current uid is taken to be the head of _talentUidList. Example: sets for uid
                // 7 and then 9 arrive; a press sends the talent for 7 and removes 7 from both
                // collections, and 9 becomes current and is drawn.
                _talentDic.Remove(_curUid);
                _talentUidList.RemoveAt(0);
                if(_talentDic.Count <= 0 && _talentUidList.Count <= 0)
                {
                    _curUid = -1;
                    DeactiveTalentBtn();
                }
                else
                {
                    _curUid = _talentUidList[0];
                    ShowNextTalent();
                }
                // Only the first button hit by a press is handled.
                break;
            }
        }
    }
    void CommandTalent(int id)
    {
        // The monitor is cached on first use. If the local player has none, the choice is not
        // sent, yet the caller still advances the queue.
        if (_talentMonitor == null)
        {
            _talentMonitor = Player.local.GetComponent<TalentMonitor>();
        }
        if (_talentMonitor != null)
        {
            _talentMonitor.CommandSelectTalent(_curUid, id);
        }
    }
    void DeactiveTalentBtn()
    {
        TalentGrid.gameObject.SetActive(false);
    }
    Vector2 CalcUguiLocalPos(RectTransform rect,PointerEventData eventData)
    {
        return UnityHelper.ScreenPointToUguiPoint(rect, eventData);
    }
    class TalentBtn
    {
        public Image TalentIcon { get; set; }
        public Text TalentText { get; set; }
        public RectTransform ImageRectTransform { get; set; }
        public RectTransform ParentRectTransform { get; set; }
        public int Tid { get; set; }
    }
}
