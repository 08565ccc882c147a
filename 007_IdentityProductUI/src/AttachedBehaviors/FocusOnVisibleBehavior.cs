/*
 * Moves keyboard focus to the attached element each time it becomes visible.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace Identity.Product.UI.AttachedBehaviors
{
    class FocusOnVisibleBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            AssociatedObject.IsVisibleChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
                                              {
                                                  // Only the change to visible asks for focus; a
                                                  // change to hidden leaves focus where it is.
                                                  if ((bool)e.NewValue)
                                                  {
                                                      AssociatedObject.Focus();
                                                  }
                                              };
        }
    }
}
