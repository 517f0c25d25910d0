using System.Collections.Generic;

namespace Hub.Core.Autostart
{
    /// <summary>
    /// The programs started at logon; saved as settings.autostart by the Hub's Autostart page.
    /// </summary>
    public class AutostartSettings
    {
        public List<AutostartEntry> Entries { get; set; } = new List<AutostartEntry>();
    }

    public class AutostartEntry
    {
        public string FileName { get; set; } = "";
        public string Arguments { get; set; } = "";
    }
}
