/*
 * Room screen before a match, where the local player picks a role and a skin, sees the host slot
 * and a friend slot, then readies up as guest or starts matching as host. Awake looks up each
 * sub-slot's widgets, marks the view pooled, subscribes to room messages and server replies, and
 * builds one role toggle per enabled PlayerConfig. AsHost or AsGuest then sets the room up. A role
 * pick goes out through the two OnSelectCharacter overloads, and its reply fills a slot, sets the
 * player's role and respawns that role's skins. Ready, invite, kick and matching messages update
 * the slots, and CheckMatchable keeps the host's match button in step.
 */
namespace EvviDor.UI
{
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.UI;

    using EvviDor.Client;
    using EvviDor.Shared.Config;
    using EvviDor.Shared.Tool;
    using EvviDor.Model;

    public class StartMatchUiew : BaseUiew<StartMatchUiew>
    {
        public Toggle roleToggle;
        /// <summary>
        /// SpawnRoleSlots fills this with one entry per enabled PlayerConfig, in config order.
        /// </summary>
        public List<RoleSlot> roleSlots;

        // Tutorial
        public LobbyTutorial tutorial;

        [SerializeField]
        private HostSlot hostSlot;
        /// <summary>
        /// Only friendSlot1 takes part in the ready, kick, invite and match logic; the other two
        /// are only woken in Awake and reset in OnSpawn.
        /// </summary>
        [SerializeField]
        private FriendSlot friendSlot1, friendSlot2, friendSlot3;
        [SerializeField]
        private RoomConfig roomConfig;
        [SerializeField]
        private RectTransform _skinLayout;
        [SerializeField]
        private Transform skinSlotPrefab;
        [SerializeField]
        private ScrollRect skillScroll;

        /// <summary>
        /// Skin entries of the role the server last confirmed; SpawnSkinsOfCharacter rebuilds them.
        /// </summary>
        private List<SkinSlot> _skinSlots;
        private RoleSlot _selectedRole;
        private SkinSlot _selectedSkin;
        /// <summary>
        /// The Toggle overload of OnSelectCharacter sets this when the picked toggle differs from
        /// _selectedRole, and the bool overload reads it to decide whether to send.
        /// </summary>
        private bool _diffRole;

        protected override void Awake()
        {
            base.Awake();

            // The slot classes are plain serializable objects, not components, so Unity sends them
            // no Awake. Their widget lookups must run here before any Init, AddRole or AddPlayer
            // touches those widgets.
            hostSlot.Awake();
            friendSlot1.Awake();
            friendSlot2.Awake();
            friendSlot3.Awake();

            // Pooled view: the instance is reused, so OnSpawn, not Awake, resets per-room state;
            // UIManager runs it only when the view is made, so AsHost and AsGuest run it again when
            // the reused view enters a new room.
            uiewType.pool = true;
            uiewType.IsClearOther = true;

            _skinSlots = new List<SkinSlot>(10);

            // Message
            ReceiveMessage("InviteFriendSuccess", this.OnInviteFriendSuccess);
            ReceiveMessage("TeammateGameReady", this.OnFriendReady);
            ReceiveMessage("TeammateGameCancelReady", this.OnFriendReadyCanceled);
            ReceiveMessage("OutPlayerSuccess", this.OnKickPlayerSuccess);

            MasterClient.Register(Fennono.EMsgType.MsgStartOpponentBrd, new MsHandler(this, this.OnStartMatching));
            MasterClient.Register(Fennono.EMsgType.MsgCancelOpponent, new MsHandler(this, this.OnCancelMatching));
            MasterClient.Register(Fennono.EMsgType.MsgSelectRole, new MsHandler(this, this.OnSelectRoleRes));

            // Role toggles are built once per view instance; because the view is pooled, later
            // rooms reuse them.
            SpawnRoleSlots();
        }

        void Start()
        {
            tutorial.TryStart(transform);
        }

