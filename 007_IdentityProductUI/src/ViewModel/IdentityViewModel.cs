/*
 * Drives the identity and licensing dialog through a single view model. It holds which screen is
 * showing as a ViewState and exposes content view models, labels and commands for data binding.
 * Commands pass the user's choices to the account controller, the product callback or the
 * user-action responder, then move CurrentViewState. That setter records the first state entered
 * as InitialViewState and keeps PriorViewState for going back. It also refreshes some per-screen
 * content and raises change notifications for the properties derived from the state. Collaborators
 * are fixed at construction, and child view models and commands are created on first read and then
 * cached.
 */
using Identity.Product.Common.Model;
using Identity.Product.UI.Impl;
using Identity.Product.UI.Interfaces;
using Identity.Product.UI.Windows;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using UI.Constants;
using UI.Interfaces;
using UI.ViewModel.LicensingUIViewStates;
using WPFCommonViewModel.Command;
using WPFCommonViewModel.ViewModel;
using CommonManagedRes;
using static NeverTranslateNS.NeverTranslateClass;
using ObsaDex.Logging;

namespace Identity.Product.UI.ViewModel
{
    /// <summary>
    /// Property setters go through the base class SetProperty, which the SignedIn setter shows
    /// reports whether the value changed; CurrentViewState instead assigns its field and raises its
    /// notifications by hand.
    /// </summary>
    public sealed class IdentityViewModel : ViewModelBase
    {
        /// <summary>
        /// Hands out the per-screen content by ContentType; each content getter casts the result to
        /// ContentViewModel, so a null provider yields null content.
        /// </summary>
        private readonly IContentProvider _content;
        private readonly IButtonLabelsProvider _buttonLabelsProvider;
        /// <summary>
        /// Performs sign-in, sign-out, trial, unlock, license and activation operations;
        /// EnterUnlockKeyCommand passes it this view model.
        /// </summary>
        private readonly IAccountControllerImpl _controller;
        /// <summary>
        /// Passed to PurchaseViewModel and also called directly by ExtendTrialCommand.
        /// </summary>
        private readonly IProductAction _callback;
        /// <summary>
        /// Receives user-initiated actions such as help, tutorial, account and trial choices; also
        /// passed to ProfileViewModel.
        /// </summary>
        private readonly IUserAction _actionResponder;
        /// <summary>
        /// Consulted only after account activation, to choose the next screen from the user
        /// profile.
        /// </summary>
        private readonly IViewStateController _viewStateController;
        /// <summary>
        /// Child view models, built on first read from the injected collaborators.
        /// </summary>
        private ProductViewModel _product;
        private ProfileViewModel _profile;
        private PurchaseViewModel _purchase;
        /// <summary>
        /// Content caches; the signed-in welcome and continue-trial entries are overwritten on
        /// every read instead of being reused.
        /// </summary>
        private ContentViewModel _welcomeContentVm;
        private ContentViewModel _signedInWelcomeContentVm;
        private ContentViewModel _enterKeyContentVm;
        private ContentViewModel _registrationContentVm;
        private ContentViewModel _continueTrialContentVm;
        private ContentViewModel _expiredTrialContentVm;
        private ContentViewModel _trialEndedContentVm;
        private ContentViewModel _waitingForLicenseVm;
        private ContentViewModel _licenseRetryVm;
        private ContentViewModel _leaseExpiredVm;
        private ContentViewModel _subscriptionExpiredVm;
        private ContentViewModel _subscriptionExpiredPassiveVm;
        private ContentViewModel _offlineActivationKeyInputContentVm;
        private ContentViewModel _tokenIssuerUnreachableContentVm;
        /// <summary>
        /// Starts true so the lease-expired Try Again button is enabled until
        /// LicenseAttemptToActivateCommand is running.
        /// </summary>
        private bool _enableLeaseExpiredTryAgainButton = true;
        private bool _signedIn;
        private string _key;
        private ActivationType _activationType;
        private bool _isUnlocked;
        private bool _onlyFoundOlderKeys;
        private bool _activatedWithFoundKeyAutomatically;
        /// <summary>
        /// Starts true; ActivateWithAccount clears it only for the duration of the Activate call.
        /// </summary>
        private bool _enableTokenDialogTryAgainButton = true;
        /// <summary>
        /// Screen the dialog started on, taken from the first CurrentViewState change unless set
        /// explicitly; cancel and the file-menu check use it.
        /// </summary>
        private ViewState _initialViewState;
        private ViewState _currentViewState;
        /// <summary>
        /// The state left by the most recent change, used as the target of BackCommand.
        /// </summary>
        private ViewState _priorViewState;
        /// <summary>
        /// Command caches, each filled by the first read of its property.
        /// </summary>
        private ICommand _signInCommand;
        private ICommand _cancelSignInCommand;
        private ICommand _checkForLicenseCommand;
        private ICommand _cancelWaitForLicenseCommand;
        private ICommand _licenseRetryCommand;
        private ICommand _startTrialCommand;
        private ICommand _backCommand;
        private ICommand _needHelpCommand;
        private ICommand _leaseExpiredNeedHelpCommand;
        private ICommand _continueTrialCommand;
        private IAsyncCommand _unlockCommand;
        private ICommand _retrieveKeyCommand;
        private ICommand _enterUnlockKeyCommand;
        private ICommand _signOutCommand;
        private ICommand _signInOrSwitchAccountsCommand;
        private ICommand _tutorialCommand;
        private ICommand _findYourSoftwareKeyCommand;
        private ICommand _viewAccountCommand;
        private ICommand _licenseAttemptToActivateCommand;
        private ICommand _askMeLaterCommand;
        private ICommand _contactSupportCommand;
        private ICommand _activateCommand;
        private ICommand _offlineActivationCommand;
        private ICommand _subscriptionExpiredLearnMoreCommand;
        private ICommand _extendTrialCommand;
        private ICommand _offlineActivationContinueCommand;
        private ICommand _openLinkCommand;

