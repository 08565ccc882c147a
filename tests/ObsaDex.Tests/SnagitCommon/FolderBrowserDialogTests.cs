/*
 * Opens FolderBrowserDialogDpiSafe, closes it from a timer, and checks that cancelling leaves
 * SelectedPath as the caller set it.
 */
using System.Linq;
using System.Windows.Forms;
using SnagitCommonDotNet.Utilities;
using Xunit;

namespace ObsaDex.Tests.SnagitCommon
{
    /// <summary>Needs a display (Xvfb).</summary>
    public class FolderBrowserDialogTests
    {
        [Fact]
        public void CancelKeepsTheCallersPath()
        {
            using (var dialog = new FolderBrowserDialogDpiSafe { SelectedPath = "/tmp" })
            using (var timer = new Timer { Interval = 200 })
            {
                // Presses Cancel on the dialog once it is open.
                timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().LastOrDefault()?.Close();
                timer.Start();
                // ShowDialog blocks this thread, but the Windows Forms timer ticks on the dialog's
                // message loop, so its handler can still close the newest open form.
                Assert.Equal(DialogResult.Cancel, dialog.ShowDialog());
                Assert.Equal("/tmp", dialog.SelectedPath);
            }
        }
    }
}
