/*
 * Declares P/Invoke signatures for Authenticode verification and ProgID lookup, with managed
 * classes laid out like WINTRUST_FILE_INFO and WINTRUST_DATA. A caller builds a WinTrustFileInfo
 * from a path, wraps it in a WinTrustData, and passes that to WinVerifyTrust with an action GUID.
 * Both objects own unmanaged memory, which their Dispose methods free.
 */
using System;
using System.Runtime.InteropServices;

namespace SnagitCommonDotNet.Outputs
{
    /// <summary>
    /// Windows' Authenticode check (wintrust) and COM class lookup (ole32).
    /// </summary>
    internal static class NativeMethods
    {
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        /// <summary>0 when the file's signature is trusted.</summary>
        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        public static extern uint WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid actionId, WinTrustData data);

        /// <summary>
        /// Returns an HRESULT; zero means success, and clsid then holds the class id registered for
        /// the ProgID.
        /// </summary>
        [DllImport("ole32.dll", CharSet = CharSet.Unicode)]
        public static extern int CLSIDFromProgID(string progId, out Guid clsid);

        /// <summary>WINTRUST_FILE_INFO: the file to check.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public sealed class WinTrustFileInfo : IDisposable
        {
            /// <summary>
            /// LayoutKind.Sequential marshals fields in declaration order, so the order and types
            /// must match the native struct. StructSize tells the native side the size it was
            /// given.
            /// </summary>
            private readonly uint StructSize = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo));
            private readonly IntPtr FilePath;
            private readonly IntPtr FileHandle = IntPtr.Zero;
            private readonly IntPtr KnownSubject = IntPtr.Zero;

            public WinTrustFileInfo(string filePath)
            {
                // The path is copied into COM task memory and stays valid until Dispose.
                FilePath = Marshal.StringToCoTaskMemUni(filePath);
            }

            public void Dispose()
            {
                Marshal.FreeCoTaskMem(FilePath);
            }
        }

        /// <summary>WINTRUST_DATA: check one file, with no UI and no revocation check.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public sealed class WinTrustData : IDisposable
        {
            private readonly uint StructSize = (uint)Marshal.SizeOf(typeof(WinTrustData));
            private readonly IntPtr PolicyCallbackData = IntPtr.Zero;
            private readonly IntPtr SIPClientData = IntPtr.Zero;
            private readonly uint UIChoice = 2;          // WTD_UI_NONE
            private readonly uint RevocationChecks = 0;  // WTD_REVOKE_NONE
            private readonly uint UnionChoice = 1;       // WTD_CHOICE_FILE
            /// <summary>
            /// Points at an unmanaged copy of the file info, allocated in the constructor.
            /// </summary>
            private readonly IntPtr FileInfoPtr;
            private readonly uint StateAction = 0;       // WTD_STATEACTION_IGNORE
            private readonly IntPtr StateData = IntPtr.Zero;
            private readonly string URLReference = null;
            private readonly uint ProvFlags = 0x10;      // WTD_SAFER_FLAG
            private readonly uint UIContext = 0;

            public WinTrustData(WinTrustFileInfo fileInfo)
            {
                FileInfoPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(WinTrustFileInfo)));
                // Copies the fields, including the path pointer but not the path text, so the
                // WinTrustFileInfo must not be disposed until WinVerifyTrust returns. fDeleteOld
                // is false because the fresh block holds nothing to free.
                Marshal.StructureToPtr(fileInfo, FileInfoPtr, false);
            }

            public void Dispose()
            {
                // Frees only the copied struct; the path's memory is freed by the
                // WinTrustFileInfo's own Dispose.
                Marshal.FreeCoTaskMem(FileInfoPtr);
            }
        }
    }
}
