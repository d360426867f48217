// Stand-in for Unity's Slider: holds a value in Unity's default range 0..1 and raises onValueChanged when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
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
    }
}
