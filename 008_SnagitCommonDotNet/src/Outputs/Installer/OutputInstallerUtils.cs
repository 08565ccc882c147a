/*
 * Helpers shared by both installers. One unzips a package into a fixed temp folder. The other
 * checks that every DLL a package lists passes a WinVerifyTrust check through native wrappers, and
 * asks the user whether to go on when one fails. The message box factory may be null, as it is in
 * the silent installer.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using SnagitCommonDotNet.Outputs.Utilities;
using SnagitCommonDotNet.Utilities;
using SnagitCommonDotNet.Utilities.MessageBoxes;
using SnagitCommonDotNet.Utilities.Wrappers;

namespace SnagitCommonDotNet.Outputs.Installer
{
    internal sealed class OutputInstallerUtils
    {
        private readonly IMessageBoxFactory _messageBoxFactory;
        private readonly IDirectory _directory;

        public OutputInstallerUtils(IMessageBoxFactory messageBoxFactory, IDirectory directory)
        {
            _messageBoxFactory = messageBoxFactory;
            _directory = directory;
        }

        public bool UnzipPackageIntoTemp(string packageFilePath, out string unzippedPackage)
        {
            // Every call reuses the same temp folder name and clears it first; the caller then
            // owns the folder and has to move or delete it.
            unzippedPackage = Path.Combine(Path.GetTempPath(), "TscOutputTemp");
            _directory.DeleteIfExists(unzippedPackage);

            try
            {
                ZipFile.ExtractToDirectory(packageFilePath, unzippedPackage);
                return true;
            }
            catch
            {
                // Any extraction error, such as a missing or unreadable archive, is reported only
                // as false.
                return false;
            }
        }

        public bool CheckPluginDllsSignatures(string packageFilePath, bool showUI, IPluginMetadataReader metadataReader, out string pluginId)
        {
            // Any exception from package verification propagates to the caller, which decides how
            // to report it.
            metadataReader.VerifyPluginPackage();

            // All stops at the first DLL that fails, and a package listing no DLLs counts as
            // verified.
            var allDllSignaturesVerified = metadataReader.GetAllPluginDllPaths().All(VerifySignature);
            // The id is read even when a signature fails, so the out parameter is set on every
            // normal return.
            pluginId = metadataReader.GetPluginId();

            if (!allDllSignaturesVerified)
            {
                // Without UI there is nobody to confirm an unsigned plugin
                if (!showUI)
                {
                    return false;
                }

                // Ask user if they want to proceed with installation
                if (!PromptUserToAllowUnsignedPluginToBeInstalled(packageFilePath))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool VerifySignature(string dllPath)
        {
            var wintrustFileInfo = new NativeMethods.WinTrustFileInfo(dllPath);
            var wintrustData = new NativeMethods.WinTrustData(wintrustFileInfo);

            // Only a zero result counts as passing; any other value is treated as an unverified
            // DLL.
            var result = NativeMethods.WinVerifyTrust(NativeMethods.INVALID_HANDLE_VALUE, new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}"), wintrustData);

            wintrustFileInfo.Dispose();
            wintrustData.Dispose();

            return result == 0u;
        }

        private bool PromptUserToAllowUnsignedPluginToBeInstalled(string packageFilePath)
        {
            if (_messageBoxFactory != null)
            {
                var packageFileName = Path.GetFileName(packageFilePath);
                ShowMessageResult result = null;
                // The prompt runs on the UI thread, and result is read only after CallOnUIThread
                // returns.
                UtilityMethods.CallOnUIThread(()=> result = _messageBoxFactory.ShowContextualMessageBox(ContextualMessageBoxType.PluginNotSigned, packageFileName));

                return result.MessageBoxResponse == MessageBoxResponse.Yes;
            }

            // With no message box factory the unsigned plugin is allowed, although
            // CheckPluginDllsSignatures calls this only when showUI is true.
            return true;
        }
    }
}
