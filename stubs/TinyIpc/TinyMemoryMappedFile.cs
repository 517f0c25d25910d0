// Stand-in for the TinyIpc package (not served here), with only the members the suite calls.
// The state named N is kept in the file <temp folder>/TinyIpc/N (Path.GetTempPath()): an 8-byte
// write counter, then the bytes last written; a write creates it. Every read and write holds a
// lock on the file's first byte, so a read-modify-write is whole across processes. Each open
// instance polls the counter and raises FileUpdated when another instance has written.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace TinyIpc.IO
{
	public interface ITinyMemoryMappedFile
	{
		event EventHandler FileUpdated;
		byte[] Read();
		void Write(byte[] data);
		void ReadWrite(Func<byte[], byte[]> updateFunc);
	}

	public class TinyMemoryMappedFile : ITinyMemoryMappedFile
	{
		private const int PollMilliseconds = 50;
		private static readonly ConcurrentDictionary<string, object> localLocks = new ConcurrentDictionary<string, object>();
		private readonly string path;
		private readonly object localLock;
		private long seenVersion;

		public event EventHandler FileUpdated;

		public TinyMemoryMappedFile(string name)
		{
			var folder = Path.Combine(Path.GetTempPath(), "TinyIpc");
			Directory.CreateDirectory(folder);
			path = Path.Combine(folder, name);
			// File locks do not keep two threads of one process apart, so the process shares one
			// monitor per name as well.
			localLock = localLocks.GetOrAdd(path, _ => new object());
			seenVersion = LockedRead(ReadVersion, 0L);
			new Thread(Poll) { IsBackground = true, Name = "TinyIpc " + name }.Start();
		}

		public byte[] Read() => LockedRead(ReadData, new byte[0]);

		public void Write(byte[] data) => ReadWrite(_ => data);

		public void ReadWrite(Func<byte[], byte[]> updateFunc)
		{
			Locked(FileMode.OpenOrCreate, stream =>
			{
				var data = updateFunc(ReadData(stream)) ?? new byte[0];
				var version = ReadVersion(stream) + 1;
				stream.SetLength(0);
				stream.Write(BitConverter.GetBytes(version), 0, 8);
				stream.Write(data, 0, data.Length);
				stream.Flush();
				seenVersion = version;
				return version;
			});
		}

		private void Poll()
		{
			while (true)
			{
				Thread.Sleep(PollMilliseconds);
				bool updated;
				lock (localLock)
				{
					var version = LockedRead(ReadVersion, 0L);
					updated = version != seenVersion;
					seenVersion = version;
				}
				if (updated)
					FileUpdated?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// A state that was never written reads as the given value, and stays without a file.
		/// </summary>
		private T LockedRead<T>(Func<FileStream, T> action, T missing)
		{
			try
			{
				return Locked(FileMode.Open, action);
			}
			catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException)
			{
				return missing;
			}
		}

		private T Locked<T>(FileMode mode, Func<FileStream, T> action)
		{
			lock (localLock)
			{
				using (var stream = new FileStream(path, mode, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete))
				{
					while (true)
					{
						try
						{
							stream.Lock(0, 1);
							break;
						}
						catch (IOException)
						{
							Thread.Sleep(5);
						}
					}
					try
					{
						return action(stream);
					}
					finally
					{
						stream.Unlock(0, 1);
					}
				}
			}
		}

		private static long ReadVersion(FileStream stream)
		{
			var bytes = new byte[8];
			stream.Position = 0;
			return stream.Read(bytes, 0, 8) == 8 ? BitConverter.ToInt64(bytes, 0) : 0;
		}

		private static byte[] ReadData(FileStream stream)
		{
			var data = new byte[Math.Max(0, stream.Length - 8)];
			stream.Position = 8;
			var read = 0;
			while (read < data.Length)
				read += stream.Read(data, read, data.Length - read);
			return data;
		}
	}
}
