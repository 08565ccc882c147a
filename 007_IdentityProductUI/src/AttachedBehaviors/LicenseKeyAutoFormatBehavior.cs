using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using Identity.Product.UI.Utils;
using Microsoft.Xaml.Behaviors;
using static NeverTranslateNS.NeverTranslateClass;

namespace Identity.Product.UI.AttachedBehaviors
{
    /// <summary>
    /// Formats a license key as upper-case groups of five characters separated by dashes, for
    /// example "abcde12345" becomes "ABCDE-12345-", up to 29 characters.
    /// </summary>
    public class LicenseKeyAutoFormatBehavior : Behavior<TextBox>
    {
        private bool _updatingText;

        protected override void OnAttached()
        {
            AssociatedObject.TextChanged += AssociatedObject_TextChanged;
            AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
        }
        
        protected override void OnDetaching()
        {
            AssociatedObject.TextChanged -= AssociatedObject_TextChanged;
            AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
        }

        private void AssociatedObject_TextChanged(object? sender, TextChangedEventArgs e)
        {
            if (_updatingText)
            {
                return; //Prevent recursive loop caused by setting the text after formatting
            }

            // Normal typing appends a character but deletion produces a change where RemovedLength == 1
            var selectionRemoved = e.Changes.Any(textChange => textChange.RemovedLength > 1);
            
            // The flag is set inside the action so that setting Text below does not re-enter this
            // handler.
            ValueRestorer.CallAction(ref _updatingText, () =>
            {
                _updatingText = true;
                var rawKey = AssociatedObject.Text;
                var formattedKey = AutoFormatKey(rawKey);
                var newCaretIndex = GetNewCaretIndex(formattedKey, AssociatedObject.CaretIndex, selectionRemoved);
                //Crash fix - don't want to format the license key for this command.
                if (rawKey.Replace(NeverTranslate("-"), string.Empty).ToLower(CultureInfo.InvariantCulture) == "reset")
                {
                    return;
                }
                AssociatedObject.Text = formattedKey;
                AssociatedObject.CaretIndex = newCaretIndex;
            });
        }

        private void AssociatedObject_PreviewKeyDown(object? sender, KeyEventArgs e)
        {
            var textSelected = AssociatedObject.SelectionLength > 0;
            // Moving the caret past the dash makes the key press delete the character before it;
            // otherwise re-formatting would put the deleted dash straight back.
            if (e.Key == Key.Back && !textSelected)
            {
                int caretIndex = AssociatedObject.CaretIndex;
                if (caretIndex > 0 && AssociatedObject.Text[caretIndex - 1] == '-')
                {
                    // if the user presses backspace, and the character before the caret is a -
                    // decrement the caret index so that the - is deleted in the future TextChanged call
                    AssociatedObject.CaretIndex--;
                }
            }
            else if (e.Key == Key.Delete && !textSelected)
            {
                int caretIndex = AssociatedObject.CaretIndex;
                if (caretIndex < AssociatedObject.Text.Length && AssociatedObject.Text[caretIndex] == '-')
                {
                    // if the user presses delete, and the character is a -
                    // increment the caret index so that the - is deleted in the future TextChanged call
                    AssociatedObject.CaretIndex++;
                }
            }
        }

        private string AutoFormatKey(string rawKey)
        {
            // remove all non alphanumeric characters
            var alphanumericOnlyRegex = new Regex(NeverTranslate("[^a-zA-Z0-9]"));
            var alphanumericKey = alphanumericOnlyRegex.Replace(rawKey, string.Empty).ToUpper();

            // add a - every 5 characters
            var formattedKey = Regex.Replace(alphanumericKey, NeverTranslate(".{5}"), NeverTranslate("$0-")); //NeverTranslateClass

            // cut off the string if it's longer than 29 characters. 
            if (formattedKey.Length > 29)
            {
                formattedKey = formattedKey.Substring(0, 29);
            }

            return formattedKey;
        }

        private int GetNewCaretIndex(string formattedKey, int currentIndex, bool selectionRemoved)
        {
            // A caret at or beyond the end is returned as it is; the caret setter then limits it
            // to the text length.
            if (currentIndex >= formattedKey.Length)
            {
                return currentIndex;
            }

            var newIndex = currentIndex;

            if (selectionRemoved && formattedKey[currentIndex] == '-')
            {
                // If the selected text was deleted and a '-' was added to the text,
                // the caret should stay to the left of the '-'
                newIndex--;
            }
            else if (formattedKey[currentIndex] == '-')
            {
                // If the inserted '-' happens to get inserted to the right of the caret,
                // the caret should increment to account for it.
                newIndex++;
            }
            else if (currentIndex > 0 && formattedKey[currentIndex - 1] == '-' && !selectionRemoved)
            {
                // when a key is pressed (rather than deleted) and the character that was replaced 
                // was a -, then the caret should move over the - so it stays in between the same 
                // set of characters
                newIndex++;
            }

            // Keeps the index in the range 0 to the formatted length.
            newIndex = ClampUtil.Clamp(0, ref newIndex, formattedKey.Length);

            return newIndex;
        }
    }
}
