/*
 * Plays the pre-battle countdown. StartCount scales the animator so its current clip spans the
 * given time, then closes the panel once that much real time has passed. SetNumber swaps the digit
 * sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Client;

namespace EvviDor.UI
{
    public class BattleStartCdUiew : BaseUiew<BattleStartCdUiew>
    {
        public Sprite[] numbers;

        public Image startImage;
        public Image numberImage;

        private Animator _animator;
        //图文数字范围
        private const int MaxNumber = 9;

        protected override void Awake()
        {
            base.Awake();
            _animator = GetComponent<Animator>();
        }

        public override void OnSpawn()
        {
            
        }

        private void ShowNumber(bool value)
        {
            startImage.gameObject.SetActive(!value);
            numberImage.gameObject.SetActive(value);
            _animator.enabled = !value;
        }

        public void StartCount(float time)
        {
            float length = _animator.GetCurrentAnimatorStateInfo(0).length;
            // Speed is clip length divided by the wanted time; a 1.5 s clip over a 3 s countdown
            // plays at 0.5.
            _animator.speed = length/time;
            StartCoroutine(Countdown(time));
        }

        public void SetNumber(int num)
        {
            // Values above 9 are rejected, and numbers needs a sprite for each accepted value.
            if (num > MaxNumber)
            {
                Debug.LogError("number too large");
                return;
            }
            numberImage.sprite = numbers[num];
        }

        private IEnumerator Countdown(float time)
        {
            // Waits in real time, so the close comes after the real duration even when the game's
            // time scale changes.
            yield return new WaitForSecondsRealtime(time);
            UIManager.instance.CloseUI<BattleStartCdUiew>(this);
        }
    }
}
