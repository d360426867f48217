/*
 * Mirrors one player's networked buff list on the client and turns each change into local effects.
 * Awake registers the list and hooks its add, update, remove and clear callbacks, then caches the
 * parent Player and its behaviour, which every handler relies on. Add and update switch on the
 * buff type to start visuals, forced movement, dizziness or transparency, while remove undoes
 * them; each handler that gets past the filter ends by reporting the change through
 * _player.OnBuffed. Screen-wide effects run only when this object has authority. BuffUpdate is
 * called from outside and re-applies short Sick and Enchant states for as long as those buffs
 * remain.
 */
using UnityEngine;
using UnityEngine.Networking;
using Krowten;
using Time = UnityEngine.Time;
using EvviDor.Shared.Type;
using EvviDor.Shared.Component;
using System.Collections.Generic;
using EvviDor.Client;
using EvviDor.Shared.Tool;

namespace EvviDor.Client
{
    public class BuffComponent : NetBehaviour
    {
        private SyncList<SyncBuff> buffs = new SyncList<SyncBuff>(1, 20);

        [SerializeField]
        private CacheTimeObject _vfxStun;

        [SerializeField]
        private CacheTimeObject _vfxEnchant;

        private Player _player;
        private PlayerBehaviour _behaviour;
        /// <summary>
        /// One driver instance is used both to start the Enchant forced move and to cancel it on
        /// removal, so the cancel always targets the move this component started.
        /// </summary>
        private DummyDriver _enchantDriver = new DummyDriver(1);

        void Awake()
        {
            // The list is registered and its callbacks are hooked in Awake, so they are in place
            // before any buff data is applied.
            this.AddSyncList(buffs);
            buffs.onAdd += OnBuffAdd;
            buffs.onClear += OnBuffClear;
            buffs.onUpdate += OnBuffUpdate;
            buffs.onRemove += OnBuffRemove;
            _player = this.GetComponentInParent<Player>();
            // This depends on _player, so it must follow the lookup above; Awake throws here if no
            // Player is found in the parents.
            _behaviour = _player.behaviour;
        }

        /// <summary>
        /// Linear search that returns the first entry whose id matches, or null when the list holds
        /// none.
        /// </summary>
        public IBuff Find(int buffId)
        {
            for (int i = 0; i < buffs.Count; i++)
            {
                var buff = buffs[i];
                if(buff.entry.id == buffId)
                {
                    return buff.entry;
                }
            }

            return null;
        }

        public void Clear()
        {
            buffs.ClearList();
        }

        private void InstantiateVfx(CacheTimeObject cache, float time)
        {
            var vfx = cache.entry;
            // The cached effect is reparented under the player without keeping its world position.
            // LifeTime makes it expire with the buff, so an update with a new time extends it.
            vfx.transform.SetParent(_player.transform, false);
            vfx.LifeTime = time;
        }

        private void OnEnchant(PosBuff buff)
        {
            InstantiateVfx(_vfxEnchant, buff.left);
            // The effect and the forced move toward buff.to both last the buff's remaining time.
            _player.ForceMove(buff.to, buff.left, _enchantDriver);

            if(LogFilter.logDebug)
            {
                Debug.Log($"[buff]enchant:time:{buff.left.ToString("F3")}");
            }
        }

        private void OnVibrator(IBuff buff)
        {
        }

        private void OnFalling(IBuff buff)
        {
            var falling = buff as PosBuff;
            // The fall outlasts the buff by 0.2 s; for example, left 1.5 gives a 1.7 s fall.
            _player.Falling(falling.to, falling.left + 0.2f);
            if (authority)
            {
                Singleton<ScreenEffect>.instance.StartSoapVfx(falling.left);
            }
        }

        private void OnStun(IBuff buff)
        {
            InstantiateVfx(_vfxStun, buff.left);
            // Dizziness also runs 0.2 s past the buff, matching the falling padding.
            _behaviour.DizzyState(buff.left + 0.2f);
        }

        private void OnBuffClear()
        {
            // Runs the per-entry removal cleanup for each entry the list still holds, then sends a
            // single Clear notice with index 0 and no buff.
            for (int i = 0; i < buffs.Count; i++)
            {
                OnBuffRemove(i);
            }

            _player.OnBuffed(BuffOp.Clear, 0, null);
        }

