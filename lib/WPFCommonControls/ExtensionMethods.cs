/*
 * Small WPF helpers: wrapping a sequence in an ObservableCollection, clamping a number and walking
 * the logical tree upward.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace WPFCommonControls.ExtensionMethods
{
    public static class EnumerableExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items) => new ObservableCollection<T>(items);
    }

    public static class NumberExtensions
    {
        /// <summary>
        /// Below min gives min, above max gives max, e.g. 12.5 clamped to 0..10 gives 10; when min
        /// exceeds max the result is always min.
        /// </summary>
        public static double Clamp(this double value, double min, double max) => Math.Max(min, Math.Min(max, value));
    }

    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// The nearest logical parent of the given type, or null.
        /// </summary>
        public static T FindLogicalAncestor<T>(this DependencyObject element) where T : class
        {
            // The starting element itself is never tested, only its parents; the walk ends at the
            // logical root, whose parent is null.
            for (var parent = LogicalTreeHelper.GetParent(element); parent != null; parent = LogicalTreeHelper.GetParent(parent))
            {
                if (parent is T found)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
