/*
 * Exercises buff data and its containers: Damage values that carry BuffSeed lists and merge them
 * with +, a BuffGate that holds at most one live buff per type and reports each change through
 * onBuffChange, and the round trip of buffs and damage through SyncBuff on a NetworkWriter and
 * through the MsgPck serializer, plain and LZ4. The gate test relies on Host.Reset and Host.Frame
 * to drive the clock that Update counts down against.
 */
using System.Collections.Generic;
using EvviDor.Shared.Type;
using Krowten.Core;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace EvviDor.Tests
{
    public class BuffTests
    {
        /// <summary>
        /// Builds a seed whose percent defaults to 100, the value at which True() holds.
        /// </summary>
        static BuffSeed Seed(BuffType type, float value, float time, float percent = 100f)
            => new BuffSeed { type = type, value = value, time = time, percent = percent };

        [Fact]
        public void Damage_StacksValues_AndKeepsOneSeedPerTypeWithTheLargerTimeAndValue()
        {
            var hit = new Damage(10);
            hit.AddBuff(Seed(BuffType.Slow, 5f, 2f, 30f));
            var bonus = new Damage(4);
            bonus.AddBuff(Seed(BuffType.Slow, 4f, 3f, 80f));
            bonus.AddBuff(Seed(BuffType.Stun, 1f, 0.5f));

            // Trace: 10 + 4 + 6 gives 20; the two Slow seeds merge into one at index 0 with the
            // larger value 5 and larger time 3, while percent 30 comes from the left side; Stun,
            // new to the left side, is appended at index 1.
            var total = hit + bonus + 6;
            Assert.Equal((20, 2, BuffType.Stun), (total.value, total.buffs.Count, total.buffs[1].type));
            Assert.Equal(Seed(BuffType.Slow, 5f, 3f, 30f), total.buffs[0]);
            Assert.Equal((10, 1, 2f), (hit.value, hit.buffs.Count, hit.buffs[0].time));   // + leaves lhs as it was

            var copy = new Damage(total);                     // the copy's seeds are its own
            copy.AddBuff(Seed(BuffType.Bleed, 1f, 1f));
            // Adding Bleed to the copy leaves total at two seeds, and a Damage built from a bare
            // int carries no seeds at all.
            Assert.True(total.buffs.Count == 2 && !new Damage(total.value).HasBuff());
            // True() turns on percent rather than value: both seeds have value 0, and only the one
            // with percent 100 passes.
            Assert.True(Seed(BuffType.Slow, 0f, 1f, 100f).True() && !Seed(BuffType.Slow, 0f, 1f, 0f).True());
        }

        [Fact]
        public void BuffGate_OneBuffPerType_RefreshRemoveTimeoutAndClear()
        {
            // Restarts the clock so that the frame counts below land at fixed times.
            Host.Reset();
            var gate = new BuffGate();
            var ops = new List<(BuffOp, int)>();
            gate.onBuffChange += (op, index, buff) => ops.Add((op, index));

            gate.AddBuff(new ValueBuff(Seed(BuffType.Slow, 0.5f, 0.5f)));
            gate.AddBuff(new Buff(Seed(BuffType.Stun, 0f, 0.2f)));
            // Six frames are not enough to expire the 0.2 s Stun, since it still shows in BuffBits
            // after the refresh.
            for (int i = 0; i < 6; i++) { Host.Frame(); gate.Update(); }
            // The refresh is reported as another Add at index 0, not as a new slot.
            gate.AddBuff(new Buff(Seed(BuffType.Slow, 0f, 1f)));   // refreshes the one there
            Assert.Equal(2, gate.buffs.Count);
            Assert.Equal(1f, gate.buffs[0].left);               // the new length, counted from now
            // BuffBits sets one bit per live buff, shifted by that buff's enum value.
            Assert.Equal((1 << (int)BuffType.Slow) | (1 << (int)BuffType.Stun), gate.BuffBits());

            // Over twenty more frames the 0.2 s Stun times out and is reported as Timeout at index
            // 1, while the refreshed 1 s Slow is still there.
            for (int i = 0; i < 20; i++) { Host.Frame(); gate.Update(); }
            Assert.True(gate.FindBuff(BuffType.Stun) == null && gate.FindBuff(BuffType.Slow) != null);
            gate.RemoveBuff(BuffType.Slow);
            gate.RemoveBuff(BuffType.Slow);                   // gone already, and Clear of nothing: no event
            gate.Clear();
            gate.AddBuff(new Buff(Seed(BuffType.Mute, 0f, 1f)));
            gate.Clear();
            // The second Remove and the Clear on an empty gate add nothing; a Clear that removes
            // buffs is reported with index -1.
            Assert.Equal(new[] { (BuffOp.Add, 0), (BuffOp.Add, 1), (BuffOp.Add, 0), (BuffOp.Timeout, 1),
                (BuffOp.Remove, 0), (BuffOp.Add, 0), (BuffOp.Clear, -1) }, ops);
        }

        [Fact]
        public void Buff_TravelsThroughMsgPckSerializer_PlainAndLz4()
        {
            // Must run before any Serialize or Deserialize call so that they go through MsgPck.
            Serializer.Initialize(new MsgPckSerializer());

            var writer = new NetworkWriter();                 // the battle wire: SyncBuff, LZ4
            // The timer is set to 0.5 to show that elapsed time crosses the wire along with length
            // and value.
            new SyncBuff { entry = new ValueBuff(Seed(BuffType.Slow, 0.4f, 2f)) { timer = 0.5f } }.Serialize(writer);
            new SyncBuff { entry = new PosBuff(Seed(BuffType.Fall, 0f, 1f), new Vector2(3f, -1f)) }.Serialize(writer);
            var reader = new NetworkReader(writer.ToArray());
            SyncBuff slow = default, fall = default;
            slow.Deserialize(reader);
            fall.Deserialize(reader);
            // IsType proves the concrete subclass is rebuilt from the IBuff-typed entry.
            var value = Assert.IsType<ValueBuff>(slow.entry);
            Assert.Equal((BuffType.Slow, 2f, 0.5f, 0.4f), (value.type, value.length, value.timer, value.value));
            var pos = Assert.IsType<PosBuff>(fall.entry);
            Assert.Equal((BuffType.Fall, new Vector2(3f, -1f)), (pos.type, pos.to));

            IBuff plain = new Buff(Seed(BuffType.Stun, 0f, 1.5f));
            // Read back as the interface IBuff, the result is still a Buff, so the payload carries
            // the concrete type.
            var back = plain.Serialize(SerializeType.Uncompress).Deserialize<IBuff>(SerializeType.Uncompress);
            Assert.Equal((typeof(Buff), BuffType.Stun, 1.5f), (back.GetType(), back.type, back.length));

            var damage = new Damage(42);                      // large enough for LZ4 to compress
            // One seed for each enum value from Slow through Giant inclusive, all alike, so the
            // payload is repetitive.
            for (var type = BuffType.Slow; type <= BuffType.Giant; type++) damage.AddBuff(Seed(type, 1f, 2f, 50f));
            var packed = damage.Serialize(SerializeType.Compress);
            Assert.True(packed.Length < damage.Serialize(SerializeType.Uncompress).Length);
            var unpacked = packed.Deserialize<Damage>(SerializeType.Compress);
            Assert.Equal(42, unpacked.value);
            // Equal on the lists compares the seeds element by element.
            Assert.Equal(damage.buffs, unpacked.buffs);
        }
    }
}
