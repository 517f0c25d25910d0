using System.Collections.Generic;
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

        public void SetActive() => plan.InvokeMethod("Activate", null);

        public override string ToString() => Name;
    }
}
