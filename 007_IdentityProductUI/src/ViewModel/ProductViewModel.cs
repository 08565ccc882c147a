/*
 * View model for product-level settings used across the licensing UI: the UI language, product
 * name and icon, visibility flags, the colour set and the purchase commands. Setting Language
 * applies the code to the current thread's UI culture through SetCultureLanguage, and writes the
 * previous code back if the new one cannot be resolved. The buy and renew commands are created on
 * first read and forward to the account controller; when no controller was given, they do nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media;
using WPFCommonViewModel.ViewModel;
using Identity.Product.UI.Impl;
using Identity.Product.UI.Interfaces;
using NeverTranslateNS;

namespace Identity.Product.UI.ViewModel
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public sealed class ProductViewModel : ViewModelBase
    {
        private readonly IAccountControllerImpl _controller; // This may be null in certain cases (designer instantiation)
        /// <summary>
        /// This default is only stored here and does not change the thread culture; the culture
        /// changes only through the Language setter.
        /// </summary>
        private string _language = NeverTranslateClass.NeverTranslate("ENU");
        private string _productName = string.Empty;
        private ImageSource _icon;
        /// <summary>
        /// A colour view model exists from construction, so bindings to the brushes under Colors
        /// have a target before a product assigns its own set.
        /// </summary>
        private ProductColorsViewModel _colors = new ProductColorsViewModel();
        private bool _showUninstallInformation;
        private bool _showTrialLengthOnStartTrial; // Flag for products to show the trial length on the StartTrial (licensing here, purchase there).
        private bool _showOfflineActivation;
        private bool _shouldShowSubscriptionExpiredFooter;
        private bool _showWatermarkSubscriptionExpiredFooterLabel;
        private bool _enableSignIn;
        private ICommand _buyCommand;
        private ICommand _renewSubscriptionCommand;

        // Maps three letter language codes to the culture names used by the localized resources.
        private static readonly Dictionary<string, string> LanguageCodeMapping = new Dictionary<string, string>
        {
            [NeverTranslateClass.NeverTranslate("ENU")] = NeverTranslateClass.NeverTranslate("en-US"),
            [NeverTranslateClass.NeverTranslate("DEU")] = NeverTranslateClass.NeverTranslate("de-DE"),
            [NeverTranslateClass.NeverTranslate("FRA")] = NeverTranslateClass.NeverTranslate("fr-FR"),
            [NeverTranslateClass.NeverTranslate("JPN")] = NeverTranslateClass.NeverTranslate("ja-JP"),
            [NeverTranslateClass.NeverTranslate("CHS")] = NeverTranslateClass.NeverTranslate("zh-CN"),
            [NeverTranslateClass.NeverTranslate("ESN")] = NeverTranslateClass.NeverTranslate("es-ES"),
            [NeverTranslateClass.NeverTranslate("PTB")] = NeverTranslateClass.NeverTranslate("pt-BR")
        };

        /// <summary>
        /// The parameterless constructor leaves the controller null, so both purchase commands
        /// become no-ops.
        /// </summary>
        public ProductViewModel()
        {
        }

        public ProductViewModel(IAccountControllerImpl controller)
        {
            _controller = controller;
        }

        public string Language
        {
            get { return _language; }
            set
            {
                // The old code is kept so an unusable code can be rolled back: if SetProperty
                // reports a change and SetCultureLanguage fails, the previous code is written
                // back. For example, assigning an empty string fails at once and restores the
                // prior code, such as "ENU".
                var oldValue = _language;
                if (SetProperty(ref _language, value) && !SetCultureLanguage(_language))
                {
                    SetProperty(ref _language, oldValue);
                }
            }
        }

        public string ProductName
        {
            get { return _productName; }
            set { SetProperty(ref _productName, value); }
        }

        public ImageSource Icon
        {
            get { return _icon; }
            set { SetProperty(ref _icon, value); }
        }

        public bool ShowUninstallInformation
        {
            get { return _showUninstallInformation; }
            set { SetProperty(ref _showUninstallInformation, value); }
        }

        public bool ShowTrialLengthOnStartTrial
        {
            get { return _showTrialLengthOnStartTrial; }
            set { SetProperty(ref _showTrialLengthOnStartTrial, value); }
        }

        public bool ShowOfflineActivation
        {
            get { return _showOfflineActivation; }
            set { SetProperty(ref _showOfflineActivation, value); }
        }

        public bool ShouldShowSubscriptionExpiredFooter
        {
            get { return _shouldShowSubscriptionExpiredFooter; }
            set { SetProperty(ref _shouldShowSubscriptionExpiredFooter, value); }
        }

        public bool ShowWatermarkSubscriptionExpiredFooterLabel
        {
            get { return _showWatermarkSubscriptionExpiredFooterLabel; }
            set { SetProperty(ref _showWatermarkSubscriptionExpiredFooterLabel, value); }
        }

        public bool EnableSignIn
        {
            get { return _enableSignIn; }
            set { SetProperty(ref _enableSignIn, value); }
        }

        public ICommand BuyCommand
        {
            get
            {
                // Created once and cached. It passes false to PurchaseOrRenew, while
                // RenewSubscriptionCommand passes true; the command parameter is ignored.
                return _buyCommand ?? (_buyCommand = new DelegateCommand(d =>
                {
                    _controller?.PurchaseOrRenew(false);
                }));
            }
        }

        public ICommand RenewSubscriptionCommand
        {
            get
            {
                return _renewSubscriptionCommand ?? (_renewSubscriptionCommand = new DelegateCommand(d =>
                {
                    _controller?.PurchaseOrRenew(true);
                }));
            }
        }

        /// <summary>
        /// Applies a language code to the calling thread's UI culture and reports whether it
        /// worked. The code is first matched, upper-cased, against the three-letter table, so "deu"
        /// becomes de-DE. Anything else is tried directly as a culture name, such as "it-IT". Only
        /// the current thread is affected.
        /// </summary>
        internal bool SetCultureLanguage(string languageCode)
        {
            // Null or empty codes are rejected before any culture is touched, so the thread
            // culture is left unchanged.
            if (string.IsNullOrEmpty(languageCode))
            {
                return false;
            }

            if (LanguageCodeMapping.ContainsKey(languageCode.ToUpper()))
            {
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(LanguageCodeMapping[languageCode.ToUpper()]);
                return true;
            }

            // We weren't able to translate our 3 character LAO tag into a culture.
            // Fall back to Microsoft's full culture attempt if it'll support it.
            try
            {
                // Only CultureNotFoundException is caught; any other exception from the
                // constructor reaches the caller.
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(languageCode);
            }
            catch (CultureNotFoundException)
            {
                return false;
            }

            return true;
        }

        public ProductColorsViewModel Colors
        {
            get { return _colors; }
            // The property name is passed explicitly; replacing the whole colour set raises a
            // change for Colors itself, not for the individual brushes.
            set { SetProperty(ref _colors, value, nameof(Colors)); }
        }
    }
}
