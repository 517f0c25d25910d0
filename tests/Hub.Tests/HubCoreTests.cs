using Hub.Core.InstallService;
using Microsoft.Win32;
using Xunit;

namespace Hub.Tests
{
    public class HubCoreTests
    {
        [Fact]
        public void InstallServiceFindsTheInstallsAndKeepsTheGlobalVersion()
        {
            using (var install = new StandInInstall())
            {
                using (var brasarix = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\AV Daldetor\Brasarix"))
                    brasarix.SetValue("Install Bases", install.Base + ";");
                try
                {
                    var found = Assert.Single(BrasarixInstallService.GetLocalInstalls(true));
                    Assert.Equal(new BrasarixVersionNumberModel("5.2.11"), found.Version);
                    Assert.Null(BrasarixInstallService.GetGlobalVersion());

                    BrasarixInstallService.SetGlobalVersion(found);

                    Assert.Equal(install.Exe, BrasarixInstallService.GetGlobalVersion().ExePath);
                }
                finally
                {
                    Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\AV Daldetor");
                }
            }
        }

        [Fact]
        public void VersionRanksAReleaseCandidateBelowTheRelease()
        {
            Assert.True(new BrasarixVersionNumberModel("5.2-rc11") < new BrasarixVersionNumberModel("5.2.3"));
            Assert.True(new BrasarixVersionNumberModel("5.2.rc11") > new BrasarixVersionNumberModel("5.2.rc2"));
            Assert.True(new BrasarixVersionNumberModel("5.3.rc1") > new BrasarixVersionNumberModel("5.2.11"));
        }
    }
}
