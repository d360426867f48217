using System;
using System.Linq;
using EvviDor.Shared.Config;
using EvviDor.Stubs;
using EvviDor.UI;
using Fennono;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace EvviDor.Tests
{
    /// The own profile, the prizes of the mails and the doodle loadout, for an account that the test prepares on the
    /// master server stand-in before the program logs in with its saved token.
    public class ProfileTests : IDisposable
    {
        const string Lobby = "LobbyUiew(Clone)/";
        const string Mine = "MyPersonalInfoUiew(Clone)/";
        const string Prize = "GetPrizePanel(Clone)/";
        const string Doodle = "PlayerDoodleUiew(Clone)/";

        readonly LoginHarness run = new LoginHarness();

        public void Dispose() => run.Dispose();

        /// Alice's account, made on the test's link and changed as given, then logged in by the program up to the lobby.
        Account StartAs(Action<Account> change)
        {
            var login = run.Guest("Alice");
            var account = run.server.Account(login.PlayerId);
            change(account);
            PlayerPrefs.SetString("LoginToken", login.Token);
            run.Start();
            run.Until(() => LoginHarness.Text("startGame/selected/name") == "1区", "the server offered");
            run.Click("startGame/ClickEnterGame");
            run.Until(() => LoginHarness.Text(Lobby + "nickName") == "Alice", "the lobby");
            return account;
        }

        [Fact]
        public void AProfileEditKeepsTheAvatar()
        {
            var account = StartAs(a => a.head = "avatar_002");
            run.Click(Lobby + "OnClickCharacter");
            run.Until(() => LoginHarness.Text(Mine + "nickName") == "Alice", "the own profile");
            run.Type(Mine + "signature", "Hi there");
            run.Click(Mine + "OnClickEditConfirm");
            run.Until(() => account.signature == "Hi there", "the edit");
            Assert.Equal("avatar_002", account.head);
        }

        [Fact]
        public void APrizeAfterALargerOneShowsOnlyItsOwnItems()
        {
            // The welcome mail with a second item, then a mail with one.
            StartAs(a =>
            {
                a.mails[0].Attachments.Add(new Attachment { AttachmentType = Attachment.Types.AttachmentType.Item, AttachmentData = "gem", Count = 5 });
                var next = run.server.welcomeMail.Clone();
                next.MailId = a.mails[0].MailId + 1000;
                next.Attachments[0].Count = 50;
                a.mails.Add(next);
            });
            run.Until(() => LoginHarness.Text(Prize + "ItemIcon1/CntText") == "5", "the first prize");
            run.Click(Prize + "OkBtn");
            run.Until(() => LoginHarness.Text(Prize + "ItemIcon0/CntText") == "50", "the second prize");
            Assert.False(LoginHarness.Shown(Prize + "ItemIcon1"));
        }

        [Fact]
        public void ADoodleSlotReplacingAnAnimatedEmojiShowsTheNewOne()
        {
            // The sixth emoji animated for this test (no shipped emoji is).
            var sixth = ConfigObject<EmojiConfig>.Find(6);
            var file = sixth.file;
            sixth.animation = true;
            sixth.file = "emoji_animated";
            try
            {
                StartAs(a => a.emojis[1] = 6);
                run.Click(Lobby + "OnClickDoodle");
                Sprite Shown() => LoginHarness.Find(Doodle + "emojiSlot1/Emoji").GetComponent<Image>().sprite;
                run.Until(() => Shown()?.name.StartsWith("sprites_") == true, "the animated emoji");
                var cells = UnityEngine.Object.FindObjectsOfType<PlayerDoodleUiew>().Single().emojiBrowserGrid.transform;
                cells.GetChild(0).name = "first";
                run.Click(Doodle + "emojiSlot1");
                run.Click(Doodle + "emojiBrowserGrid/first");
                run.Until(() => Shown().name == "emoji_001", "the new emoji");
                // Longer than the animation's frames (0.2 s), in the game's time.
                var shownAt = Time.time;
                run.Until(() => Time.time > shownAt + 0.5f, "half a second");
                Assert.Equal("emoji_001", Shown().name);
            }
            finally
            {
                sixth.animation = false;
                sixth.file = file;
            }
        }
    }
}
