// Stand-in for Unity's PointerEventData: a pointer (touch or mouse) event, made by the player's input stand-in;
// positions are in screen pixels.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        /// The camera of the canvas pressed: null for a screen-space overlay canvas.
        public Camera pressEventCamera { get; set; }
    }
}
