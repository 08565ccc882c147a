/*
 * Event data for coachmark workflow events: the step total and the walkthrough mode.
 */
using System;

namespace SnagitCommonDotNet.IUE.Coachmarks
{
    public class CoachMarkEventArgs : EventArgs
    {
        public int TotalSteps { get; set; }

        public WalkthroughModeEnum WalkthroughModeEnum { get; set; }
    }
}
