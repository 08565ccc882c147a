using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using SnagitCommonDotNet.IUE.Interfaces;
using SnagitCommonDotNet.Utilities;
using Point = System.Windows.Point;

namespace SnagitCommonDotNet.IUE
{
    /// <summary>
    /// View model for the dimmed tour overlay. Holds one overlay window at a time, keeps the
    /// markers registered per tour and step, and forwards clicks, keys and activation changes to
    /// the tour as events.
    /// </summary>
    public sealed class SpotlightVm : WPFCommonViewModel.ViewModel.ViewModelBase, ISpotlightVm
    {
        #region Main Constructor
        /// <summary>
        /// These routed events are registered with ISpotlightVm as owner. The CLR events below are
        /// raised directly with this view model as sender, so nothing routes through the visual
        /// tree.
        /// </summary>
        public static readonly RoutedEvent SpotlightClickedEvent = EventManager.RegisterRoutedEvent("SpotlightClicked",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ISpotlightVm));

        public static readonly RoutedEvent SpotlightParentChangedEvent =
            EventManager.RegisterRoutedEvent("SpotlightParentChanged", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(ISpotlightVm));

        public static readonly RoutedEvent SpotlightEscapeKeyEvent
            = EventManager.RegisterRoutedEvent("SpotlightEscapeKey", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(ISpotlightVm));

        public static readonly RoutedEvent SpotlightEnterKeyEvent
            = EventManager.RegisterRoutedEvent("SpotlightEnterKey", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(ISpotlightVm));

        private readonly IParentWindowWrapper _parentWindowWrapper;
        private readonly SnagitProcess _snagitProcess;

        /// <summary>
        /// A zero handle means none is cached yet, so the getter reads the wrapper again.
        /// CloseSpotlight resets the handle to zero so the next show picks up the current parent.
        /// </summary>
        public nint ParentWindowHandle
        {
            get
            {
                if (_parentWindowHandle == IntPtr.Zero)
                {
                    _parentWindowHandle = _parentWindowWrapper.Handle;
                }
                return _parentWindowHandle;
            }
            set
            {
                _parentWindowHandle = value;
            }
        }

        public DrawingBrush SpotlightBrush
        {
            get
            {
                return _spotlightBrush;
            }
            set
            {
                SetProperty(ref _spotlightBrush, value);
            }
        }

        public event RoutedEventHandler SpotlightClicked;

        public event RoutedEventHandler SpotlightParentChanged;

        public event RoutedEventHandler SpotlightEscapeKey;

        public event RoutedEventHandler SpotlightEnterKey;

        public event EventHandler SpotlightDeactivated;

        public event EventHandler SpotlightActivated;

        /// <summary>
        /// Markers are keyed first by tour, then by step index. Each step can hold several markers,
        /// and each one cuts its own hole in the overlay.
        /// </summary>
        private readonly Dictionary<OnboardingEnum, Dictionary<int, List<CoachmarkSpotlightMarker>>>
            _spotlightMarkerDictionary
                = new Dictionary<OnboardingEnum, Dictionary<int, List<CoachmarkSpotlightMarker>>>();

        private SpotlightWindow _spotlightWindow;
        private GeometryGroup _spotlightGeometry;
        /// <summary>
        /// Guards CloseSpotlight against re-entry. Closing the window raises Closed, and Closed
        /// calls CloseSpotlight again.
        /// </summary>
        private bool _alreadyClosing;
        private DrawingBrush _spotlightBrush;
        private nint _parentWindowHandle;

        #endregion Main Constructor

        #region Main Accessible and Helper Methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentWindowWrapper"></param>
        /// <param name="utils"></param>
        public SpotlightVm(IParentWindowWrapper parentWindowWrapper, IDotNetAppUtils utils)
        {
            _parentWindowWrapper = parentWindowWrapper;
            _spotlightGeometry = new GeometryGroup();
            // A null utils or an unlisted application type throws here. Common is treated the same
            // as Capture.
            _snagitProcess = utils?.ApplicationType() switch
            {
                ApplicationType.Common => SnagitProcess.Capture,
                ApplicationType.Capture => SnagitProcess.Capture,
                ApplicationType.Editor => SnagitProcess.Editor,
                _ => throw new ArgumentOutOfRangeException(),
            };
        }

