/*
 * Base view model for a menu navigated by dotted paths such as A.B.C: SwitchPage selects the item
 * named A and hands ["B","C"] to its selection callback, and OnSelect rejoins received segments
 * into a path.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Hub.Common.Menu
{
	public abstract class MenuViewModelBase : ViewModelBase, IMenuItemModel
	{
		private ObservableCollection<MenuItem> menuItems;
		private MenuItem selectedMenuItem;

		public ObservableCollection<MenuItem> MenuItems { get => menuItems; set => Set(ref menuItems, value); }
		public MenuItem SelectedMenuItem
		{
			get => selectedMenuItem;
			set
			{
				// Items without Content are not kept as the selection, yet their callback still
				// runs.
				if (value.Content != null)
					Set(ref selectedMenuItem, value);
				value.InvokeSelectionCallback();
			}
		}

		protected void SwitchPage(string navPath)
		{
			var navPathElements = navPath.Split('.');
			var menuItem = MenuItems.FirstOrDefault(x => x.Name == navPathElements[0]);
			// A name that no menu item has leaves the page as it is.
			if (menuItem == null) return;
			Set(nameof(SelectedMenuItem), ref selectedMenuItem, menuItem);
			menuItem.InvokeSelectionCallback(navPathElements.Skip(1).ToArray());
		}
		public void OnSelect(string[] args)
		{
			if (args.Length > 0)
				SwitchPage(String.Join(".", args));
		}
	}
}
