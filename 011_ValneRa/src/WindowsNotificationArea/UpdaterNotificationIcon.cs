/*
 * Shows a notification-area balloon for one product and can block until the user reacts. Each
 * DisplayBalloonText call disposes any earlier NotifyIcon and builds a new one from TSCIcon.ico
 * next to the assembly, then attaches the shown, clicked and closed handlers. Those handlers set
 * FormNotClosed and WasClicked, which the wait loop uses and callers can read afterwards.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using TorroTroUtilities;
using CommonManagedRes;

namespace ValneRa.WindowsNotificationArea
{
    public class UpdaterNotificationIcon : IDisposable
	{
		private NotifyIcon _windowsNotificationIcon;
		private readonly ProductSettingViewModel _viewModel;
		private bool _disposed;

		/// <summary>
		/// Set true when the balloon is shown and false when it is clicked or closed; the wait loop
		/// stops once it turns false.
		/// </summary>
		public bool FormNotClosed
		{
			get;
			set;
		}

		public bool WasClicked
		{
			get; 
			set;
		}

		public UpdaterNotificationIcon(ProductSettingViewModel viewModel)
		{
			_viewModel = viewModel;
		}

		public void DisplayIconandFlyOut()
		{
			// Reset before each display so a click from an earlier balloon is not reported.
			WasClicked = false;
            // Even with the maximum timeout and waitForClose true, WaitForBalloonToClose gives up
            // after 30 seconds.
            DisplayBalloonText(String.Format(CultureInfo.CurrentCulture, UpdaterClient.WNA_BalloonText, _viewModel.ProductName), Int32.MaxValue, true);
		}

		private void _windowsNotificationIcon_BalloonTipClicked(object sender, EventArgs e)
		{
			WasClicked = true;
			FormNotClosed = false;
		}

		private void _windowsNotificationIcon_BalloonTipClosed(object sender, EventArgs e)
		{
			FormNotClosed = false;
		}

		public void DisplayBalloonText(string message, int millisecondsToDisplay, bool waitForClose) 
		{
			if (_windowsNotificationIcon != null)
			{
				// Disposing the NotifyIcon leaves its Icon to be freed here.
				_windowsNotificationIcon.Icon?.Dispose();
				_windowsNotificationIcon.Dispose();
			}

			_windowsNotificationIcon = new NotifyIcon();
		    var iconLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		    _windowsNotificationIcon.Icon = new Icon(Path.Combine(iconLocation, "TSCIcon.ico"));


			_windowsNotificationIcon.Text = UpdaterClient.WNA_Text;
			_windowsNotificationIcon.Visible = true;

			_windowsNotificationIcon.BalloonTipShown += _windowsNotificationIcon_BalloonTipShown;
			_windowsNotificationIcon.BalloonTipClicked += _windowsNotificationIcon_BalloonTipClicked;
			_windowsNotificationIcon.BalloonTipClosed += _windowsNotificationIcon_BalloonTipClosed;

			_windowsNotificationIcon.ShowBalloonTip(millisecondsToDisplay, UpdaterClient.WNA_Text, message, ToolTipIcon.Info);

			if (waitForClose)
				WaitForBalloonToClose();
		}
		
		private void _windowsNotificationIcon_BalloonTipShown(object sender, EventArgs e)
		{
			Logging.Info(string.Format(CultureInfo.InvariantCulture, "_windowsNotificationIcon_BalloonTipShown fired"));
			FormNotClosed = true;
		}
		private bool IsToastEnabled()
		{
			try
			{
				using var showToastKey = Registry.CurrentUser.OpenSubKey(
					   @"Software\Microsoft\Windows\CurrentVersion\PushNotifications");
				if (showToastKey != null)
				{
					// A missing ToastEnabled value converts from null to 0 and counts as disabled.
					// A missing key counts as enabled, and any error counts as disabled, which
					// skips the wait.
					return Convert.ToInt32(showToastKey.GetValue(@"ToastEnabled"), CultureInfo.InvariantCulture) != 0;
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		private void WaitForBalloonToClose()
		{
			Logging.Info(string.Format(CultureInfo.InvariantCulture, "WaitForBalloonToClose start: FormNotClosed: {0}", FormNotClosed));
			if (IsToastEnabled())
			{
				Logging.Info(string.Format(CultureInfo.InvariantCulture, "WaitForBalloonToClose: Toasts are enabled"));
				var start = DateTime.Now;
				var done = false;
				// DoEvents pumps messages on this thread so the balloon events can fire.
				// FormNotClosed is set true only by the shown event, so if that event has not
				// arrived by the first check, the loop ends after one pass.
				do
				{
					done = (DateTime.Now - start).TotalSeconds >= 30.0;
					Application.DoEvents();

					if (!FormNotClosed)
						break;
				} while (!done);
			}
			else
			{
				Logging.Info(string.Format(CultureInfo.InvariantCulture, "WaitForBalloonToClose: Toasts are disabled "));
			}
			Logging.Info(string.Format(CultureInfo.InvariantCulture, "WaitForBalloonToClose end: FormNotClosed: {0}", FormNotClosed));


			// Once the wait ends, the icon leaves the notification area.
			if (_windowsNotificationIcon != null)
				_windowsNotificationIcon.Dispose();
		}
		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the explicit Dispose path frees the icon image and the NotifyIcon; _disposed turns
		/// later calls into no-ops.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					if (_windowsNotificationIcon != null)
					{
						_windowsNotificationIcon.Icon?.Dispose();
						_windowsNotificationIcon.Dispose();
					}
				}

			}
			_disposed = true;
		}

		#endregion
    }
}
