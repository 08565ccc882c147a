/*
 * Maps onboarding tour events to tracker events in the Onboarding group. A tour start is routed by
 * origin, either the welcome window or the learning center, and a completion is routed by origin
 * inline. An exit while a tour is unfinished is sent as a text event with a readable summary of
 * the tour, step and starting process. Each method throws ArgumentOutOfRangeException for a tour
 * mode it has no event for, even when no tracker controller was supplied.
 */
using System;
using System.Text;
using SnagitCommonDotNet.Trackerbird;
using SnagitCommonDotNet.IUE.Interfaces;
using SnagitCommonDotNet.Utilities;

namespace SnagitCommonDotNet.IUE.Coachmarks
{
    public class CoachmarkAnalytics : ICoachmarkAnalytics
    {
        /// <summary>
        /// May be null; every call goes through ?. so tracking silently does nothing, but the mode
        /// checks still run.
        /// </summary>
        private readonly ITrackerbirdController _trackerbirdController;

        public CoachmarkAnalytics(ITrackerbirdController trackerbirdController)
        {
            _trackerbirdController = trackerbirdController;
        }

        public void TrackWorkflowStarted(OnboardingEnum walkthroughModeEnum, WorkflowStartedFrom workflowStartedFrom, SnagitProcess snagitProcess = SnagitProcess.Editor)
        {
            // Only WelcomeWindow is special-cased; every other origin is treated as the learning
            // center.
            if (workflowStartedFrom == WorkflowStartedFrom.WelcomeWindow)
            {
                TrackWorkflowStartedFromWelcome(walkthroughModeEnum, snagitProcess);
                return;
            }

            // The learning center has no case for OnboardingEnum.None, so a None start from any
            // non-welcome origin throws.
            TrackWorkflowStartedFromLearningCenter(walkthroughModeEnum);
        }

        private void TrackWorkflowStartedFromLearningCenter(OnboardingEnum walkthroughMode)
        {
            switch (walkthroughMode)
            {
                case OnboardingEnum.QuickVideo: _trackerbirdController?.TrackEventUnderGroup(TrackerGroup.Onboarding, TrackerEvent.OnboardingStartQVLearningCenter); break;
                case OnboardingEnum.EnhancedScreenshots: _trackerbirdController?.TrackEventUnderGroup(TrackerGroup.Onboarding, TrackerEvent.OnboardingStartESLearningCenter); break;
                case OnboardingEnum.VisualDocs: _trackerbirdController?.TrackEventUnderGroup(TrackerGroup.Onboarding, TrackerEvent.OnboardingStartVDLearningCenter); break;
                default: throw new ArgumentOutOfRangeException(nameof(walkthroughMode), walkthroughMode, null);
            }
        }

        private void TrackWorkflowStartedFromWelcome(OnboardingEnum walkthroughMode, SnagitProcess process)
        {
            // Any process other than Editor selects the capture-side ("Cap") event variant.
            var isEditor = process == SnagitProcess.Editor;
            switch (walkthroughMode)
            {
                // Declining the tour on the welcome window is recorded as its own event, which
                // only this path reports.
                case OnboardingEnum.None: _trackerbirdController?.TrackEventUnderGroup(TrackerGroup.Onboarding, isEditor ? TrackerEvent.OnboardingNoThanksWelcomeEdit : TrackerEvent.OnboardingNoThanksWelcomeCap); break;
                case OnboardingEnum.QuickVideo: _trackerbirdController?.TrackEventUnderGroup(TrackerGroup.Onboarding, isEditor ? TrackerEvent.OnboardingStartQVWelcomeEdit : TrackerEvent.OnboardingStartQVWelcomeCap); break;
                case OnboardingEnum.EnhancedScreenshots: _trackerbirdController?.TrackEventUnderGroup(TrackerGroup.Onboarding, isEditor ? TrackerEvent.OnboardingStartESWelcomeEdit : TrackerEvent.OnboardingStartESWelcomeCap); break;
                case OnboardingEnum.VisualDocs: _trackerbirdController?.TrackEventUnderGroup(TrackerGroup.Onboarding, isEditor ? TrackerEvent.OnboardingStartVDWelcomeEdit : TrackerEvent.OnboardingStartVDWelcomeCap); break;
                default: throw new ArgumentOutOfRangeException(nameof(walkthroughMode), walkthroughMode, null);
            }
        }

