/*
 * Supports onboarding tours. CoachmarkSpotlightMarker wraps a UI element and names the tour
 * (WalkthroughModeEnum) and step (StepIndex) it belongs to. On Loaded, it registers itself with
 * the ISpotlightVm resolved from the dependency container. The spotlight can then ask the marker
 * for its bounds in a window's coordinates, or for a bitmap picture of it. The interfaces declare
 * the spotlight's operations, analytics for tour start, completion and exit, and paths of example
 * media.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using SnagitCommonDotNet.IUE.Coachmarks;
using SnagitCommonDotNet.Utilities;

namespace SnagitCommonDotNet.IUE
{
    /// <summary>The onboarding tours; the same members and order as WalkthroughModeEnum.</summary>
    public enum OnboardingEnum
    {
        /// <summary>
        /// Default is member 0, so a marker whose WalkthroughModeEnum is never set belongs to
        /// Default.
        /// </summary>
        Default,
        None,
        EnhancedScreenshots,
        QuickVideo,
        VisualDocs
    }

    public enum WorkflowStartedFrom
    {
        WelcomeWindow,
        LearningCenter
    }

    /// <summary>The onboarding window's view model: starts a tour.</summary>
    public class OnboardingWindowVm
    {
        /// <summary>
        /// The command comes from outside; this view model holds no other state.
        /// </summary>
        public OnboardingWindowVm(ICommand startTourCommand)
        {
            StartTourCommand = startTourCommand;
        }

        public ICommand StartTourCommand { get; }
    }

    /// <summary>
    /// Marks the element it wraps as the spotlight's target for a tour step. It registers itself
    /// with the spotlight (ISpotlightVm from the container) when loaded.
    /// </summary>
    public class CoachmarkSpotlightMarker : ContentControl
    {
        /// <summary>
        /// Registered without metadata, so the defaults are the types' own: OnboardingEnum.Default,
        /// step 0 and false.
        /// </summary>
        public static readonly DependencyProperty WalkthroughModeEnumProperty = DependencyProperty.Register(nameof(WalkthroughModeEnum), typeof(OnboardingEnum), typeof(CoachmarkSpotlightMarker));
        public static readonly DependencyProperty StepIndexProperty = DependencyProperty.Register(nameof(StepIndex), typeof(int), typeof(CoachmarkSpotlightMarker));
        public static readonly DependencyProperty SpotlightAsImageProperty = DependencyProperty.Register(nameof(SpotlightAsImage), typeof(bool), typeof(CoachmarkSpotlightMarker));

        public CoachmarkSpotlightMarker()
        {
            // WPF can raise Loaded again when an element is re-added to the tree, so registration
            // can happen more than once for the same marker. When there is no container or no
            // ISpotlightVm, the ?. chain makes this do nothing.
            Loaded += (s, e) => ObsaDex.DependencyInjection.Dependency.DependencyContainer?.Resolve<Interfaces.ISpotlightVm>()?.RegisterSpotlightMarker(this);
        }

        public OnboardingEnum WalkthroughModeEnum
        {
            get => (OnboardingEnum)GetValue(WalkthroughModeEnumProperty);
            set => SetValue(WalkthroughModeEnumProperty, value);
        }

        public int StepIndex
        {
            get => (int)GetValue(StepIndexProperty);
            set => SetValue(StepIndexProperty, value);
        }

        public bool SpotlightAsImage
        {
            get => (bool)GetValue(SpotlightAsImageProperty);
            set => SetValue(SpotlightAsImageProperty, value);
        }

        /// <summary>The marked element's bounds in the window's coordinates; empty when it can't be placed.</summary>
        public Rect GetRect(Window window)
        {
            // A null window, a hidden marker, or one not connected to a presentation source gives
            // Rect.Empty. PointToScreen would throw on a visual with no presentation source.
            if (window == null || !IsVisible || PresentationSource.FromVisual(this) == null)
            {
                return Rect.Empty;
            }
            // Converts through screen coordinates. For example, a marker at screen (300,200) in a
            // window whose origin is at screen (100,50) gives (200,150) at 96 DPI.
            var topLeft = window.PointFromScreen(PointToScreen(new Point(0, 0)));
            // Width and height are the unscaled ActualWidth and ActualHeight, in the same
            // device-independent units as the converted position.
            return new Rect(topLeft.X, topLeft.Y, ActualWidth, ActualHeight);
        }

        /// <summary>A picture of the marked element, for a spotlight that shows it as an image.</summary>
        public UIElement GetPlacementTargetAsImage(DPI dpi)
        {
            // The pixel size is the device-independent size times the DPI scale, rounded up, and
            // the bitmap's DPI is 96 times the scale. For example, 100×40 at ScaleX = ScaleY = 1.5
            // gives a 150×60-pixel bitmap at 144 DPI.
            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(ActualWidth * dpi.ScaleX), (int)Math.Ceiling(ActualHeight * dpi.ScaleY),
                96 * dpi.ScaleX, 96 * dpi.ScaleY, PixelFormats.Pbgra32);
            bitmap.Render(this);
            // The image keeps the element's device-independent size and ignores hit tests, so
            // mouse input goes to the elements beneath it.
            return new Image { Source = bitmap, Width = ActualWidth, Height = ActualHeight, IsHitTestVisible = false };
        }
    }
}

namespace SnagitCommonDotNet.IUE.Interfaces
{
    public interface ISpotlightVm
    {
        IntPtr ParentWindowHandle { get; }
        void RegisterSpotlightMarker(CoachmarkSpotlightMarker spotlightMarker);
        void ClearSpotlight(bool createSpotlightIfNeeded = true);
        void SpotlightForPathStep(OnboardingEnum path, int step);
        void ShowSpotlight(bool forceToShow);
        void MakeSpotlightTopmost();
        void MakeSpotlightNotTopmost();
        void CloseSpotlight();
        Window GetSpotlight();
    }

    public interface ICoachmarkAnalytics
    {
        /// <summary>
        /// snagitProcess defaults to Editor, so callers in the editor can leave it out.
        /// </summary>
        void TrackWorkflowStarted(OnboardingEnum walkthroughModeEnum, WorkflowStartedFrom workflowStartedFrom, SnagitProcess snagitProcess = SnagitProcess.Editor);
        void TrackWorkflowCompleted(OnboardingEnum walkthroughMode, WorkflowStartedFrom workflowStartedFrom);
        void TrackCustomEventExitedTour(OnboardingEnum walkthroughMode, int currentStep, bool isWorkflowComplete, SnagitProcess currentProcess, bool lostFocus, bool workflowStartedFromEditor, bool commandCameFromOtherApp = false);
    }

    public interface ICoachMarkConstants
    {
        string GetSpecialQuickVideoCaseExampleVideoPath();
        string GetSpecialQuickVideoCaseExampleVideoClonePath();
        string GetSpecialEnhancedScreenshotsCloneImagePath();
        string GetSpecialEnhancedScreenshotsExampleImagePath();
    }
}
