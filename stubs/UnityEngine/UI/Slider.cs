// Stand-in for Unity's Slider: holds a value in Unity's default range 0..1 and raises onValueChanged when it changes;
// a drag (from the player's input stand-in, through IDragHandler) sets it from where the pointer is along the
// slider's width, left to right, when active and interactable.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IDragHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float current;
        SliderEvent changed = new SliderEvent();

        public SliderEvent onValueChanged { get => changed; set => changed = value; }

        public float value
        {
            get => current;
            set
            {
                value = Mathf.Clamp01(value);
                if (current == value) return;
                current = value;
                changed.Invoke(current);
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            var rect = Rect;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, eventData.position, eventData.pressEventCamera, out var local);
            value = (local.x - rect.rect.x) / rect.rect.width;
        }
    }
}
