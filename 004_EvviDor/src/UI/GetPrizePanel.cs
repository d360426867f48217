/*
 * Pop-up that claims queued prizes one at a time, driven by MsgCenter messages registered in Awake
 * and removed in OnDestroy. SetQuicklyGet queues a list of prizes and claims the first. Each OK
 * press claims the next one, and once the queue is empty OK closes the panel and runs the stored
 * action once. ShowGetPrize fills the item icons from _curPrize and opens the panel if it is
 * hidden. Only Mail prizes send a request to the server; prizes from other sources leave the queue
 * with no request.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
using UnityEngine;
using UnityEngine.UI;

namespace EvviDor.UI
{
    public partial class GetPrizePanel : BaseUiew
    {
        public Button CancelBtn;
        public Button OkBtn;
        private RectTransform _okBtnRectTrans;
        private Vector2 _okBtnInitPos, _okBtnCenterPos;

        public Image[] ItemIcons;

        private Text[] _itemNameTexts;
        private Text[] _cntTexts;

        /// <summary>
        /// True while a batch from SetQuicklyGet is in progress. It decides whether Cancel shows
        /// and where OK sits, and it is reset by the final OK or by Cancel.
        /// </summary>
        private bool _quicklyGet;
        //领奖队列
        private Queue<Prize> _curPrizeQue;

        private Prize _curPrize;

        /// <summary>
        /// Runs once when OK closes the panel, then is cleared.
        /// </summary>
        private Action _action;

        protected override void Awake()
        {
            base.Awake();
            uiewType.IsClearOther = false;
            uiewType.UiPanelName = UIPanelName.GetPrize;
            uiewType.UiPanelType = UIPanelType.PopUp;
            uiewType.UiPanelShowMode = UIPanelShowMode.ReverseChange;
            uiewType.UiPanelLucencyType = UIPanelLucencyType.Lucency;
            uiewType.ObjectOnLoadType = ObjectOnLoadType.Deactive;

            _curPrizeQue = new Queue<Prize>();

            _quicklyGet = false;

            _okBtnRectTrans = OkBtn.GetComponent<RectTransform>();

            _okBtnInitPos = _okBtnRectTrans.anchoredPosition;

            // 200 units left of OK's designed spot, used when Cancel is hidden.
            _okBtnCenterPos = new Vector2(_okBtnInitPos.x - 200, _okBtnInitPos.y);

            _itemNameTexts = new Text[ItemIcons.Length];
            _cntTexts = new Text[ItemIcons.Length];
            for (int i = 0; i < ItemIcons.Length; i++)
            {
                // Each icon needs children named ItemName and CntText. Otherwise Find returns null
                // and the GetComponent call throws.
                _itemNameTexts[i] = ItemIcons[i].transform.Find("ItemName").GetComponent<Text>();
                _cntTexts[i] = ItemIcons[i].transform.Find("CntText").GetComponent<Text>();
            }
            // The handlers use the fields set above; these four subscriptions are removed in
            // OnDestroy.
            ReceiveMessage("SetQuicklyGet", SetQuicklyGet);
            ReceiveMessage("ShowGetPrize", ShowGetPrize);
            ReceiveMessage("SetGetPrizePanelCurPrize", SetGetPrizePanelCurPrize);
            ReceiveMessage("SetGetPrizePanelOkAction", SetGetPrizePanelOkAction);
        }
        public override void OnEnter()
        {
            // Set before base.OnEnter activates the object. In batch mode Cancel is shown and OK
            // stays put; otherwise Cancel is hidden and OK moves to _okBtnCenterPos.
            CancelBtn.gameObject.SetActive(_quicklyGet);

            _okBtnRectTrans.anchoredPosition = _quicklyGet ? _okBtnInitPos : _okBtnCenterPos;

            base.OnEnter();
        }

        /// <summary>
        /// Icons are hidden on exit, and ShowGetPrize turns on the ones the next prize needs.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            
            foreach (Image image in ItemIcons)
            {
                image.gameObject.SetActive(false);
            }
        }

        void Start()
        {
            OkBtn.onClick.AddListener(OnOkBtnClicked);
            CancelBtn.onClick.AddListener(OnCancelBtnClicked);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            DeleteMessage("SetQuicklyGet", SetQuicklyGet);
            DeleteMessage("ShowGetPrize", ShowGetPrize);
            DeleteMessage("SetGetPrizePanelCurPrize", SetGetPrizePanelCurPrize);
            DeleteMessage("SetGetPrizePanelOkAction", SetGetPrizePanelOkAction);
        }

        void OnOkBtnClicked()
        {
            // While prizes remain, OK claims the next one and keeps the panel open. The item
            // display is refreshed only by a later ShowGetPrize message.
            if (_curPrizeQue.Count > 0)
            {
                _curPrize = _curPrizeQue.Dequeue();

                switch (_curPrize.PrizeFrom)
                {
                    case PrizeFrom.Mail:
                        Fennono.MailAwardReq mailAwardReq = new Fennono.MailAwardReq
                        {
                            MailId = _curPrize.PrizeId
                        };
                        controller.SendRequest(Fennono.EMsgType.MsgMailAward, mailAwardReq.ToByteArray());
                        break;
                    case PrizeFrom.Knapsack:
                        break;
                    case PrizeFrom.Activity:
                        break;
                    default:
                        break;
                }
            }
            else
            {
                _quicklyGet = false;
                _curPrize = null;
                
                CloseUIPanel(UIPanelName.GetPrize);

                // Cleared after running so that a later close does not repeat it.
                if (_action != null)
                {
                    _action();
                    _action = null;
                }
            }
        }

        void SetGetPrizePanelCurPrize(object obj)
        {
            // A non-Prize argument sets _curPrize to null, which makes ShowGetPrize do nothing.
            _curPrize = obj as Prize;
        }

        void SetGetPrizePanelOkAction(object obj)
        {
            // A non-Action argument clears the action.
            _action = obj as Action;
        }

        /// <summary>
        /// Fills one icon per prize item, so a prize must have no more items than ItemIcons, and
        /// hides the icons left from a prize with more items.
        /// </summary>
        private void ShowGetPrize(object obj)
        {
            if (_curPrize != null)
            {
                int count = _curPrize.PrizeItemList.Count;
                for (int i = 0; i < count; i++)
                {
                    _itemNameTexts[i].text = _curPrize.PrizeItemList[i].Name;
                    _cntTexts[i].text = _curPrize.PrizeItemList[i].Count.ToString();
                    ItemIcons[i].gameObject.SetActive(true);
                }
                for (int i = count; i < ItemIcons.Length; i++)
                {
                    ItemIcons[i].gameObject.SetActive(false);
                }
                
                // Opens only when hidden, so a refresh while shown does not reopen the panel.
                if (uiewState == UIState.Hide)
                {
                    OpenUIPanel(UIPanelName.GetPrize);
                }
            }
        }

        /// <summary>
        /// Drops every queued prize without claiming it.
        /// </summary>
        void OnCancelBtnClicked()
        {
            _quicklyGet = false;
            _curPrizeQue.Clear();
            _curPrize = null;
            
            CloseUIPanel(UIPanelName.GetPrize);
        }

        void SetQuicklyGet(object obj)
        {
            _quicklyGet = true;

            // A non-list argument adds nothing, but batch mode is still switched on and claiming
            // starts from whatever is already queued.
            var list = obj as List<Prize>;
            if (list != null)
            {
                foreach (var prize in list)
                {
                    _curPrizeQue.Enqueue(prize);
                }
            }

            if (_curPrizeQue.Count > 0)
            {
                _curPrize = _curPrizeQue.Dequeue();

                switch (_curPrize.PrizeFrom)
                {
                    case PrizeFrom.Activity:
                        break;
                    case PrizeFrom.Knapsack:
                        break;
                    case PrizeFrom.Mail:
                        //向服务器请求邮件奖励
                        Fennono.MailAwardReq mailAwardReq = new Fennono.MailAwardReq
                        {
                            MailId = _curPrize.PrizeId
                        };
                        controller.SendRequest(Fennono.EMsgType.MsgMailAward, mailAwardReq.ToByteArray());
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
