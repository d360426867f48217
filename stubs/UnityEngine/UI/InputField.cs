// Stand-in for Unity's InputField: holds its text, raising onValueChanged when it changes; the player's input
// stand-in types by setting text and raising onEndEdit.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        string content = "";
        OnChangeEvent changed = new OnChangeEvent();
        SubmitEvent endEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged { get => changed; set => changed = value; }
        public SubmitEvent onEndEdit { get => endEdit; set => endEdit = value; }

        public string text
        {
            get => content;
            set
            {
                value = value ?? "";
                if (content == value) return;
                content = value;
                changed.Invoke(content);
            }
        }
    }
}
