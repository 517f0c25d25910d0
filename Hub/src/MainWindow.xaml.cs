namespace Hub;

/// <summary>
/// The main menu and the selected item's page, with the About button and the snackbar.
/// </summary>
public partial class MainWindow
{
    public MainWindow()
    {
        InitializeComponent();
        DataContext = new MainWindowViewModel();
    }
}
