using SnagitCommonDotNet.Trackerbird;
using System.Windows.Media.Imaging;
using Library.WindowsSearch;
using System.Diagnostics.CodeAnalysis;

namespace Library.UI
{
    /// <summary>
    /// Represents a group of tags.
    /// </summary>
    public class TagGroupItemViewModel : CategoryItemViewModel
    {
        /// <summary>
        /// Gets a value indicating whether this category is a simple grouping category.
        /// </summary>
        public override bool IsGroup
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether creating captures tag should be added to this tag.
        /// </summary>
        public override bool ShowsResults
        {
            get { return false; }
        }

        public override string ID
        {
            // This is a fixed ID, so there is one tags group per tree, and it matches across
            // refreshes.
            get { return "Tags"; }
        }
    }

    /// <summary>
    /// Represents a single capture tag.
    /// </summary>
    public class TagItemViewModel : CategoryItemViewModel
    {
        /// <summary>
        /// Gets the tag prefix for this tag.
        /// </summary>
        public virtual TagPrefix Prefix
        {
            get { return TagPrefix.None; }
        }

        /// <summary>
        /// Gets the search criteria for this tag.
        /// </summary>
        public override ISearchCriteria SearchCriteria
        {
            // A new criteria object is built on every read from the current Prefix and Name.
            get { return new TagSearchCriteria(Prefix, Name); }
        }

        /// <summary>
        /// Gets the unique ID of this tag.
        /// </summary>
        public override string ID
        {
            // The ID is derived from Name, so renaming a tag changes its identity and forces a
            // tree rebuild in UpdateCategory.
            get { return "Tag:" + Name; }
        }

        /// <summary>
        /// Gets the icon for this tag.
        /// </summary>
        /// <remarks>
        /// Not all tags support icons, in which case this value will be null.
        /// </remarks>
        private BitmapSource _icon;
        public virtual BitmapSource Icon
        {
            get { return _icon; }
            set { SetProperty(ref _icon, value); }
        }

        /// <summary>
        /// Copies updatable values from another category (e.g. Count, Icon, etc).
        /// </summary>
        /// <param name="category">The category to copy from.</param>
        public override void CopyUpdatesFrom(CategoryItemViewModel category)
        {
            base.CopyUpdatesFrom(category);

            var tag = category as TagItemViewModel;
            if (tag != null)
            {
                // Icon is copied only from another tag, and is copied even when it is null.
                Icon = tag.Icon;
            }
        }

        public override SnagitCommonDotNet.Trackerbird.TrackerEvent TrackerEventID
        {
            get
            {
                return SnagitCommonDotNet.Trackerbird.TrackerEvent.LibraryFilterTag;
            }
        }
    }

    /// <summary>
    /// Represents a group of Websites
    /// </summary>
    public sealed class WebSiteGroupItemViewModel : CategoryItemViewModel
    {
        /// <summary>
        /// Gets a value indicating whether this category is a simple grouping category.
        /// </summary>
        public override bool IsGroup
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether creating captures tag should be added to this tag.
        /// </summary>
        public override bool ShowsResults
        {
            get { return false; }
        }

        public override string ID
        {
            // This is a fixed ID, distinct from the "Tags" group.
            get { return "WebSites"; }
        }
    }

    /// <summary>
    /// Represents a single Websites.
    /// </summary>
    public sealed class WebSiteItemViewModel : TagItemViewModel
    {
        /// <summary>
        /// Gets the tag prefix for this tag.
        /// </summary>
        public override TagPrefix Prefix
        {
            get { return TagPrefix.Web; }
        }


        /// <summary>
        /// Gets the search criteria for this Website.
        /// </summary>
        public override ISearchCriteria SearchCriteria
        {
            get { return new TagSearchCriteria(Prefix, Name); }
        }

        /// <summary>
        /// Gets the unique ID of this Website.
        /// </summary>
        public override string ID
        {
            // The "WebSite:" prefix keeps a site's ID distinct from a tag with the same name under
            // "Tag:".
            get { return "WebSite:" + Name; }
        }

        public override SnagitCommonDotNet.Trackerbird.TrackerEvent TrackerEventID
        {
            get
            {
                return SnagitCommonDotNet.Trackerbird.TrackerEvent.LibraryFilterWebsite;
            }
        }
    }
}
