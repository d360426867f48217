/*
 * Implemented by objects that consume a synced position read from a NetworkReader.
 */
using UnityEngine.Networking;

namespace EvviDor.Client
{
    public interface ISyncPosition
    {
        void OnSyncPosition(NetworkReader reader);
    }
}
