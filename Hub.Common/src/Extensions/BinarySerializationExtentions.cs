/*
 * Converts objects to and from UTF-8 JSON bytes with Json.NET; ModifyAsObject chains both,
 * decoding bytes, transforming the object and re-encoding it.
 */
using System;
using System.Text;
using Newtonsoft.Json;

namespace Hub.Common.Extensions
{
	public static class BinarySerializationExtentions
	{
		public static T Deserialize<T>(this byte[] bytes)
		{
			// Null or empty bytes give default(T) rather than reaching the parser.
			if (bytes == null || bytes.Length == 0)
				return default(T);
			return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes));
		}

		public static byte[] Serialize<T>(this T data)
		{
			if (data == null)
				return null;

			return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
		}

		public static byte[] ModifyAsObject<T>(this byte[] bytes, Func<T, T> modifyFunc)
		{
			if (modifyFunc == null)
				return null;
			var obj = bytes.Deserialize<T>();
			return modifyFunc(obj).Serialize<T>();
		}

	}
}
