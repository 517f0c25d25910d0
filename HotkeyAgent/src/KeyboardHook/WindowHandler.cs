/*
 * Wraps a top-level window handle so its title can be read and the window moved by its centre.
 * Enumerate collects the visible windows into a list through a native callback. Title and
 * CenterLocation query the window each time they are read, so they show its current state without
 * any refresh.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace Hub.Core.KeyboardHook
{
    /// <summary>
    /// A visible top-level window.
    /// </summary>
    class WindowHandler
    {
        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32.dll")] private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);
        [DllImport("user32.dll")] private static extern bool IsWindowVisible(IntPtr hWnd);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)] private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)] private static extern int GetWindowTextLength(IntPtr hWnd);
        [DllImport("user32.dll")] private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);
        [DllImport("user32.dll")] private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_NOACTIVATE = 0x0010;

        private readonly IntPtr handle;

        private WindowHandler(IntPtr handle) => this.handle = handle;

        public string Title
        {
            get
            {
                // GetWindowTextLength counts characters without the terminating null, so one more
                // is reserved; a 5-character title gets capacity 6, and GetWindowText fills all 5.
                var title = new StringBuilder(GetWindowTextLength(handle) + 1);
                GetWindowText(handle, title, title.Capacity);
                return title.ToString();
            }
        }

        /// <summary>
        /// The window's centre on screen; setting it moves the window, keeping its size.
        /// </summary>
        public Point CenterLocation
        {
            get
            {
                GetWindowRect(handle, out var rect);
                // Midpoint of each pair of edges; Left 100 and Right 500 give X 300. Integer
                // division rounds toward zero.
                return new Point((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2);
            }
            set
            {
                GetWindowRect(handle, out var rect);
                // Subtracts half the width and height from the wanted centre to get the new
                // top-left; a 400-wide window centred at X 300 goes to X 100. Size and z-order
                // stay, and the window is not activated.
                SetWindowPos(handle, IntPtr.Zero, value.X - (rect.Right - rect.Left) / 2, value.Y - (rect.Bottom - rect.Top) / 2, 0, 0, SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE);
            }
        }

        public static IEnumerable<WindowHandler> Enumerate()
        {
            var windows = new List<WindowHandler>();
            EnumWindows((hWnd, lParam) =>
            {
                if (IsWindowVisible(hWnd))
                    windows.Add(new WindowHandler(hWnd));
                // Returning true continues the enumeration over every top-level window.
                return true;
            }, IntPtr.Zero);
            return windows;
        }
    }
}
