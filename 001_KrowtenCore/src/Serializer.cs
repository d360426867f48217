/*
 * Pluggable byte serializer behind the Extension helpers; Initialize installs the instance they
 * call, and this base version logs each call, then converts through JsonUtility and UTF-8 whatever
 * the type argument.
 */
using System.Text;
using UnityEngine;

namespace Krowten.Core
{
	public class Serializer
	{
		internal static Serializer serializer { get; set; }

		public static void Initialize(Serializer entry) => serializer = entry;

		public virtual T Deserialize<T>(byte[] bytes, int type)
        {
			Debug.Log("Json Deserialize");
            // Both ends must use the same encoding, here UTF-8.
            return JsonUtility.FromJson<T>(Encoding.UTF8.GetString(bytes));
        }


        public virtual byte[] Serialize<T>(T entry, int type)
        {
			Debug.Log("Json Serialize");
            return Encoding.UTF8.GetBytes(JsonUtility.ToJson(entry));
        }
	}
}
