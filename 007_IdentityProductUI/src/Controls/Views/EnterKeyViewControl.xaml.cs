/*
 * Key-entry view that re-decides whether its unlock button is enabled each time the key text box
 * raises its validation event.
 */
using System.Windows;
using System.Windows.Controls;
using Identity.Product.UI.ViewModel;

namespace Identity.Product.UI.Controls.Views
{
    /// <summary>
    /// Interaction logic for EnterKeyViewControl.xaml
    /// </summary>
    public partial class EnterKeyViewControl : UserControl
    {
        #region Constructor
        public EnterKeyViewControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        private void KeyTextBox_KeyEntryValidation(object sender, RoutedEventArgs e)
        {
            // Both type checks must pass; otherwise the button keeps its previous enabled state.
            if (this.DataContext is IdentityViewModel identityVM &&
                e is KeyEntryValidationArgs textboxEventArgs)
            {
                // Enabled only when no validation errors were reported and CanExtendTrialNow
                // accepts the typed text with the view model's remaining days and extended-trial
                // flag.
                KeyUnlockButton.IsEnabled = (!textboxEventArgs.ValidationErrors &&
                    Helpers.CanExtendTrialNow(textboxEventArgs.CurrentText, identityVM.PurchaseVm.DaysRemaining, identityVM.PurchaseVm.IsExtendedTrial));
            }
        }

        #endregion
    }
}
