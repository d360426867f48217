/*
 * A component with no fields or behavior of its own.
 */
using UnityEngine;

namespace EvviDor.UI {
    public class RevengeReport : MonoBehaviour {

    }
}
