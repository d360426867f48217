/*
 * Shows a melee swing and its hits. Attacking turns the component left or right and mirrors the
 * slash arc to match the direction and animation index. It then restarts the arc object and plays
 * the swing sound. Each hit places a pooled spark and a positional sound at the hit point. Range
 * changes rescale the arc against the previous range.
 */
using UnityEngine;
using EvviDor.Shared.Type;
using EvviDor.Shared.Interface;
using EvviDor.UI;
using EvviDor.Shared.Tool;
using Krowten.Core;

namespace EvviDor.Client
{
    public class AttackMelee : AttackBehaviour
    {
        [SerializeField]
        private Transform _spark, _arc;
        [SerializeField]
        private AudioAsset _meleeSfx,_hitSfx;
        private ComponentPool<Transform> _sparkPool;

        protected override void OnAwake()
        {
            _sparkPool = new ComponentPool<Transform>(_spark,10);
        }

        public override void Attacking(AttackParameter parameter)
        {
            var dir = parameter.dir;
            var flip = dir.x < 0;
            // A leftward direction (dir.x < 0) turns the component 180 degrees around z.
            transform.eulerAngles = new Vector3(0, 0, flip ? 180 : 0);
            var scale= _arc.transform.localScale;
            // The two signs multiply. With attack animation index 1 and a leftward direction, |y|
            // is multiplied by -1 and -1, so the arc keeps a positive y scale.
            scale.y =Mathf.Abs(scale.y) * (owner.behaviour.atkAnimIndex == 1 ? -1 : 1) * (flip ? -1 : 1);
            _arc.transform.localScale = scale;
            // Switching the arc off first makes every swing a fresh activation, even when the
            // previous one is still visible.
            if (_arc.gameObject.activeSelf)
                _arc.gameObject.SetActive(false);
            _arc.gameObject.SetActive(true);
            owner.sound.PlayOneShot(_meleeSfx.clip);
        }

        private void OnDisable()
        {
            _arc.gameObject.SetActive(false);
        }
        void OnDestroy()
        {
            // Releases the pooled sparks when this component goes away.
            _sparkPool.Clear();
        }
        public override void OnHitAt(HitParameter hit)
        {
            _sparkPool.Spawn().position = hit.point;            
            AudioSource.PlayClipAtPoint(_hitSfx.clip,hit.point);
        }
        protected override void SetRange(float value)
        {
            // Scales by the ratio of new to old range. With attackRange 2 and value 3, t is 1.5,
            // so the arc's scale and its x offset both grow by 1.5.
            var t = value / attackRange;
            var scale = _arc.localScale;
            scale *= t;
            _arc.localScale = scale;
            var localPos = _arc.localPosition;
            localPos.x *= t;
            _arc.localPosition = localPos;
            // Stored last, because t must be computed from the previous range; each later call is
            // then relative to this one.
            attackRange = value;
        }
    }
}