        /// <summary>
        /// Chains to the main constructor with every collaborator null; commands that call
        /// collaborators through null-conditional calls then only change view state or do nothing.
        /// </summary>
        public IdentityViewModel()
            : this(null, null, null, null, null, null )
        {
        }
        /// <summary>
        /// Only stores the collaborators; nothing is built or validated here, because child view
        /// models and content are created on first read.
        /// </summary>
        public IdentityViewModel(
            IContentProvider content, 
            IButtonLabelsProvider buttonLabelsProvider, 
            IAccountControllerImpl controller, 
            IProductAction callback, 
            IUserAction actionResponder,
            IViewStateController viewStateController)
        {
            _content = content;
            _buttonLabelsProvider = buttonLabelsProvider;
            _controller = controller;
            _callback = callback;
            _actionResponder = actionResponder;
            _viewStateController = viewStateController;
        }

        public bool ShouldHideHeaderControls
        {
            get
            {
                // Header controls are hidden on the waiting-for-sign-in, signed-in welcome and
                // waiting-for-license screens; the CurrentViewState setter raises this property's
                // notification.
                return CurrentViewState == ViewState.WaitingForSignInViewState ||
                    CurrentViewState == ViewState.SignedInWelcomeViewState ||
                    CurrentViewState == ViewState.WaitingForLicenseViewState;
            }
        }

        public ProductViewModel ProductVm
        {
            // Built on first read with the account controller; assigning a value replaces it and
            // notifies.
            get { return _product ?? (_product = new ProductViewModel(_controller)); }
            set { SetProperty(ref _product, value); }
        }

        public ProfileViewModel ProfileVm
        {
            // Built on first read with the controller and the user-action responder.
            get { return _profile ?? (_profile = new ProfileViewModel(_controller, _actionResponder)); }
            set { SetProperty(ref _profile, value); }
        }

        public PurchaseViewModel PurchaseVm
        {
            // Built on first read with the product callback; its DaysRemaining, IsExtendedTrial
            // and EnabledLimitedAccess drive the trial screens and commands.
            get { return _purchase ?? (_purchase = new PurchaseViewModel(_callback)); }
            set { SetProperty(ref _purchase, value); }
        }

