/*
 * Declares the native calls a keyboard hook needs: install a callback, pass each event down the
 * hook chain, remove the hook, and get the module handle to install it from.
 */
using System;
using System.Runtime.InteropServices;

namespace Hub.Core.KeyboardHook
{
    /// <summary>
    /// The Windows calls behind the low-level keyboard hook.
    /// </summary>
    static class Native
    {
        /// <summary>
        /// Native code keeps only a pointer to this delegate, so the caller must keep it referenced
        /// until UnhookWindowsHookEx.
        /// </summary>
        public delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        public static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetModuleHandle(string lpModuleName);
    }
}
