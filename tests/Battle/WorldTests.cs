using System;
using System.Linq;
using EvviDor.Client;
using EvviDor.Stubs.Battle;
using EvviDor.UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;

namespace EvviDor.Tests
{
    /// The battle's world as a user runs it (items, beans, bushes, emoji, the chat barrage, the tower, talents):
    /// straight into battle against the battle server stand-in, as BattleTests, with another player on the wire.
    public class WorldTests : BattleRun
    {
        /// Reads the other player's frames until one of that type passes the test.
        static void Sees(OtherClient other, short type, Func<NetworkReader, bool> test)
        {
            for (var frame = other.Read(); ; frame = other.Read())
                if (frame.type == type && test(new NetworkReader(frame.body)))
                    return;
        }

        /// Clicks the GM panel's button of that command.
        static void Gm(string command)
        {
            var grid = UnityEngine.Object.FindObjectOfType<GoldenFinger>().grid.transform;
            int nth = Enumerable.Range(0, grid.childCount).Single(i => grid.GetChild(i).GetComponentInChildren<UnityEngine.UI.Text>().text == command) + 1;
            Typed("click GoldenFinger/grid/button(Clone)#" + nth);
        }

        /// Whether the beans shown are the server's.
        bool SameBeans()
        {
            short[] server = null;
            OnLoop(() => server = battleServer.battle.beans.Select(b => b.id).ToArray());
            var shown = UnityEngine.Object.FindObjectsOfType<EvviDor.Client.Bean>().Select(b => b.id);
            return server.Length > 0 && shown.OrderBy(i => i).SequenceEqual(server.OrderBy(i => i));
        }

        [Fact]
        public void BeansShowAreSuckedForTheScoreAndPopOutOfLostHitPoints()
        {
            Join();
            // The map's beans come queued: ten of them grow each frame, until the last few.
            int Shown() => UnityEngine.Object.FindObjectsOfType<EvviDor.Client.Bean>().Length;
            run.Until(() => Shown() > 0, "the first beans", 5);
            var grown = new System.Collections.Generic.List<int> { Shown() };
            for (int shown = grown[0]; grown[^1] > 0; shown += grown[^1])
            {
                Host.Frame();
                grown.Add(Shown() - shown);
            }
            Assert.All(grown.SkipLast(2), frame => Assert.Equal(10, frame));
            run.Until(SameBeans, "the map's beans", 5);
            Another();
            // Walking right into a bean sucks it to the character; the hit points, the score, grow by it.
            Typed("key D down");
            run.Until(() => Player.local.hitpoint > 100, "a bean sucked", 10);
            Typed("key D up");
            run.Until(() => LoginHarness.Says(Player.local.hitpoint.ToString()), "the score", 5);
            int netId = Player.local.identity.netId;
            Sees(other, EvviDor.Shared.Type.Msg.SuckBeans, r => r.ReadInt16() > 0 && r.ReadPackedUInt32() == netId);
            // The GM panel's Suicide: the hit points lost pop out as beans round the character; the oldest beans go.
            int before = UnityEngine.Object.FindObjectsOfType<EvviDor.Client.Bean>().Max(b => b.id);
            Gm("Suicide");
            run.Until(() => Player.local.hitpoint == 0 && SameBeans(), "the popcorn", 5);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<EvviDor.Client.Bean>(), b => b.id > before);
        }

        [Fact]
        public void AnotherPlayerInABushIsHiddenAndShownAgainWhenOut()
        {
            Join();
            var them = Another();
            // Up from (2, 3.5) into the bush round (2, 6): hidden from this hostile player; back down, out, shown.
            for (int i = 0; i < 4; i++) other.Move(0, 100, i * 0.2f);
            run.Until(() => them.bodyAlpha.value == 0, "the other player hidden", 10);
            for (int i = 4; i < 8; i++) other.Move(0, -100, i * 0.2f);
            run.Until(() => them.bodyAlpha.value == 1, "the other player shown", 10);
        }

