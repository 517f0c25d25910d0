/*
 * Extension and helper methods for Windows services: finding a service by name, waiting for a
 * status, changing its start mode through WMI, and reaching the process behind it. The process id
 * comes from a WMI query on Win32_Service. An id of 0 means no process, which GetProcess turns
 * into null and Kill into a no-op.
 */
using System;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Diagnostics;

namespace Hub.Manager.Service
{
    public static class ServiceControllerExtentions
    {
        /// <summary>
        /// Takes the text after the first underscore of each service name that has one, e.g.
        /// "Svc_ab12_x" gives "ab12", and returns the value that occurs most often. First throws
        /// when no service name contains an underscore. On a tie, the group found first wins,
        /// because the sort is stable.
        /// </summary>
        public static string GetServiceLUID()
        {
            return ServiceController.GetServices()
                .Where(x => x.ServiceName.Contains("_"))
                .Select(x => x.ServiceName.Split('_')[1])
                .GroupBy(x => x)
                .Select(x => new { Key = x.Key, Count = x.Count() })
                .OrderByDescending(x => x.Count)
                .First().Key;
        }

        /// <summary>
        /// Uses an exact, case-sensitive match and gives null when the service is absent.
        /// SingleOrDefault throws if more than one service matches.
        /// </summary>
        public static ServiceController GetServiceIfExists(string name)
        {
            return ServiceController.GetServices()
                .Where(x => x.ServiceName == name)
                .SingleOrDefault();
        }

        /// <summary>
        /// timeout is in milliseconds. Reaching it gives false instead of an exception; otherwise
        /// the result is whether Status equals the wanted status after the wait.
        /// </summary>
        public static bool HasStateInTime(this ServiceController service, ServiceControllerStatus status, int timeout)
        {
            try
            {
                service.WaitForStatus(status, TimeSpan.FromMilliseconds(timeout));
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                return false;
            }

            return (service.Status == status);
        }

        public static void Kill(this ServiceController service)
        {
            GetProcess(service)?.Kill();
        }

        /// <summary>
        /// Null when the service runs in no process, since process id 0 is the system idle process.
        /// </summary>
        public static Process GetProcess(this ServiceController service)
        {
            var processId = GetProcessID(service);
            return processId == 0 ? null : Process.GetProcessById(processId);
        }

        public static int GetProcessID(this ServiceController service)
        {
            return Convert.ToInt32(GetProcessIDByServiceName(service.ServiceName));
        }

        private static uint GetProcessIDByServiceName(string serviceName)
        {
            uint result = 0;

            string query = "SELECT PROCESSID FROM WIN32_SERVICE WHERE NAME = '" + EscapeWql(serviceName) + "'";

            using ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);

            // If no service matches, the result stays 0; a stopped service reports 0 as well.
            foreach (var obj in searcher.Get())
            {
                // Service names are unique, so at most one row is expected here.
                result = (uint)obj["PROCESSID"];
            }

            return result;
        }

        private static string EscapeWql(string value)
        {
            // Backslashes are doubled first, so the backslashes added before quotes are not
            // doubled again. For example, a'b becomes a\'b.
            return (value ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
        }

        public static void ChangeStartMode(this ServiceController service, string mode)
        {
            // mode is passed unchanged as the start-mode argument of the WMI method, e.g. "Manual"
            // or "Disabled".
            using (ManagementObject wmiService = new ManagementObject(String.Format("Win32_Service.Name=\"{0}\"", service.ServiceName)))
            {
                wmiService.InvokeMethod("ChangeStartMode", new object[] { mode });
            }
        }
    }
}
