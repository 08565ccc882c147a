using System;
using System.Windows;
using System.Windows.Controls;
using Identity.Product.UI.Impl;
using Identity.Product.UI.ViewModel;

namespace Identity.Product.UI.Controls
{
	public sealed partial class SignInControl : UserControl
    {
		#region Constructor
		public SignInControl()
        {
            InitializeComponent();

            // Only the most recently built instance is kept here; an earlier one is replaced.
            GlobalSignInControl = this;

			this.Unloaded += SignInControl_Unloaded;
		}
		#endregion
		#region Constants
		public static readonly DependencyProperty CanSignInProperty =
		   DependencyProperty.Register("CanSignIn", typeof(bool), typeof(SignInControl),
										new PropertyMetadata(true));
		#endregion
		#region Properties
		public static SignInControl GlobalSignInControl { get; set; }
		public bool CanSignIn
		{
			get { return (bool)GetValue(CanSignInProperty); }
			set { SetValue(CanSignInProperty, value); }
		}
		private ProfileViewModel ViewModel
		{
			get
			{
				if (!Dispatcher.CheckAccess())
				{
					Func<object> cb = delegate () { return DataContext; };
					return (ProfileViewModel)Dispatcher.Invoke(cb);

				}
				return (ProfileViewModel)DataContext;
			}
		}
		#endregion
		#region Public methods
		/// <summary>
		/// Puts the view model into its loading state until Update is called.
		/// </summary>
		public void BeginUpdate()
		{
			ViewModel.Loading = true;
		}

		public void Update(bool signedIn, string displayName, string email, string pictureUrl, SimpleLicenseInfo licenseInfo)
		{
			ViewModel.Update(signedIn, displayName, email, pictureUrl, licenseInfo);

			if (signedIn)
			{
				// use the view model to update image in this control as the data is bound to the view model using the data context.
				Dispatcher.BeginInvoke(new Action(ViewModel.LoadProfileImage));
			}
		}
        #endregion
        #region Helpers
		/// <summary>
		/// Clears the static reference, when it is still this control, so an unloaded control is not
		/// held or updated. Detaching the handler means a reload will not clear it again.
		/// </summary>
		private void SignInControl_Unloaded(object sender, RoutedEventArgs e)
		{
			this.Unloaded -= SignInControl_Unloaded;
			if (GlobalSignInControl == this)
			{
				GlobalSignInControl = null;
			}
		}
        #endregion
    }
}
