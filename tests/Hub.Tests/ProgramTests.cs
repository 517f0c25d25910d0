using System.IO;
using Xunit;

namespace Hub.Tests
{
    public class DongleCheckerTests
    {
        [Fact]
        public void ReadsOnePropertyOfTheIndexedDongle()
        {
            using (var folder = new TempFolder())
            {
                File.WriteAllText(folder.File("dongles.json"),
                    "[{\"Serial\":1001,\"Product\":\"Alpha\",\"Version\":\"1.0\"},{\"Serial\":2002,\"Product\":\"Beta\",\"Version\":\"2.1\"}]");

                Assert.Equal("2002", Programs.Run("DongleChecker.exe", "-r 1 Serial", folder.Path));
                Assert.Equal("-1", Programs.Run("DongleChecker.exe", "-r 2 Serial", folder.Path));
            }
        }
    }
}
