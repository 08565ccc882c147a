/*
 * Renders the behavior's Text on a TextBlock as plain Runs and Hyperlinks, by splitting the string
 * on angle brackets and treating anchor tags that carry an href as links. Changing Text rebuilds
 * every inline. Changing ClickCommand or LinkColorOverride instead updates the existing Hyperlinks
 * in place. Each Hyperlink created here gets a HyperlinkHoverBehavior, which controls its colour
 * and underline, so colour overrides are forwarded to those behaviors rather than set on the
 * links.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using System.Windows;
using System.Windows.Media;
using Identity.Product.UI.Utils;
using Identity.Product.UI.Windows;
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using static NeverTranslateNS.NeverTranslateClass;

namespace Identity.Product.UI.AttachedBehaviors
{
  /// <summary>
  /// Watch a TextBlock for changes to the text, AND either convert the "special" text into hyperlinks
  ///   or convert the string to body text
  /// </summary>
  class FormatTextBlockHyperlinksBehavior : Behavior<TextBlock>
  {
    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject != null)
        {
            // Any plain Text on the TextBlock is dropped, so the content comes only from this
            // behavior's Text. The inlines are then built from the current value, because
            // OnTextChanged ignores changes made before the behavior is attached.
            AssociatedObject.Text = string.Empty;
            ConstructInlineText(this, AssociatedObject.Inlines, Text);
        }
    }

    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(FormatTextBlockHyperlinksBehavior), new PropertyMetadata(string.Empty, OnTextChanged));
    
    public string Text
    {
      get
      {
        return (string)GetValue(TextProperty);
      }
      set
      {
        SetValue(TextProperty, value);
      }
    }

    private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var behavior = d as FormatTextBlockHyperlinksBehavior;
      var textBlock = behavior?.AssociatedObject;
      
      if (textBlock is null)
      {
        return;
      }

      ConstructInlineText(behavior, textBlock.Inlines, (string)e.NewValue);
    }

    public static readonly DependencyProperty ClickCommandProperty = DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(FormatTextBlockHyperlinksBehavior), new PropertyMetadata(null, OnClickCommandChanged));
    
    public ICommand ClickCommand
    {
      get { return (ICommand)GetValue(ClickCommandProperty); }
      set { SetValue(ClickCommandProperty, value); }
    }

    private static void OnClickCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var textBlock = (d as FormatTextBlockHyperlinksBehavior)?.AssociatedObject;
      
      if (textBlock is null)
      {
        return; 
      }

      UpdateHyperlinkCommands(textBlock.Inlines, (ICommand)e.NewValue);
    }

    /// <summary>
    /// LinkColor has no change callback, so a new value reaches only the links built by a later
    /// Text change.
    /// </summary>
    public static readonly DependencyProperty LinkColorProperty = DependencyProperty.Register("LinkColor", typeof(Brush), typeof(FormatTextBlockHyperlinksBehavior), new PropertyMetadata(Brushes.Blue));
    
    public Brush LinkColor
    {
      get { return (Brush)GetValue(LinkColorProperty); }
      set { SetValue(LinkColorProperty, value); }
    }

    public static readonly DependencyProperty LinkColorOverrideProperty = DependencyProperty.Register("LinkColorOverride", typeof(Brush), typeof(FormatTextBlockHyperlinksBehavior), new PropertyMetadata(null, OnLinkColorOverrideChanged));

    public Brush? LinkColorOverride
    {
      get { return (Brush?)GetValue(LinkColorOverrideProperty); }
      set { SetValue(LinkColorOverrideProperty, value); }
    }

    private static void OnLinkColorOverrideChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var textBlock = (d as FormatTextBlockHyperlinksBehavior)?.AssociatedObject;
      
      if (textBlock is null)
      {
        return; 
      }

      UpdateHyperlinkLinkColorOverrides(textBlock.Inlines, (Brush)e.NewValue);
    }
    
    /// <summary>
    /// Links are recoloured through their HyperlinkHoverBehavior, whose own callback sets
    /// Foreground. Only direct children of the collection are searched.
    /// </summary>
    private static void UpdateHyperlinkLinkColorOverrides(InlineCollection inlineCollection, Brush newValue)
    {
      if (inlineCollection is null)
      {
        return;
      }

      var links = from inline in inlineCollection.OfType<Hyperlink>()
                  select inline;

      foreach (var link in links)
      {
        foreach (var behavior in Interaction.GetBehaviors(link))
        {
          if (behavior is HyperlinkHoverBehavior hyperlinkHoverBehaviour)
          {
              hyperlinkHoverBehaviour.LinkColorOverride = newValue;
          }
        }
      }
    }

    public bool IsUnderlined
    {
      get { return (bool)GetValue(IsUnderlinedProperty); }
      set { SetValue(IsUnderlinedProperty, value); }
    }

    /// <summary>
    /// IsUnderlined is read once per link when the inlines are built; changing it later leaves
    /// existing links as they are.
    /// </summary>
    public static readonly DependencyProperty IsUnderlinedProperty = DependencyProperty.RegisterAttached("IsUnderlined",
      typeof(bool),
      typeof(FormatTextBlockHyperlinksBehavior),
      new PropertyMetadata(false));

    /// <summary>
    /// Only links that have no command yet receive the new one, so internal-anchor links and links
    /// that already have a command keep it.
    /// </summary>
    private static void UpdateHyperlinkCommands(IEnumerable<Inline> inlineCollection, ICommand command)
    {
      if (inlineCollection == null)
      {
        return;
      }

      var links = from inline in inlineCollection.OfType<Hyperlink>()
                  where inline.Command is null
                  select inline;

      foreach(var link in links)
      {
        link.Command = command;
      }
    }
    /// <summary>
    /// hyperlink holds the href of the open anchor and hyperlinkText holds its latest text segment.
    /// Example: See &lt;a href='#help'&gt;help&lt;/a&gt;. splits into 'See ', the anchor tag,
    /// 'help', '/a' and '.', which gives a Run, a Hyperlink to #help and a Run.
    /// </summary>
    private static void ConstructInlineText(FormatTextBlockHyperlinksBehavior behavior, InlineCollection inlineCollection, string text)
    {
      inlineCollection.Clear();
      behavior.AssociatedObject.Text = string.Empty;
      if (string.IsNullOrEmpty(text))
      {
        return;
      }

      string? hyperlink = string.Empty;
      string? hyperlinkText = string.Empty;
      var segments = text.Split(new char[] { '<', '>' }); //NeverTranslateClass
      
      foreach (var segment in segments)
      {
        if (segment.Contains(NeverTranslate("href=")))
        {
          hyperlink = GetHyperlink(segment);
          hyperlinkText = null;
        }
        else if (segment.Equals(NeverTranslate("/a")))
        {
          // Closing the anchor emits the link with the behavior's current settings and resets the
          // state, so the segments that follow become plain text.
          AddHyperlinkToCollection(hyperlink, hyperlinkText, behavior.ClickCommand, behavior.LinkColor, behavior.LinkColorOverride, behavior.IsUnderlined, inlineCollection);
          hyperlink = null;
          hyperlinkText = null;
        }
        else if (!string.IsNullOrEmpty(hyperlink))
        {
          // Each segment inside an open anchor overwrites the previous one, so only the last
          // segment before the closing tag becomes the link text.
          hyperlinkText = segment;
        }
        else
        {
          inlineCollection.Add(new Run(segment));
        }
      }
    }

    /// <summary>
    /// Splits the tag on single and double quotes and returns the second piece. A tag with exactly
    /// one quoted value, such as a href='#help', yields #help; any other count of pieces yields an
    /// empty string.
    /// </summary>
    private static string GetHyperlink(string segment)
    {
      var hrefSegments = segment.Split(new char[] { '"', '\'' }, StringSplitOptions.RemoveEmptyEntries); //NeverTranslateClass
      if (hrefSegments.Length != 2)
      {
        return string.Empty;
      }
      return hrefSegments[1];
    }

    private static void AddHyperlinkToCollection(string? hyperlink, string? hyperlinkText, ICommand command, Brush linkColor, Brush? linkColorOverride, bool underlined, ICollection<Inline> inlineCollection)
    {
      var run = new Run(hyperlinkText);
      if (string.IsNullOrEmpty(hyperlink) || string.IsNullOrEmpty(hyperlinkText))
      {
        inlineCollection.Add(run);
        return;
      }

      // A leading # marks an in-app anchor: it becomes a relative Uri and uses
      // InternalAnchorCommand. Any other href must parse as an absolute Uri, or the Uri
      // constructor throws, and it uses the click command.
      bool internalAnchor = hyperlink[0] == '#';
      Uri navigateUri = (internalAnchor) ? new Uri(hyperlink, UriKind.Relative) : new Uri(hyperlink);
      ICommand cmd = (internalAnchor) ? IdentityWindowCommands.InternalAnchorCommand : command;
      TextDecorationCollection? underline = TextDecorations.Underline;
      if(!underlined)
      {
        underline = null;
      }

      var link = new Hyperlink(run)
      {
        Foreground = linkColor,
        TextDecorations = underline,
        NavigateUri = navigateUri,
        Command = cmd,
        CommandParameter = hyperlink
      };
      
      // The hover behavior receives the same underline setting, so it can restore the underline on
      // mouse leave, and it receives the override, so it can replace LinkColor.
      Interaction.GetBehaviors(link).Add(new HyperlinkHoverBehavior{ PermanentUnderline = underlined, LinkColorOverride = linkColorOverride });
      inlineCollection.Add(link);
    }
  }
}
