// Stand-in for Unity's Dropdown: holds its options and the chosen index, raising onValueChanged when it changes
// (as in Unity, setting the value does nothing while there are no options). A click (from the player's input
// stand-in) opens its list under it, "Dropdown List", one toggle per option named "Item <index>: <text>", the chosen
// one on; a click on one chooses it and closes the list.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable, IPointerClickHandler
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
        [NonSerialized] GameObject list;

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

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable() || list) return;
            list = new GameObject("Dropdown List");
            list.transform.SetParent(transform, false);
            for (int i = 0; i < choices.Count; i++)
            {
                var item = new GameObject("Item " + i + ": " + choices[i].text);
                item.transform.SetParent(list.transform, false);
                item.AddComponent<Text>().text = choices[i].text;
                var toggle = item.AddComponent<Toggle>();
                toggle.isOn = i == chosen;
                int index = i;
                toggle.onValueChanged.AddListener(_ => OnSelectItem(index));
            }
        }

        void OnSelectItem(int index)
        {
            value = index;
            Destroy(list);
        }

        public void AddOptions(List<OptionData> options) => choices.AddRange(options);

        public void ClearOptions()
        {
            choices.Clear();
            chosen = 0;
        }
    }
}
