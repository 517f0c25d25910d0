/*
 * Builds the AutostartMenu view from its XAML markup alone.
 */
namespace Hub.UI.Views
{
    public partial class AutostartMenu
    {
        public AutostartMenu()
        {
            InitializeComponent();
        }
    }
}
