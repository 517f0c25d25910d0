using Hub.Core.InstallService;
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
                install.RegisterInstallBase();

                var found = Assert.Single(BrasarixInstallService.GetLocalInstalls(true));
                Assert.Equal(new BrasarixVersionNumberModel("5.2.11"), found.Version);
                Assert.Null(BrasarixInstallService.GetGlobalVersion());

                BrasarixInstallService.SetGlobalVersion(found);

                Assert.Equal(install.Exe, BrasarixInstallService.GetGlobalVersion().ExePath);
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
