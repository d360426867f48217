/*
 * A projectile that shows a random word, one letter per child Text, and grows the letters in one
 * after another. It keeps an emoji element turned by half a turn whenever the bullet points into
 * the left half. Its OnStartMove only turns the bullet to face the direction when _forward is set
 * and does not call the base, so the mover is never started from here.
 */
using Krowten.Core;
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Shared.Component;
using EvviDor.Shared.Config;

namespace EvviDor.Client
{
    public class WordBullet : Projectile
    {
        [SerializeField] private bool _faceCamera;
        [SerializeField] bool _forward;
        [SerializeField] string[] _words;
        public RectTransform EmojiRectTransform;

        private Text[] _texts;
        private float _startTimer;
        [SerializeField] private float _growSpeed=15;

        public override void PoolReset(bool init, int index)
        {
            base.PoolReset(init, index);

            _startTimer = 0;
            var word = _words.Random();
            for (var i = 0; i < _texts.Length; i++)
            {
                _texts[i].transform.localScale = Vector3.zero;
                // Each word that can be picked needs at least as many characters as there are Text
                // children.
                _texts[i].text = word[i].ToString();
            }
        }

        void Update()
        {
            _startTimer += Time.deltaTime*_growSpeed;
            for (int i = 0; i < _texts.Length; i++)
            {
                var txt = _texts[(_texts.Length - 1) - i];
                if (_faceCamera)
                {
                    txt.transform.rotation = Quaternion.identity;
                }
                // Letters are walked from the last Text backwards, each starting one timer unit
                // after the one before; with a _growSpeed of 15, the second letter reaches full
                // size 2/15 s in, and Lerp clamps at one.
                var val = _startTimer - i;
                if (val < _texts.Length && val > 0)
                {
                    txt.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, val);
                }
            }

            if (transform.localEulerAngles.z <= 90 || transform.localEulerAngles.z >= 270)
            {
                EmojiRectTransform.localEulerAngles = Vector3.zero;
            }
            else
            {
                EmojiRectTransform.localEulerAngles = new Vector3(0, 0, -180);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            _texts = GetComponentsInChildren<Text>();
        }

        protected override void OnStartMove(Vector2 pos, Vector2 dir)
        {
            if (_forward)
            {
                var angle = body.rotation = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            }
            
        }
    }
}
