using System;
using System.Windows.Forms;

namespace FenraTix
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Returns when Form1 closes, which it allows only after a restart or a never choice.
            Application.Run(new Form1());
        }
    }
}