        bool IsHost()
        {
            // True when the host slot holds the local player, so the result depends on AsHost or
            // AsGuest having filled that slot.
            return hostSlot.IsHost();
        }

        void SelectDefaultRole(int index)
        {
            // This indexes roleSlots by list position, not by RoleSlot.index. With configs [A
            // disabled, B enabled], B sits at roleSlots[0] but has index 1.
            roleSlots[index].toggle.isOn = true;
        }

        void SpawnRoleSlots()
        {
            // Each enabled config gets a clone of the roleToggle template under the template's
            // parent; only the clones are activated here.
            var configs = ConfigObject<PlayerConfig>.configs;
            // The list is replaced, so any entries set in the Inspector are dropped.
            roleSlots = new List<RoleSlot>(configs.Length);
            for (int i = 0; i < configs.Length; i++)
            {
                var config = configs[i];
                if (config.enabled)
                {
                    Toggle newRole = Instantiate(roleToggle, roleToggle.transform.parent, false);
                    var icon = newRole.transform.FindOfName("role_icon").GetComponent<Image>();
                    icon.sprite = config.sprite;
                    newRole.GetComponentInChildren<Text>().text = config.Name;
                    newRole.gameObject.SetActive(true);

                    // index keeps the position in the config array, so it can differ from the
                    // slot's position in roleSlots.
                    roleSlots.Add(new RoleSlot() { config = config, toggle = newRole, index = i });
                }
            }
        }
        
        SkinSlot SpawnSkinsOfCharacter(int chtId)
        {
            SkinSlot defaultSkin = null;

            // The old skin entries are destroyed first, so only the skins of the newly confirmed
            // role remain.
            foreach(var skin in _skinSlots)
            {
                Destroy(skin.transform.gameObject);
            }
            _skinSlots.Clear();
            
            var configs = ConfigObject<SkinConfig>.configs;
            for (int i = 0, c = configs.Length; i < c; i++)
            {
                var config = configs[i];
                // Only free skins owned by this role are listed.
                if (config.owner == chtId && config.IsFree())
                {
                    var skinSlot = Instantiate(skinSlotPrefab, _skinLayout, false);
                    var slot = new SkinSlot(skinSlot);
                    slot.name.text = config.Name;
                    slot.icon.sprite = config.sprite;
                    slot.config = config;
                    skinSlot.gameObject.SetActive(true);

                    _skinSlots.Add(slot);

                    // If several listed skins are marked default, the last one in config order is
                    // returned; the result is null when none is.
                    if (config.isDefault)
                    {
                        defaultSkin = slot;
                    }
                }
            }

            return defaultSkin;
        }

        void SelectSkin(SkinSlot slot)
        {
            // Picking the current skin again does nothing. Otherwise the previous skin switches to
            // its unselected look before the new one is shown selected.
            if (_selectedSkin == slot)
            {
                return;
            }
            if (_selectedSkin != null)
            {
                _selectedSkin.Select(false);
            }
            _selectedSkin = slot;
            slot.Select(true);
        }

        RoleSlot FindRoleSlot(Toggle toggle)
        {
            // Linear search by reference; the result is null when the toggle belongs to no slot.
            for (int i = 0; i < roleSlots.Count; i++)
            {
                var ret = roleSlots[i];
                if (ret.toggle == toggle)
                {
                    return ret;
                }
            }
            return null;
        }

        SkinSlot FindSkinSlot(Transform slot)
        {
            for (int i = 0; i < _skinSlots.Count; i++)
            {
                var ret = _skinSlots[i];
                if (ret.transform == slot)
                {
                    return ret;
                }
            }
            return null;
        }

        void CheckMatchable()
        {
            // Match needs a selected role and a friend slot that is either empty or ready. For
            // example, a host alone with a role gets an active button, but a host with an unready
            // friend does not.
            roomConfig.matchButton.interactable = _selectedRole != null && friendSlot1.IsReady();
        }
        
