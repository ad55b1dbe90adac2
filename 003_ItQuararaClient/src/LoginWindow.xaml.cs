using System.Threading.Tasks;
using System.Windows;
using It.Quarara.Client.Services;
using It.Quarara.Client.Services.Interfaces;
using It.Quarara.Client.Services.Providers.ApiClient.Model;
using It.Quarara.Client.SharedUtils;
using It.Quarara.Client.Utils.UI;

namespace It.Quarara.Client
{
	/// <summary>
	/// Checks for updates when it opens, then signs the user in, through MFA when the server asks
	/// for it, and opens the main window.
	/// </summary>
	public partial class LoginWindow
	{
		private readonly IApiClient _apiClient;
		private readonly IOpenVpnConnectorBuilder _connectorBuilder;
		private string? _mfaToken;

		internal LoginWindow(IApiClient apiClient, IOpenVpnConnectorBuilder connectorBuilder)
		{
			InitializeComponent();
			_apiClient = apiClient;
			_connectorBuilder = connectorBuilder;
			Loaded += async (_, _) => await CheckForUpdatesAsync();
		}

		private async Task CheckForUpdatesAsync()
		{
			var response = await _apiClient.CheckForUpdatesAsync(AssemblyUtilities.GetAssemblyVersion() ?? "0.0.0");
			if (response.Data is not { IsUpdateAvailable: true } update)
				return;

			// A mandatory update ends the program once the user has been told where to get it.
			ServicesProvider.DialogsService.Show(this,
				$"Version {update.Version} is available at {update.UpdateUrl}" + (update.IsMandatory ? " and must be installed to go on." : "."),
				"Update", QuararaBoxButton.OK, update.IsMandatory ? QuararaBoxImage.Warning : QuararaBoxImage.Information);
			if (update.IsMandatory)
				Application.Current.Shutdown();
		}

		private async void ButtonSignIn_OnClick(object sender, RoutedEventArgs e)
		{
			ErrorText.Text = string.Empty;
			var email = EmailBox.Text;
			var password = PasswordBox.Password;
			var mfaRequest = _mfaToken == null ? null : new MfaVerifyRequest { MfaToken = _mfaToken, OtpCode = OtpBox.Text };
			var response = await ButtonSignIn.DisableAndRun(() => mfaRequest == null
				? _apiClient.LoginAsync(new LoginRequest { Email = email, Password = password })
				: _apiClient.MfaVerifyAsync(mfaRequest));

			if (!response.IsSuccess)
			{
				ErrorText.Text = response.Error?.Message ?? "Sign-in failed";
				return;
			}

			if (response.Data!.MfaRequired == true)
			{
				_mfaToken = response.Data.MfaToken;
				OtpPanel.Visibility = Visibility.Visible;
				OtpBox.Focus();
				return;
			}

			_apiClient.SetAuthToken(response.Data.Token!);
			new MainWindow(_apiClient, _connectorBuilder, email, password).Show();
			Close();
		}
	}
}
