/*
 * Reports the validation state of a key text box to the host of this control. The Error and
 * TextChanged handlers both ask WPF whether any validation errors remain. Each then raises the
 * ValidationErrors routed event with that flag in a KeyEntryValidationArgs, and TextChanged also
 * passes along the current text.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Identity.Product.UI.Controls
{
    /// <summary>
    /// Event data: ValidationErrors is true while the text box has at least one error, and
    /// CurrentText is empty when the event comes from the Error handler.
    /// </summary>
    public class KeyEntryValidationArgs : RoutedEventArgs
    {
        public KeyEntryValidationArgs(RoutedEvent @event) : base(@event) { }
        public string CurrentText { get; set; }
        public bool ValidationErrors { get; set; }
    }

    public partial class KeyEntryControl : UserControl
	{
        #region Constructor
        public KeyEntryControl()
		{
			InitializeComponent();
        }
        #endregion

        #region Routed Events
        #region ValidationErrors
        /// <summary>
        /// Direct routing means only handlers attached to this control itself receive the event; it
        /// does not bubble up to parent elements.
        /// </summary>
        public static readonly RoutedEvent ValidationErrorsEvent = EventManager.RegisterRoutedEvent("ValidationErrors", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(KeyEntryControl));

        public event RoutedEventHandler ValidationErrors
        {
            add { AddHandler(ValidationErrorsEvent, value); }
            remove { RemoveHandler(ValidationErrorsEvent, value); }
        }

        private void RaiseValidationErrorsEvent(bool bValidationErrors, string currentText = "")
        {
            KeyEntryValidationArgs routedEventArgs = new KeyEntryValidationArgs(ValidationErrorsEvent)
            {
                CurrentText = currentText,
                ValidationErrors = bValidationErrors
            };
            RaiseEvent(routedEventArgs);
        }
        #endregion
        #endregion
        #region Event Handlers
        private void KeyTextBox_Error(object sender, ValidationErrorEventArgs e)
        {
            DependencyObject d = sender as DependencyObject;
            // Querying the current error list, instead of the event's added or removed action,
            // means that removing the last error reports false.
            RaiseValidationErrorsEvent(Validation.GetErrors(d).Any());
        }

        private void KeyTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txtBox = (TextBox)sender;
            DependencyObject d = (DependencyObject)sender;
            RaiseValidationErrorsEvent(Validation.GetErrors(d).Any(), txtBox.Text);
        }
        #endregion
    }
}
