/*
 * Defines the Applications group node, which has an ID but shows no results itself.
 */
namespace Library.UI
{
    public sealed class ApplicationGroupItemViewModel : CategoryItemViewModel
    {
        public override bool IsGroup => true;

        public override bool ShowsResults => false;

        public override string ID => "Applications";
    }
}
