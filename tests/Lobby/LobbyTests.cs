using System;
using System.Linq;
using System.Reflection;
using EvviDor.Client;
using EvviDor.Model;
using EvviDor.UI;
using Fennono;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace EvviDor.Tests
{
    /// The lobby jobs as a user runs them: logged in as a guest with a nickname, in the player's Lobby scene, against
    /// the master server stand-in (whose own player Evvi follows every new account).
    public class LobbyTests : IDisposable
    {
        const string Lobby = "LobbyUiew(Clone)/";
        const string Top = "PlayerTopUiew(Clone)/";
        const string Setting = "SettingUiew(Clone)/";
        const string Social = "SocialUiew(Clone)/";
        const string Mine = "MyPersonalInfoUiew(Clone)/";
        const string Yours = "YourPersonalInfoUiew(Clone)/";
        const string Doodle = "PlayerDoodleUiew(Clone)/";

        readonly LoginHarness run = new LoginHarness();

        public void Dispose() => run.Dispose();

        [Fact]
        public void LobbyShowsThePlayerAndTheTopBarOpensTheSideScreens()
        {
            run.EnterLobby("Alice");

            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
            Assert.Equal(Models.player.coin.ToString(), LoginHarness.Text(Top + "coinLabel"));
            run.Click(Top + "OnClickSetting");
            Assert.True(LoginHarness.Shown(Setting + "volumeSlider"));
            run.Click(Setting + "Closing");
            run.Click(Top + "OnClickFriend");
            Assert.True(LoginHarness.Shown(Social + "followToggle"));
            // The social screen hides the top bar while it shows.
            Assert.False(LoginHarness.Shown(Top + "OnClickFriend"));
            run.Click(Social + "Closing");
            Assert.True(LoginHarness.Shown(Top + "OnClickFriend"));
        }

        [Fact]
        public void SettingsAreKeptAndApplied()
        {
            run.EnterLobby("Alice");
            run.Click(Top + "OnClickSetting");
            // The volume slider (100 wide round the screen's middle) dragged to a quarter of its width.
            run.Drag(Setting + "volumeSlider", "-25 0");
            run.Drag(Setting + "volumeSlider", "up");
            run.Click(Setting + "lock2");
            run.Click(Setting + "Closing");

            Assert.Equal(0.25f, AudioListener.volume);
            Assert.Equal(0.25f, PlayerPrefs.GetFloat("GlobalVolume"));
            Assert.Equal(2, PlayerPrefs.GetInt("LockType"));
            run.Click(Top + "OnClickSetting");
            Assert.Equal(0.25f, LoginHarness.Find(Setting + "volumeSlider").GetComponent<Slider>().value);
            Assert.True(LoginHarness.Find(Setting + "lock2").GetComponent<Toggle>().isOn);
        }

        /// The server's own player, as the follower list shows it.
        void OpenEvviFromFollowers()
        {
            run.Click(Top + "OnClickFriend");
            // The follow list shows first (its reply turns its tab on).
            run.Until(() => LoginHarness.Find(Social + "followToggle").GetComponent<Toggle>().isOn, "the follow list");
            run.Click(Social + "followerToggle");
            run.Until(() => LoginHarness.Text(Social + "slotLayout/SocialFriendSlot(Clone)/nickName") == "Evvi", "Evvi among the followers");
            run.Click(Social + "slotLayout/SocialFriendSlot(Clone)/avatar");
            run.Until(() => LoginHarness.Text(Yours + "nickName") == "Evvi", "Evvi's profile");
        }

        [Fact]
        public void FollowerListOpensAnotherPlayersProfileToLikeFollowAndUnfollow()
        {
            run.EnterLobby("Alice");
            OpenEvviFromFollowers();
            Assert.Equal(run.server.house.signature, LoginHarness.Input(Yours + "signature"));
            Assert.Equal("0", LoginHarness.Text(Yours + "likeCount"));

            run.Click(Yours + "likeButton");
            run.Until(() => LoginHarness.Text(Yours + "likeCount") == "1", "the like");
            run.Click(Yours + "followButton");
            run.Until(() => LoginHarness.Text(Yours + "followCount") == "1", "the follow");
            Assert.Contains(run.server.house.id, FindAccount().follows);
            // The like's notice ends first; the follow's, shown after it, still shows.
            run.Until(() => !LoginHarness.Says("+1"), "the like's notice to end");
            Assert.True(LoginHarness.Says("关注成功"));
            run.Click(Yours + "OnClickConfirm");

            // The follow list now holds Evvi, followed both ways; its profile shows the like and the follow.
            run.Click(Social + "followToggle");
            run.Until(() => LoginHarness.Text(Social + "slotLayout/SocialFriendSlot(Clone)/nickName") == "Evvi", "Evvi among the follows");
            run.Click(Social + "slotLayout/SocialFriendSlot(Clone)/avatar");
            run.Until(() => LoginHarness.Text(Yours + "nickName") == "Evvi", "Evvi's profile again");
            Assert.False(LoginHarness.Interactable(Yours + "likeButton"));
            Assert.Equal("followedSprite", LoginHarness.Find(Yours + "followButton").GetComponent<Image>().sprite.name);

            run.Click(Yours + "followButton");
            run.Until(() => LoginHarness.Text(Yours + "followCount") == "0", "the unfollow");
            Assert.DoesNotContain(run.server.house.id, FindAccount().follows);

            // The like's, follow's and unfollow's loadings (timed) have ended; a message box shown now keeps the mask
            // past the last one's time, until it is answered.
            Muhammad.Instance.MessageBoxLite("你被房主踢出房间");
            var frontier = (Muhammad.Frontier)typeof(Muhammad).GetField("_frontier", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Muhammad.Instance);
            run.Until(() => frontier.life.timer == float.MinValue, "the timed mask's end");
            Assert.True(LoginHarness.Shown("Muhammad/_frontier/mask") && LoginHarness.Shown("Muhammad/_messageBox/okay"));
            run.Click("Muhammad/_messageBox/okay");
            Assert.False(LoginHarness.Shown("Muhammad/_messageBox/okay"));
        }

        /// Clicks the tabs in one frame, each before the list of the one before it comes.
        static void Switch(params string[] tabs)
        {
            foreach (var tab in tabs) UnityPlayer.Commands.Run("click " + Social + tab);
        }

        [Fact]
        public void AListThatComesAfterItsTabWasLeftIsNotShown()
        {
            run.EnterLobby("Alice");
            run.Click(Top + "OnClickFriend");
            run.Until(() => LoginHarness.Find(Social + "followToggle").GetComponent<Toggle>().isOn, "the follow list");
            // Alice follows no one: the follower list (Evvi) that comes after the switch back is not shown.
            Switch("followerToggle", "followToggle");
            run.Until(() => !LoginHarness.Shown("Muhammad/_frontier/mask"), "both lists");
            Assert.False(LoginHarness.Shown(Social + "slotLayout/SocialFriendSlot(Clone)"));
            Assert.True(LoginHarness.Find(Social + "followToggle").GetComponent<Toggle>().isOn);

            // The follow list that comes after the switch back to the followers turns its tab on no more, and the
            // first follower list is replaced by the second.
            Switch("followerToggle", "followToggle", "followerToggle");
            run.Until(() => !LoginHarness.Shown("Muhammad/_frontier/mask"), "the lists");
            Assert.Equal("Evvi", LoginHarness.Text(Social + "slotLayout/SocialFriendSlot(Clone)/nickName"));
            Assert.True(LoginHarness.Find(Social + "followerToggle").GetComponent<Toggle>().isOn);
        }

        EvviDor.Stubs.Account FindAccount()
        {
            var info = run.Ask(EMsgType.MsgPlayerOtherInfo, new PlayerOtherInfoReq { PlayerId = Models.player.id }, PlayerOtherInfoRes.Parser);
            Assert.Equal(PlayerOtherInfoRes.Types.EResult.Succeed, info.Result);
            return run.server.Account(Models.player.id);
        }

        [Fact]
        public void OwnProfileIsEditedAndShowsTheEditWhenOpenedAgain()
        {
            run.EnterLobby("Alice");
            run.Click(Lobby + "OnClickCharacter");
            run.Until(() => LoginHarness.Text(Mine + "nickName") == "Alice", "the own profile");

            run.Type(Mine + "signature", "Hi there");
            // The gender dropdown opened, and its third option (女) picked.
            run.Click(Mine + "gender");
            run.Click(Mine + "gender/Dropdown List/Item 2: 女");
            run.Click(Mine + "OnClickEditConfirm");
            run.Until(() => !LoginHarness.Shown(Mine + "nickName"), "the edit's reply");
            Assert.Equal("Hi there", run.server.Account(Models.player.id).signature);
            Assert.Equal(2, run.server.Account(Models.player.id).gender);

            run.Click(Lobby + "OnClickCharacter");
            run.Until(() => LoginHarness.Shown(Mine + "signature") && LoginHarness.Input(Mine + "signature") == "Hi there", "the edited profile");
            var gender = LoginHarness.Find(Mine + "gender").GetComponent<Dropdown>();
            Assert.Equal("女", gender.options[gender.value].text);
        }

        [Fact]
        public void DoodleLoadoutIsSavedAndShownWhenOpenedAgain()
        {
            run.EnterLobby("Alice");
            run.Click(Lobby + "OnClickDoodle");
            // The cells have one name; the third is named for the click.
            var cells = UnityEngine.Object.FindObjectsOfType<PlayerDoodleUiew>().Single().emojiBrowserGrid.transform;
            Assert.Equal(6, cells.childCount);
            cells.GetChild(2).name = "third";
            run.Click(Doodle + "emojiSlot2");
            run.Click(Doodle + "emojiBrowserGrid/third");
            run.Until(() => run.server.Account(Models.player.id).emojis.Count == 1, "the saved loadout");
            Assert.Equal(3, run.server.Account(Models.player.id).emojis[2]);
            run.Until(() => LoginHarness.Find(Doodle + "emojiSlot2/Emoji").GetComponent<Image>().sprite?.name == "emoji_003", "the slot's emoji");

            run.Click(Doodle + "Closing");
            run.Click(Lobby + "OnClickDoodle");
            run.Until(() => LoginHarness.Find(Doodle + "emojiSlot2/Emoji")?.GetComponent<Image>().sprite?.name == "emoji_003", "the loadout read again");
        }

        [Fact]
        public void LobbyTutorialShowsOnce()
        {
            run.EnterLobby("Alice");
            Assert.True(LoginHarness.Shown(Lobby + "LobbyTutorial(Clone)"));

            var first = UnityEngine.Object.FindObjectOfType<LobbyUiew>();
            SceneManager.LoadScene("Lobby");
            run.Until(() => !first && LoginHarness.Shown(Lobby + "nickName"), "the lobby again");
            Assert.False(LoginHarness.Shown(Lobby + "LobbyTutorial(Clone)"));
        }

        [Fact]
        public void TheGmPanelSendsACommandAndShowsItsAnswer()
        {
            run.Listen();
            run.EnterLobby("Alice");
            run.Type("TestPM/PmCmdIpf", "level 7");
            run.Click("TestPM/SendBtn");
            // The level, not the gold, which the lobby's own claim of the welcome mail's prize also changes, before or
            // after the command.
            run.Until(() => run.server.Account(Models.player.id).level == 7 && run.Printed("PM命令成功") > 0, "the command's answer");
        }

        [Fact]
        public void MailPrizeIsClaimedAndTheMailAndFriendModelsAreFilled()
        {
            run.EnterLobby("Alice");
            var account = run.server.Account(Models.player.id);
            var mail = account.mails.Single();
            // The lobby's mail list offers the welcome mail's prize, whose claim the panel sends at once.
            run.Until(() => LoginHarness.Text("GetPrizePanel(Clone)/ItemIcon0/CntText") == "100", "the prize shown");
            Assert.Equal("gold", LoginHarness.Text("GetPrizePanel(Clone)/ItemIcon0/ItemName"));
            Assert.True(mail.Awarded);
            Assert.Equal(100, account.gold);
            Assert.True(MailListModel.Instance.SysMailDic[mail.MailId].Awarded);
            // A message over the prize goes with its OK, and the prize shows again.
            UnityEngine.Object.FindObjectOfType<GameController>().MessageBox("?");
            run.Click("MessagePanel(Clone)/OkBtn");
            Assert.Equal(UIState.Display, UnityEngine.Object.FindObjectOfType<GetPrizePanel>().uiewState);
            run.Click("GetPrizePanel(Clone)/OkBtn");
            Assert.False(LoginHarness.Shown("GetPrizePanel(Clone)/OkBtn"));

            // Evvi follows every new account: once followed back, it is a friend.
            OpenEvviFromFollowers();
            run.Click(Yours + "followButton");
            run.Until(() => LoginHarness.Text(Yours + "followCount") == "1", "the follow");
            var first = UnityEngine.Object.FindObjectOfType<LobbyUiew>();
            SceneManager.LoadScene("Lobby");
            run.Until(() => !first && FriendModel.Instance.GameFriList.ContainsKey(run.server.house.id), "the friend list");
        }
    }
}
