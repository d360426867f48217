/*
 * A batch of id-tagged byte payloads sent as one message: a count byte, then for each entry its id
 * byte and a length-prefixed byte array.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Krowten.Core
{
	public struct Payload
	{
		public byte id;
		public byte[] payload;
	}
	

	public class Payloads : MessageBase
	{
		/// <summary>
		/// The preset capacity of 255 stops Add past 255 entries, the most the count byte can hold.
		/// </summary>
		public List<Payload> datas = new List<Payload>(byte.MaxValue);
		public bool empty => datas.Count <= 0;

		public void Clear()
		{
			datas.Clear();
		}

		public void Add(Payload data)
		{
			if (datas.Count >= datas.Capacity)
			{
				Debug.LogError("sync data fulled");
				return;
			}

			datas.Add(data);
		}


		public override void Serialize(NetworkWriter writer)
		{
			if (datas.Count <= 0)
			{
				writer.Write((byte)0);
				return;
			}


			writer.Write((byte)datas.Count);

			for (int i = 0; i < datas.Count; i ++)
			{
				Payload data = datas[i];
				writer.Write(data.id);
				writer.WriteBytesFull(data.payload);
			}
		}


		public override void Deserialize(NetworkReader reader)
		{
			// Clears first so one instance can be reused across messages.
			Clear();

			byte length = reader.ReadByte();

			for (int i = 0; i < length; i++)
			{
				datas.Add(new Payload()
				{
					id = reader.ReadByte(),
					payload = reader.ReadBytesAndSize()
				});
			}
		}
	}
}
