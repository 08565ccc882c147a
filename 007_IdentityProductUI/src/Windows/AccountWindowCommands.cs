using System.Windows.Input;

using NeverTranslateNS;

namespace Identity.Product.UI.Windows
{
    public static class AccountWindowCommands
    {
        /// <summary>
        /// The command to use to hide/close the window
        /// </summary>
        public static readonly ICommand CloseCommand = new RoutedUICommand(string.Empty, NeverTranslateClass.NeverTranslate("closecmd"), typeof(AccountWindowCommands));
    }
}
