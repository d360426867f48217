/*
 * A shooting skill that reuses one wave projectile and one muzzle effect for every cast. Start
 * clones the proj prefab and keeps it inactive, and prepares the muzzle entry hidden. When casting
 * begins, FireWave re-activates and resets the wave, sends it from castPos along castDir, and
 * shows the muzzle at the same point, mirrored to the owner's facing. Hits are forwarded to the
 * wave, and OnDestroy disposes of both objects.
 */
using UnityEngine;

namespace EvviDor.Client
{
    /// <summary>
    /// 音速波引擎
    /// </summary>
    public class SkillSonicWave : SkillShooter
    {
        private Projectile _wave;
        private CharacterBehaviour _behaviour;
        [SerializeField]
        private MainAssetVfx _waveMuzzle;

        protected override void Awake()
        {
            base.Awake();

            _behaviour = GetComponentInParent<CharacterBehaviour>();
        }

        private void Start()
        {
            _wave = GameObject.Instantiate<Projectile>(proj);
            _wave.gameObject.SetActive(false);

            _waveMuzzle.SpawnThenHide(null);
        }

        protected override void OnStartCast()
        {
            base.OnStartCast();

            // Turns the character toward the cast direction before the wave is fired.
            _behaviour.Targeting(castDir);
        }

        protected override void OnStartCasting()
        {
            FireWave(castPos, castDir);
            owner.sound.PlayOneShot(_shootSfx.clip);
        }

        private void OnDestroy()
        {
            _waveMuzzle.Destroy();
            if (_wave)
                Object.Destroy(_wave.gameObject);
        }

        protected void FireWave(Vector2 pos, Vector2 dir)
        {
            _wave.gameObject.SetActive(true);
            _wave.PoolReset(true, 0);
            _wave.SetShooter(owner);
            _wave.StartMovement(pos, dir);

            var entry = _waveMuzzle.entry;
            var muzzle = _waveMuzzle.entry.transform;
            Util.DirScale(muzzle, owner.behaviour.faceAngle.x);
            muzzle.position = pos;
            entry.SetActive(true);
        }

        protected override void OnHitAt(HitParameter hit)
        {
            _wave.OnHitAt(hit.point);
        }
    }
}