        public ContentViewModel WelcomeContentVm
        {
            // Cached after the first non-null fetch; while the provider returns null, ?? sees null
            // again and each read retries the fetch.
            get { return _welcomeContentVm ?? (_welcomeContentVm = (ContentViewModel)_content?.GetContent(ContentType.Welcome)); }
            set { SetProperty(ref _welcomeContentVm, value); }
        }

        public ContentViewModel SignedInWelcomeContentVm
        {
            // No ?? here, so content is fetched again on every read and any value set is replaced
            // by the next read; the CurrentViewState setter notifies this property so the view
            // re-reads it after each change.
            get { return _signedInWelcomeContentVm = (ContentViewModel)_content?.GetContent(ContentType.SignedInWelcome); }
            set { SetProperty(ref _signedInWelcomeContentVm, value); }
        }

        public ContentViewModel EnterKeyContentVm
        {
            get { return _enterKeyContentVm ?? (_enterKeyContentVm = (ContentViewModel)_content?.GetContent(ContentType.EnterKey)); }
            set { SetProperty(ref _enterKeyContentVm, value); }
        }

        public ContentViewModel RegistrationContentVm
        {
            get { return _registrationContentVm ?? (_registrationContentVm = (ContentViewModel)_content?.GetContent(ContentType.Registration)); }
            set { SetProperty(ref _registrationContentVm, value); }
        }

        public ContentViewModel ContinueTrialContentVm
        {
            get
            {
                // Fetched fresh on every read, then the headline is rebuilt from the trial days
                // left: DaysRemaining 1 picks the singular label, while 5 formats the plural label
                // with 5.
                _continueTrialContentVm = (ContentViewModel)_content?.GetContent(ContentType.ContinueTrial);
                _continueTrialContentVm.Headline = (PurchaseVm?.DaysRemaining == 1)
                    ? IdentityProductSDK.YourTrialExpiresSingularDayLabel
                    : string.Format(IdentityProductSDK.YourTrialExpiresDaysLabel ?? string.Empty, PurchaseVm.DaysRemaining);
                // The image is turned off on every read, so the continue-trial screen never shows
                // it.
                _continueTrialContentVm.DisplayImage = false;
                return _continueTrialContentVm;
            }
            set { SetProperty(ref _continueTrialContentVm, value); }
        }

        public ContentViewModel ExpiredContentVm
        {
            get
            {
                // Fetched only once, but DisplayImage is forced back to false on each read.
                if (_expiredTrialContentVm == null)
                    _expiredTrialContentVm = (ContentViewModel)_content?.GetContent(ContentType.Expired);

                _expiredTrialContentVm.DisplayImage = false;
                return _expiredTrialContentVm;
            }
            set { SetProperty(ref _expiredTrialContentVm, value); }
        }

        public ContentViewModel TrialEndedContentVm
        {
            get { return _trialEndedContentVm ?? (_trialEndedContentVm = (ContentViewModel)_content?.GetContent(ContentType.TrialEnded)); }
            set { SetProperty(ref _trialEndedContentVm, value); }
        }

        public ContentViewModel WaitingForLicenseVm
        {
            get { return _waitingForLicenseVm ?? (_waitingForLicenseVm = (ContentViewModel)_content?.GetContent(ContentType.WaitingForLicense)); }
            set { SetProperty(ref _waitingForLicenseVm, value); }
        }

        public ContentViewModel LicenseRetryVm
        {
            // The retry content depends on whether the dialog opened on the waiting-for-license
            // screen, and it is fixed by the first read; a later change to InitialViewState does
            // not refresh it.
            get { return _licenseRetryVm ?? (_licenseRetryVm = (ContentViewModel)_content?.GetLicenseRetryContentVM(_openedFromFileMenu)); }
            set { SetProperty(ref _licenseRetryVm, value); }
        }

        public ContentViewModel LeaseExpiredVm
        {
            get { return _leaseExpiredVm ?? (_leaseExpiredVm = (ContentViewModel)_content?.GetContent(ContentType.LeaseExpired)); }
            set { SetProperty(ref _leaseExpiredVm, value); }
        }

        public ContentViewModel SubscriptionExpiredVm
        {
            get { return _subscriptionExpiredVm ?? (_subscriptionExpiredVm = (ContentViewModel)_content?.GetContent(ContentType.SubscriptionExpired)); }
            set { SetProperty(ref _subscriptionExpiredVm, value); }
        }

