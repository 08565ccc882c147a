namespace SnagitCommonDotNet.Utilities.MessageBoxes
{
    public enum MessageBoxType
    {
        OldPlugin,
        NewPlugin,
        InvalidPlugin,
        NoPermissionToInstallPlugin,
        PluginUpdateError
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

    /// <summary>Shows the product's message boxes (the host supplies it).</summary>
    public interface IMessageBoxFactory
    {
        void ShowMessageBox(MessageBoxType type, bool modal = true);
        ShowMessageResult ShowContextualMessageBox(ContextualMessageBoxType type, string context);
    }
}
