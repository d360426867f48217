/*
 * Lets the player assign emojis to numbered doodle slots. Awake prepares each slot, asks the
 * server for the saved assignments, restores them from PlayerPrefs JSON in offline test mode,
 * builds one browser cell per emoji config and turns on the first slot's toggle. Clicking a slot
 * records its index in _lastEmojiSlot. Picking a browser emoji then sends a save request, and once
 * the server reports success, OnSaveEmoji draws _lastEmojiId into that slot. SetEmojiSlotImage
 * draws both slots and browser cells: a static emoji gets one sprite, and an animated one gets a
 * frame-cycling coroutine tracked per Image.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Client;
using EvviDor.Shared.Config;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;
using Fennono;

namespace EvviDor.UI
{
    public class PlayerDoodleUiew : BaseUiew<PlayerDoodleUiew>
    {
        /// <summary>
        /// A doodle slot set in the inspector by index and transform. Init must run before use,
        /// because it finds the Toggle and the "Emoji" child Image and marks the slot empty with
        /// emojiId -1.
        /// </summary>
        [Serializable]
        public class EmojiSlot
        {
            public int index;
            public Transform transform;
            [NonSerialized] public Toggle toggle;
            [NonSerialized] public Image icon;
            [NonSerialized] public int emojiId;

            /// <summary>
            /// The overloads chain from id to config to sprite. Only the last one stores emojiId
            /// along with the sprite.
            /// </summary>
            public void SetNewEmoji(int id)
            {
                SetNewEmoji(ConfigObject<EmojiConfig>.Find(id));
            }

            public void SetNewEmoji(EmojiConfig config)
            {
                SetNewEmoji(config.id, AssetCache.GetEmoji<Sprite>(config.file));
            }

            public void SetNewEmoji(int id, Sprite sprite)
            {
                this.emojiId = id;
                this.icon.sprite = sprite;
            }

            public void Init()
            {
                this.emojiId = -1;
                this.toggle = this.transform.GetComponent<Toggle>();
                this.icon = this.transform.Find("Emoji").GetComponent<Image>();
                this.icon.sprite = null;
            }
        }

        public GameObject emojiSelector;

        public EmojiSlot[] emojiSlots;

        public GridLayoutGroup emojiBrowserGrid;

        [ConfigId(typeof(EmojiConfig))]
        public int[] freeEmojis;
        /// <summary>
        /// A browser cell built by LoadUnlockedEmojis. It ties a config to its instantiated cell
        /// and that cell's Icon image.
        /// </summary>
        public class EmojiInBag
        {
            public Sprite sprite;
            public EmojiConfig config;
            public GameObject slot;
            public BaseEmoji preset;
            public Image image;
        }

        private MaskData[] _maskDatas;

        private EmojiData[] _emojiDatas;

        /// <summary>
        /// The slot index clicked last. SelectThisEmoji and OnSaveEmoji both read it to find the
        /// target slot.
        /// </summary>
        private int _lastEmojiSlot;
        
        /// <summary>
        /// The emoji id sent in the last save request. OnSaveEmoji draws it when the save succeeds.
        /// </summary>
        private int _lastEmojiId;

        private List<EmojiInBag> _emojiInBags;

        /// <summary>
        /// One WaitForSeconds shared by all animations, which gives 0.2 seconds per frame.
        /// </summary>
        private WaitForSeconds _emojiAnimWait = new WaitForSeconds(0.2f);

        /// <summary>
        /// Maps each Image to the animation coroutine running on it, so that setting a new emoji
        /// can stop the old animation.
        /// </summary>
        private readonly Dictionary<Image, Coroutine> _emojiAnims = new Dictionary<Image, Coroutine>();

        public struct EmojiData
        {
            public int id;
            public byte state;
        }

        public struct MaskData
        {
            public int id;
            public byte state;
        }

        protected override void Awake()
        {
            base.Awake();
            this._emojiInBags = new List<EmojiInBag>(50);
            MasterClient.Register(EMsgType.MsgGetEmojiData, new MsHandler(this, this.OnMasterEmojiData));
            MasterClient.Register(EMsgType.MsgSaveEmoji, new MsHandler(this, this.OnSaveEmoji));
            MasterClient.Send(EMsgType.MsgGetEmojiData, new GetEmojiDataReq());
            // The slots must be initialised before the offline restore and the first toggle below,
            // because both use their icons and toggles.
            this.InitEmojiSlots();
            if (Test.offline)
            {
                var s= PlayerPrefs.GetString(UserEmojiSetting);
                if (!string.IsNullOrEmpty(s))
                {
                    var u = JsonUtility.FromJson<UserEmojiSlots>(s);
                    for (int i = 0; i < u.datas.Count; i++)
                    {
                        var d = u.datas[i];
                        var m = this.FindEmojiSlot(d.index);
                        if (m != null)
                        {
                            SetEmojiSlotImage(m.icon, d.emojiId);
                        }
                    }
                }
            }
            this.LoadUnlockedEmojis();
            this.ShowEmojisInBag();
            this.emojiSlots[0].toggle.isOn = true;
        }

        private void SetEmojiSlotImage(Image image, int emojiId)
        {
            var config = ConfigObject<EmojiConfig>.Find(emojiId);
            if (config == null)
            {
                Debug.LogError("SetEmojiSlot Not Found:" + emojiId);
                return;
            }

            // The image's earlier animation stops, so only the emoji set last is shown.
            Coroutine anim;
            if (_emojiAnims.TryGetValue(image, out anim))
            {
                StopCoroutine(anim);
            }
            if (config.animation)
            {
                var emoji = AssetCache.GetEmoji<BaseEmoji>(config.file);
                // An animated emoji shows frame 0 at once. The coroutine is stored under this
                // Image in _emojiAnims, so the next call on the same Image can stop it.
                _emojiAnims[image] = StartCoroutine(this.PlayEmojiAnimation(image, emoji));
                image.sprite = emoji.sprites[0];
            }
            else
            {
                image.sprite = AssetCache.GetEmoji<Sprite>(config.file);
            }
        }




        private EmojiSlot FindEmojiSlot(int index)
        {
            for (int i = 0; i < emojiSlots.Length; i++)
            {
                var s = emojiSlots[i];
                if (s.index == index) return s;
            }

            // Returns null when no slot has that index, and callers then skip it.
            return null;
        }

        private void OnMasterEmojiData(byte[] data)
        {
            var get = GetEmojiDataRes.Parser.ParseFrom(data);
            for (int i = 0; i < get.Emojis.Count; i++)
            {
                var e = get.Emojis[i];
                // Entries for unknown slot indices are ignored.
                var s = this.FindEmojiSlot(e.DoodleSoltId);
                if (s != null)
                {
                    SetEmojiSlotImage(s.icon, e.EmojiId);
                }
            }
        }

        private void OnSaveEmoji(byte[] data)
        {
            var save = SaveEmojiRes.Parser.ParseFrom(data);
            // Only a successful save changes the displayed slot. On failure the old image stays.
            if (save.Result == SaveEmojiRes.Types.EResult.Succeed)
            {
                var c = FindEmojiSlot(_lastEmojiSlot);
                if (c != null)
                {
                    SetEmojiSlotImage(c.icon, _lastEmojiId);
                }
            }
        }
        private void InitEmojiSlots()
        {
            for (int i = 0; i < this.emojiSlots.Length; i++)
            {
                this.emojiSlots[i].Init();
            }
        }

        public void OnClickEmojiSlot(int index)
        {
            this._lastEmojiSlot = index;
        }

        private void LoadUnlockedEmojis()
        {
            int length = ConfigObject<EmojiConfig>.configs.Length;
            if (length <= 0)
            {
                Debug.LogError("no free emojis");
                return;
            }

            // Returns early once cells exist, so a second call adds no duplicates.
            if (this._emojiInBags.Count > 0)
            {
                return;
            }

            // Every non-null config gets a cell, whatever its free or unlocked state. The lambda
            // captures the emoji declared in this iteration, so each button selects its own entry.
            for (int i = 0; i < length; i++)
            {
                var config = ConfigObject<EmojiConfig>.configs[i];
                if (config == null) continue;
                var cell = Instantiate(this.emojiSelector, this.emojiBrowserGrid.transform, false);
                var emoji = new EmojiInBag()
                {
                    slot = cell,
                    config = config,
                    image = cell.transform.Find("Icon").GetComponent<Image>()
                };
                this._emojiInBags.Add(emoji);
                cell.GetComponentInChildren<Button>().onClick.AddListener(() => { this.SelectThisEmoji(emoji); });
            }
        }

        IEnumerator PlayEmojiAnimation(Image image, BaseEmoji emoji)
        {
            var animIndex = 0;
            // Runs until the Image is destroyed or inactive in the hierarchy. With three frames it
            // shows 0, 1, 2, 0 and so on, at 0.2-second steps.
            while (image && image.gameObject.activeInHierarchy)
            {
                image.sprite = emoji.sprites[animIndex];
                if (++animIndex >= emoji.sprites.Length)
                {
                    animIndex = 0;
                }

                yield return _emojiAnimWait;
            }
        }

        public void OpenEmojiBrowser(bool open)
        {
        }

        private void ShowEmojisInBag(bool anim = false)
        {
            for (int i = 0; i < this._emojiInBags.Count; i++)
            {
                var emoji = this._emojiInBags[i];
                // With the default anim = false, animated emojis are hidden and only static ones
                // are shown and drawn.
                if (!anim && emoji.config.animation)
                {
                    emoji.slot.SetActive(false);
                    continue;
                }

                emoji.slot.SetActive(true);
                SetEmojiSlotImage(emoji.image,emoji.config.id);
            }
        }
        private const string UserEmojiSetting = "UserEmojiSetting";
        public void SelectThisEmoji(EmojiInBag emoji)
        {
            var c = this.FindEmojiSlot(this._lastEmojiSlot);

            // Nothing is sent when no slot matches or when the slot's emojiId already equals the
            // choice. emojiId changes only through SetNewEmoji.
            if (c != null && c.emojiId != emoji.config.id)
            {
                if (Test.offline)
                {
                    var s = PlayerPrefs.GetString(UserEmojiSetting);
                    // If no object comes back, a fresh UserEmojiSlots is used. Its constructor
                    // makes datas non-null, so Find and Add work on it.
                    var u = JsonUtility.FromJson<UserEmojiSlots>(s);
                    if (u == null)
                    {
                        u = new UserEmojiSlots();
                    }
                    // Updates the entry for this slot index or appends a new one, so each index is
                    // stored only once.
                    var d = u.datas.Find(_ => _.index == _lastEmojiSlot);
                    if (d != null)
                    {
                        d.emojiId = emoji.config.id;
                    }
                    else
                    {
                        u.datas.Add(new UserEmojiSlot()
                        {
                            index = _lastEmojiSlot,
                            emojiId = emoji.config.id,
                        });
                    }

                    PlayerPrefs.SetString(UserEmojiSetting, JsonUtility.ToJson(u));

                    // Offline, the image changes at once. Online, it waits for OnSaveEmoji, though
                    // the request is sent in both cases.
                    SetEmojiSlotImage(c.icon, emoji.config.id);
                }

                MasterClient.Send(EMsgType.MsgSaveEmoji,
                                  new SaveEmojiReq() { EmojiId = emoji.config.id, DoodleSoltId = c.index });
                _lastEmojiId = emoji.config.id;
            }
        }
        [Serializable]
        public class UserEmojiSlot
        {
            public int index;
            public int emojiId;
        }
        [Serializable]
        public class UserEmojiSlots
        {
            public List<UserEmojiSlot> datas;
            public UserEmojiSlots()
            {
                datas = new List<UserEmojiSlot>();
            }
        }

    }
}
