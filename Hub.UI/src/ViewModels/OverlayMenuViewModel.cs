/*
 * Starts and stops a separate Overlay.exe process and shares its display flags through a
 * memory-mapped object named DesktopOverlay. The constructor attaches to an overlay that is
 * already running and copies the shared flags into the fields. After that, each flag setter stores
 * the value, raises the change notification and writes the same value into the shared object.
 * IsRunning acts on the process itself rather than on the shared object.
 */
using GalaSoft.MvvmLight;
using Hub.Common;
using Hub.Common.Extensions;
using Hub.Core;
using Hub.UI.Overlay;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TinyIpc.IO;

namespace Hub.UI.ViewModels
{
    public class OverlayMenuViewModel : ViewModelBase
    {
        private readonly ITinyMemoryMappedFile overlayConnection;
        private Process overlayProcess;

        private bool isRunning;
        private bool isVisible;
        private bool showNetworkInfo;
        private bool showDisplayInfo;
        private bool showBrasarixVersion;

        public OverlayMenuViewModel()
        {
            overlayConnection = new TinyMemoryMappedFile("DesktopOverlay");
            overlayProcess = Process.GetProcessesByName("Overlay").FirstOrDefault();
            // This goes through the setter. When an overlay was found, nothing new is started
            // unless it has already exited; when none was found, there is nothing to kill.
            IsRunning = overlayProcess != null;

            // oi is null when no object has been stored yet, and a default object is then written
            // back. The setters below depend on that, since they modify obj without a null check.
            // The fields are set directly, so no setter writes back during construction.
            overlayConnection.ModifyObj<OverlayInterface>(oi =>
            {
                if (oi == null)
                    oi = new OverlayInterface();

                isVisible = oi.IsVisible;
                showNetworkInfo = oi.ShowNetworkInfo;
                showDisplayInfo = oi.ShowDisplayInfo;
                showBrasarixVersion = oi.ShowBrasarixVersion;

                return oi;
            });
        }



        public bool IsRunning
        {
            get { return isRunning; }
            set
            {
                if (value)
                {
                    if (overlayProcess == null || overlayProcess.HasExited)
                    {
                        overlayProcess = new Process();
                        // Overlay.exe is looked up next to the executable of the current process,
                        // and the runAs verb asks for it to run elevated.
                        var folder = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                        overlayProcess.StartInfo.FileName = Path.Combine(folder, "Overlay.exe");
                        overlayProcess.StartInfo.Verb = "runAs";
                        overlayProcess.Start();
                    }
                }
                else
                {
                    if (overlayProcess != null && !overlayProcess.HasExited)
                    {
                        overlayProcess.Kill();
                    }

                }
                // Stored only after the start or kill call returns, so an exception from either
                // leaves the old value.
                Set(ref isRunning, value);
            }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                Set(ref isVisible, value);
                // The shared object is written on every assignment, even when Set found the value
                // unchanged.
                overlayConnection.ModifyObj<OverlayInterface>(obj =>
                {
                    obj.IsVisible = value;
                    return obj;
                });
            }
        }

        public bool ShowNetworkInfo
        {
            get { return showNetworkInfo; }
            set
            {
                Set(ref showNetworkInfo, value);
                overlayConnection.ModifyObj<OverlayInterface>(obj =>
                {
                    obj.ShowNetworkInfo = value;
                    return obj;
                });
            }
        }


        public bool ShowDisplayInfo
        {
            get { return showDisplayInfo; }
            set
            {
                Set(ref showDisplayInfo, value);
                overlayConnection.ModifyObj<OverlayInterface>(obj =>
                {
                    obj.ShowDisplayInfo = value;
                    return obj;
                });
            }
        }

        public bool ShowBrasarixVersion
        {
            get { return showBrasarixVersion; }
            set
            {
                Set(ref showBrasarixVersion, value);
                overlayConnection.ModifyObj<OverlayInterface>(obj =>
                {
                    obj.ShowBrasarixVersion = value;
                    return obj;
                });
            }
        }
    }
}
