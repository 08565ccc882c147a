using Microsoft.Xaml.Behaviors;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Library.UI
{
    /// <summary>
    /// Handles binding the categories in the library to the library list.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LibraryTreeViewSelectedItemBindingBehavior : Behavior<TreeView>
    {
        public static readonly DependencyProperty SelectedCategoryIDProperty = DependencyProperty.Register("SelectedCategoryID", typeof(string), typeof(LibraryTreeViewSelectedItemBindingBehavior), new PropertyMetadata(null));
        public string SelectedCategoryID
        {
            get { return (string)GetValue(SelectedCategoryIDProperty); }
            set { SetValue(SelectedCategoryIDProperty, value); }
        }

        /// <summary>
        /// Called when the behavior is attached to a <see cref="T:Microsoft.Xaml.Behaviors.Behavior`1" />.
        /// </summary>
        protected override void OnAttached()
        {
            base.AssociatedObject.SelectedItemChanged += SelectedItemChangedHandler;
        }

        /// <summary>
        /// Called when the behavior is being detached from its <see cref="P:Microsoft.Xaml.Behaviors.Behavior`1.AssociatedObject" />.
        /// </summary>
        protected override void OnDetaching()
        {
            base.AssociatedObject.SelectedItemChanged -= SelectedItemChangedHandler;
        }

        private void SelectedItemChangedHandler(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var category = AssociatedObject.SelectedItem as CategoryItemViewModel;
            if(category != null)
            { 
                // The ID is captured now, so the deferred write uses the item that was selected
                // when the event fired.
                var id = category.ID;
                // The write to the bound property is deferred until after the TreeView finishes
                // its own selection change, at the highest dispatcher priority.
                Dispatcher.BeginInvoke(DispatcherPriority.Send, new System.Action(() =>
                {
                    SelectedCategoryID = id;
                }));
            }
            // The event is marked handled even when the item is not a category, so it stops
            // routing to ancestors.
            e.Handled = true;
        }
    }
}
