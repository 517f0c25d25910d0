using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;

namespace Hub.Core
{
    /// <summary>
    /// A power plan from WMI's root\cimv2\power Win32_PowerPlan; IsActive is read when the plans are
    /// fetched.
    /// </summary>
    public class W32Powerplan
    {
        private readonly ManagementObject plan;

        private W32Powerplan(ManagementObject plan)
        {
            this.plan = plan;
            Name = (string)plan["ElementName"];
            IsActive = (bool)plan["IsActive"];
        }

        public string Name { get; }
        public bool IsActive { get; }

        public static IEnumerable<W32Powerplan> GetAllPowerplans()
        {
            using (var searcher = new ManagementObjectSearcher(@"root\cimv2\power", "SELECT * FROM Win32_PowerPlan"))
                return searcher.Get().Cast<ManagementObject>().Select(x => new W32Powerplan(x)).ToList();
        }

        /// <summary>
        /// Activates the plan with powercfg: Win32_PowerPlan's Activate is not implemented since
        /// Windows 10 1709. InstanceID reads "Microsoft:PowerPlan\{GUID}".
        /// </summary>
        public void SetActive()
        {
            var guid = ((string)plan["InstanceID"]).Split('\\').Last().Trim('{', '}');
            using (var powercfg = Process.Start(new ProcessStartInfo("powercfg", $"/setactive {guid}") { UseShellExecute = false, CreateNoWindow = true }))
                powercfg.WaitForExit();
        }

        public override string ToString() => Name;
    }
}
