/*
 * Builds the InstallsView view from its XAML markup alone.
 */
namespace Hub.UI.Views
{
    public partial class InstallsView
    {
        public InstallsView()
        {
            InitializeComponent();
        }
    }
}
