/*
 * Shows progress while a named output runs, binding to a shared SharingStateViewModel. The bar is
 * indeterminate unless the caller says the progress is determinate. When cancelling is allowed,
 * closing the window by any means runs the supplied cancel action, unless CancelOnClose was set
 * false first.
 */
using System.ComponentModel;
using WPFCommonViewModel.ViewModel;
using System;
using System.CodeDom;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using SnagitCommonDotNet.Controls;

namespace SnagitCommonDotNet.Outputs.Dialogs
{
    public partial class OutputProgressDialog : CommonWindow
    {
        private readonly Action _cancelAction;
        private readonly bool _canCancel;        

        public SharingStateViewModel SharingState { get; }

        /// <summary>
        /// Set this false before closing after a normal finish, so that OnClosing does not run the
        /// cancel action.
        /// </summary>
        public bool CancelOnClose { get; set; } = true;

        public OutputProgressDialog(string outputName, bool isDeterminate, bool canCancel, SharingStateViewModel sharingState, Action cancelAction)
        {
            // SharingState is assigned before InitializeComponent so that XAML bindings find it on
            // load.
            SharingState = sharingState;            
            InitializeComponent();
            _canCancel = canCancel;
            Title = string.Format(SnagitCommonDotNetRes.Resources.OutputProgressBarTitle, outputName);
            ProgressBarBody.Text = string.Format(SnagitCommonDotNetRes.Resources.OutputProgressBarBody, outputName);
            _cancelAction = cancelAction;           
            CancelButton.Visibility = canCancel ? Visibility.Visible : Visibility.Collapsed;            
            ProgressBarControl.IsIndeterminate = !isDeterminate;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (CancelOnClose && _canCancel)
            {
                // This runs only when the dialog was built with canCancel true, whatever closed
                // the window.
                _cancelAction.Invoke();
            }
        }
    }
}
