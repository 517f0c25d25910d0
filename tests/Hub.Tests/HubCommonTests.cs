/*
 * Checks two Hub.Common helpers without starting any program: SettingsReader, which keeps each
 * settings type in its own section of one JSON file, and CopyProgressInfo, which turns byte counts
 * into percentage reports.
 */
using System.Collections.Generic;
using System.IO;
using Hub.Common;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Hub.Tests
{
    public class HubCommonTests
    {
        public class WindowSettings
        {
            public int Width { get; set; } = 800;
        }

        public class ColorSettings
        {
            public string Name { get; set; } = "black";
        }

        [Fact]
        public void SettingsReaderKeepsEachTypeInItsOwnSection()
        {
            using (var folder = new TempFolder())
            {
                var reader = new SettingsReader(folder.File("settings.json"));
                // The file does not exist yet, so Load gives a new WindowSettings that still holds
                // its default Width of 800.
                Assert.Equal(800, reader.Load<WindowSettings>().Width);

                reader.Save(new WindowSettings { Width = 1024 });
                // The second Save must keep the window section written by the first one. The
                // asserts below find both sections, named window and color, with camel-cased keys.
                reader.Save(new ColorSettings { Name = "red" });

                Assert.Equal(1024, reader.Load<WindowSettings>().Width);
                var json = JObject.Parse(File.ReadAllText(folder.File("settings.json")));
                Assert.Equal(1024, (int)json["settings"]["window"]["width"]);
                Assert.Equal("red", (string)json["settings"]["color"]["name"]);
            }
        }

        class Progress : System.IProgress<int>
        {
            public List<int> Reported { get; } = new List<int>();
            public void Report(int value) => Reported.Add(value);
        }

        [Fact]
        public void CopyProgressReportsEachRisingPercentageOnce()
        {
            var progress = new Progress();
            var copy = new CopyProgressInfo(400, progress);

            // With 400 bytes in total, the running sums are 1, 2, 150, 200, 200 and 400. The first
            // two stay at 0 percent and report nothing. 150 gives 37 (37.5 cut down), 200 gives 50
            // only once, and 400 gives 100.
            foreach (var bytes in new[] { 1, 1, 148, 50, 0, 200 })
                copy.AddBytes(bytes);

            Assert.Equal(new[] { 37, 50, 100 }, progress.Reported);
        }
    }
}
