/*
 * Event maps int keys to handlers and calls every non-null one. SafeEvent keeps a list of
 * EventObject entries and drops any entry whose Invoke returns false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvviDor.Shared.Type
{
	public class Event<T> : Dictionary<int, System.Action<T>>
    {
		public void Invoke(T entry)
        {
			foreach (var value in Values)
			{
				if (value == null) { continue; }
				value(entry);
			}
		}
		public System.Action<T> this[string key]
        {
			// String keys are turned into ints with GetHashCode, so strings with equal hashes
			// share one slot.
			get => base[key.GetHashCode()];
			set => base[key.GetHashCode()] = value;
		}

		public void Copy(Event<T> other, bool replace = false)
		{
			foreach (var pair in other)
			{
				if (!replace && ContainsKey(pair.Key)) continue;
				base[pair.Key] = pair.Value;
			}
		}
	}

	public class SafeEvent<T> : List<EventObject<T>>
	{
		public void SafeInvoke(T arg)
        {
			// Decrementing i and size after a removal keeps the next entry from being skipped, and
			// entries added during the call are not run in that pass.
			for (int size = Count, i = 0; i < size; i++)
			{
				var entry = this[i];
				if (!entry.Invoke(arg))
				{
					RemoveAt(i);
					size--;
					i--;
				}
			}
		}

		public void Add(Object host, System.Action<T> handler)
        {
			Add(new EventObject<T>()
			{
				handler = handler,
				host = host
			});
		}
	}
}
