/*
 * Builds the PowerplanMenu view from its XAML markup alone.
 */
namespace Hub.UI.Views
{
    public partial class PowerplanMenu
    {
        public PowerplanMenu()
        {
            InitializeComponent();
        }
    }
}
