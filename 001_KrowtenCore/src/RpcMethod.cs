/*
 * RPC table entries: each RpcMethod pairs a code with a UnityEvent taking the NetworkMessage, and
 * RpcAttribute tags a method with a code, given directly or taken from a name's GetHashCode.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace Krowten.Core
{
	#region rpc handler
	[Serializable]
	public class RpcEvent : UnityEvent<NetworkMessage> { }
	
	
	[Serializable]
	public class RpcMethod
	{
		#region fields
		[SerializeField]
		public int code;
		
		[SerializeField]
		public RpcEvent handler;
		#endregion
	}
	#endregion
}




namespace Krowten.Core
{
	public class RpcAttribute : System.Attribute
	{
		public int code;

		public RpcAttribute(int value)
		{
			code = value;
		}

		public RpcAttribute(string name)
		{
			code = name.GetHashCode();
		}
	}
}
