/*
 * View model for the trial and purchase dialog: trial length, days remaining, whether the trial
 * can be or has been extended, and the expiry and limited-access flags. ExtendTrialButtonText is
 * computed from CanExtendTrial and IsExtendedTrial, so the setters of those two raise its change
 * notification, and only when their own value actually changed.
 */
using WPFCommonViewModel.ViewModel;
using Identity.Product.UI.Impl;
using Identity.Product.UI.Interfaces;
using NeverTranslateNS;

namespace Identity.Product.UI.ViewModel
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public sealed class PurchaseViewModel: ViewModelBase
    {
        private readonly IProductAction _callback;
        private int _trialLength;
        private int _daysRemaining;
        private bool _isExtendedTrial;
        private bool _canExtendTrial;
        private bool _enabledLimitedAccess;

        public PurchaseViewModel()
        {
        }

        /// <summary>
        /// Stores the product callback; the parameterless constructor leaves it null.
        /// </summary>
        public PurchaseViewModel(IProductAction callback) : base()
        {
            _callback = callback;
        }

        public int TrialLength
        {
            get { return _trialLength; }
            set { SetProperty(ref _trialLength, value); }
        }

        public int DaysRemaining
        {
            get { return _daysRemaining; }
            set { SetProperty(ref _daysRemaining, value); }
        }

        public string ExtendTrialButtonText
        {
            get
            {
                // There are three outcomes: extendable and not yet extended gives the request
                // text; extendable and already extended gives the extend text; not extendable
                // gives an empty string, whatever IsExtendedTrial holds.
                if (CanExtendTrial && !IsExtendedTrial)
                {
                    return IdentityProductSDK.ExtendTrialRequest;
                }
                else if (CanExtendTrial && IsExtendedTrial)
                {
                    return IdentityProductSDK.ExtendTrial;
                }

                return string.Empty;
            }
        }

        public bool IsExtendedTrial
        {
            get
            {
                return _isExtendedTrial;
            }

            set
            {
                if (SetProperty(ref _isExtendedTrial, value))
                {
                    OnPropertyChanged(nameof(ExtendTrialButtonText)); // No reason to call this fo r CanExtendTrial since CanExtendTrial is not mutable after TrialDialog creation.
                }
            }
        }

        public bool CanExtendTrial
        {
            get
            {
                return _canExtendTrial;
            }

            set
            {
                if (SetProperty(ref _canExtendTrial, value))
                {
                    // Needed because the button text reads this flag; without it, the text would
                    // stay stale until IsExtendedTrial changed.
                    OnPropertyChanged(nameof(ExtendTrialButtonText));
                }
            }
        }

        /// <summary>
        /// Unlike the other properties, this one raises no change notification.
        /// </summary>
        public bool TrialExpired { get; set; }

        public bool EnabledLimitedAccess
        {
            get { return _enabledLimitedAccess; }
            set { SetProperty(ref _enabledLimitedAccess, value); }
        }
    }
}
