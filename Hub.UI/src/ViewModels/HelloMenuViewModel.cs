/*
 * Builds the fixed entries of the greeting menu: three items, each with a name and an icon. Only
 * the Settings item has a selection action, which sends a message asking the main menu to switch
 * to the item identified as "Settings.Language".
 */
using System.Collections.ObjectModel;
using Hub.Common;
using Hub.Common.Menu;
using GalaSoft.MvvmLight.Messaging;
using Hub.Common.Messages;

namespace Hub.UI.ViewModels
{
    class HelloMenuViewModel : MenuViewModelBase
    {
        public HelloMenuViewModel()
        { 
            MenuItems = new ObservableCollection<MenuItem>
            {
                new MenuItem
                {
                    Name = "Brasarix",
                    ImageSource = URIs.Icon("brasarix")
                },
                new MenuItem
                {
                    Name = "Settings",
                    ImageSource = URIs.Icon("gear"),
                    OnSelect = (item) => 
                    {
                        Messenger.Default.Send(new SwitchMainMenuItemMessage("Settings.Language"));
                    }
                },
                new MenuItem
                {
                    Name = "Manual",
                    ImageSource = URIs.Icon("doc")
                }
            };
        }
    }
}
