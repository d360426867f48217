/*
 * Base for UI panels. The non-generic class tracks a panel's type, state and canvas, drives the
 * enter, pause and exit states, forwards panel opening and closing to GameController, wraps
 * MsgCenter subscriptions and reports scene loads to the controller. The generic layer keeps one
 * static current instance per panel type, opens, hides and closes it through UIManager, and gives
 * Buttons found at Awake a click sound. Subclasses set uiewType fields after calling base.Awake,
 * since Awake replaces uiewType.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Krowten.Core;
using EvviDor.Client;
using EvviDor.Shared.Tool;

namespace EvviDor.UI
{
    public abstract class BaseUiew : MonoBehaviour, IIdentifier {
        
        [SerializeField] private int _id;

        public UIType uiewType;

        [NonSerialized]
        public UIState uiewState;
        
        [NonSerialized]
        public Canvas canvas;

        protected GameController controller;

        public int id => _id;

        protected virtual void Awake()
        {
            // Any uiewType set in the inspector is discarded here, so subclasses must fill its
            // fields after base.Awake.
            uiewType = new UIType();
            controller = Singleton<GameController>.Instance;

            canvas = GetComponentInChildren<Canvas>();
            
            // Paired with the unregister in OnDestroy. A subclass that overrides either method
            // must call the base one to keep the pair.
            SceneController.RegisterOnLoaded(OnSceneLoaded);
        }

        protected virtual void OnDestroy()
        {
            SceneController.UnRegisterOnLoaded(OnSceneLoaded);
        }

        /// <summary>
        /// 打开进入状态
        /// </summary>
        public virtual void OnSpawn()
        {
        }
        public virtual void OnResume()
        {   
            // Undoes OnPause: the panel is shown again.
            uiewState = UIState.Display;
        }
        /// <summary>
        /// 进入
        /// </summary>
        public virtual void OnEnter()
        {
            uiewState = UIState.Display;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public virtual void OnPause()
        {
            // Freeze keeps the object active, unlike OnExit, so a paused panel stays on screen.
            uiewState = UIState.Freeze;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// 离开
        /// </summary>
        public virtual void OnExit()
        {
            uiewState = UIState.Hide;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 界面被关闭
        /// </summary>
        public virtual void OnHide()
        {
        }
        /// <summary>
        /// 界面被销毁
        /// </summary>
        public virtual void OnClose()
        {
        }

        protected void OpenUIPanel(UIPanelName panelName) {
            controller.ShowUIPanel(panelName);
        }

        protected void CloseUIPanel(UIPanelName panelName) {
            controller.CloseUIPanel(panelName);
        }

        /// <summary>
        /// Messages are keyed by a string type. A listener added with ReceiveMessage is removed
        /// with DeleteMessage using the same type and handler.
        /// </summary>
        protected void DispatchMessage(string msgType, object msgContent)
        {
            MsgCenter.DispatchMessage(msgType, msgContent);
        }

        protected void DispatchMessage(string msgType)
        {
            MsgCenter.DispatchMessage(msgType, null);
        }

        protected void ReceiveMessage(string msgType, MsgCenter.DelMessageDelivery handler)
        {
            MsgCenter.AddMsgListener(msgType, handler);
        }

        protected void DeleteMessage(string msgType, MsgCenter.DelMessageDelivery handler)
        {
            MsgCenter.RemoveMsgListener(msgType, handler);
        }

        void OnSceneLoaded (Scene scene, LoadSceneMode mode) {
            // Without a controller the scene load is ignored. controller is set only in Awake.
            if (controller == null)
            {
                return;
            }

            controller.UIOnScenesLoaded(this);

        }
    }

    public abstract class BaseUiew<T> : BaseUiew where T : BaseUiew<T> {
        
        /// <summary>
        /// Static members exist once per closed type, so each panel type T has its own current.
        /// pathName for MiniMapUiew is "UI/Uiew/MiniMapUiew/".
        /// </summary>
        public static T current;
        public static bool isShown => current != null && current.gameObject.activeSelf;
        public static string typeName = typeof (T).Name;
        public static string pathName = "UI/Uiew/" + typeof (T).Name + "/";

        public AudioAsset clickSound = new AudioAsset("sfx_click");

        protected BaseUiew () { }

        protected override void Awake () {
            base.Awake ();
            // Only active Buttons in the hierarchy at Awake get the sound, since
            // GetComponentsInChildren without arguments skips inactive ones.
            var buttons = GetComponentsInChildren<Button> ();
            foreach (var b in buttons) {
                b.onClick.AddListener (ClickSound);
            }
        }

        /// <summary>
        /// Opens only when no current instance exists, and stores it, opened hidden by default.
        /// Later calls return the stored instance whatever hide says.
        /// </summary>
        public static T GetOrOpen (bool hide = true) {
            if (current == null) {
                var instance = UIManager.instance;
                current = instance.OpenUI<T> ();
                if (hide) {
                    instance.HideUI<T> (current);
                }
            }
            return current;
        }

        /// <summary>
        /// Opens through UIManager on each call; this method itself does not assign current.
        /// </summary>
        public static T Open (bool hide = false) {
            var instance = UIManager.instance;
            var c = instance.OpenUI<T> ();
            if (hide) {
                instance.HideUI<T> (c);
            }
            return c;
        }

        /// <summary>
        /// Close and Hide do nothing when no current instance exists.
        /// </summary>
        public static void Close () {
            if (current == null) return;
            UIManager.instance.CloseUI<T> (current);
        }

        public static void Hide () {
            if (current == null) return;
            UIManager.instance.HideUI<T> (current);
        }

        public void Closing () {
            Close ();
        }

        public void Hiding () {
            Hide ();
        }

        void ClickSound () {
            // Silent when the asset has no clip.
            if (clickSound.clip) {
                AudioSource.PlayClipAtPoint (clickSound.clip, Camera.main.transform.position);
            }
        }
    }
}
