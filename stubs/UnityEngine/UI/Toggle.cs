// Stand-in for Unity's Toggle: holds isOn and raises onValueChanged when it changes; a click (from the player's
// input stand-in, through IPointerClickHandler) flips it when active and interactable.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        bool on = true;
        ToggleEvent changed = new ToggleEvent();

        public ToggleEvent onValueChanged { get => changed; set => changed = value; }

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                changed.Invoke(on);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }
}
