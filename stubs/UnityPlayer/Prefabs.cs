// The prefab table of the player: what the game's prefab files hold that the code needs and a placeholder prefab
// (see the Resources stand-in) cannot tell from its type: a screen's Canvas, nested objects and start states, and
// the events wired in the inspector. Also the prefabs that the battle spawns by prefab id (the battle issue).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EvviDor.UI;

namespace UnityPlayer
{
    static class Prefabs
    {
        /// Events wired in the inspector, by component type: the widget (a path under the component's object; made,
        /// of the widget type, where the placeholder has none), its event, the component's method, and whether the
        /// call passes the widget's own Transform.
        static readonly Dictionary<Type, (string path, Type widget, string evt, string method, bool self)[]> wired =
            new Dictionary<Type, (string, Type, string, string, bool)[]>
        {
            [typeof(LoginUiew)] = new[]
            {
                ("loginButton", typeof(Button), "onClick", "OnLoginBtnClicked", false),
                ("mobileInput", typeof(InputField), "onEndEdit", "OnMobileIpfEndEdit", false),
                ("smsVerify/button", typeof(Button), "onClick", "OnVerifyCodeBtnClicked", false),
                ("smsVerify/input", typeof(InputField), "onEndEdit", "OnVerifyCodeIpfEndEdit", false),
                ("login/ClickReset", typeof(Button), "onClick", "ClickReset", false),
                ("login/ClickRegister", typeof(Button), "onClick", "ClickRegister", false),
                ("server/ClickLogout", typeof(Button), "onClick", "ClickLogout", false),
            },
            [typeof(SelectServerPanel)] = new[]
            {
                ("startGame/OpenServerSelector", typeof(Button), "onClick", "OpenServerSelector", false),
                ("startGame/ClickEnterGame", typeof(Button), "onClick", "ClickEnterGame", false),
                ("severSelector/OnSelectAllServer", typeof(Toggle), "onValueChanged", "OnSelectAllServer", false),
                ("severSelector/OnSelectRecentServer", typeof(Toggle), "onValueChanged", "OnSelectRecentServer", false),
                ("severSelector/ServerSelected", typeof(Button), "onClick", "ServerSelected", false),
                ("btnServer", typeof(Button), "onClick", "ClickServerButton", true),
            },
            [typeof(NickNameUiew)] = new[]
            {
                ("nameInput", typeof(InputField), "onValueChanged", "OnNameInputChange", false),
                ("confirmButton", typeof(Button), "onClick", "ClickNameConfirm", false),
                ("RandomName", typeof(Button), "onClick", "RandomName", false),
                ("ClearNameInput", typeof(Button), "onClick", "ClearNameInput", false),
            },
            [typeof(LobbyUiew)] = new[]
            {
                ("StartMatchMaking", typeof(Button), "onClick", "StartMatchMaking", false),
                ("OnClickCharacter", typeof(Button), "onClick", "OnClickCharacter", false),
                ("OnClickCollection", typeof(Button), "onClick", "OnClickCollection", false),
                ("collections/OnClickCollectionBack", typeof(Button), "onClick", "OnClickCollectionBack", false),
                ("OnClickDoodle", typeof(Button), "onClick", "OnClickDoodle", false),
                ("OnClickQuest", typeof(Button), "onClick", "OnClickQuest", false),
                ("OnClickBackpack", typeof(Button), "onClick", "OnClickBackpack", false),
            },
            [typeof(PlayerTopUiew)] = new[]
            {
                ("OnClickFriend", typeof(Button), "onClick", "OnClickFriend", false),
                ("OnClickSetting", typeof(Button), "onClick", "OnClickSetting", false),
            },
            [typeof(SettingUiew)] = new[]
            {
                ("bgmSlider", typeof(Slider), "onValueChanged", "OnSlideBgmVolume", false),
                ("volumeSlider", typeof(Slider), "onValueChanged", "OnSlideGlobalVolume", false),
                ("controlSlider", typeof(Slider), "onValueChanged", "OnSlideControl", false),
                ("lock1", typeof(Toggle), "onValueChanged", "OnLock1Change", false),
                ("lock2", typeof(Toggle), "onValueChanged", "OnLock2Change", false),
                ("Closing", typeof(Button), "onClick", "Closing", false),
            },
            [typeof(SocialUiew)] = new[]
            {
                ("followToggle", typeof(Toggle), "onValueChanged", "OnClickFollows", false),
                ("followerToggle", typeof(Toggle), "onValueChanged", "OnClickFollowers", false),
                ("Closing", typeof(Button), "onClick", "Closing", false),
            },
            [typeof(SocialFriendSlot)] = new[]
            {
                ("avatar", typeof(Button), "onClick", "OnClickAvatar", false),
            },
            [typeof(MyPersonalInfoUiew)] = new[]
            {
                ("provinceDrop", typeof(Dropdown), "onValueChanged", "OnSelectProvince", false),
                ("cityDrop", typeof(Dropdown), "onValueChanged", "OnSelectCity", false),
                ("ageDrop", typeof(Dropdown), "onValueChanged", "OnSelectAge", false),
                ("zodiacDrop", typeof(Dropdown), "onValueChanged", "OnSelectZodiac", false),
                ("gender", typeof(Dropdown), "onValueChanged", "OnSelectGender", false),
                ("signature", typeof(InputField), "onValueChanged", "OnSignatureChange", false),
                ("OnClickEditConfirm", typeof(Button), "onClick", "OnClickEditConfirm", false),
                ("OnClickConfirm", typeof(Button), "onClick", "OnClickConfirm", false),
            },
            [typeof(YourPersonalInfoUiew)] = new[]
            {
                ("likeButton", typeof(Button), "onClick", "OnClickLike", false),
                ("followButton", typeof(Button), "onClick", "OnClickFollow", false),
                ("OnClickConfirm", typeof(Button), "onClick", "OnClickConfirm", false),
            },
            [typeof(PlayerDoodleUiew)] = new[]
            {
                ("Closing", typeof(Button), "onClick", "Closing", false),
            },
            [typeof(StartMatchUiew)] = new[]
            {
                ("OnClickBackward", typeof(Button), "onClick", "OnClickBackward", false),
                ("roomConfig/matchButton", typeof(Button), "onClick", "OnClickMatch", false),
                ("roomConfig/readyButon", typeof(Button), "onClick", "OnClickReady", false),
                ("roomConfig/cancelReadyButton", typeof(Button), "onClick", "OnClickCancelReady", false),
                ("friendSlot1/btn_kick", typeof(Button), "onClick", "OnClickKick", false),
                ("friendSlot1/btn_invite", typeof(Button), "onClick", "OnClickInvite", false),
            },
            [typeof(MatchMakingUiew)] = new[]
            {
                ("cancelButton", typeof(Button), "onClick", "OnClickCancel", false),
            },
            [typeof(MessageBox)] = new[]
            {
                ("okay", typeof(Button), "onClick", "MissionComplete", false),
                ("cancel", typeof(Button), "onClick", "MissionComplete", false),
            },
            [typeof(Muhammad)] = new[]
            {
                ("_messageBox/okay", typeof(Button), "onClick", "OnCloseMessageBox", false),
                ("_messageBox/cancel", typeof(Button), "onClick", "OnCloseMessageBox", false),
            },
        };

