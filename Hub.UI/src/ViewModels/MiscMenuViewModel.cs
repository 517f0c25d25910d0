/*
 * Offers several system tools as commands: sharing or unsharing local drives, switching the
 * wallpaper between solid black and the default image, deleting the graphics-driver display
 * configuration from the registry, and starting an alignment tool that sits beside the executable.
 * Each action catches its exceptions and reports either success or the exception message as a
 * snackbar message on the default messenger. Sharing and wallpaper changes run on worker tasks.
 * Registry cleanup and the tool launch run on the calling thread.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Hub.Common;
using Hub.Common.Extensions;
using Hub.Common.Messages;
using Hub.Core;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Hub.UI.ViewModels
{
    public class MiscMenuViewModel : ViewModelBase
    {
        private W32NetShare selectedNetShare;

        public ICommand ShowBlackOnDisplaysCommand { get; }
        public ICommand DoShareCommand { get; }
        public ICommand CleanGPUCommand { get; }

        public ICommand RunAlignmentToolCommand { get; set; }

        public ObservableCollection<W32NetShare> NetShares { get; set; }

        public W32NetShare SelectedNetShare
        {
            get
            {
                return selectedNetShare;
            }
            set
            {
                Set(ref selectedNetShare, value);
            }
        }

        public MiscMenuViewModel()
        {
            // Network drives are left out, so only local drives are offered. The first drive
            // becomes the selection, or the selection is null when there are no drives.
            NetShares = DriveInfo.GetDrives().Where(x => x.DriveType != DriveType.Network).Select(x => ToNetShare(x)).AsObservableCollection();
            SelectedNetShare = NetShares.FirstOrDefault();

            ShowBlackOnDisplaysCommand = new RelayCommand<bool>(ShowBlackOnDisplays);
            DoShareCommand = new RelayCommand<W32NetShare>(ShareDrive);
            CleanGPUCommand = new RelayCommand(CleanGPU);
            RunAlignmentToolCommand = new RelayCommand(RunAlignmentTool);
        }

        /// <summary>
        /// For example, the drive name "C:\" gives Name "C" and Directory "C:\"; the snackbar texts
        /// in ShareDrive add ":\" back to Name.
        /// </summary>
        private W32NetShare ToNetShare(DriveInfo value)
        {
            return new W32NetShare()
            {
                Name = value.Name[0].ToString(),
                Directory = value.RootDirectory.ToString()
            };
        }

        private void CleanGPU()
        {
            // Opening this HKLM key for writing needs administrator rights; without them the
            // failure reaches the catch and its message is shown.
            try
            {
                using RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"SYSTEM\ControlSet001\Control\GraphicsDrivers", true);
                // DeleteSubKeyTree throws when the subkey does not exist, so if Connectivity is
                // missing, Configuration is not deleted either.
                reg.DeleteSubKeyTree("Connectivity");
                reg.DeleteSubKeyTree("Configuration");
                Messenger.Default.Send(new SnackbarInformationMessage("GPU entries deleted."));
            }
            catch (Exception x)
            {
                Messenger.Default.Send(new SnackbarInformationMessage(x.Message));
            }
        }

        private void RunAlignmentTool()
        {
            try
            {
                using Process alignmentTool = new Process();
                using Process current = Process.GetCurrentProcess();

                string appPath = Path.GetDirectoryName(current.MainModule.FileName);

                // The tool path is built from the running executable's folder. Disposing the
                // Process objects when the method ends releases their handles but does not stop
                // the started tool.
                alignmentTool.StartInfo.FileName = Path.Combine(appPath, "AlignmentTool.exe");
                alignmentTool.Start();
            }
            catch (Exception x)
            {
                Messenger.Default.Send(new SnackbarInformationMessage(x.Message));
            }
        }

        private void ShareDrive(W32NetShare netShare)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // IsShared sets the direction, so the same command toggles the drive's share
                    // state.
                    if (netShare.IsShared)
                    {
                        netShare.Remove();
                        Messenger.Default.Send(new SnackbarInformationMessage("Drive " + netShare.Name + ":\\ unshared."));
                    }
                    else
                    {
                        netShare.Create(true);
                        Messenger.Default.Send(new SnackbarInformationMessage("Drive " + netShare.Name + ":\\ shared."));
                    }
                }
                catch (Exception x)
                {
                    Messenger.Default.Send(new SnackbarInformationMessage(x.Message));
                }
            });
        }

        private void ShowBlackOnDisplays(bool showBlack)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (showBlack)
                    {
                        // True sets a solid black wallpaper; false restores the bundled background
                        // image with the Fill style.
                        W32Wallpaper.SetColor(Color.Black);
                        Messenger.Default.Send(new SnackbarInformationMessage("All displays were set to black."));
                    }
                    else
                    {
                        W32Wallpaper.SetImage(Paths.Resources.MainBackgroundFile, WallpaperStyle.Fill);
                        Messenger.Default.Send(new SnackbarInformationMessage("Default wallpaper set."));
                    }
                }
                catch (Exception x)
                {
                    Messenger.Default.Send(new SnackbarInformationMessage(x.Message));
                }
            });
        }
    }
}
