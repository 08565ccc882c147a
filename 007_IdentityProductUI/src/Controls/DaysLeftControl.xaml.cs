/*
 * Shows the remaining days as an arc and animates it when DaysLeft or TotalDays changes. Both
 * properties start at a sentinel value and share one change callback. That callback starts the
 * animation only after both have been given real values. The animation is a one-second storyboard
 * on PositionArc.Position of the DaysLeftArc element, moving it from TotalDays down to DaysLeft.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Identity.Product.UI.Controls
{
	public partial class DaysLeftControl : UserControl
	{
		#region Constructor
		public DaysLeftControl()
		{
			InitializeComponent();
		}
		#endregion
		#region Constants
		/// <summary>
		/// Sentinel meaning not yet set; as the default of both properties, it holds back the
		/// animation until each one has been assigned.
		/// </summary>
		private static int _invalidDays = -99999;
		#endregion
		#region Properties
		#region DaysLeft
		public static readonly DependencyProperty DaysLeftProperty =
		   DependencyProperty.Register("DaysLeft", typeof(int), typeof(DaysLeftControl),
										new PropertyMetadata(_invalidDays, new PropertyChangedCallback(DaysLeftValueChanged)));

		public int DaysLeft
		{
			get { return (int)GetValue(DaysLeftProperty); }
			set { SetValue(DaysLeftProperty, value); }
		}
		#endregion

		#region TotalDays
		public static readonly DependencyProperty TotalDaysProperty =
		   DependencyProperty.Register("TotalDays", typeof(int), typeof(DaysLeftControl),
										new PropertyMetadata(_invalidDays, new PropertyChangedCallback(DaysLeftValueChanged)));

		public int TotalDays
		{
			get { return (int)GetValue(TotalDaysProperty); }
			set { SetValue(TotalDaysProperty, value); }
		}
		#endregion
		#endregion
		#region Event handlers
		private static void DaysLeftValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DaysLeftControl myDaysLeftControl = d as DaysLeftControl;
			if (null != myDaysLeftControl && e.OldValue != e.NewValue)
			{
				// Whichever property is set first still leaves the other at the sentinel, so only
				// the second assignment starts the arc moving.
				if (myDaysLeftControl.TotalDays != _invalidDays && myDaysLeftControl.DaysLeft != _invalidDays)
				{
					AnimateDaysLeftArc(myDaysLeftControl);
				}
			}
		}
		#endregion

		#region Helper
		private static void AnimateDaysLeftArc(DaysLeftControl daysLeftControl)
		{
			if (null == daysLeftControl) { return; }
			// With TotalDays 30 and DaysLeft 12, Position runs from 30.0 to 12.0 over one second,
			// so the arc ends shorter than it began.
			DoubleAnimation daysRemainingAnimation = new DoubleAnimation()
			{
				From = Convert.ToDouble(daysLeftControl.TotalDays),
				To = Convert.ToDouble(daysLeftControl.DaysLeft),
				Duration = TimeSpan.FromSeconds(1)
			};
			Storyboard.SetTarget(daysRemainingAnimation, daysLeftControl.DaysLeftArc);
			Storyboard.SetTargetProperty(daysRemainingAnimation, new PropertyPath(PositionArc.PositionProperty));
			var storyboard = new Storyboard
			{
				Children = { daysRemainingAnimation }
			};
			storyboard.Begin();
		}
		#endregion
	}
}
