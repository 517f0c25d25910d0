using Microsoft.Win32;

namespace Hub.Core
{
    /// <summary>
    /// The program that opens files of an extension: HKEY_CLASSES_ROOT\.ext names a ProgId, whose
    /// shell\open\command starts the program.
    /// </summary>
    public static class ProgDefault
    {
        /// <summary>
        /// The program's exe path, without quotes or "%1"; null when the extension has none.
        /// </summary>
        public static string GetDefaultProgForExt(string ext)
        {
            var progId = ReadDefault(ext);
            var command = progId == null ? null : ReadDefault(progId + @"\shell\open\command");
            if (command == null)
                return null;
            // "C:\Apps\brasarix.exe" "%1" gives C:\Apps\brasarix.exe.
            return command.StartsWith("\"") ? command.Substring(1, command.IndexOf('"', 1) - 1) : command.Replace("%1", "").Trim();
        }

        /// <summary>
        /// Registers exePath as the program for the extension, under its existing ProgId if it has
        /// one, else under "&lt;ext&gt;file", e.g. avpfile.
        /// </summary>
        public static void SetDefaultProgForExt(string ext, string exePath)
        {
            var progId = ReadDefault(ext) ?? ext.TrimStart('.') + "file";
            using (var extKey = Registry.ClassesRoot.CreateSubKey(ext))
                extKey.SetValue("", progId);
            using (var commandKey = Registry.ClassesRoot.CreateSubKey(progId + @"\shell\open\command"))
                commandKey.SetValue("", $"\"{exePath}\" \"%1\"");
        }

        private static string ReadDefault(string subKey)
        {
            using (var key = Registry.ClassesRoot.OpenSubKey(subKey))
            {
                var value = key?.GetValue("") as string;
                return string.IsNullOrEmpty(value) ? null : value;
            }
        }
    }
}
