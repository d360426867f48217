/*
 * Caches Unity layer indices looked up by name when the class is first used; a name Unity doesn't
 * know gives -1.
 */
using UnityEngine;

namespace EvviDor.Shared.Type
{
    public class Layer
    {
        static public int ground = LayerMask.NameToLayer("Ground");
        static public int projectile = LayerMask.NameToLayer("Projectile");
        static public int player = LayerMask.NameToLayer("Player");
        static public int misc = LayerMask.NameToLayer("Misc");
    }
}
