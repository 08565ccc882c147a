/*
 * Asks the service controller whether the WSearch service is running, treating any failure to read
 * its status as not running. It can also launch msdt.exe with the SearchDiagnostic id.
 */
using Library;

namespace Library.WindowsSearch
{
    internal static class WindowsSearchService
    {
        public static bool IsRunning()
        {
            try
            {
                using var controller = new System.ServiceProcess.ServiceController("WSearch");
                return controller.Status == System.ServiceProcess.ServiceControllerStatus.Running;
            }
            catch (System.Exception)
            {
            }
            return false;
        }

        public static void RunTroubleshooter()
        {
            System.Diagnostics.Process.Start(@"msdt.exe", "/id SearchDiagnostic");
        }
    }
}
