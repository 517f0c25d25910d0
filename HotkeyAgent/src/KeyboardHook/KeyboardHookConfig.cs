/*
 * Installs a global low-level keyboard hook and maps a few Windows-key chords to actions:
 * recentring the cursor, picking a new primary display through a popup, unloading EDIDs through
 * WMI, gathering all windows under the cursor, and exiting. GlobalKeyboardHook keeps the
 * registered Hotkey entries. Its hook callback turns each key event into a press or a release and
 * hands it to HookWrap, which runs the matching callback. On a press, HotkeyEventArgs.Handled
 * decides whether the key is swallowed. A Hotkey registered with a master modifier also gets a
 * second callback, with IsReleased set, when that modifier is released after the hotkey fired. Run
 * must register every hotkey before HookKeyboard starts the hook thread.
 */
using Hub.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Controls;
using KeyState = System.Windows.Input.KeyStates;
using Clipboard = System.Windows.Clipboard;
using Cursor = System.Windows.Forms.Cursor;
using Button = System.Windows.Controls.Button;
using TrackBar = System.Windows.Controls.Slider;
using Screen = System.Windows.Forms.Screen;
using Message = System.Windows.Forms.Message;
using Point = System.Drawing.Point;
using HotkeyAgentLL;

namespace Hub.Core.KeyboardHook
{
    public static class KeyboardHookConfig
    {
        [DllImport("kernel32.dll")] private static extern IntPtr GetConsoleWindow();
        [DllImport("user32.dll")] private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")] private static extern bool SetCursorPos(int X, int Y);

        private const int SW_HIDE = 0;

        /// <summary>
        /// Set while Shift+Win+F7 is held and cleared when Win is released, so Shift+Win+U pressed
        /// in between skips the confirmation box.
        /// </summary>
        private static bool isSureToUnloadEdids = false;
        /// <summary>
        /// Created on the first Win+P press, then reused across presses.
        /// </summary>
        private static PrimaryPopup primaryPopup;

        public static void Run()
        {
            var globalKeyboardHook = new GlobalKeyboardHook();

            globalKeyboardHook.RegisterHotkeyHook(Key.O, ModifierKeys.Shift | ModifierKeys.Windows, (e) =>
            {
                CenterMouseOnPrimary();
                if (e.IsReleased) Console.WriteLine();
                e.Handled = true;
            });

            // Pressing P with Win held moves the cursor one display further each time and shows
            // the popup there. Releasing Win (the master key) hides it and makes the display under
            // the cursor primary.
            globalKeyboardHook.RegisterHotkeyHook(Key.P, ModifierKeys.Windows, (e) =>
            {
                if (primaryPopup == null) primaryPopup = new PrimaryPopup();
                if (e.IsReleased)
                {
                    primaryPopup.Hide();
                    // Passes the position of the screen under the cursor in Screen.AllScreens, or
                    // 0 if no screen contains it.
                    DisplayUtil.SetAsPrimaryDisplay((uint)PointToScreenIndex(Cursor.Position));
                }
                else
                {
                    MoveCursorToNextDisplayIndex();
                    primaryPopup.CenterOnScreenPoint(System.Windows.Forms.Control.MousePosition);
                    primaryPopup.Show();
                }
                e.Handled = true;
            }, ModifierKeys.Windows);

            globalKeyboardHook.RegisterHotkeyHook(Key.U, ModifierKeys.Shift | ModifierKeys.Windows, (e) => {
                if (isSureToUnloadEdids)
                {
                    isSureToUnloadEdids = false;
                    // The unload runs on a pool thread rather than inline so the hook callback can
                    // return first; a callback that blocks past the system's timeout loses the hook.
                    Task.Run(() =>
                    {
                        UnloadEDIDs();
                    });
                }
                else
                {
                    // The question waits for the user, so it is asked off the hook thread too.
                    Task.Run(() =>
                    {
                        var res = System.Windows.Forms.MessageBox.Show("This will unload all EDIDs. Continue?", "Unload EDIDs", System.Windows.Forms.MessageBoxButtons.YesNo);
                        if (res == System.Windows.Forms.DialogResult.Yes) {
                            UnloadEDIDs();
                        }
                    });
                }
                e.Handled = true;
            });
            // Because Windows is the master key, pressing F7 sets the flag and releasing Win
            // clears it through the IsReleased callback.
            globalKeyboardHook.RegisterHotkeyHook(Key.F7, ModifierKeys.Shift | ModifierKeys.Windows, (e) => {
                isSureToUnloadEdids = !e.IsReleased;
                e.Handled = true;
            }, ModifierKeys.Windows);

            globalKeyboardHook.RegisterHotkeyHook(Key.W, ModifierKeys.Shift | ModifierKeys.Windows, (e) => {
                // The ignore list holds only the empty string, so windows with an empty title stay
                // where they are.
                MoveAllOpenWindowsToPos(System.Windows.Forms.Control.MousePosition, new string[]{ ""});
                e.Handled = true;
            });

            globalKeyboardHook.RegisterHotkeyHook(Key.Escape, ModifierKeys.Control | ModifierKeys.Shift | ModifierKeys.Windows | ModifierKeys.Alt, (e) => {
                Environment.Exit(0);
                e.Handled = true;
            });

            // Every RegisterHotkeyHook call comes before this, so the hook thread never sees the
            // list change.
            globalKeyboardHook.HookKeyboard();
            Thread.Sleep(Timeout.Infinite);
            globalKeyboardHook.UnhookKeyboard();
        }