        public ContentViewModel SubscriptionExpiredPassiveVm
        {
            get { return _subscriptionExpiredPassiveVm ?? (_subscriptionExpiredPassiveVm = (ContentViewModel)_content?.GetContent(ContentType.SubscriptionExpiredPassive)); }
            set { SetProperty(ref _subscriptionExpiredPassiveVm, value); }
        }

        public ContentViewModel OfflineActivationKeyInputContentVm
        {
            get { return _offlineActivationKeyInputContentVm ?? (_offlineActivationKeyInputContentVm = (ContentViewModel)_content?.GetContent(ContentType.OfflineActivationKeyInput)); }
            set { SetProperty(ref _offlineActivationKeyInputContentVm, value); }
        }

        public ContentViewModel TokenIssuerUnreachableContentVm
        {
            get { return _tokenIssuerUnreachableContentVm ?? (_tokenIssuerUnreachableContentVm = (ContentViewModel)_content?.GetContent(ContentType.TokenIssuerUnreachable)); }
            set { SetProperty(ref _tokenIssuerUnreachableContentVm, value); }
        }

        public string UnlockProductButtonLabel
        {
            // Inserts the product name into the unlock button text.
            get { return string.Format(IdentityProductSDK.UnlockProductButton, ProductVm.ProductName); }
        }

        public string SignInLookupSoftwareKeyLabel
        {
            // Reads as the look-up label when signed in and as the sign-in-to-look-up label
            // otherwise; the SignedIn setter raises its change.
            get { return SignedIn ? IdentityProductSDK.LookUpSoftwareKeyLabel : IdentityProductSDK.SignInToLookupSoftwareKeyButton; }
        }

        public string StartTrialButtonLabel
        {
            // Taken from the button labels provider, like the other provider-backed labels.
            get { return _buttonLabelsProvider.StartProductFreeButtonLabel; }
        }

        public string RetryCheckForLicenseBackButtonLabel
        {
            // Shows Cancel when the dialog opened on the waiting-for-license screen and Back
            // otherwise.
            get { return _openedFromFileMenu ? IdentityProductSDK.CancelLink : IdentityProductSDK.BackButton; }
        }

        public string SubscriptionExpiredContinueFreeButtonLabel
        {
            get { return _buttonLabelsProvider.SubscriptionExpiredContinueProductFreeButtonLabel; }
        }

        public string SubscriptionExpiredReviewLabel
        {
            get { return _buttonLabelsProvider.SubscriptionExpiredBuyButtonLabel; }
        }

        public string SubscriptionExpiredFooterLabel
        {
            get
            {
                // The ProductVm flag selects the watermark footer or the limited-time footer, each
                // formatted with the product name.
                return ProductVm.ShowWatermarkSubscriptionExpiredFooterLabel
                    ? string.Format(IdentityProductSDK.SubscriptionHardExpiredFooterText_Watermark, ProductVm.ProductName)
                    : string.Format(IdentityProductSDK.SubscriptionHardExpiredFooterText_LimitedTime, ProductVm.ProductName);
            }
        }

        public string SubscriptionExpiredPassiveLabel
        {
            get { return string.Format(IdentityProductSDK.CloseButton_Passive, ProductVm.ProductName); }
        }

        public string NoNetworkConnectionUseProductFreeButtonLabel
        {
            get { return _buttonLabelsProvider.NoNetworkConnectionUseProductFreeButtonLabel; }
        }

        /// <summary>
        /// True when the first state recorded in InitialViewState is the waiting-for-license
        /// screen; OpenedFromFileMenu exposes it for binding.
        /// </summary>
        private bool _openedFromFileMenu
        {
            get { return InitialViewState == ViewState.WaitingForLicenseViewState; }
        }

        public bool OpenedFromFileMenu
        {
            get { return _openedFromFileMenu; }
        }

        public string AutomaticallyActivatedProductWithKeyInfoText
        {
            get { return string.Format(IdentityProductSDK.AutomaticallyActivatedWithKeyInfoText, ProductVm.ProductName); }
        }

