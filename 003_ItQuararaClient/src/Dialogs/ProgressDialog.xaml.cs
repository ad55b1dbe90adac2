using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace It.Quarara.Client.Dialogs
{
	/// <summary>
	/// Progress dialog that reports a task's progress and allows to cancel it
	/// </summary>
	public partial class ProgressDialog
	{
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(ProgressDialog), new PropertyMetadata(null));
		public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(ProgressDialog), new PropertyMetadata(0d));
		public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(ProgressDialog), new PropertyMetadata(1d));
		/// <summary>
		/// The default value sits a quarter of the way along the default 0..1 range, so the bar
		/// shows some fill before the first update.
		/// </summary>
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double), typeof(ProgressDialog), new PropertyMetadata(0.25));
		/// <summary>
		/// Stays true until CancelCallback is assigned; the setter then makes it track whether a
		/// callback is present.
		/// </summary>
		public static readonly DependencyProperty CanCancelProperty = DependencyProperty.Register(nameof(CanCancel), typeof(bool), typeof(ProgressDialog), new PropertyMetadata(true));
		public static readonly DependencyProperty IsCancelledProperty = DependencyProperty.Register(nameof(IsCancelled), typeof(bool), typeof(ProgressDialog), new PropertyMetadata(false));

		private Action _cancelCallback;
		private bool _canClose;

		#region Properties
		/// <summary>
		/// Progress text
		/// </summary>
		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}


		/// <summary>
		/// Minimum progress value
		/// </summary>
		public double Minimum
		{
			get => (double)GetValue(MinimumProperty);
			set => SetValue(MinimumProperty, value);
		}


		/// <summary>
		/// Maximum progress value
		/// </summary>
		public double Maximum
		{
			get => (double)GetValue(MaximumProperty);
			set => SetValue(MaximumProperty, value);
		}


		/// <summary>
		/// Current progress value
		/// </summary>
		public double Value
		{
			get => (double)GetValue(ValueProperty);
			set => SetValue(ValueProperty, value);
		}


		/// <summary>
		/// Determines if the cancel button is visible and enabled
		/// </summary>
		public bool CanCancel
		{
			get => (bool)GetValue(CanCancelProperty);
			private set => SetValue(CanCancelProperty, value);
		}


		/// <summary>
		/// Determines if the diaolog has been cancelled (but still being cleaned up)
		/// </summary>
		public bool IsCancelled
		{
			get => (bool)GetValue(IsCancelledProperty);
			private set => SetValue(IsCancelledProperty, value);
		}


		/// <summary>
		/// Optional callback to call when canceling
		/// </summary>
		public Action CancelCallback
		{
			private get => _cancelCallback;
			set
			{
				_cancelCallback = value;
				// Assigning null hides and disables the Cancel button; a non-null callback shows
				// and enables it.
				CanCancel = _cancelCallback != null;
			}
		}


		/// <summary>
		/// Message to display when the dialog has been canceled
		/// </summary>
		public string CancelMessage { get; set; } = "Canceling...";
		#endregion


		#region Constructors
		/// <summary>
		/// Creates a new progress dialog
		/// </summary>
		public ProgressDialog()
		{
			InitializeComponent();
		}
		#endregion


		#region Methodes
		/// <summary>
		/// Closes the progress dialog
		/// </summary>
		public void CloseDialog()
		{
			// Must be set before Close so that the Closing handler lets this close through.
			_canClose = true;
			Close();
		}
		#endregion


		#region Event handlers
		/// <summary>
		/// Cancel button was clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
		{
			// Setting this disables the button through its style trigger, so the callback runs at
			// most once per dialog and the dialog remains open until the owner calls CloseDialog.
			IsCancelled = true;
			// Replaces the progress text; later assignments to Text will overwrite the cancel
			// message.
			Text = CancelMessage;
			CancelCallback?.Invoke();
		}


		/// <summary>
		/// Dialog was closed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ProgressDialog_OnClosing(object sender, CancelEventArgs e)
		{
			// Don't allow closing unless manually closed via CloseDialog
			if (!_canClose)
			{
				e.Cancel = true;
			}
		}
		#endregion
	}
}