        /// Sprite arrays, by component type: the field and as many sprites as the code indexes.
        static readonly Dictionary<Type, (string field, int count)[]> sprites = new Dictionary<Type, (string, int)[]>
        {
            [typeof(SelectServerPanel)] = new[] { ("sprStatus", 4) },
            [typeof(PlayerTopUiew)] = new[] { ("batteryStatus", 3) },
            [typeof(SocialFriendSlot)] = new[] { ("genders", 2), ("follows", 3) },
            [typeof(YourPersonalInfoUiew)] = new[] { ("genderIcon", 3) },
            [typeof(EvviDor.Client.BaseEmoji)] = new[] { ("sprites", 2) },
        };

        /// Dresses a placeholder prefab just made for the component type (Resources.prefabMade).
        public static void Dress(GameObject root, Type type)
        {
            // Every screen has its Canvas (UIManager sorts the screens by it).
            if (typeof(BaseUiew).IsAssignableFrom(type)) root.AddComponent<Canvas>();
            if (type == typeof(LoginUiew))
            {
                // The server choice sits under the login screen's server object, shown in its turn.
                var server = root.transform.Find("server").gameObject;
                server.SetActive(false);
                Resources.Fill(server.AddComponent<SelectServerPanel>());
            }
            // Templates that the screens instantiate are prefabs of their own in the game, not children of the screen.
            if (type == typeof(LobbyUiew))
            {
                var lobby = root.GetComponent<LobbyUiew>();
                lobby.tutorial = Detach(lobby.tutorial);
            }
            if (type == typeof(StartMatchUiew))
            {
                // The team room: the host's slot and three friend slots, each a root with the role icon, the ready mark,
                // the name and rank, the host mark and the kick button; the role toggle (a template beside its
                // clones, active: SpawnRoleSlots finds its label before activating a clone; all in one toggle group on
                // their parent) and the skin slot (a hidden template in the screen, as its clicks call the screen),
                // whose clicks call the screen with the toggle or slot.
                var room = root.GetComponent<StartMatchUiew>();
                var fields = typeof(StartMatchUiew);
                foreach (var name in new[] { "hostSlot", "friendSlot1", "friendSlot2", "friendSlot3" })
                    UnityEngine.Object.DestroyImmediate(root.transform.Find(name).gameObject);
                fields.GetField("hostSlot", Private).SetValue(room, new StartMatchUiew.HostSlot { root = Slot(root.transform, "hostSlot") });
                for (int i = 1; i <= 3; i++)
                {
                    // A friend slot has the invite button too.
                    var friend = Slot(root.transform, "friendSlot" + i);
                    Child(friend, "btn_invite").AddComponent<Button>();
                    fields.GetField("friendSlot" + i, Private).SetValue(room, new StartMatchUiew.FriendSlot { root = friend });
                }
                room.tutorial = Detach(room.tutorial);
                var roles = Child(root.transform, "roles").transform;
                room.roleToggle.transform.SetParent(roles, false);
                room.roleToggle.isOn = false;
                room.roleToggle.group = roles.gameObject.AddComponent<ToggleGroup>();
                Child(room.roleToggle.transform, "role_icon").AddComponent<Image>();
                Child(room.roleToggle.transform, "name").AddComponent<Text>();
                room.roleToggle.onValueChanged.AddPersistentListener(room, "OnSelectCharacter", room.roleToggle);
                room.roleToggle.onValueChanged.AddPersistentListener(room, "OnSelectCharacter");
                var skin = (Transform)fields.GetField("skinSlotPrefab", Private).GetValue(room);
                UnityEngine.Object.DestroyImmediate(skin.gameObject);
                var slot = Child(root.transform, "skinSlot");
                slot.SetActive(false);
                Child(Child(slot.transform, "mask").transform, "icon").AddComponent<Image>();
                Child(slot.transform, "selected").SetActive(false);
                Child(slot.transform, "unselect");
                Child(Child(slot.transform, "border").transform, "name").AddComponent<Text>();
                slot.AddComponent<Button>().onClick.AddPersistentListener(room, "OnClickSelectSkin", slot.transform);
                fields.GetField("skinSlotPrefab", Private).SetValue(room, slot.transform);
            }
            if (type == typeof(MatchMakingUiew))
            {
                // The avatar anchors, and the avatar cell (a prefab of its own) with its head image.
                var match = root.GetComponent<MatchMakingUiew>();
                for (int i = 0; i < MatchAnchors; i++) Child(match.cellsRoot, "anchor" + i);
                UnityEngine.Object.DestroyImmediate(match.playerCell.gameObject);
                var cell = new GameObject("playerCell");
                Host.MarkPrefab(cell);
                Child(Child(cell.transform, "Mask").transform, "Head").AddComponent<Image>();
                match.playerCell = cell.transform;
            }
            if (type == typeof(LoadBattleUiew))
            {
                // The friend cell template shows a name and an avatar.
                var load = root.GetComponent<LoadBattleUiew>();
                Child(load.friendCell, "NickName").AddComponent<Text>();
                Child(Child(load.friendCell, "Mask").transform, "Avatar").AddComponent<Image>();
                load.friendCell.gameObject.SetActive(false);
            }
            if (type == typeof(InviteFriendPanel))
            {
                var invite = root.GetComponent<InviteFriendPanel>();
                invite.InviteFriendBarPfb = Detach(invite.InviteFriendBarPfb);
            }
            if (type == typeof(SocialUiew))
            {
                var social = root.GetComponent<SocialUiew>();
                social.friendSlot = Detach(social.friendSlot);
            }
            if (type == typeof(PlayerDoodleUiew))
            {
                // A browser cell: its button, and the emoji's icon; and the doodle slots, each a toggle with its emoji,
                // which picks its slot (OnClickEmojiSlot with the slot's index).
                var doodle = root.GetComponent<PlayerDoodleUiew>();
                UnityEngine.Object.DestroyImmediate(doodle.emojiSelector);
                doodle.emojiSelector = new GameObject("emojiSelector");
                Host.MarkPrefab(doodle.emojiSelector);
                doodle.emojiSelector.AddComponent<Button>();
                Child(doodle.emojiSelector.transform, "Icon").AddComponent<Image>();
                doodle.emojiSlots = new PlayerDoodleUiew.EmojiSlot[DoodleSlots];
                for (int i = 0; i < DoodleSlots; i++)
                {
                    var slot = Child(root.transform, "emojiSlot" + i);
                    slot.AddComponent<Toggle>().isOn = false;
                    slot.GetComponent<Toggle>().onValueChanged.AddPersistentListener(doodle, "OnClickEmojiSlot", i);
                    Child(slot.transform, "Emoji").AddComponent<Image>();
                    doodle.emojiSlots[i] = new PlayerDoodleUiew.EmojiSlot { index = i, transform = slot.transform };
                }
            }
            if (type == typeof(GetPrizePanel))
            {
                // The prize items' icons, each with its name and count, hidden until a prize shows.
                var prize = root.GetComponent<GetPrizePanel>();
                prize.ItemIcons = new Image[PrizeIcons];
                for (int i = 0; i < PrizeIcons; i++)
                {
                    var icon = Child(root.transform, "ItemIcon" + i);
                    prize.ItemIcons[i] = icon.AddComponent<Image>();
                    Child(icon.transform, "ItemName").AddComponent<Text>();
                    Child(icon.transform, "CntText").AddComponent<Text>();
                    icon.SetActive(false);
                }
                if (!prize.OkBtn.GetComponent<RectTransform>()) prize.OkBtn.gameObject.AddComponent<RectTransform>();
            }
            BattlePrefabs.Dress(root, type);
            Apply(root);
        }

