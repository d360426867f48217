/*
 * Base for one-time tutorials keyed by a PlayerPrefs entry. While the key is absent, TryStart
 * instantiates a copy of this object under a parent, either at once or after a delay run on the
 * game controller. Complete writes the key so later triggers fail. SpawnScale grows a transform
 * from zero to full size.
 */
using System.Collections;
using UnityEngine;
using EvviDor.Client;
using EvviDor.Shared.Tool;

namespace EvviDor.UI
{
    /// <summary>
    /// 引导
    /// </summary>
    public abstract class TutorialController:MonoBehaviour
    {
        public const string CompleteValue = "Done";
        public string key = "Tutorial";

        public bool Trigger()
        {
            // Only the key's presence matters; any stored value, not just CompleteValue, stops the
            // tutorial.
            return !PlayerPrefs.HasKey(key);
        }

        public void TryStart(Transform tran, float time = 0)
        {
            if (Trigger())
            {
                if (time <= 0)
                {
                    Instantiate(gameObject, tran, false);
                    return;
                }
                // The delay runs on the game controller's coroutine host, so it does not depend on
                // this object being active.
                Singleton<GameController>.instance.StartCoroutine(SpawnCoroutine(tran, time));
            }
        }

        public void OnClickElement(RectTransform element)
        {
            element.gameObject.SetActive(false);
        }

        public void Complete()
        {
            PlayerPrefs.SetString(key, CompleteValue);
        }

        public void ScaleIn(Transform tran,float speed = 10)
        {
            StartCoroutine(SpawnScale(tran, speed));
        }

        public IEnumerator SpawnScale(Transform tran, float speed)
        {
            float timer = 0;
            tran.gameObject.SetActive(true);
            tran.localScale = Vector3.zero;
            while (timer < 1)
            {
                // Scale rises by speed per second, so at speed 10 it reaches full size in about
                // 0.1 s. The final scale is then snapped to exactly one.
                timer += Time.deltaTime * speed;
                tran.localScale = new Vector3(timer, timer, timer);
                yield return null;
            }
            tran.localScale = Vector3.one;
        }

        private IEnumerator SpawnCoroutine(Transform tran, float time)
        {
            yield return new WaitForSeconds(time);
            Instantiate(gameObject, tran, false);
        }
    }
}