        /// <summary>
        /// Calls the WMI method fakeEDIDAll on the DisplayManager class and reports the boolean
        /// ReturnValue in a message box. Only ManagementException is caught and shown.
        /// </summary>
        private static void UnloadEDIDs()
        {
            try
            {
                ManagementClass mc = new ManagementClass(@"\\.\root\CIMV2\NV", "DisplayManager", null);
                ManagementBaseObject inParams = mc.GetMethodParameters("fakeEDIDAll");
                inParams["filePath"] = "";
                inParams["output"] = 9;
                ManagementBaseObject outParams = mc.InvokeMethod("fakeEDIDAll", inParams, null);
                bool fullresult = bool.Parse(outParams["ReturnValue"].ToString());
                if (fullresult)
                {
                    System.Windows.Forms.MessageBox.Show("All EDIDs have been unloaded!","Success");
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Failed to unload EDIDs!", "Failure");
                }
            }
            catch (ManagementException err)
            {
                System.Windows.Forms.MessageBox.Show(err.ToString());
            }
        }

        /// <summary>
        /// Returns the position in Screen.AllScreens of the first screen whose bounds contain the
        /// point, falling back to 0 when the point lies on no screen.
        /// </summary>
        private static int PointToScreenIndex(Point mousePoint)
        {
            var allScreens = Screen.AllScreens;
            for (int i = 0; i < allScreens.Length; i++)
            {
                if (allScreens[i].Bounds.Contains(mousePoint))
                    return i;
            }

            return 0;
        }

        private static Screen PointToScreen(Point mousePoint)
        {
            var allScreens = Screen.AllScreens;
            for (int i = 0; i < allScreens.Length; i++)
            {
                if (allScreens[i].Bounds.Contains(mousePoint))
                    return allScreens[i];
            }

            return null;
        }

        /// <summary>
        /// Title matching is exact string equality against the list, not a pattern match, and a
        /// null list moves every enumerated window.
        /// </summary>
        private static void MoveAllOpenWindowsToPos(Point p, string[] ignorePattern = null)
        {
            foreach (var w in WindowHandler.Enumerate())
            {
                if (ignorePattern == null || !ignorePattern.Contains(w.Title)) {
                    w.CenterLocation = p;
                }
            }
        }

