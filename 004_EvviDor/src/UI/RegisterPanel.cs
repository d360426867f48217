/*
 * Drives the phone registration panel. A valid mobile number enables the verify-code button, and
 * requesting a code starts a 60-second countdown. A four-character code enables the OK button,
 * which sends the registration request. Awake sets the panel settings and message subscriptions,
 * OnDestroy removes the subscriptions, and OnEnter resets all fields and buttons each time the
 * panel is shown. Replies come back as messages: VerifyCodeSuccess fills in the code and restarts
 * the countdown, and DirectLogin logs in with the new account's token.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Google.Protobuf;
using EvviDor.Client;
using Fennono;

// ReSharper disable once CheckNamespace
namespace EvviDor.UI
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class RegisterPanel : BaseUiew
    {     
        public Button CancelBtn;
        public Button VerifyCodeBtn;
        public Button OkBtn;
        public Text CountDownText;
        public InputField MobileIpf;
        public InputField VerifyCodeIpf;

        public Text MobilePromptText;
        public Text VerifyPromptText;

        private string _mobile;
        private string _verifyCode;
        /// <summary>
        /// Seconds left before the next countdown tick; _secCount holds the number of seconds
        /// shown.
        /// </summary>
        private float _oneSec;
        private int _secCount;

        /// <summary>
        /// Regex.IsMatch only needs a match that ends at the end of the text, so 12345678901 passes
        /// and 1234567890, with ten digits, fails.
        /// </summary>
        private readonly string _regexStr = @"1\d{10}$";

        protected override void Awake()
        {
            base.Awake();

            uiewType.IsClearOther = false;
            uiewType.UiPanelName = UIPanelName.Register;
            uiewType.UiPanelType = UIPanelType.Fixed;
            uiewType.UiPanelShowMode = UIPanelShowMode.Normal;
            uiewType.UiPanelLucencyType = UIPanelLucencyType.Lucency;
            uiewType.ObjectOnLoadType = ObjectOnLoadType.Destroy;

            // OnDestroy removes the same name and handler pairs, so changing only one side leaves
            // a subscription behind.
            ReceiveMessage("DirectLogin", DirectLogin);
            ReceiveMessage("VerifyCodeSuccess", SendVerifyCodeSuccess);

        }

        void Start ()
        {

            CancelBtn.onClick.AddListener(OnCancelBtnClicked);
            OkBtn.onClick.AddListener(OnOkBtnClicked);
            VerifyCodeBtn.onClick.AddListener(OnVerifyCodeBtnClicked);

            MobileIpf.onEndEdit.AddListener(OnMobileIpfEndEdit);
            VerifyCodeIpf.onEndEdit.AddListener(OnVerifyCodeIpfEndEdit);

        }

        void Update()
        {
            // Ticks only while the countdown is showing and the panel is displayed, so a hidden
            // panel pauses it. Starting from 60, the shown number drops by one each time _oneSec
            // runs out. When _secCount reaches 0, the countdown hides and the button is offered
            // again with a retry label.
            if (CountDownText.gameObject.activeInHierarchy && uiewState == UIState.Display)
            {
                _oneSec -= Time.deltaTime;
                if (_oneSec <= 0)
                {
                    _secCount--;
                    CountDownText.text = _secCount.ToString();
                    _oneSec = 1f;
                }
                if (_secCount > 0) return;
                CountDownText.gameObject.SetActive(false);
                VerifyCodeBtn.interactable = true;
                VerifyCodeBtn.GetComponentInChildren<Text>().text = "重新获取";
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            DeleteMessage("DirectLogin", DirectLogin);
            DeleteMessage("VerifyCodeSuccess", SendVerifyCodeSuccess);

        }
        
        public override void OnEnter()
        {
            _secCount = 60;
            _oneSec = 1f;
            CountDownText.gameObject.SetActive(false);

            MobilePromptText.gameObject.SetActive(false);
            VerifyPromptText.gameObject.SetActive(false);

            VerifyCodeBtn.GetComponentInChildren<Text>().text = "获取验证码";

            // Both buttons and the code field stay off until the end-edit handlers below find
            // valid entries.
            VerifyCodeBtn.interactable = false;
            OkBtn.interactable = false;

            VerifyCodeIpf.enabled = false;

            _verifyCode = string.Empty;
            _mobile = string.Empty;

            MobileIpf.text = string.Empty;
            VerifyCodeIpf.text = string.Empty;

            base.OnEnter();
        }


        private void OnMobileIpfEndEdit(string text)
        {
            _mobile = text;
            if (Regex.IsMatch(_mobile, _regexStr))
            {
                VerifyCodeBtn.interactable = true;
                VerifyCodeIpf.enabled = true;
                MobilePromptText.gameObject.SetActive(true);
                MobilePromptText.text = "输入格式正确！";
                MobilePromptText.color = Color.green;
            }
            else
            {
                // Clearing the field only hides the prompt; the verify button and the code field
                // keep whatever state they had.
                if (string.IsNullOrEmpty(_mobile))
                {
                    MobilePromptText.gameObject.SetActive(false);
                }
                else
                {
                    VerifyCodeBtn.interactable = false;
                    VerifyCodeIpf.enabled = false;
                    MobilePromptText.gameObject.SetActive(true);
                    MobilePromptText.text = "格式错误，请输入正确格式手机号！";
                    MobilePromptText.color = Color.red;
                }
            }
        }

        private void OnVerifyCodeIpfEndEdit(string text)
        {
            _verifyCode = text;
            // Only the length is checked, so any four characters enable OK.
            if (_verifyCode.Length == 4)
            {
                OkBtn.interactable = true;
                VerifyPromptText.gameObject.SetActive(true);
                VerifyPromptText.text = "输入格式正确！";
                VerifyPromptText.color = Color.green;
            }
            else
            {
                if (string.IsNullOrEmpty(_verifyCode))
                {
                    VerifyPromptText.gameObject.SetActive(false);
                }
                else
                {
                    OkBtn.interactable = false;
                    VerifyPromptText.gameObject.SetActive(true);
                    VerifyPromptText.text = "格式错误，请输入4位验证码！";
                    VerifyPromptText.color = Color.red;
                }
            }
        }

        /// <summary>
        /// Cancel hands control back to the login panel.
        /// </summary>
        private void OnCancelBtnClicked()
        {
            CloseUIPanel(UIPanelName.Register);
            OpenUIPanel(UIPanelName.Login);
        }

        private void OnVerifyCodeBtnClicked()
        {
            var req = new SendVerifyCodeReq
            {
                Mobile = _mobile,
                VcType = SendVerifyCodeReq.Types.EVCType.Register
            };
            // The countdown starts as soon as the request is sent, without waiting for a reply.
            MasterClient.Send(EMsgType.MsgSendVerifyCode, req, true);

            CountDownText.gameObject.SetActive(true);
            VerifyCodeBtn.interactable = false;
            _secCount = 60;
            _oneSec = 1f;
        }

        private void OnOkBtnClicked()
        {
            var req = new RegPlayerReq
            {
                Mobile = _mobile,
                VerifyCode = _verifyCode
            };
            // Unlike the code request, this is sent through controller, with the message
            // serialized to bytes.
            controller.SendRequest(EMsgType.MsgRegPlayer, req.ToByteArray());
        }

        private void SendVerifyCodeSuccess(object obj)
        {
            CountDownText.gameObject.SetActive(true);
            VerifyCodeBtn.interactable = false;
            _secCount = 60;
            _oneSec = 1f;
            // The payload must be a string. It becomes the code, so OK is enabled without the
            // length check in OnVerifyCodeIpfEndEdit.
            VerifyCodeIpf.text = (string)obj;
            _verifyCode = (string) obj;
            OkBtn.interactable = true;
        }

        /// <summary>
        /// The new account's token (RegisterHandler) logs in as LoginUiew's token login does; the
        /// login screen's reply handler goes on from there.
        /// </summary>
        private void DirectLogin(object obj)
        {
            var req = new LoginReq
            {
                LoginType = LoginReq.Types.ELoginType.Token,
                Token = (string)obj
            };
            MasterClient.Send(EMsgType.MsgLogin, req);
            // The panel closes as soon as the login request is sent.
            CloseUIPanel(UIPanelName.Register);
        }
    }
}
