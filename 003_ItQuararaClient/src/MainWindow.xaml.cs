using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using It.Quarara.Client.Dialogs;
using It.Quarara.Client.Services;
using It.Quarara.Client.Services.Interfaces;
using It.Quarara.Client.Services.Providers.ApiClient.Model;
using It.Quarara.Client.SharedUtils;
using It.Quarara.Client.Utils;
using It.Quarara.Client.Utils.UI;
using It.Quarara.Client.ViewModel;
using Microsoft.Win32;

namespace It.Quarara.Client
{
	/// <summary>
	/// Lists the user's realms, connects to the chosen one and shows the tunnel's state; it lives on
	/// in the tray when minimized there.
	/// </summary>
	public partial class MainWindow
	{
		/// <summary>
		/// How many days of log files an export holds.
		/// </summary>
		private const int ExportDays = 7;

		private static readonly ILogger Logger = ServicesProvider.LoggerBuilder.Build(typeof(MainWindow));

		private readonly IApiClient _apiClient;
		private readonly IOpenVpnConnectorBuilder _connectorBuilder;
		private readonly string _email;
		private readonly string _password;
		private readonly System.Windows.Forms.NotifyIcon _trayIcon;
		private List<ViewModel.Realm> _realms = [];
		private IOpenVpnConnector? _connector;
		private string? _connectionError;

		internal MainWindow(IApiClient apiClient, IOpenVpnConnectorBuilder connectorBuilder, string email, string password)
		{
			InitializeComponent();
			_apiClient = apiClient;
			_connectorBuilder = connectorBuilder;
			_email = email;
			_password = password;
			_trayIcon = new System.Windows.Forms.NotifyIcon { Icon = System.Drawing.SystemIcons.Application, Text = "Quarara Client", Visible = true };
			_trayIcon.DoubleClick += (_, _) => ShowFromTray();
			this.ApplyScreenPositionFromCache();
			Loaded += async (_, _) => await LoadRealmsAsync();
		}

		/// <summary>
		/// Brings the window back from the tray, or to the front.
		/// </summary>
		public void ShowFromTray()
		{
			Show();
			if (WindowState == WindowState.Minimized)
				WindowState = WindowState.Normal;
			Activate();
		}

		private async Task LoadRealmsAsync()
		{
			var response = await _apiClient.GetRealmsAsync();
			if (!response.IsSuccess)
			{
				ServicesProvider.DialogsService.Show(this, response.Error?.Message ?? "The realms could not be read", "Error", QuararaBoxButton.OK, QuararaBoxImage.Error);
				return;
			}

			_realms = response.Data!.Select(realm => new ViewModel.Realm(realm)).ToList();
			RealmsList.ItemsSource = _realms;
		}

		private void FilterBox_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			foreach (var realm in _realms)
				realm.IsVisible = realm.Name.Contains(FilterBox.Text, StringComparison.OrdinalIgnoreCase);
		}

		private async void ButtonConnect_OnClick(object sender, RoutedEventArgs e)
		{
			if (RealmsList.SelectedItem is not ViewModel.Realm realm)
				return;

			ShowFailure(await ButtonConnect.DisableAndRun(() => ConnectAsync(realm)));
		}

		private async Task<TaskResult> ConnectAsync(ViewModel.Realm realm)
		{
			try
			{
				// The search for running tunnels asks the user, so it runs on the UI thread.
				if (!await MainThreadRunner.Run<bool>(ConnectionProcessUtilities.ShouldKeepWorkingEvenIfConnectionIsOpen))
					return TaskResult.FailSilently();

				var connect = await _apiClient.ConnectToRealmAsync(realm.Id.ToString(), new ConnectRealmRequest { Username = _email });
				if (!connect.IsSuccess)
					return TaskResult.Fail(connect.Error?.Message ?? $"Could not connect to {realm.Name}");

				await Task.Delay(Constants.RealmConnectionDelay);
				var file = await _apiClient.DownloadOvpnFileAsync(false);
				if (!file.IsSuccess)
					return TaskResult.Fail(file.Error?.Message ?? "The OpenVPN configuration could not be downloaded");
				await File.WriteAllBytesAsync(Constants.RealmCertificatePath, file.Data!);

				_connector?.Dispose();
				_connectionError = null;
				var connector = _connectorBuilder.Build(false, _email, _password);
				connector.OnConnected += (_, _) => ShowTunnelState();
				connector.OnDisconnected += (_, _) => ShowTunnelState();
				connector.OnError += (_, args) => _connectionError = args.Message;
				_connector = connector;
				if (WindowsSecurityHelper.IsRunningAsAdministrator())
					await connector.PrepareTap();
				await connector.ConnectAsync();

				return connector.IsConnected() ? TaskResult.Ok() : TaskResult.Fail(_connectionError ?? "The VPN connection could not be established");
			}
			catch (Exception exception)
			{
				Logger.Error($"Connecting to realm {realm.Id} failed", exception: exception);
				return TaskResult.Fail(exception.Message);
			}
		}

