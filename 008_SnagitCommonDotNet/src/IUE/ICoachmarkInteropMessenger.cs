/*
 * Walkthrough modes and the contract for sending and receiving coachmark workflow signals.
 */
namespace SnagitCommonDotNet.IUE
{
    /// <summary>
    /// Values cross processes as integers from 0 (Default) to 4, so reordering members changes what
    /// the other side receives.
    /// </summary>
    public enum WalkthroughModeEnum
    {
        Default,
        None,
        EnhancedScreenshots,
        QuickVideo,
        VisualDocs
    }
}

namespace SnagitCommonDotNet.IUE.Interfaces
{
    public interface ICoachmarkInteropMessenger
    {
        void SendContinueWorkflow(WalkthroughModeEnum workflowEnum);
        void ReceiveContinueCoachMarkWorkflow(WalkthroughModeEnum workflowEnum);

        void SendEndWorkflow();
        void ReceiveEndWorkflow();

        void StartOtherAppIfNotRunning();
    }
}
