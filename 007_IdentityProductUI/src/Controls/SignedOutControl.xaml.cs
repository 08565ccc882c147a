/*
 * A user control exposing a bindable CanSignIn flag, with its visuals built from the paired markup
 * loaded in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Identity.Product.UI.Controls
{
    /// <summary>
    /// Interaction logic for SignedOutControl.xaml
    /// </summary>
    public sealed partial class SignedOutControl : UserControl
    {
        #region Dependency Props
        /// <summary>
        /// Defaults to true, so sign-in stays enabled until a binding or setter clears it.
        /// </summary>
        public static readonly DependencyProperty CanSignInProperty = DependencyProperty.Register(
            "CanSignIn", typeof (bool), typeof (SignedOutControl), new PropertyMetadata(true));

        public bool CanSignIn
        {
            get { return (bool) GetValue(CanSignInProperty); }
            set { SetValue(CanSignInProperty, value); }
        }
        #endregion

        public SignedOutControl()
        {
            InitializeComponent();
        }
    }
}
