using System;
using Identity.Product.UI.Interfaces;
using Identity.Product.UI.Utils;
using Identity.Product.UI.ViewModel;
using Identity.Product.UI.Windows;
using Microsoft.Xaml.Behaviors;
using System.ComponentModel;
using System.Windows.Interop;
using ObsaDex.Logging;
using UI.ViewModel;

namespace Identity.Product.UI.AttachedBehaviors
{
    /// <summary>
    /// When the modal licensing window closes, this decides whether a Canceled or other outcome
    /// should become Refused.
    /// </summary>
    class WindowCloseBehavior : Behavior<IdentityWindow>
    {

        protected override void OnAttached()
        {
            base.OnAttached();
            Window.Closing += OnWindowClosing;
        }

        private IdentityWindow Window => AssociatedObject;
        
        private IdentityViewModel ViewModel => (IdentityViewModel)Window.DataContext;
        
        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            try
            {
                //Only handle the closing event if activation wants us to
                //And if the modality of our window is not set.
                if (Window.IsLoaded && ComponentDispatcher.IsThreadModal && ViewModel != null)
                {
                    if (ViewModel.PurchaseVm.TrialExpired 
                        && string.IsNullOrEmpty(ViewModel.OriginalKey) 
                        && Window.ModalResult == Outcome.Canceled)
                    {
                        Window.ModalResult = Outcome.Refused;
                    }
                    else if (!ViewModel.ProfileVm.IsTrialStarted && !ViewModel.IsUnlocked && Window.ModalResult == Outcome.Canceled)
                    {
                        // this case is hit when the user clicks the X to close the licensing window while the trial is not active
                        // if you don't have a trial and aren't licensed, you cannot use the product. Setting the ModalResult
                        // to 'Refused' will ensure that the licensing window re-appears after the trial has expired
                        Window.ModalResult = Outcome.Refused;
                    }
                    else if (!Connection.Available())
                    {
                        return;
                    }
                    else if ((!ViewModel.IsUnlocked && !ViewModel.SignedIn) || ViewModel.PurchaseVm.TrialExpired)
                    {
                        var isSubscriptionEndedView = ViewModel.CurrentViewState == LicensingUIViewStates.ViewState.SubscriptionEndedSilentlyViewState ||
                            ViewModel.CurrentViewState == LicensingUIViewStates.ViewState.SubscriptionEndedViewState;

                        // Any of these conditions keeps the current outcome; otherwise the close
                        // is recorded as Refused.
                        var keepsModalResult = (ViewModel.IsUnlocked && ViewModel.SignedIn)
                            || (!ViewModel.SignedIn && Window.ModalResult == Outcome.Closed)
                            || Window.ModalResult == Outcome.Error
                            || ViewModel.CurrentViewState == LicensingUIViewStates.ViewState.WaitingForSignInViewState
                            || (isSubscriptionEndedView && !ViewModel.PurchaseVm.TrialExpired)
                            || (ViewModel.PurchaseVm.EnabledLimitedAccess && Window.ModalResult == Outcome.Closed);

                        if (!keepsModalResult)
                        {
                            Window.ModalResult = Outcome.Refused;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and not re-thrown, so the window still closes.
                Log.Exception(ex);
            }
        }
    }
}
