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
                ("login/ClickLogout", typeof(Button), "onClick", "ClickLogout", false),
                ("login/ClickRegister", typeof(Button), "onClick", "ClickRegister", false),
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
            Apply(root);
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
