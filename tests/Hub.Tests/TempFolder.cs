using System;
using System.IO;

namespace Hub.Tests
{
    /// <summary>
    /// A new folder under the temp folder, removed with everything in it on Dispose.
    /// </summary>
    sealed class TempFolder : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "hubtests-" + Guid.NewGuid().ToString("N"));

        public TempFolder() => Directory.CreateDirectory(Path);

        public string File(string name) => System.IO.Path.Combine(Path, name);

        public void Dispose() => Directory.Delete(Path, true);

        /// <summary>
        /// Removes the file of the shared state (TinyMemoryMappedFile) of that name.
        /// </summary>
        public static void RemoveSharedState(string name) => System.IO.File.Delete(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "TinyIpc", name));
    }
}
