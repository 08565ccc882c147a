namespace SnagitCommonDotNet.Utilities
{
    /// <summary>
    /// A simple enum to signify the application type.
    /// </summary>
    public enum ApplicationType
    {
        /// <summary>
        /// For common library. 
        /// </summary>
        Common,

        /// <summary>
        /// For capture application.
        /// </summary>
        Capture,

        /// <summary>
        /// For the editor application.
        /// </summary>
        Editor
    }
}
