/*
 * Shows full-screen overlay images. Each start method activates an image and, except for blink,
 * sets its Destroyer lifetime. The eraser and mosaic effects also fade their image in from alpha 0
 * to 1 over 0.5 s. All fades share one coroutine handle, so starting a fade stops any fade in
 * progress.
 */
using UnityEngine;
using System.Collections;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Component;
using UnityEngine.UI;

namespace EvviDor.Client
{
    public class ScreenEffect : Singleton<ScreenEffect>
    {
        [System.Serializable]
        public class EraserVfx
        {
            public Image image;
            public Destroyer life;
        }

        [System.Serializable]
        public class MosaicsVfx
        {
            public Image image;
            public Destroyer life;
        }

        [System.Serializable]
        public class BlinkVfx
        {
            public Image image;
            public Destroyer life;
        }

        [System.Serializable]
        public class SoapVfx
        {
            public Image image;
            public Destroyer life;
        }

        public EraserVfx eraserVfx;
        public BlinkVfx blinkVfx;
        public SoapVfx soapVfx;
        public MosaicsVfx mosaicsVfx;

        /// <summary>
        /// Handle of the running fade; cleared when the fade ends or is stopped.
        /// </summary>
        Coroutine _alphaFading;

        public void StartEraserVfx(float time)
        {
            eraserVfx.image.gameObject.SetActive(true);
            eraserVfx.life.LifeTime = time;
            _alphaFading = StartCoroutine(AlphaFading(eraserVfx.image, 0, 1, 0.5f));
        }

        public void StopEraserVfx()
        {
            // Stops whichever fade is running, including a mosaic fade.
            StopFading();
            eraserVfx.image.gameObject.SetActive(false);
        }

        /// <summary>
        /// Blink sets no lifetime here, unlike the other effects.
        /// </summary>
        public void StartBlinkVfx()
        {
            blinkVfx.image.gameObject.SetActive(true);
        }

        public void StartSoapVfx(float time)
        {
            soapVfx.image.gameObject.SetActive(true);
            soapVfx.life.LifeTime = time;
        }

        public void StartMosaicsVfx(float time)
        {
            mosaicsVfx.image.gameObject.SetActive(true);
            mosaicsVfx.life.LifeTime = time;
            _alphaFading = StartCoroutine(AlphaFading(mosaicsVfx.image, 0, 1, 0.5f));
        }

        /// <summary>
        /// StopFading runs before the first yield, while _alphaFading still holds the previous
        /// fade, so only the old fade is stopped; the caller then stores the new handle. Example:
        /// with time 0.5, alpha is 0.5 after 0.25 s, and it ends exactly at a2.
        /// </summary>
        IEnumerator AlphaFading(Image image, float a1, float a2, float time)
        {
            StopFading();
            Color color = image.color;
            color.a = a1;
            image.color = color;

            var timer = 0f;
            while(timer < time)
            {
                color = image.color;
                color.a = Mathf.Lerp(a1, a2, timer / time);
                image.color = color;
                timer += Time.deltaTime;
                yield return null;
            }
            color = image.color;
            color.a = a2;
            image.color = color;
            _alphaFading = null;
        }

        void StopFading()
        {
            if (_alphaFading != null)
            {
                StopCoroutine(_alphaFading);
                _alphaFading = null;
            }
        }
    }
}
