/*
 * Drives visual effects for one character: spawned death and rebirth effects, sprite alpha, and
 * two timed shader effects on the renderers cached by SearchRenderer. StartMuzzik and StartErasing
 * set their flags and enable the component. LateUpdate then advances whichever effect is on and
 * disables the component once neither is, so it does no per-frame work while idle. Muzzik writes a
 * random value into each material's _Muzzik property every frame until its timer runs out. Erasing
 * sweeps an eraser point back and forth across the collider's bounds, band by band from the bottom
 * up, and raises onErased when it finishes.
 */
using System;
using System.Linq;
using UnityEngine;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.Client
{
    public partial class Visualizer : MonoBehaviour
    {
        private float _muzzikTimer;//褶皱着色剩余时间
        [SerializeField]
        private float _muzzikMin;//褶皱最小值
        [SerializeField]
        private float _muzzikMax;//褶皱最大值

        #region 清除属性
        private int _ersOnId = Shader.PropertyToID("_Eraser");
        private int _ersHgtId = Shader.PropertyToID("_EraserHeight");
        private int _ersAlpId = Shader.PropertyToID("_EraserAlpha");
        private int _ersPntId = Shader.PropertyToID("_EraserPoint");
        private int _ersDirId = Shader.PropertyToID("_EraserDir");
        private int _mzkOnId = Shader.PropertyToID("_Muzzik");
        [SerializeField]
        private int _eraserMaxPhase = 6; //分成几段
        /// <summary>
        /// Invoked with the final band counter, not with a time. With 6 phases it receives 8.
        /// </summary>
        public Event<float> onErased = new Event<float>();
        #endregion

        [SerializeField]
        private MainAssetVfx _levelUpVfx; //升级
        [SerializeField]
        private MainAssetVfx _deathDirt; //死亡残留物
        [SerializeField]
        private MainAssetVfx _deathLight;//死亡光效
        [SerializeField]
        private float _deathDirtTime;//死亡残留延迟
        private bool _muzzikOn;
        private bool _eraserOn;

        [SerializeField, HideInInspector]
        private Renderer[] _renderers;
        private SpriteRenderer[] _spriters;
        public Renderer[] renderers
        {
            get { return _renderers; }
        }
        private new Collider2D _collider;

        private void Awake()
        {
            _collider = GetComponentInParent<Collider2D>();
            // Includes inactive children, so SetAlpha also reaches sprites that are currently
            // hidden.
            _spriters = GetComponentsInChildren<SpriteRenderer>(true);
        }

        public void SearchRenderer()
        {
            // Renderers without a shared material are dropped, so the later material writes always
            // have a material to act on.
            _renderers = GetComponentsInChildren<Renderer>(true).Where(r =>
            {
                if (!r)
                    return false;

                if (!r.sharedMaterial)
                    return false;

                return true;
            }).ToArray();

            foreach(var r in _renderers)
            {
                r.receiveShadows = false;
                r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                r.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
                r.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
                r.motionVectorGenerationMode = MotionVectorGenerationMode.Camera;
            }
        }

        public void OnPlayerRebirth()
        {
            // Invoke calls DeathDirt by name after _deathDirtTime, so renaming that method would
            // silently stop the remnant from spawning.
            Invoke("DeathDirt", _deathDirtTime);
            GameObject.Instantiate(_levelUpVfx.asset, transform.position, Quaternion.identity);
        }

        public void DeathDirt()
        {
            _deathDirt.Spawn(transform.position);
        }

        public void SetAlpha(float alpha)
        {
            foreach (var item in _spriters)
            {
                if (item)
                {
                    var color = item.color;
                    color.a = alpha;
                    item.color = color;
                }
            }
        }

        public void OnPlayerDead()
        {
            _deathLight.Spawn(transform.position);
        }

        #region 闪烁效果
        public void StartMuzzik(float time)
        {
            _muzzikTimer = time;
            _muzzikOn = true;
            // Starting again replaces the remaining time instead of adding to it.
            if (!enabled)
                enabled = true;
        }

        private void LateUpdate()
        {
            // Once disabled, LateUpdate stops running until StartMuzzik or StartErasing enables
            // the component again.
            if (!_muzzikOn && !_eraserOn)
            {
                enabled = false;
                return;
            }

            if (_muzzikOn)
                MuzzikUpdate();

            if (_eraserOn)
                EraserUpdate();
        }

        private void MuzzikUpdate()
        {
            // The check runs before the decrement, so one more random value is written on the
            // frame the timer crosses zero. The reset happens on the next frame.
            if (_muzzikTimer <= 0)
            {
                StopMuzzik();
                return;
            }

            _muzzikTimer -= Time.deltaTime;
            SetMuzzikValue(UnityEngine.Random.Range(_muzzikMin, _muzzikMax));
        }

        public void StopMuzzik()
        {
            if (!_muzzikOn)
                return;

            _muzzikOn = false;
            SetMuzzikValue(0);
        }

        private void SetMuzzikValue(float value)
        {
            foreach (var r in renderers)
            {
                // Renderer.material gives each renderer its own material instance, so these writes
                // affect only this character.
                if (r.material.HasProperty(_mzkOnId))
                {
                    r.material.SetFloat(_mzkOnId, value);
                }
            }
        }
        #endregion

        #region 消除特效
        [SerializeField]
        private float eraserSpeed;
        private int _eraserPhaser; //第多少段
        private float _eraserTimer;//时间插值
        private Vector2 _eraserPoint;

        public void StartErasing(float alpha)
        {
            // Band height example: a collider 3 units tall with 6 phases gives 0.5 per band, which
            // is written to _EraserHeight.
            var size = _collider.bounds.size;
            var per = size.y / _eraserMaxPhase;
            foreach (var r in renderers)
            {
                var mat = r.material;
                if (mat.HasProperty(_ersOnId))
                {
                    mat.SetFloat(_ersOnId, 1);
                }
                if (mat.HasProperty(_ersHgtId))
                {
                    mat.SetFloat(_ersHgtId, per);
                }
                if (mat.HasProperty(_ersAlpId))
                {
                    mat.SetFloat(_ersAlpId, alpha);
                }
            }

            // Starts at band 1, so the first sweep line sits one band above the collider's bottom.
            _eraserPhaser = 1;
            _eraserTimer = 0;
            _eraserOn = true;
            if (!enabled)
                enabled = true;
        }

        public void StopEraser()
        {
            if (!_eraserOn)
                return;

            foreach (var r in renderers)
            {
                var mat = r.material;
                if (mat.HasProperty(_ersOnId))
                {
                    mat.SetFloat(_ersOnId, 0);
                }
            }

            _eraserOn = false;
        }

        private void EraserUpdate()
        {
            var position = transform.position;
            var size = _collider.bounds.size;

            var per = size.y / _eraserMaxPhase;

            // The band counter runs from 1 to _eraserMaxPhase + 1. With 6 phases, 7 sweeps run and
            // the finish fires once the counter reaches 8.
            if (_eraserPhaser - 1 > _eraserMaxPhase)
            {
                if (onErased != null)
                {
                    onErased.Invoke(_eraserPhaser);
                }
                StopEraser();
                return;
            }

            // eraserSpeed counts sweeps per second; at 2, each band takes half a second.
            _eraserTimer += Time.deltaTime * eraserSpeed;

            // Odd bands sweep from right to left and even bands back from left to right, giving a
            // zigzag.
            var dir = _eraserPhaser % 2 == 1 ? 1f : -1f;

            Vector2 start = position;
            start.y -= size.y / 2;
            start.y += per * _eraserPhaser;

            // The sweep reaches a full collider width on each side of the centre, so its total
            // span is twice the collider's width.
            Vector2 posA = start;
            posA.x += size.x * dir;

            Vector2 posB = start;
            posB.x -= size.x * dir;

            // Vector2.Lerp clamps t to 1, so an overshoot on a band's last frame still ends
            // exactly at posB.
            _eraserPoint = Vector2.Lerp(posA, posB, _eraserTimer);

            // The band advances only after the point is computed, so this frame's shader values
            // still belong to the band that just finished.
            if (_eraserTimer >= 1)
            {
                _eraserPhaser++;
                _eraserTimer = 0;
            }

            foreach (var r in renderers)
            {
                var mat = r.material;
                if (mat.HasProperty(_ersPntId))
                {
                    mat.SetVector(_ersPntId, _eraserPoint);
                }
                if (mat.HasProperty(_ersDirId))
                {
                    mat.SetFloat(_ersDirId, dir);
                }
            }
        }
        #endregion
    }
}
