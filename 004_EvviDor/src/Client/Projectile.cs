/*
 * Base bullet behaviour. It reads its BulletConfig, resets scale, life and flight time from that
 * config when reused, and launches along a line or a landing/parabolic arc through RigidMover,
 * placing a ground shadow for arcs. PoolReset overwrites what SetShooter sets, so SetShooter must
 * come after it and before StartMovement, which reads the enlarged scale for the shadow width.
 * Each physics step it overlap-casts its collider against the contact filter, skips anything under
 * the shooter's root and passes other hits to OnCollisionCast, which ends the bullet on ground
 * when _ground is set.
 */
using Krowten;
using System;
using UnityEngine;
using EvviDor.Shared.Component;
using EvviDor.Shared.Config;
using EvviDor.Shared.Interface;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.Client
{

    public class Projectile : NetBehaviour, IPoolable, IProjectile, ITeam
    {

        [SerializeField] bool _flipX  = false;
        [SerializeField] bool _scaleX = false;
        [SerializeField] bool _onlyFlying = false;
        [Tooltip("额外的方向*矢量")]
        [SerializeField] bool _multiplyDistance = false;
        [Tooltip("面向前进方向(Line Only)")]
        [SerializeField] bool _faceForward = false;
        [ConfigId(typeof(BulletConfig))]
        [SerializeField] int _config;
        protected Collider2D coldr;
        [SerializeField] ContactFilter2D _contact;
        [SerializeField] Transform _spark;
        [SerializeField] AudioAsset _hitSfx;
        [NonSerialized] public SpriteRenderer spriter;
        [SerializeField] bool _ground = true;
        [SerializeField] LandShadow _landShadow;
        [SerializeField] float _rotateSpeed;
        protected Rigidbody2D body;
        protected Player shooter;
        protected BulletConfig config;
        protected RigidMover  mover;
        protected Destroyer   life;
        protected LandShadow  shadow;
        protected ComponentPool<Transform> sparks;
        protected float flyTime;
        protected AudioSource audio;
        protected Vector2 _direction;

        /// <summary>
        /// This buffer has a single entry, so each cast reports at most one hit per physics step.
        /// </summary>
        private RaycastHit2D[] _raycast = new RaycastHit2D[1];

        [NonSerialized] public byte localId;

        public sbyte teamId
        {
            // The value comes from the shooter, so reading it throws until SetShooter has run.
            get { return shooter.teamId; }
        }

        public bool flying
        {
            // True while the elapsed life is within flyTime; with a flyTime of 0.5, a bullet that
            // is 0.6 s old is no longer flying.
            get { return life.timePass <= flyTime; }
        }

        public bool moving
        {
            get { return mover.enabled; }
        }

        protected virtual void Awake()
        {
            // load config
            if (config == null)
            {
                config = ConfigObject<BulletConfig>.Find(_config);
            }
            // load components
            life    = GetComponent<Destroyer>();
            mover   = GetComponent<RigidMover>();
            body    = GetComponent<Rigidbody2D>();
            coldr   = GetComponentInChildren<Collider2D>();
            spriter = GetComponentInChildren<SpriteRenderer>();
            audio   = GetComponent<AudioSource>();
            // Other life types are reset from config right here, but NetDestroy bullets are not
            // reset in Awake.
            if (life.type != LifeType.NetDestroy)
            {
                PoolReset(true, 0);
            }
        }

        public virtual void PoolReset(bool init, int index)
        {
            // Undoes any enlargement from SetShooter and restores the config life and flight times
            // before reuse.
            transform.localScale = Vector2.one;
            life.LifeTime = config.lifeTime;
            flyTime       = config.flyTime;
            if (shadow)
            {
                shadow.gameObject.SetActive(false);
            }
            if (_rotateSpeed > 0)
            {
                body.rotation = 0;
            }

            if (mover)
            {
                mover.Enabled(false);
            }
        }

        public void Collision(bool active)
        {
            coldr.enabled = active;
        }

        public void SetShooter(Player from)
        {
            // Only forms above 1 change the bullet: its lifetime becomes the stretched length
            // divided by speed, and its scale grows by the form. With lifeTime 2, speed 5 and form
            // 2, the length is 14, the lifetime is 2.8 s and the scale doubles.
            if (from.form > 1)
            {
                life.LifeTime = GetLength(from.form) / config.speed;
                transform.localScale *= from.form;
            }
            shooter = from;
        }

        public float GetLength(float size)
        {
            // The config is loaded here as well, so the length can be computed while config is
            // still unset.
            if (config == null)
            {
                config = ConfigObject<BulletConfig>.Find(_config);
            }
            // The base travel distance of lifeTime*speed, plus 4 units for each form step above 1.
            return config.lifeTime * config.speed + (size - 1)*4f;
        }

        public void StartMovement(Vector2 pos, Vector2 dir)
        {
            if (dir == Vector2.zero)
            {
                // The error is only logged, and the movement still starts with the zero vector.
                Debug.LogError("mover dir zero");
            }
            FlipScaleX(dir.x);
            FlipSpriteX(dir.x);
            OnStartMove(pos, dir);
        }

        protected virtual void OnStartMove(Vector2 from, Vector2 vector)
        {
            switch (mover.type)
            {
                case MoverType.Line:
                    if (_faceForward)
                    {
                        transform.eulerAngles = new Vector3(0, 0, Util.DirToAngle(vector, false));
                    }
                    mover.StartMovement(from, vector, config.speed);
                    break;
                case MoverType.Land:
                case MoverType.Parabola:
                    float value = 0;
                    float shadowTime = 0;
                    // For arcs the vector is the landing offset, optionally scaled by the config
                    // distance, and the shadow is placed at from + vector.
                    if (_multiplyDistance)
                    {
                        vector *= config.distance;
                    }
                    switch (mover.moveBy)
                    {
                        case MoveBy.Speed:
                            value = config.speed;
                            // This is the time to land at constant speed; an offset of (3, 4) at
                            // speed 5 gives the shadow 1 s.
                            shadowTime = vector.magnitude / value;
                            break;
                        case MoveBy.Time:
                            value = config.flyTime;
                            shadowTime = config.flyTime;
                            break;
                    }
                    mover.StartMovement(from, vector, value);
                    MakeSomeShadow(from + vector, spriter.size.x * transform.localScale.x, shadowTime);
                    break;
                // Any other mover type is not started here.
                default:
                    break;
            }
        }

        /// <summary>
        /// 子弹水平翻转
        /// </summary>
        /// <param name="dir"></param>
        private void FlipSpriteX(float dir)
        {
            if (_flipX)
            {
                spriter.flipX = dir < 0;
            }
        }

        /// <summary>
        /// 子弹缩放X轴
        /// </summary>
        /// <param name="dir"></param>
        private void FlipScaleX(float dir)
        {
            if (_scaleX)
            {
                Vector3 scale = transform.localScale;
                // Keeps the scale's magnitude, including any form enlargement, and takes only the
                // sign from the direction.
                scale.x = Mathf.Abs(scale.x)*Shared.Tool.Util.DirSign(dir);
                transform.localScale = scale;
            }
        }

        /// <summary>
        /// 生成追踪型阴影
        /// </summary>
        protected virtual void MakeSomeShadow(Vector2 pos, float size, float time)
        {
            if (_landShadow)
            {
                // Each bullet creates one shadow on first need and reuses it; it is instantiated
                // without a parent, so OnDestroy destroys it separately.
                if (!shadow)
                {
                    shadow = Instantiate(_landShadow);
                    shadow.gameObject.SetActive(false);
                }
                shadow.gameObject.SetActive(true);
                shadow.MakeShadow(pos, size, time);
            }
        }
        /// <summary>
        /// 使用 CompomentPool 生成火花
        /// </summary>
        /// <param name="point"></param>
        protected Transform MakeSomeSpark(Vector2 point)
        {
            //Instantiate particle effect
            if (_spark)
            {
                if (sparks == null)
                {
                    // The spark pool is created on the first spark.
                    sparks = new ComponentPool<Transform>(_spark, 15);
                }
                var spawn = sparks.Spawn();
                spawn.position = point;
                spawn.gameObject.SetActive(true);
                return spawn;
            }
            return null;
        }

        protected void MakeSomeNoise(Vector2 point)
        {
            AudioSource.PlayClipAtPoint(_hitSfx.clip, point, 10f);
        }
        
        public virtual void OnHitAt(Vector2 point)
        {
            MakeSomeSpark(point);
            MakeSomeNoise(point);
            life.Shutdown(Time.time, true);
        }

        public virtual void OnTimeout()
        {
        }

        protected virtual void OnDestroy()
        {
            if (sparks != null)
            {
                sparks.Clear();
            }
            if (shadow)
            {
                Destroy(shadow.gameObject);
            }
        }

        protected virtual void FixedUpdate()
        {
            if (_rotateSpeed > 0)
            {
                body.rotation += _rotateSpeed * Time.deltaTime;
            }
            // With _onlyFlying set, collisions are tested only during the flight window, and a
            // filter with nothing enabled skips the test entirely.
            if (!_onlyFlying || flying)
            {
                if (_contact.isFiltering)
                {
                    // Casting with a zero direction checks only what already overlaps the collider
                    // where it is.
                    var cnt = coldr.Cast(Vector2.zero, _contact, _raycast);
                    for (int i = 0; i < cnt && i < _raycast.Length; i++)
                    {
                        RaycastHit2D other = _raycast[i];
                        if (OwnerTest(other.transform))
                        {
                            Debug.Log("[bullet]can't fuck yourself");
                            continue;
                        }
                        OnCollisionCast(other);
                    }
                }
            }
        }

        protected virtual void OnCollisionCast(RaycastHit2D raycast)
        {
            // hit ground
            if (_ground && raycast.LayerTest(Layer.ground))
            {
                life.Shutdown(Time.time, true);
            }
        }

        public bool OwnerTest(Transform other)
        {
            // Root transforms are compared, so a collider anywhere in the shooter's hierarchy
            // counts as the shooter.
            return (shooter.transform.root == other.root);
        }

    }



}
