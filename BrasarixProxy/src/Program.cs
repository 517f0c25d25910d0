/*
 * Launches the program registered as default for the ".avp" extension, forwarding this process's
 * arguments joined by spaces and using that program's folder as the working directory; any launch
 * failure is swallowed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

using Hub.Core;

namespace BrasarixProxy
{
    class Program
    {
        static void Main(string[] args)
        {
            var applicationPath = ProgDefault.GetDefaultProgForExt(".avp");

            // Disposing the Process object does not wait for or end the child, so the proxy exits
            // right after starting it.
            using (var application = new Process())
            {
                application.StartInfo.WorkingDirectory = Path.GetDirectoryName(applicationPath);
                application.StartInfo.UseShellExecute = true;
                application.StartInfo.FileName = applicationPath;
                application.StartInfo.Arguments = string.Join(" ", args);
                application.StartInfo.CreateNoWindow = true;

                // Any exception from Start is caught and ignored, so the proxy ends quietly when
                // the launch fails.
                try
                {
                    application.Start();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
