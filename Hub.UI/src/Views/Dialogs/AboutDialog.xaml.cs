/*
 * Builds the AboutDialog view from its XAML markup alone.
 */
namespace Hub.UI.Views.Dialogs
{
    public partial class AboutDialog
    {
        public AboutDialog()
        {
            InitializeComponent();
        }
    }
}