        [Fact]
        public void AHostilePlayerInTheSameBushIsSeenAtHalfAlphaAndItsLeavingLeavesTheOwnCharacterSo()
        {
            Join();
            var them = Another();
            // Up-left into the bush round (2, 6), then the other player up into it too: both at half alpha, and so they stay.
            var at = LoginHarness.Find("PadUiew(Clone)/MoveJoystick").GetComponent<MoveJoystick>().Pad.position;
            Typed($"drag PadUiew(Clone)/MoveJoystick {at.x - 30} {at.y + 90}");
            run.Until(() => Player.local.bodyAlpha.value == 0.5f, "the own character in the bush", 10);
            Typed("drag PadUiew(Clone)/MoveJoystick up");
            for (int i = 0; i < 4; i++) other.Move(0, 100, i * 0.2f);
            run.Until(() => them.bodyAlpha.value == 0.5f, "the other player in the bush", 10);
            var clock = System.Diagnostics.Stopwatch.StartNew();
            run.Until(() => clock.Elapsed.TotalSeconds > 0.5, "half a second in the bush");
            Assert.Equal((0.5f, 0.5f), (Player.local.bodyAlpha.value, them.bodyAlpha.value));
            // The other player back down, out: shown, and the own character still at half alpha.
            for (int i = 4; i < 8; i++) other.Move(0, -100, i * 0.2f);
            run.Until(() => them.bodyAlpha.value == 1, "the other player shown", 10);
            Assert.Equal(0.5f, Player.local.bodyAlpha.value);
            // The own character out, the other player in again (hidden), then the own character in: it sees them.
            Typed($"drag PadUiew(Clone)/MoveJoystick {at.x + 30} {at.y - 90}");
            run.Until(() => Player.local.bodyAlpha.value == 1, "the own character out of the bush", 10);
            Typed("drag PadUiew(Clone)/MoveJoystick up");
            for (int i = 8; i < 12; i++) other.Move(0, 100, i * 0.2f);
            run.Until(() => them.bodyAlpha.value == 0, "the other player hidden in the bush", 10);
            Typed($"drag PadUiew(Clone)/MoveJoystick {at.x - 30} {at.y + 90}");
            run.Until(() => Player.local.bodyAlpha.value == 0.5f, "the own character in the bush again", 10);
            Typed("drag PadUiew(Clone)/MoveJoystick up");
            run.Until(() => them.bodyAlpha.value == 0.5f, "the other player seen in the bush", 10);
        }

        [Fact]
        public void ThePaintButtonPaintsTheSelectedDoodleForEveryPlayer()
        {
            Join();
            Another();
            var pallete = BaseUiew<PadUiew>.current.paintPallete;
            run.Until(() => pallete.selectors[0].data != null, "the doodles in the pallete", 5);
            Typed("click PadUiew(Clone)/paintPallete/paintButton");
            run.Until(() => UnityEngine.Object.FindObjectsOfType<Graffiti>().Length == 1, "the doodle on the map", 5);
            int netId = Player.local.identity.netId, emojiId = pallete.selectors[0].data.emojiId;
            Sees(other, Krowten.Core.Msg.Rpc, r => r.ReadPackedUInt32() == netId && r.ReadPackedUInt32() == PrefabTable.Emoji && r.ReadPackedUInt32() == 2 && r.ReadInt32() == emojiId);
        }

        [Fact]
        public void ThePaintButtonDraggedOntoADoodleOfItsBoardPicksAndPaintsIt()
        {
            Join();
            Another();
            var pallete = BaseUiew<PadUiew>.current.paintPallete;
            run.Until(() => pallete.selectors[2].data != null, "the doodles in the pallete", 5);
            // Dragged, the paint button opens the board; let go over its third doodle, it paints that one.
            const string Paint = "PadUiew(Clone)/paintPallete/paintButton";
            Typed($"drag {Paint} {Paint}");
            Typed($"drag {Paint} PadUiew(Clone)/paintPallete/paintBoard/selector2");
            Typed($"drag {Paint} up");
            run.Until(() => UnityEngine.Object.FindObjectsOfType<Graffiti>().Length == 1, "the doodle on the map", 5);
            int netId = Player.local.identity.netId, emojiId = pallete.selectors[2].data.emojiId;
            Sees(other, Krowten.Core.Msg.Rpc, r => r.ReadPackedUInt32() == netId && r.ReadPackedUInt32() == PrefabTable.Emoji && r.ReadPackedUInt32() == 2 && r.ReadInt32() == emojiId);
        }

        [Fact]
        public void AChatLineSentFromThePadScrollsAcrossEveryScreen()
        {
            Join();
            Another();
            Typed("type PadUiew(Clone)/bullshitInput 你好");
            Typed("click PadUiew(Clone)/sendBullshit");
            run.Until(() => LoginHarness.Says("你好"), "the line on the screen", 5);
            Sees(other, Krowten.Core.Msg.Spawn, r => r.ReadPackedUInt32() == Battle.BullshitPrefabId);
        }

