/*
 * Holds the display name of one entry in the selection list.
 */
using Identity.Product.UI.Interfaces;
using WPFCommonViewModel.ViewModel;

namespace Identity.Product.UI.ViewModel
{
    public sealed class Item
    {
        public string Name { get; set; }
    }
}
