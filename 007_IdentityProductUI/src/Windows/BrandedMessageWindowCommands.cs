using System.Windows.Input;

using NeverTranslateNS;

namespace Identity.Product.UI.Windows
{
    public static class BrandedMessageWindowCommands
    {
        /// <summary>
        /// The command to use to hide/close the window
        /// </summary>
        public static readonly ICommand CloseCommand = new RoutedUICommand(string.Empty, NeverTranslateClass.NeverTranslate("closecmd"), typeof(BrandedMessageWindowCommands));

        /// <summary>
        /// The command to use if the user wants to continue
        /// </summary>
        public static readonly ICommand ContinueCommand = new RoutedUICommand(string.Empty, NeverTranslateClass.NeverTranslate("continuecmd"), typeof(BrandedMessageWindowCommands));
    }
}
