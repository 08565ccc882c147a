/*
 * Clips an Image to the largest circle centred in its bounds while Enabled is true. The clip is
 * recomputed on SizeChanged and whenever Enabled changes. The last clipped size is cached so that
 * an unchanged size is skipped, and -1 marks that no clip is applied.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Identity.Product.UI.AttachedBehaviors
{
    sealed class MakeImageCircularBehavior : Behavior<Image>
    {
        /// <summary>
        /// -1 can never match an ActualWidth, so the first clip after attaching or re-enabling
        /// always runs.
        /// </summary>
        private double _lastUsedWidth = -1;
        private double _lastUsedHeight = -1;

        public bool Enabled { get => (bool)GetValue(EnabledProperty); set => SetValue(EnabledProperty, value); }
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register(nameof(Enabled), typeof(bool), typeof(MakeImageCircularBehavior), new PropertyMetadata(false, OnEnabledChanged));

        protected override void OnAttached()
        {
            AssociatedObject.SizeChanged += ClipImage;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SizeChanged -= ClipImage;
        }
        
        /// <summary>
        /// Runs the same clipping path as a size change, passing no sender and no arguments.
        /// </summary>
        private static void OnEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((MakeImageCircularBehavior)sender).ClipImage(null, null);
        }

        private void ClipImage(object? sender, EventArgs? e)
        {
            if (AssociatedObject == null)
            {
                // Enabled was set before the behavior was attached; SizeChanged clips it later.
                return;
            }
            if (!Enabled)
            {
                // The clip this behavior set is removed, and resetting the cached size makes
                // re-enabling redraw it.
                if (_lastUsedWidth >= 0)
                {
                    AssociatedObject.Clip = null;
                }
                _lastUsedWidth = _lastUsedHeight = -1;
                return;
            }
        
            // When the size matches the cached values exactly, the current clip is still correct.
            if (System.Math.Abs(_lastUsedWidth - AssociatedObject.ActualWidth) < double.Epsilon && System.Math.Abs(_lastUsedHeight - AssociatedObject.ActualHeight) < double.Epsilon)
            {
                return;
            }
            _lastUsedWidth = AssociatedObject.ActualWidth; 
            _lastUsedHeight = AssociatedObject.ActualHeight;
            
            // Example: an image 200 wide and 100 high gives a diameter of 100, with left 50 and
            // top 0, so the circle is centred horizontally.
            double smallerDimension = System.Math.Min(_lastUsedWidth, _lastUsedHeight);
            double circleLeft = (_lastUsedWidth - smallerDimension) / 2;
            double circleTop = (_lastUsedHeight - smallerDimension) / 2;
            var clipCircleRect = new EllipseGeometry(new Rect(circleLeft, circleTop, smallerDimension, smallerDimension));
            AssociatedObject.Clip = clipCircleRect;
        }
    }
}
