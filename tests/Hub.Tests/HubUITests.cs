/*
 * Drives the Settings view models directly and checks what they leave outside themselves: the .avp
 * registration and desktop link, the shared states named DesktopOverlay and HubFanControl, and the
 * settings JSON file. A shared state is seeded with WriteObj on a TinyMemoryMappedFile before the
 * page is created and read back with ReadObj afterwards. The tests that make shared state,
 * registry keys or files remove them in finally blocks or Dispose, so a later test starts without
 * them. Work a page does in the background is awaited with Programs.WaitFor, or with a fixed sleep
 * where the check is that nothing changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Hub.Common;
using Hub.Common.Extensions;
using Hub.Core;
using Hub.Core.Autostart;
using Hub.Core.FanControl;
using Hub.UI.Models;
using Hub.UI.Overlay;
using Hub.UI.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TinyIpc.IO;
using Xunit;

namespace Hub.Tests
{
    /// <summary>
    /// The Settings pages, through their own view models.
    /// </summary>
    public class HubUITests
    {
        [Fact]
        public void InstallsPageMakesTheSelectedVersionGlobal()
        {
            using (var install = new StandInInstall())
            {
                install.RegisterInstallBase();
                // Setting a global installation writes a link into the desktop folder, so the
                // folder must exist; the finally block deletes the link again.
                Directory.CreateDirectory(Paths.DesktopFolder);
                try
                {
                    var page = new InstallsViewModel();
                    // The page fills LocalInstallations after it is constructed, so the test polls
                    // instead of reading the list at once.
                    Programs.WaitFor(() => page.LocalInstallations.Count == 1, "the installed versions");
                    Assert.Null(page.GlobalInstallation);

                    page.GlobalInstallation = page.LocalInstallations[0];

                    Assert.Same(page.LocalInstallations[0], page.GlobalInstallation);
                    Assert.Equal(install.Exe, ProgDefault.GetDefaultProgForExt(".avp"));
                    Assert.Contains("TargetPath=" + Paths.Exe.BrasarixProxyExe, File.ReadAllLines(Paths.Brasarix.DesktopLinkFile));
                }
                finally
                {
                    File.Delete(Paths.Brasarix.DesktopLinkFile);
                }
            }
        }

        [Fact]
        public void OverlayPageChangesOnlyItsOwnFlag()
        {
            // ShowNetworkInfo and ShowDisplayInfo are left at their defaults here. The asserts
            // show that ShowDisplayInfo defaults to true.
            var overlayConnection = new TinyMemoryMappedFile("DesktopOverlay");
            overlayConnection.WriteObj(new OverlayInterface { IsVisible = false, ShowBrasarixVersion = false });
            try
            {
                // Changing one flag must rewrite only that flag. IsVisible and ShowBrasarixVersion
                // have to stay false as written above, not fall back to the defaults of a new
                // OverlayInterface.
                new OverlayMenuViewModel().ShowNetworkInfo = false;

                var state = overlayConnection.ReadObj<OverlayInterface>();
                Assert.False(state.ShowNetworkInfo);
                Assert.False(state.IsVisible);
                Assert.True(state.ShowDisplayInfo);
                Assert.False(state.ShowBrasarixVersion);
            }
            finally
            {
                // Deletes the state file, so the next test that opens DesktopOverlay reads no
                // state.
                TempFolder.RemoveSharedState("DesktopOverlay");
            }
        }

        [Fact]
        public void AutostartPageSavesItsEntries()
        {
            using (var folder = new TempFolder())
            {
                var reader = new SettingsReader(folder.File("settings.json"), "Settings");
                // The page reads and saves its entries through this reader, and the asserts expect
                // them under settings, autostart, entries, with camel-cased keys.
                var page = new AutostartMenuViewModel(reader);
                page.AddEntryCommand.Execute(null);
                page.AutostartEntries[0].FileName = "/usr/bin/touch";
                page.AutostartEntries[0].Arguments = "/tmp/started";

                page.SaveCommand.Execute(null);

                // The save runs in the background; a file read while it is written fails or is empty.
                AutostartEntry reopened = null;
                Programs.WaitFor(() =>
                {
                    // Each try builds a new page from the file, so a non-null entry proves the
                    // save reached the disk, not only the first page's memory.
                    try { reopened = new AutostartMenuViewModel(reader).AutostartEntries.SingleOrDefault(); }
                    catch (Exception e) when (e is JsonException || e is IOException) { }
                    return reopened != null;
                }, "the saved entry");
                Assert.Equal("/tmp/started", reopened.Arguments);
                var entries = JObject.Parse(File.ReadAllText(folder.File("settings.json")))["settings"]["autostart"]["entries"];
                Assert.Equal("/usr/bin/touch", (string)Assert.Single(entries)["fileName"]);
            }
        }

        [Fact]
        public void FanPageSendsTheLastSpeedOnceConfirmed()
        {
            // The fan starts in manual mode at speed 20, and the user has not yet confirmed the
            // risk.
            var fanConnection = new TinyMemoryMappedFile("HubFanControl");
            fanConnection.WriteObj(new FanControlServiceInterface { IsAuto = false, Speed = 20 });
            try
            {
                var page = new FanControlMenuViewModel();

                // Without IsSureToHarm the new speed is refused: one second later the page shows
                // 20 again and the shared state still holds 20.
                page.SpeedValue = 30;
                Thread.Sleep(1000);
                Assert.Equal(20, page.SpeedValue);
                Assert.Equal(20, fanConnection.ReadObj<FanControlServiceInterface>().Speed);

                page.IsSureToHarm = true;
                page.SpeedValue = 40;
                // Two speeds are set in quick succession; only the last one, 70, has to be in the
                // shared state 1.5 seconds later, together with the confirmation.
                page.SpeedValue = 70;
                Thread.Sleep(1500);

                var state = fanConnection.ReadObj<FanControlServiceInterface>();
                Assert.True(state.IsSureToHarm);
                Assert.Equal(70, state.Speed);
            }
            finally
            {
                TempFolder.RemoveSharedState("HubFanControl");
            }
        }

        [Fact]
        public void NetworkConfigKeepsDnsStaticWhileTheIpIsStatic()
        {
            var config = new NetworkMenuConfigModel();

            // A static IP forces a static DNS, and trying to clear IsDnsStatic while the IP is
            // static leaves it true. Once the IP is dynamic again, DNS can be made dynamic.
            config.IsIpStatic = true;
            Assert.True(config.IsDnsStatic);
            config.IsDnsStatic = false;
            Assert.True(config.IsDnsStatic);

            config.IsIpStatic = false;
            config.IsDnsStatic = false;
            Assert.False(config.IsDnsStatic);
        }
    }
}
