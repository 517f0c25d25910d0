using System.Diagnostics;
using System.IO;
using Xunit;

// The tests share the programs' fixed state (registry keys, shared state, settings file).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Hub.Tests
{
    /// <summary>
    /// Runs the suite's programs from bin/ under mono, as the README starts them.
    /// </summary>
    static class Programs
    {
        public static string Bin { get; } = FindBin();

        static string FindBin()
        {
            // CodeBase, since the runner may load a shadow copy from elsewhere.
            var dir = new DirectoryInfo(Path.GetDirectoryName(new System.Uri(typeof(Programs).Assembly.CodeBase).LocalPath));
            while (!File.Exists(Path.Combine(dir.FullName, "Hub.sln")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "bin");
        }

        public static Process Start(string program, string arguments, string workingDirectory)
        {
            var info = new ProcessStartInfo("mono", $"\"{Path.Combine(Bin, program)}\" {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = workingDirectory,
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        public static string Run(string program, string arguments, string workingDirectory)
        {
            using (var process = Start(program, arguments, workingDirectory))
            {
                var output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000), program + " did not exit");
                return output;
            }
        }
    }
}
