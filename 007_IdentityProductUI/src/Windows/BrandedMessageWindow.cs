/*
 * Backs a draggable WPF message window bound to a view model through its DataContext and
 * optionally owned by a native parent handle. Close and Escape shut it without a dialog result.
 * The continue handler sets DialogResult to true, so a caller using ShowDialog sees true only
 * after continuing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;

using ObsaDex.Win32;
using NeverTranslateNS;
using WPFCommonViewModel.ViewModel;
using System.Windows.Interop;

namespace Identity.Product.UI.Windows
{
    public partial class BrandedMessageWindow : Window
    {
        private IntPtr _parentHwnd;

        public BrandedMessageWindow()
        {
            this.InitializeComponent();
        }

        public IntPtr ParentHwnd
        {
            get { return this._parentHwnd; }
            // Ownership by handle is applied only when User32 reports a live window; the value is
            // stored either way.
            set
            {
                this._parentHwnd = value;
                if (User32.IsWindow(this._parentHwnd))
                {
                    var interop = new WindowInteropHelper(this) { Owner = this._parentHwnd };
                }
            }
        }

        public ViewModelBase ViewModel
        {
            get => (ViewModelBase)this.DataContext;
            set => this.DataContext = value;
        }

        #region Window Level Events

        #region Mouse Events
        /// <summary>
        /// Called when a mouse button is pressed within the window
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only allow dragging with the main mouse button
            if (e.ChangedButton == MouseButton.Left)
            {
                // DragMove requires the left button to be down, hence the check.
                this.DragMove();
            }
        }
        #endregion

        #region Key Down Events
        /// <summary>
        /// Called when keypresses occur within the window
        /// </summary>
        private void Window_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            //if escape key is pressed, close the window
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
        #endregion
        #endregion
        #region Command Events

        private void CanAlwaysExecuteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            // Handled stops the query from routing further, so this answer is final.
            e.Handled = true;
        }

        private void CloseCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void ContinueCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Setting DialogResult is only allowed on a window opened with ShowDialog; elsewhere
            // it throws.
            this.DialogResult = true;
            this.Close();
        }
        #endregion
    }
}
