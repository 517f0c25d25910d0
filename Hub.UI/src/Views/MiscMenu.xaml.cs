/*
 * Builds the MiscMenu view from its XAML markup alone.
 */
namespace Hub.UI.Views
{
    public partial class MiscMenu
    {
        public MiscMenu()
        {
            InitializeComponent();
        }
    }
}
