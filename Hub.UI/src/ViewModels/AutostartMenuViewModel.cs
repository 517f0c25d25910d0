/*
 * Lets the user edit the list of programs to start automatically and save it through the injected
 * settings reader. The constructor loads the stored settings once and copies their entries into a
 * bindable collection. The add and remove commands change only that collection. Nothing reaches
 * storage until the save command copies the collection back into the same loaded settings object
 * and saves it off the UI thread.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Hub.Common;
using Hub.Common.Extensions;
using Hub.Common.Messages;
using Hub.Core.Autostart;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Hub.UI.ViewModels
{
    public class AutostartMenuViewModel : ViewModelBase
    {
        private readonly ISettingsReader settingsReader;
        private readonly AutostartSettings autostartSettings;

        public ObservableCollection<AutostartEntry> AutostartEntries { get; set; }

        public AutostartEntry SelectedAutostartEntry { get; set; }

        public ICommand AddEntryCommand
        {
            get => new RelayCommand(() => AutostartEntries.Add(new AutostartEntry()));
        }

        public ICommand SaveCommand
        {
            get => new RelayCommand(SaveToFile);
        }

        public ICommand TestCommand
        {
            get => new RelayCommand(() =>
            {
                // The path is built from the running executable's folder, so Launchpad.exe is
                // found beside it whatever the current working directory is.
                var appPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);

                Process.Start(Path.Combine(appPath, "Launchpad.exe"));
            });
        }

        public ICommand RemoveEntryCommand
        {
            // Remove returns false when the entry is not in the list, so a stale or null parameter
            // leaves the list unchanged.
            get => new RelayCommand<AutostartEntry>((entry) => AutostartEntries.Remove(entry));
        }

        private void SaveToFile()
        {
            // The entries are copied on the calling thread, so edits made after the background
            // save begins are not saved.
            autostartSettings.Entries = AutostartEntries.ToList();

            Task.Run(() =>
            {
                settingsReader.Save(autostartSettings);

                Messenger.Default.Send(new SnackbarInformationMessage("Saved."));
            });
        }

        public AutostartMenuViewModel(ISettingsReader settingsReader)
        {
            this.settingsReader = settingsReader;

            autostartSettings = settingsReader.Load<AutostartSettings>();

            // Both a null settings object and a null entry list give null here, and the fallback
            // below handles either case.
            AutostartEntries = autostartSettings?.Entries?.AsObservableCollection();

            if (AutostartEntries == null)
                AutostartEntries = new ObservableCollection<AutostartEntry>();
        }
    }
}
