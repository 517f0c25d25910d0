/*
 * Supplies the top-level menu, which holds a single Installs item. Its view and view model are
 * built when this view model is created, not when the item is selected.
 */
using System.Collections.ObjectModel;
using Hub.Common.Menu;
using Hub.Common;
using Hub.UI.ViewModels;
using Hub.UI.Views;

namespace Hub.UI.ViewModels
{
    public class HubViewModel : MenuViewModelBase
    {
        public HubViewModel()
        {
            MenuItems = new ObservableCollection<MenuItem>
            {
                new MenuItem
                {
                    Name = "Installs",
                    ImageSource = URIs.Icon("installs"),
                    Content = new InstallsView()
                    {
                        DataContext = new InstallsViewModel()
                    }
                },
            };
        }
    }
}
