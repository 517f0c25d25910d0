/*
 * Builds the settings sidebar from a fixed list of menu entries, each with its view created at
 * once, plus a Fan Control entry when that program is running. Only some views get their view
 * model here, and the autostart one is given a settings reader over Paths.SettingsFile.
 */
using GalaSoft.MvvmLight;
using Hub.Common;
using Hub.Common.Menu;
using Hub.UI.Views;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace Hub.UI.ViewModels
{
    public class SettingsMenuViewModel : MenuViewModelBase
    {

        public SettingsMenuViewModel()
        {
            ISettingsReader reader = new SettingsReader(Paths.SettingsFile, "Settings");
            MenuItems = new ObservableCollection<MenuItem>()
            {
                new MenuItem{Name="Installs", ImageSource=URIs.Icon("installs"), Content=new InstallsView{DataContext=new InstallsViewModel() }},
                new MenuItem{Name="Network", ImageSource=URIs.Icon("lan"), Content=new NetworkMenu()},
                new MenuItem{Name="Powerplans", ImageSource=URIs.Icon("bolt"), Content=new PowerplanMenu()},
                new MenuItem{Name="Services", ImageSource=URIs.Icon("gears"), Content=new ServiceMenu()},
                new MenuItem{Name="Language", ImageSource=URIs.Icon("hello"), Content=new LanguageMenu{DataContext=new LanguageMenuViewModel() } },
                new MenuItem{Name="Overlay", ImageSource=URIs.Icon("overlay"), Content=new OverlayMenu()},
                new MenuItem{Name="Autostart", ImageSource=URIs.Icon("autostart"), Content=new AutostartMenu{DataContext=new AutostartMenuViewModel(reader) } },
                new MenuItem{Name="System", ImageSource=URIs.Icon("gear"), Content=new MiscMenu{DataContext=new MiscMenuViewModel()} }
            };

            // checkIPMI
            CheckIPMI();



            // Set after the optional Fan Control entry is added, so Installs is the opening page
            // either way.
            SelectedMenuItem = MenuItems[0];
        }

        private void CheckIPMI()
        {
            // Checked once at construction for either process name; the entry is appended last and
            // is not added or removed later if that changes.
            Process process = Process.GetProcessesByName("FanControl").FirstOrDefault() ?? Process.GetProcessesByName("FanControl (32 Bit)").FirstOrDefault();
            if (process != null)
            {
                MenuItems.Add(new MenuItem
                {
                    Name = "Fan Control",
                    ImageSource = URIs.Icon("fan"),
                    Content = new FanControlMenu { DataContext = new FanControlMenuViewModel() }
                });
            }
        }
    }
}
