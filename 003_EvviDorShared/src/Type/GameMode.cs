/*
 * Byte enums for how a match is found and which mode it plays, with zero meaning none.
 */
using System;

namespace EvviDor.Shared.Type
{
    public enum MatchMode : byte
    {
        None = 0,
        MatchMaking = 1,
        Ranking = 2,
    }

    public enum GameMode : byte
    {
        None = 0,
        DeathMatch = 1,
        Competition = 2,
    }
}
