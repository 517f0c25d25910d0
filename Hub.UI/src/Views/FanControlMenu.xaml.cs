/*
 * Builds the FanControlMenu view from its XAML markup alone.
 */
namespace Hub.UI.Views
{
    public partial class FanControlMenu
    {
        public FanControlMenu()
        {
            InitializeComponent();
        }
    }
}
