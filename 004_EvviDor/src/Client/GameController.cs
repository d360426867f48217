/*
 * Root controller of the client. On awake it creates and starts the UI and handler managers,
 * connects to the master server, finds its child scene controller and thread dispatcher, and
 * copies the inspector's test flags into Test. Each frame it runs the dispatcher, and every 600
 * frames it sends a heartbeat to the master server. Most public methods only pass the call on to
 * the UI manager, the handler manager or the master client, so other code can reach all three
 * through this one object.
 */
using System;
using EvviDor.Shared.Tool;
using Fennono;
using EvviDor.Model;

using UnityEngine;
using UnityEngine.SceneManagement;
using EvviDor.UI;

namespace EvviDor.Client
{
    public class GameController : Singleton<GameController>
    {
        [SerializeField]
        private bool _offline;
        [SerializeField]
        private bool _startFromBattle;

        public UIManager uiManager;
        [NonSerialized]
        public HandlerManager handlerManager;

        public MasterClient masterClient;
        [NonSerialized]
        public SceneController scener;
        [NonSerialized]
        public ThreadDispatcher threadRipper;

        public int battleServerPort;
        public string battleServerAddress;
        public int masterServerPort;
        public string masterServerAddress;

        protected override void OnAwake()
        {
            // The managers start before the test flags are copied, so anything they read from Test
            // during startup sees its values from before this copy.
            InitManager();

            Test.offline = _offline;
            Test.startFromBattle = _startFromBattle;
        }

        void Start()
        {
            LoadSetting();

            // With startFromBattle set, the lobby is skipped: the battle scene loads at once and
            // later connects to the battle server address and port set in this component's
            // inspector.
            if (Test.startFromBattle)
            {
                SceneController.Instance.LobbyToBattle();
            }
        }

        private void LoadSetting()
        {
            // If no volume has been saved, full volume is used.
            AudioListener.volume = PlayerPrefs.GetFloat("GlobalVolume", 1);
        }

        void Update()
        {
            threadRipper.Update();

            // The interval is counted in frames, so its length in seconds depends on the frame
            // rate; 600 frames is 10 seconds at 60 fps.
            if (Time.frameCount % 600 == 0)
            {
                MasterClient.Send(EMsgType.MsgHeartBeat, new HeartBeatReq { Time = 0 });
            }
        }

        public void ReStart()
        {
            Destroy(gameObject);
            SceneManager.LoadScene(SceneController.LoginScene);
        }

        private void InitManager()
        {
            uiManager = new UIManager(this);
            uiManager.OnInit();
            uiManager.StartUi();
            handlerManager = new HandlerManager(this);
            handlerManager.OnInit();
            handlerManager.StartHandler();
            MasterClient.instance.StartClient(masterServerAddress, masterServerPort);
            // Both components are looked up among this object's children. If either one is
            // missing, its field stays null, and for the dispatcher Update then throws every
            // frame.
            scener = GetComponentInChildren<SceneController>();
            threadRipper = GetComponentInChildren<ThreadDispatcher>();
        }

        private void DestroyManager()
        {

        }

        public void SpawnUIPanel(UIPanelName panelName)
        {
            uiManager.SpawnUIPanel(panelName);
        }

        public void ShowUIPanel(UIPanelName panelName)
        {
            uiManager.ShowUIPanel(panelName);
        }

        public void CloseUIPanel(UIPanelName panelName)
        {
            uiManager.CloseUIPanel(panelName);
        }

        public void UIOnScenesLoaded(BaseUiew panel)
        {
        }

        public void MessageBox(string msg, string btnText = "OK", Action okAction = null)
        {
            // The panel is shown first. Then the message and button text go out as a two-element
            // array under MsgContent, and the OK callback goes out under OkEvent only when one is
            // given.
            ShowUIPanel(UIPanelName.SingleBtnMsg);
            string[] contents = { msg, btnText };
            MsgCenter.DispatchMessage("MsgContent", contents);
            if (okAction != null) MsgCenter.DispatchMessage("OkEvent", okAction);
        }

        
        public void CreateHandler<T>() where T : HandlerBase
        {
            handlerManager.CreateHandler<T>();
        }

        public void ActiveHandler<T>(bool noneThenCreate) where T : HandlerBase
        {
        }

        public void RegisterHandler(HandlerName handlerKey, HandlerBase handler)
        {
            handlerManager.RegisterHandler(handlerKey, handler);
        }

        public void UnRegisterHandler(HandlerName handlerKey)
        {
            handlerManager.UnRegisterHandler(handlerKey);
        }

        public void HandlerOnScenesLoaded(HandlerBase handler)
        {
            handlerManager.OnScenesLoaded(handler);
        }

        public void SendRequest(EMsgType opCode, byte[] data)
        {
            MasterClient.instance.SendRequest(opCode, data);
        }

        public void HandlerResponse(EMsgType opCode, byte[] data)
        {
            handlerManager.HandlerResponse(opCode, data);
        }

        public void CreateRedPointNode(string childKey, string parentKey)
        {
        }

        public void RedPointBindUI(string key, GameObject ui)
        {
        }
    }
}
