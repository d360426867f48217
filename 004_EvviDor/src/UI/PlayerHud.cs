/*
 * Per-player head-up display with a name, a team icon, a hit-point slider with a trailing tracer
 * image, a stamina slider that eases downward, and a row of buff timers. The owner calls OnUpdate
 * each frame, which advances the buff rows and both tracers. The Update* methods and UpdateStatus
 * only set targets or rows that OnUpdate then animates.
 */
using UnityEngine;
using UnityEngine.UI;
using Krowten.Core;

using Color = UnityEngine.Color;
using Mathf = UnityEngine.Mathf;
using Time = UnityEngine.Time;

using EvviDor.Client;

using EvviDor.Shared.Config;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.UI
{
    public class PlayerHud : MonoBehaviour
    {
        /// <summary>
        /// Rate in units per second shared by the stamina easing and the hit-point tracer.
        /// </summary>
        public float hitpointDelta = 2f;
        public Slider hitpointSlider;
        public Image hitpointTracer;
        public Text hitpointValue;
        public Sprite hostilesSprite;
        public Sprite teammateSprite;
        public Sprite yourselfSprite;
        public Image teamIcon;

        [HideInInspector] public Transform hudAnchor;

        /// <summary>
        /// HitpointTracing runs only on frames divisible by this value.
        /// </summary>
        private int frameCount = 5;
        public Slider stamina;
        public Text nameLabel;

        public Color fullHpColor;

        public Transform statusGroup;
        public GameObject statusPrefab;

        /// <summary>
        /// Target for the stamina easing; -1 means no easing is pending.
        /// </summary>
        private float _nextStamina = -1f;

        private System.Collections.Generic.List<StatusInfo> _statusInfos;

        /// <summary>
        /// One buff row built from a prefab child named name and a fill image named timer; the fill
        /// shows the elapsed share of the buff.
        /// </summary>
        public class StatusInfo : IIdentifier
        {
            public Transform item;

            public Text name;

            public Image time;

            public float left;

            public float length;

            private float _percent;

            public int id { get; set; }

            public StatusInfo(Transform item)
            {
                this.item = item;
                name = item.Find("name").GetComponent<Text>();
                time = item.Find("timer").GetComponent<Image>();
            }

            public string BuffName(BuffType type)
            {
                // Unknown buff types fall back to the default label.
                switch (type)
                {
                    case BuffType.Bleed:
                        return "流血";
                    case BuffType.Fall:
                        return "摔倒";
                    case BuffType.Giant:
                        return "变大";
                    case BuffType.Invisible:
                        return "隐身";
                    case BuffType.Invincible:
                        return "无敌";
                    default:
                        return "异常";
                }
            }

            public void AddBuff(IBuff buff)
            {
                Add(buff.id, BuffName(buff.type), buff.length);
            }

            public void Add(int buffId, string buffName, float duration)
            {
                id = buffId;
                left = duration;
                length = duration;
                name.text = buffName;
                time.fillAmount = 0f;
            }

            public void Update()
            {
                left = Mathf.Max(0f, left - Time.deltaTime);
                // Elapsed share of the duration: with length 4 and left 1, percent is 0.75; the
                // image is written only when the value changes.
                var percent = (length - left) / length;
                if (percent != _percent)
                {
                    _percent = percent;
                    time.fillAmount = percent;
                }
            }

            public void Destroy()
            {
                // The Unity object check skips rows whose GameObject is already destroyed.
                if (item)
                {
                    UnityEngine.Object.Destroy(item.gameObject);
                }
            }
        }

        #region 激活角色UI

        private void Awake()
        {
            _statusInfos = new System.Collections.Generic.List<StatusInfo>(10);
        }

        

        private void OnEnable()
        {
            // The anchor is re-read from the parent every time the HUD is enabled.
            hudAnchor = transform.parent;
        }

        public void OnUpdate()
        {
            for (int ind = _statusInfos.Count, i = 0; i < ind; i++)
            {
                _statusInfos[i].Update();
            }
            StaminaTracer();
            HitpointTracing();
        }

        private void StaminaTracer()
        {
            if (_nextStamina > -1f)
            {
                if (_nextStamina != stamina.value)
                {
                    // Eases down at hitpointDelta per second: from 1 to 0.4 at the default 2 takes
                    // 0.3 seconds. Once reached, the target resets to -1.
                    stamina.value = Mathf.MoveTowards(stamina.value, _nextStamina, hitpointDelta * Time.deltaTime);
                }
                else
                {
                    _nextStamina = -1f;
                }
            }
        }

        private void HitpointTracing()
        {
            // Steps by hitpointDelta * deltaTime but only every fifth frame, so the tracer moves
            // at about a fifth of hitpointDelta per second: 0.4 units per second at the default 2.
            if (Time.frameCount % frameCount != 0)
            {
                return;
            }

            var now = hitpointTracer.fillAmount;
            var dst = hitpointSlider.value;
            if (now == dst)
            {
                return;
            }

            hitpointTracer.fillAmount = Mathf.MoveTowards(now, dst, hitpointDelta * Time.deltaTime);
        }

        public void AddPlayer(Player player)
        {
            nameLabel.text = player.nickName;
        }

        public void SetTeamColor(Player player)
        {
            teamIcon.color = player.teamConfig.color;
            // The icon color is always set, but the slider sprite is swapped only for other
            // players, choosing hostile or teammate relative to the local player's team.
            var localPlayer = Player.local;
            if (localPlayer == null || localPlayer == player)
            {
                return;
            }

            var isHostile = TeamConfig.IsHostile(localPlayer.teamConfig, player.teamConfig);
            hitpointSlider.image.sprite = isHostile ? hostilesSprite : teammateSprite;
        }

        public void StartAuthorityMode()
        {
        }

        public void UpdateHitpoint(float value)
        {
            hitpointValue.text = value.ToString("f0");
        }

        public void UpdateStamina(float value)
        {
            // Increases apply at once and cancel any pending easing; decreases become the easing
            // target so StaminaTracer lowers the slider gradually.
            if (value > stamina.value)
            {
                stamina.value = value;
                _nextStamina = -1f;
            }
            else
            {
                _nextStamina = value;
            }
        }

        public void UpdateStatus(BuffOp op, int ind, IBuff buff)
        {
            switch (op)
            {
                case BuffOp.Add:
                {
                    var info = _statusInfos.Find(buff.id);
                    // An Add for an id already listed is ignored, so duplicates do not create
                    // a second row.
                    if (info == null)
                    {
                        var go = Instantiate(statusPrefab, statusGroup, false);
                        info = new StatusInfo(go.transform);
                        info.AddBuff(buff);
                        _statusInfos.Add(info);
                    }
                }
                    break;
                case BuffOp.Upgrade:
                {
                    var info = _statusInfos.Find(buff.id);
                    if (info != null)
                    {
                        // Upgrade overwrites the remaining time and length of an existing row, so
                        // its fill jumps to the new elapsed share; unknown ids are ignored.
                        info.left = buff.left;
                        info.length = buff.length;
                    }
                }
                    break;
                case BuffOp.Clear:
                    // Clear destroys and clears every row.
                    for (int i = 0; i < _statusInfos.Count; i++)
                    {
                        _statusInfos[i].Destroy();
                    }
                    _statusInfos.Clear();
                    break;
                case BuffOp.Remove:
                case BuffOp.Timeout:
                    // Remove and Timeout both delete the row for this buff id.
                    RemoveStatusInfo(buff.id);
                    break;
            }
        }

        private void RemoveStatusInfo(int id)
        {
            for (int ind = 0; ind < _statusInfos.Count; ind++)
            {
                var info = _statusInfos[ind];
                if (info.id == id)
                {
                    // The row's GameObject is destroyed before the entry leaves the list;
                    // RemoveAt(ind--) keeps the loop on the element that shifted down.
                    info.Destroy();
                    _statusInfos.RemoveAt(ind--);
                    if (ind < 0)
                    {
                        break;
                    }
                }
            }
        }
        #endregion
    }
}
