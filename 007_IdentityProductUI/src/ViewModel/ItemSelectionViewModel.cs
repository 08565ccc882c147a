/*
 * Backs a screen where the user picks from a list of items, with a product-specific prompt and a
 * help command. The caller fills Items. ProductVm defaults to a ProductViewModel built without a
 * controller, and help requests go to the user-action responder.
 */
using Identity.Product.UI.Interfaces;
using System.Collections.ObjectModel;
using Identity.Product.UI.Impl;
using System.Windows.Input;
using WPFCommonViewModel.ViewModel;
using CommonManagedRes;

namespace Identity.Product.UI.ViewModel
{
    public sealed class ItemSelectionViewModel : ViewModelBase
    {
        private readonly IUserAction _actionResponder;
        private ProductViewModel _product;
        private ICommand _needHelpCommand;

        /// <summary>
        /// Created once and never replaced, so callers add and remove entries and the view follows
        /// through the collection's change notifications.
        /// </summary>
        public ObservableCollection<Item> Items { get; } = new ObservableCollection<Item>();

        public ItemSelectionViewModel(IUserAction actionResponder)
        {
            _actionResponder = actionResponder;
        }

        public string SelectKeysFromListLabel
        {
            // Formats the product name into the prompt text for the key list.
            get { return string.Format(IdentityProductSDK.SelectSoftwareKeyFromListLabel, ProductVm.ProductName); }
        }

        public ProductViewModel ProductVm
        {
            get { return _product ?? (_product = new ProductViewModel()); }
            set { SetProperty(ref _product, value); }
        }

        /// <summary>
        /// Always true, so the header title is shown on this screen.
        /// </summary>
        public bool HeaderTitleIsVisible { get { return true; } }

        public ICommand NeedHelpCommand
        {
            get
            {
                return _needHelpCommand ?? (_needHelpCommand = new DelegateCommand(_ =>
                {
                    // Skipped silently when the view model was given no responder.
                    _actionResponder?.NeedHelp();
                }));
            }
        }
    }
}
