/*
 * View model behind the account profile popup. It holds the user's identity, profile picture,
 * license summary labels and popup state, and turns clicks into calls on the account controller or
 * on the product's action callback. Update is the main entry after a session change: it sets the
 * identity fields, clears the picture so LoadProfileImage fetches it again, and passes the license
 * to UpdateLicenseInfoUi, which derives labels and visibility flags. A subscription message URL,
 * taken from the license or forced once through ShowAccountPopup, hides the regular license panel.
 * Most commands close the popup before acting, and a null collaborator makes its call a no-op.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using UI.ViewModel.LicensingUIViewStates;
using WPFCommonViewModel.ViewModel;
using CommonManagedRes;
using Identity.Product.UI.Impl;
using Identity.Product.UI.Interfaces;
using NeverTranslateNS;

namespace Identity.Product.UI.ViewModel
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public sealed class ProfileViewModel : ViewModelBase
    {
        private readonly IAccountControllerImpl _controller; // This may be null in certain cases (designer instantiation)
        /// <summary>
        /// This is the product-side callback; it is null with the parameterless constructor, so the
        /// commands and redirects that use it do nothing then.
        /// </summary>
        private readonly IUserAction _callback;
        private bool _loading;
        private string _displayName;
        private string _emailAddress;
        private ImageSource _profileImage;
        private string _profileImageUrl;
        private string _productName;
        private bool _signedIn;
        private SolidColorBrush _productColor;
        private string _accountActivationTypeLabel;
        private string _accountExpirationLabel;
        private bool _canCheckForUpdates;
        private bool _isProductUpdateAvailable;
        private bool _showLicenseInfo;
        private bool _showExpiration;
        private bool _showDetails;
        private bool _showBuyNow;
        private ICommand _signInCommand;
        private ICommand _signOutCommand;
        private ICommand _checkForUpdatesCommand;
        private ICommand _updateLicenseInfoCommand;
        private ICommand _myAccountCommand;
        private ICommand _helpCommand;
        private ICommand _buyCommand;
        private ICommand _licenseDetailsCommand;
        private bool _isPopupOpen;
        private bool _keepPopupOpen;
        /// <summary>
        /// Starts empty rather than null; the setter of SubscriptionAwarenessUrl keeps
        /// HasSubscriptionMessageToShow in step with it.
        /// </summary>
        private string _subscriptionAwarenessUrl = string.Empty;
        private bool _hasSubscriptionMessageToShow = false;
        /// <summary>
        /// One-shot override stored by ShowAccountPopup and consumed by the next
        /// UpdateLicenseInfoUi call.
        /// </summary>
        private string _forcedSubAwarenessUrl;

        public ProfileViewModel()
        {
        }

        public ProfileViewModel(IAccountControllerImpl controller, IUserAction callback)
        {
            _controller = controller;
            _callback = callback;
        }

        /// <summary>
        /// SignedIn must be set before UpdateLicenseInfoUi, which reads it to decide ShowBuyNow.
        /// When signed out, the email slot shows the sign-in prompt label instead. Clearing
        /// ProfileImage makes the next LoadProfileImage fetch the picture for the new URL, and
        /// Loading is turned off once the data is in place.
        /// </summary>
        public void Update(bool signedIn, string displayName, string email, string pictureUrl, SimpleLicenseInfo licenseInfo)
        {
            SignedIn = signedIn;
            DisplayName = displayName;
            EmailAddress = (signedIn) ? email : IdentityProductSDK.SignInLabel;
            ProfileImageUrl = pictureUrl;
            ProfileImage = null;
            Loading = false;
            UpdateLicenseInfoUi(licenseInfo);
        }

        public void LoadProfileImage()
        {
            if (ProfileImage == null) // We use a lazy load here. Only retrieve the image when it's first used.
            {
                // Signed-out users pass an empty URL, so their picture never comes from the stored
                // profile URL; the second argument names a packaged image.
                ProfileImage =
                    Helpers.GetImageFromUri(SignedIn ? ProfileImageUrl : string.Empty,
                        "pack://application:,,,/Identity-UI-Win;component/Images/user.png");
            }
        }

        /// <summary>
        /// Derives the license labels and flags from licenseInfo. A missing or invalid license
        /// hides the license section and leaves earlier labels untouched. Otherwise every
        /// visibility flag is reset first, so a previous license's expiration, details or buy
        /// button does not carry over, and then one branch per license type sets them. A type that
        /// matches no branch keeps only the reset flags and whatever labels were set before.
        /// </summary>
        public void UpdateLicenseInfoUi(SimpleLicenseInfo licenseInfo)
        {
            if (licenseInfo == null || licenseInfo.LicenseType == LicenseType.Invalid)
            {
                // We found a session, but no license. Unexpected, but hide licensing
                // information and remove the license button.
                ShowLicenseInfo = false;
                return;
            }

            ShowLicenseInfo = true;
            ShowExpiration = false;
            ShowDetails = false;
            ShowBuyNow = false;

            if (licenseInfo.LicenseType == LicenseType.Invalid)
            {
                ShowLicenseInfo = false;
                return;
            }

            // Expiration information is populated after the license is validated, so we don't
            // need to throw any additional progress indicators here. This code is shared across
            // all products, so there may be future license types that behave differently.
            // Assume subscription for future expansion.
            if (licenseInfo.LicenseType == LicenseType.Subscription)
            {
                // Business subscriptions show no expiration line; individual ones show it only
                // when a real date is present, with DateTime.MinValue meaning no date.
                if (licenseInfo.IsBusinessLicense)
                {
                    AccountActivationTypeLabel = IdentityProductSDK.BusinessSubscriptionLabel;
                }
                else
                {
                    AccountActivationTypeLabel = IdentityProductSDK.IndividualSubscriptionLabel;
                    if (licenseInfo.ExpirationDate != DateTime.MinValue) // Actual license has no expiration date, does present one
                    {
                        // The "d" format gives the current culture's short date pattern.
                        AccountExpirationLabel = string.Format(IdentityProductSDK.ExpiresLabel, licenseInfo.ExpirationDate.ToString("d")); // Short date as of Bug 46608 (was Long)
                        ShowExpiration = true;
                    }
                }
            }
            else if (licenseInfo.LicenseType == LicenseType.Perpetual)
            {
                // Perpetual licenses are the only type that turns on the details link.
                ShowDetails = true;
                if (licenseInfo.IsBusinessLicense)
                {
                    AccountActivationTypeLabel = IdentityProductSDK.MultiUserLicenseLabel;
                }
                else
                {
                    AccountActivationTypeLabel = IdentityProductSDK.SingleUserLicenseLabel;
                }

                // Perpetual information may or may not have a date, as of TS-38138 users need
                // to see their maintenance date.
                if (licenseInfo.HasMaintenance && licenseInfo.ExpirationDate != DateTime.MinValue)
                {
                    // Shown only when the license has maintenance and a date is set; this uses the
                    // maintenance label rather than the subscription one.
                    AccountExpirationLabel = string.Format(IdentityProductSDK.MaintenanceExpiresLabel, licenseInfo.ExpirationDate.ToString("d")); // Short date as of Bug 46608 (was Long)
                    ShowExpiration = true;
                }
            }
            else if (licenseInfo.LicenseType == LicenseType.Trial)
            {
                AccountActivationTypeLabel = IdentityProductSDK.TrialSubscriptionLabel;
                // Whole days from today to expiry. Partial days are truncated, and a past date
                // gives a negative count that is clamped to 0. So an expiry three days ahead reads
                // as 3 days, exactly one day ahead uses the singular label, and an expired trial
                // shows 0 with the plural label.
                var days = (licenseInfo.ExpirationDate - DateTime.Today).Days;
                days = Math.Max(days, 0);
                ShowExpiration = true;
                if (days != 1)
                {
                    AccountExpirationLabel = string.Format(IdentityProductSDK.ExpiresLabelDays, days);
                }
                else
                {
                    AccountExpirationLabel = string.Format(IdentityProductSDK.ExpiresLabelDay, days);
                }

                ShowBuyNow = SignedIn; // only show buy now button when they are signed in (signed out users have not started their trial)
            }

            // The license's message URL is applied first, and then a URL forced through
            // ShowAccountPopup replaces it once. Any non-empty result hides the license panel,
            // while the URL setter raises HasSubscriptionMessageToShow.
            SubscriptionAwarenessUrl = licenseInfo.SubscriptionWebViewUrl;

            if (!string.IsNullOrEmpty(_forcedSubAwarenessUrl))
            {
                SubscriptionAwarenessUrl = _forcedSubAwarenessUrl; // override regardless
                _forcedSubAwarenessUrl = null; // clear after single use
            }

            if (!string.IsNullOrEmpty(SubscriptionAwarenessUrl))
            {
                // we have a messge to show in the panel, so this will be the only info we show in the panel
                ShowLicenseInfo = false;
            }
        }

        /// <summary>
        /// Closes the popup before asking the callback to open the given host; without a callback,
        /// only the popup closes.
        /// </summary>
        public void LaunchRedirect(string host)
        {
            IsPopupOpen = false;

            _callback?.LaunchTarget(host);
        }

        /// <summary>
        /// Stores the URL for the next UpdateLicenseInfoUi call and then opens the popup, so the
        /// forced message appears only once the license info is refreshed; the IsPopupOpen setter
        /// also clears KeepPopupOpen.
        /// </summary>
        public void ShowAccountPopup(string forcedSubscriptionUrl)
        {
            _forcedSubAwarenessUrl = forcedSubscriptionUrl;
            IsPopupOpen = true;
        }

        public bool Loading
        {
            get { return _loading; }
            set { SetProperty(ref _loading, value); }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set { SetProperty(ref _displayName, value); }
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set { SetProperty(ref _emailAddress, value); }
        }

        public ImageSource ProfileImage
        {
            get { return _profileImage; }
            // This setter notifies without comparing values, so the reset to null in Update always
            // raises a change, even when the picture was already null.
            set
            {
                _profileImage = value;
                OnPropertyChanged(nameof(ProfileImage));
            }
        }

        public string ProfileImageUrl
        {
            get { return _profileImageUrl; }
            // The setter is private, so the URL changes only through Update.
            private set { SetProperty(ref _profileImageUrl, value); }
        }

        public bool SignedIn
        {
            get { return _signedIn; }
            set
            {
                // The early return stops CurrentViewState from being notified again when the
                // sign-in state has not changed.
                if (value == _signedIn)
                {
                    return;
                }

                SetProperty(ref _signedIn, value);
                // CurrentViewState is computed from _signedIn, so bindings to it need their own
                // notification.
                OnPropertyChanged(nameof(CurrentViewState));
            }
        }

        public string ProductName
        {
            get { return _productName; }
            set { SetProperty(ref _productName, value); }
        }

        public SolidColorBrush ProductColor
        {
            get { return _productColor; }
            set { SetProperty(ref _productColor, value); }
        }

        /// <summary>
        /// This auto-property raises no change notification, so bindings to it do not refresh when
        /// it changes.
        /// </summary>
        public bool IsTrialStarted { get; set; } // Used internally for UI logic.

        public string AccountActivationTypeLabel
        {
            get
            {
                return _accountActivationTypeLabel;
            }
            set
            {
                SetProperty(ref _accountActivationTypeLabel, value);
            }
        }

        public string AccountExpirationLabel
        {
            get { return _accountExpirationLabel; }
            set { SetProperty(ref _accountExpirationLabel, value); }
        }

        /// <summary>
        /// Only two states exist: the signed-out view when not signed in, and the signed-in view
        /// otherwise.
        /// </summary>
        public ViewState CurrentViewState
        {
            get
            {
                if (!_signedIn)
                {
                    return ViewState.ProfileSignedOutViewState;
                }

                return ViewState.ProfileSignedInViewState;
            }

            // ReSharper disable once UnusedMember.Local
            set
            {
                // The assigned value is ignored; this only raises the notification again.
                OnPropertyChanged(nameof(CurrentViewState));
            }
        }

        public bool CanCheckForUpdates
        {
            get { return _canCheckForUpdates; }
            set { SetProperty(ref _canCheckForUpdates, value); }
        }

        public bool IsProductUpdateAvailable
        {
            get { return _isProductUpdateAvailable; }
            set { SetProperty(ref _isProductUpdateAvailable, value); }
        }

        public bool ShowLicenseInfo
        {
            get { return _showLicenseInfo; }
            set { SetProperty(ref _showLicenseInfo, value); }
        }

        public bool ShowExpiration
        {
            get { return _showExpiration; }
            set { SetProperty(ref _showExpiration, value); }
        }

        public bool ShowDetails
        {
            get { return _showDetails; }
            set { SetProperty(ref _showDetails, value); }
        }

        public bool ShowBuyNow
        {
            get { return _showBuyNow; }
            set { SetProperty(ref _showBuyNow, value); }
        }

        public ICommand SignInCommand
        {
            get
            {
                return _signInCommand ?? (_signInCommand = new DelegateCommand(d =>
                {
                    // Ignored while signed in or while Loading is set, so repeated clicks during a
                    // load do not start a second sign-in.
                    if (!SignedIn && !Loading)
                    {
                        IsPopupOpen = false; // This launches a browser, close the popup. Reopen on user instruction.
                        _controller?.SignInToAccount();
                    }
                }));
            }
        }

        public ICommand SignOutCommand
        {
            get
            {
                return _signOutCommand ?? (_signOutCommand = new DelegateCommand(d =>
                {
                    // Does nothing when already signed out, so the popup stays as it is.
                    if (SignedIn)
                    {
                        IsPopupOpen = false; // This launches a browser, close the popup. Reopen on user instruction.
                        _controller?.SignOutOfAccount(true, false);
                    }
                }));
            }
        }

        public ICommand CheckForUpdatesCommand
        {
            get
            {
                return _checkForUpdatesCommand ?? (_checkForUpdatesCommand = new DelegateCommand(d =>
                {
                    IsPopupOpen = false;
                    _callback?.CheckForUpdates();
                }));
            }
        }

        public ICommand UpdateLicenseInfoCommand
        {
            get
            {
                return _updateLicenseInfoCommand ?? (_updateLicenseInfoCommand = new DelegateCommand(d =>
                {
                    // Does not close the popup; the refreshed license is applied in place. Without
                    // a callback, null is passed, which hides the license section.
                    UpdateLicenseInfoUi(_callback?.UpdateLicenseInfo());
                }));
            }
        }

        public ICommand MyAccountCommand
        {
            get
            {
                return _myAccountCommand ?? (_myAccountCommand = new DelegateCommand(d =>
                {
                    IsPopupOpen = false;
                    _callback?.ShowMyAccount();
                }));
            }
        }

        public ICommand HelpCommand
        {
            get
            {
                return _helpCommand ?? (_helpCommand = new DelegateCommand(d =>
                {
                    IsPopupOpen = false;
                    _callback?.AccountHelp();
                }));
            }
        }

        public ICommand BuyCommand
        {
            get
            {
                return _buyCommand ?? (_buyCommand = new DelegateCommand(d =>
                {
                    IsPopupOpen = false;
                    // Same controller call as BuyCommand in ProductViewModel, but this one closes
                    // the popup first.
                    _controller?.PurchaseOrRenew(false);
                }));
            }
        }

        public ICommand LicenseDetailsCommand
        {
            get
            {
                return _licenseDetailsCommand ?? (_licenseDetailsCommand = new DelegateCommand(d =>
                {
                    IsPopupOpen = false;
                    _callback?.ShowLicenseDetails();
                }));
            }
        }

        public bool IsPopupOpen
        {
            get { return _isPopupOpen; }
            set
            {
                // Any assignment through this setter, whether it opens or closes the popup, also
                // clears KeepPopupOpen.
                SetProperty(ref _isPopupOpen, value);
                KeepPopupOpen = false; // Don't keep the popup open if was opened via a mouse click.
            }
        }

        public bool KeepPopupOpen
        {
            get { return _keepPopupOpen; }
            set { SetProperty(ref _keepPopupOpen, value); }
        }

        public bool HasSubscriptionMessageToShow
        {
            get { return _hasSubscriptionMessageToShow; }
            set { SetProperty(ref _hasSubscriptionMessageToShow, value); }
        }

        public string SubscriptionAwarenessUrl
        {
            get { return _subscriptionAwarenessUrl; }
            set
            {
                SetProperty(ref _subscriptionAwarenessUrl, value);
                // The flag follows the URL: null or empty clears it, and any other value sets it.
                HasSubscriptionMessageToShow = !string.IsNullOrEmpty(value); // respond to messages to trigger msg visibility state
            }
        }
    }
}