        /// <summary>
        /// Picks the screen after the one under the cursor, wrapping around. With three screens and
        /// the cursor on screen 2, the next is (2+1)%3 = 0. Next-screen bounds of X=1920, Y=0,
        /// 2560x1440 put the cursor at (3200, 720).
        /// </summary>
        private static void MoveCursorToNextDisplayIndex()
        {
            var scaleOverride = 1d;
            // With scaleOverride at 1 the factor is 100 / 100 = 1, so bounds are used unscaled; at
            // 1.25 it would be 0.8.
            var scaleFactor = 100d / (100d*scaleOverride);

            var screens = Screen.AllScreens;
            var nextIndex =(PointToScreenIndex(Cursor.Position)+1)%screens.Length;
            var nextScreen = screens[nextIndex];
            var bounds = nextScreen.Bounds;

            var left = bounds.X * scaleFactor;
            var top = bounds.Y * scaleFactor;
            var width = bounds.Width * scaleFactor;
            var height = bounds.Height * scaleFactor;
            SetCursorPos((int)(left + width / 2.0), (int)(top + height / 2.0));
        }

        /// <summary>
        /// PrimaryScreenWidth and PrimaryScreenHeight are WPF device-independent values; at
        /// 1920x1080 this gives (960, 540).
        /// </summary>
        private static void CenterMouseOnPrimary()
        {
            SetCursorPos((int)(System.Windows.SystemParameters.PrimaryScreenWidth/2), (int)(System.Windows.SystemParameters.PrimaryScreenHeight / 2));
        }
    }

    /// <summary>
    /// Handled starts false; a callback sets it to true on a press so the key event is not passed
    /// on.
    /// </summary>
    public class HotkeyEventArgs : HandledEventArgs
    {
        public bool IsReleased { get; }
        public HotkeyEventArgs(bool isReleased)
        {
            IsReleased = isReleased;
        }
    }

    /// <summary>
    /// IsDown is set when the hotkey fires on a press and cleared when its master modifier is
    /// released. With MasterModifierKey set to None, no release callback is ever made.
    /// </summary>
    class Hotkey
    {
        public Key Key { get; }
        public ModifierKeys Modifiers { get; }
        public bool IsDown { get; set; }

        public Action<HotkeyEventArgs> Callback { get; }

        public ModifierKeys MasterModifierKey { get; }

        public Hotkey(Key key, ModifierKeys mods, Action<HotkeyEventArgs> callback, ModifierKeys masterModifierKey)
        {
            this.Key = key;
            this.Modifiers = mods;
            this.Callback = callback;
            IsDown = false;
            MasterModifierKey = masterModifierKey;
        }
    }

    public class GlobalKeyboardHook
    {
        private List<Hotkey> registeredHotkeys = new List<Hotkey>();
        private IntPtr hookID = IntPtr.Zero;
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_SYSKEYDOWN = 0x0104;
        /// <summary>
        /// Kept in a field so the delegate handed to native code is not garbage-collected while the
        /// hook is installed.
        /// </summary>
        private Native.HookProc hookProc;

        /// <summary>
        /// Low-level hook callbacks are delivered through the installing thread's message loop, so
        /// the hook is set on its own thread, which then runs Application.Run to pump messages.
        /// </summary>
        public void HookKeyboard()
        {
            hookProc = HookCallback;
            Thread t = new Thread(() =>
            {
                hookID = SetHook(hookProc);
                   System.Windows.Forms.Application.Run();
            });

            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }

        public void UnhookKeyboard()
        {
            Native.UnhookWindowsHookEx(hookID);
        }

        public void RegisterHotkeyHook(Key key, ModifierKeys modifiers, Action<HotkeyEventArgs> callback)
        {
            registeredHotkeys.Add(new Hotkey(key, modifiers, callback, ModifierKeys.None));
        }
        public void RegisterHotkeyHook(Key key, ModifierKeys modifiers, Action<HotkeyEventArgs> callback, ModifierKeys masterReleaseKey)
        {
            registeredHotkeys.Add(new Hotkey(key, modifiers, callback, masterReleaseKey));
        }

