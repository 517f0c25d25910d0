/*
 * Sets the current user's desktop background to a solid colour or an image. Each path first writes
 * the Control Panel values to the registry, then calls user32 so the change shows at once.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Hub.Core
{
    /// <summary>
    /// The desktop's WallpaperStyle registry value.
    /// </summary>
    public enum WallpaperStyle
    {
        Fill = 10,
    }

    /// <summary>
    /// Sets the desktop background of the current user, in the registry and at once.
    /// </summary>
    public static class W32Wallpaper
    {
        private const int SPI_SETDESKWALLPAPER = 0x0014;
        private const int SPIF_UPDATEINIFILE = 0x01;
        private const int SPIF_SENDWININICHANGE = 0x02;
        private const int COLOR_DESKTOP = 1;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool SystemParametersInfo(int uiAction, int uiParam, string pvParam, int fWinIni);

        [DllImport("user32.dll")]
        private static extern bool SetSysColors(int cElements, int[] lpaElements, int[] lpaRgbValues);

        /// <summary>
        /// Removes the wallpaper and fills the desktop with the colour.
        /// </summary>
        public static void SetColor(Color color)
        {
            // Background is stored as decimal "R G B", e.g. "0 128 255", so the colour also holds
            // after the next logon.
            using (var colors = Registry.CurrentUser.CreateSubKey(@"Control Panel\Colors"))
                colors.SetValue("Background", $"{color.R} {color.G} {color.B}");
            // An empty path removes the wallpaper so the colour shows; the flags save the change
            // and notify open windows.
            SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, "", SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE);
            // ToWin32 packs the colour as 0x00BBGGRR, so red 255,0,0 becomes 0x0000FF.
            SetSysColors(1, new[] { COLOR_DESKTOP }, new[] { ColorTranslator.ToWin32(color) });
        }

        public static void SetImage(string path, WallpaperStyle style)
        {
            using (var desktop = Registry.CurrentUser.CreateSubKey(@"Control Panel\Desktop"))
            {
                // The style and the tiling are stored before the image is applied, so the refresh
                // uses them.
                desktop.SetValue("WallpaperStyle", ((int)style).ToString());
                desktop.SetValue("TileWallpaper", "0");
            }
            SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, path, SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE);
        }
    }
}
