using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Library.Moving
{
   public interface IFileOperationWrapperFactory
   {
      IFileOperationWrapper CreateWrapper(IFileOperationProgressSink progressSink, IntPtr parentHwnd);
   }

   /// <summary>A batch of shell file operations (IFileOperation).</summary>
   public interface IFileOperationWrapper : IDisposable
   {
      void SetOperationFlags(FileOperationFlags operationFlags);
      bool MoveItems(IEnumerable<string> sourcePaths, string destinationPath);
      bool PerformOperations();
   }

   [Flags]
   public enum FileOperationFlags : uint
   {
      FOF_NOCONFIRMATION = 0x0010,
      FOF_NOERRORUI = 0x0400,
      FOFX_NOCOPYHOOKS = 0x00800000,
      FOFX_NOMINIMIZEBOX = 0x01000000
   }

   public enum SIGDN : uint
   {
      SIGDN_FILESYSPATH = 0x80058000
   }

   [ComImport, Guid("43826d1e-e718-42ee-bc55-a1e261c37bfe"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   public interface IShellItem
   {
      void BindToHandler();
      void GetParent();
      void GetDisplayName(SIGDN sigdnName, out IntPtr ppszName);
      void GetAttributes();
      void Compare();
   }

   [ComImport, Guid("b63ea76d-1f85-456f-a19c-48159efa858b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   public interface IShellItemArray
   {
   }

   [ComImport, Guid("04b0f1a7-9490-44bc-96e1-4296a31252e2"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   public interface IFileOperationProgressSink
   {
      void StartOperations();
      void FinishOperations(uint hr);
      void PreRenameItem(uint flags, IShellItem item, [MarshalAs(UnmanagedType.LPWStr)] string newName);
      void PostRenameItem(uint flags, IShellItem item, [MarshalAs(UnmanagedType.LPWStr)] string newName, uint hr, IShellItem newItem);
      void PreMoveItem(uint flags, IShellItem item, IShellItem dest, [MarshalAs(UnmanagedType.LPWStr)] string newName);
      void PostMoveItem(uint flags, IShellItem item, IShellItem dest, [MarshalAs(UnmanagedType.LPWStr)] string newName, uint hr, IShellItem newItem);
      void PreCopyItem(uint flags, IShellItem item, IShellItem dest, [MarshalAs(UnmanagedType.LPWStr)] string newName);
      void PostCopyItem(uint flags, IShellItem item, IShellItem dest, [MarshalAs(UnmanagedType.LPWStr)] string newName, uint hr, IShellItem newItem);
      void PreDeleteItem(uint flags, IShellItem item);
      void PostDeleteItem(uint flags, IShellItem item, uint hr, IShellItem newItem);
      void PreNewItem(uint flags, IShellItem dest, [MarshalAs(UnmanagedType.LPWStr)] string newName);
      void PostNewItem(uint flags, IShellItem dest, [MarshalAs(UnmanagedType.LPWStr)] string newName, [MarshalAs(UnmanagedType.LPWStr)] string templateName, uint fileAttributes, uint hr, IShellItem newItem);
      void UpdateProgress(uint total, uint soFar);
      void ResetTimer();
      void PauseTimer();
      void ResumeTimer();
   }

   [ComImport, Guid("947aab5f-0a5c-4c13-b4d6-4bf7836fc9f8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   public interface IFileOperation
   {
      uint Advise(IFileOperationProgressSink pfops);
      void Unadvise(uint dwCookie);
      void SetOperationFlags(FileOperationFlags dwOperationFlags);
      void SetProgressMessage([MarshalAs(UnmanagedType.LPWStr)] string pszMessage);
      void SetProgressDialog([MarshalAs(UnmanagedType.Interface)] object popd);
      void SetProperties([MarshalAs(UnmanagedType.Interface)] object pproparray);
      void SetOwnerWindow(IntPtr hwndOwner);
      void ApplyPropertiesToItem(IShellItem psiItem);
      void ApplyPropertiesToItems([MarshalAs(UnmanagedType.Interface)] object punkItems);
      void RenameItem(IShellItem psiItem, [MarshalAs(UnmanagedType.LPWStr)] string pszNewName, IFileOperationProgressSink pfopsItem);
      void RenameItems([MarshalAs(UnmanagedType.Interface)] object pUnkItems, [MarshalAs(UnmanagedType.LPWStr)] string pszNewName);
      void MoveItem(IShellItem psiItem, IShellItem psiDestinationFolder, [MarshalAs(UnmanagedType.LPWStr)] string pszNewName, IFileOperationProgressSink pfopsItem);
      [PreserveSig]
      int MoveItems(IShellItemArray punkItems, IShellItem psiDestinationFolder);
      void CopyItem(IShellItem psiItem, IShellItem psiDestinationFolder, [MarshalAs(UnmanagedType.LPWStr)] string pszCopyName, IFileOperationProgressSink pfopsItem);
      void CopyItems([MarshalAs(UnmanagedType.Interface)] object punkItems, IShellItem psiDestinationFolder);
      void DeleteItem(IShellItem psiItem, IFileOperationProgressSink pfopsItem);
      void DeleteItems([MarshalAs(UnmanagedType.Interface)] object punkItems);
      uint NewItem(IShellItem psiDestinationFolder, uint dwFileAttributes, [MarshalAs(UnmanagedType.LPWStr)] string pszName, [MarshalAs(UnmanagedType.LPWStr)] string pszTemplateName, IFileOperationProgressSink pfopsItem);
      [PreserveSig]
      int PerformOperations();
      [return: MarshalAs(UnmanagedType.Bool)]
      bool GetAnyOperationsAborted();
   }

   internal static class NativeMethods
   {
      [StructLayout(LayoutKind.Sequential)]
      public struct PIDLIST_ABSOLUTE
      {
         public IntPtr Ptr;
      }

      [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
      [return: MarshalAs(UnmanagedType.Interface)]
      public static extern object SHCreateItemFromParsingName([MarshalAs(UnmanagedType.LPWStr)] string pszPath, [MarshalAs(UnmanagedType.Interface)] object pbc, ref Guid riid);

      [DllImport("shell32.dll")]
      public static extern int SHGetIDListFromObject([MarshalAs(UnmanagedType.IUnknown)] object punk, out PIDLIST_ABSOLUTE ppidl);

      [DllImport("shell32.dll")]
      public static extern int SHCreateShellItemArrayFromIDLists(int cidl, [In] PIDLIST_ABSOLUTE[] rgpidl, out IShellItemArray ppsiItemArray);
   }
}