        /// <summary>
        /// Thread id 0 makes the hook global; the module handle comes from the process's main
        /// module.
        /// </summary>
        private IntPtr SetHook(Native.HookProc proc)
        {
            using (Process curProcess = Process.GetCurrentProcess())
            {
                using (ProcessModule curModule = curProcess.MainModule)
                {
                    return Native.SetWindowsHookEx(WH_KEYBOARD_LL, proc,
                        Native.GetModuleHandle(curModule.ModuleName), 0);
                }
            }
        }

        /// <summary>
        /// None means no modifier at all, Win included, may be held. Otherwise the Windows flag is
        /// checked through LWin/RWin, and the remaining flags must equal Keyboard.Modifiers
        /// exactly. Example: for Shift|Windows, Win must be down and Keyboard.Modifiers must be
        /// exactly Shift, so an extra Ctrl fails the match.
        /// </summary>
        private bool IsModifierActive(ModifierKeys modifiers = ModifierKeys.None)
        {
            if (modifiers == ModifierKeys.None) return Keyboard.Modifiers == ModifierKeys.None && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.RWin);

            var isWinRequired = (modifiers & ModifierKeys.Windows) != 0;
            var isWinDown = Keyboard.IsKeyDown( Key.LWin) || Keyboard.IsKeyDown(Key.RWin);

            var system = modifiers ^ (isWinRequired?ModifierKeys.Windows:ModifierKeys.None);
            bool isSystemMatch = Keyboard.Modifiers == system;


            return isWinRequired ? (isWinDown && isSystemMatch) : isSystemMatch;
        }

        private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            KeyboardInput kbd = (KeyboardInput)Marshal.PtrToStructure(lParam, typeof(KeyboardInput));

            // WM_SYSKEYDOWN arrives for presses while Alt is held, so both count as a press; any
            // other message is handled as a release.
            var isKeyDown = wParam == (IntPtr)WM_KEYDOWN || wParam == (IntPtr)WM_SYSKEYDOWN;
            var key = KeyInterop.KeyFromVirtualKey((int)kbd.KeyCode);
            // A negative nCode short-circuits past HookWrap and goes straight to the next hook.
            // Returning 1 for a handled press keeps the key from reaching the next hook and the
            // rest of the system.
            return (nCode < 0) || !HookWrap(key, isKeyDown) ? Native.CallNextHookEx(hookID, nCode, wParam, lParam) : (IntPtr)1;
        }

        /// <summary>
        /// Scans hotkeys in registration order. On a press, the first one whose key and modifiers
        /// match fires, and its Handled value is returned. On a release, the scan stops at the
        /// first hotkey without a master key that has the same key, or at the first down hotkey
        /// whose master modifier was just released. Only one release callback runs per key-up, and
        /// releases are never swallowed.
        /// </summary>
        private bool HookWrap(Key key, bool isKeyDown)
        {
            foreach (var hotkey in registeredHotkeys)
            {
                if (isKeyDown)
                {
                    if (key == hotkey.Key && IsModifierActive(hotkey.Modifiers))
                    {
                        var args = new HotkeyEventArgs(false);
                        hotkey.IsDown = true;
                        hotkey.Callback?.Invoke(args);
                        return args.Handled;
                    }
                }
                else
                {
                    if (hotkey.MasterModifierKey == ModifierKeys.None && key == hotkey.Key) return false;
                    if ((hotkey.MasterModifierKey == ModifierKeys.Windows && (key == Key.RWin || key == Key.LWin)) || (hotkey.MasterModifierKey == ModifierKeys.Control && (key == Key.RightCtrl || key == Key.LeftCtrl)) || (hotkey.MasterModifierKey == ModifierKeys.Alt && (key == Key.RightAlt || key == Key.LeftAlt)) || (hotkey.MasterModifierKey == ModifierKeys.Shift && (key == Key.RightShift || key == Key.LeftShift)))
                    {
                        if (hotkey.IsDown) {
                            var args = new HotkeyEventArgs(true);
                            hotkey.IsDown = false;
                            hotkey.Callback?.Invoke(args);
                            return false;
                        }
                    }
                }
            }
            return false;
        }
    }
}
