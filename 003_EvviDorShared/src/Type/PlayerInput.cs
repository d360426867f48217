/*
 * Per-tick player input serialized with MessagePack. It holds two directions, each packed into an
 * sbyte pair through Util.SbyteVector, a bit set of pressed actions in op, and a time value. The
 * Set and Is helpers each map one action index to one bit of op, so Attack is bit 0 (value 1) and
 * Item2 is bit 4 (value 16). predictPosition is ignored by the serializer and stays local.
 */
using MessagePack;
using UnityEngine;
using EvviDor.Shared.Tool;

namespace EvviDor.Shared.Type
{
    [MessagePackObject(false)]
    public struct PlayerInput
    {
        [Key(0)]
        public sbyte x1;
        [Key(1)]
        public sbyte y1;
        [Key(2)]
        public sbyte x2;
        [Key(3)]
        public sbyte y2;
        /// <summary>
        /// Bit n is set when action index n is pressed; no helper here touches bits 5 to 7.
        /// </summary>
        [Key(4)]
        public byte op; //bit
        [Key(5)]
        public float time;

        //bitop
        public const byte Attack = 0;
        public const byte Skill1 = 1;
        public const byte Skill2 = 2;
        public const byte Item1 = 3;
        public const byte Item2 = 4;

        /// <summary>
        /// These type values are a separate numbering from the op bit indices above; All (15) has
        /// bits 0 through 3 set.
        /// </summary>
        public const byte MoveType = 0;
        public const byte AttackType = 1;
        public const byte SkillType = 2;
        public const byte ItemType = 3;
        public const byte All = 15;

        /// <summary>
        /// Ignored, so it is not serialized.
        /// </summary>
        [IgnoreMember]
        public Vector2 predictPosition;

        public void SetVector1(float x, float y)
        {
            Util.SbyteVector(x, y, out x1, out y1);
        }
        public void SetVector2(float x, float y)
        {
            Util.SbyteVector(x, y, out x2, out y2);
        }

        public void ClearVector1()
        {
            x1 = 0;
            y1 = 0;
        }

        public void ClearVector2()
        {
            x2 = 0;
            y2 = 0;
        }

        public Vector2 Vector1()
        {
            return Util.SbyteVector(x1, y1);
        }
        public Vector2 Vector2()
        {
            return Util.SbyteVector(x2, y2);
        }

        /// <summary>
        /// A direction counts as present only if a packed component is nonzero, so a vector that
        /// packs to 0,0 reads as no input.
        /// </summary>
        public bool HasInput1()
        {
            return x1 != 0 || y1 != 0;
        }

        public bool HasInput2()
        {
            return x2 != 0 || y2 != 0;
        }

        public bool AnyInput()
        {
            // True when any direction component or any op bit is set; time is not considered.
            return !(x1 == 0 && y1 == 0 && x2 == 0 && y2 == 0) || op != 0;
        }

        public bool IsAttack()
        {
            return HasOpInput(Attack);
        }
        public bool IsSkill1()
        {
            return HasOpInput(Skill1);
        }
        public bool IsSkill2()
        {
            return HasOpInput(Skill2);
        }
        public bool IsItem1()
        {
            return HasOpInput(Item1);
        }
        public bool IsItem2()
        {
            return HasOpInput(Item2);
        }
        public void SetSkill1()
        {
            SetOpInput(Skill1);
        }

        public void SetSkill2()
        {
            SetOpInput(Skill2);
        }
        public void SetAttack()
        {
            SetOpInput(Attack);
        }
        public void SetItem1()
        {
            SetOpInput(Item1);
        }
        public void SetItem2()
        {
            SetOpInput(Item2);
        }
        /// <summary>
        /// Clears both directions and op but leaves time and predictPosition unchanged.
        /// </summary>
        public void Reset()
        {
            x1 = 0;
            y1 = 0;
            x2 = 0;
            y2 = 0;
            op = 0;
        }

        public bool HasOpInput(int ind)
        {
            // Tests the single bit at index ind; e.g. with op 5 (bits 0 and 2), ind 2 checks mask
            // 4 and is true, while ind 1 checks mask 2 and is false.
            return (op & (1 << ind)) != 0;
        }

        public void SetOpInput(int ind)
        {
            // Setting the same bit again leaves op unchanged.
            op |= (byte)(1 << ind);
        }

        public void RemoveOpInput(int ind)
        {
            // Clears only the chosen bit; e.g. op 7 with ind 1 becomes 5.
            op &= (byte)~(1 << ind);
        }
    }
}
