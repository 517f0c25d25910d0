/*
 * Message carrying only a main menu item name, fixed at construction.
 */
using GalaSoft.MvvmLight.Messaging;

namespace Hub.Common.Messages
{
	public class SwitchMainMenuItemMessage: MessageBase
	{
		public string Name { get; }

		public SwitchMainMenuItemMessage(string name)
		{
			Name = name;
		}
	}
}
