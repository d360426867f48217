// Stand-in for Unity's ToggleGroup: of its toggles that are active, turning one on turns the others off; as with
// Unity's default (allowSwitchOff unset), the one on stays on when clicked.
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        Toggle[] Members() => FindObjectsOfType<Toggle>().Where(t => t.group == this && t.IsActive()).ToArray();

        internal bool AnyTogglesOn() => Members().Any(t => t.isOn);

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var other in Members())
                if (other != toggle) other.isOn = false;
        }
    }
}
