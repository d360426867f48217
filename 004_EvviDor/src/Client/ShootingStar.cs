/*
 * A pooled star that drops straight down from a ceiling height onto a target point at constant
 * speed and stops there. When it is destroyed over the network, it plays its open animation and
 * spark and hands its removal to its Destroyer, and PoolReset restores its idle state.
 */
using Krowten;
using UnityEngine;
using EvviDor.Shared.Component;
using EvviDor.Shared.Interface;

namespace EvviDor.Client
{
    public partial class ShootingStar : NetBehaviour, IPoolable
    {
        public float fallTime = 1f;
        public float ceiling;
        private float _speed;
        private Vector2 _targetPos;
        [SerializeField] private GameObject _openSpark;
        private Animator _animator;
        private Destroyer _destroyer;

        private void Awake()
        {
            _animator  = GetComponent<Animator>();
            _destroyer = GetComponent<Destroyer>();
        }

        private void Update()
        {
            transform.position = Vector2.MoveTowards(transform.position, _targetPos, _speed*Time.deltaTime);
            if ((Vector2)transform.position == _targetPos)
            {
                // Disabling the component stops further Update calls once the target is reached.
                enabled = false;
            }
        }

        public override void OnNetDestroy()
        {
            OnBlowUp();
        }

        private void OnBlowUp()
        {
            enabled = false;
            _animator.SetTrigger("open");
            _openSpark.gameObject.SetActive(true);
            _destroyer.enabled = true;
        }

        public void OnTimeout()
        {
        }

        public void PoolReset(bool init, int index)
        {
            enabled = true;
            _animator.Play("idle");
            _destroyer.enabled = false;
            _openSpark.gameObject.SetActive(false);
        }

        public void SetPosition(Vector2 position)
        {
            var pos = position;
            _targetPos = pos;
            pos.y = ceiling;
            transform.position = pos;
            // This speed makes the fall last fallTime; a ceiling of 10, a target y of 2 and a
            // fallTime of 1 give 8 units per second.
            _speed = (ceiling - _targetPos.y)/fallTime;
        }
    }
}
