// Stand-in for Unity's Canvas: the root of a UI; holds its sort order and camera (null: a screen-space overlay).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        int order;
        Camera eventCamera;

        public int sortingOrder { get => order; set => order = value; }
        public Camera worldCamera { get => eventCamera; set => eventCamera = value; }
    }
}
