/*
 * Enums for a skill's kind, its use polarity and its targeting.
 */
using System;

namespace EvviDor.Shared.Type
{
    public enum SkillType
    {
        None = 0,
        Skill = 1 << 0,
        Item = 1 << 1,
    }

    public enum UseType : byte
    {
        None = 0,
        Positive,
        Negative,
    }

    public enum SkillTargetType : byte
    {
        None = 0,
        Lock = 1 << 0,
        Direct = 1 << 1,
        /// <summary>
        /// Range is 3, which is Lock | Direct, so a bit test for either also matches Range.
        /// </summary>
        Range = 3,
    }
}
