using System;
using System.IO;
using Microsoft.Win32;

namespace Hub.Tests
{
    /// <summary>
    /// The Brasarix stand-in installed in a temp folder as build_5-2-11\brasarix.exe, with its copy
    /// as presence\presence.exe. Dispose removes the folder, the .avp registration and the install
    /// base.
    /// </summary>
    sealed class StandInInstall : IDisposable
    {
        private readonly TempFolder folder = new TempFolder();

        public string Base => folder.Path;
        public string Exe { get; }

        public StandInInstall()
        {
            var build = Path.Combine(folder.Path, "build_5-2-11");
            Directory.CreateDirectory(Path.Combine(build, "presence"));
            Exe = Path.Combine(build, "brasarix.exe");
            File.Copy(Path.Combine(Programs.Bin, "brasarix.exe"), Exe);
            File.Copy(Exe, Path.Combine(build, "presence", "presence.exe"));
        }

        /// <summary>
        /// The stand-in's started.log, in the given folder beside brasarix.exe.
        /// </summary>
        public string StartedLog(string folder = "") => Path.Combine(Path.GetDirectoryName(Exe), folder, "started.log");

        /// <summary>
        /// Names the folder as the install base where the install service looks for versions.
        /// </summary>
        public void RegisterInstallBase()
        {
            using (var brasarix = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\AV Daldetor\Brasarix"))
                brasarix.SetValue("Install Bases", Base + ";");
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\AV Daldetor", false);
            Registry.ClassesRoot.DeleteSubKeyTree(".avp", false);
            Registry.ClassesRoot.DeleteSubKeyTree("avpfile", false);
            folder.Dispose();
        }
    }
}