        //events
        public void OnSelectCharacter(Toggle toggle)
        {
            // This overload only records the pick. _diffRole is reset first, so an unchanged pick
            // leaves the bool overload idle.
            _diffRole = false;
            var slot = FindRoleSlot(toggle);
            if (slot != _selectedRole)
            {
                _selectedRole = slot;
                _diffRole = true;
            }
        }

        public void OnSelectCharacter(bool value)
        {
            // This acts only on what the Toggle overload last recorded, so a change is sent only
            // if the Toggle overload ran first for the same click.
            if (!_diffRole)
            {
                return;
            }

            // A toggle turning off sends nothing; only the newly checked role is requested.
            if (value)
            {
                var config = _selectedRole.config;
                // Nothing is applied locally yet; OnSelectRoleRes applies the role when the server
                // replies.
                MasterClient.Send(Fennono.EMsgType.MsgSelectRole, new Fennono.SelectRoleReq() { RoleId = config.id });
            }
        }

        public void OnClickSelectSkin(Transform slot)
        {
            var skinSlot = FindSkinSlot(slot);
            if (skinSlot != null)
            {
                SelectSkin(skinSlot);
            }
        }

        public void OnClickBackward()
        {
            UIManager.instance.ShowUI<LobbyUiew>();
            UIManager.instance.HideUI<StartMatchUiew>();
        }

        public void OnClickMatch()
        {
            // OnStartMatching finishes this loading state, which is keyed by this view.
            Muhammad.Instance.StartLoading(this, 10f);

            // The role id comes from Models.player.roleConfig, which OnSelectRoleRes sets, and the
            // skin id comes from _selectedSkin.
            MasterClient.Send(Fennono.EMsgType.MsgMatchOpponent, new Fennono.MatchOpponentReq() {
                RoleId = Models.player.roleConfig.id,
                SkinId = _selectedSkin.config.id
            });
        }

        public void OnClickInvite()
        {
            OpenUIPanel(UIPanelName.InviteFriend);
        }
        
        public void OnClickReady()
        {
            // No ready without a role; _selectedRole is null after OnSpawn until a character is
            // picked.
            if (_selectedRole == null)
            {
                return;
            }
            var req = new Fennono.GameReadyReq() { RoleId = _selectedRole.config.id };
            MasterClient.Send(Fennono.EMsgType.MsgGameReady, req);
        }

        public void OnClickCancelReady()
        {
            var req = new Fennono.CancelGameReadyReq();
            MasterClient.Send(Fennono.EMsgType.MsgCancelGameReady, req);
        }

        public void OnClickKick()
        {
            // Nothing is sent when the friend slot is empty; otherwise the kick targets that
            // slot's player.
            if (!friendSlot1.HasFriend())
            {
                return;
            }

            var req = new Fennono.KickTeamPlayerReq() { PlayerId = friendSlot1.player.PlayerId };
            MasterClient.Send(Fennono.EMsgType.MsgKickTeamPlayer, req);
        }
        
        public override void OnSpawn()
        {
            // Every slot and button is set back to empty, and both selections are cleared, so a
            // new room starts with no role or skin.
            hostSlot.Init();
            roomConfig.Init();
            friendSlot1.Init();
            friendSlot2.Init();
            friendSlot3.Init();

            _selectedSkin = null;
            _selectedRole = null;
            // A guest who left while ready gets the roles back.
            RoleSlotToggle(true);
        }

        public void AsHost()
        {
            Muhammad.Instance.FinishLoading(this);

            // A view left from a room joined as guest (its friend slot holds this client) is reset;
            // a host's own room, left and entered again, is kept.
            if (friendSlot1.player != null && friendSlot1.player.PlayerId == Models.player.id)
            {
                OnSpawn();
            }

            // The local player goes into the host slot, and the empty friend slot shows invite.
            // CheckMatchable then sets the match button from the current role and friend.
            var player = new Fennono.FriendPlayer() {
                PlayerId = Models.player.id,
                Nick = Models.player.nickName
            };
            hostSlot.AddHost(player);
            roomConfig.AsHost();
            friendSlot1.AsHost();

            CheckMatchable();
        }

