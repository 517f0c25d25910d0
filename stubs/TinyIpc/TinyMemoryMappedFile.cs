// Stand-in for the TinyIpc package (not served here), with only the members the suite calls.
// The state named N is kept in the file <temp folder>/TinyIpc/N (Path.GetTempPath()): an 8-byte
// write counter, then the bytes last written. Every read and write holds a lock on N.lock beside
// it, so a read-modify-write is whole across processes. Each open instance polls the counter and
// raises FileUpdated when another instance has written.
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

	public class TinyMemoryMappedFile : ITinyMemoryMappedFile, IDisposable
	{
		private const int PollMilliseconds = 50;
		private static readonly ConcurrentDictionary<string, object> localLocks = new ConcurrentDictionary<string, object>();
		private readonly string path;
		private readonly object localLock;
		private long seenVersion;
		private volatile bool disposed;

		public event EventHandler FileUpdated;

		public TinyMemoryMappedFile(string name)
		{
			var folder = Path.Combine(Path.GetTempPath(), "TinyIpc");
			Directory.CreateDirectory(folder);
			path = Path.Combine(folder, name);
			// File locks do not keep two threads of one process apart, so the process shares one
			// monitor per name as well.
			localLock = localLocks.GetOrAdd(path, _ => new object());
			seenVersion = Locked(stream => ReadVersion(stream));
			new Thread(Poll) { IsBackground = true, Name = "TinyIpc " + name }.Start();
		}

		public byte[] Read() => Locked(stream => ReadData(stream));

		public void Write(byte[] data) => ReadWrite(_ => data);

		public void ReadWrite(Func<byte[], byte[]> updateFunc)
		{
			Locked(stream =>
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

		public void Dispose() => disposed = true;

		private void Poll()
		{
			while (!disposed)
			{
				Thread.Sleep(PollMilliseconds);
				var updated = Locked(stream =>
				{
					var version = ReadVersion(stream);
					var changed = version != seenVersion;
					seenVersion = version;
					return changed;
				});
				if (updated)
					FileUpdated?.Invoke(this, EventArgs.Empty);
			}
		}

		private T Locked<T>(Func<FileStream, T> action)
		{
			lock (localLock)
			{
				using (var lockFile = new FileStream(path + ".lock", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
				{
					while (true)
					{
						try
						{
							lockFile.Lock(0, 1);
							break;
						}
						catch (IOException)
						{
							Thread.Sleep(5);
						}
					}
					try
					{
						using (var stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
							return action(stream);
					}
					finally
					{
						lockFile.Unlock(0, 1);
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
