using System;

namespace Hub.Core.FanControl
{
    /// <summary>
    /// The fan settings shared between the Hub's fan page and the fan service as "HubFanControl".
    /// </summary>
    [Serializable]
    public class FanControlServiceInterface
    {
        /// <summary>
        /// Fan speed in percent, used while IsAuto is off.
        /// </summary>
        public int Speed { get; set; }
        public bool IsAuto { get; set; } = true;
        /// <summary>
        /// The user confirmed that custom speeds may harm the system; no manual speed is set before.
        /// </summary>
        public bool IsSureToHarm { get; set; }
    }
}
