/*
 * Shared base for match screens. It builds one player slot widget per configured
 * MatchPlayerSlotOption and fills the slots from room or player data. SpawnPlayerSlots must run
 * before FillAllPlayerSlots or FindSlot, since both read playerSlots. Each PlayerSlot caches the
 * named child widgets of its instance and shows or hides itself through its anchor, which is the
 * option's rect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Client;
using EvviDor.Model;
using EvviDor.Shared.Config;
using Fennono;
using Random = UnityEngine.Random;

namespace EvviDor.UI
{
    /// <summary>
    /// Inspector-editable pairing of a slot's parent rect and its border colour.
    /// </summary>
    [Serializable]
    public class MatchPlayerSlotOption
    {
        public RectTransform rect;
        public Color color;
    }
    
    public class MatchUiew<T> : BaseUiew<T> where T : BaseUiew<T>
    {
        public MatchPlayerSlotOption[] slotOptions;

        public GameObject playerSlot;

        protected PlayerSlot[] playerSlots;

        protected void SpawnPlayerSlots()
        {
            int numSlots = slotOptions.Length;
            playerSlots = new PlayerSlot[numSlots];
            for (int i = 0; i < numSlots; i++)
            {
                MatchPlayerSlotOption option = slotOptions[i];

                // Instantiated as a child of the option's rect without keeping its world position,
                // so it takes the rect's placement.
                GameObject go = Instantiate(playerSlot, option.rect, false);
                PlayerSlot controller = new PlayerSlot();
                controller.Init(i, go.transform, option.rect);
                controller.border.color = option.color;
                playerSlots[i] = controller;
            }
        }

        protected void FillAllPlayerSlots()
        {
            List<TeamPlayer> players = Models.room.players;
            // Room player i goes into slot i. More room players than slots throws
            // IndexOutOfRangeException, and slots past the player count keep their previous
            // contents.
            for (int i = 0; i < players.Count; i++)
            {
                playerSlots[i].SetSlot(players[i]);
            }
        }

        protected PlayerSlot FindSlot(int playerId)
        {
            for (int i = 0; i < playerSlots.Length; i++)
            {
                PlayerSlot slot = playerSlots[i];
                // A linear search that returns the first match or null. Never-filled slots keep
                // playerId 0, so searching for 0 can match an empty slot.
                if (slot.playerId == playerId)
                {
                    return slot;
                }
            }
            return null;
        }
        
        public class PlayerSlot
        {
            public int index;
            public GameObject anchor;
            public Transform slot;
            public Image headIcon;
            public Image roleIcon;
            public Image border;
            public GameObject rankWidget;
            public Image rankIcon;
            public Text rankName;
            public Text roleName;
            public Text nickName;
            public Text loading;
            public int playerId;

            public void SetSlot(PlayerModel model)
            {
                playerId = model.id;
                headIcon.sprite = null;
                PlayerConfig proConfig = model.roleConfig;
                roleName.text = proConfig.Name;
                roleIcon.sprite = Util.Icon(proConfig);
                // Rank 0 hides the rank widget; a nonzero rank leaves it in whatever state it was
                // already in.
                if (model.rank == 0)
                {
                    rankWidget.SetActive(false);
                }
                nickName.text = model.nickName;
                anchor.gameObject.SetActive(true);
                loading.gameObject.SetActive(false);
            }

            public void SetSlot(TeamPlayer player)
            {
                playerId = player.PlayerId;
                headIcon.sprite = null;
                PlayerConfig conf = ConfigObject<PlayerConfig>.Find(player.RoleId);
                // When no config exists for RoleId, the role and nickname texts keep their
                // previous values.
                if (conf)
                {
                    roleName.text = conf.Name;
                    roleIcon.sprite = Util.Icon(conf);
                    nickName.text = player.PlayerNickName;
                }
                // The loading percentage is shown with no decimal places.
                loading.text = player.LoadingPercent.ToString("f0");
                loading.gameObject.SetActive(true);
                anchor.gameObject.SetActive(true);
            }

            public void ClearSlot()
            {
                // Only hides the anchor; playerId is kept, so FindSlot still finds a cleared slot.
                anchor.gameObject.SetActive(false);
            }

            public void Init(int ind, Transform widget, Transform rect)
            {
                index = ind;
                slot = widget;
                anchor = rect.gameObject;
                // Each lookup needs a child with that name carrying the component. rankIcon sits
                // on rank_info itself, and rankName is the first Text in it or its children.
                headIcon = Util.FindOfName(widget, "head_icon").GetComponent<Image>();
                roleIcon = Util.FindOfName(widget, "role_img").GetComponent<Image>();
                roleName = Util.FindOfName(widget, "role_name").GetComponent<Text>();
                rankWidget = Util.FindOfName(widget, "rank_info").gameObject;
                rankIcon = rankWidget.GetComponent<Image>();
                rankName = rankWidget.GetComponentInChildren<Text>();
                loading = Util.FindOfName(widget, "loading").GetComponent<Text>();
                nickName = Util.FindOfName(widget, "nick_name").GetComponent<Text>();
                border = Util.FindOfName(widget, "border").GetComponent<Image>();
                // Slots start hidden until a SetSlot call shows them.
                anchor.SetActive(false);
            }
        }
        
    }
}
