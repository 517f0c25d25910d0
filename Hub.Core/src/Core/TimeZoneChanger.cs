using System;
using System.Diagnostics;

namespace Hub.Core
{
    public static class TimeZoneChanger
    {
        /// <summary>
        /// Sets the system time zone by its Windows id, e.g. "W. Europe Standard Time", with tzutil.
        /// </summary>
        public static void SetSystemTimeZone(string id)
        {
            using (var tzutil = Process.Start(new ProcessStartInfo("tzutil", $"/s \"{id}\"") { UseShellExecute = false, CreateNoWindow = true }))
                tzutil.WaitForExit();
            TimeZoneInfo.ClearCachedData();
        }
    }
}
