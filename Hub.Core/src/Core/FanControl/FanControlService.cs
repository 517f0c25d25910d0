using System.Diagnostics;
using System.Runtime.CompilerServices;
using Hub.Common.Extensions;
using TinyIpc.IO;

namespace Hub.Core.FanControl
{
    /// <summary>
    /// Applies the fan settings in "HubFanControl" to the fan controller, with ipmitool raw
    /// commands, at start and on every change.
    /// </summary>
    public class FanControlService
    {
        private ITinyMemoryMappedFile fanConnection;

        /// <summary>
        /// Returns once the settings are applied; the changes are then applied on the shared
        /// state's own thread while the process lives.
        /// </summary>
        public void Run()
        {
            fanConnection = new TinyMemoryMappedFile("HubFanControl");
            fanConnection.FileUpdated += (s, e) => Apply();
            Apply();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void Apply()
        {
            var settings = fanConnection.ReadObj<FanControlServiceInterface>() ?? new FanControlServiceInterface();
            if (settings.IsAuto)
            {
                Ipmitool("raw 0x30 0x30 0x01 0x01");
            }
            else if (settings.IsSureToHarm)
            {
                Ipmitool("raw 0x30 0x30 0x01 0x00");
                Ipmitool($"raw 0x30 0x30 0x02 0xff 0x{settings.Speed:x2}");
            }
        }

        private static void Ipmitool(string arguments)
        {
            using (var ipmitool = Process.Start(new ProcessStartInfo("ipmitool", arguments) { UseShellExecute = false, CreateNoWindow = true }))
                ipmitool.WaitForExit();
        }
    }
}
