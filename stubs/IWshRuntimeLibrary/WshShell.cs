// Stand-in for the Windows Script Host shortcut COM object (IWshRuntimeLibrary), which needs
// Windows. Save writes the shortcut's fields to its file as "Name=value" lines.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string pathLink) => new Shortcut(pathLink);

        private class Shortcut : IWshShortcut
        {
            private readonly string pathLink;

            public Shortcut(string pathLink) => this.pathLink = pathLink;

            public string TargetPath { get; set; } = "";
            public string Description { get; set; } = "";
            public string IconLocation { get; set; } = "";

            public void Save() => File.WriteAllLines(pathLink, new[]
            {
                "[Shortcut]",
                "TargetPath=" + TargetPath,
                "Description=" + Description,
                "IconLocation=" + IconLocation,
            });
        }
    }
}
