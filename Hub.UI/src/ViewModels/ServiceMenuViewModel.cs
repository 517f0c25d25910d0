/*
 * Builds the service groups shown in the services menu from an XML file. A top-level service
 * element becomes a group with one member, labelled by its description. A group element becomes
 * one group with a member for each child element, and other element names are skipped. The token
 * $$$ in service names is replaced by the result of GetServiceLUID, read once per load.
 */
using GalaSoft.MvvmLight;
using Hub.Common.Extensions;
using static Hub.Common.Paths;
using Hub.Manager.Service;
using Hub.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Xml;

namespace Hub.UI.ViewModels
{
    public class ServiceMenuViewModel : ViewModelBase
    {
        private readonly bool IsDesignMode;
        private ObservableCollection<CustomServiceGroup> services;
        private CustomServiceGroup selectedService;

        public ObservableCollection<CustomServiceGroup> Services
        {
            get { return services; }
            set { Set(ref services, value); }
        }

        public CustomServiceGroup SelectedService
        {
            get { return selectedService; }
            set { Set(ref selectedService, value); }
        }

        public ServiceMenuViewModel()
        {
            IsDesignMode = Process.GetCurrentProcess().ProcessName == "XDesProc";
            Services = GetServicesFromConfig().AsObservableCollection();
        }

        private IEnumerable<CustomServiceGroup> GetServicesFromConfig()
        {
            List<CustomServiceGroup> ret = new List<CustomServiceGroup>();

            string serviceLuid = ServiceControllerExtentions.GetServiceLUID();

            XmlDocument doc = new XmlDocument();
            // Any exception during loading or parsing is swallowed at the catch below. Groups
            // added before it are kept and the rest of the file is skipped, so a missing file
            // gives an empty list.
            try
            {
                doc.Load(Resources.ServicesFile);
                // The absolute path needs the root element to be named services; otherwise
                // SelectSingleNode returns null, the loop throws and the list stays empty.
                foreach (XmlNode node in doc.DocumentElement.SelectSingleNode("/services").ChildNodes)
                {
                    if (node.Name == "service")
                    {
                        string name = node.Attributes["name"]?.InnerText;
                        // Without a name attribute, name is null and Replace throws, ending the
                        // parse at the catch.
                        name = name.Replace("$$$", serviceLuid);
                        string desc = node.Attributes["desc"]?.InnerText;
                        // The description falls back to the name after substitution.
                        if (desc == null) desc = name;
                        // A missing or unparsable noStart gives false.
                        bool.TryParse(node.Attributes["noStart"]?.InnerText, out bool noStart);

                        ret.Add(new CustomServiceGroup(desc, new ServiceControllerDetail[]
                        {
                            new ServiceControllerDetail(ServiceControllerExtentions.GetServiceIfExists(name))
                            {
                                DoNotStart = noStart
                            }
                        }));
                    }

                    if (node.Name == "group")
                    {
                        // There is no fallback here: a group without desc gets a null description.
                        string desc = node.Attributes["desc"]?.InnerText;

                        // Every element in a group is taken as a service, whatever its name;
                        // comments and text are skipped.
                        ret.Add(new CustomServiceGroup(desc, node.ChildNodes.OfType<XmlElement>().Select(x =>
                        {
                            bool.TryParse(x.Attributes["noStart"]?.InnerText, out bool noStart);
                            // The ?. covers Replace too, so a missing name passes null on instead
                            // of throwing.
                            string name = x.Attributes["name"]?.InnerText.Replace("$$$", serviceLuid);

                            return new ServiceControllerDetail(ServiceControllerExtentions.GetServiceIfExists(name))
                            {
                                DoNotStart = noStart
                            };
                        }).ToArray()));
                    }
                }
            }
            catch (Exception) { }

            return ret;
        }
    }
}
