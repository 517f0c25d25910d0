namespace Hub;

/// <summary>
/// A menu and its selected item's page, for any MenuViewModelBase as DataContext.
/// </summary>
public partial class GenericMenuView
{
    public GenericMenuView()
    {
        InitializeComponent();
    }
}
