// Stand-in for the Windows API Code Pack's CommonOpenFileDialog, whose packages the registry
// here does not serve: the members the library uses, over the WinForms folder and file dialogs
// (which also run under Mono with a display).
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok = 1,
        Cancel
    }

    public class CommonFileDialogFilter
    {
        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            DisplayName = displayName;
            ExtensionList = extensionList;
        }

        public string DisplayName { get; }
        public string ExtensionList { get; }
    }

    public class CommonOpenFileDialog : IDisposable
    {
        public bool IsFolderPicker { get; set; }
        public bool Multiselect { get; set; }
        public string DefaultFileName { get; set; }
        public string Title { get; set; }
        public string FileName { get; private set; }
        public Collection<CommonFileDialogFilter> Filters { get; } = new Collection<CommonFileDialogFilter>();

        public CommonFileDialogResult ShowDialog(IntPtr ownerWindowHandle)
        {
            var owner = ownerWindowHandle == IntPtr.Zero ? null : new NativeOwner(ownerWindowHandle);
            if (IsFolderPicker)
            {
                using (var dialog = new FolderBrowserDialog { Description = Title, SelectedPath = DefaultFileName ?? "" })
                {
                    var ok = dialog.ShowDialog(owner) == DialogResult.OK;
                    FileName = ok ? dialog.SelectedPath : null;
                    return ok ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
                }
            }
            using (var dialog = new OpenFileDialog { Title = Title, FileName = DefaultFileName ?? "", Multiselect = Multiselect })
            {
                dialog.Filter = string.Join("|", Filters.Select(f => $"{f.DisplayName}|{string.Join(";", f.ExtensionList.Split(',', ';').Select(e => "*." + e.Trim().TrimStart('*', '.')))}"));
                var ok = dialog.ShowDialog(owner) == DialogResult.OK;
                FileName = ok ? dialog.FileName : null;
                return ok ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
            }
        }

        public void Dispose()
        {
        }

        private sealed class NativeOwner : IWin32Window
        {
            public NativeOwner(IntPtr handle) => Handle = handle;

            public IntPtr Handle { get; }
        }
    }
}
