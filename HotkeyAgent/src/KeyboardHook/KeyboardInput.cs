using System;
using System.Runtime.InteropServices;

namespace Hub.Core.KeyboardHook
{
    /// <summary>
    /// What the low-level keyboard hook receives of a key (KBDLLHOOKSTRUCT).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct KeyboardInput
    {
        /// <summary>
        /// The virtual key code.
        /// </summary>
        public uint KeyCode;
        public uint ScanCode;
        public uint Flags;
        public uint Time;
        public IntPtr ExtraInfo;
    }
}
