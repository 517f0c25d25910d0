using System;
using System.Windows;
using Hub.UI.Overlay;

namespace Overlay
{
    static class Program
    {
        /// <summary>
        /// Runs the overlay window, which shows or hides itself on its timer as the "DesktopOverlay"
        /// state says; the Hub's Overlay page starts this program.
        /// </summary>
        [STAThread]
        static void Main() => new Application().Run(new OverlayWindow());
    }
}
