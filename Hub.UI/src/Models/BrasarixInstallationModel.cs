/*
 * Carries one application's name and version for display, copied once from an IApplication, along
 * with installing and download-progress state whose setters raise change notifications through the
 * MvvmLight Set helper.
 */
using GalaSoft.MvvmLight;
using Hub.Core.InstallService;

namespace Hub.UI.Models
{
    public class BrasarixInstallationModel : ObservableObject
    {
        private bool isProgressBarVisible;
        private bool isInstalling;
        private float downloadProgress;

        public BrasarixInstallationModel()
        {
        }

        public BrasarixInstallationModel(IApplication entity)
        {
            Name = entity.Name;
            Version = entity.Version;
        }
        public string Name { get; }
        public BrasarixVersionNumberModel Version { get; set; }
        public bool IsProgressBarVisible
        {
            get => isProgressBarVisible;
            set => Set(ref isProgressBarVisible, value);
        }
        public bool IsInstalling
        {
            get => isInstalling;
            set => Set(ref isInstalling, value);
        }
        public float DownloadProgress
        {
            get => downloadProgress;
            set => Set(ref downloadProgress, value);
        }

        /// <summary>
        /// Read straight from the field, so changing IsProgressBarVisible raises no change
        /// notification for this property.
        /// </summary>
        public bool IsBinVisible => !isProgressBarVisible;

        /// <summary>
        /// Yields null when Version is null.
        /// </summary>
        public override string ToString() => Version?.ToString();
    }
}
