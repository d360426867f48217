/*
 * Positioned uGUI text tip with an optional lifetime. Init must run before Show, because it caches
 * the RectTransform. Updating reports whether the tip is still shown and hides it once its
 * lifetime ends.
 */
using EvviDor.Shared.Type;
using UnityEngine;
using UnityEngine.UI;

namespace EvviDor.UI
{
    /// <summary>
    /// 一个简单的uGUI tooltip
    /// </summary>
    public class Tooltip : MonoBehaviour
    {
        [SerializeField]
        private Text _content;

        private RectTransform _rectTransform;
        private Interval _life = new Interval();

        [System.NonSerialized]
        public bool activated;

        public void Init()
        {
            activated = false;
            _rectTransform = GetComponent<RectTransform>();
        }
        public void Show(Vector2 pos, string text, float time = -1)
        {
            _life.Start(time);
            _content.text = text;
            _rectTransform.anchoredPosition = pos;
            gameObject.SetActive(true);
            activated = true;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            activated = false;
        }

        /// <summary>
        /// 正在更新
        /// </summary>
        public bool Updating()
        {
            if (activated == false)
                return false;
            // A negative length, as with the default time of -1, keeps the tip shown until Hide is
            // called.
            if (_life.length < 0)
                return true;
            // Once the interval converts to true, the tip hides itself and reports false.
            if (_life)
            {
                Hide();
                return false;
            }
            return true;
        }
    }
}
