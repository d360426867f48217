// Stand-in for the battle server's half of the prefab data: the prefab ids it spawns and the NetBehaviour component
// ids (NetBehaviour._id) of those prefabs. In Unity these are prefab data on both sides; the player program's
// prefab table (stubs/UnityPlayer) must hold the same numbers.

namespace EvviDor.Stubs.Battle
{
    public static class PrefabTable
    {
        /// <summary>
        /// The player character prefab of a role: its ClientObject.prefabId is the role's PlayerConfig id
        /// (Player._playerId). Other spawnable prefabs (ships, stars, bullets, items) keep ids from 1000 up.
        /// </summary>
        public static int PlayerPrefabId(int roleId) => roleId;

        /// <summary>First prefab id that is not a player character.</summary>
        public const int OtherPrefabsFrom = 1000;

        // Component ids (NetBehaviour._id) on every player character prefab. Each component with an id
        // here must be on the prefab (ClientObject root or its children) with that id.
        public const byte Player = 1;            // Player (Unit): pub + pri vars, RPCs
        public const byte Stamina = 2;           // SyncStamina, watch = Public
        public const byte Item = 3;              // ItemComponent: pub + pri vars
        public const byte Emoji = 4;             // EmojiComponent: pub vars
        public const byte Buff = 5;              // BuffComponent: sync list 1 (no vars)
        public const byte Bullshit = 6;          // BullshitComponent: pri vars
        public const byte Talent = 7;            // TalentMonitor: no vars
        public const byte Attack = 8;            // the role's AttackBehaviour (AttackMelee/AttackShooter/...): pub vars
        public const byte Skill1 = 10;           // the role's first SkillBehaviour (CharacterBehaviour.skills[0])
        public const byte Skill2 = 11;           // the role's second SkillBehaviour (CharacterBehaviour.skills[1])

        /// <summary>SyncStamina.watch on the prefab: its init goes in the public payload.</summary>
        public const bool StaminaPublic = true;

        /// <summary>BuffComponent's SyncList id (BuffComponent.cs).</summary>
        public const int BuffListId = 1;
    }
}