        public bool SignedIn
        {
            get { return _signedIn; }
            set
            {
                // The dependent label is re-announced only when SignedIn actually changes.
                if (SetProperty(ref _signedIn, value))
                    OnPropertyChanged("SignInLookupSoftwareKeyLabel");
            }
        }

        public bool HeaderTitleIsVisible
        {
            get
            {
                // The header title is hidden only on the welcome screen.
                return CurrentViewState != ViewState.WelcomeViewState;
            }
        }

        /// <summary>
        /// Text typed by the user; UnlockCommand and OfflineActivationContinueCommand read it, and
        /// UnlockCommand treats "reset" specially.
        /// </summary>
        public string Key
        {
            get { return _key; }
            set { SetProperty(ref _key, value); }
        }

        public ActivationType ActivationType { get { return _activationType; } set { SetProperty(ref _activationType, value);} }

        /// <summary>
        /// Plain auto-property: unlike its neighbours it raises no change notification.
        /// </summary>
        public string OriginalKey { get; set; }

        public bool IsUnlocked
        {
            get { return _isUnlocked; }
            set { SetProperty(ref _isUnlocked, value); }
        }

        public bool EnableLeaseExpiredTryAgainButton
        {
            get { return _enableLeaseExpiredTryAgainButton;}
            set { SetProperty(ref _enableLeaseExpiredTryAgainButton, value);}
        }


        public bool OnlyFoundOlderKeys
        {
            get { return _onlyFoundOlderKeys; }
            set { SetProperty(ref _onlyFoundOlderKeys, value); }
        }

        public bool ActivatedWithFoundKeyAutomatically
        {
            get { return _activatedWithFoundKeyAutomatically; }
            set { SetProperty(ref _activatedWithFoundKeyAutomatically, value); }
        }

        public bool EnableTokenDialogTryAgainButton
        {
            get { return _enableTokenDialogTryAgainButton; }
            set { SetProperty(ref _enableTokenDialogTryAgainButton, value); }
        }

        /// <summary>
        /// Besides the automatic capture in CurrentViewState, UnlockCommand's trial reset and
        /// SignOutCommand overwrite it directly.
        /// </summary>
        public ViewState InitialViewState
        {
            get { return _initialViewState; }
            set { SetProperty(ref _initialViewState, value); }
        }

        public ViewState CurrentViewState
        {
            get { return _currentViewState; }
            set
            {
                // Assigning the state already shown returns early, so PriorViewState is not
                // overwritten with the same state and no notifications fire.
                if (_currentViewState == value)
                    return;

                // Only the first change fills InitialViewState, and only while it still holds the
                // enum's default value.
                if (InitialViewState == default(ViewState))
                    InitialViewState = value;

                // Kept before the field changes: going from the welcome screen to
                // waiting-for-sign-in leaves PriorViewState as the welcome screen, which
                // BackCommand returns to.
                PriorViewState = _currentViewState;

                // Clearing the cached registration content makes its getter fetch fresh content on
                // the next read.
                if (value == ViewState.RegistrationViewState)
                    RegistrationContentVm = null;

                // Reading these getters also fetches their content, so entering the expired or
                // continue-trial screen refreshes that content and hides its image.
                if (value == ViewState.ExpiredViewState)
                    ExpiredContentVm.DisplayImage = false;

                if (value == ViewState.ContinueTrialViewState)
                    ContinueTrialContentVm.DisplayImage = false;

                _currentViewState = value;

                // Raised by hand because the field is assigned directly; the dependent properties
                // either derive from the state or are fetched again on each read.
                OnPropertyChanged("CurrentViewState");
                OnPropertyChanged("SignedInWelcomeContentVm");
                OnPropertyChanged("ContinueTrialContentVm");
                OnPropertyChanged(nameof(ShouldHideHeaderControls));
                OnPropertyChanged(nameof(HeaderTitleIsVisible));

                // Logs each transition, for example a move from the welcome screen to
                // waiting-for-sign-in.
                Log.Info(NeverTranslate($"--- CurrentViewState: {PriorViewState} --> {_currentViewState} ---"));

            }
        }

