using System.Windows;
using It.Quarara.Client.SharedUtils;

namespace It.Quarara.Client.Dialogs
{
	/// <summary>
	/// Info dialog that shows the information message
	/// </summary>
	public partial class InfoDialog
	{
		public InfoDialog()
		{
			InitializeComponent();
			// get the version from the assembly
			var version = AssemblyUtilities.GetInformationalVersion() ?? AssemblyUtilities.GetAssemblyVersion() ?? "UNKNOWN";

			VersionText.Text = $"Quarara client version {version}";
		}

		/// <summary>
		/// Shows the dialog
		/// </summary>
		public void Show()
		{
			this.ShowDialog();
		}

		/// <summary>
		/// OK button clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonOk_OnClick(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
