/*
 * Lets the user view and change the IPv4 and DNS settings of one network adapter. The adapter list
 * is reloaded at start, after each address change the system reports, and after every apply. Each
 * reload keeps the selection by adapter id. Selecting an adapter copies its current settings into
 * the single config object shown in the grid. Apply reads that object back, turns its text fields
 * into addresses and calls the adapter's configuration methods.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Hub.Common.Extensions;
using Hub.Common.Messages;
using Hub.Core;
using Hub.UI.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Input;

namespace Hub.UI.ViewModels
{
    public class NetworkMenuViewModel : ViewModelBase
    {
        private ObservableCollection<AdvancedNetworkInterface> networkInterfaces;
        private AdvancedNetworkInterface selectedInterface;
        private NetworkMenuConfigModel networkMenuConfigModel;

        public ObservableCollection<AdvancedNetworkInterface> NetworkInterfaces
        {
            get { return networkInterfaces; }
            set { Set(ref networkInterfaces, value); }
        }

        public AdvancedNetworkInterface SelectedInterface
        {
            get { return selectedInterface; }
            // BindAdapter runs before Set, so the config already holds the new adapter's values
            // when the change notification goes out; a null selection leaves the previous values
            // in the config.
            set { BindAdapter(value); Set(ref selectedInterface, value); }
        }
        public NetworkMenuConfigModel SelectedInterfaceConfig
        {
            get { return networkMenuConfigModel; }
            // Plain field setter with no notification; the config object is normally kept and
            // filled in place by BindAdapter rather than replaced.
            set { networkMenuConfigModel = value; }
        }

        public ICommand ApplyButtonCommand { get; }
        public ICommand CloseButtonCommand { get; }

        public NetworkMenuViewModel()
        {
            SelectedInterfaceConfig = new NetworkMenuConfigModel();
            // Nothing is applied while no adapter is selected, e.g. after the selected one is gone.
            ApplyButtonCommand = new RelayCommand(Apply, () => SelectedInterface != null);
            // Ends the whole process with exit code 0, not just this menu.
            CloseButtonCommand = new RelayCommand(() => Environment.Exit(0));

            RefreshInterfaces();
            // This event is raised on a thread-pool thread, so the refresh is handed to the UI
            // thread, where Apply refreshes too.
            NetworkChange.NetworkAddressChanged += (s, e) => Application.Current.Dispatcher.Invoke(RefreshInterfaces);
        }

        /// <summary>
        /// Refreshes network interfaces and tries to "restore" the old Selection if valid .. 
        /// </summary>
        private void RefreshInterfaces()
        {
            // Read before the list is replaced, because the entries of the new list are matched to
            // the old selection only by this id.
            string oldSelectedId = SelectedInterface?.Id;

            NetworkInterfaces = AdvancedNetworkInterface.GetNetworkInterfaces().AsObservableCollection();
            // While nothing is selected, the predicate is true for every entry, so the first
            // adapter wins; otherwise only the adapter with the old id matches. Example: old id B
            // and new list [A, C] gives null; list [A, B] gives B. SelectedInterface inside the
            // lambda is still the old value, since the assignment happens after FirstOrDefault.
            SelectedInterface = NetworkInterfaces.FirstOrDefault(x => SelectedInterface == null || x.Id == oldSelectedId);
        }

        /// <summary>
        /// Binds NetworkInterface values to the PropertyGrid 
        /// </summary>
        private void BindAdapter(AdvancedNetworkInterface value)
        {
            if (value == null)
                return;

            // The grid shows static flags, so the adapter's automatic flags are inverted here and
            // inverted back in Apply.
            SelectedInterfaceConfig.IsIpStatic = !value.IsDhcpEnabled;
            SelectedInterfaceConfig.IsDnsStatic = !value.IsDNSAutoconfigEnabled;

            // Only the first address, mask and gateway are shown; an adapter with none gets an
            // empty string.
            SelectedInterfaceConfig.IPAddress = value.IPv4Addresses.FirstOrDefault()?.ToString() ?? "";
            SelectedInterfaceConfig.Subnetmask = value.Subnetmasks.FirstOrDefault()?.ToString() ?? "";
            SelectedInterfaceConfig.Gateway = value.IPv4Gateways.FirstOrDefault()?.ToString() ?? "";

            // At most two DNS servers are shown; with three, the third is dropped, and Apply
            // writes back only the first two.
            SelectedInterfaceConfig.PrimaryDnsServer = value.DNSServers.Count() > 0 ? value.DNSServers.First().ToString() : "";
            SelectedInterfaceConfig.SecondaryDnsServer = value.DNSServers.Count() > 1 ? value.DNSServers.Skip(1).First().ToString() : "";
        }

        /// <summary>
        /// Apply changes of Property-Grid to the selected network interface 
        /// </summary>
        private void Apply()
        {
            Mouse.OverrideCursor = Cursors.Wait;

            bool isAutoDns = !SelectedInterfaceConfig.IsDnsStatic;
            bool isDhcp = !SelectedInterfaceConfig.IsIpStatic;

            // The parse results are discarded. A field that does not parse, such as an empty
            // Gateway, leaves its variable null, and that null is passed on below.
            _ = IPAddress.TryParse(SelectedInterfaceConfig.IPAddress, out var ip);
            _ = IPAddress.TryParse(SelectedInterfaceConfig.Subnetmask, out var subnetmask);
            _ = IPAddress.TryParse(SelectedInterfaceConfig.Gateway, out var gateway);
            _ = IPAddress.TryParse(SelectedInterfaceConfig.PrimaryDnsServer, out var primaryDnsServer);
            _ = IPAddress.TryParse(SelectedInterfaceConfig.SecondaryDnsServer, out var secondaryDnsServer);

            // Address mode and DNS mode are set independently, so static addresses can be combined
            // with automatic DNS and the other way round.
            if (isDhcp)
            {
                SelectedInterface.EnableDHCP();
            } 
            else
            {
                SelectedInterface.EnableStatic(ip, subnetmask, gateway);
            }

            if (isAutoDns)
            {
                SelectedInterface.EnableAutoDNS();
            } 
            else
            {
                SelectedInterface.EnableStaticDNS(primaryDnsServer, secondaryDnsServer);
            }
            
            Mouse.OverrideCursor = null;
            Messenger.Default.Send(new SnackbarInformationMessage("Interface sucessfully updated.", "OK", null));
            // Rereads the adapters so the grid shows what the system now reports; the selection
            // stays on this adapter by id.
            RefreshInterfaces();
        }
    }
}
