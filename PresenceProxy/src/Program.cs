/*
 * Starts the presence executable stored beside the default ".avp" program, passing on this
 * program's arguments, and exits without waiting.
 */
using System;
using System.Diagnostics;
using System.IO;
using Hub.Core;

namespace PresenceProxy
{
    class Program
    {
        static void Main(string[] args)
        {
            // The folder of the default ".avp" handler is the base for the executable path and the
            // working directory.
            var path = Path.GetDirectoryName(ProgDefault.GetDefaultProgForExt(".avp"));
            using (var p = new Process())
            {
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = Path.Combine(path, "presence\\presence.exe");
                p.StartInfo.WorkingDirectory = Path.Combine(path, "presence");
                p.StartInfo.Arguments = string.Join(" ", args);
                p.StartInfo.CreateNoWindow = true;
                // Start failures are swallowed, so the proxy exits silently either way.
                try
                {
                    p.Start();
                }
                catch (Exception)
                {

                }
                return;
            }
        }
    }
}
