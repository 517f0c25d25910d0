/*
 * Creates a Windows shortcut file through the Windows Script Host COM object. Description and icon
 * are set only when given, and Save writes the file at shortcutPath.
 */
using IWshRuntimeLibrary;

namespace Hub.Core
{
    public class LinkUtil
    {
        public static void CreateLink(string shortcutPath, string targetFilePath, string description = null, string iconPath = null)
        {
            var shell = new IWshRuntimeLibrary.WshShell();
            IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutPath);
            shortcut.TargetPath = targetFilePath;
            if (description != null)
                shortcut.Description = description;

            if (iconPath != null)
                shortcut.IconLocation = iconPath;

            shortcut.Save();
        }
    }
}
