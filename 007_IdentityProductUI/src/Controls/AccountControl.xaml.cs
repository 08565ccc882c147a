/*
 * Account panel that hosts a web view in a popup and passes its events to the ProfileViewModel
 * held in DataContext. The constructor subscribes the navigation, new-window and mouse events, and
 * each handler sets flags on that view model. KeepPopupOpen is raised while a page loads or the
 * pointer is over web content, and lowered afterwards. A new-window request closes the popup, and
 * navigations to the tscredirect scheme are cancelled and handed on as redirects. On load, focus
 * goes to the first visible button among sign-out, sign-in and help.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Identity.Product.UI.Impl;
using Identity.Product.UI.ViewModel;

using Microsoft.Web.WebView2.Core;

namespace Identity.Product.UI.Controls
{
	public sealed partial class AccountControl : UserControl
	{
		#region Constructor
		public AccountControl()
		{
			InitializeComponent();

			WebViewDisplay.NavigationStarting += WebViewDisplay_NavigationStarting;
			WebViewDisplay.NavigationCompleted += WebViewDisplay_NavigationCompleted;
			WebViewDisplay.NewWindowRequested += WebViewDisplay_NewWindowRequested;
			WebViewDisplay.MouseEnterWebContent += Content_MouseEnter;
			WebViewDisplay.MouseLeaveWebContent += Content_MouseLeave;
		}
		#endregion

		#region Properties
		#region CanSignIn
		public static readonly DependencyProperty CanSignInProperty =
		   DependencyProperty.Register("CanSignIn", typeof(bool), typeof(AccountControl),
										new PropertyMetadata(true));

		public bool CanSignIn
		{
			get { return (bool)GetValue(CanSignInProperty); }
			set { SetValue(CanSignInProperty, value); }
		}
		#endregion
		#endregion
		#region Helper
		/// <summary>
		/// Reads DataContext on the dispatcher thread, using a blocking Dispatcher.Invoke when
		/// called from another thread; the cast throws if DataContext holds a type other than
		/// ProfileViewModel.
		/// </summary>
		private ProfileViewModel ViewModel
		{
			get
			{
				if (!Dispatcher.CheckAccess())
				{
					Func<object> cb = delegate () { return DataContext; };
					return (ProfileViewModel)Dispatcher.Invoke(cb);

				}
				return (ProfileViewModel)DataContext;
			}
		}
		#endregion

		#region Event Handlers
		private void AccountControl_OnLoaded(object sender, RoutedEventArgs e)
		{
			if (Visibility.Visible == SignOutButton.Visibility)
			{
				SignOutButton.Focus();
			}
			else
			if (Visibility.Visible == SignInButton.Visibility)
			{
				SignInButton.Focus();
			}
			else
			{
				AccountHelpButton.Focus();
			}
		}

		private void WebViewDisplay_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
		{
			// This will keep the popup open when back from a web view page
			ViewModel.KeepPopupOpen = true;

			string scheme = "tscredirect";

			var uri = new Uri(e.Uri);
			if (scheme == uri.Scheme)
			{
				e.Cancel = true;
				ViewModel?.LaunchRedirect(uri.Host);
			}
		}

		private void WebViewDisplay_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
		{
			ViewModel.KeepPopupOpen = false;
		}

		private void WebViewDisplay_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
		{
			// new window window expected to open in system browser. close the popup before browser opens
			ViewModel.IsPopupOpen = false;
		}

		private void Content_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// This will keep the popup open while mouse is inside of the web view
			ViewModel.KeepPopupOpen = true;
		}

		private void Content_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			ViewModel.KeepPopupOpen = false;
		}

		/// <summary>
		/// When the web view reports it has no connection, the subscription message is hidden and
		/// license information is shown in its place.
		/// </summary>
		private void WebViewDisplay_OnWebView2NoConnectionError(object sender, EventArgs e)
		{
			ViewModel.HasSubscriptionMessageToShow = false;
			ViewModel.ShowLicenseInfo = true;
		}

		#endregion
	}
}
