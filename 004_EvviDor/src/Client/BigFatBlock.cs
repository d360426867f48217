/*
 * A projectile moved by its ParaMover; the per-step physics update is overridden to do nothing.
 * When the mover finishes, the block shows the dirt object and plays the landing sound at its
 * position. A hit only makes spark and noise effects at the hit point.
 */
using UnityEngine;
using EvviDor.Shared.Component;
using EvviDor.Shared.Tool;

namespace EvviDor.Client
{
    public class BigFatBlock : Projectile
    {
        public GameObject dirt;
        [SerializeField]
        private AudioAsset _landSfx;
        
        protected override void Awake()
        {
            base.Awake();
            this.GetComponent<ParaMover>().onFinish += OnLanded;
        }

        protected override void FixedUpdate()
        { }

        void OnLanded()
        {
            dirt.SetActive(true);
            AudioSource.PlayClipAtPoint(_landSfx.clip, transform.position);
        }

        public override void OnHitAt(Vector2 point)
        {
            MakeSomeSpark(point);
            MakeSomeNoise(point);
        }
    }

}
