/*
 * Code-behind for an onboarding path button that holds its image, title, body text, enabled state,
 * disabled tooltip, popular flag, walkthrough mode and tab index as dependency properties, so
 * callers can bind or style them. Each CLR property only forwards to GetValue or SetValue. When
 * the control loads, it moves keyboard focus to PopularStartTourButton. A click on the start-tour
 * button passes the control's WalkthroughMode to the StartTourCommand of the view model in its
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SnagitCommonDotNet.IUE.Controls
{
    /// <summary>
    ///     Interaction logic for OnboardingButtonContentControl.xaml
    /// </summary>
    public partial class OnboardingButtonContentControl : UserControl
    {
        /// <summary>
        /// With the null default, no image is set until a caller supplies one.
        /// </summary>
        public static readonly DependencyProperty PathImageSourceProperty
            = DependencyProperty.Register(nameof(PathImageSource),
                typeof(ImageSource),
                typeof(OnboardingButtonContentControl), new PropertyMetadata(null));

        public static readonly DependencyProperty PathTitleTextProperty
            = DependencyProperty.Register(nameof(PathTitleText),
                typeof(string),
                typeof(OnboardingButtonContentControl), new PropertyMetadata(null));

        public static readonly DependencyProperty PathBodyTextProperty
            = DependencyProperty.Register(nameof(PathBodyText),
                typeof(string),
                typeof(OnboardingButtonContentControl), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true, so the path counts as enabled unless a caller sets it to false.
        /// </summary>
        public static readonly DependencyProperty PathIsEnabledProperty =
            DependencyProperty.Register(nameof(PathIsEnabled), typeof(bool), typeof(OnboardingButtonContentControl),
                new PropertyMetadata(true));

        /// <summary>
        /// Defaults to an empty string rather than null, so reading this property gives "" when
        /// nothing has been set.
        /// </summary>
        public static readonly DependencyProperty PathDisabledToolTipProperty =
            DependencyProperty.Register(nameof(PathDisabledToolTip), typeof(string),
                typeof(OnboardingButtonContentControl), new PropertyMetadata(""));

        public static readonly DependencyProperty IsPopularProperty =
            DependencyProperty.Register(nameof(IsPopular), typeof(bool), typeof(OnboardingButtonContentControl),
                new PropertyMetadata(false));

        /// <summary>
        /// Defaults to OnboardingEnum.None, and this value becomes the StartTourCommand parameter
        /// on click, so an unset control starts the tour with None.
        /// </summary>
        public static readonly DependencyProperty WalkthroughModeProperty =
            DependencyProperty.Register(nameof(WalkthroughMode), typeof(OnboardingEnum),
                typeof(OnboardingButtonContentControl),
                new PropertyMetadata(OnboardingEnum.None));

        public static readonly DependencyProperty ButtonTabIndexProperty =
            DependencyProperty.Register(nameof(ButtonTabIndex), typeof(int), typeof(OnboardingButtonContentControl),
                new PropertyMetadata(0));

        public OnboardingButtonContentControl()
        {
            InitializeComponent();
            // Focus can only move once the element is in a live visual tree, so it waits for
            // Loaded. That event can fire again each time the control is re-added to a tree.
            Loaded += OnboardingButtonContentControlOnLoaded;
        }

        private void OnboardingButtonContentControlOnLoaded(object sender, RoutedEventArgs e)
        {
            PopularStartTourButton.Focus();
        }

        public ImageSource PathImageSource
        {
            // WPF bindings, styles and XAML call SetValue on the dependency property directly, so
            // logic added to these wrappers would be skipped for those callers.
            get => (ImageSource) GetValue(PathImageSourceProperty);
            set => SetValue(PathImageSourceProperty, value);
        }

        public string PathTitleText
        {
            get => (string) GetValue(PathTitleTextProperty);
            set => SetValue(PathTitleTextProperty, value);
        }

        public string PathBodyText
        {
            get => (string) GetValue(PathBodyTextProperty);
            set => SetValue(PathBodyTextProperty, value);
        }

        public bool PathIsEnabled
        {
            get => (bool) GetValue(PathIsEnabledProperty);
            set => SetValue(PathIsEnabledProperty, value);
        }

        public string PathDisabledToolTip
        {
            get => (string) GetValue(PathDisabledToolTipProperty);
            set => SetValue(PathDisabledToolTipProperty, value);
        }

        public bool IsPopular
        {
            get => (bool) GetValue(IsPopularProperty);
            set => SetValue(IsPopularProperty, value);
        }

        public OnboardingEnum WalkthroughMode
        {
            get => (OnboardingEnum) GetValue(WalkthroughModeProperty);
            set => SetValue(WalkthroughModeProperty, value);
        }

        public int ButtonTabIndex
        {
            get => (int) GetValue(ButtonTabIndexProperty);
            set => SetValue(ButtonTabIndexProperty, value);
        }

        /// <summary>
        /// A null DataContext skips the command through ?., but a non-null DataContext of another
        /// type makes the cast throw InvalidCastException.
        /// </summary>
        private void StartTourButtonOnClick(object sender, RoutedEventArgs e)
        {
            ((OnboardingWindowVm) DataContext)?.StartTourCommand.Execute(WalkthroughMode);
        }
    }
}
