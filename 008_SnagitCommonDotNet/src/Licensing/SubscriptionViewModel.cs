/*
 * Exposes subscription maintenance and signed-in user details as bindable properties, each stored
 * through SetProperty. It also offers a command that opens the account page by building a redirect
 * URL from services resolved out of the global container at click time.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Input;
using System.Windows.Media;
using SnagitCommonDotNet.Localization;
using SnagitCommonDotNet.Redirect;
using SnagitCommonDotNet.ObsaDexServerEnvironment;
using ObsaDex.DependencyInjection;
using WPFCommonViewModel.Command;
using WPFCommonViewModel.ViewModel;

namespace SnagitCommonDotNet.Licensing
{
    public class SubscriptionViewModel : ViewModelBase
    {
        private string         _maintenanceIdentifier;
        private DateTime       _expirationDate;
        private string         _maintenanceInfoUrl;
        private bool           _signedIn;
        private string         _userFullName;
        private string         _userEmail;
        private ImageSource    _userAvatar;
        private bool           _maintenanceIsAutoRenewing;
        private ICommand _accountRadiatorSignInLearnMoreCommand;

        public string MaintenanceIdentifier
        {
            get => _maintenanceIdentifier;
            set => SetProperty(ref _maintenanceIdentifier, value);
        }

        public DateTime ExpirationDate
        {
            get => _expirationDate;
            set => SetProperty(ref _expirationDate, value);
        }

        public string MaintenanceInfoUrl
        {
            get => _maintenanceInfoUrl;
            set => SetProperty(ref _maintenanceInfoUrl, value);
        }

        /// <summary>
        /// Starts as an empty collection, so bindings see no items rather than null until the
        /// collection is replaced.
        /// </summary>
        private ObservableCollection<string> _licenseMaintenanceInfo = new ObservableCollection<string>();
        public ObservableCollection<string> LicenseMaintenanceInfo
        {
            get => _licenseMaintenanceInfo;
            set => SetProperty(ref _licenseMaintenanceInfo, value);
        }

        public bool SignedIn
        {
            get => _signedIn;
            set => SetProperty(ref _signedIn, value);
        }
        
        public string UserFullName
        {
            get => _userFullName;
            set => SetProperty(ref _userFullName, value);
        }
        
        public string UserEmail
        {
            get => _userEmail;
            set => SetProperty(ref _userEmail, value);
        }

        public ImageSource UserAvatar
        {
            get => _userAvatar;
            set => SetProperty(ref _userAvatar, value);
        }

        public bool MaintenanceIsAutoRenewing
        {
            get => _maintenanceIsAutoRenewing;
            set => SetProperty(ref _maintenanceIsAutoRenewing, value);
        }

        public ICommand AccountRadiatorSignInLearnMoreCommand
        {
            // Created on first access and cached; it can always execute.
            get { return _accountRadiatorSignInLearnMoreCommand ?? (_accountRadiatorSignInLearnMoreCommand = new RelayCommand(SignInLearnMorePage, () => true)); }
        }

        private static void SignInLearnMorePage()
        {
            // Each lookup returns quietly on a null container or a null result, so a click with
            // nothing registered does nothing.
            var languageProvider = Dependency.DependencyContainer?.Resolve<ISupportedLanguageProvider>();
            if (languageProvider is null)
            {
                return;
            }

            var env = Dependency.DependencyContainer?.Resolve<IServerEnvironmentManager>();
            if (env is null)
            {
                return;
            }

            // The builder turns the IdentityMyAccount target into a URI using the language
            // provider and environment manager resolved above.
            var linkBuilder = new RedirectUrl(languageProvider, env);
            var uri = linkBuilder.FromTarget(Redirects.IdentityMyAccount);
            // Only a non-null, well-formed URI reaches Process.Start, which receives its absolute
            // form.
            if (uri != null && uri.IsWellFormedOriginalString())
            {
                Process.Start(uri.AbsoluteUri);
            }
        }
    }
}
