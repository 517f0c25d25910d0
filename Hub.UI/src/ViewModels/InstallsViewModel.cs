/*
 * Wraps each installed version and online setup in a BrasarixInstallationModel and keeps a map
 * from each model back to the application it wraps. The constructor starts both loads without
 * waiting. Local loads run one at a time under a shared semaphore and rebuild the list and the
 * global mark. Online setups are appended as the server yields them. Install downloads and runs a
 * setup, then reloads the local list.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Hub.Common;
using Hub.Common.Extensions;
using Hub.Common.Messages;
using Hub.Core;
using Hub.Core.InstallService;
using Hub.UI.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Hub.UI.ViewModels
{
    /// <summary>
    /// The installed Brasarix versions, the global one marked, and the setups on the update server.
    /// Every outcome and error goes to the snackbar.
    /// </summary>
    public class InstallsViewModel : ViewModelBase
    {
        /// <summary>
        /// The install service reloads one shared list, so its loads must not overlap.
        /// </summary>
        private static readonly SemaphoreSlim installServiceLock = new SemaphoreSlim(1);

        /// <summary>
        /// Maps each model in either list to its install or setup. A reload removes the entries of
        /// the replaced local models, so the map only grows with online setups and current
        /// installs.
        /// </summary>
        private readonly Dictionary<BrasarixInstallationModel, IApplication> applications = new Dictionary<BrasarixInstallationModel, IApplication>();
        private BrasarixInstallationModel globalInstallation;

        public ObservableCollection<BrasarixInstallationModel> LocalInstallations { get; } = new ObservableCollection<BrasarixInstallationModel>();
        public ObservableCollection<BrasarixInstallationModel> OnlineSetups { get; } = new ObservableCollection<BrasarixInstallationModel>();

        /// <summary>
        /// The installed version that BrasarixProxy starts; setting another makes that one global.
        /// </summary>
        public BrasarixInstallationModel GlobalInstallation
        {
            get => globalInstallation;
            set
            {
                // Null or the current model is ignored, so clearing or re-setting the selection
                // does not register the version again.
                if (value != null && value != globalInstallation)
                    MakeGlobal(value);
            }
        }

        public ICommand InstallCommand { get; }

        public InstallsViewModel()
        {
            InstallCommand = new RelayCommand<BrasarixInstallationModel>(Install);
            _ = LoadLocalInstallations();
            LoadOnlineSetups();
        }

        private async Task LoadLocalInstallations()
        {
            await installServiceLock.WaitAsync();
            try
            {
                // Fetched before the collections are touched, so a failed fetch leaves the old
                // list in place.
                var installs = (await BrasarixInstallService.GetLocalInstallsAsync()).ToList();
                var global = BrasarixInstallService.GetGlobalVersion();
                // Removes the old models' map entries; without this, every reload would leave
                // stale keys behind.
                foreach (var replaced in LocalInstallations)
                    applications.Remove(replaced);
                LocalInstallations.Clear();
                foreach (var install in installs)
                    LocalInstallations.Add(Track(install));
                // Matches by exe path because the models are new on every reload; when nothing
                // matches, GlobalInstallation becomes null.
                globalInstallation = LocalInstallations.FirstOrDefault(x => ((BrasarixLocalInstall)applications[x]).ExePath == global?.ExePath);
                RaisePropertyChanged(nameof(GlobalInstallation));
            }
            catch (Exception x)
            {
                Messenger.Default.Send(new SnackbarInformationMessage(x.Message));
            }
            finally
            {
                installServiceLock.Release();
            }
        }

        /// <summary>
        /// Called from the constructor and catches its own errors. It does not take the semaphore.
        /// </summary>
        private async void LoadOnlineSetups()
        {
            try
            {
                // Each setup is added as soon as it arrives; a failure partway keeps the ones
                // already added.
                await foreach (var setup in BrasarixInstallService.GetOnlineSetupsAsync())
                    OnlineSetups.Add(Track(setup));
            }
            catch (Exception x)
            {
                Messenger.Default.Send(new SnackbarInformationMessage("Update server: " + x.Message));
            }
        }

        private BrasarixInstallationModel Track(IApplication application)
        {
            var model = new BrasarixInstallationModel(application);
            applications[model] = application;
            return model;
        }

        /// <summary>
        /// Registers the version for .avp files, and points the desktop shortcut at BrasarixProxy,
        /// which starts whichever version is global.
        /// </summary>
        private void MakeGlobal(BrasarixInstallationModel installation)
        {
            try
            {
                BrasarixInstallService.SetGlobalVersion((BrasarixLocalInstall)applications[installation]);
                LinkUtil.CreateLink(Paths.Brasarix.DesktopLinkFile, Paths.Exe.BrasarixProxyExe);
                globalInstallation = installation;
                Messenger.Default.Send(new SnackbarInformationMessage($"Brasarix {installation.Version} is now global."));
            }
            catch (Exception x)
            {
                Messenger.Default.Send(new SnackbarInformationMessage(x.Message));
            }
            // Raised even after a failure, so a bound selector returns to the unchanged global
            // installation.
            RaisePropertyChanged(nameof(GlobalInstallation));
        }

        /// <summary>
        /// Downloads the setup, runs it to its end, then reloads the installed versions.
        /// </summary>
        private async void Install(BrasarixInstallationModel setup)
        {
            // The model must be tracked as an online setup, or this cast throws before the try.
            var online = (BrasarixOnlineSetup)applications[setup];
            // Set before the download so the progress bar shows at once; the finally block resets
            // both.
            setup.IsProgressBarVisible = setup.IsInstalling = true;
            try
            {
                using (var client = new HttpClient())
                using (var file = File.Create(online.LocalPath))
                    await client.DownloadStreamAsync(online.DownloadUrl, file, new Progress<int>(x => setup.DownloadProgress = x));
                // Waits on a pool thread, so the UI stays responsive until the installer exits.
                using (var installer = Process.Start(online.LocalPath))
                    await Task.Run(installer.WaitForExit);
                // Awaited so the new version is listed, under the lock, before success is
                // reported.
                await LoadLocalInstallations();
                Messenger.Default.Send(new SnackbarInformationMessage($"Brasarix {setup.Version} installed."));
            }
            catch (Exception x)
            {
                Messenger.Default.Send(new SnackbarInformationMessage(x.Message));
            }
            finally
            {
                setup.IsProgressBarVisible = setup.IsInstalling = false;
            }
        }
    }
}
