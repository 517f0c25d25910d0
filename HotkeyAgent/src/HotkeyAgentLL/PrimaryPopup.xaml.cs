/*
 * Window that can center itself on a screen point given in physical pixels, converting it to WPF
 * device-independent units first.
 */
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace HotkeyAgentLL
{
	/// <summary>
	/// Interaction logic for PrimaryPopup.xaml
	/// </summary>
	public partial class PrimaryPopup : Window
	{
		public PrimaryPopup()
		{
			InitializeComponent();
		}

		public void CenterOnScreenPoint(System.Drawing.Point p)
		{
			// The applied DPI divided by 96 gives the scale, so 144 DPI gives 1.5, and a point at
			// X 1500 maps to 1000.
			var dpiScale = double.Parse(Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Control Panel\Desktop\WindowMetrics", "AppliedDPI", "96").ToString()) / 96.0;
			// ActualWidth and ActualHeight are zero until the window has been laid out.
			this.Left = (p.X / dpiScale) - this.ActualWidth / 2;
			this.Top = (p.Y / dpiScale) - this.ActualHeight / 2;
		}
	}
}
