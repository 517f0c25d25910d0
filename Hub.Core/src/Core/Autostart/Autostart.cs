using System;
using System.Diagnostics;
using Hub.Common;

namespace Hub.Core.Autostart
{
    public static class Autostart
    {
        /// <summary>
        /// Starts every autostart entry of the settings file. An entry that fails to start is
        /// skipped, so the others still start.
        /// </summary>
        public static void Run()
        {
            foreach (var entry in new SettingsReader(Paths.SettingsFile).Load<AutostartSettings>().Entries)
            {
                try
                {
                    Process.Start(entry.FileName, entry.Arguments)?.Dispose();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
