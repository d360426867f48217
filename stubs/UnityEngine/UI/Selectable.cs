// Stand-in for Unity's Selectable: the base of UI controls, interactable or not; pointer presses come from the
// player's input stand-in (through the IPointer*Handler interfaces).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        bool isInteractable = true;
        Image targetImage;
        [System.NonSerialized] bool isPointerDown;

        public bool interactable { get => isInteractable; set => isInteractable = value; }

        /// The target graphic as an Image; unset, the Image on this object.
        public Image image { get => targetImage ? targetImage : GetComponent<Image>(); set => targetImage = value; }

        public virtual bool IsInteractable() => isInteractable;

        /// Held down by the pointer, while active and interactable.
        protected bool IsPressed() => IsActive() && IsInteractable() && isPointerDown;

        public virtual void OnPointerDown(PointerEventData eventData) => isPointerDown = true;
        public virtual void OnPointerUp(PointerEventData eventData) => isPointerDown = false;
    }
}