        public void AsGuest(Fennono.FriendPlayer player)
        {
            Muhammad.Instance.FinishLoading(this);

            // Two kinds of player arrive here: the local one, who goes into the friend slot with
            // the guest buttons, and another player, who is the room's host.
            if (Models.player.id == player.PlayerId)
            {
                // It's mine: a room joined as guest starts afresh, whatever the reused view showed.
                OnSpawn();
                roomConfig.AsGuest();
                friendSlot1.AddFriend(player);
            }
            else
            {
                hostSlot.AddHost(player);
                // The host's role icon is shown only when Find returns a config for its RoldId.
                var role = ConfigObject<PlayerConfig>.Find(player.RoldId);
                if (role)
                {
                    hostSlot.AddRole(role);
                }
            }
        }

        void OnFriendReady(object obj)
        {
            // Only friendSlot1 tracks readiness, so it is marked ready whichever player the
            // broadcast names.
            friendSlot1.Ready(true);
            var brd = (Fennono.GameReadyBrd)obj;
            // When the broadcast is about the local player, the role toggles lock and the ready
            // button turns into cancel ready. The host only rechecks the match button.
            if (Models.player.id == brd.PlayerId)
            {
                RoleSlotToggle(false);
                roomConfig.Ready(true);
            }
            if (IsHost())
            {
                CheckMatchable();
            }
        }

        void OnFriendReadyCanceled(object obj)
        {
            // This mirrors OnFriendReady: the friend slot loses its mark, the local guest gets the
            // roles and the ready button back, and the host rechecks match.
            friendSlot1.Ready(false);
            var brd = (Fennono.CancelGameReadyBrd)obj;
            if (Models.player.id == brd.PlayerId)
            {
                RoleSlotToggle(true);
                roomConfig.Ready(false);
            }
            if (IsHost())
            {
                CheckMatchable();
            }
        }

        void OnKickPlayerSuccess(object obj)
        {
            // The slot is emptied on every client. On the host it then shows invite again, and
            // with no friend IsReady turns true for CheckMatchable.
            friendSlot1.ClearFriend();
            if (IsHost())
            {
                friendSlot1.AsHost();
                CheckMatchable();
            }
        }

        void OnInviteFriendSuccess(object obj)
        {
            var player = (Fennono.FriendPlayer)obj;
            // The friend is added before AsHost, so the host sees kick rather than invite.
            // CheckMatchable counts the friend as not ready until a ready broadcast arrives,
            // because ClearFriend and Init leave the flag false.
            friendSlot1.AddFriend(player);
            if (IsHost())
            {
                friendSlot1.AsHost();
                CheckMatchable();
            }

            // A RoldId of 0 leaves the role icon as it was. Any other id is looked up, and a
            // lookup that finds no config hides the icon through AddRole(null).
            if (player.RoldId != 0)
            {
                friendSlot1.AddRole(ConfigObject<PlayerConfig>.Find(player.RoldId));
            }
        }

        void OnStartMatching(byte[] data)
        {
            Muhammad.Instance.FinishLoading(this);

            // While matching, the match button is hidden and the matchmaking view is open;
            // OnCancelMatching shows the button again and closes that view.
            roomConfig.Matching(true);
            BaseUiew<MatchMakingUiew>.Open(false);
        }

        void OnCancelMatching(byte[] data)
        {
            Muhammad.Instance.FinishLoading(1);

            roomConfig.Matching(false);
            BaseUiew<MatchMakingUiew>.Close();
        }