        [Fact]
        public void APlayerHoldingTheTowerAloneTakesItAndItCoolsDown()
        {
            Join();
            Another();
            var tower = UnityEngine.Object.FindObjectOfType<Tower>();
            Assert.True(tower.ready);
            // Its cooldown shown longer than the server's (5 s): ready again, its capture bar starts anew all the same.
            tower.CdDuration = 7;
            // Down from (2, 3.5) onto the tower at (2, 1), alone there: taken after its hold time.
            for (int i = 0; i < 4; i++) other.Move(0, -100, i * 0.2f);
            run.Until(() => !tower.ready && tower.ProgressText.text == "冷却中", "the tower cooling down", 10);
            run.Until(() => tower.ready, "the tower ready again", 10);
            Assert.True(tower.ProgressBar.fillAmount < 0.1f);
            // This player walks left from (4, 0) onto the tower too: its circle stops nobody.
            Typed("key A down");
            run.Until(() => Player.local.transform.position.x < 2.5f, "the own character on the tower", 10);
            Typed("key A up");
        }

        [Fact]
        public void TheTowersCaptureBarShowsWhileThePlayerIsOnItAlone()
        {
            Join();
            Assert.False(LoginHarness.Shown("Tower/ProgressBar"));
            // Left from (4, 0) onto the tower at (2, 1): its trigger tells of the player, alone there.
            Typed("key A down");
            run.Until(() => LoginHarness.Shown("Tower/ProgressBar"), "the capture bar", 10);
            Typed("key A up");
        }

