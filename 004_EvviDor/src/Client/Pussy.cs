/*
 * A projectile that flies for its config flight time and then lands: it shows dirt and a spread
 * effect, starts a range indicator twice the radius across and loops its sound. After landing,
 * each physics step it looks for colliders within radius on the attraction layer and links every
 * player that passes its collision tester with a line drawn from the projectile. It replaces
 * Projectile's physics step without calling it, so the base collision cast and spin do not run.
 */
using System.Collections.Generic;
using Krowten;
using UnityEngine;
using EvviDor.Shared.Component;
using EvviDor.Shared.Type;

namespace EvviDor.Client
{
    public class Pussy : Projectile
    {
        [Header("吸引Layer")]
        public LayerMask layer;

        [SerializeField] GameObject _dirt;
        [SerializeField] LineRenderer _link;
        [SerializeField] TexasRanger _ranger;
        [SerializeField] GameObject  _spread;
        [SerializeField] protected AudioAsset _pussySfx;
        private float radius;
        private float timer;
        private Collider2D[] _hits = new Collider2D[10];

        private Dictionary<Collider2D, CatLink> _enchants = new Dictionary<Collider2D, CatLink>();
        private CollisionTester _tester;

        protected override void Awake()
        {
            base.Awake();
            _tester = GetComponent<CollisionTester>();
            // Replaces the prefab reference with a scene instance, which OnDestroy destroys
            // together with the projectile.
            _ranger = Instantiate(_ranger);
        }

        public void SetProperty(float rad)
        {
            // The radius must be set before landing, because both Landed and EnchantTester read
            // it.
            radius = rad;
        }

        private void Landed()
        {
            _dirt.SetActive(true);
            _spread.SetActive(true);
            _spread.transform.localScale *= 1.2f;
            _ranger.StartRanger(transform.position, radius*2f, -1f);
            audio.clip = _pussySfx.clip;
            audio.loop = true;
            audio.Play();
        }

        private bool Moving()
        {
            return timer <= config.flyTime;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_ranger)
            {
                Destroy(_ranger.gameObject);
            }
        }

        protected override void FixedUpdate()
        {
            // Comparing the state before and after the timer step fires Landed exactly once, on
            // the step that crosses flyTime.
            var wasMoving = Moving();
            timer += Time.deltaTime;
            var now = Moving();

            if (wasMoving && !now)
            {
                Landed();
            }

            if (now)
            {
                return;
            }
            EnchantTester();
        }

        private void EnchantTester()
        {
            Vector3 pos = transform.position;
            // The 10-slot buffer caps how many colliders are seen per step.
            int fond = Physics2D.OverlapCircleNonAlloc(pos, radius, _hits, layer);
            for (int i = 0; i < fond && i < _hits.Length; i++)
            {
                var other = _hits[i];
                if (OwnerTest(other.transform)) continue;

                // Colliders are recorded once and never removed, so each one goes through the
                // tester check at most once; non-players get an entry with no line.
                if (!_enchants.ContainsKey(other))
                {
                    if (!_tester.CollisionTest(other))
                    {
                        continue;
                    }
                    LineRenderer link = null;
                    var player = other.GetComponent<Player>();
                    if (player)
                    {
                        link = Instantiate(_link, transform, false);
                        // The line expires when the projectile's own remaining life runs out.
                        link.GetComponent<Destroyer>().LifeTime = life.timeLeft;
                    }
                    _enchants[other] = new CatLink
                    {
                        target = player,
                        link   = link
                    };
                }
            }
            foreach (var catLink in _enchants.Values)
            {
                if (catLink != null && catLink.link)
                {
                    // A dead or out-of-range target has its line destroyed; a destroyed line tests
                    // false afterwards, so that entry is skipped from then on.
                    if (!(catLink.target) || Vector2.Distance(catLink.target.transform.position, transform.position) > radius)
                    {
                        Destroy(catLink.link.gameObject);
                        return;
                    }
                    catLink.link.SetPosition(0, transform.position);
                    catLink.link.SetPosition(1, catLink.target.transform.position);
                    catLink.link.material.SetTextureOffset("_MainTex", Vector2.right * Mathf.Sin(Time.time));
                }
            }
        }

        private class CatLink
        {
            public Player target;
            public LineRenderer link;
        }
    }
}
