/*
 * Declares the contracts between the licensing UI and the product that hosts it. The product
 * supplies texts, button labels, account decisions, user actions and a network check, and windows
 * report how they ended through Outcome. All window types share IWindow's modal and modeless
 * display and main-thread dispatch, and IWindowFactory hands out a window for each WindowType.
 * IViewStateController picks the next ViewState from the user's profile. Only interfaces and enums
 * are declared here.
 */
using System;
using System.Threading.Tasks;
using Identity.Product.UI.Impl;
using Identity.Product.UI.ViewModel;

namespace Identity.Product.UI.Interfaces
{
    /// <summary>How a licensing window ended; Undefined until a command sets it.</summary>
    public enum Outcome
    {
        /// <summary>
        /// First member, so a new or unset Outcome reads Undefined (value 0).
        /// </summary>
        Undefined,
        Canceled,
        Closed,
        Refused,
        Error
    }

    /// <summary>Content shown by a view (headline, text, image).</summary>
    public interface IContent
    {
    }

    /// <summary>
    /// Supplies the texts of the views. The product that uses this library implements the
    /// interfaces below and hands them to the view models.
    /// </summary>
    public interface IContentProvider
    {
        IContent GetContent(ContentType contentType);
        /// <summary>
        /// Unlike GetContent, the retry view's content depends on whether the license check was
        /// opened from the File menu.
        /// </summary>
        IContent GetLicenseRetryContentVM(bool openedFromFileMenu);
    }

    public interface IButtonLabelsProvider
    {
        string StartProductFreeButtonLabel { get; }
        string SubscriptionExpiredContinueProductFreeButtonLabel { get; }
        string SubscriptionExpiredBuyButtonLabel { get; }
        string NoNetworkConnectionUseProductFreeButtonLabel { get; }
    }

    /// <summary>The product's account and licensing decisions.</summary>
    public interface IAccountControllerImpl
    {
        void SignInToAccount();
        void CancelIdentitySignIn(bool shutDownApp);
        void CheckForLicense(bool notifyOnFailure);
        void CancelCheckingForLicense();
        void WaitForLicense();
        void StartTrial();
        bool TrialReset();
        Task<bool> UnlockProductFromKeyAsync(string key);
        void SignInToRetrieveKey();
        void UnlockProductRequest(IdentityViewModel viewModel);
        void SignOutOfAccount(bool showSignIn, bool shutDownApp);
        Task RefreshLicenseAsync();
        void Activate();
        bool HandleOfflineActivation();
        void ActivateOffline(string key);
        void PurchaseOrRenew(bool renew);
    }

    public interface IProductAction
    {
        void ContinueLimitedAccess();
        void ExtendTrial();
    }

    /// <summary>What the product does when the user asks for help, links or account pages.</summary>
    public interface IUserAction
    {
        void NeedHelp();
        void LeaseExpiredNeedHelp();
        void TrialDialogContinueTrialChosen();
        void TrialDialogEnterKeyChosen();
        void Tutorial();
        void LearnWhereToFindYourSoftwareKey();
        void ShowMyAccount();
        void AskMeLater();
        void LaunchTarget(string target);
        void SubscriptionExpiredLearnMore();
        void CheckForUpdates();
        /// <summary>
        /// The only member of IUserAction that returns a value; every other member is void.
        /// </summary>
        SimpleLicenseInfo UpdateLicenseInfo();
        void AccountHelp();
        void ShowLicenseDetails();
    }

    public interface IConnection
    {
        bool Available();
    }
}

namespace Identity.Product.UI.Interfaces.Window
{
    using WPFCommonViewModel.ViewModel;

    public enum WindowType
    {
        Account,
        Identity,
        Selection
    }

    public interface IWindow
    {
        /// <summary>
        /// Native handle of the parent window, for owning a WPF window from a host that is not WPF.
        /// </summary>
        IntPtr ParentHwnd { get; set; }
        ViewModelBase ViewModel { get; set; }
        /// <summary>
        /// Read after the window closes to learn how it ended; it stays Undefined if no command set
        /// it.
        /// </summary>
        Outcome ModalResult { get; set; }
        /// <summary>
        /// Returns only a bool, so callers that need the detail read ModalResult.
        /// </summary>
        bool ShowModal();
        void ShowModeless();
        void Shutdown();
        /// <summary>
        /// Needed because WPF objects may only be touched from the thread that created them.
        /// </summary>
        void InvokeOnMainThread(Action action);
    }

    public interface IIdentity : IWindow
    {
        /// <summary>
        /// Pushes the sign-in state and profile details into the identity window in one call.
        /// </summary>
        void Update(bool signedIn, bool trialExpired, string displayName, string email, string pictureUrl);
        void UpdateTrial(int trialLength, int trialDaysLeft, bool trialIsExtended, bool trialExpired);
        void BringToFront();
    }

    public interface IAccount : IWindow
    {
    }

    public interface ISelection : IWindow
    {
        string SelectedItem { get; set; }
    }

    public interface IWindowFactory
    {
        IWindow GetWindow(WindowType type);
    }
}

namespace UI.Interfaces
{
    using UI.ViewModel.LicensingUIViewStates;

    public interface IViewStateController
    {
        /// <summary>
        /// Returns the view the licensing dialog shows next.
        /// </summary>
        ViewState NextViewBasedOnUserProfile();
    }
}

namespace UI.ViewModel.LicensingUIViewStates
{
    /// <summary>The views of the licensing dialog; None means unset.</summary>
    public enum ViewState
    {
        /// <summary>
        /// Explicit 0 makes a default ViewState read None; the other members follow in order from
        /// 1.
        /// </summary>
        None = 0,
        Unknown,
        WelcomeViewState,
        SignedInWelcomeViewState,
        WaitingForSignInViewState,
        WaitingForLicenseViewState,
        EnterKeyViewState,
        RegistrationViewState,
        ContinueTrialViewState,
        ExpiredViewState,
        OfflineActivationKeyInput,
        SubscriptionEndedViewState,
        SubscriptionEndedSilentlyViewState,
        ProfileSignedInViewState,
        ProfileSignedOutViewState,
        TrialEndedViewState,
        LicenseRetryViewState,
        LeaseExpiredViewState,
        TokenIssuerUnreachableViewState
    }
}

namespace Identity.Product.Common.Model
{
}
