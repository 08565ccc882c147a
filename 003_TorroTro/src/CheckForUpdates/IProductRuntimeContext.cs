namespace TorroTro.CheckForUpdates
{
    /// <summary>
    /// Provide information about the current product runtime environment.
    /// </summary>
    internal interface IProductRuntimeContext
    {
        /// <summary>
        /// Returns the process bitness. 32 or 64.
        /// </summary>
        /// <returns></returns>
        string GetProcessBitness();

        /// <summary>
        /// Returns the product language.
        /// </summary>
        /// <returns></returns>
        string GetProductLanguage();

        /// <summary>
        /// Returns the OS version.
        /// </summary>
        /// <returns></returns>
        string GetOSVersion();
    }
}
