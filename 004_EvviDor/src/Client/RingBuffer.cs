using System;

namespace EvviDor.Client
{
    /// <summary>
    /// Byte queue over a circular array. WriteBuffer appends at the tail, ReadBuffer copies from
    /// the head without consuming, and Clear drops bytes from the head. A write that does not fit
    /// grows the array.
    /// </summary>
    public class RingBuffer
    {
        private byte[] _buffer;
        private int _head;

        public int dataCount { get; private set; }

        public RingBuffer(int capacity)
        {
            _buffer = new byte[capacity];
        }

        public void WriteBuffer(byte[] buffer, int offset, int count)
        {
            if (dataCount + count > _buffer.Length)
            {
                var bigger = new byte[Math.Max(_buffer.Length * 2, dataCount + count)];
                ReadBuffer(bigger, 0, dataCount);
                _buffer = bigger;
                _head = 0;
            }
            var tail = (_head + dataCount) % _buffer.Length;
            var first = Math.Min(count, _buffer.Length - tail);
            Array.Copy(buffer, offset, _buffer, tail, first);
            Array.Copy(buffer, offset + first, _buffer, 0, count - first);
            dataCount += count;
        }

        public void ReadBuffer(byte[] buffer, int offset, int count)
        {
            var first = Math.Min(count, _buffer.Length - _head);
            Array.Copy(_buffer, _head, buffer, offset, first);
            Array.Copy(_buffer, 0, buffer, offset + first, count - first);
        }

        public void Clear(int count)
        {
            _head = (_head + count) % _buffer.Length;
            dataCount -= count;
        }
    }
}
