/*
 * Wraps a WebView2 control and re-raises its navigation, new-window and mouse events with this
 * control as sender. Setting Url starts a navigation from the property's change callback, after
 * first making sure the browser core exists. Failing to create the core and failing to load a page
 * both end in WebView2NoConnectionError, while a cancelled navigation does not.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace WPFCommonControls
{
    /// <summary>
    /// Shows a web page (Url) in WebView2. Where the WebView2 runtime is missing, or the page
    /// can't be reached, it raises WebView2NoConnectionError so its user can show something else.
    /// </summary>
    public class WebViewDisplay : ContentControl
    {
        /// <summary>
        /// The change callback runs only when the value changes, so setting the same Url again does
        /// not reload the page.
        /// </summary>
        public static readonly DependencyProperty UrlProperty = DependencyProperty.Register(nameof(Url), typeof(string),
            typeof(WebViewDisplay), new PropertyMetadata(null, (d, e) => ((WebViewDisplay)d).Navigate((string)e.NewValue)));

        private readonly WebView2 _webView = new WebView2();

        public WebViewDisplay()
        {
            Content = _webView;
            // Handlers are attached in the constructor, before any Url change can start a
            // navigation.
            _webView.NavigationStarting += (s, e) => NavigationStarting?.Invoke(this, e);
            _webView.NavigationCompleted += OnNavigationCompleted;
            _webView.CoreWebView2InitializationCompleted += OnInitializationCompleted;
            _webView.MouseEnter += (s, e) => MouseEnterWebContent?.Invoke(this, e);
            _webView.MouseLeave += (s, e) => MouseLeaveWebContent?.Invoke(this, e);
        }

        public string Url
        {
            get => (string)GetValue(UrlProperty);
            set => SetValue(UrlProperty, value);
        }

        public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;
        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;
        public event EventHandler<CoreWebView2NewWindowRequestedEventArgs> NewWindowRequested;
        public event MouseEventHandler MouseEnterWebContent;
        public event MouseEventHandler MouseLeaveWebContent;
        public event EventHandler WebView2NoConnectionError;

        /// <summary>
        /// async void because a property callback cannot await; the catch keeps creation errors
        /// from escaping unhandled.
        /// </summary>
        private async void Navigate(string url)
        {
            // Clearing Url leaves the last page shown instead of navigating away.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            try
            {
                // CoreWebView2 is null until the core exists, so creation must finish before
                // Navigate.
                await _webView.EnsureCoreWebView2Async();
                _webView.CoreWebView2.Navigate(url);
            }
            catch (Exception)
            {
                // No WebView2 runtime (or it failed to start): nothing can be shown.
                WebView2NoConnectionError?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnInitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            if (e.IsSuccess)
            {
                // NewWindowRequested belongs to CoreWebView2, which exists only after successful
                // initialization, so it is hooked here rather than in the constructor.
                _webView.CoreWebView2.NewWindowRequested += (s, args) => NewWindowRequested?.Invoke(this, args);
            }
        }

        private void OnNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Raised first for every result, so listeners see failures too, before any error
            // event.
            NavigationCompleted?.Invoke(this, e);
            // A cancelled navigation, such as one replaced by a newer one, is not reported as a
            // lost connection.
            if (!e.IsSuccess && e.WebErrorStatus != CoreWebView2WebErrorStatus.OperationCanceled)
            {
                WebView2NoConnectionError?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
