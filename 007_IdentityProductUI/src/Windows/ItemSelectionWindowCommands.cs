/*
 * Defines the Cancel and Continue routed commands that ItemSelectionWindow executes on Escape and
 * on a double-click, each with empty display text.
 */
using System.Windows.Input;
using NeverTranslateNS;

namespace Identity.Product.UI.Windows
{
    public static class ItemSelectionWindowCommands
    {
        public static readonly ICommand CancelCommand = new RoutedUICommand(
            string.Empty,
            NeverTranslateClass.NeverTranslate("cancelcmd"),
            typeof(ItemSelectionWindowCommands));

        public static readonly ICommand ContinueCommand = new RoutedUICommand(
            string.Empty,
            NeverTranslateClass.NeverTranslate("continuecmd"),
            typeof(ItemSelectionWindowCommands));
    }
}
