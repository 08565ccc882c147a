using System;
using System.IO;
using System.Windows.Forms;
using CommonManagedRes;
using Xunit;

namespace ObsaDex.Tests.FenraTix
{
    /// <summary>Form1 as the program builds it; needs a display (Xvfb).</summary>
    public class Form1Tests
    {
        static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

        static global::FenraTix.Form1 ShowForm()
        {
            var form = new global::FenraTix.Form1();
            form.Show();
            return form;
        }

        [Fact]
        public void ShowsTextsAndNeverTurnsPostponeIntoClose()
        {
            var form = ShowForm();
            var postpone = Find<Button>(form, "PostponeButton");
            var restart = Find<Button>(form, "RestartNowButton");
            var remindMeIn = Find<ComboBox>(form, "RemindMeInComboBox");

            Assert.Equal(UpdaterClient.WindowTitleText, form.Text);
            Assert.Equal(UpdaterClient.RestartComputerHeaderText, Find<Label>(form, "RestartComputerHeaderLabel").Text);
            Assert.Equal(UpdaterClient.PostponeButton, postpone.Text);

            remindMeIn.SelectedIndex = 2;
            Assert.Equal(UpdaterClient.CloseButton, postpone.Text);
            Assert.False(restart.Enabled);

            remindMeIn.SelectedIndex = 0;
            Assert.Equal(UpdaterClient.PostponeButton, postpone.Text);
            Assert.True(restart.Enabled);

            remindMeIn.SelectedIndex = 2;
            postpone.PerformClick();
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void ClosingIsRefusedAndRestartNowAsksForARestart()
        {
            var form = ShowForm();
            form.Close();
            Assert.False(form.IsDisposed);
            Assert.True(form.Visible);

            // A logoff or shutdown is let through.
            var shutdown = new FormClosingEventArgs(CloseReason.WindowsShutDown, false);
            typeof(Form).GetMethod("OnFormClosing", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, new object[] { shutdown });
            Assert.False(shutdown.Cancel);

            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                Find<Button>(form, "RestartNowButton").PerformClick();
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Win32Shutdown Flags=2 Reserved=0", output.ToString());
            Assert.True(form.IsDisposed);
        }
    }
}
