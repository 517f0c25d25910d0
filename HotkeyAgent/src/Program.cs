using Hub.Common;
using Hub.Core.KeyboardHook;

namespace HotkeyAgent
{
    static class Program
    {
        static void Main(string[] args)
        {
            // Ensures only ONE instance ever
            using (var singleInstance = new SingleInstance(
                "{7E412885-848B-47A1-A4B8-EB6A4BCE1BD2}" // unique GUID
            ))
            {
                if (singleInstance.AlreadyRunning)
                {
                    // Another instance is already running
                    return; // Just exit silently
                }

                // Runs inside the using block, so singleInstance stays undisposed until the
                // listener returns.
                KeyboardHookConfig.Run();
            }
        }
    }
}
