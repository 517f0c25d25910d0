/*
 * Starts the application and sets up its main window's view model. Startup reads command-line
 * options, calls PermElevator and FirstSteps, builds the main window, sends a
 * SwitchMainMenuItemMessage with the chosen menu path, and then shows the window.
 * MainWindowViewModel builds the top-level menu. It registers with the default Messenger so that
 * menu-switch and snackbar messages sent from anywhere reach it. MVVM Light's Messenger delivers a
 * message only to recipients registered when it is sent.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Hub.Common;
using Hub.Common.Menu;
using Hub.Common.Messages;
using Hub.UI.ViewModels;
using Hub.UI.ViewModels.Dialogs;
using Hub.UI.Views.Dialogs;
using MaterialDesignThemes.Wpf;
using Mono.Options;

namespace Hub;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App
{
    /// <summary>
    /// The menu path defaults to "Settings.Installs" and is replaced only when -p or --menu is
    /// given.
    /// </summary>
    private void Application_Startup(object sender, StartupEventArgs e)
    {
        // options
        var initialMenuPath = "Settings.Installs";
        var type = "ui";

        // A trailing "=" makes the option require a value, so "--menu Hub" sets initialMenuPath to
        // "Hub".
        var options = new OptionSet {
            {
                "t|type=", x => {
                    type = x;
                }
            },
            {
                "p|menu=",
                x => {
                    initialMenuPath = x;
                }
            },
            {
                "v|verbose",
                _ => {
                    // Do nothing
                }
            }
        };

        // Parse returns the arguments that match no option, and they are discarded here.
        options.Parse(e.Args);

        PermElevator.ElevateSelf(true);

        FirstSteps.Setup();

        // The window is created before the message is sent, so the switch is delivered only to a
        // receiver registered by then.
        var mainWindow = new MainWindow();

        // Instruct the main window to switch to the initial menu item
        Messenger.Default.Send(new SwitchMainMenuItemMessage(initialMenuPath));

        mainWindow.Show();
        mainWindow.Activate();
    }
}

/// <summary>
/// Contains the view model for the main window of the application.
/// </summary>
class MainWindowViewModel : MenuViewModelBase
{
    public ICommand AboutButtonCommand { get; }

    public SnackbarMessageQueue MainSnackbar { get; }


    /// <summary>
    /// Sets the MainWindow ViewModel up.
    /// </summary>
    public MainWindowViewModel()
    {
        MainSnackbar = new SnackbarMessageQueue();

        AboutButtonCommand = new RelayCommand(AboutButtonClicked);

        // The items appear in this order, and each wraps its view model in a GenericMenuView.
        MenuItems = new(new[]
        {
            new MenuItem
            {
                Name = "Hello",
                ImageSource = URIs.Icon("hello"),
                Content = new GenericMenuView
                {
                    DataContext = new HelloMenuViewModel()
                }
            },
            new MenuItem
            {
                Name = "Hub",
                ImageSource = URIs.Icon("installs"),
                Content = new GenericMenuView
                {
                    DataContext = new HubViewModel()
                }
            },
            new MenuItem
            {
                Name = "Settings",
                ImageSource = URIs.Icon("gear"),
                Content = new GenericMenuView
                {
                    DataContext = new SettingsMenuViewModel()
                }
            },
        });

        // register self message types
        Messenger.Default.Register<SwitchMainMenuItemMessage>(
            this, msg => SwitchPage(msg.Name));

        // SnackbarMessageQueue shows queued messages one after another rather than all at once.
        Messenger.Default.Register<SnackbarInformationMessage>(this, msg =>
            MainSnackbar.Enqueue(msg.Message, msg.ButtonText, msg.InvokeCallback));
    }

    private async void AboutButtonClicked()
    {
        var vm = new AboutDialogViewModel();
        var view = new AboutDialog { DataContext = vm };

        // The dialog opens in the DialogHost whose identifier is "RootDialog". The await ends when
        // the dialog closes, and the result is the value it closed with.
        var result = await DialogHost.Show(view, "RootDialog");

        if (!((result as bool?) ?? false))
            return;
    }
}
