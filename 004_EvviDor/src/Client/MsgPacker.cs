/*
 * Splits a byte stream into frames and builds frames to send. Each frame holds a 4-byte length, a
 * 2-byte message type and the payload; the length counts the type and the payload, and both
 * numbers use BitConverter's machine byte order. Incoming bytes are appended to a ring buffer that
 * is static, so every instance shares the same stream. ReadMessage takes out every complete frame
 * and passes each one to a callback, while Read takes out at most one. Both stop on an incomplete
 * frame and drop everything buffered on an impossible length.
 */
using System;

namespace EvviDor.Client
{
    public class MsgPacker
    {
        private const int BufferSize = 20480;
        private static readonly RingBuffer _ringBuffer = new RingBuffer(BufferSize);
        private readonly byte[] _header = new byte[6];

        public void WriteRingBuffer(byte[] buffer, int offset, int count)
        {
            _ringBuffer.WriteBuffer(buffer, offset, count);
        }

        public void ReadMessage(Action<Fennono.EMsgType, byte[]> processDataCallback)
        {
            while (true)
            {
                var bufferedBytes = _ringBuffer.dataCount;

                // Fewer than 6 bytes cannot hold a header yet.
                if (bufferedBytes < 6) //size不够，跳出循环
                    break;

                _ringBuffer.ReadBuffer(_header, 0, _header.Length);
                var dataLen = BitConverter.ToInt32(_header, 0);

                // A length outside the valid range clears every buffered byte, not just this
                // frame.
                if (!IsValidLength(dataLen))
                {
                    _ringBuffer.Clear(bufferedBytes);
                    break;
                }

                // Needs the 4-byte length field plus dataLen bytes. A frame built by PackData with
                // a 3-byte payload has dataLen 5 and needs 9 bytes.
                if (bufferedBytes < 4 + dataLen) //协议内容不够不解析
                    break;
                _ringBuffer.Clear(_header.Length);

                // Payload size excludes the 2 type bytes, so dataLen 5 gives 3 bytes.
                var msgContent = new byte[dataLen - 2];
                _ringBuffer.ReadBuffer(msgContent, 0, msgContent.Length);
                _ringBuffer.Clear(msgContent.Length);

                //取前两位消息类型
                var msgType = BitConverter.ToInt16(_header, 4);
                // The type comes from bytes 4 and 5 of the header and is cast to the message enum.
                processDataCallback((Fennono.EMsgType) msgType, msgContent);
            }
        }

        /// <summary>
        /// Single-frame version of ReadMessage; it returns false with code 0 and null data when no
        /// complete valid frame is buffered.
        /// </summary>
        public bool Read(out int code, out byte[] data)
        {
            code = 0;
            data = null;

            var bufferedBytes = _ringBuffer.dataCount;

            if (bufferedBytes < 6) //size不够
                return false;

            _ringBuffer.ReadBuffer(_header, 0, _header.Length);
            var dataLen = BitConverter.ToInt32(_header, 0);

            if (!IsValidLength(dataLen))
            {
                _ringBuffer.Clear(bufferedBytes);
                return false;
            }

            if (bufferedBytes < 4 + dataLen) //协议内容不够不解析
                return false;

            data = new byte[dataLen - 2];
            _ringBuffer.Clear(_header.Length);
            _ringBuffer.ReadBuffer(data, 0, data.Length);
            _ringBuffer.Clear(data.Length);

            code = BitConverter.ToInt16(_header, 4);
            return true;
        }

        private static bool IsValidLength(int dataLen)
        {
            // The upper bound keeps a whole frame, 4 + dataLen, within the 20480-byte buffer. The
            // lower bound of 2 guarantees room for the type bytes.
            return dataLen >= 2 && dataLen <= BufferSize - 4;
        }

        /// <summary>
        /// With a 3-byte payload, sendLength is 5 and the frame is 9 bytes: length 5, the opCode,
        /// then the payload at offset 6.
        /// </summary>
        public static byte[] PackData(short opCode, byte[] data)
        {
            //拼接byte消息
            var datalength = data.Length;
            var sendLength = 2 + datalength;
            var tBuffer = new byte[sendLength + 4];

            //写包头
            Array.Copy(BitConverter.GetBytes(sendLength), 0, tBuffer, 0, 4);

            Array.Copy(BitConverter.GetBytes(opCode), 0, tBuffer, 4, 2);

            //写缓冲区
            Array.Copy(data, 0, tBuffer, 6, datalength);

            return tBuffer;
        }
    }
}
