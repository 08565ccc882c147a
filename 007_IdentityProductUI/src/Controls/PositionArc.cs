/*
 * Shape that draws an open elliptical arc whose length is Position as a share of UpperLimit. A
 * change to either property invalidates the visual, and WPF then reads DefiningGeometry to rebuild
 * the arc. The arc runs from an end point at the matching angle round to the top of the ellipse.
 * Angles start at zero on the right and grow counter-clockwise on screen. The ellipse is inset by
 * half the stroke so that the stroke stays inside the render bounds.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using NeverTranslateNS;

namespace Identity.Product.UI.Controls
{
	public class PositionArc : Shape
	{
		#region Properties

		#region Position

		public static readonly DependencyProperty PositionProperty =
			DependencyProperty.Register(NeverTranslateClass.NeverTranslate("Position"), typeof(double), typeof(PositionArc),
										new PropertyMetadata(0.0, new PropertyChangedCallback(AnglesChanged)));

        public double Position
        {
            get { return (double)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }
        #endregion

        #region UpperLimit
        public static readonly DependencyProperty UpperLimitProperty =
            DependencyProperty.Register(NeverTranslateClass.NeverTranslate("UpperLimit"), typeof(double), typeof(PositionArc),
                                        new PropertyMetadata(0.0, new PropertyChangedCallback(AnglesChanged)));

        public double UpperLimit
		{
			get { return (double)GetValue(UpperLimitProperty); }
			set { SetValue(UpperLimitProperty, value); }
		}
        #endregion
        #endregion
        #region Event Handlers
        private static void AnglesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PositionArc myPositionArc = d as PositionArc;
			if (null != myPositionArc)
			{
				myPositionArc.InvalidateVisual();
			}
		}
		#endregion
		#region Helpers
		protected override Geometry DefiningGeometry
		{
			get { return GetArcGeometry(); }
		}

		private Geometry GetArcGeometry()
		{
			// With Position 15 and UpperLimit 30 the angle is 360*15/30+90 = 270, the bottom of
			// the ellipse; capping Position just under UpperLimit keeps a full value from landing
			// back on 90, where start and end would coincide and the arc would vanish.
			double myAngle = 360 * Math.Min(Position, UpperLimit - 0.01) / UpperLimit + 90;
			Point sweepPoint = PointAtAngle(90);
			Point endPoint = PointAtAngle(myAngle);

			Size arcSize = new Size(
				Math.Max(0, (RenderSize.Width - StrokeThickness) / 2), Math.Max(0,
				(RenderSize.Height - StrokeThickness) / 2));

			// In the 270 example the difference is exactly 180, so the small arc is chosen; past
			// half the range the large arc is needed.
			bool isLargeArc = Math.Abs(myAngle - 90) > 180;

			StreamGeometry geom = new StreamGeometry();
			using (StreamGeometryContext context = geom.Open())
			{
				context.BeginFigure(endPoint, isFilled: false, isClosed: false);
				context.ArcTo(sweepPoint, arcSize, rotationAngle: 0, isLargeArc, SweepDirection.Clockwise, isStroked: true, isSmoothJoin: false);
			}
			geom.Transform = new TranslateTransform(StrokeThickness / 2,
				 StrokeThickness / 2);

			return geom;
		}

		private Point PointAtAngle(double angle)
		{
			const double degreesToRadians = Math.PI / 180;
			double radians = angle * degreesToRadians;

			double halfWidth = (RenderSize.Width - StrokeThickness) / 2;
			double halfHeight = (RenderSize.Height - StrokeThickness) / 2;
			// Y subtracts the sine because screen y grows downward, so 90 degrees gives
			// (halfWidth, 0), the top centre.
			double x = halfWidth + halfWidth * Math.Cos(radians);
			double y = halfHeight - halfHeight * Math.Sin(radians);

			return new Point(x, y);

		}
		#endregion
	}
}
