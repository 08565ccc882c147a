/*
 * Provides a tree view item that creates CustomTreeViewItem children. It ignores item collection
 * changes while its nearest CustomTreeView ancestor has SuspendSelectionUpdates set.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Library.UI
{
    public class CustomTreeViewItem : TreeViewItem
    {
        protected override DependencyObject GetContainerForItemOverride() => new CustomTreeViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is CustomTreeViewItem;

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            var parent = TreeViewParent;
            // With no CustomTreeView ancestor, such as before the item is attached, the flag is
            // false and changes are handled normally.
            var suspendSelectionUpdates = parent?.SuspendSelectionUpdates ?? false;

            if (!suspendSelectionUpdates)
            {
                base.OnItemsChanged(e);
            }
        }

        private CustomTreeView TreeViewParent
        {
            get
            {
                // Walks upward through the owning ItemsControls one container level at a time,
                // until it reaches a CustomTreeView or runs out of parents.
                for (var element = ItemsControlFromItemContainer(this); element != null; element = ItemsControlFromItemContainer(element))
                {
                    if (element is CustomTreeView treeView)
                    {
                        return treeView;
                    }
                }

                return null;
            }
        }
    }
}
