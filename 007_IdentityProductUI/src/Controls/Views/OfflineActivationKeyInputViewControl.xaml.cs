/*
 * Offline activation key view whose continue button is re-evaluated on every validation event from
 * the key text box.
 */
using System.Windows;
using System.Windows.Controls;
using Identity.Product.UI.ViewModel;

namespace Identity.Product.UI.Controls.Views
{
    /// <summary>
    /// Interaction logic for OfflineActivationKeyInputViewControl.xaml
    /// </summary>
    public partial class OfflineActivationKeyInputViewControl : UserControl
    {
        #region Constructor
        public OfflineActivationKeyInputViewControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Handlers

        private void KeyTextBox_KeyEntryValidation(object sender, RoutedEventArgs e)
        {
            // Nothing changes unless the DataContext is an IdentityViewModel and the args carry
            // key validation data.
            if (this.DataContext is IdentityViewModel identityVM &&
                e is KeyEntryValidationArgs textboxEventArgs)
            {
                // Continue stays disabled while the text has validation errors or
                // CanExtendTrialNow rejects the text, days remaining and extended-trial flag.
                KeyContinueButton.IsEnabled = (!textboxEventArgs.ValidationErrors &&
                    Helpers.CanExtendTrialNow(textboxEventArgs.CurrentText, identityVM.PurchaseVm.DaysRemaining, identityVM.PurchaseVm.IsExtendedTrial));
            }
        }

        #endregion

    }
}
