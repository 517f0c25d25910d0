/*
 * Finds the application's locally installed versions and the installers offered online. Install
 * base folders come from a semicolon-separated registry value, or else from a default path. Every
 * subfolder holding a matching exe becomes a BrasarixLocalInstall, with its version taken from the
 * exe's ProductVersion. The installs are cached in one static list that a reload clears and
 * refills. The global version is whichever install's exe is the default program for .avp files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Hub.Common;
using System.Net.Http;
using Hub.Common.Extensions;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Linq;

namespace Hub.Core.InstallService
{
    public class BrasarixApplication : IApplication
    {
        public string Name { get; set; }
        public BrasarixVersionNumberModel Version { get; set; }

        public override string ToString()
        {
            return Version.ToString();
        }
    }


    public static class BrasarixInstallService
    {
        /// <summary>
        /// The same list instance is returned by GetLocalInstalls and GetLocalInstallsAsync, so
        /// earlier callers see the contents of any later reload.
        /// </summary>
        static readonly List<BrasarixLocalInstall> installationEntities = new List<BrasarixLocalInstall>();

        /// <summary>
        /// Empty segments and folders that do not exist are dropped. For example, "C:\A;;D:\B"
        /// yields only the entries among C:\A and D:\B that exist. The Where is lazy, so existence
        /// is checked when the caller enumerates. If the value is present but no entry survives,
        /// the result is empty and the default path is not used. Any exception during the registry
        /// read falls back to the default path.
        /// </summary>
        static IEnumerable<string> GetKnownBrasarixInstallBases()
        {
            try
            {
                string installBaseStr = null;
                var rKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                rKey = rKey.OpenSubKey(@"SOFTWARE\AV Daldetor\Brasarix");
                if (rKey != null)
                {
                    installBaseStr = rKey.GetValue("Install Bases")?.ToString();
                    rKey.Close();
                }

                // Without the key or its value the default install path is used.
                if (installBaseStr != null)
                {
                    return installBaseStr.Split(';').Where(x => x.Length > 0 && Directory.Exists(x));
                }
            }
            catch (Exception) {
            }
            return Directory.Exists(Paths.Brasarix.DefaultInstallPath) ? new List<string>() { Paths.Brasarix.DefaultInstallPath } : new List<string>();
        }

        /// <summary>
        /// Only immediate subfolders are examined, and a subfolder yields its first file matching
        /// brasarix*.exe, or nothing.
        /// </summary>
        static IEnumerable<string> GetValidBrasarixVersionsFromBasePath(string path)
        {
            foreach (var dir in Directory.GetDirectories(path))
            {
                var exePath = Directory.GetFiles(dir, "brasarix*.exe", SearchOption.TopDirectoryOnly).FirstOrDefault();
                if (exePath != null)
                    yield return exePath;
            }
        }

        /// <summary>
        /// Looks for a folder named from the version numbers: version 3.2.15 is looked up as
        /// build_3-2-15 in each base in turn. An exception in any base ends the search with null,
        /// without trying the later bases.
        /// </summary>
        public static string GetVersionInstallPath(BrasarixVersionNumberModel version)
        {
            var bases = GetKnownBrasarixInstallBases();
            foreach (var p in bases)
            {
                try
                {
                    var dirName = Directory.GetDirectories(p, $"build_{version.Major}-{version.Minor}-{version.Revision}").SingleOrDefault();
                    if (dirName != null)
                    {
                        var exePath = Directory.GetFiles(dirName, "brasarix*.exe", SearchOption.TopDirectoryOnly).FirstOrDefault();
                        if (exePath != null)
                            return exePath;
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return null;
        }

        static void ReloadInstallations()
        {
            installationEntities.Clear();
            var bases = GetKnownBrasarixInstallBases();
            if (bases == null) return;
            foreach (var p in bases)
            {
                foreach (var exePath in GetValidBrasarixVersionsFromBasePath(p))
                {
                    try
                    {
                        // A ProductVersion the version model cannot parse throws, and that exe is
                        // skipped without stopping the scan.
                        var ev = new BrasarixLocalInstall("Brasarix", new BrasarixVersionNumberModel(FileVersionInfo.GetVersionInfo(exePath).ProductVersion), exePath);
                        installationEntities.Add(ev);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public static void SetGlobalVersion(BrasarixLocalInstall entity)
        {
            ProgDefault.SetDefaultProgForExt(".avp", entity.ExePath);
        }

        public static BrasarixLocalInstall GetGlobalVersion()
        {
            var defaultExePath = ProgDefault.GetDefaultProgForExt(".avp");
            if (defaultExePath == null) return null;
            // Reloads the installs first, then compares the registered path with each ExePath by
            // exact string equality.
            return GetLocalInstalls(true).Where(x => x.ExePath == defaultExePath).FirstOrDefault();
        }

        public static IEnumerable<BrasarixLocalInstall> GetLocalInstalls(bool reload = false)
        {
            if (reload) ReloadInstallations();
            return installationEntities;
        }

        public static async Task<IEnumerable<BrasarixLocalInstall>> GetLocalInstallsAsync()
        {
            await Task.Run(ReloadInstallations).ConfigureAwait(false);
            return installationEntities;
        }

        /// <summary>
        /// Yields each setup as the crawl produces file names. The HttpClient is disposed when the
        /// enumeration ends or is disposed early.
        /// </summary>
        public static async IAsyncEnumerable<BrasarixOnlineSetup> GetOnlineSetupsAsync()
        {
            using (var client = new HttpClient())
            {
                var installerFiles = client.CrawlSubFilesAsync(URIs.Update.BrasarixUpdateUrl);
                await foreach (var installerFile in installerFiles)
                {
                    // Takes major, minor and revision separated by '-' or '.', with an optional
                    // "rc" prefix on the revision. For example, "setup_4-1-rc2.exe" matches
                    // "4-1-rc2"; names without a match are skipped.
                    var pattern = @"(?'major'\d+)[-\.](?'minor'\d+)[-\.](?'rev'(?:rc)?\d+)";
                    var m = Regex.Match(installerFile, pattern);
                    if (!m.Success)
                        continue;

                    var version = new BrasarixVersionNumberModel(m.Value);
                    // The same file name is combined with both the update URL and the local
                    // installer folder, giving the download source and the local target.
                    yield return new BrasarixOnlineSetup("Brasarix", version, Path.Combine(URIs.Update.BrasarixUpdateUrl, installerFile), Path.Combine(Paths.Resources.BrasarixInstallerFolder, installerFile));
                }
            }
        }
    }
}