        private void OnBuffRemove(int index)
        {
            var buff = buffs[index].entry;
            switch (buff.type)
            {
                case BuffType.Stun:
                    // Crip shares the stun effect, so both Stun and Crip destroy _vfxStun. Only
                    // Stun also lifts the input mute keyed by its type.
                    _vfxStun.Destroy();
                    _behaviour.inputMuter.global.Remove((int)BuffType.Stun);
                    break;
                case BuffType.Crip:
                    _vfxStun.Destroy();
                    break;
                case BuffType.Enchant:
                    _vfxEnchant.Destroy();
                    _player.CancelForceMove((int)BuffType.Enchant, _enchantDriver);
                    break;
                case BuffType.Invisible:
                    if (authority)
                    {
                        _player.behaviour.EnabledOutline(false);
                    }

                    _player.bodyAlpha.Remove((int)BuffType.Invisible);
                    _player.EraserVisualize(null);
                    if (authority)
                    {
                        Singleton<ScreenEffect>.instance.StopEraserVfx();
                    }
                    break;
                case BuffType.Sick:
                case BuffType.Fall:
                    // Removal shortens any running Mute state by the buff's remaining time; for
                    // example, left 0.5 gives AddStateTime(-0.5).
                    if(_behaviour.stater.IsState(PlayerState.Mute))
                    {
                        _behaviour.stater.AddStateTime(-buff.left);
                    }
                    break;
            }

            _player.OnBuffed(BuffOp.Remove, index, buff);
        }

        private void OnBuffAdd(int ind, SyncBuff data)
        {
            var buff = data.entry;
            // A filtered-out buff returns before any effect and before OnBuffed, so the player is
            // never told of it.
            if (!_player.BuffFilter(buff))
            {
                return;
            }

            switch (buff.type)
            {
                case BuffType.Crip:
                    InstantiateVfx(_vfxStun, buff.left);
                    break;
                case BuffType.Invisible:
                    {
                        const int Invisible = (int)BuffType.Invisible;
                        var alpha = 0.0f;
                        var left = buff.left;
                        var ontime = Time.time;

                        _player.EraserVisualize(alpha);
                        // The handler is keyed by the Invisible type, so a later add replaces it.
                        // It captures the start time and duration, so when it fires it forces
                        // alpha 0 only for the time still left; for example, left 3 and fired 1 s
                        // later gives 2 s.
                        _player.visualizer.onErased[Invisible] = a =>
                        {
                            _player.bodyAlpha.Force(Invisible, alpha, left - (Time.time - ontime));
                        };

                        if (authority)
                        {
                            _player.behaviour.EnabledOutline(true, Color.green);
                        }
                        if (authority)
                        {
                            Singleton<ScreenEffect>.instance.StartEraserVfx(ontime);
                        }
                    }
                    break;
                case BuffType.Blind:
                    _player.MuzzikVisualize(buff.left);
                    if (authority)
                    {
                        Singleton<ScreenEffect>.instance.StartMosaicsVfx(buff.left);
                    }
                    break;
                case BuffType.Enchant:
                    OnEnchant((PosBuff)buff);
                    break;
                case BuffType.Stun:
                    OnStun(buff);
                    break;
                case BuffType.Fall:
                    OnFalling(buff);
                    break;
                case BuffType.Sick:
                    // Sick has no add effect here. Its effect comes from UpdateBuff.
                    OnVibrator(buff);
                    break;
            }

            _player.OnBuffed(BuffOp.Add, ind, buff);
        }

        /// <summary>
        /// Updates repeat most add visuals and restart their timers, but Blind does not restart the
        /// screen mosaic.
        /// </summary>
        private void OnBuffUpdate(int index, SyncBuff data)
        {
            var buff = data.entry;
            if (!_player.BuffFilter(buff))
            {
                return;
            }

            switch (buff.type)
            {
                case BuffType.Crip:
                    InstantiateVfx(_vfxStun, buff.left);
                    break;
                case BuffType.Invisible:
                    // Updates force the body alpha directly for the new duration instead of
                    // reinstalling the erased handler.
                    _player.bodyAlpha.Force((int)BuffType.Invisible, 0.0f, buff.left);
                    if (authority)
                    {
                        _player.behaviour.EnabledOutline(true, Color.green);
                    }
                    break;
                case BuffType.Blind:
                    _player.MuzzikVisualize(buff.left);
                    break;
                case BuffType.Enchant:
                    OnEnchant((PosBuff)buff);
                    break;
                case BuffType.Sick:
                    OnVibrator(buff); 
                    break;
                case BuffType.Stun:
                    OnStun(buff);
                    break;
                case BuffType.Fall:
                    OnFalling(buff);
                    break;
            }

            // Updates report Upgrade rather than Add.
            _player.OnBuffed(BuffOp.Upgrade, index, buff);
        }

        public void BuffUpdate()
        {
            for (int i = 0; i < buffs.Count; i++)
            {
                UpdateBuff(buffs[i].entry);
            }
        }

        private void UpdateBuff(IBuff buff)
        {
            // While the state machine is in an atomic state, no buff state is applied.
            if(_behaviour.stater.InAtomic())
            {
                return;
            }

            switch(buff.type)
            {
                case BuffType.Sick:
                    // These short durations are renewed on each BuffUpdate call.
                    _behaviour.VibraState(0.2f);
                    break;
                case BuffType.Enchant:
                    _behaviour.EnchantState(0.1f);
                    break;
            }
        }
    }
}