        public ViewState PriorViewState
        {
            get { return _priorViewState; }
            set { SetProperty(ref _priorViewState, value); }
        }

        public ICommand SignInCommand
        {
            get
            {
                // A user already signed in goes straight to the signed-in welcome screen;
                // otherwise the waiting screen is shown first and then the controller starts
                // sign-in.
                return _signInCommand ?? (_signInCommand = new DelegateCommand(_ =>
                    {
                        if (SignedIn)
                        {
                            CurrentViewState = ViewState.SignedInWelcomeViewState;
                        }
                        else
                        {
                            CurrentViewState = ViewState.WaitingForSignInViewState;
                            _controller?.SignInToAccount();
                        }
                    }
                ));
            }
        }

        public ICommand CancelSignInCommand
        {
            get
            {
                return _cancelSignInCommand ?? (_cancelSignInCommand = new DelegateCommand(_ =>
                    {
                        // Cancelling on the starting screen also asks the controller to shut the
                        // app down; from any other screen the dialog returns to the starting
                        // screen and the app keeps running.
                        if (CurrentViewState == InitialViewState)
                        {
                            _controller?.CancelIdentitySignIn(shutDownApp: true);
                        }
                        else
                        {
                            CurrentViewState = InitialViewState;
                            _controller?.CancelIdentitySignIn(shutDownApp: false);
                        }

                    }));
            }
        }

        public ICommand CheckForLicenseCommand
        {
            get
            {
                return _checkForLicenseCommand ?? (_checkForLicenseCommand = new DelegateCommand(_ =>
                    {
                        // Ignored unless the waiting-for-license screen is showing; the controller
                        // is asked to report a failed check.
                        if (CurrentViewState == ViewState.WaitingForLicenseViewState)
                        {
                            _controller?.CheckForLicense(notifyOnFailure: true);
                        }
                    }));
            }
        }

        public ICommand CancelWaitForLicenseCommand
        {
            get
            {
                return _cancelWaitForLicenseCommand ?? (_cancelWaitForLicenseCommand = new DelegateCommand(_ =>
                    {
                        _controller?.CancelCheckingForLicense();
                    }));
            }
        }

        public ICommand LicenseRetryCommand
        {
            get
            {
                return _licenseRetryCommand ?? (_licenseRetryCommand = new DelegateCommand(_ =>
                {
                    // Asks the controller to start waiting for a license again, from the retry
                    // screen.
                    _controller?.WaitForLicense();
                }));
            }
        }

        public ICommand StartTrialCommand
        {
            get
            {
                return _startTrialCommand ?? (_startTrialCommand = new DelegateCommand(_ =>
                    {
                        _controller?.StartTrial();
                    }));
            }
        }

        public ICommand BackCommand
        {
            get
            {
                return _backCommand ?? (_backCommand = new DelegateCommand(_ =>
                {
                    // Goes back one step only: PriorViewState then holds the screen just left, so
                    // two Backs in a row alternate between the same two screens.
                    CurrentViewState = PriorViewState;
                }));
            }
        }

        public ICommand NeedHelpCommand
        {
            get
            {
                return _needHelpCommand ?? (_needHelpCommand = new DelegateCommand(_ =>
                    {
                        _actionResponder?.NeedHelp();
                    }));
            }
        }

        public ICommand LeaseExpiredNeedHelpCommand
        {
            get { return _leaseExpiredNeedHelpCommand ?? (_leaseExpiredNeedHelpCommand = new DelegateCommand(_ =>
            {
                _actionResponder?.LeaseExpiredNeedHelp();
            })); }
        }

        public ICommand ContinueTrialCommand
        {
            get
            {
                return _continueTrialCommand ?? (_continueTrialCommand = new DelegateCommand(_ =>
                {
                    // The window is closed before the responder hears the continue-trial choice.
                    IdentityWindowCommands.CloseCommand.Execute(null);
                    _actionResponder?.TrialDialogContinueTrialChosen();
                }));
            }
        }

