/*
 * Drives the login screen. On entry it clears the SMS code widget, shows the login panel and sends
 * an automatic login, using the token stored under "LoginToken" or logging in as guest when none
 * is stored. Replies arrive through the handlers registered in Awake. A successful login stores
 * the player id, token and mobile number and requests player info, while a failure shows a red
 * hint and calls AutoLogin again after three seconds. Asking for a code starts a 60-second
 * countdown, and Update advances it each frame along with the hint.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Client;
using EvviDor.Model;
using EvviDor.Shared.Tool;
using Fennono;
using Random = UnityEngine.Random;

namespace EvviDor.UI
{
    public class LoginUiew : BaseUiew<LoginUiew>
    {
        public Button loginButton;
        public InputField mobileInput;

        public GameObject login;
        public GameObject server;
        public HintText hintText;

        /// <summary>
        /// The verification code widget. While it counts down, the request button is disabled and
        /// the remaining seconds are shown. Its owner's Update must call its Update every frame.
        /// </summary>
        [Serializable]
        public class SmsVerify
        {
            /// <summary>
            /// The countdown state is kept out of serialization, so it begins at false and zero
            /// instead of taking an inspector value.
            /// </summary>
            [NonSerialized] public bool counting;
            public Button button;
            public Text countdown;
            public InputField input;
            [NonSerialized] public float counter;

            /// <summary>
            /// Called with no argument, it clears the input. In every case it stops the countdown,
            /// which re-enables the button.
            /// </summary>
            public void Init(string code = null)
            {
                this.input.text = code;
                this.StopCountdown();
            }

            public void StartCountdown(float time)
            {
                this.counter = time;
                this.counting = true;
                // The format "f0" shows whole seconds with rounding, so 59.6 seconds remaining
                // reads "60".
                this.countdown.text = time.ToString("f0");
                this.button.interactable = false;
                this.countdown.gameObject.SetActive(true);
            }

            public void Update()
            {
                if (this.counting && this.Counting())
                {
                    this.StopCountdown();
                }
            }

            /// <summary>
            /// Subtracts this frame's time and returns true once the counter reaches zero or below.
            /// Starting at 60, it returns true on the first frame where the total elapsed time
            /// reaches 60 seconds.
            /// </summary>
            public bool Counting()
            {
                this.counter -= Time.deltaTime;
                this.countdown.text = this.counter.ToString("f0");
                return this.counter <= 0f;
            }

            public void StopCountdown()
            {
                this.countdown.gameObject.SetActive(false);
                this.button.interactable = true;
                this.counting = false;
            }
        }

        public SmsVerify smsVerify;

        protected override void Awake()
        {
            base.Awake();
            MasterClient.Register(EMsgType.MsgLogin, new MsHandler(OnLoginResponse));
            MasterClient.Register(EMsgType.MsgSendVerifyCode, new MsHandler(OnVerifyCodeResponse));
        }

        private void Start()
        {
            // Restores the number that OnLoginSuccess saved.
            this.mobileInput.text = PlayerPrefs.GetString("Mobile");
        }

        private void Update()
        {
            this.smsVerify.Update();
            this.hintText.Update();
        }

        public override void OnEnter()
        {
            base.OnEnter();
            this.smsVerify.Init();
            this.SwitchBetweenLoginAndServer(true);
            this.AutoLogin();
        }

        void AutoLogin()
        {
            LoginReq request = new LoginReq();
            // FinishLoading in OnLoginResponse closes this loading call.
            Muhammad.instance.StartLoading(this, 0);
            var token = PlayerPrefs.GetString("LoginToken", null);
            // GetString returns the null default when the key is absent. IsNullOrEmpty covers that
            // case and an empty stored token, and both fall back to guest login.
            if (string.IsNullOrEmpty(token))
            {
                request.LoginType = LoginReq.Types.ELoginType.Guest;
            }
            else
            {
                request.Token = token;
                request.LoginType = LoginReq.Types.ELoginType.Token;
            }

            MasterClient.Send(EMsgType.MsgLogin, request);
        }


        private void ShowHint(string content, float time, Color color)
        {
            this.hintText.ShowHint(content, time, color);
        }

        private void HideHint()
        {
            this.hintText.HideHint();
        }

        /// <summary>
        /// Opens the named Register panel over the login screen; its Cancel comes back here.
        /// </summary>
        public void ClickRegister()
        {
            OpenUIPanel(UIPanelName.Register);
        }

        public void ClickReset()
        {
            this.mobileInput.text = string.Empty;
            this.smsVerify.input.text = string.Empty;
        }

        public void OnLoginResponse(byte[] data)
        {
            Muhammad.instance.FinishLoading(this);
            LoginRes result = LoginRes.Parser.ParseFrom(data);

            // The room number is copied before the result is checked, so it is also taken when the
            // login fails.
            Models.room.roomToken = result.RoomNum;
            switch (result.Result)
            {
                case LoginRes.Types.EResult.Succeed:
                    OnLoginSuccess(result);
                    // Returning here skips the retry at the end of the method, which every other
                    // result reaches.
                    return;
                case LoginRes.Types.EResult.PasswordError:
                    ShowHint("密码错误", 5, Color.red);
                    break;
                // For an expired token or an unknown user, the stored token is deleted, so the
                // retry three seconds later logs in as guest instead of sending the same token
                // again.
                case LoginRes.Types.EResult.TokenExpired:
                    ShowHint("身份过期", 5, Color.red);
                    PlayerPrefs.DeleteKey("LoginToken");
                    break;
                case LoginRes.Types.EResult.UserNotExist:
                    ShowHint("用户不存在", 5, Color.red);
                    PlayerPrefs.DeleteKey("LoginToken");
                    break;
                case LoginRes.Types.EResult.VerifyCodeTimeout:
                    ShowHint("验证码失效", 5, Color.red);
                    break;
                case LoginRes.Types.EResult.VerifyCodeError:
                    ShowHint("验证码错误", 5, Color.red);
                    break;
                case LoginRes.Types.EResult.UnknowError:
                    ShowHint("未知错误", 5, Color.red);
                    break;
                default:
                    ShowHint("登陆失败", 5, Color.red);
                    break;
            }

            // Every failed result schedules AutoLogin again after three seconds, including a
            // failure from a manual mobile login.
            Invoke(nameof(AutoLogin), 3);
        }

        void OnLoginSuccess(LoginRes response)
        {
            Debug.Log("登录成功:" + response.PlayerId);
            Muhammad.instance.FinishLoading(this);
            //If login success,do something
            Models.player.id = response.PlayerId;
            TalkingData.Login(Models.player.id.ToString());
            // AutoLogin reads this token on the next entry.
            PlayerPrefs.SetString("LoginToken", response.Token);

            //保存号码
            PlayerPrefs.SetString("Mobile", this.mobileInput.text);

            LoginController.current.RequestPlayerInfo();
        }

        public void SwitchBetweenLoginAndServer(bool openLogin)
        {
            // Exactly one of the login and server panels is active at a time.
            this.login.SetActive(openLogin);
            this.server.SetActive(!openLogin);
        }

        void OnVerifyCodeResponse(byte[] data)
        {
            SendVerifyCodeRes result = SendVerifyCodeRes.Parser.ParseFrom(data);
            switch (result.Result)
            {
                case SendVerifyCodeRes.Types.EResult.Succeed:
                    // A successful reply carries the code itself, and it is written straight into
                    // the input.
                    this.smsVerify.input.text = result.VerifyCode;
                    // The reply does not tell a register code from a login one: RegisterPanel,
                    // while it lives, takes the code too.
                    MsgCenter.DispatchMessage("VerifyCodeSuccess", result.VerifyCode);
                    break;
                case SendVerifyCodeRes.Types.EResult.TooFrequently:
                    ShowHint("请求过于频繁", 5, Color.red);
                    break;
                default:
                    ShowHint("请求失败", 5, Color.red);
                    break;
            }
        }

        public void OnLoginBtnClicked()
        {
            // In offline test mode the server is skipped and the lobby opens directly.
            if (Test.offline)
            {
                SceneController.Instance.LoginToLobby();
                return;
            }

            // Needs an 11-character mobile number and a 4-character code. Only the lengths are
            // checked, so any characters pass.
            if (!this.LoginOk())
            {
                ShowHint("格式错误", 5, Color.red);
                return;
            }

            var request = new LoginReq()
            {
                LoginType = LoginReq.Types.ELoginType.Mobile,
                Mobile = this.mobileInput.text,
                VerifyCode = this.smsVerify.input.text
            };

            MasterClient.Send(EMsgType.MsgLogin, request);
            Debug.Log("Login message send");
        }

        void TokenLogin()
        {
            var request = new LoginReq()
            {
                LoginType = LoginReq.Types.ELoginType.Token,
                Token = PlayerPrefs.GetString("Token")
            };
            MasterClient.Send(EMsgType.MsgLogin, request);
        }

        public void ClickLogout()
        {
            Muhammad.Instance.MessageBox("确认注销?", this.Logout);
        }

        void Logout()
        {
            Muhammad.Instance.StartLoading(this.GetInstanceID());
            MasterClient.Send(EMsgType.MsgLogout, new LogoutReq());
            // The restart follows the send without waiting for a logout reply.
            GameController.Instance.ReStart();
        }

        private bool LoginOk()
        {
            return this.MobileNumberOk() && this.VerifyCodeOk();
        }

        private bool MobileNumberOk()
        {
            var mobileNumber = this.mobileInput.text;
            // Null or empty text fails. Otherwise any text of exactly 11 characters passes.
            return (!string.IsNullOrEmpty(mobileNumber) && mobileNumber.Length == 11);
        }

        private bool VerifyCodeOk()
        {
            var verifyCode = this.smsVerify.input.text;
            return (!string.IsNullOrEmpty(verifyCode) && verifyCode.Length == 4);
        }

        public void OnMobileIpfEndEdit(string text)
        {
            if (this.MobileNumberOk())
            {
                ShowHint("格式正确", 5, Color.green);
            }
            else
            {
                ShowHint("格式错误，请输入正确格式手机号", 5, Color.red);
            }
        }

        public void OnVerifyCodeBtnClicked()
        {
            if (!this.MobileNumberOk())
            {
                ShowHint("手机号码错误", 5, Color.red);
                return;
            }

            // The countdown and the success hint start before any reply arrives. A failure reply
            // later replaces the hint with its own red message, because ShowHint overwrites the
            // text and restarts its time.
            this.smsVerify.StartCountdown(60);

            var request = new SendVerifyCodeReq()
            {
                Mobile = this.mobileInput.text,
                VcType = SendVerifyCodeReq.Types.EVCType.Login
            };
            MasterClient.Send(EMsgType.MsgSendVerifyCode, request);
            ShowHint("验证码请求成功", 5, Color.green);
        }

        public void OnVerifyCodeIpfEndEdit(string text)
        {
            if (this.VerifyCodeOk())
            {
                ShowHint("格式正确", 5, Color.green);
            }
            else
            {
                ShowHint("格式错误", 5, Color.red);
            }
        }
    }
}
