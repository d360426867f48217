/*
 * Extension methods that read a packed net id from a NetworkReader and resolve it through
 * ClientSimple's static lookup. The id is consumed either way; unknown ids return null and log a
 * warning only when debug logging is on.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Krowten
{
    public static class Extension
    {

        public static T ReadObject<T>(this NetworkReader reader) where T : Component
        {
            var netId = (int)reader.ReadPackedUInt32();
            var o = ClientSimple.Find<T>(netId);
            if (LogFilter.logDebug && !o)
            {
                Debug.LogWarning("object not found: " + netId);
            }
            return o;
        }

        public static ClientObject ReadObject(this NetworkReader reader)
        {
            var netId = (int)reader.ReadPackedUInt32();
            var o = ClientSimple.Find(netId);
            if (LogFilter.logDebug && !o)
            {
                Debug.LogWarning("object not found: " + netId);
            }
            return o;
        }
    }

}
