// Stand-in for Unity's CanvasScaler: holds its reference resolution and width/height match.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        Vector2 resolution = new Vector2(800, 600);
        float match;

        public Vector2 referenceResolution { get => resolution; set => resolution = value; }
        public float matchWidthOrHeight { get => match; set => match = value; }
    }
}
