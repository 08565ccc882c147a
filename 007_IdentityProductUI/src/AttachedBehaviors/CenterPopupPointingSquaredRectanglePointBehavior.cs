/*
 * Positions the pointer of a PointingSquaredRectangle inside a popup so that it lines up with the
 * centre of the popup's placement target. Attaching subscribes to Loaded. On Loaded the enclosing
 * Popup is found and its Opened event is hooked. Each time the popup opens, the child's offset
 * from the target and the target's width are passed to PopupPointingSquaresDistanceCalculator, and
 * the result is written to PointDistance. OnDetaching unhooks both handlers.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls.Primitives;
using WPFCommonControls.CustomShapes;
using WPFCommonControls.ExtensionMethods;

namespace Identity.Product.UI.AttachedBehaviors
{
    public class CenterPopupPointingSquaredRectanglePointBehavior : Behavior<PointingSquaredRectangle>
    {
        private Popup? _parentPopup;
        
        protected override void OnAttached()
        {
            AssociatedObject.Loaded += OnLoaded;
            base.OnAttached();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // The popup is looked up on Loaded rather than in OnAttached, because the logical
            // parent chain is not yet complete when the behavior attaches. Loaded comes again each
            // time the popup opens, so the earlier subscription is dropped first.
            if (_parentPopup != null)
            {
                _parentPopup.Opened -= OnParentPopupOpened;
            }
            _parentPopup = AssociatedObject.FindLogicalAncestor<Popup>();
            if (_parentPopup != null)
            {
                _parentPopup.Opened += OnParentPopupOpened;
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= OnLoaded;
            if (_parentPopup != null)
            {
                _parentPopup.Opened -= OnParentPopupOpened;
            }

            base.OnDetaching();
        }

        private void OnParentPopupOpened(object? sender, System.EventArgs e)
        {
            if (_parentPopup == null)
            {
                return;
            }

            // Translating the child's origin into the target's coordinates gives the popup's left
            // edge relative to the target. It is negative when the popup starts to the left of the
            // target.
            var childTopLeft = _parentPopup.Child.TranslatePoint(new Point(0, 0), _parentPopup.PlacementTarget);

            if (_parentPopup.PlacementTarget is not FrameworkElement parentPopupPlacementTargetElement)
            {
                return;
            }

            var pointHalfWidth = AssociatedObject.PointWidth / 2;
            AssociatedObject.PointDistance = PopupPointingSquaresDistanceCalculator.GetLeftPointOffsetForCenteredOnControl(childTopLeft.X,
                parentPopupPlacementTargetElement.ActualWidth, AssociatedObject.ActualWidth, pointHalfWidth);
        }
    }
}
