/*
 * Three ways a value can be scaled, stored as int 0, 1 and 2.
 */
using System;

namespace EvviDor.Shared.Type
{
    public enum ScaleType
    {
        Percent,
        Adder,
        Force
    }
}
