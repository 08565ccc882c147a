/*
 * Backs a draggable WPF account window whose DataContext serves as its view model. That view model
 * must be a ProfileViewModel, because the window loads the profile image from it once it has
 * loaded. The window can be owned by a native parent handle, shown modally or modelessly, and
 * closed by Escape or by the close command, whose CanExecute handler always allows it to run.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

using Identity.Product.UI.Interfaces;
using Identity.Product.UI.Interfaces.Window;
using Identity.Product.UI.ViewModel;

using NeverTranslateNS;
using ObsaDex.Win32;
using WPFCommonViewModel.ViewModel;

namespace Identity.Product.UI.Windows
{
    public partial class AccountWindow : Window, IAccount
    {
        private IntPtr _parentHwnd;

        public AccountWindow()
        {
            InitializeComponent();

            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (ViewModel as ProfileViewModel).LoadProfileImage();
        }

        public IntPtr ParentHwnd
        {
            get => _parentHwnd;
            // The handle is stored even when invalid; ownership is applied only when User32
            // confirms a live window, so zero or stale handles leave the window unowned.
            set
            {
                _parentHwnd = value;
                if (User32.IsWindow(_parentHwnd))
                {
                    new WindowInteropHelper(this).Owner = _parentHwnd;
                }
            }
        }

        public ViewModelBase ViewModel
        {
            get => (ViewModelBase)this.DataContext;
            set => this.DataContext = value;
        }
        
        public Outcome ModalResult { get; set; }

        public bool ShowModal()
        {
            // ShowDialog can return null, which maps to false here.
            return ShowDialog() ?? false;
        }

        public void ShowModeless()
        {
            Show();
        }

        public void Shutdown()
        {
            Close();
        }

        public void InvokeOnMainThread(Action action)
        {
            // Queues the action on the window's dispatcher and returns without waiting for it to
            // run.
            this.Dispatcher.BeginInvoke(action);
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
                // DragMove throws unless the left button is down, which the check above
                // guarantees.
                DragMove();
            }
        }
        #endregion

        #region Key Down Events
        /// <summary>
        /// Called when keypresses occur within the window
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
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
            // Marking the query handled stops it from routing further, so no outer handler can
            // disable the command.
            e.Handled = true;
        }

        private void CloseCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
