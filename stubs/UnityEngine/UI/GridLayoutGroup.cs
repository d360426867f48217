// Stand-in for Unity's GridLayoutGroup: a grid layout of its children (nothing is laid out here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GridLayoutGroup : UIBehaviour
    {
    }
}
