/*
 * Adds or removes a program in the machine-wide Run registry key, which Windows reads to start
 * programs at logon. Entries default to the running executable. They are named by the SHA-1 hex of
 * the path, so the same path always maps to the same value name.
 */
using Hub.Common;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Diagnostics;
using System.Linq;
using System.Management;

namespace Hub.Core
{
    public static class AutostartUtil
    {

        private const string AUTOSTART_REG_PATH = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";

        private static readonly RegistryKey key = Registry.LocalMachine.OpenSubKey(AUTOSTART_REG_PATH, true);
        public static void SetAutostartEnabled(bool isEnabled, string filePath = null, string args = "", string optionalName = null)
        {
            filePath = filePath ?? GetFileName();
            optionalName = optionalName ?? GetHash(filePath);

            // The stored command quotes the path so spaces survive, then appends args after a
            // space, e.g. "C:\App\a.exe" --min.
            if (isEnabled)
                key.SetValue(optionalName, "\"" + filePath + "\" " + args);
            else
                if (key.GetValueNames().Contains(optionalName))
            {
                key.DeleteValue(optionalName);
            }
        }

        private static string GetHash(string input)
        {
            var hash = new System.Security.Cryptography.SHA1Managed();

            var hashBytes = hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));

            // Each byte becomes two uppercase hex digits, giving a 40-character name.
            return string.Join("", hashBytes.ToArray().Select(x => x.ToString("X2")));
        }

        /// <summary>
        /// Checks only the hash-named value, so an entry added under a custom optionalName is not
        /// found here.
        /// </summary>
        public static bool IsAutostartEnabled(string filePath = null)
        {
            filePath = filePath ?? GetFileName();
            filePath = GetHash(filePath);

            return key.GetValue(filePath) != null;
        }

        private static string GetFileName()
        {
            var proc = Process.GetCurrentProcess();
            return proc.MainModule.FileName;
        }


    }
}
