/*
 * Builds the LanguageMenu view from its XAML markup alone.
 */
namespace Hub.UI.Views
{
    public partial class LanguageMenu
    {
        public LanguageMenu()
        {
            InitializeComponent();
        }
    }
}
