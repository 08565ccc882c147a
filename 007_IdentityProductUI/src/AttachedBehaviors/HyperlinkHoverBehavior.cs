/*
 * Gives a Hyperlink its colour, focus style and hover look. Enabled links use a resting brush and
 * disabled links a disabled brush; hovering over an enabled link underlines it and switches to a
 * hover brush. Brushes come from LinkColorOverride when it is set, and otherwise from a resource
 * dictionary that is loaded on first use and cached per behavior instance. The mouse,
 * enabled-state and override handlers all write Foreground, so whichever runs last decides the
 * colour.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;
using static NeverTranslateNS.NeverTranslateClass;

namespace Identity.Product.UI.AttachedBehaviors
{
  class HyperlinkHoverBehavior : Behavior<Hyperlink>
  {
    public static readonly DependencyProperty LinkColorOverrideProperty = DependencyProperty.Register(
        nameof(LinkColorOverride), typeof(Brush), typeof(HyperlinkHoverBehavior), new PropertyMetadata(null, OnLinkColorOverrideChanged));

    public Brush? LinkColorOverride
    {
      get { return (Brush?)GetValue(LinkColorOverrideProperty); }
      set { SetValue(LinkColorOverrideProperty, value); }
    }

    private static void OnLinkColorOverrideChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var behavior = d as HyperlinkHoverBehavior;
      
      if (behavior?.AssociatedObject is null)
      {
        return;
      }

      // Reapplies the resting colour at once. This also runs while the pointer is over the link,
      // which replaces the hover brush until the next mouse event.
      behavior.AssociatedObject.Foreground = behavior.AssociatedObject.IsEnabled ? behavior.ForegroundBrush : behavior.DisabledBrush;
    }

    // Note:  this property also exists on FormatTextBlockHyperlinksBehavior. 
    // It will cause PermanentUnderlineProperty to be set, which will then be used by this class to handle underlining.
    public static readonly DependencyProperty PermanentUnderlineProperty = DependencyProperty.Register(
        nameof(PermanentUnderline), typeof(bool), typeof(HyperlinkHoverBehavior), new PropertyMetadata(false));

    public bool PermanentUnderline
    {
      get { return (bool)GetValue(PermanentUnderlineProperty); }
      set { SetValue(PermanentUnderlineProperty, value); }
    }

    private Brush? _foregroundBrush;
    private Brush? _hoverBrush;
    private Brush? _disabledBrush;
    private Style? _identityFocusVisualStyle;

    /// <summary>
    /// Returns the override on every call while one is set, so the dictionary brush is loaded and
    /// cached only when it is first needed with no override.
    /// </summary>
    private Brush ForegroundBrush
    {
      get
      {
        if (!(LinkColorOverride is null))
        {
          return LinkColorOverride;
        }
        return _foregroundBrush ?? (_foregroundBrush = (SolidColorBrush)(new ResourceDictionary { Source = new Uri(NeverTranslate("/Identity-UI-Win;component/ResourceDictionaries/HyperlinkStyles.xaml"), UriKind.RelativeOrAbsolute) })[NeverTranslate("Identity.Hyperlink.Foreground")]);
      }
    }

    private Brush HoverBrush
    {
      get
      {
        if(!(LinkColorOverride is null))
        {
          return LinkColorOverride;
        }
        return _hoverBrush ?? (_hoverBrush = (SolidColorBrush)(new ResourceDictionary { Source = new Uri(NeverTranslate("/Identity-UI-Win;component/ResourceDictionaries/HyperlinkStyles.xaml"), UriKind.RelativeOrAbsolute) })[NeverTranslate("Identity.Hyperlink.HoverColor")]);
      }
    }

    /// <summary>
    /// Unlike the other two brushes, this one ignores LinkColorOverride, so disabled links always
    /// show the dictionary colour.
    /// </summary>
    private Brush DisabledBrush
    {
      get
      {
        return _disabledBrush ?? (_disabledBrush = (SolidColorBrush)(new ResourceDictionary { Source = new Uri(NeverTranslate("/Identity-UI-Win;component/ResourceDictionaries/HyperlinkStyles.xaml"), UriKind.RelativeOrAbsolute) })[NeverTranslate("Identity.Hyperlink.DisabledColor")]);
      }
    }

    /// <summary>
    /// Loaded once per behavior instance and assigned as the link's focus visual when the behavior
    /// attaches.
    /// </summary>
    private Style IdentityFocusVisualStyle
    {
      get
      {
        return _identityFocusVisualStyle ?? (_identityFocusVisualStyle = (Style)(new ResourceDictionary() { Source = new Uri(NeverTranslate("pack://application:,,,/WPFCommonControls;component/control%20styles/FocusStyleDictionary.xaml"), UriKind.RelativeOrAbsolute) })["DashedOutlineFocusVisualStyle"]);
      }
    }

    protected override void OnAttached()
    {
      base.OnAttached();
      
      if(AssociatedObject is null)
      {
        return;
      }

      AssociatedObject.FocusVisualStyle = IdentityFocusVisualStyle;

      AssociatedObject.Foreground = AssociatedObject.IsEnabled ? ForegroundBrush : DisabledBrush;
      // While the pointer is over the link, the colour is left alone; the MouseLeave handler picks
      // the enabled or disabled brush when the pointer leaves.
      AssociatedObject.IsEnabledChanged += (_, e) =>
      {
        if (!AssociatedObject.IsMouseOver)
        {
          AssociatedObject.Foreground = (bool)e.NewValue ? ForegroundBrush : DisabledBrush;
        }
      };

      // Hovering adds the underline whatever the value of PermanentUnderline; disabled links get
      // no hover effect.
      AssociatedObject.MouseEnter += (_, _) =>
                                  {
                                    // if the link is not currently disabled
                                    if (AssociatedObject.IsEnabled)
                                    {
                                      AssociatedObject.TextDecorations = TextDecorations.Underline;
                                      AssociatedObject.Foreground = HoverBrush;
                                    }
                                  };

      // The underline is removed only when it is not permanent, which returns the link to its
      // resting look.
      AssociatedObject.MouseLeave += (_, _) =>
                                  {
                                    // if the link is not currently disabled
                                    if (AssociatedObject.IsEnabled)
                                    {
                                      if(!PermanentUnderline)
                                      {
                                        AssociatedObject.TextDecorations = null;
                                      }

                                      AssociatedObject.Foreground = ForegroundBrush;
                                    }
                                    else
                                    {
                                      AssociatedObject.Foreground = DisabledBrush;
                                    }
                                  };
    }
  }
}
