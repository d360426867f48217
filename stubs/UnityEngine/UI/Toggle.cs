// Stand-in for Unity's Toggle: holds isOn and raises onValueChanged when it changes; a click (from the player's
// input stand-in, through IPointerClickHandler) flips it when active and interactable. In a group (set in the
// inspector), turning on turns the group's others off first, and turning off the group's only one on leaves it on.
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
        ToggleGroup toggleGroup;

        public ToggleEvent onValueChanged { get => changed; set => changed = value; }
        public ToggleGroup group { get => toggleGroup; set => toggleGroup = value; }

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (toggleGroup && toggleGroup.isActiveAndEnabled && IsActive() && (on || !toggleGroup.AnyTogglesOn()))
                {
                    on = true;
                    toggleGroup.NotifyToggleOn(this);
                }
                changed.Invoke(on);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }
}
