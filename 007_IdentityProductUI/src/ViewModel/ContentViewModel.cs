/*
 * Describes one content panel: a headline, body text with its alignment, and an optional image
 * whose visibility and corner rounding can be toggled.
 */
using System.Windows;
using System.Windows.Media;
using Identity.Product.UI.Interfaces;
using WPFCommonViewModel.ViewModel;

namespace Identity.Product.UI.ViewModel
{
    public sealed class ContentViewModel : ViewModelBase, IContent
    {
        private string _headline;

        public string Headline
        {
            get => _headline;
            set => SetProperty(ref _headline, value);
        }

        /// <summary>
        /// BodyText and Image are plain auto-properties, so unlike the other properties they do not
        /// go through SetProperty.
        /// </summary>
        public string BodyText { get; set; }

        public ImageSource Image { get; set; }

        /// <summary>
        /// Starts true, so the image is shown unless a caller turns it off.
        /// </summary>
        private bool _displayImage = true;
        public bool DisplayImage
        {
            get => _displayImage;
            set => SetProperty(ref _displayImage, value);
        }

        private bool _imageCornersAreRounded;

        public bool ImageCornersAreRounded
        {
            get => _imageCornersAreRounded;
            set => SetProperty(ref _imageCornersAreRounded, value);
        }

        /// <summary>
        /// Body text is centered unless a caller picks another alignment.
        /// </summary>
        private TextAlignment _bodyTextAlignment = TextAlignment.Center;

        public TextAlignment BodyTextAlignment
        {
            get => _bodyTextAlignment;
            set => SetProperty(ref _bodyTextAlignment, value);
        }
    }
}
