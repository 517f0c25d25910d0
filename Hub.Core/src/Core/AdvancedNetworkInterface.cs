using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Hub.Core
{
    /// <summary>
    /// A network adapter and its IPv4 settings. Changes go through the adapter's WMI
    /// Win32_NetworkAdapterConfiguration.
    /// </summary>
    public class AdvancedNetworkInterface
    {
        private readonly NetworkInterface adapter;

        private AdvancedNetworkInterface(NetworkInterface adapter) => this.adapter = adapter;

        /// <summary>
        /// Only the adapters that have a configuration to change; the loopback pseudo-interface has none.
        /// </summary>
        public static IEnumerable<AdvancedNetworkInterface> GetNetworkInterfaces()
        {
            var configured = GetConfigurations().Select(x => (string)x["SettingID"]).ToList();
            return NetworkInterface.GetAllNetworkInterfaces().Where(x => configured.Contains(x.Id)).Select(x => new AdvancedNetworkInterface(x)).ToList();
        }

        public string Id => adapter.Id;
        public string Name => adapter.Name;
        public bool IsUp => adapter.OperationalStatus == OperationalStatus.Up;
        public bool IsDhcpEnabled => adapter.Supports(NetworkInterfaceComponent.IPv4) && adapter.GetIPProperties().GetIPv4Properties().IsDhcpEnabled;

        /// <summary>
        /// DNS servers come from DHCP while the adapter has no NameServer of its own in the registry.
        /// </summary>
        public bool IsDNSAutoconfigEnabled => string.IsNullOrEmpty(Registry.GetValue($@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Tcpip\Parameters\Interfaces\{Id}", "NameServer", null) as string);

        public IEnumerable<IPAddress> IPv4Addresses => UnicastIPv4.Select(x => x.Address);
        public IEnumerable<IPAddress> Subnetmasks => UnicastIPv4.Select(x => x.IPv4Mask);
        public IEnumerable<IPAddress> IPv4Gateways => adapter.GetIPProperties().GatewayAddresses.Select(x => x.Address).Where(IsIPv4);
        public IEnumerable<IPAddress> DNSServers => adapter.GetIPProperties().DnsAddresses.Where(IsIPv4);

        public void EnableDHCP() => Invoke("EnableDHCP");

        public void EnableStatic(IPAddress ip, IPAddress subnetmask, IPAddress gateway)
        {
            Invoke("EnableStatic", new[] { ip?.ToString() }, new[] { subnetmask?.ToString() });
            Invoke("SetGateways", new[] { gateway?.ToString() }, new ushort[] { 1 });
        }

        /// <summary>
        /// An empty search order lets DHCP name the DNS servers.
        /// </summary>
        public void EnableAutoDNS() => Invoke("SetDNSServerSearchOrder", new object[] { null });

        public void EnableStaticDNS(IPAddress primary, IPAddress secondary) =>
            Invoke("SetDNSServerSearchOrder", new object[] { new[] { primary, secondary }.Where(x => x != null).Select(x => x.ToString()).ToArray() });

        public override string ToString() => Name;

        private IEnumerable<UnicastIPAddressInformation> UnicastIPv4 => adapter.GetIPProperties().UnicastAddresses.Where(x => IsIPv4(x.Address));

        private static bool IsIPv4(IPAddress address) => address.AddressFamily == AddressFamily.InterNetwork;

        private static List<ManagementObject> GetConfigurations()
        {
            using (var configurations = new ManagementClass("Win32_NetworkAdapterConfiguration"))
                return configurations.GetInstances().Cast<ManagementObject>().ToList();
        }

        /// <summary>
        /// WMI reports a failure, such as a missing address, as a return value: 0 is done, 1 done
        /// after a restart; any other value throws.
        /// </summary>
        private void Invoke(string method, params object[] args)
        {
            var result = (uint)GetConfigurations().First(x => (string)x["SettingID"] == Id).InvokeMethod(method, args);
            if (result > 1u)
                throw new Exception($"Unable to {method} on {Name} (error {result}).");
        }
    }
}
