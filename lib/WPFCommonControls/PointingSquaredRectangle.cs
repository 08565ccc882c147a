/*
 * Draws the control as one closed polygon: the body's top edge runs half the pointer's width below
 * the control's top, and a triangle rises from that edge to the top. Both dependency properties
 * mark rendering as affected, so a change makes WPF read DefiningGeometry again and draw the new
 * outline.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WPFCommonControls.CustomShapes
{
    /// <summary>
    /// A rectangle with a triangular pointer on its top edge, PointDistance from the left and
    /// PointWidth wide, as the frame of a popup that points at its target.
    /// </summary>
    public class PointingSquaredRectangle : Shape
    {
        /// <summary>
        /// 16 wide by default, which gives an 8-high pointer since its height is half its width.
        /// </summary>
        public static readonly DependencyProperty PointWidthProperty = DependencyProperty.Register(nameof(PointWidth), typeof(double),
            typeof(PointingSquaredRectangle), new FrameworkPropertyMetadata(16.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty PointDistanceProperty = DependencyProperty.Register(nameof(PointDistance), typeof(double),
            typeof(PointingSquaredRectangle), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double PointWidth
        {
            get => (double)GetValue(PointWidthProperty);
            set => SetValue(PointWidthProperty, value);
        }

        public double PointDistance
        {
            get => (double)GetValue(PointDistanceProperty);
            set => SetValue(PointDistanceProperty, value);
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                // Half the width makes a right-angled tip; with the default 16 the body starts 8
                // below the top and the tip touches y 0.
                var pointHeight = PointWidth / 2;
                var width = ActualWidth;
                var height = ActualHeight;
                var geometry = new StreamGeometry();
                using (var context = geometry.Open())
                {
                    // The figure is filled and closed, so the last point (0, height) joins back to
                    // this start down the left edge.
                    context.BeginFigure(new Point(0, pointHeight), true, true);
                    context.LineTo(new Point(PointDistance, pointHeight), true, false);
                    // The tip sits centred over its base, e.g. distance 20 and width 16 give a
                    // base from 20 to 36 with the tip at (28, 0).
                    context.LineTo(new Point(PointDistance + PointWidth / 2, 0), true, false);
                    context.LineTo(new Point(PointDistance + PointWidth, pointHeight), true, false);
                    context.LineTo(new Point(width, pointHeight), true, false);
                    context.LineTo(new Point(width, height), true, false);
                    context.LineTo(new Point(0, height), true, false);
                }
                // Frozen so the returned geometry is immutable and can be used from other threads
                // such as rendering.
                geometry.Freeze();
                return geometry;
            }
        }
    }
}