        const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

        /// The avatar anchors of the matchmaking screen.
        const int MatchAnchors = 8;

        /// A team room slot's root with the children that the slot looks up.
        static Transform Slot(Transform parent, string name)
        {
            var root = Child(parent, name).transform;
            var back = Child(root, "role_back").transform;
            Child(back, "role_icon").AddComponent<Image>();
            Child(back, "ready");
            var info = Child(Child(root, "user_info").transform, "name_rank").transform;
            Child(info, "nick_name").AddComponent<Text>();
            Child(info, "ranking").AddComponent<Text>();
            Child(root, "host_mark");
            Child(root, "btn_kick").AddComponent<Button>();
            return root;
        }

        /// The item icons of the prize panel.
        const int PrizeIcons = 3;

        /// The doodle slots of the loadout screen, as many as the master server keeps.
        const int DoodleSlots = 4;

        /// A prefab of its own in place of the template child that the placeholder made for the field.
        internal static T Detach<T>(T child) where T : Component
        {
            var root = new GameObject(child.GetType().Name);
            Host.MarkPrefab(root);
            var made = (T)root.AddComponent(child.GetType());
            Resources.Fill(made);
            UnityEngine.Object.DestroyImmediate(child.gameObject);
            Apply(root);
            return made;
        }

        /// Gives every component under root what the table holds for its type: its sprites, nested objects and
        /// wired events.
        public static void Apply(GameObject root)
        {
            foreach (var component in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (sprites.TryGetValue(component.GetType(), out var arrays))
                    foreach (var (field, count) in arrays)
                    {
                        var blanks = new Sprite[count];
                        for (int i = 0; i < count; i++) blanks[i] = Blank<Sprite>(field + "_" + i);
                        component.GetType().GetField(field).SetValue(component, blanks);
                    }
                if (component is SelectServerPanel panel)
                {
                    // A server button (the template, and the selected one) shows a name and a status icon.
                    foreach (var button in new[] { panel.btnServer.transform, panel.selected })
                    {
                        Child(button, "name").AddComponent<Text>();
                        Child(button, "status").AddComponent<Image>();
                    }
                    // The server grid sits in the selector, the selected server in the start panel.
                    panel.gridServer.transform.SetParent(panel.severSelector.transform, false);
                    panel.selected.SetParent(panel.startGame.transform, false);
                    panel.btnServer.gameObject.SetActive(false);
                    panel.severSelector.SetActive(false);
                }
                // The verify code button's label.
                if (component is RegisterPanel register) Child(register.VerifyCodeBtn.transform, "Text").AddComponent<Text>();
                // A hint is hidden until shown (HintText.isOn starts false).
                if (component is LoginUiew login) login.hintText.hint.gameObject.SetActive(false);
                if (component is NickNameUiew nickName) nickName.hintText.hint.gameObject.SetActive(false);
                if (component is LobbyTutorial lobbyTips)
                {
                    lobbyTips.selectRole = Tip(lobbyTips, lobbyTips.selectRole);
                    lobbyTips.startMatch = Tip(lobbyTips, lobbyTips.startMatch);
                }
                // The message box in its OK-only form (SingleBtnMsg, the one the panel config names): no cancel button,
                // and the OK button's label.
                if (component is MessagePanel box)
                {
                    UnityEngine.Object.DestroyImmediate(box.CancelBtn.gameObject);
                    box.CancelBtn = null;
                    Child(box.OkBtn.transform, "Text").AddComponent<Text>();
                }
                // The profiles read the province and city lists (Resources/UI/Uiew/PersonalInfo), and list the zodiac
                // signs and genders that the prefab's dropdowns hold.
                if (component is MyPersonalInfoUiew || component is YourPersonalInfoUiew)
                {
                    component.GetType().GetField("provJson").SetValue(component, Resources.Load<TextAsset>("UI/Uiew/PersonalInfo/province"));
                    component.GetType().GetField("cityJson").SetValue(component, Resources.Load<TextAsset>("UI/Uiew/PersonalInfo/city"));
                    var zodiac = (Dropdown)component.GetType().GetField("zodiacDrop").GetValue(component);
                    foreach (var sign in new[] { "白羊座", "金牛座", "双子座", "巨蟹座", "狮子座", "处女座", "天秤座", "天蝎座", "射手座", "摩羯座", "水瓶座", "双鱼座" })
                        zodiac.options.Add(new Dropdown.OptionData { text = sign });
                }
                if (component is MyPersonalInfoUiew mine)
                    foreach (var sex in new[] { "保密", "男", "女" })
                        mine.gender.options.Add(new Dropdown.OptionData { text = sex });
                // Tab and choice toggles start off, each pair in a toggle group on the screen; the screens turn on the
                // one that the saved setting or the list shown picks.
                if (component is SettingUiew setting)
                {
                    setting.lock1.isOn = setting.lock2.isOn = false;
                    setting.lock1.group = setting.lock2.group = setting.gameObject.AddComponent<ToggleGroup>();
                }
                if (component is SocialUiew social)
                {
                    social.followToggle.isOn = social.followerToggle.isOn = false;
                    social.followToggle.group = social.followerToggle.group = social.gameObject.AddComponent<ToggleGroup>();
                }
                // The follow button shows its state by its image's sprite.
                if (component is YourPersonalInfoUiew yours)
                {
                    yours.followButton.gameObject.AddComponent<Image>();
                    yours.followSprite = Blank<Sprite>("followSprite");
                    yours.followedSprite = Blank<Sprite>("followedSprite");
                }
                Wire(component);
            }
        }

