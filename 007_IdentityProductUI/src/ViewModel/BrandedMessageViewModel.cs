/*
 * Carries a branded message's title, body and button text alongside a product view model.
 */
using WPFCommonViewModel.ViewModel;

namespace Identity.Product.UI.ViewModel
{
    public sealed class BrandedMessageViewModel : ViewModelBase
    {
        private ProductViewModel _product;
        public ProductViewModel ProductVm
        {
            // The first read creates a ProductViewModel, and so does any read after a null
            // assignment, so reads never yield null.
            get => _product ?? (_product = new ProductViewModel());
            set => SetProperty(ref _product, value);
        }

        public string Title { get; set; }
        public string Message { get; set; }
        public string ButtonText { get; set; }
    }
}
