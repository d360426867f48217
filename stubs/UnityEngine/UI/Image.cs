// Stand-in for Unity's Image: holds its sprite and fill amount; nothing drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        Sprite image;
        float fill = 1f;

        public Sprite sprite { get => image; set => image = value; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }
}
