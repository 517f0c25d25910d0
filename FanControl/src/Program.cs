using Hub.Common;
using Hub.Core.FanControl;
using System.Threading;

namespace FanControl
{
    /// <summary>
    /// Hosts the application's entry point.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Entry point for the application.
        /// </summary>
        /// <param name="args">The command line arguments.</param>
        static void Main(string[] args)
        {
            using (SingleInstance singleInstance = new SingleInstance("{09AFE7E5-690A-4B3A-9170-C589B19344A2}"))
            {
                // A second copy skips everything and exits at once.
                if (!singleInstance.AlreadyRunning)
                {
                    new FanControlService().Run();
                    // Main has no other way to stay alive after Run returns, so it blocks forever;
                    // exiting would end the process and the service with it.
                    Thread.Sleep(Timeout.Infinite);
                }
            }
        }
    }
}
