/*
 * Reads and changes keyboard input languages at two levels. The running process is handled through
 * Windows Forms InputLanguage, and the user's default through the Preload registry list, whose
 * value "1" is the first language. Languages are passed as integer LCIDs, and the registry stores
 * them as eight-digit hex strings.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace Hub.Core
{
    public class KeyboardInputChanger
    {
        /// <summary>
        /// Sets the current input language for the current process.
        /// </summary>
        /// <param name="lcid">input language id.</param>
        /// <returns>true if successful</returns>
        public static bool SetCurrentInputLanguage(int lcid)
        {
            // Any failure, including an LCID that CultureInfo rejects, is reported as false
            // instead of an exception.
            try
            {
                var newLanguage = new CultureInfo(lcid);
                // FromCulture gives null for a language that is not installed.
                InputLanguage.CurrentInputLanguage = InputLanguage.FromCulture(newLanguage) ?? throw new ArgumentException("Input language not installed.", nameof(lcid));
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static int GetCurrentInputLanguage()
        {
            return InputLanguage.CurrentInputLanguage.Culture.LCID;
        }

        /// <summary>
        /// Sets the input language for all processes started by the user.
        /// </summary>
        public static bool SetUserDefaultInputLanguage(int lcid)
        {
            try
            {
                // Example: 1033 becomes "00000409".
                string hexId = lcid.ToString("x8");

                using (RegistryKey registry = Registry.CurrentUser.OpenSubKey("Keyboard Layout\\Preload", true))
                {
                    // A missing Preload key leaves the registry unchanged, yet the method still
                    // returns true.
                    if (registry != null)
                    {
                        // The new language goes first, followed by the existing entries minus any
                        // copy of it, so it moves to the front without being listed twice.
                        // Example: Preload 1=00000407, 2=00000409 with lcid 1033 gives 1=00000409,
                        // 2=00000407.
                        List<string> preloadList = new List<string>();

                        preloadList.Add(hexId);

                        foreach (var registryValueName in registry.GetValueNames())
                        {
                            var regKeyValue = registry.GetValue(registryValueName).ToString();
                            if (regKeyValue == hexId)
                                continue;
                            preloadList.Add(regKeyValue);
                        }

                        // Values are rewritten as "1", "2", ... in list order. When the language
                        // was not listed yet, the list gains one entry.
                        for (int i = 0; i < preloadList.Count; i++)
                        {
                            registry.SetValue($"{i + 1}", preloadList[i]);
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static int GetUserDefaultInputLanguage()
        {
            using (RegistryKey registry = Registry.CurrentUser.OpenSubKey("Keyboard Layout\\Preload", false))
            {
                var keyValue = registry.GetValue("1").ToString();
                // Parses the hex string back, so "00000409" gives 1033.
                return int.Parse(keyValue, NumberStyles.HexNumber);
            }
        }
    }
}
