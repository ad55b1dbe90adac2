/*
 * Asks the user how to handle a close request and records the choice. The caller constructs the
 * dialog with the VPN state, shows it, then reads Result, which each button handler sets before
 * closing the window. All texts come from application resources, with English fallbacks.
 */
using System.Windows;
using System.Windows.Controls;

namespace It.Quarara.Client.Dialogs
{
	public enum CloseDialogResult
	{
		Dismissed,
		Close,
		MinimizeToTray
	}

	/// <summary>
	/// Close confirmation dialog with Close and Minimize to Tray buttons.
	/// </summary>
	public partial class CloseConfirmationDialog
	{
		/// <summary>
		/// Stays Dismissed if the window is closed without any button being clicked.
		/// </summary>
		public CloseDialogResult Result { get; private set; } = CloseDialogResult.Dismissed;

		public CloseConfirmationDialog(bool vpnActive)
		{
			InitializeComponent();

			Title = Localize("CloseDialog.Title", "Quarara Client");
			TitleText.Text = Localize("CloseDialog.Title", "Quarara Client");
			MessageText.Text = Localize("CloseDialog.Message", "Do you want to close Quarara Client?");
			VpnWarningText.Text = Localize("CloseDialog.VpnActiveMessage", "Your VPN connection will be terminated.");
			ButtonClose.Content = Localize("CloseDialog.Button.Close", "Close");
			ButtonMinimizeToTray.Content = Localize("CloseDialog.Button.MinimizeToTray", "Minimize");

			// The warning text is set in every case; only the panel's visibility depends on
			// vpnActive.
			if (vpnActive)
			{
				VpnWarningPanel.Visibility = Visibility.Visible;
			}
		}

		private static string Localize(string key, string fallback)
		{
			// Falls back when there is no current application, the key is missing, or the resource
			// is not a string.
			return (Application.Current?.TryFindResource(key) as string) ?? fallback;
		}

		private void ButtonMinimizeToTray_OnClick(object sender, RoutedEventArgs e)
		{
			Result = CloseDialogResult.MinimizeToTray;
			Close();
		}

		private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
		{
			Result = CloseDialogResult.Close;
			Close();
		}

		private void ButtonDismiss_OnClick(object sender, RoutedEventArgs e)
		{
			Result = CloseDialogResult.Dismissed;
			Close();
		}
	}
}
