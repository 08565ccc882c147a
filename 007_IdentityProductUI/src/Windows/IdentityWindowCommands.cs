using System.Windows.Input;

using NeverTranslateNS;

namespace Identity.Product.UI.Windows
{
    /// <summary>
    /// All names are fixed identifiers with empty text; anchors pass a string parameter that
    /// selects the action.
    /// </summary>
    public static class IdentityWindowCommands
    {
        /// <summary>
        /// The command to use to cancel and leave the window
        /// </summary>
        public static readonly ICommand CancelCommand = new RoutedUICommand(string.Empty, NeverTranslateClass.NeverTranslate("cancelcmd"), typeof(IdentityWindowCommands));

        /// <summary>
        /// Leaves the key view and returns to the earlier view when there was one, otherwise closes
        /// the window.
        /// </summary>
        public static readonly ICommand CancelKeyCommand = new RoutedUICommand(string.Empty, NeverTranslateClass.NeverTranslate("cancelkeycmd"), typeof(IdentityWindowCommands));

        /// <summary>
        /// The command to use to hide/close the window
        /// </summary>
        public static readonly ICommand CloseCommand = new RoutedUICommand(string.Empty, NeverTranslateClass.NeverTranslate("closecmd"), typeof(IdentityWindowCommands));

        /// <summary>
        /// The generic command to use when we want an anchor tag clicked
        /// </summary>
        public static readonly ICommand InternalAnchorCommand = new RoutedUICommand(string.Empty, NeverTranslateClass.NeverTranslate("anchorcmd"), typeof(IdentityWindowCommands));

        /// <summary>
        /// Bound to anchor within UI, (opens browser / launches app, with product specific help)
        /// </summary>
        public static readonly ICommand NeedHelpCommand = new RoutedUICommand(string.Empty, NeverTranslateClass.NeverTranslate("needhelpcmd"), typeof(IdentityWindowCommands));

        /// <summary>
        /// The command to use when you need help with a subscription or license key that has recently started to not get recognized by a product
        /// </summary>
        public static readonly ICommand LeaseExpiredNeedHelpCommand = new RoutedUICommand(string.Empty, NeverTranslateClass.NeverTranslate("leaseexpiredneedhelpcmd"), typeof(IdentityWindowCommands));
    }
}
