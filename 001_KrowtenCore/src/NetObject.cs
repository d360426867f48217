/*
 * Network identity: prefabId serves as id for Find, netId and conn are set from outside, and
 * authority means a connection is held.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace Krowten.Core
{
	public abstract class NetObject : MonoBehaviour, IIdentifier
	{
		[HeaderAttribute("Register Id")]
        public int prefabId;
        public int netId { get; set; }
		public NetworkConnection conn { get; set; }
		public virtual bool authority => conn != null;
		public virtual int id => prefabId;
	}
}
