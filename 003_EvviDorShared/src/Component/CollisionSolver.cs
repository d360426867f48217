/*
 * Forwards every 2D trigger entry on this object to the inherited CollisionTest.
 */
using UnityEngine;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.Shared.Component
{
    public class CollisionSolver : CollisionTester
    {
        void OnTriggerEnter2D(Collider2D col)
        {
            CollisionTest(col);
        }
    }
}
