/*
 * Popup with one bindable boolean, CanSignIn, that defaults to true; the constructor loads the
 * popup's XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Identity.Product.UI.Controls
{
    public sealed partial class SignInPopup : Popup
    {
        /// <summary>
        /// Bindings and styles set this through SetValue directly, so logic added to the CanSignIn
        /// wrapper would not run for them.
        /// </summary>
        public static readonly DependencyProperty CanSignInProperty = DependencyProperty.Register(nameof(CanSignIn), typeof(bool), typeof(SignInPopup), new PropertyMetadata(true));

        public bool CanSignIn
        {
            get => (bool)GetValue(CanSignInProperty);
            set => SetValue(CanSignInProperty, value);
        }

        public SignInPopup() => InitializeComponent();
    }
}
