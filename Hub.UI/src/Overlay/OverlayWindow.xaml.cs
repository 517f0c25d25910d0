/*
 * Runs a single-instance, click-through overlay in the top-right corner of the primary screen that
 * lists the machine name, active network adapters, display resolutions and the version behind the
 * .avp file association. Its settings live in a shared memory-mapped file: the constructor loads
 * or seeds them, FileUpdated reloads them, and a three-second timer redraws anyway so hardware
 * changes appear without a message. Each Update rebuilds the labels from a lazily generated entry
 * list, repositions the window and shows or hides it according to IsVisible.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Hub.Common.Extensions;
using Hub.Core;
using Hub.Core.InstallService;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Hub.Common;
using TinyIpc.IO;
using System.Windows.Media;
using System.Windows.Controls;

namespace Hub.UI.Overlay
{
    public partial class OverlayWindow : Window
    {
        private OverlayInterface overlayInterface;
        private ITinyMemoryMappedFile overlayConnection;

        public OverlayWindow()
        {
            // The count includes this process, so more than one means another overlay with the
            // same process name is already running.
            if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Count() > 1)
                Environment.Exit(0); //overlay already running

            InitializeComponent();

            overlayConnection = new TinyMemoryMappedFile("DesktopOverlay");
            // Update touches WPF elements, so the file-change handler runs it through this
            // window's Dispatcher.
            overlayConnection.FileUpdated += (s, e) => Dispatcher.Invoke(() => OverlayConnection_FileUpdated());
            overlayConnection.ModifyObj<OverlayInterface>(oi =>
            {
                overlayInterface = oi;
                // When nothing has been stored yet the callback gets null, so the defaults from
                // OverlayInterface are used and returned.
                if (overlayInterface == null) overlayInterface = new OverlayInterface();
                return overlayInterface;
            });

            SetupRefreshTimer();
        }

        private void OverlayConnection_FileUpdated()
        {
            overlayInterface = overlayConnection.Read().Deserialize<OverlayInterface>();
            Update();
        }

        private void SetupRefreshTimer()
        {
            var timer = new DispatcherTimer();
            // Redraws even without a settings change, which picks up new adapters, addresses and
            // screen resolutions.
            timer.Interval = TimeSpan.FromMilliseconds(3000);
            timer.Tick += (s, e) =>
            {
                Update();
            };
            timer.Start();
        }

        void Update()
        {
            UpdateItemsSource(GetInternalContent());
            this.PlaceInRightCorner();
            if (overlayInterface.IsVisible)
                Show();
            else
                Hide();
        }

        void UpdateItemsSource(IEnumerable<OverlayEntry> entries)
        {
            // Labels are discarded and recreated on every update rather than patched.
            OverlayList.Children.Clear();
            foreach (var entry in entries)
            {
                OverlayList.Children.Add(new Label() { Content = entry.Text, Foreground = new SolidColorBrush(entry.Color), FontSize = entry.FontSize, HorizontalAlignment = entry.Alignment, FontFamily = new System.Windows.Media.FontFamily(URIs.Fonts + "/#Open Sans") });
            }
            OverlayList.UpdateLayout();
        }

        /// <summary>
        /// Lazy iterator: adapters, screens and the default program are queried anew each time
        /// UpdateItemsSource enumerates it, and empty entries act as blank separator lines.
        /// </summary>
        IEnumerable<OverlayEntry> GetInternalContent()
        {
            yield return new OverlayEntry() { Text = Environment.MachineName  };
            if (overlayInterface.ShowNetworkInfo)
            {
                yield return new OverlayEntry() { Text = "" };
                foreach (var adapter in AdvancedNetworkInterface.GetNetworkInterfaces().Where(x => x.IsUp))
                {
                    yield return new OverlayEntry() { Text = $"{adapter.Name}: {adapter.IPv4Addresses.FirstOrDefault()}" };
                }
            }

            if (overlayInterface.ShowDisplayInfo)
            {
                yield return new OverlayEntry() { Text = "" };
                foreach (var s in System.Windows.Forms.Screen.AllScreens)
                {
                    // Turns a device name such as \\.\DISPLAY2 into DISPLAY 2, giving e.g. DISPLAY
                    // 2: 1920 x 1080; a name that does not match leaves both groups empty.
                    Match displaymatch = Regex.Match(s.DeviceName, @"\\\\\.\\(?'name'[A-Za-z]+)(?'id'\d+)");
                    string outputName = $"{displaymatch.Groups["name"]} {displaymatch.Groups["id"]}";
                    yield return new OverlayEntry() { Text = $"{outputName}: {s.Bounds.Width} x {s.Bounds.Height}" };
                }
            }

            if (overlayInterface.ShowBrasarixVersion)
            {
                yield return new OverlayEntry() { Text = "" };
                OverlayEntry versionEntry = null;
                // C# forbids yield return inside a try block that has a catch, so the entry is
                // built here and yielded afterwards.
                try
                {
                    var defaultExePath = ProgDefault.GetDefaultProgForExt(".avp");
                    if (defaultExePath != null)
                    {
                        // Only installs whose ExePath equals the .avp default program count; if
                        // none match, the line reads Brasarix: with no version.
                        var sameversions = BrasarixInstallService.GetLocalInstalls(true).Where(x => x.ExePath == defaultExePath);
                        
                        versionEntry = new OverlayEntry() { Text = $"Brasarix: {sameversions.FirstOrDefault()?.Version}" };
                    }
                }
                catch(Exception)
                {
                    versionEntry = new OverlayEntry() { Text = "Brasarix: -" };
                }
                // With no default program for .avp, no version line appears, although its blank
                // separator has already been emitted.
                if(versionEntry != null)
                    yield return versionEntry;
            }
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // Runs once the native handle exists, so the extended styles can be applied before the
            // window is first shown.
            this.EnableDesktopOverlayMode();
            this.PlaceInRightCorner();
        }
    }

    class OverlayEntry
    {
        public string Text { get; set; } = "";
        public string ColorStr { get; set; } = DefaultColor;
        public string AlignmentStr { get; set; } = DefaultAlignment;
        /// <summary>
        /// Values other than Default, Right, Left or Center make the dictionary lookup throw, and
        /// the keys are case-sensitive.
        /// </summary>
        public System.Windows.HorizontalAlignment Alignment=> AlignmentStr=="Default" ? alignmentMap[DefaultAlignment] : alignmentMap[AlignmentStr];
        /// <summary>
        /// Default means White; any other text goes through WPF's ColorConverter, so named colors
        /// such as Red and hex values such as #FF00FF00 both work.
        /// </summary>
        public System.Windows.Media.Color Color => ColorStr=="Default" ? (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(DefaultColor) : (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(ColorStr);
        public int FontSize { get; set; } = 18;
        readonly Dictionary<string, System.Windows.HorizontalAlignment> alignmentMap = new Dictionary<string, System.Windows.HorizontalAlignment>()
        {
            { "Right", HorizontalAlignment.Right},
            {"Left",HorizontalAlignment.Left },
            {"Center",HorizontalAlignment.Center }
        };
        public static readonly string DefaultColor = "White";
        public static readonly string DefaultAlignment= "Right";
    }

        static public class OverlayExtentions
        {
            const int WS_EX_TRANSPARENT = 0x00000020;
            const int WS_EX_NOACTIVATE = 0x08000000;
            const int GWL_EXSTYLE = (-20);

            public static void EnableDesktopOverlayMode(this Window window)
            {
                var wnd = Window.GetWindow(window);
                var hwnd = new WindowInteropHelper(wnd).EnsureHandle();

                var extendedStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
                // Keeps the existing extended styles and adds click-through and no-activate, so
                // mouse input passes to the windows below and clicks never take focus.
                SetWindowLong(hwnd, GWL_EXSTYLE, extendedStyle | WS_EX_TRANSPARENT | WS_EX_NOACTIVATE);
                
                const uint SWP_NOSIZE = 0x01;
                const uint SWP_NOMOVE = 0x02;
                // SWP_NOSIZE and SWP_NOMOVE keep the current size and position, so only the
                // Z-order changes.
                SetWindowPos(hwnd, new IntPtr(1), 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE);
            }

            [DllImport("user32.dll")]
            static extern int GetWindowLong(IntPtr hwnd, int index);

            [DllImport("user32.dll")]
            static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

            [DllImport("user32.dll")]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        public static void PlaceInRightCorner(this Window window)
            {
                var width = SystemParameters.PrimaryScreenWidth;
                window.Top = 0;
                // Aligns the right edge with the primary screen in device-independent units, e.g.
                // a screen 1920 wide and a Width of 400 give Left 1520.
                window.Left = width - window.Width;
            }
        }
}
