// Stand-in for the Brasarix application (product version 5.2.11), which can't be had here; copied,
// it also stands in for its presence\presence.exe. Each start appends a line to started.log beside
// the exe: the arguments, a tab, and the working folder.
using System;
using System.IO;

namespace Brasarix
{
    static class Program
    {
        static void Main(string[] args)
        {
            var log = Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "started.log");
            File.AppendAllText(log, string.Join(" ", args) + "\t" + Environment.CurrentDirectory + Environment.NewLine);
        }
    }
}