        void OnSelectRoleRes(byte[] data)
        {
            // The role applied is _selectedRole, the one recorded when the request was sent. It
            // fills the host slot or the friend slot depending on whether the local player is
            // host.
            var config = _selectedRole.config;
            if (IsHost())
            {
                hostSlot.AddRole(config);
                CheckMatchable();
            }
            else
            {
                friendSlot1.AddRole(config);
            }
            // After the player's role is set, that role's skins are rebuilt and its default skin,
            // if any, is selected; OnClickMatch later sends this skin.
            Models.player.SetRole(config);
            var defaultSkin = SpawnSkinsOfCharacter(config.id);
            if (defaultSkin != null)
            {
                SelectSkin(defaultSkin);
            }
        }

        void RoleSlotToggle(bool isOn)
        {
            // Locks or unlocks every role toggle; they stay locked while the local guest is ready,
            // so the role cannot change.
            for (int i = 0; i < roleSlots.Count; i++)
            {
                roleSlots[i].toggle.interactable = isOn;
            }
        }

        /// <summary>
        /// One built role toggle, paired with its config and that config's position in the
        /// PlayerConfig array.
        /// </summary>
        public class RoleSlot
        {
            public Toggle toggle;
            public int index;
            public PlayerConfig config;
        }

        /// <summary>
        /// Widgets of one player slot, found by child path under root. Awake must run before the
        /// other methods. player holds the occupant and is null when the slot is empty.
        /// </summary>
        [System.Serializable]
        public class SelectSlot
        {
            public Transform root;
            public Fennono.FriendPlayer player;

            [System.NonSerialized]
            public Image roleHead;
            [System.NonSerialized]
            public GameObject userWidget;
            [System.NonSerialized]
            public Text userName;
            [System.NonSerialized]
            public Text ranking;
            
            public virtual void Awake()
            {
                // The paths are fixed, so root needs role_back/role_icon and a user_info/name_rank
                // node with nick_name and ranking children.
                roleHead = root.Find("role_back/role_icon").GetComponent<Image>();
                var userInfo = root.Find("user_info/name_rank");
                userWidget = userInfo.gameObject;
                userName = userInfo.Find("nick_name").GetComponent<Text>();
                ranking = userInfo.Find("ranking").GetComponent<Text>();
            }

            public void AddRole(PlayerConfig config)
            {
                // A null config hides the role icon; any other config shows its icon.
                if (config == null)
                {
                    roleHead.gameObject.SetActive(false);
                }
                else
                {
                    roleHead.sprite = config.Icon();
                    roleHead.gameObject.SetActive(true);
                }
            }

            public void AddPlayer(Fennono.FriendPlayer value)
            {
                // A null player hides the name block. player is assigned either way, so HasFriend
                // and IsHost read the new value afterwards.
                if (value == null)
                {
                    userWidget.SetActive(false);
                }
                else
                {
                    userName.text = value.Nick;
                    userWidget.SetActive(true);
                }

                player = value;
            }
        }

        /// <summary>
        /// The host mark is shown exactly when a player fills this slot.
        /// </summary>
        [System.Serializable]
        public class HostSlot : SelectSlot
        {
            [System.NonSerialized]
            public GameObject hostMark;

            public override void Awake()
            {
                base.Awake();
                hostMark = root.Find("host_mark").gameObject;
            }

            public void Init()
            {
                AddHost(null);
            }

            public void AddHost(Fennono.FriendPlayer value)
            {
                AddPlayer(value);
                if (value == null)
                {
                    hostMark.SetActive(false);
                }
                else
                {
                    hostMark.SetActive(true);
                }
            }

            public bool IsHost()
            {
                // True only when the host slot holds the local player's id.
                return player != null && player.PlayerId == Models.player.id;
            }
        }

        /// <summary>
        /// Adds a ready flag with its mark, plus the kick and invite buttons the host sees.
        /// </summary>
        [System.Serializable]
        public class FriendSlot : SelectSlot
        {
            [System.NonSerialized]
            public bool ready;
            [System.NonSerialized]
            public GameObject readyMark;
            [System.NonSerialized]
            public Button kick;
            [System.NonSerialized]
            public Button invite;
            
