/*
 * Relays coachmark workflow signals to a partner process over IPC. The constructor fixes the
 * target process from this application's type, and the Send methods post numbered notifications to
 * it. The Receive methods raise the Continue and CancelWorkflow events locally with
 * CoachMarkEventArgs.
 */
using System;
using SnagitCommonDotNet.IUE.Interfaces;
using SnagitCommonDotNet.Utilities;

namespace SnagitCommonDotNet.IUE.Coachmarks
{
    public class CoachmarkInteropMessenger : ICoachmarkInteropMessenger
    {
        public static readonly System.Windows.RoutedEvent ContinueEvent = System.Windows.EventManager.RegisterRoutedEvent(nameof(Continue), System.Windows.RoutingStrategy.Bubble, typeof( EventHandler), typeof( CoachmarkInteropMessenger ) );

        public static readonly System.Windows.RoutedEvent CancelWorkflowEvent = System.Windows.EventManager.RegisterRoutedEvent(nameof(CancelWorkflow), System.Windows.RoutingStrategy.Bubble, typeof( EventHandler), typeof( CoachmarkInteropMessenger ) );

        private readonly IIPCNotifyController _ipcController;
        private readonly SnagitProcess _snagitProcessToNotify;

        public CoachmarkInteropMessenger(IDotNetAppUtils utils, IIPCNotifyController controller)
        {
            // Common and Capture target the Editor, and Editor targets Capture. A null utils
            // yields null through the conditional access and, like any unlisted type, throws
            // ArgumentOutOfRangeException.
            _snagitProcessToNotify = utils?.ApplicationType() switch
            {
                ApplicationType.Common => SnagitProcess.Editor,
                ApplicationType.Editor => SnagitProcess.Capture,
                ApplicationType.Capture => SnagitProcess.Editor,
                _ => throw new ArgumentOutOfRangeException()
            };

            _ipcController = controller;
        }
        
        public void StartOtherAppIfNotRunning()
        {
            // Sends 0 as the value; with a null controller, this and every other send do nothing.
            _ipcController?.SendIPCNotify(_snagitProcessToNotify, IPCNotifyWhich.ipcStartCoachMarkWorkflow, 0, new SendIPCNotifyParameters{StartProcessIfNotRunning = true});
        }
        public void SendContinueWorkflow(WalkthroughModeEnum workflowEnum)
        {
            SendIPCSignal(IPCNotifyWhich.ipcContinueCoachMarkWorkflow, workflowEnum);
        }

        public event EventHandler Continue;
        public void ReceiveContinueCoachMarkWorkflow(WalkthroughModeEnum workflowEnum)
        {
            // Handlers receive CoachMarkEventArgs despite the plain EventHandler signature, so
            // they must cast to read the mode; TotalSteps stays 0.
            Continue?.Invoke(this, new CoachMarkEventArgs{WalkthroughModeEnum = workflowEnum});
        }

        public void SendEndWorkflow()
        {
            // Sends None, which goes over as the integer 1.
            SendIPCSignal(IPCNotifyWhich.ipcEndCoachMarkWorkflow, WalkthroughModeEnum.None);
        }

        public event EventHandler CancelWorkflow;
        public void ReceiveEndWorkflow()
        {
            // The args keep their defaults: TotalSteps 0 and mode Default.
            CancelWorkflow?.Invoke(this, new CoachMarkEventArgs());
        }

        private void SendIPCSignal(IPCNotifyWhich methodToCall, WalkthroughModeEnum workflowEnum)
        {
            // The mode travels as its integer value, e.g. QuickVideo as 3, and the target process
            // is started if it isn't running.
            _ipcController?.SendIPCNotify(_snagitProcessToNotify, methodToCall, (int)workflowEnum, new SendIPCNotifyParameters{StartProcessIfNotRunning = true});
        }
    }
}
