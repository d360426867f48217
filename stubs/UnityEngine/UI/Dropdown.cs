// Stand-in for Unity's Dropdown: holds its options and the chosen index, raising onValueChanged when it changes
// (as in Unity, setting the value does nothing while there are no options).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        List<OptionData> choices = new List<OptionData>();
        int chosen;
        DropdownEvent changed = new DropdownEvent();

        public List<OptionData> options { get => choices; set => choices = value ?? new List<OptionData>(); }
        public DropdownEvent onValueChanged { get => changed; set => changed = value; }

        public int value
        {
            get => chosen;
            set
            {
                if (value == chosen || choices.Count == 0) return;
                chosen = Mathf.Clamp(value, 0, choices.Count - 1);
                changed.Invoke(chosen);
            }
        }

        public void AddOptions(List<OptionData> options) => choices.AddRange(options);

        public void ClearOptions()
        {
            choices.Clear();
            chosen = 0;
        }
    }
}