		private async void ButtonDisconnect_OnClick(object sender, RoutedEventArgs e)
		{
			ShowFailure(await ButtonDisconnect.DisableAndRun(() =>
			{
				if (_connector?.IsConnected() != true)
					return TaskResult.Fail("There is no VPN connection to end");

				_connector.Disconnect();
				return TaskResult.Ok();
			}));
		}

		private void ShowTunnelState()
		{
			var connector = _connector;
			var state = "Disconnected";
			if (connector?.IsConnected() == true)
			{
				var network = connector.GetVpnUpFileInfo();
				state = $"Connected since {connector.ConnectedAt:T}: {network.Address}/{network.Netmask} on {network.Device}";
			}

			_ = MainThreadRunner.Run(() => StatusText.Text = state);
		}

		private void ShowFailure(TaskResult result)
		{
			if (result.IsFailing && !result.IsFailingSilently)
				ServicesProvider.DialogsService.Show(this, result.ErrorMessage, "Error", QuararaBoxButton.OK, QuararaBoxImage.Error);
		}

		private void ButtonInfo_OnClick(object sender, RoutedEventArgs e)
		{
			new InfoDialog { Owner = this }.Show();
		}

		private async void ButtonExportLogs_OnClick(object sender, RoutedEventArgs e)
		{
			var saveDialog = new SaveFileDialog { Filter = "Zip files|*.zip", FileName = "QuararaLogs.zip" };
			if (saveDialog.ShowDialog(this) != true)
				return;

			using var cancellation = new CancellationTokenSource();
			var progressDialog = new ProgressDialog { Owner = this, Text = "Exporting logs...", CancelCallback = cancellation.Cancel };
			var export = Task.Run(() => ServicesProvider.LoggerBuilder.Export(ExportDays, saveDialog.FileName,
				(done, total) => Dispatcher.InvokeAsync(() =>
				{
					progressDialog.Maximum = total;
					progressDialog.Value = done;
				}),
				cancellation.Token));
			_ = export.ContinueWith(_ => Dispatcher.InvokeAsync(progressDialog.CloseDialog));
			progressDialog.ShowDialog();

			try
			{
				await export;
				ServicesProvider.DialogsService.Show(this, $"The logs were exported to {saveDialog.FileName}", "Export logs", QuararaBoxButton.OK, QuararaBoxImage.Information);
			}
			catch (OperationCanceledException)
			{
				Logger.Info("Log export cancelled");
			}
			catch (Exception exception)
			{
				Logger.Error("Log export failed", exception: exception);
				ServicesProvider.DialogsService.Show(this, exception.Message, "Export logs", QuararaBoxButton.OK, QuararaBoxImage.Error);
			}
		}

		private void MainWindow_OnClosing(object? sender, CancelEventArgs e)
		{
			var dialog = new CloseConfirmationDialog(_connector?.IsConnected() == true) { Owner = this };
			dialog.ShowDialog();
			switch (dialog.Result)
			{
				case CloseDialogResult.Close:
					_connector?.Dispose();
					this.SaveWindowPositionInCache();
					_trayIcon.Dispose();
					break;
				case CloseDialogResult.MinimizeToTray:
					e.Cancel = true;
					Hide();
					break;
				default:
					e.Cancel = true;
					break;
			}
		}
	}
}
