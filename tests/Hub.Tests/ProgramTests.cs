/*
 * Runs the built console programs under mono through Programs and checks only their visible
 * effects: standard output, files they create, the log of the ipmitool stub, and the HubFanControl
 * shared state. Brasarix is replaced by the StandInInstall copy, which records its arguments in a
 * started.log, so a proxy test waits for that file and reads its first line. The Launchpad and
 * FanControl tests write into fixed machine-wide places (the vendor settings file, the shared
 * state), and their finally blocks restore or remove what they changed.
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
using TinyIpc.IO;
using Xunit;

namespace Hub.Tests
{
    /// <summary>
    /// The console programs, run from bin/ under mono as their users run them.
    /// </summary>
    public class ProgramTests
    {
        [Fact]
        public void DongleCheckerReadsOnePropertyOfTheIndexedDongle()
        {
            using (var folder = new TempFolder())
            {
                // Two dongles, in this order, in the working folder the program is started in.
                File.WriteAllText(folder.File("dongles.json"),
                    "[{\"Serial\":1001,\"Product\":\"Alpha\",\"Version\":\"1.0\"},{\"Serial\":2002,\"Product\":\"Beta\",\"Version\":\"2.1\"}]");

                // Index 1 selects the second entry, so its Serial 2002 is printed. Index 2 is past
                // the end and gives -1. Output is compared as a whole, so no trailing newline is
                // expected.
                Assert.Equal("2002", Programs.Run("DongleChecker.exe", "-r 1 Serial", folder.Path));
                Assert.Equal("-1", Programs.Run("DongleChecker.exe", "-r 2 Serial", folder.Path));
            }
        }

        [Fact]
        public void BrasarixProxyStartsTheRegisteredProgramWithItsArguments()
        {
            using (var install = new StandInInstall())
            {
                ProgDefault.SetDefaultProgForExt(".avp", install.Exe);

                Programs.Run("BrasarixProxy.exe", "a b", install.Base);

                Programs.WaitFor(() => File.Exists(install.StartedLog()), "the stand-in's start");
                Assert.StartsWith("a b\t", File.ReadAllText(install.StartedLog()));
            }
        }

        [Fact]
        public void PresenceProxyStartsThePresenceProgramBesideTheRegisteredOne()
        {
            using (var install = new StandInInstall())
            {
                ProgDefault.SetDefaultProgForExt(".avp", install.Exe);

                // The proxy must start presence\presence.exe in the folder beside the registered
                // exe. The last assert checks that brasarix.exe itself was not started.
                Programs.Run("PresenceProxy.exe", "c d", install.Base);

                Programs.WaitFor(() => File.Exists(install.StartedLog("presence")), "the presence stand-in's start");
                Assert.StartsWith("c d\t", File.ReadAllText(install.StartedLog("presence")));
                Assert.False(File.Exists(install.StartedLog()));
            }
        }

        [Fact]
        public void LaunchpadStartsTheAutostartEntriesOfTheSettingsFile()
        {
            // made records whether this test creates the vendor folder, and kept holds any
            // settings file that was there before. The finally block deletes the whole folder only
            // if the test made it; otherwise it deletes the file or writes back the saved text.
            var vendorFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "AV Daldetor");
            var made = !Directory.Exists(vendorFolder);
            var kept = File.Exists(Paths.SettingsFile) ? File.ReadAllText(Paths.SettingsFile) : null;
            Directory.CreateDirectory(Paths.DataFolder);
            using (var folder = new TempFolder())
            {
                try
                {
                    // One autostart entry that touches a file in the temp folder, so its
                    // appearance proves that Launchpad ran the entry.
                    new SettingsReader(Paths.SettingsFile).Save(new AutostartSettings
                    {
                        Entries = { new AutostartEntry { FileName = "/usr/bin/touch", Arguments = folder.File("started") } },
                    });

                    Programs.Run("Launchpad.exe", "", folder.Path);

                    Programs.WaitFor(() => File.Exists(folder.File("started")), "the autostart entry");
                }
                finally
                {
                    if (made)
                        Directory.Delete(vendorFolder, true);
                    else if (kept == null)
                        File.Delete(Paths.SettingsFile);
                    else
                        File.WriteAllText(Paths.SettingsFile, kept);
                }
            }
        }

        [Fact]
        public void FanControlFollowsTheSharedFanSettings()
        {
            // The ipmitool stub logs each call as one line in this file. Start puts the stub's
            // folder first on PATH, so FanControl runs the stub instead of a real ipmitool. The
            // log is deleted first so counts start at zero.
            var log = Path.Combine(Programs.Root, "stubs", "ipmitool", "ipmitool.log");
            File.Delete(log);
            var fanConnection = new TinyMemoryMappedFile("HubFanControl");
            // A new FanControlServiceInterface is the starting state; from it FanControl makes one
            // call at start, the automatic-mode command.
            fanConnection.WriteObj(new FanControlServiceInterface());
            string[] Calls() => File.Exists(log) ? File.ReadAllLines(log) : new string[0];
            const string automatic = "raw 0x30 0x30 0x01 0x01";

            using (var fanControl = Programs.Start("FanControl.exe", "", Programs.Bin, Path.GetDirectoryName(log)))
            {
                try
                {
                    Programs.WaitFor(() => Calls().Length == 1, "automatic mode at start");

                    // Without the user's confirmation no manual speed is set.
                    fanConnection.WriteObj(new FanControlServiceInterface { IsAuto = false, Speed = 60 });
                    // After a second there is still only the start-up call, because the manual
                    // speed came without IsSureToHarm.
                    Thread.Sleep(1000);
                    Assert.Single(Calls());
                    fanConnection.WriteObj(new FanControlServiceInterface { IsAuto = false, IsSureToHarm = true, Speed = 60 });
                    // With confirmation, two calls follow: switch to manual mode, then set the
                    // speed. In the speed command, 0x3c is 60, the speed written to the shared
                    // state.
                    Programs.WaitFor(() => Calls().Length == 3, "manual mode and speed");
                    fanConnection.WriteObj(new FanControlServiceInterface { IsAuto = true });
                    // Returning to IsAuto sends the automatic-mode command a second time, as the
                    // fourth call.
                    Programs.WaitFor(() => Calls().Length == 4, "automatic mode again");

                    Assert.Equal(new[] { automatic, "raw 0x30 0x30 0x01 0x00", "raw 0x30 0x30 0x02 0xff 0x3c", automatic }, Calls());
                }
                finally
                {
                    // FanControl keeps running until it is killed, so it is stopped here before
                    // its log and shared state are removed.
                    fanControl.Kill();
                    File.Delete(log);
                    TempFolder.RemoveSharedState("HubFanControl");
                }
            }
        }
    }
}
