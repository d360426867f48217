/*
 * Byte-backed match phases, numbered 0 to 5 from None to Close.
 */
using System;

namespace EvviDor.Shared.Type
{
    public enum GameState : byte
    {
        None = 0,
        Prepare = 1,
        Start = 2,
        Battle = 3,
        End = 4,
        Close = 5
    }
}
