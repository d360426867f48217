/*
 * Tracks input-blocking windows for each input category, each kept in a TimeSection under an id. A
 * bit mask selects the categories: 1 is move, 2 attack, 4 skill and 8 item. A mask equal to
 * PlayerInput.All goes only to the global section. A virtual hook runs before each section is
 * touched, so subclasses can react.
 */
using UnityEngine;

namespace EvviDor.Shared.Type
{
    public class InputFance
    {
        public TimeSection global;
        public TimeSection move;
        public TimeSection attack;
        public TimeSection skill;
        public TimeSection item;

        public InputFance()
        {
            // Each number is the initial capacity of that section's list.
            global = new TimeSection(10);
            move = new TimeSection(5);
            attack = new TimeSection(5);
            skill = new TimeSection(5);
            item = new TimeSection(5);
        }

        public void AddFance(int id, byte bits, float time)
        {
            if (bits == 0) return;
            if (time <= 0f) return;
            if (bits == PlayerInput.All)
            {
                OnGlobalFance();
                global.AddTime(id, time);
            }
            else
            {
                // With no delay, AddTime opens a window from now until time seconds later that
                // never expires. For example, bits 0b0101 with time 0.5 add that window to both
                // move and skill.
                if ((bits & 0b00000001) != 0)
                {
                    OnMoveFance();
                    move.AddTime(id, time);
                }
                if ((bits & 0b00001000) != 0)
                {
                    OnItemFance();
                    item.AddTime(id, time);
                }
                if ((bits & 0b00000100) != 0)
                {
                    OnSkillFance();
                    skill.AddTime(id, time);
                }
                if ((bits & 0b00000010) != 0)
                {
                    OnAttackFance();
                    attack.AddTime(id, time);
                }
            }
        }

        /// <summary>
        /// Lengthens the right edge of the window already stored under id in each selected section.
        /// A section with no entry for id stays unchanged, but its hook still runs.
        /// </summary>
        public void RExpand(int id, byte bits, float time)
        {
            if (bits == 0) return;
            if (time <= 0f) return;
            if (bits == PlayerInput.All)
            {
                OnGlobalFance();
                global.RExpand(id, time);
            }
            else
            {
                if ((bits & 0b00000001) != 0)
                {
                    OnMoveFance();
                    move.RExpand(id, time);
                }
                if ((bits & 0b00001000) != 0)
                {
                    OnItemFance();
                    item.RExpand(id, time);
                }
                if ((bits & 0b00000100) != 0)
                {
                    OnSkillFance();
                    skill.RExpand(id, time);
                }
                if ((bits & 0b00000010) != 0)
                {
                    OnAttackFance();
                    attack.RExpand(id, time);
                }
            }
        }

        public void Clear()
        {
            global.Clear();
            move.Clear();
            item.Clear();
            attack.Clear();
            skill.Clear();
        }

        /// <summary>
        /// Empty here; a subclass that overrides the hooks is told about each section a call
        /// touches, once for every set bit.
        /// </summary>
        protected virtual void OnGlobalFance()
        {
        }

        protected virtual void OnMoveFance()
        {
        }

        protected virtual void OnSkillFance()
        {
        }

        protected virtual void OnItemFance()
        {
        }

        protected virtual void OnAttackFance()
        {
        }
    }
}
