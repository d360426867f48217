// Stand-in for Unity's ScrollRect: a scrolled view (nothing scrolls here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
    }
}
