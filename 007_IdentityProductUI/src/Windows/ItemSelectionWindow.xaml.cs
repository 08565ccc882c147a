/*
 * A window that lets the user pick one item from a list and reports the item's name through
 * SelectedItem. A selection change or a double-click sets SelectedItem, and a double-click also
 * runs the Continue command. Escape or Cancel clears SelectedItem before closing. ShowModal marks
 * the window as modal before calling ShowDialog, so the command handlers know they may set
 * DialogResult; when the window is shown modeless they only close it. The view model is held as
 * the DataContext and supplies the help command.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Identity.Product.UI.Interfaces;
using Identity.Product.UI.Interfaces.Window;
using Identity.Product.UI.ViewModel;
using ObsaDex.Win32;
using WPFCommonViewModel.ViewModel;

namespace Identity.Product.UI.Windows
{
    /// <summary>
    /// Interaction logic for ItemSelectionWindow.xaml
    /// </summary>
    public partial class ItemSelectionWindow : ISelection
    {
        public ItemSelectionWindow()
        {
            InitializeComponent();
        }

        private IntPtr _parentHwnd;
        public IntPtr ParentHwnd
        {
            get => _parentHwnd;
            set
            {
                _parentHwnd = value;

                // The owner is attached only when the handle names an existing window; otherwise
                // the value is stored but the window stays unowned.
                if (User32.IsWindow(_parentHwnd))
                    new WindowInteropHelper(this) {Owner = _parentHwnd};
            }
        }

        public ViewModelBase ViewModel
        {
            get => (ViewModelBase) DataContext;
            set => DataContext = value;
        }

        public Outcome ModalResult { get; set; }

        #region UI Handlers

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void Window_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) ItemSelectionWindowCommands.CancelCommand.Execute(null);
        }

        #endregion

        #region Private Methods

        private void ListBox_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only a single added item is taken, so a deselection, which adds nothing, leaves the
            // previous SelectedItem in place.
            if (e.AddedItems.Count == 1) SelectedItem = ((Item) e.AddedItems[0]).Name;
        }
        #endregion
        #region Data Bindings

        private void CanAlwaysExecuteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void CancelCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedItem = string.Empty;
            // DialogResult can only be set on a window shown with ShowDialog.
            if (_shownModal) DialogResult = false;
            Close();
        }

        private void ContinueCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // The result is true only when an item name was chosen; a null or empty SelectedItem
            // gives false.
            if (_shownModal) DialogResult = !string.IsNullOrEmpty(SelectedItem);
            Close();
        }

        private void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks are ignored unless the sender is a ListBoxItem whose content is an
            // Item.
            if ((sender as System.Windows.Controls.ListBoxItem)?.Content is not Item item)
                return;
            SelectedItem = item.Name;
            ItemSelectionWindowCommands.ContinueCommand.Execute(null);
        }

        private void NeedHelpCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            ((ItemSelectionViewModel) ViewModel).NeedHelpCommand.Execute(this);
        }
        #endregion
        private bool _shownModal;
        public bool ShowModal()
        {
            _shownModal = true;
            // ShowDialog returns a nullable bool, and a null result becomes false.
            return ShowDialog() ?? default;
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
            // The action is queued on the window's dispatcher, and this method returns without
            // waiting for it to run.
            Dispatcher.BeginInvoke(action);
        }
        

        public string SelectedItem { get; set; }
    }
}
