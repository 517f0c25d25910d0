/*
 * Builds the ServiceMenu view from its XAML markup alone.
 */
namespace Hub.UI.Views
{
    public partial class ServiceMenu
    {
        public ServiceMenu()
        {
            InitializeComponent();
        }
    }
}
