using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Interop;

namespace SnagitCommonDotNet.Controls
{
    /// <summary>
    /// The product's dialog window; it can be owned by a native window such as the host's main
    /// window.
    /// </summary>
    public class CommonWindow : Window
    {
        public CommonWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }

        public bool? ShowDialog(IntPtr owner)
        {
            new WindowInteropHelper(this) { Owner = owner };
            return ShowDialog();
        }
    }

    /// <summary>A most-recently-used list: the newest item first.</summary>
    public class ObservableMruList<T> : ObservableCollection<T>
    {
    }
}
