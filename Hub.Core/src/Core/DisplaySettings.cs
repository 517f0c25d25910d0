using System;
using System.Runtime.InteropServices;

namespace Hub.Core
{
    [StructLayout(LayoutKind.Sequential)]
    public struct POINTL
    {
        /// <summary> 
        /// Specifies the x-coordinate
        /// of the upper-left corner of the output device's rectangle.
        /// </summary> 
        public int x;

        public int y;
    }
    /// <remarks> 
    /// For BitsPerPel, X, Y, DisplayFlags and DisplayFrequency fields set DM_BITSPERPEL, DM_PELSWIDTH, DM_PELSHEIGHT,
    /// DM_DISPLAYFLAGS and DM_DISPLAYFREQUENCY flags respectively; for other fields, see <see
    /// href="http://msdn.microsoft.com/en-us/library/dd183565.aspx"/>. 
    /// You must also initialize the dmSize member to the size, in bytes, of the DEVMODE structure.
    /// </remarks> 
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct DEVMODE
    {
        /// <summary>
        /// Fixed 32-character buffers keep the struct inline so that it matches the native layout.
        /// </summary>
        public fixed char dmDeviceName[CCHDEVICENAME];
        public ushort dmSpecVersion;
        public ushort dmDriverVersion;
        /// <summary>
        /// Set by DisplayUtil to the struct's size before it is passed to EnumDisplaySettings.
        /// </summary>
        public ushort dmSize;
        public ushort dmDriverExtra;
        public uint dmFields;
        /// <summary>
        /// The position shares storage with printer fields in the native union; only display fields
        /// are modelled here.
        /// </summary>
        public POINTL dmPosition;
        public uint dmDisplayOrientation;
        public uint dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        public fixed char dmFormName[CCHFORMNAME];
        public ushort dmLogPixels;
        public uint dmBitsPerPel;
        /// <summary> 
        /// Specifies the width, in pixels, of the visible device surface.
        /// </summary> 
        public uint dmPelsWidth;
        public uint dmPelsHeight;
        /// <summary>
        /// The native type here is a DWORD, which this enum matches in size only.
        /// </summary>
        public ChangeDisplaySettingsFlags dmDisplayFlags; // wingdi.h -> ...#define DM_GRAYSCALE        0x00000001 ... #define DM_INTERLACED       0x00000002
        public uint dmDisplayFrequency;
        public uint dmICMMethod;
        public uint dmICMIntent;
        public uint dmMediaType;
        public uint dmDitherType;
        public uint dmReserved1;
        public uint dmReserved2;
        public uint dmPanningWidth;
        public uint dmPanningHeight;
        public const int CCHDEVICENAME = 32;
        public const int CCHFORMNAME = 32;
    }

    [Flags]
    public enum ChangeDisplaySettingsFlags : uint
    {
        CDS_NONE = 0,

        CDS_UPDATEREGISTRY = 0x00000001,
        CDS_TEST = 0x00000002,
        CDS_FULLSCREEN = 0x00000004,
        CDS_GLOBAL = 0x00000008,
        /// <summary>
        /// Makes the target device primary, at desktop origin 0,0.
        /// </summary>
        CDS_SET_PRIMARY = 0x00000010,
        CDS_VIDEOPARAMETERS = 0x00000020,
        CDS_RESET = 0x40000000,
        /// <summary>
        /// Stores the change without applying it, so that several devices can be updated and then
        /// applied together.
        /// </summary>
        CDS_NORESET = 0x10000000,

    }

    [Flags]
    public enum DisplayDeviceStateFlags : uint
    {
        AttachedToDesktop = 0x1,
        MultiDriver = 0x2,
        PrimaryDevice = 0x4,
        MirroringDriver = 0x8,
        VgaCompatible = 0x10,
        Removable = 0x20,
        ModesPruned = 0x8000000,
        RemoteDisplayDriver = 0x4000000,
        Disconnect = 0x2000000
    }

    public enum DISP_CHANGE
    {
        DISP_CHANGE_NOTUPDATED = -3,
        DISP_CHANGE_BADMODE = -2,
        DISP_CHANGE_FAILED = -1,
        DISP_CHANGE_SUCCESSFUL = 0,
        DISP_CHANGE_RESTART = 1
    }

    /// <summary>
    /// Contains information about the display device returned by EnumDisplayDevices
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DISPLAY_DEVICE
    {
        /// <summary>
        /// Callers must set cb to the marshalled size before calling EnumDisplayDevices.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public int cb;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = DEVMODE.CCHDEVICENAME)]
        public string DeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceString;
        [MarshalAs(UnmanagedType.U4)]
        public DisplayDeviceStateFlags StateFlags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceKey;
    }

    public class NativeMethods
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern DISP_CHANGE ChangeDisplaySettingsEx(
            string lpszDeviceName,
            ref DEVMODE lpDevMode,
            IntPtr hwnd,
            ChangeDisplaySettingsFlags dwflags,
            IntPtr lParam
        );

        [DllImport("user32.dll")]
        public static extern DISP_CHANGE ChangeDisplaySettingsEx(
            string lpszDeviceName,
            IntPtr lpDevMode,
            IntPtr hwnd,
            ChangeDisplaySettingsFlags dwflags,
            IntPtr lParam
        );

        /// <summary>
        /// This declaration gives no CharSet, so strings use the ANSI default.
        /// </summary>
        [DllImport("user32.dll", CallingConvention = CallingConvention.Winapi)]
        public static extern bool EnumDisplayDevices(
                string lpDevice,
                uint iDevNum,
                ref DISPLAY_DEVICE lpDisplayDevice,
                uint dwFlags
        );
        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        public static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);
    }
}
