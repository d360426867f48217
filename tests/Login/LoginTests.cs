/*
 * Drives the login flow through the client's real UI. Each test gets a fresh LoginHarness, because
 * xUnit builds a new class instance per test and calls Dispose after it. Start boots the Login
 * scene, and Until polls a condition frame by frame. Click and Type reach UI objects by hierarchy
 * path, while Ask and Guest act over the test's own link to the server. The client's token and
 * mobile pass between runs through the PlayerPrefs keys "LoginToken" and "Mobile", which the tests
 * set before Start and read after.
 */
using System;
using EvviDor.Client;
using EvviDor.Model;
using Fennono;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace EvviDor.Tests
{
    /// The login jobs as a user runs them: the player's Login scene, the client's own classes, the master server
    /// stand-in on loopback.
    public class LoginTests : IDisposable
    {
        /// <summary>
        /// Path prefixes of the instantiated login and nickname views; Servers nests under Login,
        /// giving "LoginUiew(Clone)/server/".
        /// </summary>
        const string Login = "LoginUiew(Clone)/";
        const string Nick = "NickNameUiew(Clone)/";
        const string Servers = Login + "server/";

        /// <summary>
        /// Disposed after every test by Dispose below, so one test's harness never outlives it.
        /// </summary>
        readonly LoginHarness run = new LoginHarness();

        public void Dispose() => run.Dispose();

        /// A player account made by another client: a guest, with that nickname unless null; its login token.
        string Account(string nickName) => run.Guest(nickName).Token;

        [Fact]
        public void StartOpensTheLoginScreenAndLogsInAsAGuest()
        {
            run.Start();

            Assert.Equal("Login", SceneManager.GetActiveScene().name);
            Assert.True(LoginHarness.Shown(Login + "loginButton") && LoginHarness.Shown(Login + "mobileInput"));
            // The guest has no nickname yet: the nickname screen follows the login.
            run.Until(() => LoginHarness.Shown(Nick + "nameInput"), "the nickname screen");
            // A nonzero id shows the login reply reached the model.
            Assert.NotEqual(0, Models.player.id);
            Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("LoginToken")));
        }

        [Fact]
        public void StartLogsInWithTheSavedToken()
        {
            // The account is made over the test's link; saved before Start, its token looks like
            // one left by an earlier session.
            var token = Account("saved");
            PlayerPrefs.SetString("LoginToken", token);

            run.Start();

            // The account has a nickname: the server choice follows the login.
            run.Until(() => LoginHarness.Shown(Servers + "startGame"), "the server choice");
            Assert.Equal("saved", Models.player.nickName);
            // Logging in with a saved token keeps that token rather than replacing it.
            Assert.Equal(token, PlayerPrefs.GetString("LoginToken"));
        }

        [Fact]
        public void LoginByMobileRefusesAnEmptyMobileThenLogsInWithTheVerifyCode()
        {
            const string mobile = "13800000001";
            // The test registers the mobile itself: a register code, then RegPlayer with it, so
            // the account already exists when the client logs in by mobile.
            var code = run.Ask(EMsgType.MsgSendVerifyCode, new SendVerifyCodeReq { Mobile = mobile, VcType = SendVerifyCodeReq.Types.EVCType.Register }, SendVerifyCodeRes.Parser);
            var account = run.Ask(EMsgType.MsgRegPlayer, new RegPlayerReq { Mobile = mobile, VerifyCode = code.VerifyCode }, RegPlayerRes.Parser);
            // The login code follows the register code at once.
            run.server.resendInterval = TimeSpan.Zero;
            run.Start();
            run.Until(() => LoginHarness.Shown(Nick + "nameInput"), "the guest's login");
            // Kept so the later wait can tell the mobile account's login from the guest's.
            var guest = Models.player.id;

            // The mobile input is still empty here, so the button shows the format hint instead of
            // logging in.
            run.Click(Login + "loginButton");
            Assert.Equal("格式错误", LoginHarness.Text(Login + "hintText/hint"));

            run.Type(Login + "mobileInput", mobile);
            run.Click(Login + "smsVerify/button");
            // The null check makes the wait need a code the server actually issued, not two equal
            // empty values.
            run.Until(() => run.server.VerifyCodeOf(mobile) != null && LoginHarness.Input(Login + "smsVerify/input") == run.server.VerifyCodeOf(mobile), "the code in its input");
            // Disabled after a send, for the resend wait.
            Assert.False(LoginHarness.Interactable(Login + "smsVerify/button"));
            run.Click(Login + "loginButton");

            run.Until(() => Models.player.id != guest, "the mobile's player");
            // Both the account's token and the mobile are saved for the next start.
            Assert.Equal(account.Token, PlayerPrefs.GetString("LoginToken"));
            Assert.Equal(mobile, PlayerPrefs.GetString("Mobile"));
        }

        [Fact]
        public void LogoutFromTheServerChoiceAsksThenEndsTheTokenAndRestartsAsANewGuest()
        {
            PlayerPrefs.SetString("LoginToken", Account("leaver"));
            run.Start();
            run.Until(() => LoginHarness.Shown(Servers + "ClickLogout"), "the server choice");
            var player = Models.player.id;

            // Logout first shows a message box; only its okay button goes on.
            run.Click(Servers + "ClickLogout");
            Assert.Equal("确认注销?", LoginHarness.Text("Muhammad/_messageBox/message"));
            run.Click("Muhammad/_messageBox/okay");

            // The login screen comes back, the old token is refused, and the next automatic login is a new guest.
            run.Until(() => LoginHarness.Text(Login + "hintText/hint") == "身份过期", "the expired token's hint");
            // With the old token refused, the client logs in again on its own and gets a new guest
            // without a nickname.
            run.Until(() => Models.player.id != player && LoginHarness.Shown(Nick + "nameInput"), "a new guest");
        }

        [Fact]
        public void LogoutCancelledThenConfirmedLogsOutOnce()
        {
            PlayerPrefs.SetString("LoginToken", Account("leaver"));
            // Each test that counts server log lines with Printed calls Listen before it acts.
            run.Listen();
            run.Start();
            run.Until(() => LoginHarness.Shown(Servers + "ClickLogout"), "the server choice");

            // The cancelled box must send nothing, so exactly one logout is counted below.
            run.Click(Servers + "ClickLogout");
            run.Click("Muhammad/_messageBox/cancel");
            run.Click(Servers + "ClickLogout");
            run.Click("Muhammad/_messageBox/okay");

            run.Until(() => LoginHarness.Text(Login + "hintText/hint") == "身份过期", "the expired token's hint");
            // The server logs each request it answers after the link's name.
            Assert.Equal(1, run.Printed("] MsgLogout "));
        }

        [Fact]
        public void RegisterByMobileMakesTheAccountAndLogsItIn()
        {
            const string mobile = "13800000002";
            run.Start();
            run.Until(() => LoginHarness.Shown(Nick + "nameInput"), "the guest's login");
            var guest = Models.player.id;
            // The register panel's objects have unique names and are found without a prefix.
            run.Click(Login + "login/ClickRegister");
            run.Until(() => LoginHarness.Shown("MobileIpf"), "the register panel");

            run.Type("MobileIpf", mobile);
            run.Click("VerifyCodeBtn");
            run.Until(() => run.server.VerifyCodeOf(mobile) != null && LoginHarness.Input("VerifyCodeIpf") == run.server.VerifyCodeOf(mobile), "the code in its input");
            run.Click("OkBtn");

            // The register panel closes once the new account is logged in.
            run.Until(() => Models.player.id != guest && !LoginHarness.Shown("MobileIpf"), "the new account's login");
            // Asking again for a register code for this mobile answers PlayerExist, which shows
            // the account was made on the server.
            var again = run.Ask(EMsgType.MsgSendVerifyCode, new SendVerifyCodeReq { Mobile = mobile, VcType = SendVerifyCodeReq.Types.EVCType.Register }, SendVerifyCodeRes.Parser);
            Assert.Equal(SendVerifyCodeRes.Types.EResult.PlayerExist, again.Result);
        }

        [Fact]
        public void ChoosingAServerEntersTheLobbyAndIsOfferedAfterARestart()
        {
            PlayerPrefs.SetString("LoginToken", Account("chooser"));
            run.Start();
            // With no server entered yet, the first one is offered.
            run.Until(() => LoginHarness.Text(Servers + "startGame/selected/name") == "1区", "the first server offered");

            run.Click(Servers + "startGame/OpenServerSelector");
            // The grid child named "2" is picked, and ServerSelected confirms it; the label
            // changes at once, before entering.
            run.Click(Servers + "severSelector/gridServer/2");
            run.Click(Servers + "severSelector/ServerSelected");
            Assert.Equal("2区", LoginHarness.Text(Servers + "startGame/selected/name"));
            run.Click(Servers + "startGame/ClickEnterGame");
            run.Until(() => SceneManager.GetActiveScene().name == "Lobby", "the lobby");

            // The program quits and starts again with the same PlayerPrefs; its new link replaces the old one.
            Host.Reset();
            // The same PlayerPrefs now hold the server entered, so that server is offered first.
            run.Start();
            run.Until(() => LoginHarness.Text(Servers + "startGame/selected/name") == "2区", "the server entered, offered");
        }

        [Fact]
        public void NicknameIsCheckedAndRefusedThenAnotherIsSetAndGoesOnToTheLobby()
        {
            // Another account owns "taken", so the client's check reports the name as existing.
            Account("taken");
            run.Start();
            run.Until(() => LoginHarness.Shown(Nick + "nameInput"), "the nickname screen");

            // Typing alone starts the check; no click is needed for the hint.
            run.Type(Nick + "nameInput", "taken");
            run.Until(() => LoginHarness.Text(Nick + "hintText/hint") == "该昵称已存在", "the check's hint");
            // Sent anyway, the taken name is refused, and the loading mask goes so that the user tries another.
            run.Click(Nick + "confirmButton");
            // The mask hidden means the refused request has ended.
            run.Until(() => !LoginHarness.Shown("Muhammad/_frontier/mask"), "the refusal");
            run.Type(Nick + "nameInput", "Alice");
            run.Until(() => LoginHarness.Text(Nick + "hintText/hint") == "可以使用的昵称", "the check's hint");
            run.Click(Nick + "confirmButton");

            run.Until(() => SceneManager.GetActiveScene().name == "Lobby", "the lobby");
            Assert.Equal("Alice", Models.player.nickName);
            // Once Alice is set, the server reports that name as existing.
            var check = run.Ask(EMsgType.MsgCheckNickName, new CheckNickNameReq { NickName = "Alice" }, CheckNickNameRes.Parser);
            Assert.Equal(CheckNickNameRes.Types.EResult.NickNameExist, check.Result);
        }

        [Fact]
        public void HeartBeatReachesTheServer()
        {
            // Listen comes before Start so the heartbeats sent from the start can be counted.
            run.Listen();
            run.Start();
            // The server logs each request it answers.
            run.Until(() => run.Printed("MsgHeartBeat") > 0, "a heartbeat", 12);
        }

        [Fact]
        public void AConnectThatCannotStartLetsTheNextSendConnect()
        {
            run.Start();
            // An empty host makes the connect throw at once; the next send connects to the host set since.
            MasterClient.instance.StartClient("", run.server.Port);
            MasterClient.instance.serverAddress = "127.0.0.1";
            run.Listen();
            MasterClient.Send(EMsgType.MsgHeartBeat, new HeartBeatReq());
            run.Until(() => run.Printed("MsgHeartBeat") > 0, "the heartbeat");
        }

        /// Looks at the screen at the end of each frame, where a notice shown just before a reboot still shows.
        class Look : MonoBehaviour
        {
            public Func<bool> what;
            public bool seen;
            /// <summary>
            /// The OR keeps seen true once the notice has shown in any frame, even after the reboot
            /// removes it.
            /// </summary>
            void LateUpdate() => seen |= what();
        }

        [Fact]
        public void LostMasterConnectionShowsItsNoticeAndRebootsToLogin()
        {
            run.Start();
            // Kept to detect the reboot: once Unity destroys it, the object compares as false, so
            // !first holds.
            var first = UnityEngine.Object.FindObjectOfType<EvviDor.Client.GameController>();

            var look = new GameObject("look").AddComponent<Look>();
            look.what = () => LoginHarness.Says("连接断开");

            // Stopping the server drops the client's master connection.
            run.server.Stop();
            // All three must hold: the notice was seen in some frame, the first controller is
            // gone, and the login view is shown again.
            run.Until(() => look.seen && !first && LoginHarness.Shown(Login + "login"), "the notice and the reboot");
            Assert.Equal("Login", SceneManager.GetActiveScene().name);
        }
    }
}
