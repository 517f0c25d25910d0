/*
 * Builds the YesNoDialog view from its XAML markup alone.
 */
namespace Hub.UI.Views.Dialogs
{
    public partial class YesNoDialog
    {
        public YesNoDialog()
        {
            InitializeComponent();
        }
    }
}
