/*
 * Holds two global static flags, offline and startFromBattle, both false by default.
 */
using UnityEngine;

namespace EvviDor.Client
{
    public static class Test
    {
        public static bool offline;
        public static bool startFromBattle;
    }
}
