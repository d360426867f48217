/*
 * Blade storm visuals. Casting shows the outer blade and the circle effect and starts the attached
 * audio source; completion or shutdown hides them and stops it. Each hit plays a sound at the hit
 * point and places a pooled spark there.
 */
using UnityEngine;
using EvviDor.Shared.Type;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Component;

namespace EvviDor.Client
{
    public class SkillBladeStorm : SkillPositive
    {
        [SerializeField]
        private Transform _spark;
        
        [SerializeField]
        private GameObject _bladeOuter;
        
        [SerializeField]
        private AudioAsset _hitSfx;
        
        [SerializeField]
        private MainAssetVfx _circleVfx;
        private ComponentPool<Transform> _sparkPool;
        private AudioSource _source;
        protected override void Awake()
        {
            base.Awake();
            _source = GetComponent<AudioSource>();
            // Sparks are reused from a pool built on the _spark template rather than instantiated
            // per hit.
            _sparkPool = new ComponentPool<Transform>( _spark, 10 );
            // The circle effect is spawned once here, hidden, and afterwards only toggled through
            // its entry object.
            _circleVfx.SpawnThenHide( transform );
        }
        public override byte muteType
        {
            get { return 6; }
        }
        /// <summary>
        /// Shutdown uses the same cleanup as normal completion.
        /// </summary>
        protected override void OnShutdown()
        {
            OnCastComplete();
        }
        protected override void OnCastComplete()
        {
            _bladeOuter.SetActive( false );
            _circleVfx.entry.SetActive( false );
            _source.Stop();
        }
        protected override void OnStartCasting()
        {
            _circleVfx.entry.SetActive( true );
            _bladeOuter.SetActive( true );
            _source.Play();
        }
        void OnDestroy()
        {
            _sparkPool.Clear();
        }
        /// <summary>
        /// A break aborts the cast through Shutdown, which only acts while the skill is running.
        /// </summary>
        public override void OnBreak()
        {
            Shutdown();
        }
        protected override void OnHitAt( HitParameter hit )
        {
            AudioSource.PlayClipAtPoint( _hitSfx.clip, hit.point );
            var spark = _sparkPool.Spawn();
            spark.position = hit.point;
        }
    }
}
