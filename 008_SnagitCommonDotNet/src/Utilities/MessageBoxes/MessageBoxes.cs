namespace SnagitCommonDotNet.Utilities.MessageBoxes
{
    public enum MessageBoxType
    {
        OldPlugin,
        NewPlugin,
        InvalidPlugin,
        NoPermissionToInstallPlugin,
        PluginUpdateError,
        CannotWriteToSelectedLibraryLocation,
        ConfirmLibraryMove
    }

    /// <summary>Message boxes whose text names something, e.g. the package.</summary>
    public enum ContextualMessageBoxType
    {
        PluginNotSigned
    }

    public enum MessageBoxResponse
    {
        None,
        Yes,
        No,
        Ok,
        Cancel
    }

    public class ShowMessageResult
    {
        public MessageBoxResponse MessageBoxResponse { get; set; }
    }

    /// <summary>A click on a message box's button; Close false keeps the box open.</summary>
    public class CustomMessageBoxEventArgs : System.EventArgs
    {
        public uint ButtonId { get; set; }
        public bool Close { get; set; } = true;
    }

    /// <summary>Shows the product's message boxes (the host supplies it).</summary>
    public interface IMessageBoxFactory
    {
        ShowMessageResult ShowMessageBox(MessageBoxType type, bool modal = true);

        /// <summary>
        /// Shows the box modally; each button click calls back with the clicked button as sender.
        /// With closeBeforeCallback false the box stays open while the callback runs.
        /// </summary>
        ShowMessageResult ShowMessageBox(MessageBoxType type, System.EventHandler<CustomMessageBoxEventArgs> buttonSelected, bool closeBeforeCallback);

        ShowMessageResult ShowContextualMessageBox(ContextualMessageBoxType type, string context);
    }
}
