/*
 * Keeps a character's equipped emojis and remaining paint count in sync from network variables. It
 * shows an emoji popup over the character for kill, killed and birth events, and it sends and
 * receives paint commands that draw graffiti. Equipped emojis are found by slot (0 killed, 1
 * birth, 2 kill) or by id. StartPaint sends the emoji id and position. RpcPaint reads them back,
 * draws through the shared GraffitiPainter and keeps at most _graffiLimit graffiti, recycling the
 * oldest.
 */
#define UNITY_ASSERTIONS

using System;
using System.Collections.Generic;
using Krowten;
using Krowten.Core;
using UnityEngine;
using UnityEngine.Networking;
using EvviDor.Shared.Config;
using EvviDor.Shared.Constant;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;
using EvviDor.UI;

namespace EvviDor.Client
{
    public class EmojiComponent : NetBehaviour
    {
        [SerializeField, AssetAttribute("Emoji/Png")] string _spawner;
        [SerializeField] AudioAsset _gushSfx;

        /// <summary>
        /// Maximum graffiti kept per character.
        /// </summary>
        [SerializeField] private int _graffiLimit = 3;

        /// <summary>
        /// Replaced by network updates. StartPaint refuses to send while it is zero or less.
        /// </summary>
        private int paintTimes = 10;
        private UserEmoji[] _equipEmojis;
        private EmojiSpawner _currentEmoji;
        private AudioSource _audio;
        private List<Graffiti> _graffitis;

        /// <summary>
        /// Dirty-bit masks tested in OnPubVars.
        /// </summary>
        private const int PaintCount = 1 << 0;
        private const int PaintCode = 1 << 0;
        private const int PaintEquip = 1 << 1;

        void Awake()
        {
            _audio = GetComponentInChildren<AudioSource>();
            _graffitis = new List<Graffiti>(_graffiLimit);
        }


        //--------- emoji system -------------
        #region emoji
        private int KilledEmoji()
        {
            // A missing slot yields id 0, which SpawnEmoji treats as nothing to show.
            return FindEquipEmojiOfSlot(0)?.emojiId ?? 0;
        }

        private int BirthEmoji()
        {
            return FindEquipEmojiOfSlot(1)?.emojiId ?? 0;
        }

        private int KillEmoji()
        {
            return FindEquipEmojiOfSlot(2)?.emojiId ?? 0;
        }

        private UserEmoji FindEquipEmojiOfId(int emojiId)
        {
            for (int i = 0; i < _equipEmojis.Length; i++)
            {
                UserEmoji emoji = _equipEmojis[i];
                if (emoji.emojiId == emojiId)
                {
                    return emoji;
                }
            }
            return null;
        }

        private UserEmoji FindEquipEmojiOfSlot(int index)
        {
            for (int i = 0; i < _equipEmojis.Length; i++)
            {
                UserEmoji emoji = _equipEmojis[i];
                if (emoji.index == index)
                {
                    return emoji;
                }
            }
            return null;
        }

        #region emoji rpc
        /// <summary>
        /// On init every section is read; later only the dirty ones are. Sections are read in a
        /// fixed order, count first and then equipment, which must match the writer. The equipment
        /// list is rebuilt each time, with the config looked up by id.
        /// </summary>
        protected override void OnPubVars(NetworkReader reader, bool init)
        {
            if (init || IsDirty1(PaintCount))
            {
                paintTimes = reader.ReadPackedInt32();
            }
            if (init || IsDirty1(PaintEquip))
            {
                int len = (int)reader.ReadPackedUInt32();
                _equipEmojis = new UserEmoji[len];
                for (int i = 0; i < len; i++)
                {
                    UserEmoji equip = new UserEmoji()
                    {
                        index = reader.ReadByte(),
                        emojiId = reader.ReadInt32()
                    };
                    equip.config = EmojiConfig.FindOfType(equip.emojiId, 0);
                    _equipEmojis[i] = equip;
                }

                // After a later equipment change, the owning client rebuilds its paint palette.
                if (!init && authority)
                {
                    OnAuthority();
                }
            }
        }
        #endregion

        #region emojis
        public override void OnAuthority()
        {
            BaseUiew<PadUiew>.current.InitPaintPallete(_equipEmojis);
        }
        #endregion
        public BaseEmoji SpawnKillEmoji(Vector3 pos)
        {
            return SpawnEmoji(KillEmoji(), pos);
        }
        public BaseEmoji SpawnKilledEmoji(Vector3 pos)
        {
            return SpawnEmoji(KilledEmoji(), pos);
        }
        public BaseEmoji SpawnBirthEmoji(Vector3 pos)
        {
            return SpawnEmoji(BirthEmoji(), pos);
        }
        /// <summary>
        /// Only one emoji exists per character; spawning destroys the previous one. Nothing is
        /// spawned when no emoji sits in that slot (id 0).
        /// </summary>
        private BaseEmoji SpawnEmoji(int emojiId, Vector3 pos)
        {
            if (emojiId == 0) return null;
            if (_currentEmoji)
            {
                Destroy(_currentEmoji.gameObject);
            }
            var prefab = AssetCache.GetEmoji<EmojiSpawner>(_spawner);
            var clone = GameObject.Instantiate(prefab, pos, Quaternion.identity, transform);
            _currentEmoji = clone;
            return clone.SpawnEmoji(emojiId);
        }
        #endregion

        public void StartPaint(Vector2 pos, int slotIndex)
        {
            if (paintTimes <= 0)
            {
                Debug.LogWarning("paint times not enough");
                return;
            }

            UserEmoji equip = FindEquipEmojiOfSlot(slotIndex);
            if (equip != null)
            {
                // Sends the emoji id then the position, in the order RpcPaint reads them.
                NetworkWriter writer = StartCommand((int)Cmd.Paint);
                writer.Write(equip.emojiId);
                writer.Write(pos);
                FinishCommand(Graffiti.DefaultChanel);
            }
        }

        [Rpc((int)Cmd.Paint)]
        private void RpcPaint(NetworkMessage netMsg)
        {
            int emojiId = netMsg.reader.ReadInt32();

            // An unknown id is dropped, and its position is never read.
            UserEmoji equip = FindEquipEmojiOfId(emojiId);
            if (equip != null)
            {
                Vector2 pos = netMsg.reader.ReadVector2();
                float scaleX = transform.localScale.x;
                // Passes the character's current x scale along with the position and the emoji's
                // file.
                Graffiti graffi = Singleton<GraffitiPainter>.instance.Paint(scaleX, pos, equip.config.file);
                if (graffi == null)
                {
                    return;
                }

                _graffitis.Add(graffi);
                // For example, with a limit of 3, the fourth graffiti recycles the first.
                if (_graffitis.Count > _graffiLimit)
                {
                    Graffiti oldest = _graffitis[0];
                    Singleton<GraffitiPainter>.instance.Recycle(oldest);
                    _graffitis.RemoveAt(0);
                }

                _audio.PlayOneShot(_gushSfx.clip);
            }
        }
    }
    /// <summary>
    /// One equipped emoji: its slot, its id and the config looked up for that id.
    /// </summary>
    public class UserEmoji
    {
        public byte index;
        public int emojiId;
        public EmojiConfig config;
    }
}
