/*
 * Event data for coach mark tours: step count, tour mode, whether a tour is active, and focus
 * loss.
 */
using System;

namespace SnagitCommonDotNet.IUE.Coachmarks
{
    public class CoachmarkEventArgs : EventArgs
    {
        public int TotalSteps { get; set; }
        public OnboardingEnum WalkthroughModeEnum { get; set; }
        public bool IsWorkflowActive { get; set; }
        public bool HasLostFocusDuringTour { get; set; }
    }
}
