/*
 * Networked floating text that drifts to the left. On the first state sync it reads speed, scale,
 * lifetime and text, in that order, and applies them. Update then moves the text each frame and
 * deactivates it once its age reaches the lifetime. PoolReset sets the age back to zero so a
 * reused instance lives its full time again.
 */
using UnityEngine;
using UnityEngine.UI;
using Krowten;
using EvviDor.Shared.Interface;

namespace EvviDor.Client
{
    public class Bullshit : NetBehaviour, IPoolable
    {
        public Text words;

        private float _moveSpeed;
        private float _size;
        private Transform _transform;

        private float _lifeTime;
        private float _lifeCounter;
        private string _content;
        void Awake()
        {
            this._transform = transform;
        }

        public void PoolReset(bool init, int index)
        {

            this._lifeCounter = 0f;
        }

        protected override void OnPubVars(UnityEngine.Networking.NetworkReader reader, bool init)
        {
            // Only the first sync carries these values and later syncs are ignored. The reads must
            // follow the same order in which the values were written.
            if (init)
            {
                this._moveSpeed = reader.ReadSingle();
                this._size = reader.ReadSingle();
                this._lifeTime = reader.ReadSingle();
                this._transform.localScale = new Vector2(_size, _size);
                this._content = reader.ReadString();
                this.words.text = this._content;
            }
        }
        
        void Update()
        {
            float deltaTime = Time.deltaTime;
            this._lifeCounter += deltaTime;
            // Moves at _moveSpeed units per second of scaled time, so a change to the global time
            // scale also slows or stops the drift.
            this._transform.position += Vector3.left * this._moveSpeed * deltaTime;
            if (this._lifeCounter >= this._lifeTime)
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
