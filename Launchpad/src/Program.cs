/*
 * Starts the program by calling Autostart.Run; command-line arguments are never passed on.
 */
using Hub.Core;

namespace Launchpad
{
    class Program
    {
        static void Main(string[] args)
        {
            Hub.Core.Autostart.Autostart.Run();
        }
    }
}