            public override void Awake()
            {
                base.Awake();

                kick = root.Find("btn_kick").GetComponent<Button>();
                invite = root.Find("btn_invite").GetComponent<Button>();
                readyMark = root.Find("role_back/ready").gameObject;
            }

            public void Init()
            {
                // Kick and invite are hidden after clearing, so neither shows until AsHost
                // decides.
                Ready(false);
                ClearFriend();
                kick.gameObject.SetActive(false);
                invite.gameObject.SetActive(false);
            }

            public bool HasFriend()
            {
                return player != null;
            }

            public bool IsReady()
            {
                // An empty slot counts as ready, so a host alone is never held back by it.
                return player == null || ready;
            }

            public void AddFriend(Fennono.FriendPlayer friend)
            {
                AddPlayer(friend);
            }

            public void ClearFriend()
            {
                // Clearing a friend also hides the role icon and the ready mark so a later friend
                // does not show the old role or readiness.
                AddRole(null);
                AddPlayer(null);
                Ready(false);
            }

            public void Ready(bool value)
            {
                ready = value;
                // The flag and the mark are always set together.
                readyMark.SetActive(value);
            }

            public void AsHost()
            {
                bool has = HasFriend();
                kick.gameObject.SetActive(has);
                // The host sees kick when a friend is present and invite otherwise.
                invite.gameObject.SetActive(!has);
            }
        }

        [System.Serializable]
        public class WordSlot
        {
            public Button setting;

            public void Init()
            {

            }
        }

        /// <summary>
        /// The bottom buttons: the host gets match only, and the guest gets ready, swapped for
        /// cancel ready while ready.
        /// </summary>
        [System.Serializable]
        public class RoomConfig
        {
            public Button matchButton;
            public Button readyButon;
            public Button cancelReadyButton;
            
            public void Init()
            {
                // All three stay hidden until AsHost or AsGuest picks a set.
                matchButton.gameObject.SetActive(false);
                readyButon.gameObject.SetActive(false);
                cancelReadyButton.gameObject.SetActive(false);
            }

            public void Matching(bool matching)
            {
                // Only the match button changes; the ready buttons are left as they are.
                matchButton.gameObject.SetActive(!matching);
            }

            public void AsHost()
            {
                matchButton.gameObject.SetActive(true);
                readyButon.gameObject.SetActive(false);
                cancelReadyButton.gameObject.SetActive(false);
            }

            public void AsGuest()
            {
                matchButton.gameObject.SetActive(false);
                readyButon.gameObject.SetActive(true);
                cancelReadyButton.gameObject.SetActive(false);
            }

            public void Ready(bool value)
            {
                // Exactly one of ready and cancel ready is shown.
                readyButon.gameObject.SetActive(!value);
                cancelReadyButton.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// Looks up a skill config by id and shows its icon.
        /// </summary>
        [System.Serializable]
        public class SkillSlot
        {
            public Image icon;

            [System.NonSerialized]
            public SkillConfig config;

            public void SetSkill(int id)
            {
                config = ConfigObject<SkillConfig>.Find(id);
                icon.sprite = config.Icon();
            }
        }

        /// <summary>
        /// Wraps one instantiated skin prefab; the constructor finds its icon, its name and the
        /// selected/unselect pair by child path.
        /// </summary>
        public class SkinSlot
        {
            // data
            public SkinConfig config;
            // widget
            public Transform transform;
            public Image icon;
            public GameObject selected, unselect;
            public Text name;

            public SkinSlot(Transform slot)
            {
                transform = slot;
                icon = slot.Find("mask/icon").GetComponent<Image>();
                selected = slot.Find("selected").gameObject;
                unselect = slot.Find("unselect").gameObject;
                name = slot.Find("border/name").GetComponent<Text>();
            }

            public void Select(bool value)
            {
                // Exactly one of the two state objects is active.
                selected.SetActive(value);
                unselect.SetActive(!value);
            }
        }
    }
}