        public void TrackWorkflowCompleted(
            OnboardingEnum walkthroughMode, WorkflowStartedFrom workflowStartedFrom)
        {
            // As in TrackWorkflowStarted, any origin other than WelcomeWindow counts as the
            // learning center.
            bool startedFromWelcome = workflowStartedFrom == WorkflowStartedFrom.WelcomeWindow;
            switch (walkthroughMode)
            {
                case OnboardingEnum.QuickVideo: _trackerbirdController?.TrackEventUnderGroup(TrackerGroup.Onboarding, startedFromWelcome ? TrackerEvent.OnboardingCompletedQVWelcome : TrackerEvent.OnboardingCompletedQVLearningCenter); break;
                case OnboardingEnum.EnhancedScreenshots: _trackerbirdController?.TrackEventUnderGroup(TrackerGroup.Onboarding, startedFromWelcome ? TrackerEvent.OnboardingCompletedESWelcome : TrackerEvent.OnboardingCompletedESLearningCenter); break;
                case OnboardingEnum.VisualDocs: _trackerbirdController?.TrackEventUnderGroup(TrackerGroup.Onboarding, startedFromWelcome ? TrackerEvent.OnboardingCompletedVDWelcome : TrackerEvent.OnboardingCompletedVDLearningCenter); break;
                // A completion with OnboardingEnum.None throws, because no completion event exists
                // for it.
                default: throw new ArgumentOutOfRangeException(nameof(walkthroughMode), walkthroughMode, null);
            }
        }

        public void TrackCustomEventExitedTour(OnboardingEnum walkthroughMode, int currentStep, bool isWorkflowComplete, SnagitProcess currentProcess, bool lostFocus, bool workflowStartedFromEditor, bool commandCameFromOtherApp = false)
        {
            // No exit is reported for no tour, for a finished tour, or when the capture process is
            // the current one.
            if (walkthroughMode == OnboardingEnum.None ||
                isWorkflowComplete ||
                currentProcess == SnagitProcess.CaptureProcess)
            {
                return;
            }
            // The starting process is rebuilt from the flag, so the report names Editor or
            // CaptureProcess from where the tour began, not from where it is now.
            var startedFromProcess = workflowStartedFromEditor ? SnagitProcess.Editor : SnagitProcess.CaptureProcess;
            // Losing focus and an ordinary exit send separate event types carrying the same
            // summary text.
            if (lostFocus)
            {
                _trackerbirdController?.TrackEventUnderGroupText(TrackerGroup.Onboarding, TrackerEvent.OnboardingExitedTourFocus, CustomEventStateToStringConverter(walkthroughMode, currentStep, startedFromProcess));
                return;
            }

            _trackerbirdController?.TrackEventUnderGroupText(TrackerGroup.Onboarding, TrackerEvent.OnboardingExitedTour, CustomEventStateToStringConverter(walkthroughMode, currentStep, startedFromProcess));
        }

        /// <summary>
        /// Builds text such as "Name of Tour: Quick Video | Step Exited: 3 | Workflow Started From:
        /// CaptureProcess" for QuickVideo, step 2 and a capture start.
        /// </summary>
        private string CustomEventStateToStringConverter(OnboardingEnum walkthroughMode, int currentStepNumber, SnagitProcess startedFromProcess)
        {
            StringBuilder sb = new StringBuilder();
            if (startedFromProcess == SnagitProcess.CaptureProcess)
            {
                // Tours started from the capture process report one step higher, e.g. step 2 is
                // sent as 3; editor-started tours report the step unchanged.
                currentStepNumber = currentStepNumber + 1;
            }

            sb.Append("Name of Tour: ");
            switch (walkthroughMode)
            {
                case OnboardingEnum.QuickVideo: sb.Append("Quick Video"); break;
                case OnboardingEnum.EnhancedScreenshots: sb.Append("Enhanced Screenshots"); break;
                case OnboardingEnum.VisualDocs: sb.Append("Visual Docs"); break;
                // Unlike the tracking methods, this falls back to "Unknown" and does not throw.
                default: sb.Append("Unknown"); break;
            }
            sb.Append(" | Step Exited: ");
            sb.Append(currentStepNumber);
            sb.Append(" | Workflow Started From: ");
            // The enum member name is written as is, e.g. "Editor".
            sb.Append(startedFromProcess.ToString());
            return sb.ToString();
        }
    }
}
