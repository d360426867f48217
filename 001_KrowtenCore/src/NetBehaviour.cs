/*
 * Base components for networked objects. NetBehaviourBase keeps four 32-bit dirty-bit masks and
 * routes RPCs: RpcDispatcher looks a hash up in a table built lazily from the serialized _rpcs
 * list and from methods tagged with [Rpc]. NetBehaviour<T> caches the NetObject of type T on this
 * object or a parent and forwards netId, conn and authority to it.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace Krowten.Core
{
    public class NetBehaviourBase : MonoBehaviour, IIdentifier
    {
		#region id
		[SerializeField, Header("Com Id [0-255]")]
        private int _id = 0;
		public virtual int id => _id;
		#endregion


		#region dirty bits
		/// <summary>
		/// Each int holds 32 flags by bit offset, e.g. offset 3 is mask 8; C# masks an int shift
		/// count to five bits, so offset 33 acts as offset 1.
		/// </summary>
		protected int dirtyBits1;
        protected int dirtyBits2;
		protected int dirtyBits3;
		protected int dirtyBits4;


        /// <summary>
        /// Resets only dirtyBits1 and dirtyBits2; dirtyBits3 and dirtyBits4 keep their flags.
        /// </summary>
        public void ClearDirtyBits()
        {
            dirtyBits1 = 0;
            dirtyBits2 = 0;
        }


		public bool IsDirty1(byte offset) => (dirtyBits1 & (1 << offset)) != 0;
		public void SetDirty1(byte offset) => dirtyBits1 |= (1 << offset);
		public void RemoveBit1(byte offset) => dirtyBits1 &= ~(1 << offset);

		
		public bool IsDirty2(byte offset) => (dirtyBits2 & (1 << offset)) != 0;
		public void SetDirty2(byte offset) => dirtyBits2 |= (1 << offset);
		public void RemoveBit2(byte offset) => dirtyBits2 &= ~(1 << offset);


		public bool IsDirty3(byte offset) => (dirtyBits3 & (1 << offset)) != 0;
		public void SetDirty3(byte offset) => dirtyBits3 |= (1 << offset);
		public void RemoveBit3(byte offset) => dirtyBits3 &= ~(1 << offset);


		public bool IsDirty4(byte offset) => (dirtyBits4 & (1 << offset)) != 0;
		public void SetDirty4(byte offset) => dirtyBits4 |= (1 << offset);
		public void RemoveBit4(byte offset) => dirtyBits4 &= ~(1 << offset);
		#endregion


		#region rpc
		[SerializeField, HideInInspector]
		private List<RpcMethod> _rpcs;
		public List<RpcMethod> invokers => _rpcs;

		/// <summary>
		/// Null until the first dispatch or a ReloadRpcTable call builds it.
		/// </summary>
		private Dictionary<int, RpcEvent> _rpcaches;
		


		public void RpcDispatcher(int hash, NetworkMessage netMsg)
        {
			if (_rpcaches == null)
			{
				ReloadRpcTable();
			}

			if (_rpcaches.TryGetValue(hash, out RpcEvent handler))
            {
				handler?.Invoke(netMsg);
            }
        }

		/// <summary>
		/// Call again after changing _rpcs, because the cache is not rebuilt on its own.
		/// The [Rpc] methods of this class and its bases join the table after _rpcs.
		/// </summary>
		public void ReloadRpcTable()
        {
			_rpcaches = new Dictionary<int, RpcEvent>();

			foreach (var rpc in _rpcs)
            {
				// Among duplicate codes in _rpcs, the later entry replaces the earlier one after
				// the warning.
				if (_rpcaches.ContainsKey(rpc.code))
					Debug.LogWarning("rpc invoker duplicated");

				_rpcaches[rpc.code] = rpc.handler;
            }

			// Walks from the most derived class up, so a subclass's method wins over its base's.
			for (var t = GetType(); t != typeof(NetBehaviourBase); t = t.BaseType)
			{
				// DeclaredOnly scans each class's own methods once per level; NonPublic lets
				// private methods carry [Rpc].
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public
					| BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var rpc = mi.GetCustomAttribute<RpcAttribute>();
					if (rpc == null || _rpcaches.ContainsKey(rpc.code))
						continue;

					var handler = new RpcEvent();
					// Invoke passes exactly one argument, so an [Rpc] method must take a single
					// NetworkMessage parameter; each foreach pass gives the lambda its own mi.
					handler.AddListener(netMsg => mi.Invoke(this, new object[] { netMsg }));
					_rpcaches[rpc.code] = handler;
				}
			}
        }
		#endregion
	}


	public class NetBehaviour<T> : NetBehaviourBase where T : NetObject
	{
		#region identity
		[SerializeField, HideInInspector]
		private T _identity;

		public T identity
		{
			get
			{
				// Unity's bool check also counts a destroyed component as missing, so the lookup
				// runs again.
				if (!_identity)
				{
					// GetComponentInParent checks this GameObject before its parents.
					_identity = GetComponentInParent<T>();
					if (!_identity) 
						Debug.LogError("identity not found:" + name);
				}

				return _identity;
			}

			set
			{
				_identity = value;
			}
		}


		public int netId => identity.netId;
		public NetworkConnection conn => identity.conn;
		public bool authority => identity.authority;
		#endregion


		#region Net Interface
		public virtual void OnNetDestroy() { }
		public virtual void OnNetSpawn() { }
		public virtual void OnAuthority() { }
		#endregion
	}
}