        [Fact]
        public void TheTalentPointOffersTalentsOnTheBarAndThePressedOneIsTaken()
        {
            Join();
            Another();
            run.Until(() => LoginHarness.Shown("PadUiew(Clone)/TalentBar/TalentGrid"), "the talents offered", 5);
            Assert.True(LoginHarness.Says("额外获得1.5射程"));
            // The bar pressed on its first talent: the choice goes to the server, which gives the talent to everybody.
            Typed("click PadUiew(Clone)/TalentBar");
            Assert.False(LoginHarness.Shown("PadUiew(Clone)/TalentBar/TalentGrid"));
            var taken = (System.Collections.IList)typeof(TalentMonitor).GetField("_talents", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(Player.local.GetComponentInChildren<TalentMonitor>());
            run.Until(() => taken.Count == 1, "the talent taken", 5);
            int netId = Player.local.identity.netId;
            Sees(other, Krowten.Core.Msg.Rpc, r => r.ReadPackedUInt32() == netId && r.ReadPackedUInt32() == PrefabTable.Talent
                && r.ReadPackedUInt32() == EvviDor.Shared.Type.RpcCode.SelectTalent && Krowten.Core.Extension.Deserialize<int>(r.ReadBytesAndSize()) == 1);
        }

        [Fact]
        public void TakingTheHitPointTalentAddsItsHitPoints()
        {
            Join();
            Another();
            run.Until(() => LoginHarness.Text("PadUiew(Clone)/TalentBar/TalentGrid/talent1/text") == "额外增加200点生命值", "the talents offered", 5);
            int hitpoint = Player.local.hitpoint, max = Player.local.maxHitpoint;
            Typed("click PadUiew(Clone)/TalentBar/TalentGrid/talent1");
            run.Until(() => Player.local.hitpoint == hitpoint + 200 && Player.local.maxHitpoint == max + 200, "the talent's hit points", 5);
        }

        [Fact]
        public void TheMinimapShowsEveryPlayersIconAndMarksACratesSpawn()
        {
            Join();
            Another();
            run.Until(() => LoginHarness.Find("MiniMapUiew(Clone)/iconRoot")?.transform.childCount == 2, "an icon for each player", 5);
            Typed("type GoldenFinger/input 1");
            Gm("CreateItem");
            // Any crate's mark: the battle's own crate timer may spawn one beside the GM panel's.
            run.Until(() => UnityEngine.Object.FindObjectsOfType<GameObject>().Any(go => go.name == "itemBlast(Clone)" && go.transform.parent.name == "mapRect"), "the crate's mark", 5);
        }

        [Fact]
        public void AnItemCrateFromTheGmPanelIsPickedAndTheItemUsedWithItsStick()
        {
            Join();
            Another();
            // The GM panel's CreateItem with item 1 (Blink): a crate at the player's feet, picked into slot 0.
            Typed("type GoldenFinger/input 1");
            Gm("CreateItem");
            var slot = Player.local.GetComponent<ItemComponent>().FindSlotOfIndex(0);
            run.Until(() => slot.HasItem(), "the item in slot 0", 5);
            Assert.IsType<ItemBlink>(slot.behaviour);
            Assert.Equal("2", BaseUiew<PadUiew>.current.itemJoystick1.PropCount.text);
            // Aimed right with the item stick and let go: the server blinks the player and the client plays the item.
            var start = Player.local.transform.position.x;
            var stick = BaseUiew<PadUiew>.current.itemJoystick1;
            var at = stick.Pad.position;
            Typed($"drag PadUiew(Clone)/itemJoystick1 {at.x + 100} {at.y}");
            run.Until(() => true, "a frame");
            Typed("drag PadUiew(Clone)/itemJoystick1 up");
            run.Until(() => slot.quantity == 1, "one use less", 5);
            Assert.Equal("1", stick.PropCount.text);
            run.Until(() => Player.local.transform.position.x > start + 2, "the blink", 5);
            // The other player is told of the use: Player RPC 5 for slot 0 of the player's character.
            int netId = Player.local.identity.netId;
            Sees(other, Krowten.Core.Msg.Rpc, r => r.ReadPackedUInt32() == netId && r.ReadPackedUInt32() == PrefabTable.Player && r.ReadPackedUInt32() == 5 && r.ReadByte() == 0);
        }

        [Fact]
        public void TheColossusMakesTheCharacterTwiceItsSizeForItsTimeThenItsSizeAgain()
        {
            Join();
            Typed("type GoldenFinger/input 3");
            Gm("CreateItem");
            run.Until(() => Player.local.GetComponent<ItemComponent>().FindSlotOfIndex(0).HasItem(), "the colossus", 5);
            Aim("itemJoystick1", Vector2.right);
            // Its size exactly, not within Vector3's tolerance.
            bool Sized(float size) => Player.local.transform.localScale.x == size && Player.local.transform.localScale.y == size;
            run.Until(() => Sized(2), "the character twice its size", 5);
            run.Until(() => Sized(1), "the character its size again", 10);
        }

        [Fact]
        public void TheCatLoverThrowsACatAlongTheAimAndTheHookPullsThePlayerAimedAt()
        {
            Join();
            var them = Another();
            // The GM panel's CreateItem with items 9 (CatLover) and 10 (CaptainHook): picked into slots 0 and 1.
            var items = Player.local.GetComponent<ItemComponent>();
            foreach (var id in new[] { 9, 10 })
            {
                Typed($"type GoldenFinger/input {id}");
                Gm("CreateItem");
                run.Until(() => items.FindSlotOfIndex(id - 9).HasItem(), "item " + id, 5);
            }
            // Item stick 1 aimed right and let go: the cat lands as far as its flight along the aim, with its range.
            var start = Player.local.transform.position;
            Aim("itemJoystick1", Vector2.right);
            run.Until(() => UnityEngine.Object.FindObjectOfType<Pussy>()?.transform.position.x >= start.x + 5.9f
                && UnityEngine.Object.FindObjectOfType<TexasRanger>() != null, "the cat landed", 5);
            // Item stick 2 aimed at the other player: the hook catches them and pulls them before the character.
            int hook = items.FindSlotOfIndex(1).item.identity.netId;
            Aim("itemJoystick2", them.transform.position - start);
            run.Until(() => Vector2.Distance(them.transform.position, start) < 1.5f, "them pulled", 5);
            Sees(other, Krowten.Core.Msg.Rpc, r => r.ReadPackedUInt32() == hook && r.ReadPackedUInt32() == 0 && r.ReadPackedUInt32() == 1 && r.ReadPackedUInt32() == other.netId);
        }

        [Fact]
        public void TheCatThrownAtAnotherPlayerShowsItsShadowAllItsFlightAndLinksThemWhenLanded()
        {
            Join();
            var them = Another();
            // Right from (4, 0) by 1.5: about 4.9 from the other player, within the cat's range (2) of where it lands, 6
            // along the aim.
            Typed("key D down");
            run.Until(() => Player.local.transform.position.x > 5.5f, "the own character moved", 10);
            Typed("key D up");
            Typed("type GoldenFinger/input 9");
            Gm("CreateItem");
            run.Until(() => Player.local.GetComponent<ItemComponent>().FindSlotOfIndex(0).HasItem(), "the cat lover", 5);
            var start = Player.local.transform.position;
            Aim("itemJoystick1", them.transform.position - start);
            // Half way, its shadow still grows where it lands; landed, a line links the other player to it.
            run.Until(() => Vector2.Distance(UnityEngine.Object.FindObjectOfType<Pussy>()?.transform.position ?? start, start) > 3, "the cat half way", 5);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<LandShadow>(), shadow => shadow.transform.parent == null);
            run.Until(() => LoginHarness.Find("Pussy(Clone)/link(Clone)") != null, "the cat's link", 5);
        }

        /// Drags an item stick of the pad that way and lets it go.
        void Aim(string stick, Vector2 dir)
        {
            var at = LoginHarness.Find("PadUiew(Clone)/" + stick).GetComponent<BaseJoystick>().Pad.position;
            dir = dir.normalized * 100;
            Typed($"drag PadUiew(Clone)/{stick} {at.x + dir.x} {at.y + dir.y}");
            run.Until(() => true, "a frame");
            Typed($"drag PadUiew(Clone)/{stick} up");
        }
    }
}
