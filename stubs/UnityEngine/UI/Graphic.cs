// Stand-in for Unity's Graphic: the base of UI elements that would be drawn; holds its color.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color tint = Color.white;

        public virtual Color color { get => tint; set => tint = value; }

        public RectTransform rectTransform => Rect;

        /// Would fade the drawn alpha (not the color) over duration: nothing is drawn.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
    }
}
