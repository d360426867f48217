/*
 * Game exception that carries a one-byte error code and a context string instead of relying on the
 * base message; each constructor ends up setting code from an ExCode or raw byte, and context
 * stays null when no message is given.
 */
using System;

namespace EvviDor.Shared.Type
{
    public class Exception : System.Exception
    {
        public byte code;
        public string context;

        public Exception(ExCode excode) : this(excode, null) { }

        /// <summary>
        /// A message with no code is filed under ExCode.Unknown.
        /// </summary>
        public Exception(string message) : this(ExCode.Unknown, message)
        {
        }

        public Exception(ExCode excode, string message)
        {
            code = (byte)excode;
            context = message;
        }

        public Exception(byte excode, string message)
        {
            code = excode;
            context = message;
        }

        public Exception(byte excode) : this(excode, null) { }
    }
}
