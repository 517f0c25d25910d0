/*
 * Serializable overlay switches, all on by default, that the overlay window reads from a shared
 * memory-mapped file.
 */
using System;

namespace Hub.UI.Overlay
{
    [Serializable]
    public class OverlayInterface
    {
        public bool IsVisible { get; set; } = true;
        public bool ShowNetworkInfo { get; set; } = true;
        public bool ShowDisplayInfo { get; set; } = true;
        public bool ShowBrasarixVersion { get; set; } = true;

    }
}
