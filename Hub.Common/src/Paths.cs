/*
 * Central table of file-system locations, each computed once by static initializers. Machine-wide
 * data lives under the common application data folder, with resources, temp and logs beneath it,
 * and executables resolve against the running app's base directory. Folder values end in a
 * backslash; file values do not. The few settable properties let callers repoint those locations
 * at run time.
 */
using System;
using System.IO;

namespace Hub.Common
{
    public static class Paths
    {
        /// <summary>
        /// The Exe paths below are built from this folder, so they expect the tools to sit beside
        /// the running executable.
        /// </summary>
        public static string ExeFolder { get; } = AppDomain.CurrentDomain.BaseDirectory;
        public static string DesktopFolder { get; } = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        public static string DataFolder { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"AV Daldetor\Hub\");
        /// <summary>
        /// Static initializers run in textual order, so each path must come after the ones it
        /// combines; moved above them, it would pass null to Path.Combine, which throws.
        /// </summary>
        public static string ResourcesFolder { get; } = Path.Combine(DataFolder, @"resources\");
        public static string TempFolder { get; } = Path.Combine(DataFolder, @"temp\");
        public static string LogsFolder { get; } = Path.Combine(DataFolder, @"logs\");
        public static string SettingsFile { get; } = Path.Combine(DataFolder, @"settings.json");

        public static class Resources
        {
            public static string SystemImagesFolder { get; } = Path.Combine(ResourcesFolder, @"sysimgs\");
            public static string BrasarixInstallerFolder { get; } = Path.Combine(ResourcesFolder, @"pixinst\");
            public static string HubInstallerFolder { get; } = Path.Combine(ResourcesFolder, @"hubinst\");
            public static string LicenseBundleFile { get; } = Path.Combine(ResourcesFolder, "licBundle.zip");
            public static string ProjectsFile { get; set; } = Path.Combine(ResourcesFolder, "projects.json");
            public static string ServicesFile { get; } = Path.Combine(ResourcesFolder, "services.xml");
            public static string FanFile { get; } = Path.Combine(ResourcesFolder, "fan.json");
            public static string MainBackgroundFile { get; } = Path.Combine(ResourcesFolder, "bg.png");
        }

        public static class Brasarix
        {
            public static string LicFileFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"AV Daldetor\Brasarix\check\");
            public static string DesktopLinkFile { get; } = Path.Combine(DesktopFolder, "Brasarix.lnk");
            /// <summary>
            /// A fixed absolute path on drive C, not derived from the system's Program Files
            /// location.
            /// </summary>
            public static string DefaultInstallPath { get; } = @"C:\Program Files\AV Daldetor\Brasarix";
        }

        public static class Exe
        {
            public static string BrasarixProxyExe { get; } = Path.Combine(ExeFolder, "BrasarixProxy.exe");
            public static string OverlayExe { get; } = Path.Combine(ExeFolder, "Overlay.exe");
            public static string FanControlExe { get; } = Path.Combine(ExeFolder, "FanManagementService.exe");
            public static string HotkeyAgentExe { get; } = Path.Combine(ExeFolder, "HotkeyAgentLL.exe");
            public static string LaunchpadExe { get; set; } = Path.Combine(ExeFolder, "Launchpad.exe");
        }
    }
}
