/*
 * Base for components that take server responses for one handler name and open message panels
 * through the GameController. A subclass's Awake calls base.Awake, which creates CurHandlerType,
 * and then fills in the name and load type. Start registers under that name and subscribes to
 * scene loads; OnDestroy undoes both. controller has to be assigned between Awake and Start,
 * because Start and OnDestroy use it without a check.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using EvviDor.Shared;
using EvviDor.UI;
using Fennono;

namespace EvviDor.Client
{
    public abstract class HandlerBase : MonoBehaviour
    {
        public HandlerType CurHandlerType { get; set; }

        public GameController controller { get; set; }

        protected virtual void Awake()
        {
            CurHandlerType = new HandlerType();
        }

        protected virtual void Start()
        {
            SceneController.RegisterOnLoaded(OnSceneLoaded);
            controller.RegisterHandler(CurHandlerType.HandlerName, this);
        }

        protected virtual void OnDestroy()
        {
            SceneController.UnRegisterOnLoaded(OnSceneLoaded);
            controller.UnRegisterHandler(CurHandlerType.HandlerName);
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Every scene load is reported back to the controller together with this handler.
            controller.HandlerOnScenesLoaded(this);
        }

        public abstract void OnOperationResponse(EMsgType opCode, byte[] data);

        #region 便捷显示消息框

        protected void DispatchMessage(string msgType, object msgContent)
        {
            MsgCenter.DispatchMessage(msgType, msgContent);
        }

        protected void DispatchMessage(string msgType)
        {
            MsgCenter.DispatchMessage(msgType, null);
        }

        /// <summary>
        /// MsgContent carries an array holding the message and then the button label. OkEvent is
        /// sent only when an action is given.
        /// </summary>
        protected void ShowSingleBtnMsgPanel(string msg, string btnText = "确定", Action okAction = null)
        {
            controller.ShowUIPanel(UIPanelName.SingleBtnMsg);

            string[] contents = { msg, btnText };

            MsgCenter.DispatchMessage("MsgContent", contents);

            if (okAction != null)
            {
                MsgCenter.DispatchMessage("OkEvent", okAction);
            }
        }

        /// <summary>
        /// Here the array holds the message, then the first button label, then the second.
        /// </summary>
        protected void ShowDoubleBtnMsgPanel(string msg, string btn1Text = "确定", string btn2Text = "取消", Action okAction = null)
        {
            controller.ShowUIPanel(UIPanelName.DoubleBtnMsg);

            string[] contents = { msg, btn1Text, btn2Text };

            MsgCenter.DispatchMessage("MsgContent", contents);

            if (okAction != null)
            {
                MsgCenter.DispatchMessage("OkEvent", okAction);
            }
        }

        #endregion

        #region UIPanel

        protected void ShowUIPanel(UIPanelName panelName)
        {
            controller.ShowUIPanel(panelName);
        }

        protected void CloseUIPanel(UIPanelName panelName)
        {
            controller.CloseUIPanel(panelName);
        }

        #endregion
    }

    /// <summary>
    /// Pairs the name a handler registers under with the load-type value the subclasses set next to
    /// it.
    /// </summary>
    public class HandlerType
    {
        public HandlerName HandlerName;
        public ObjectOnLoadType ObjectOnLoadType;
    }
}
