using System.Runtime.InteropServices;

namespace SnagitCommonDotNet.Utilities
{
    /// <summary>
    /// Provides access to the default prog IDs for specific executable file name extensions 
    /// and URL protocols, as well as the programs installed on the system that are registered 
    /// to handle a particular file name extension or URL protocol. It opens the system Open With or 
    /// File Associations dialog box to enable the user to choose a program to open a particular file 
    /// name extension or URL protocol. Applications can use this interface to get the 
    /// Open With or File Associations system dialogs to show in their location when setting 
    /// or querying the system.
    /// </summary>
    /// <see cref="http://msdn.microsoft.com/en-us/library/windows/desktop/hh869623(v=vs.85).aspx#iapplicationassociationregistrationui"/>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("1f76a169-f994-40ac-8fc8-0959e8874710")]
    public interface IApplicationAssociationRegistrationUI
    {
        /// <summary>
        /// Completely replaces the Settings application region with the UI normally seen 
        /// in SetUserAssocAndShowUI.
        /// </summary>
        /// <param name="pszAppRegName">Points to a null-terminated string containing the name 
        /// of the application as it is registered with respect to 
        /// IApplicationAssociationRegistration.See Remarks for further information.</param>
        /// <returns>S_OK Function succeeded; otherwise, an HRESULT error code.</returns>
        [PreserveSig]
        int LaunchAdvancedAssociationUI([MarshalAs(UnmanagedType.LPWStr)] string pszAppRegName);
    }
}
