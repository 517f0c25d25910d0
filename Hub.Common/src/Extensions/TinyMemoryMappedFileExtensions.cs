/*
 * Stores objects in a TinyIpc memory-mapped file as JSON bytes; ModifyObj transforms them inside
 * one ReadWrite call, passing default(T) when the file is empty.
 */
using System;
using TinyIpc.IO;

namespace Hub.Common.Extensions
{
	public static class TinyMemoryMappedFileExtensions
	{
		public static T ReadObj<T>(this ITinyMemoryMappedFile tinyMemory) => tinyMemory.Read().Deserialize<T>();
		public static void WriteObj<T>(this ITinyMemoryMappedFile tinyMemory, T obj) => tinyMemory.Write(obj.Serialize());
		public static void ModifyObj<T>(this ITinyMemoryMappedFile tinyMemory, Func<T, T> modifyFunc)
		{
			tinyMemory.ReadWrite(bytes => bytes.ModifyAsObject(modifyFunc));
		}
	}
}
