/*
 * Bit flags for kinds of pointer input, which can be combined with bitwise OR.
 */
using System;

namespace EvviDor.UI
{
    [Flags]
    public enum InputType
    {
        PressDown = 1 << 0,
        PressUp = 1 << 1,
        Drag = 1 << 2,
    }
}
