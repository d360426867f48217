/*
 * Chat view with an input field; SendMyWords reads the text and returns on empty input.
 */
using UnityEngine;
using UnityEngine.UI;

using EvviDor.UI;

namespace EvviDor.UI
{
    public class ChatUiew : BaseUiew<ChatUiew>
    {
        public InputField inputField;
        public void SendMyWords()
        {
            string words = inputField.text;
            if (string.IsNullOrEmpty(words))
                return;
        }   
    }
}
