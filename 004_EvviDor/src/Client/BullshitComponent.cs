/*
 * Lets the owning client send a text message as an unreliable network command, but only while a
 * server-synced count is above zero and a one-second cooldown allows. OnPriVars reads that count
 * on the first sync or when its dirty bit is set.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Krowten;
using DragonBones;
using EvviDor.Shared.Component;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;
using EvviDor.Client;

namespace EvviDor.Client
{
    public class BullshitComponent : NetBehaviour
    {
        const int Add = 1;
        const int BullshitCount = 1;

        uint _bullshitCount;

        Interval _bullshitCd;

        void Awake()
        {
            _bullshitCd = new Interval(1.0f);
        }

        public void AddBullshit(string content)
        {
            if (_bullshitCount > 0 && authority && _bullshitCd)
            {
                var w = StartCommand(Add);
                w.Write(content);
                FinishCommand(Krowten.Core.Channel.Unreliable);
                // The cooldown restarts only after a message has actually been sent.
                _bullshitCd.Start();
            }
        }

        protected override void OnPriVars(NetworkReader r, bool init)
        {
            if (init || IsDirty2(BullshitCount))
            {
                _bullshitCount = r.ReadPackedUInt32();
            }
        }
    }
}