        /// Wires the component's inspector events, as the table says.
        static void Wire(MonoBehaviour component)
        {
            if (!wired.TryGetValue(component.GetType(), out var calls)) return;
            foreach (var (path, widgetType, evt, method, self) in calls)
            {
                var at = component.transform.Find(path);
                if (at == null)
                {
                    int slash = path.LastIndexOf('/');
                    var parent = slash < 0 ? component.transform : component.transform.Find(path.Substring(0, slash));
                    at = Child(parent, path.Substring(slash + 1)).transform;
                }
                var widget = at.gameObject.GetComponent(widgetType);
                if (widget == null)
                {
                    widget = at.gameObject.AddComponent(widgetType);
                    if (widget is Toggle toggle) toggle.isOn = false;
                }
                dynamic unityEvent = widgetType.GetProperty(evt).GetValue(widget);
                unityEvent.AddPersistentListener(component, method, self ? at : null);
            }
        }

        /// A tutorial's tip as its prefab holds it: a blank image, tapped away by its click (the tutorial's
        /// OnClickElement with the tip).
        public static RectTransform Tip(TutorialController tutorial, Component tip)
        {
            var rect = tip.gameObject.AddComponent<RectTransform>();
            rect.gameObject.AddComponent<Image>().sprite = Blank<Sprite>(tip.name);
            var button = rect.GetComponent<Button>() ?? rect.gameObject.AddComponent<Button>();
            button.onClick.AddPersistentListener(tutorial, "OnClickElement", rect);
            return rect;
        }

        // The prefabs that the battle spawns by prefab id, with their NetBehaviour component ids, go here (the battle
        // issue): how BattleClient finds a spawn's prefab decides the shape of that table.

        static GameObject Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        static T Blank<T>(string name) where T : UnityEngine.Object
        {
            var blank = (T)Activator.CreateInstance(typeof(T), true);
            blank.name = name;
            return blank;
        }
    }
}
