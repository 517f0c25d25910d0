/*
 * Holds the values of a static-or-automatic network form; every property notifies through Set, and
 * the two static flags are tied together so a static IP always implies static DNS.
 */
using GalaSoft.MvvmLight;

namespace Hub.UI.Models
{
    public class NetworkMenuConfigModel : ObservableObject
    {
        private bool isIpStatic;
        public bool IsIpStatic
        {
            get => isIpStatic;
            set
            {
                // DNS is forced static before isIpStatic changes, because the DNS setter ignores
                // writes once the IP is static; switching the IP back to automatic leaves DNS as
                // it was.
                if (value) IsDnsStatic = true;
                Set(ref isIpStatic, value);
            }
        }
        private string ipAddress;
        public string IPAddress
        {
            get => ipAddress;
            set => Set(ref ipAddress, value);
        }

        private string subnetmask;
        public string Subnetmask
        {
            get => subnetmask;
            set => Set(ref subnetmask, value);
        }

        private string gateway;
        public string Gateway
        {
            get => gateway;
            set => Set(ref gateway, value);
        }

        private bool isDnsStatic;
        public bool IsDnsStatic
        {
            get => isDnsStatic;
            set
            {
                // While the IP is static every write is dropped, e.g. setting IsIpStatic true and
                // then IsDnsStatic false keeps DNS true.
                if (!isIpStatic)
                    Set(ref isDnsStatic, value);
            }
        }

        private string primaryDnsServer;
        public string PrimaryDnsServer
        {
            get => primaryDnsServer;
            set => Set(ref primaryDnsServer, value);
        }

        private string secondaryDnsServer;
        public string SecondaryDnsServer
        {
            get => secondaryDnsServer;
            set => Set(ref secondaryDnsServer, value);
        }
    }


}
