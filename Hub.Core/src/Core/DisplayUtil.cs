/*
 * Makes a chosen display the primary one by moving it to the desktop origin and shifting every
 * other attached display by the same offset, which keeps their layout relative to each other. All
 * changes are written with CDS_NORESET, which stores them without applying them. A final call with
 * no device and no mode then applies everything at once.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;

namespace Hub.Core
{
    public class DisplayUtil
    {
        /// <summary>
        /// displayId is the device index used by EnumDisplayDevices, and -1 as the mode number
        /// reads the current settings. Example: if the new primary sits at (1920, 0) and another
        /// display at (0, 0), they end at (0, 0) and (-1920, 0).
        /// </summary>
        public unsafe static void SetAsPrimaryDisplay(uint displayId)
        {
            // find the device that becomes primary
            var primaryDevice = new DISPLAY_DEVICE();
            primaryDevice.cb = Marshal.SizeOf<DISPLAY_DEVICE>(primaryDevice);
            var primaryScreen = new DEVMODE();
            primaryScreen.dmSize = (ushort)Marshal.SizeOf<DEVMODE>();
            NativeMethods.EnumDisplayDevices(null, displayId, ref primaryDevice, 0);
            NativeMethods.EnumDisplaySettings(primaryDevice.DeviceName, -1, ref primaryScreen);

            int primaryX = primaryScreen.dmPosition.x;
            int primaryY = primaryScreen.dmPosition.y;
            primaryScreen.dmPosition.x = 0;
            primaryScreen.dmPosition.y = 0;

            // set primary
            NativeMethods.ChangeDisplaySettingsEx(primaryDevice.DeviceName, ref primaryScreen, IntPtr.Zero, 
                ChangeDisplaySettingsFlags.CDS_UPDATEREGISTRY | ChangeDisplaySettingsFlags.CDS_SET_PRIMARY | ChangeDisplaySettingsFlags.CDS_NORESET, 
                IntPtr.Zero);

            // re-position all other devices
            var device = new DISPLAY_DEVICE();
            device.cb = Marshal.SizeOf<DISPLAY_DEVICE>(device);
            uint deviceID = 0;

            // Device indices are probed from 0 upward until EnumDisplayDevices reports no device
            // at that index. cb is set again before each call because the function needs the
            // structure size.
            while (NativeMethods.EnumDisplayDevices(null, deviceID, ref device, 0))
            {
                // Displays not attached to the desktop keep their place. The new primary is
                // skipped because it was already moved.
                if (device.StateFlags.HasFlag(DisplayDeviceStateFlags.AttachedToDesktop) && deviceID != displayId)
                {
                    device.cb = Marshal.SizeOf<DISPLAY_DEVICE>(device);

                    var deviceScreen = new DEVMODE();
                    deviceScreen.dmSize = (ushort)Marshal.SizeOf<DEVMODE>();
                    NativeMethods.EnumDisplaySettings(device.DeviceName, -1, ref deviceScreen);

                    deviceScreen.dmPosition.x -= primaryX;
                    deviceScreen.dmPosition.y -= primaryY;

                    NativeMethods.ChangeDisplaySettingsEx(device.DeviceName, ref deviceScreen, IntPtr.Zero,
                       ChangeDisplaySettingsFlags.CDS_UPDATEREGISTRY | ChangeDisplaySettingsFlags.CDS_NORESET,
                       IntPtr.Zero);
                }

                device.cb = Marshal.SizeOf<DISPLAY_DEVICE>(device);
                deviceID += 1;
            }

            // update system
            NativeMethods.ChangeDisplaySettingsEx(null,
                IntPtr.Zero, IntPtr.Zero,
                ChangeDisplaySettingsFlags.CDS_NONE,
                IntPtr.Zero);
        }
    }
}
