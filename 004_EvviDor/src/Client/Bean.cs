/*
 * A pooled bean. Init sets its id and sprite, then shows the panda object when score is above 1
 * and the origin renderer otherwise. StartPopcorn places the bean at a start point and runs a
 * coroutine that moves it to a target in about scatterTime seconds. PoolReset stops that coroutine
 * so a reused bean doesn't keep flying toward an old target.
 */
using UnityEngine;
using System.Collections;
using EvviDor.Shared.Interface;
using EvviDor.Shared.Tool;

namespace EvviDor.Client
{
    public class Bean : MonoBehaviour, IPoolable
    {
        public short id;
        [System.NonSerialized]
        public int index;
        [System.NonSerialized]
        public Transform trans;
        public GameObject panda;
        public SpriteRenderer origin;

        public float growSpeed = 4f;
        public float scatterTime = 0.3f;

        private float _moveSpeed;
        private SpriteRenderer _renderer;

        void Awake()
        {
            this.trans = transform;
            this._renderer = GetComponent<SpriteRenderer>();
        }

        public void Init(short bid, Sprite icon, int score)
        {
            this.id = bid;
            this._renderer.sprite = icon;
            if (score > 1)
            {
                this.origin.enabled = false;
                this.panda.gameObject.SetActive(true);
            }
            else
            {
                this.origin.enabled = true;
                this.panda.gameObject.SetActive(false);
            }
        }

        public void SetSprite(Sprite icon)
        {
            this._renderer.sprite = icon;
        }

        public void PoolReset(bool init, int ind)
        {
            this.index = ind;
            this.StopAllCoroutines();
        }

        public void StartPopcorn(Vector2 from, Vector2 to)
        {
            trans.position = from;
            // Speed is distance divided by scatterTime, so every scatter takes about the same
            // time. For example, 3 units with a scatterTime of 0.3 s gives 10 units per second.
            _moveSpeed = (to - from).magnitude / scatterTime;
            StartCoroutine(BlowingPopcorn(to));
        }

        public void StartGrowing()
        {
            
        }

        IEnumerator BlowingPopcorn(Vector2 pos)
        {
            // MoveTowards stops exactly on the target without passing it, so this exact equality
            // check does end the loop.
            while ((Vector2)trans.position != pos)
            {
                trans.position = Vector2.MoveTowards(trans.position, pos, _moveSpeed * Time.deltaTime);
                yield return null;
            }
        }
    }
}