        public IAsyncCommand UnlockCommand
        {
            get
            {
                return _unlockCommand ??
                    (_unlockCommand = new AsyncCommand(async _ =>
                    {
                        // Cleared first so that an earlier success does not still show while a new
                        // attempt runs.
                        IsUnlocked = false;

                        // A key of "reset" in any letter case asks the controller to reset the
                        // trial instead of unlocking. On success it clears the key, shows the
                        // continue-trial screen and reports unlocked; on failure IsUnlocked stays
                        // false.
                        if (Key.ToLower(CultureInfo.InvariantCulture) == "reset")
                        {
                            if ((_controller != null) && _controller.TrialReset())
                            {
                                Key = string.Empty;
                                CurrentViewState = ViewState.ContinueTrialViewState;
                                // Making the continue-trial screen the starting screen changes
                                // where CancelSignInCommand returns to and clears
                                // OpenedFromFileMenu.
                                InitialViewState = CurrentViewState;
                                IsUnlocked = true;
                            }
                        }
                        else if (_controller != null)
                        {
                            // The awaited result of the key unlock becomes IsUnlocked.
                            IsUnlocked = await _controller.UnlockProductFromKeyAsync(Key);
                        }
                    }));
            }
        }

        public ICommand RetrieveKeyCommand
        {
            get
            {
                // Can execute only while no unlock is running, so the key cannot be retrieved in
                // the middle of an unlock attempt.
                return _retrieveKeyCommand ?? (_retrieveKeyCommand = new RelayCommand(() =>
                    {
                        _controller?.SignInToRetrieveKey();
                    }, () =>
                    {
                        return !UnlockCommand.Execution.IsRunning;
                    }));
            }
        }

        public ICommand EnterUnlockKeyCommand
        {
            get
            {
                return _enterUnlockKeyCommand ?? (_enterUnlockKeyCommand = new DelegateCommand(_ =>
                    {
                        // The responder hears the enter-key choice first; then the controller gets
                        // this view model for the unlock request.
                        _actionResponder?.TrialDialogEnterKeyChosen();
                        _controller?.UnlockProductRequest(this);
                    }));
            }
        }

        public ICommand SignOutCommand
        {
            get
            {
                return _signOutCommand ?? (_signOutCommand = new DelegateCommand(d=>
                    {
                        // After signing out, both the current and the starting screen become the
                        // welcome screen, so cancel and back lead there.
                        _controller?.SignOutOfAccount(true, false);
                        CurrentViewState = ViewState.WelcomeViewState;
                        InitialViewState = ViewState.WelcomeViewState;

                    }));
            }
        }

        public ICommand SignInOrSwitchAccountsCommand
        {
            get
            {
                // Signed-in users are signed out and others go through SignInCommand, so one
                // button toggles with SignedIn.
                return _signInOrSwitchAccountsCommand ?? (_signInOrSwitchAccountsCommand = new DelegateCommand(_ =>
                    {
                        (SignedIn ? SignOutCommand : SignInCommand).Execute(null);
                    }));
            }
        }

        public ICommand TutorialCommand
        {
            get
            {
                return _tutorialCommand ?? (_tutorialCommand = new DelegateCommand(_ =>
                    {
                        _actionResponder?.Tutorial();
                    }));
            }
        }

        public ICommand FindYourSoftwareKeyCommand
        {
            get
            {
                return _findYourSoftwareKeyCommand ?? (_findYourSoftwareKeyCommand = new DelegateCommand(_ =>
                    {
                        _actionResponder?.LearnWhereToFindYourSoftwareKey();
                    }));
            }
        }

        public ICommand ViewAccountCommand
        {
            get
            {
                return _viewAccountCommand ?? (_viewAccountCommand = new DelegateCommand(_ =>
                {
                    _actionResponder?.ShowMyAccount();
                }));
            }
        }

        public ICommand LicenseAttemptToActivateCommand
        {
            get
            {
                return _licenseAttemptToActivateCommand ?? (_licenseAttemptToActivateCommand = new DelegateCommand(async _ =>
                {
                    // Disables Try Again and hides the image while the license refresh is awaited,
                    // then restores both once it finishes.
                    EnableLeaseExpiredTryAgainButton = false;
                    LeaseExpiredVm.DisplayImage = false;
                    if(_controller != null)
                    {
                        await _controller.RefreshLicenseAsync();
                    }

                    EnableLeaseExpiredTryAgainButton = true;
                    LeaseExpiredVm.DisplayImage = true;
                }));
            }
        }

