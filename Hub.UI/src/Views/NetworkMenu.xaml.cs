/*
 * Builds the NetworkMenu view from its XAML markup alone.
 */
namespace Hub.UI.Views
{
    public partial class NetworkMenu
    {
        public NetworkMenu()
        {
            InitializeComponent();
        }
    }
}
