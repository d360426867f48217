/*
 * Holds a Text element that shows a coloured message for a set time. The owner must call Update
 * every frame, because that is where an expired hint gets hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Shared.Type;

namespace EvviDor.UI
{
    [Serializable]
    public class HintText
    {
        public Text hint; 
        [NonSerialized] public bool isOn;
        [NonSerialized] public Interval life = new Interval();

        public void Update()
        {
            if (isOn && life)
            {
                isOn = false;
                hint.gameObject.SetActive(false);
            }
        }

        public void ShowHint(string content, float time, Color color)
        {
            // The interval restarts on every call, so a new hint gets its full time even while
            // another one is showing.
            life.Start(time);
            hint.color = color;
            hint.text = content;
            if (!isOn)
            {
                isOn = true;
                hint.gameObject.SetActive(true);
            }
        }

        public void HideHint()
        {
            isOn = false;
            hint.gameObject.SetActive(false);
        }
    }
}
