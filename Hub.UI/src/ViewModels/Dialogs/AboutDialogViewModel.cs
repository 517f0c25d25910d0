using System.Diagnostics;
using GalaSoft.MvvmLight;

namespace Hub.UI.ViewModels.Dialogs
{
    /// <summary>
    /// The running program's product name and version.
    /// </summary>
    public class AboutDialogViewModel : ViewModelBase
    {
        private readonly FileVersionInfo program = FileVersionInfo.GetVersionInfo(Process.GetCurrentProcess().MainModule.FileName);

        public string ProductName => program.ProductName;
        public string Version => program.ProductVersion;
    }
}
