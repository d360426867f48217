/*
 * Draws a minimap. Each registered player gets an icon placed by scaling its world x and y, with a
 * separate factor for each side of the origin, and blast markers are placed the same way. Start
 * works out those factors from _mapRect and the map's size. LateUpdate repositions, shows or hides
 * icons every _updateRate frames. AddPlayer hooks each player's destroy event to RemovePlayer and
 * picks local, enemy or teammate sprites through BuildPlayerRelation, which also binds the
 * teammate hit point bar to that teammate's changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Shared.Interface;
using EvviDor.Shared.Tool;

namespace EvviDor.Client
{
    public class MiniMapUiew : UI.BaseUiew<MiniMapUiew>
    {
        /// <summary>
        /// Entry for one player. It is a struct, but its fields are references, so a copy taken
        /// from the list still acts on the same icon and player.
        /// </summary>
        private struct MiniMapPlayer
        {
            public Image icon;
            public Player player;
            public Transform transform;
            public RectTransform iconTransform;

            public bool IsActive()
            {
                return icon.gameObject.activeSelf;
            }

            public void Enabled(bool value)
            {
                icon.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// Four extents read once in Start: [0] and [1] add up to the horizontal total, and [2] and
        /// [3] to the vertical one.
        /// </summary>
        [SerializeField]
        private Vector4 _mapRect;

        /// <summary>
        /// LateUpdate does its work only on frames whose count is a multiple of this value, so 10
        /// means one frame in ten.
        /// </summary>
        [SerializeField] private int _updateRate = 10;

        public RectTransform mapRect;

        public float viewSight = 10.0f;

        public Image iconPrefab;

        public Transform iconRoot;

        public RectTransform itemBlast;

        public Image teammateIcon;

        public Image teammateHp;

        /// <summary>
        /// Scale factors for negative x, non-negative x, positive y and non-positive y, in that
        /// order, filled by Start.
        /// </summary>
        private Vector4 _dirScale = Vector4.zero;

        private readonly List<MiniMapPlayer> _miniMapPlayerList = new List<MiniMapPlayer>();

        private ComponentPool<RectTransform> _blastPool;

        public Sprite LocalSprite, EnimySprite, TeammateSprite;

        private void Start()
        {
            // With _mapRect (10, 30, 20, 20) and a 200 by 100 map, xSum is 40 and xScl is 5. So
            // [0] = (1.5 - 0.25) * 5 = 6.25 and [1] = (1.5 - 0.75) * 5 = 3.75. ySum is 40 and yScl
            // is 2.5, so [2] = [3] = (1.5 - 0.5) * 2.5 = 2.5.
            var xSum = _mapRect[0] + _mapRect[1];
            var ySum = _mapRect[2] + _mapRect[3];
            var xScl = mapRect.rect.size.x / xSum;
            var yScl = mapRect.rect.size.y / ySum;
            _dirScale[0] = (1.5f - _mapRect[0] / xSum) * xScl;
            _dirScale[1] = (1.5f - _mapRect[1] / xSum) * xScl;
            _dirScale[2] = (1.5f - _mapRect[2] / ySum) * yScl;
            _dirScale[3] = (1.5f - _mapRect[3] / ySum) * yScl;

            _blastPool = new ComponentPool<RectTransform>(itemBlast, 10);
        }

        private void LateUpdate()
        {
            if (Time.frameCount % _updateRate != 0) return;
            
            var max = _miniMapPlayerList.Count;
            if (max <= 0)
                return;
            for (var i = 0; i < max; i++)
            {
                var mpm = _miniMapPlayerList[i];
                // A hidden player's icon is switched off and keeps its last position; positions
                // are updated only while the player is visible.
                if (!mpm.player.visible)
                {
                    if (mpm.IsActive())
                        mpm.Enabled(false);
                    continue;
                }

                if (!mpm.IsActive())
                {
                    mpm.Enabled(true);
                }

                var iconPosition = ScalePosition(mpm.transform.position);
                // Assigns only on change, so an unmoved player causes no write.
                if (iconPosition != mpm.iconTransform.anchoredPosition)
                    mpm.iconTransform.anchoredPosition = iconPosition;
            }
        }

        /// <summary>
        /// Vector3 positions passed in are converted implicitly, keeping x and y and dropping z.
        /// With the factors traced in Start, (-2, 4) becomes (-12.5, 10). x = 0 takes the
        /// non-negative factor and y = 0 the non-positive one.
        /// </summary>
        private Vector2 ScalePosition(Vector2 pos)
        {
            if (pos.x < 0)
                pos.x *= _dirScale[0];
            else
                pos.x *= _dirScale[1];

            if (pos.y > 0)
                pos.y *= _dirScale[2];
            else
                pos.y *= _dirScale[3];

            return pos;
        }

        public void AddPlayer(Player p)
        {
            // The local player, listed at its spawn before its authority came, is listed anew as the local one.
            if (p.authority) RemovePlayer(p);
            // The icon is parented under iconRoot without keeping its world position, and sized to
            // a tenth of the map rectangle.
            var icon = Instantiate(iconPrefab, iconRoot, false);
            icon.rectTransform.sizeDelta = new Vector2(mapRect.rect.height / 10, mapRect.rect.width / 10);
            var mmp = new MiniMapPlayer
            {
                player = p
                , icon = icon
                , transform = p.transform
                , iconTransform = icon.rectTransform
            };

            p.onPlayerDestroy += RemovePlayer;
            // When this player has authority, every player already listed is re-evaluated against
            // Player.local, and the new entry itself keeps LocalSprite. Otherwise only the new
            // player is evaluated.
            if (p.authority)
            {
                icon.sprite = LocalSprite;

                for (int i = 0; i < _miniMapPlayerList.Count; i++)
                {
                    BuildPlayerRelation(_miniMapPlayerList[i], true);
                }
            }
            else
            {
                BuildPlayerRelation(mmp, false);
            }

            _miniMapPlayerList.Add(mmp);
        }

        /// <summary>
        /// Leaves the sprite unchanged when there is no local player, when the player object is
        /// gone, or when the player is neither hostile nor allied.
        /// </summary>
        void BuildPlayerRelation(MiniMapPlayer mmp, bool auth)
        {
            var lp = Player.local;
            if (lp == null)
            {
                return;
            }
            if (!mmp.player)
            {
                return;
            }

            if (lp.IsHostile(mmp.player))
            {
                mmp.icon.sprite = EnimySprite;
            }

            // Checked after hostility, so a player that is both gets TeammateSprite.
            if (lp.IsAlly(mmp.player))
            {
                mmp.icon.sprite = TeammateSprite;
                // Teammate hit points are hooked once, whether the call comes from the teammate's
                // arrival or from the local player's.
                OnTeammateHitpoint(mmp.player);
                mmp.player.onHitpointChange -= OnTeammateHitpoint;
                mmp.player.onHitpointChange += OnTeammateHitpoint;
                teammateIcon.sprite = Util.Icon(mmp.player.playerConfig);
            }
        }

        void OnTeammateHitpoint(IHitpoint hitpoint) {
            // 30 of 120 hit points gives a fill of 0.25.
            teammateHp.fillAmount = (float) hitpoint.hitpoint / hitpoint.maxHitpoint;
        }

        /// <summary>
        /// Takes a marker from the pool, moves it under mapRect, sizes it to a sixth of the map and
        /// places it with the same scaling as player icons.
        /// </summary>
        public void SpawnItem(Vector3 pos)
        {
            var item = _blastPool.Spawn();
            item.SetParent(mapRect);
            item.sizeDelta = new Vector2(mapRect.rect.height / 6, mapRect.rect.width / 6);
            item.anchoredPosition = ScalePosition(pos);
        }

        /// <summary>
        /// Removes only the first entry for p and destroys its icon. The break is required because
        /// removing from a list while a foreach still runs over it throws on the next step.
        /// </summary>
        private void RemovePlayer(Player p)
        {
            foreach (var item in _miniMapPlayerList)
            {
                if (item.player == p)
                {
                    _miniMapPlayerList.Remove(item);
                    Destroy(item.icon.gameObject);
                    break;
                }
            }
        }
    }
}
