// Stand-in for Unity's CanvasGroup: holds the alpha of a UI subtree.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        float opacity = 1f;

        public float alpha { get => opacity; set => opacity = Mathf.Clamp01(value); }
    }
}
