/*
 * Byte error codes grouped by region. Regions do not affect values, which run 1 to 5 across
 * groups, with 0 unknown.
 */
using MessagePack;
using System;

namespace EvviDor.Shared.Type
{
    public enum ExCode : byte
    {
        Unknown = 0,
        #region Normal
        #endregion

        #region Auth
        Timeout = 1, BattleFull = 2,
        ProfileNotExists = 3, WrongId = 4,
        #endregion

        #region Client
        IllegalOperation = 5,
        #endregion
    }
}
