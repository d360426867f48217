/*
 * A bomb that moves in two phases. In phase one a ParaMover carries it along an arc for
 * config.flyTime and a shadow is cast at the landing point. On landing it plays a sound, and a
 * LineMover slides it on in the same direction while the spin and the slide speed drain each
 * frame. On timeout, one explosion object is moved to the bomb, reset and shown, with a sound and
 * a camera shake; that object is created once per bomb and reused.
 */
using UnityEngine;
using EvviDor.Shared.Component;
using EvviDor.Shared.Tool;

namespace EvviDor.Client
{
    public class Bomb : Projectile
    {
        public GameObject explode;
        public LineMover phase2mover;
        public ParaMover phase1mover;
        public float phase1rotate;
        public float phase2rotate;

        public int jumpTimes = 2;
        private int jumpCounter;
        private float rotateSpeed;
        private float rotateFadeSpeed;
        private float moveFadeSpeed;

        private Destroyer _explosion;
        [SerializeField]
        private AudioAsset _landSfx;
        [SerializeField]
        private AudioAsset _explodeSfx;

        protected override void Awake()
        {
            base.Awake();

            if (!_explosion)
            {
                // The explosion lives in its own object, so it stays visible after the bomb is
                // deactivated; OnDestroy removes it.
                _explosion = Instantiate(this.explode).GetComponent<Destroyer>();
                _explosion.gameObject.SetActive(false);
            }

            this.phase1mover.onFinish += OnLanded;

            // The fade rates are spread over the time left after the arc. With lifeTime 3 and
            // flyTime 1, a speed of 4 drains at 2 per second. lifeTime must be greater than
            // flyTime for these rates to be finite.
            var remainTime = config.lifeTime - config.flyTime;
            rotateFadeSpeed = phase2rotate / remainTime;
            moveFadeSpeed = config.speed / remainTime;
        }

        public override void PoolReset(bool init, int index)
        {
            base.PoolReset(init, index);
            // Every reuse starts again in phase one, with the slide mover off, the first-phase
            // spin and the full slide speed.
            this.phase2mover.Enabled(false);
            rotateSpeed = phase1rotate;
            phase2mover.moveSpeed = config.speed;
        }

        protected override void OnStartMove(Vector2 from, Vector2 vector)
        {
            // The direction is kept for the slide in OnLanded and for the spin sign in Update.
            this._direction = vector;
            this.phase1mover.StartMovement(from, vector * config.distance, config.flyTime);
            MakeSomeShadow(from + vector * config.distance, spriter.size.x * spriter.transform.localScale.x, config.flyTime);
        }

        void OnLanded()
        {
            
            AudioSource.PlayClipAtPoint(_landSfx, transform.position);

            phase2mover.StartMovement(body.position, _direction, config.speed);
            rotateSpeed = phase2rotate;
        }

        void Update()
        {
            if (phase2mover.enabled)
            {
                // Only the speed is clamped at zero. The spin keeps dropping by rotateFadeSpeed
                // per second for as long as the slide mover is enabled.
                rotateSpeed -= rotateFadeSpeed * Time.deltaTime;
                phase2mover.moveSpeed = Mathf.Max(0, phase2mover.moveSpeed - moveFadeSpeed * Time.deltaTime);
            }
            // The spin direction follows the horizontal heading, so bombs moving left and bombs
            // moving right roll opposite ways.
            float spinSign = -Shared.Tool.Util.DirSign(this._direction.x);
            spriter.transform.Rotate(0f, 0f, spinSign * rotateSpeed * Time.deltaTime);
        }

        public override void OnTimeout()
        {
            Explosion();
            shadow.gameObject.SetActive(false);
        }

        void Explosion()
        {
            // Deactivating first means the activation below runs the explosion's enable callbacks
            // again, even if it is still showing.
            if (_explosion.gameObject.activeSelf)
            {
                _explosion.gameObject.SetActive(false);
            }

            Vector3 pos = transform.position;
            _explosion.transform.position = pos;
            _explosion.Reset();
            _explosion.gameObject.SetActive(true);

            AudioSource.PlayClipAtPoint(_explodeSfx, pos);
            CameraBehaviour.instance.ShakeCamera(pos, 20);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_explosion)
            {
                Destroy(_explosion.gameObject);
            }
        }
    }
}
