/*
 * Carries snackbar text, a button label defaulting to OK, and an optional callback that
 * InvokeCallback runs only when one was given.
 */
using GalaSoft.MvvmLight.Messaging;

namespace Hub.Common.Messages
{
	public class SnackbarInformationMessage : MessageBase
	{
		private readonly System.Action callback;

		public string Message { get; }
		public string ButtonText { get; }
		public void InvokeCallback() { callback?.Invoke(); }

		public SnackbarInformationMessage(string message, string buttonText = "OK", System.Action callback = null)
		{
			Message = message;
			ButtonText = buttonText;
			this.callback = callback;
		}
	}
}
