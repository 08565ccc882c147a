/*
 * Bindable set of brushes for a product's themable colours. Five of the brushes fall back lazily
 * to entries in packaged XAML resource dictionaries the first time they are read, unless a setter
 * has already supplied one. The other two start as null and hold only what a setter gives them.
 * Each setter raises its change notification by name without comparing values, so assigning the
 * same brush still notifies.
 */
using System;
using System.Windows;
using System.Windows.Media;
using WPFCommonViewModel.ViewModel;
using NeverTranslateNS;

namespace Identity.Product.UI.ViewModel
{
    public sealed class ProductColorsViewModel : ViewModelBase
    {
        /// <summary>
        /// Each of these fields stays null until a getter loads the default from resources or a
        /// setter assigns a brush; setting null makes the next read load the resource default
        /// again.
        /// </summary>
        private SolidColorBrush _textBoxBorderColorBrush;
        private SolidColorBrush _textBoxBorderHoverColorBrush;
        private SolidColorBrush _textBoxBorderFocusedColorBrush;
        private SolidColorBrush _textColorBrush;
        private SolidColorBrush _daysLeftIndicatorColorBrush;
        private SolidColorBrush _contentAreaLinkColorOverrideBrush; // null if not in override mode
        private SolidColorBrush _accountDropdownCornerColorBrush;

        public SolidColorBrush TextBoxBorderColorBrush
        {
            get
            {
                // On first read a new ResourceDictionary is built from the pack URI, the brush is
                // looked up by key and cast, and the result is cached so later reads skip loading;
                // the cast throws if that entry is some other type.
                return _textBoxBorderColorBrush ??
                      (_textBoxBorderColorBrush = (SolidColorBrush) new ResourceDictionary
                      {
                          Source = new Uri(NeverTranslateClass.NeverTranslate("/Identity-UI-Win;component/ResourceDictionaries/TextBoxStyles.xaml"), UriKind.RelativeOrAbsolute)
                      }[NeverTranslateClass.NeverTranslate("TextBox.Static.Border")]); // non-focused border
            }
            set
            {
                _textBoxBorderColorBrush = value;
                // The notification is raised unconditionally, so bindings refresh even when the
                // same brush is assigned again.
                OnPropertyChanged(nameof(TextBoxBorderColorBrush));
            }
        }

        public SolidColorBrush TextBoxBorderHoverColorBrush
        {
            get
            {
                // Same lookup as the static border, from the same dictionary file but with a
                // different key; each property builds its own dictionary instance.
                return _textBoxBorderHoverColorBrush ??
                       (_textBoxBorderHoverColorBrush = (SolidColorBrush) new ResourceDictionary
                      {
                          Source = new Uri(NeverTranslateClass.NeverTranslate("/Identity-UI-Win;component/ResourceDictionaries/TextBoxStyles.xaml"), UriKind.RelativeOrAbsolute)
                      }[NeverTranslateClass.NeverTranslate("TextBox.MouseOver.Border")]); // hover border
            }
            set
            {
                _textBoxBorderHoverColorBrush = value;
                OnPropertyChanged(nameof(TextBoxBorderHoverColorBrush));
            }
        }

        public SolidColorBrush TextBoxBorderFocusedColorBrush
        {
            get
            {
                // Third key in the same text box dictionary, read the same lazy way.
                return _textBoxBorderFocusedColorBrush ??
                       (_textBoxBorderFocusedColorBrush = (SolidColorBrush) new ResourceDictionary
                      {
                          Source = new Uri(NeverTranslateClass.NeverTranslate("/Identity-UI-Win;component/ResourceDictionaries/TextBoxStyles.xaml"), UriKind.RelativeOrAbsolute)
                      }[NeverTranslateClass.NeverTranslate("TextBox.Focus.Border")]); // focused border
            }
            set
            {
                _textBoxBorderFocusedColorBrush = value;
                OnPropertyChanged(nameof(TextBoxBorderFocusedColorBrush));
            }
        }

        public SolidColorBrush TextColorBrush
        {
            get
            {
                // The text brush comes from the text block style dictionary rather than the text
                // box one.
                return _textColorBrush ??
                       (_textColorBrush = (SolidColorBrush) new ResourceDictionary
                       {
                           Source = new Uri(NeverTranslateClass.NeverTranslate("/Identity-UI-Win;component/ResourceDictionaries/TextBlockStyles.xaml"), UriKind.RelativeOrAbsolute)
                       }[NeverTranslateClass.NeverTranslate("TextBlock.Static.Foreground")]);
            }
            set
            {
                _textColorBrush = value;
                OnPropertyChanged(nameof(TextColorBrush));
            }
        }

        public SolidColorBrush DaysLeftIndicatorColorBrush
        {
            get
            {
                // The days-left indicator colour is looked up in the button style dictionary.
                return _daysLeftIndicatorColorBrush ??
                       (_daysLeftIndicatorColorBrush = (SolidColorBrush) new ResourceDictionary
                       {
                           Source = new Uri(NeverTranslateClass.NeverTranslate("/Identity-UI-Win;component/ResourceDictionaries/ButtonStyles.xaml"), UriKind.RelativeOrAbsolute)
                       }[NeverTranslateClass.NeverTranslate("Identity.DaysIndicator.Color")]);
            }
            set
            {
                _daysLeftIndicatorColorBrush = value;
                OnPropertyChanged(nameof(DaysLeftIndicatorColorBrush));
            }
        }

        public SolidColorBrush ContentAreaLinkColorOverrideBrush
        {
            get
            {
                // This brush has no resource fallback: it stays null until a caller sets an
                // override, and setting null clears the override again.
                return _contentAreaLinkColorOverrideBrush;
            }
            set
            {
                _contentAreaLinkColorOverrideBrush = value;
                OnPropertyChanged(nameof(ContentAreaLinkColorOverrideBrush));
            }
        }

        public SolidColorBrush AccountDropdownCornerColorBrush
        {
            get
            {
                // This brush also has no fallback; whatever the setter stored, including null, is
                // returned.
                return _accountDropdownCornerColorBrush;
            }

            set
            { 
                _accountDropdownCornerColorBrush = value;
                OnPropertyChanged(nameof(AccountDropdownCornerColorBrush));
            }
        }
    }
}
