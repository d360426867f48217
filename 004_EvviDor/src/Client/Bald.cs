/*
 * Drives a circular light effect. StartLight activates the object, plays its animation and scales
 * the sprite to a configured radius, and Shutdown turns it off again. While it is lit, LightUpdate
 * finds colliders on the chosen layers inside that radius and keeps the players hostile to the
 * given player. For each of those players that has authority, it only logs the stored duration.
 * ChangingSide flips the sign of the object's z position.
 */
using System.Collections.Generic;
using UnityEngine;
using EvviDor.Shared.Config;
using EvviDor.Shared.Type;

namespace EvviDor.Client
{
    public class Bald : MonoBehaviour
    {
        /// <summary>
        /// Limits which physics layers the overlap query in LightUpdate can see.
        /// </summary>
        public LayerMask LayerMask;

        private float _range;
        private float _timeLast;

        private Animator _anim;
        private SpriteRenderer _lightSprite;
        private Transform _light;

        /// <summary>
        /// Reused buffer for the overlap query, so the query returns at most 50 hits and drops any
        /// beyond that.
        /// </summary>
        private Collider2D[] _collders = new Collider2D[50];
        /// <summary>
        /// Cleared and rebuilt on every LightUpdate call with the hostile players found inside the
        /// circle.
        /// </summary>
        private List<Player> _viewerList = new List<Player>(10);

        void Awake()
        {
            // _light is this object's own transform, so scaling or moving it affects the whole
            // light.
            this._light = transform;
            this._anim = GetComponent<Animator>();
            this._light.localScale = Vector3.one;
            this._lightSprite = _light.GetComponent<SpriteRenderer>();
        }

        public void StartLight(SkillConfig config)
        {
            // This class stores the duration only for the log line in LightUpdate.
            _timeLast = config.last;
            _range = config.skillRadius;
            gameObject.SetActive(true);
            _anim.enabled = true;
            _anim.Play("LightAnim");
            // Scales the sprite so its half-width equals the radius. For example, range 3 with a
            // 2-unit-wide sprite gives a scale of 3. The width is measured at scale 1, since the
            // bounds include the scale of an earlier light.
            this._light.localScale = Vector3.one;
            var scale = _range / (_lightSprite.bounds.size.x * 0.5f);
            this._light.localScale = new Vector3(scale, scale, 1);
        }

        public void Shutdown()
        {
            _anim.enabled = false;
            gameObject.SetActive(false);
        }

        public void LightUpdate(Player player)
        {
            _viewerList.Clear();
            // len counts only the hits written by this call, so entries past it still hold results
            // from earlier calls.
            int len = Physics2D.OverlapCircleNonAlloc(transform.position, _range, _collders, LayerMask);
            for (int i = 0; i < len; i++)
            {
                if (i >= _collders.Length)
                {
                    break;
                }
                var collder = _collders[i];
                if (!collder) continue;
                var role = collder.GetComponent<Player>();
                // Skips the caller's own player, and TeamConfig.IsHostile decides whether the two
                // team ids count as enemies.
                if (role && role != player &&
                    TeamConfig.IsHostile(role.teamId, player.teamId))
                {
                    _viewerList.Add(role);
                }
            }

            foreach (var viewer in _viewerList)
            {
                if (viewer.authority)
                {
                    Debug.Log("flash:" + _timeLast.ToString());
                }
            }
        }

        public void ChangingSide(int side)
        {
            // Keeps the size of z but takes its sign from -side. With z = 0.5, side 1 gives -0.5
            // and side -1 gives 0.5.
            var position = transform.localPosition;
            transform.localPosition = new Vector3(
                position.x,
                position.y,
                -side * Mathf.Abs(position.z));
            var lightPos = _light.localPosition;
            _light.localPosition = new Vector3(
                lightPos.x,
                lightPos.y,
                -side * Mathf.Abs(lightPos.z));
        }
    }

}
