using System;
using System.IO;
using System.Windows;
using It.Quarara.Client.Services;
using It.Quarara.Client.Services.Providers.ApiClient;
using It.Quarara.Client.Services.Providers.Logger;
using It.Quarara.Client.Services.Providers.OpenVpn;
using It.Quarara.Client.Utils;
using It.Quarara.Client.Utils.UI;

namespace It.Quarara.Client
{
	/// <summary>
	/// The start: one instance, the services every window uses, then the sign-in window. The first
	/// command-line argument, when given, is the portal's URL.
	/// </summary>
	public partial class App
	{
		private SingleInstanceGuard? _singleInstanceGuard;
		private ApiClient? _apiClient;

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			_singleInstanceGuard = SingleInstanceGuard.Acquire();
			if (_singleInstanceGuard == null)
			{
				Shutdown();
				return;
			}

			Directory.CreateDirectory(Path.GetDirectoryName(Constants.LogPath)!);
			Directory.CreateDirectory(Constants.CertificateFolderPath);
			Directory.CreateDirectory(Path.GetDirectoryName(Constants.ScreensFilePath)!);
			ServicesProvider.LoggerBuilder = new LoggerBuilder(Constants.LogPath);
			ServicesProvider.DialogsService = new DialogsService();

			_apiClient = new ApiClient(e.Args.Length > 0 ? e.Args[0] : Constants.QuararaPortalUrl);
			var openVpnPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "OpenVPN", "bin", "openvpn.exe");
			var connectorBuilder = new OpenVpnConnectorBuilder(openVpnPath, Constants.RealmCertificatePath, Constants.L2CertificatePath);
			new LoginWindow(_apiClient, connectorBuilder).Show();
		}

		protected override void OnExit(ExitEventArgs e)
		{
			_apiClient?.Dispose();
			ServicesProvider.LoggerBuilder?.Dispose();
			_singleInstanceGuard?.Dispose();
			base.OnExit(e);
		}
	}
}
