using System;
using System.Drawing;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace FenraTix
{
    public partial class Form1 : Form
    {
        #region Constants
        /// <summary>
        /// Indices follow the order in which the constructor adds the reminder items, so change
        /// both together.
        /// </summary>
        private const int TimeIndex_1Hour = 0;
        private const int TimeIndex_4Hours = 1;
        private const int TimeIndex_Never = 2;
        #endregion

        #region Members
        private NotifyIcon trayIcon;
        private ContextMenu contextMenu;

        private bool restarting;
        private bool neverRestart;
        #endregion

        #region Constructors

        public Form1()
        {
            InitializeComponent();

            this.Text = CommonManagedRes.UpdaterClient.WindowTitleText;

            RestartComputerHeaderLabel.Text = CommonManagedRes.UpdaterClient.RestartComputerHeaderText;
            RestartExplanationLabel.Text = CommonManagedRes.UpdaterClient.RestartExplanationText;
            RemindMeInLabel.Text = CommonManagedRes.UpdaterClient.RemindMeInText;

            RemindMeInComboBox.Items.Add(CommonManagedRes.UpdaterClient.Time1HourText);
            RemindMeInComboBox.Items.Add(CommonManagedRes.UpdaterClient.Time4HoursText);
            RemindMeInComboBox.Items.Add(CommonManagedRes.UpdaterClient.TimeNeverText);

            // Call our time combo box method for handling selections
            RemindMeInComboBox.SelectedValueChanged += RemindMeInComboBox_SelectedValueChanged;

            //Set the selected indexes
            RemindMeInComboBox.SelectedIndex = 0;
            RemindMeInComboBox.Text = CommonManagedRes.UpdaterClient.Time1HourText;

            RestartNowButton.Text = CommonManagedRes.UpdaterClient.RestartNowButton;
            PostponeButton.Text = CommonManagedRes.UpdaterClient.PostponeButton;

            trayIcon = new NotifyIcon();
            contextMenu = new ContextMenu();

            //Set all icons and text strings
            trayIcon.Text = CommonManagedRes.UpdaterClient.WindowTitleText;
            // The icon is read from the executable's folder, e.g. C:\App\FenraTix.exe gives C:\App.
            string assemblyDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            trayIcon.Icon = new Icon(Path.Combine(assemblyDir, "SOLVOFENIcon.ico"));
            trayIcon.Visible = true;

            //Create the context menu
            contextMenu.MenuItems.Add(CommonManagedRes.UpdaterClient.RestartNowButton);
            contextMenu.MenuItems[0].Click += RestartNowContextMenu_Click;

            //Set full context menu
            trayIcon.ContextMenu = contextMenu;
        }

        #endregion

        #region Events

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            //Only close if we're restarting
            // Or if the user chose never to restart, or Windows is logging off or shutting down
            if (!restarting && !neverRestart && e.CloseReason != CloseReason.WindowsShutDown)
            {
                // Cancelling keeps the dialog alive for later reminders, so set restarting or
                // neverRestart before calling Close.
                e.Cancel = true;
            }
        }

        private void ExecuteRestart()
        {
            // Set first so that the Close which follows is not cancelled.
            restarting = true;

            //Dispose of the icon properly
            if (trayIcon != null)
                trayIcon.Dispose();

            //Execute the restart
            ManagementClass operatingSystem = new ManagementClass("Win32_OperatingSystem");
            operatingSystem.Get();
            // Win32Shutdown fails unless the shutdown privilege is enabled on the connection.
            operatingSystem.Scope.Options.EnablePrivileges = true;
            ManagementBaseObject methodParameters = operatingSystem.GetMethodParameters("Win32Shutdown");
            methodParameters["Flags"] = "2"; //"2" corresponds to restart
            methodParameters["Reserved"] = "0";

            // Now call the restart on each instance
            foreach (ManagementObject instance in operatingSystem.GetInstances())
            {
                // Invoked on every instance returned; a machine normally has one.
                instance.InvokeMethod("Win32Shutdown", methodParameters, null);
            }
        }

        private void ExecuteNeverRestart()
        {
            //We close out, but we don't want this to restart the computer
            neverRestart = true;

            //Dispose of the icon properly
            if (trayIcon != null)
                trayIcon.Dispose();
        }

        private void RestartNowContextMenu_Click(object sender, EventArgs e)
        {
            // The form is not closed here; the restart ends the session.
            ExecuteRestart();
        }

        private void RestartNowButton_Click(object sender, EventArgs e)
        {
            ExecuteRestart();
            Close();
        }

        private void PostponeButton_Click(object sender, EventArgs e)
        {
            bool timeHasLapsed = false;
            DateTime startTime = DateTime.Now;

            //Will be set by the remind me in combo box
            TimeSpan timeToWait;
            // Any index outside the three options, including -1, falls through to one hour.
            switch(RemindMeInComboBox.SelectedIndex)
            {  
                // 4 hours
                case TimeIndex_4Hours:
                    timeToWait = new TimeSpan(4, 0, 0);
                    break;
                case TimeIndex_Never:
                    // Sets neverRestart so the Close below is allowed.
                    ExecuteNeverRestart();
                    Close();
                    return;
                // 1 hour
                case TimeIndex_1Hour:
                default:
                    timeToWait = new TimeSpan(1, 0, 0);
                    break;
            }

            //Hides the window then setups a thread to wait for the selected time
            Hide();
            var currentTime = DateTime.Now;
            // Hiding rather than closing keeps Application.Run going while this thread polls every
            // 50 ms.
            Thread t = new Thread( () => 
            {
                while(!timeHasLapsed)
                {
                    //Sleep small amounts
                    Thread.Sleep(50);
                    //See if we've hit our time limit
                    currentTime = DateTime.Now;
                    // Elapsed time counts from the click, so a four-hour choice fires once
                    // DateTime.Now is at least 4:00:00 past startTime.
                    if( (currentTime - startTime) >= timeToWait )
                    {
                        // The loop then exits and the form is shown through BeginInvoke, because
                        // controls may only be touched on the UI thread.
                        timeHasLapsed = true;
                    }
                }
                //Show the window again on the UI thread
                BeginInvoke(new ShowWindowDelegate(ShowWindow));
            });
            t.Start();            
        }
        #endregion

        #region Methods
        public delegate void ShowWindowDelegate();

        public void ShowWindow()
        {
            Show();
        }

        private void RemindMeInComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // Never disables restarting and relabels the postpone button as a close button, since
            // choosing it ends the dialog.
            switch (RemindMeInComboBox.SelectedIndex)
            {
                case TimeIndex_Never:
                    PostponeButton.Text = CommonManagedRes.UpdaterClient.CloseButton;
                    RestartNowButton.Enabled = false;
                    break;
                case TimeIndex_1Hour:
                case TimeIndex_4Hours:
                default:
                    PostponeButton.Text = CommonManagedRes.UpdaterClient.PostponeButton;
                    RestartNowButton.Enabled = true;
                    break;
            }
        }

        #endregion
    }
}
