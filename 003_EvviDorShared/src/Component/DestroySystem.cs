/*
 * Runs a shared per-frame list of IUpdater entries. UpdateSystem<T> keeps the entries and calls
 * OnUpdate on each during Updating, and DestroyerSystem calls Updating from LateUpdate for
 * Destroyer components. The component enables itself when an entry is added and disables itself
 * when a pass finds the list empty.
 */
using System;
using UnityEngine;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.Shared.Component
{
    public interface IUpdater
    {
        void OnUpdate();
    }
    public enum LifeType
    {
        None,
        Pool,
        Destroy,
        Disable,
        NetDestroy
    }

    public class DestroyerSystem : UpdateSystem<Destroyer>
    {
        void LateUpdate()
        {
            Updating();
        }
    }
    public class UpdateSystem<T> : Singleton<UpdateSystem<T>> where T : IUpdater
    {
        /// <summary>
        /// Initial list capacity; it is read only when OnAwake builds the list, so changing it
        /// later has no effect.
        /// </summary>
        public int capacity = 200;
        bool _dirty;
        System.Collections.Generic.List<T> _entities;
        protected override void OnAwake()
        {
            _entities = new System.Collections.Generic.List<T>(capacity);
        }
        public void AddUpdater(T entry)
        {
            // The Contains check keeps duplicates out, so enabling an entry twice still updates it
            // once per pass.
            if (!_entities.Contains(entry))
            {
                _entities.Add(entry);
                if (!enabled) enabled = true;
            }
        }
        public void RemoveUpdater(T entry)
        {
            _entities.Remove(entry);
            _dirty = true;
        }
        public void Updating()
        {
            int cnt = _entities.Count;
            // An empty list switches the component off, so LateUpdate stops until AddUpdater turns
            // it back on.
            if (cnt <= 0) { _dirty = false; enabled = false; return; }
            _dirty = false;
            // cnt is cached, so entries added during a pass wait for the next pass unless a
            // removal rereads the count.
            for (int i = 0; i < cnt; i++)
            {
                _entities[i].OnUpdate();
                // A removal during OnUpdate, such as a Destroyer disabling itself, shifts later
                // entries down, so i is stepped back to visit the entry that moved into slot i.
                // Example: with three entries, if entry 0 removes itself, the old entry 1 is
                // processed next at index 0.
                if (_dirty) //i like use bitarray
                {
                    _dirty = false;
                    cnt = _entities.Count;
                    i--;
                }
            }
        }
    }
}
