using System;
using System.Windows;
using Identity.Product.UI.ViewModel;
using Microsoft.Xaml.Behaviors;
using ObsaDex.Logging;
using UI.ViewModel;

namespace Identity.Product.UI.AttachedBehaviors
{
    internal class CheckForLicenseOnActivatedBehavior : Behavior<Window>
    {
        private bool _hasInitiallyActivated;

        private IdentityViewModel ViewModel => (IdentityViewModel)AssociatedObject.DataContext;

        protected override void OnAttached()
        {
            AssociatedObject.Activated += AssociatedObject_Activated;
        }

        
        /// <summary>
        /// The first activation is ignored; every later activation re-checks the license, but only
        /// while the window is waiting for a license.
        /// </summary>
        private void AssociatedObject_Activated(object? sender, EventArgs e)
        {
            if (!_hasInitiallyActivated)
            {
                // skip the first time the window activates so that the user has the chance to click 'Sign in' or 'get purchase options' buttons
                _hasInitiallyActivated = true;
                return;
            }

            if (ViewModel.CurrentViewState == LicensingUIViewStates.ViewState.WaitingForLicenseViewState)
            {
                ViewModel.CheckForLicenseCommand.Execute(null);
            }
        }
    }
}
