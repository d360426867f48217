/*
 * Two constant tables: byte ids for player states, and int StateLevel values in which Idle and
 * Walk share level 0, below Skill and Death.
 */
using System;

namespace EvviDor.Shared.Type
{
    public class PlayerState
    {
        public const byte None = 0;
        public const byte Idle = 1;
        public const byte Walk = 2;
        public const byte Attack = 20;
        public const byte Item = 50;
        public const byte Skill = 100;
        public const byte Mute = 200;
        public const byte Dead = 250;
    }

    public class StateLevel
    {
        public const int Idle = 0;
        public const int Walk = 0;
        public const int Skill = 100;
        public const int Death = 10000;
    }
}