        public ICommand AskMeLaterCommand
        {
            get
            {
                return _askMeLaterCommand ?? (_askMeLaterCommand = new DelegateCommand(_ =>
                {
                    _actionResponder?.AskMeLater();
                    // Limited access is enabled after the responder is told and before the window
                    // closes.
                    PurchaseVm.EnabledLimitedAccess = true;
                    IdentityWindowCommands.CloseCommand.Execute(null);
                }));
            }
        }

        public ICommand ContactSupportCommand
        {
            get
            {
                return _contactSupportCommand ?? (_contactSupportCommand = new DelegateCommand(_ =>
                {
                    // Opens the license network-issue help target through the responder.
                    _actionResponder?.LaunchTarget(RedirectConstants.LicenseNetworkIssueHelp);
                }));
            }
        }

        public ICommand ActivateCommand
        {
            get { return _activateCommand ?? (_activateCommand = new DelegateCommand(ActivateWithAccount)); }
        }

        /// <summary>
        /// Disables the token dialog's Try Again button around the synchronous Activate call. It
        /// then asks the view state controller for the next screen; a result of Unknown closes the
        /// window, and any other result is shown.
        /// </summary>
        private void ActivateWithAccount(object obj)
        {
            EnableTokenDialogTryAgainButton = false;
            _controller.Activate();
            EnableTokenDialogTryAgainButton = true;
            var viewState = _viewStateController.NextViewBasedOnUserProfile();
            if (viewState == ViewState.Unknown)
            {
                IdentityWindowCommands.CloseCommand.Execute(null);
            }
            else
            {
                CurrentViewState = viewState;
            }
        }

        public ICommand OfflineActivationCommand
        {
            get { return _offlineActivationCommand ?? (_offlineActivationCommand = new DelegateCommand(HandleOfflineActivation)); }
        }

        public ICommand SubscriptionExpiredLearnMoreCommand
        {
            get { return _subscriptionExpiredLearnMoreCommand ?? (_subscriptionExpiredLearnMoreCommand = new DelegateCommand(_ =>
            {
                _actionResponder?.SubscriptionExpiredLearnMore();
            })); }
        }

        public ICommand ExtendTrialCommand
        {
            get
            {
                return _extendTrialCommand ?? (_extendTrialCommand = new DelegateCommand(unused =>
                     {
                         // An extended trial enables limited access and tells the callback to
                         // continue with it. A signed-in user asks the callback to extend the
                         // trial. Otherwise the user is sent to sign in first, the same way
                         // SignInCommand does.
                         if (PurchaseVm.IsExtendedTrial)
                         {
                             PurchaseVm.EnabledLimitedAccess = true;
                             _callback.ContinueLimitedAccess();
                         }
                         else if (SignedIn)
                         {
                             _callback?.ExtendTrial();
                         }
                         else
                         {
                             CurrentViewState = ViewState.WaitingForSignInViewState;
                             _controller?.SignInToAccount();
                         }
                     }));
            }
        }

        private void HandleOfflineActivation(object obj)
        {
            // When the controller handles offline activation itself (returns true) the screen
            // stays; otherwise the offline key input screen is shown.
            if (_controller.HandleOfflineActivation())
            {
                return;
            }

            CurrentViewState = ViewState.OfflineActivationKeyInput;
        }

        public ICommand OfflineActivationContinueCommand
        {
            get { return _offlineActivationContinueCommand ?? (_offlineActivationContinueCommand = new DelegateCommand(_ =>
            {
                // Passes the key typed on the offline key input screen to the controller.
                _controller.ActivateOffline(Key);
            })); }
        }

        /// <summary>
        /// Opens an outside link of the content text (its address is the parameter) in the
        /// default browser.
        /// </summary>
        public ICommand OpenLinkCommand
        {
            get { return _openLinkCommand ?? (_openLinkCommand = new DelegateCommand(link =>
            {
                // The command parameter must be a string or null; any other type fails the cast.
                System.Diagnostics.Process.Start((string)link);
            })); }
        }
    }
}