        /// <summary>
        /// Callback for when one of our system keys are pressed down.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SpotlightWindowOnKeyDown(object sender, KeyEventArgs e)
        {
            if (e == null || _spotlightWindow == null)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Return:
                    SpotlightEnterKey?.Invoke(this, e);
                    e.Handled = true;
                    break;
                case Key.Escape:
                    SpotlightEscapeKey?.Invoke(this, e);
                    e.Handled = true;
                    break;
                // Alt combinations arrive as Key.System with the real key in SystemKey. Alt+F4 is
                // reported as Escape, so the tour ends instead of only the overlay window closing.
                case Key.System:
                    // for #785859, if alt+f4 down, close onboarding.
                    if (e.SystemKey == Key.F4)
                    {
                        SpotlightEscapeKey?.Invoke(this, e);
                        e.Handled = true;
                    }
                    break;
            }
        }
        #endregion Main Accessible and Helper Methods

        #region Helper Methods

        /// <summary>
        /// Public method to register a spotlight marker with the SpotlightVm
        /// </summary>
        /// <param name="spotlightMarker">Marker to register</param>
        public void RegisterSpotlightMarker(CoachmarkSpotlightMarker spotlightMarker)
        {
            // Missing tour and step buckets are created on demand, so registration works in any
            // order.
            if (!_spotlightMarkerDictionary.ContainsKey(spotlightMarker.WalkthroughModeEnum))
            {
                _spotlightMarkerDictionary.Add(spotlightMarker.WalkthroughModeEnum,
                    new Dictionary<int, List<CoachmarkSpotlightMarker>>());
            }
            if (!_spotlightMarkerDictionary[spotlightMarker.WalkthroughModeEnum].ContainsKey(spotlightMarker.StepIndex))
            {
                _spotlightMarkerDictionary[spotlightMarker.WalkthroughModeEnum].Add(spotlightMarker.StepIndex,
                    new List<CoachmarkSpotlightMarker>());
            }

            // A marker whose non-empty Name matches an existing one in the same step replaces it,
            // so registering it again does not add a duplicate hole. Markers with an empty Name
            // are always appended.
            var spotlightMarkerIndex = _spotlightMarkerDictionary[spotlightMarker.WalkthroughModeEnum][spotlightMarker.StepIndex]
                .FindIndex(sm => sm.Name != string.Empty && sm.Name == spotlightMarker.Name);
            if (spotlightMarkerIndex >= 0)
            {
                _spotlightMarkerDictionary[spotlightMarker.WalkthroughModeEnum][spotlightMarker.StepIndex][spotlightMarkerIndex] = spotlightMarker;
            }
            else
            {
                _spotlightMarkerDictionary[spotlightMarker.WalkthroughModeEnum][spotlightMarker.StepIndex]
                    .Add(spotlightMarker);
            }
        }

        /// <summary>
        /// Sizes our spotlight window to match our parent window
        /// </summary>
        private void CreateSpotlight()
        {
            // The window is reused across calls. Only its bounds are recomputed, from the parent's
            // current pixel rectangle converted to device-independent units.
            if (_spotlightWindow == null)
            {
                //Create our spotlight if it isn't already created
                _spotlightWindow = new SpotlightWindow {DataContext = this};
                //! All subscriptions to _spotlightWindow properties or events must be unsubscribed in the close methods!
                _spotlightWindow.Closed += OnSpotlightWindowClosed;
            }
            //Get the location of the parent window
            ObsaDex.Win32.User32.GetWindowRect(ParentWindowHandle, out var parentRectangle);
            var parentRect = new Rect(parentRectangle.Left, parentRectangle.Top,
                parentRectangle.Width, parentRectangle.Height);

            var dpi = new DPI(ParentWindowHandle);
            var rectDip = dpi.FromPixels(parentRect);

            // In Capture the overlay is shrunk by 10 units on each side. For example, a 1000x800
            // parent becomes 980x780, offset by 10 to the right and down.
            if (_snagitProcess == SnagitProcess.Capture)
            {
                // This is a voodoo number that happens to work for all three IUE resolutions, at least the three that exist now (3/9/2022)
                rectDip.Inflate(-10, -10);
            }

            // A rectangle that is not well formed leaves the window at its previous bounds.
            if (rectDip.IsWellFormed())
            {
                // Only set the window size/position if the ParentHandle
                // is a WellFormed rectangle (desired size/position).
                _spotlightWindow.Top = rectDip.Top;
                _spotlightWindow.Left = rectDip.Left;
                _spotlightWindow.Width = rectDip.Width;
                _spotlightWindow.Height = rectDip.Height;
            }
        }

        /// <summary>
        /// Removes existing children of spotlight canvas and creates a new fully dark spotlight
        /// </summary>
        public void ClearSpotlight(bool createSpotlightIfNeeded = true)
        {
            //Reset our Spotlight Geometry
            _spotlightGeometry = new GeometryGroup();
            if (createSpotlightIfNeeded)
            {
                CreateSpotlight();
            }

            // remove spot light hole of the buttons and images
            if (_spotlightWindow != null)
            {
                // Remove buttons
                foreach (var button in _spotlightWindow.SpotlightCanvas.Children.OfType<Button>().ToList())
                {
                    button.Click -= OnSpotlightButtonClicked;
                    button.PreviewKeyDown -= SpotlightWindowOnKeyDown;
                    _spotlightWindow.SpotlightCanvas.Children.Remove(button);
                }
                    
                // Remove images
                foreach (var image in _spotlightWindow.SpotlightCanvas.Children.OfType<Image>().ToList())
                {
                    _spotlightWindow.SpotlightCanvas.Children.Remove(image);
                }


                //Start off with a rectangle covering the entire spotlight
                _spotlightGeometry.Children.Add(new RectangleGeometry(
                    new Rect(0, 0, _spotlightWindow.Width, _spotlightWindow.Height)));
                // In the opacity mask only the white-filled area shows the dark rectangle. The
                // group's default even-odd fill makes each added rectangle inside the full-window
                // one a see-through hole.
                SpotlightBrush = new DrawingBrush(new GeometryDrawing(Brushes.White, null, _spotlightGeometry));
                _spotlightWindow.MainRect.OpacityMask = SpotlightBrush;
            }
        }

        /// <summary>
        /// Adds a Button to the spotlight canvas that's the same size as the given element, and gives that element some highlight
        /// </summary>
        /// <param name="highlightedElement"></param>
        private void AddHighlight(CoachmarkSpotlightMarker highlightedElement)
        {
            // GetRect is called before the null check on _spotlightWindow, so it receives whatever
            // window is current, possibly null.
            var elementLocation = highlightedElement.GetRect(_spotlightWindow);

            if (_spotlightWindow == null || elementLocation.IsEmpty)
            {
                // part of a change to deal with #911218
                return;
            }

            // Needed when ClearSpotlight ran with no window, leaving the geometry empty. Without
            // the full-window rectangle a hole would be drawn as the only lit area.
            if (_spotlightGeometry.Children.Count == 0)
            {
                //Start off with a rectangle covering the entire spotlight
                _spotlightGeometry.Children.Add(new RectangleGeometry(
                    new Rect(0, 0, _spotlightWindow.Width, _spotlightWindow.Height)));
            }

            //Clear out the white rectangle we've space in our spotlight for this element
            if (highlightedElement.SpotlightAsImage)
            {
                // add the image spotlight
                var image = highlightedElement.GetPlacementTargetAsImage(new DPI(ParentWindowHandle));
                _spotlightWindow.SpotlightCanvas.Children.Add(image);
                elementLocation = highlightedElement.GetRect(_spotlightWindow);
                
                // ReSharper disable PossibleInvalidOperationException
                Canvas.SetTop(image, elementLocation.Y - highlightedElement.Padding.Top);
                Canvas.SetLeft(image, elementLocation.X - highlightedElement.Padding.Left);
                // ReSharper restore PossibleInvalidOperationException
            }
            else
            {
                // add the rectangular button spotlight
                _spotlightGeometry.Children.Add(new RectangleGeometry(elementLocation));
                SpotlightBrush = new DrawingBrush(new GeometryDrawing(Brushes.White, null, _spotlightGeometry));
                _spotlightWindow.MainRect.OpacityMask = SpotlightBrush;
            }
            // create the button that goes on top of the image/rectangle space created.
            var spotlightInteractionButton = new Button
            {
                Template = _spotlightWindow.GetInvisibleButtonTemplate()
            };

            // ! Unsubscribe from this event in ClearSpotlight() !
            spotlightInteractionButton.Click += OnSpotlightButtonClicked;
            // ! Unsubscribe from this event in ClearSpotlight() !
            spotlightInteractionButton.PreviewKeyDown += SpotlightWindowOnKeyDown;
            //Add a transparent button in that location
            _spotlightWindow.SpotlightCanvas.Children.Add(spotlightInteractionButton);
            // ReSharper disable PossibleInvalidOperationException
            Canvas.SetTop(spotlightInteractionButton, elementLocation.Y);
            Canvas.SetLeft(spotlightInteractionButton, elementLocation.X);
            // ReSharper restore PossibleInvalidOperationException
            spotlightInteractionButton.Width = elementLocation.Width;
            spotlightInteractionButton.Height = elementLocation.Height;
        }

        /// <summary>
        /// Rebuilds the spotlight with a highlight for every marker registered for the given path and step
        /// </summary>
        /// <param name="path"></param>
        /// <param name="step"></param>
        public void SpotlightForPathStep(OnboardingEnum path, int step)
        {
            // An unknown tour or step leaves the current overlay as it is rather than clearing it.
            if (!_spotlightMarkerDictionary.ContainsKey(path) || !_spotlightMarkerDictionary[path].ContainsKey(step))
            {
                return;
            }

            ClearSpotlight(true);
            foreach (var spotlightMarker in _spotlightMarkerDictionary[path][step])
            {
                AddHighlight(spotlightMarker);
            }
        }

        /// <summary>
        /// Show the spotlight
        /// </summary>
        /// <param name="forceToShow"></param>
        public void ShowSpotlight(bool forceToShow)
        {
            // With forceToShow false, a hidden parent skips showing the window, but the
            // parent-change handlers below are still attached.
            if (forceToShow || _parentWindowWrapper.IsVisible)
            {
                ParentWindowHandle = _parentWindowWrapper.Handle;
                CreateSpotlight();
                _spotlightWindow?.Show(ParentWindowHandle);

                if (_spotlightWindow != null)
                {
                    // Handlers are removed and then added again because this method runs again on
                    // every parent change. Without that each call would add one more subscription.
                    _spotlightWindow.Activated -= OnSpotlightActivated;
                    _spotlightWindow.Deactivated -= OnSpotlightWindowDeactivated;
                    _spotlightWindow.KeyDown -= SpotlightWindowOnKeyDown;

                    _spotlightWindow.Activated += OnSpotlightActivated;
                    _spotlightWindow.Deactivated += OnSpotlightWindowDeactivated;
                    _spotlightWindow.KeyDown += SpotlightWindowOnKeyDown;
                }
            }
            // Capture follows Application.Current.MainWindow. Other processes follow the parent
            // window wrapper.
            if (_snagitProcess == SnagitProcess.Capture)
            {
                Application.Current.MainWindow.Activated -= OnMainWindowChanged;
                Application.Current.MainWindow.SizeChanged -= OnMainWindowChanged;
                Application.Current.MainWindow.Activated += OnMainWindowChanged;
                Application.Current.MainWindow.SizeChanged += OnMainWindowChanged;
            }
            else
            {
                _parentWindowWrapper.WindowActivated -= OnMainWindowChanged;
                _parentWindowWrapper.WindowPositionChanged -= OnMainWindowChanged;

                _parentWindowWrapper.WindowActivated += OnMainWindowChanged;
                _parentWindowWrapper.WindowPositionChanged += OnMainWindowChanged;
            }
        }

        /// <summary>
        /// make the spotlight topmost
        /// </summary>
        public void MakeSpotlightTopmost()
        {
            if (_spotlightWindow != null)
            {
                _spotlightWindow.Topmost = true;
            }
        }
        /// <summary>
        /// make the spotlight not topmost
        /// </summary>
        public void MakeSpotlightNotTopmost()
        {
            if (_spotlightWindow != null)
            {
                _spotlightWindow.Topmost = false;
            }
        }
        /// <summary>
        /// activates the spotlight window
        /// </summary>
        public void ActivateSpotlightWindow()
        {
            _spotlightWindow?.Activate();
        }
        /// <summary>
        /// Closes the spotlight
        /// </summary>
        public void CloseSpotlight()
        {
            // The flag is cleared at the end, so a later show and close cycle works normally.
            if (_alreadyClosing)
            {
                return;
            }
            _alreadyClosing = true;
            //! All subscriptions to _spotlightWindow events must be unsubscribed.
            if (_spotlightWindow != null)
            {
                _spotlightWindow.Closed -= OnSpotlightWindowClosed;
                _spotlightWindow.Activated -= OnSpotlightActivated;
                _spotlightWindow.Deactivated -= OnSpotlightWindowDeactivated;
                _spotlightWindow.KeyDown -= SpotlightWindowOnKeyDown;
            }

            if (_snagitProcess == SnagitProcess.Capture)
            {
                Application.Current.MainWindow.Activated -= OnMainWindowChanged;
                Application.Current.MainWindow.SizeChanged -= OnMainWindowChanged;
            }
            else
            {
                _parentWindowWrapper.WindowActivated -= OnMainWindowChanged;
                _parentWindowWrapper.WindowPositionChanged -= OnMainWindowChanged;
            }
            // Passes false so clearing does not create a new window while this one is being
            // closed.
            ClearSpotlight(false);
            _spotlightWindow?.Close();
            _spotlightWindow = null;
            _parentWindowHandle = IntPtr.Zero;
            _alreadyClosing = false;
        }
        /// <summary>
        /// gets the spotlight window
        /// </summary>
        /// <returns></returns>
        public Window GetSpotlight()
        {
            return _spotlightWindow;
        }
        /// <summary>
        ///     Close the Spotlight if it is closed by outside means.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSpotlightWindowClosed(object sender, EventArgs e)
        {
            CloseSpotlight();
        }
        /// <summary>
        ///     Deactivate the coachmarks if the spotlight is deactivated forcefully by keyboard access
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSpotlightWindowDeactivated(object sender, EventArgs e)
        {
            // If the spotlight window is deactivated but keyboard access on main snags window is still working
            // then the difference is that the snags window is still active. If the snags window is not active,
            // then the keyboard access is switching to a different app/window
            if (!_parentWindowWrapper.IsApplicationActive())
            {
                SpotlightDeactivated?.Invoke(this, new RoutedEventArgs());
            }
        }
        /// <summary>
        ///     Invokes the event to be caught by ShowUI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSpotlightButtonClicked(object sender, RoutedEventArgs e)
        {
            SpotlightClicked?.Invoke(this, e);
        }

        /// <summary>
        /// Invokes the event to be caught by ShowUI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSpotlightActivated(object sender, EventArgs e)
        {
            SpotlightActivated?.Invoke(this, e);
        }

        /// <summary>
        /// Callback for when the main window activated or size changed. Update and show spotlight visual.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMainWindowChanged(object sender, EventArgs e)
        {
            ShowSpotlight(forceToShow: false);
            SpotlightParentChanged?.Invoke(this, new RoutedEventArgs());
        }
        #endregion Helper Methods
    }
}
