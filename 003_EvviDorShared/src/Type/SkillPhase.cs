/*
 * Byte constants naming the phases of a skill, numbered 0 to 9 in declaration order from None
 * through Break.
 */
namespace EvviDor.Shared.Type
{
    public class SkillPhase
    {
        public const byte None = 0;
        public const byte Ready = 1;
        public const byte Start = 2;
        public const byte PreCast = 3;
        public const byte PreCasted = 4;
        public const byte Casting = 5;
        public const byte Casted = 6;
        public const byte Complete = 7;
        public const byte Shutdown = 8;
        public const byte Break = 9;
    }
}
