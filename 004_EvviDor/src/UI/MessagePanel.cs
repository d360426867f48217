/*
 * A pop-up message box panel with an OK button and an optional Cancel button, driven by two
 * messages: MsgContent sets the texts and OkEvent queues the action for the next OK click. Awake
 * configures the panel and subscribes both handlers, and OnDestroy unsubscribes them. Either
 * button closes the panel under the name chosen in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EvviDor.UI
{
    public class MessagePanel : BaseUiew
    {
        public Text MsgText;

        public Button OkBtn;

        public Button CancelBtn;

        private Text _okBtnText;

        private Text _cancelBtnText;

        private Queue<Action> _okBtnClickedQue;

        private Action _okBtnClicked;
        
        protected override void Awake()
        {
            base.Awake();
            uiewType.IsClearOther = false;
            // The panel registers as the single-button or double-button variant depending on
            // whether a Cancel button is assigned.
            uiewType.UiPanelName = CancelBtn == null ? UIPanelName.SingleBtnMsg : UIPanelName.DoubleBtnMsg;
            uiewType.UiPanelType = UIPanelType.PopUp;
            uiewType.UiPanelShowMode = UIPanelShowMode.ReverseChange;
            uiewType.UiPanelLucencyType = UIPanelLucencyType.Impenetrable;
            uiewType.ObjectOnLoadType = ObjectOnLoadType.Deactive;
            _okBtnClickedQue = new Queue<Action>();
            _okBtnText = OkBtn.GetComponentInChildren<Text>();
            ReceiveMessage("MsgContent", SetMsgContent);
            ReceiveMessage("OkEvent", SetOkEventAction);
        }

        void Start()
        {
            OkBtn.onClick.AddListener(OnOkBtnClicked);
            if (CancelBtn != null)
            {
                _cancelBtnText = CancelBtn.GetComponentInChildren<Text>();
                CancelBtn.onClick.AddListener(OnCancelBtnClicked);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DeleteMessage("MsgContent", SetMsgContent);
            DeleteMessage("OkEvent", SetOkEventAction);
        }

        /// <summary>
        /// 设置信息提示框左边按钮点击操作事件
        /// </summary>
        private void SetOkEventAction(object obj)
        {
            // A payload that is not an Action is enqueued as null; the matching OK click then runs
            // nothing but still closes the panel.
            _okBtnClickedQue.Enqueue(obj as Action);
        }
        
        private void SetMsgContent(object obj)
        {
            // Expects a string array of message, OK label and, when a Cancel button exists, Cancel
            // label; a non-array payload is ignored. The Cancel label is looked up in Start, so
            // text delivered before Start sets only the first two.
            var msg = obj as string[];
            if (msg != null)
            {
                MsgText.text = msg[0];
                _okBtnText.text = msg[1];
                if (_cancelBtnText != null)
                {
                    _cancelBtnText.text = msg[2];
                }
            }
        }

        private void OnOkBtnClicked()
        {
            if (_okBtnClickedQue != null && _okBtnClickedQue.Count > 0)
            {
                // Actions run first in, first out: each click consumes one queued action.
                _okBtnClicked = _okBtnClickedQue.Dequeue();
                if (_okBtnClicked != null)
                {
                    _okBtnClicked();
                }
            }

            CloseUIPanel(uiewType.UiPanelName);
        }

        private void OnCancelBtnClicked()
        {
            // Cancel closes without dequeuing, so a queued OK action stays for the next OK click.
            CloseUIPanel(uiewType.UiPanelName);
        }
    }
}
