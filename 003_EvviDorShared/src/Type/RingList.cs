/*
 * A fixed-size ring buffer in which indexer marks the most recently written slot and -1 means
 * empty. Enqueue writes after the newest slot and overwrites the oldest once the buffer is full.
 * Dequeue reads the newest entry and steps back, so entries come out last in, first out.
 */
namespace EvviDor.Shared.Type
{
    public class RingList<T>
    {
        public int indexer;
        public T[] contents;

        public RingList(int count)
        {
            indexer = -1;
            contents = new T[count];
        }

        public T this[int key]
        {
            get { return Get(key); }
            set { Set(key, value); }
        }

        public bool Empty()
        {
            return indexer < 0;
        }

        public void Enqueue(T entry)
        {
            if (Empty()) indexer = 0;
            else
            {
                indexer++;
                indexer = Index(indexer);
            }
            contents[indexer] = entry;
        }

        public T Dequeue()
        {
            if (Empty()) return default(T);
            var cur = Get(indexer);

            // Stepping back wraps from slot 0 to the last slot, so indexer never returns to -1;
            // only Clear empties the list.
            indexer = Index(indexer - 1);

            return cur;
        }

        public bool Inside(int index)
        {
            return index >= 0 && index < contents.Length;
        }

        public int Index(int index)
        {
            // Wraps only to the nearest edge: with 4 slots, 4 and 6 both give 0, and -1 and -3
            // both give 3.
            if (index >= contents.Length) index = 0;
            if (index < 0) index = contents.Length - 1;
            return index;
        }

        public T Get(int index)
        {
            if (!Inside(index)) return default(T);
            return contents[index];
        }

        public void Set(int index, T entry)
        {
            if (Inside(index))
            {
                contents[index] = entry;
                return;
            }
        }

        /// <summary>
        /// Moves index by step with wrapping and reports whether it landed on target, so a caller
        /// loops until it gets true. An empty list ends the loop at once and returns a default
        /// entry.
        /// </summary>
        public bool Iterate(ref int index, int step, out T entry, int target)
        {
            if (Empty())
            {
                entry = default(T);
                return true;
            }
            index += step;
            index = Index(index);
            entry = contents[index];
            return index == target;
        }

        public int left => Index(indexer - 1);

        public int right => Index(indexer + 1);

        public void Clear()
        {
            for (int i = 0; i < contents.Length; i++)
            {
                contents[i] = default(T);
            }
            indexer = -1;
        }

        public static implicit operator bool(RingList<T> entry)
        {
            return !entry.Empty();
        }
    }
}
