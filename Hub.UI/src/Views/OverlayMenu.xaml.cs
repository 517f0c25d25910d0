/*
 * Builds the OverlayMenu view from its XAML markup alone.
 */
namespace Hub.UI.Views
{
    public partial class OverlayMenu
    {
        public OverlayMenu()
        {
            InitializeComponent();
        }
    }
}
