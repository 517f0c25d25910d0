using System;
using System.Windows;

namespace Hub.Common.Menu
{
	public class MenuItem
	{
		public string Name { get; set; }
		public string ImageSource { get; set; }
		/// <summary>
		/// The page's view; null for an entry that only acts through OnSelect.
		/// </summary>
		public FrameworkElement Content { get; set; }
		public Action<MenuItem> OnSelect { get; set; }

		/// <summary>
		/// Runs OnSelect, then hands the rest of the navigation path to the page's view model, so
		/// that Settings.Installs selects Installs inside the Settings page.
		/// </summary>
		public void InvokeSelectionCallback(string[] args = null)
		{
			OnSelect?.Invoke(this);
			if (Content?.DataContext is IMenuItemModel model)
				model.OnSelect(args ?? new string[0]);
		}
	}
}
