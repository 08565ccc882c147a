namespace SnagitCommonDotNet.Updater
{
    /// <summary>
    /// An interface for a class that allows the TSCUpdateInterop to be overridden
    /// </summary>
    public interface IUpdaterInterop
    {
        /// <summary>
        /// Interface function that allows calling the TorroTroInterop.CheckForUpdatesAsync() function
        /// </summary>
        void CheckForUpdatesAsync();
    }
}
