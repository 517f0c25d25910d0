using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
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
        public static string Root { get; } = FindRoot();
        public static string Bin { get; } = Path.Combine(Root, "bin");

        static string FindRoot()
        {
            // CodeBase, since the runner may load a shadow copy from elsewhere.
            var dir = new DirectoryInfo(Path.GetDirectoryName(new System.Uri(typeof(Programs).Assembly.CodeBase).LocalPath));
            while (!File.Exists(Path.Combine(dir.FullName, "Hub.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }

        /// <param name="searchFirst">A folder put first on PATH for the program.</param>
        public static Process Start(string program, string arguments, string workingDirectory, string searchFirst = null)
        {
            var info = new ProcessStartInfo("mono", $"\"{Path.Combine(Bin, program)}\" {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = workingDirectory,
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (searchFirst != null)
                info.EnvironmentVariables["PATH"] = searchFirst + Path.PathSeparator + info.EnvironmentVariables["PATH"];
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

        /// <summary>
        /// Waits up to 30 seconds for what a program does after it has started.
        /// </summary>
        public static void WaitFor(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "timed out waiting for " + what);
                Thread.Sleep(100);
            }
        }
    }
}
