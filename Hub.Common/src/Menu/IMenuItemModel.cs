namespace Hub.Common.Menu
{
	/// <summary>
	/// A page's view model that takes the rest of a navigation path, e.g. ["Installs"].
	/// </summary>
	public interface IMenuItemModel
	{
		void OnSelect(string[] args);
	}
}
