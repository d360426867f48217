/*
 * Unity tag names kept as string constants for tag comparisons.
 */
using UnityEngine;

namespace EvviDor.Shared.Type
{
    public class Tag
    {
        public const string Player = "Player";
    }
}
