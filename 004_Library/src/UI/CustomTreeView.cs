/*
 * Provides a tree view whose item containers are CustomTreeViewItem, and which can skip handling
 * of item collection changes while SuspendSelectionUpdates is true.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Library.UI
{
    public class CustomTreeView : TreeView
    {
        public static readonly DependencyProperty SuspendSelectionUpdatesProperty =
            DependencyProperty.Register(nameof(SuspendSelectionUpdates), typeof(bool), typeof(CustomTreeView),
                new PropertyMetadata(false));

        public bool SuspendSelectionUpdates
        {
            get => (bool) GetValue(SuspendSelectionUpdatesProperty);
            set => SetValue(SuspendSelectionUpdatesProperty, value);
        }

        /// <summary>
        /// Creating CustomTreeViewItem containers lets nested levels check the same suspend flag.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride() => new CustomTreeViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is CustomTreeViewItem;

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // While suspended, the base handling of the change is skipped entirely, so the control
            // does not react to that add, remove or reset.
            if (!SuspendSelectionUpdates)
            {
                base.OnItemsChanged(e);
            }
        }
    }
}
