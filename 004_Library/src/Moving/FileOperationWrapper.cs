/*
 * Moves library files to a new folder through an IFileOperation COM object and tracks which items
 * arrived, so a failed move can be undone. LibraryMover confirms with the user, closes open items,
 * and gathers the top-level library files plus the metadata folder. It hands them to
 * FileOperationWrapper, whose progress sink records each item that lands directly in the
 * destination. If the move fails partway, the recorded items are moved back without UI, and the
 * library store is pointed at the old or new folder to match the outcome. FileOperationUtils turns
 * path lists into shell item arrays and releases COM objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;

namespace Library.Moving
{
   /// <summary>
   /// Creates a wrapper bound to a progress sink and an owner window; the sink may be null, as it
   /// is for the rollback move.
   /// </summary>
   [ExcludeFromCodeCoverage]
   internal sealed class FileOperationWrapperFactory : IFileOperationWrapperFactory
   {
      public IFileOperationWrapper CreateWrapper(IFileOperationProgressSink progressSink, IntPtr parentHwnd)
      {
         return new FileOperationWrapper(progressSink, parentHwnd);
      }
   }

   /// <summary>
   /// Progress sink that records the paths of items whose operation finished directly inside the
   /// destination folder. FinishedItems stays null until StartOperations runs, so callers must
   /// allow for null, as DoMove does. The pre-operation, timer, progress and new-item callbacks do
   /// nothing.
   /// </summary>
   [ExcludeFromCodeCoverage]
   internal sealed class FileOperationProgressSink : IFileOperationProgressSink
   {
      public List<string> FinishedItems { get; private set; }
      /// <summary>
      /// An item that finishes with this result code is not recorded.
      /// </summary>
      const uint COPYENGINE_S_MERGE = 0x00270006;
      public FileOperationProgressSink(string destinationFolder)
      {
         _destinationFolder = destinationFolder;
      }
      public void StartOperations()
      {
         FinishedItems = new List<string>();
      }
      public void FinishOperations(uint hr) { }
      public void PreRenameItem(uint flags, IShellItem item, string newName) { }
      public void PostRenameItem(uint flags, IShellItem item, string newName, uint hr, IShellItem newItem)
      {
         FinishItem(hr, newItem);
      }
      public void PreMoveItem(uint flags, IShellItem item, IShellItem dest, string newName) { }
      public void PostMoveItem(uint flags, IShellItem item, IShellItem dest, string newName, uint hr, IShellItem newItem)
      {
         FinishItem(hr, newItem);
      }
      public void PreCopyItem(uint flags, IShellItem item, IShellItem dest, string newName) { }
      public void PostCopyItem(uint flags, IShellItem item, IShellItem dest, string newName, uint hr, IShellItem newItem)
      {
         FinishItem(hr, newItem);
      }
      public void PreDeleteItem(uint flags, IShellItem item) { }
      public void PostDeleteItem(uint flags, IShellItem item, uint hr, IShellItem newItem)
      {
         FinishItem(hr, newItem);
      }
      public void PreNewItem(uint flags, IShellItem dest, string newName) { }
      public void PostNewItem(uint flags, IShellItem dest, string newName, string templateName, uint fileAttributes, uint hr, IShellItem newItem) { }
      public void UpdateProgress(uint total, uint soFar) { }
      public void ResetTimer() { }
      public void PauseTimer() { }
      public void ResumeTimer() { }
      /// <summary>
      /// Records an item only when its result is not COPYENGINE_S_MERGE, it has a file-system path,
      /// and its parent folder equals the destination, ignoring case. Example: with destination
      /// "E:\Lib", "E:\Lib\shot.png" is recorded, but "E:\Lib\Metadata\t.png" is not, because its
      /// parent is the subfolder.
      /// </summary>
      private void FinishItem(uint hr, IShellItem item)
      {
         if (hr != COPYENGINE_S_MERGE && item != null)
         {
            item.GetDisplayName(SIGDN.SIGDN_FILESYSPATH, out IntPtr displayName);
            if (displayName != IntPtr.Zero)
            {
               var newPath = Marshal.PtrToStringAuto(displayName);
               // The display name is memory allocated by the shell, so it is freed right after
               // being copied into a managed string.
               Marshal.FreeCoTaskMem(displayName);
               var directory = System.IO.Path.GetDirectoryName(newPath);
               if (directory.Equals(_destinationFolder, StringComparison.InvariantCultureIgnoreCase))
               {
                  FinishedItems.Add(newPath);
               }
            }
         }
      }
      private readonly string _destinationFolder;
   }

   /// <summary>
   /// Moves the library folder's contents after a confirmation box. Whatever the outcome, it keeps
   /// the library store's directory, reindexing and moving flags consistent.
   /// </summary>
   internal sealed class LibraryMover : ILibraryMover
   {
      public LibraryMover(IFileOperationWrapperFactory fileOperationWrapperFactory, IOpenLibraryFileHandler openLibraryFileHandler, ILibraryStore libraryStore, SnagitCommonDotNet.Utilities.Wrappers.IDirectory directory, SnagitCommonDotNet.Utilities.IParentWindowWrapper parentWindow, SnagitCommonDotNet.Utilities.MessageBoxes.IMessageBoxFactory messageBoxFactory)
      {
         _fileOperationWrapperFactory = fileOperationWrapperFactory;
         _openLibraryFileHandler = openLibraryFileHandler;
         _libraryStore = libraryStore;
         _directory = directory;
         _parentWindow = parentWindow;
         _messageBoxFactory = messageBoxFactory;
      }

      /// <summary>
      /// Returns false without prompting if the destination isn't writable, and true without
      /// prompting if it is the current folder, ignoring case. Otherwise the result stays false
      /// unless the confirmation callback ran DoMove before ShowMessageBox returned.
      /// </summary>
      public bool MoveLibrary(string newLocation)
      {
         if (!_directory.CanWriteToDirectory(newLocation))
         {
            return false;
         }

         var currentLocation = _libraryStore.LibraryDirectory;

         if (currentLocation.Equals(newLocation, StringComparison.InvariantCultureIgnoreCase))
         {
            return true;
         }

         var moveSuccessful = false;

         void callback(object s, SnagitCommonDotNet.Utilities.MessageBoxes.CustomMessageBoxEventArgs args)
         {
            // Only button id 1 starts the move, and the sender element is disabled before the move
            // begins.
            if (s is System.Windows.UIElement element && args.ButtonId == 1u)
            {
               element.IsEnabled = false;
               moveSuccessful = DoMove(currentLocation, newLocation);
            }
         }
         _messageBoxFactory.ShowMessageBox(SnagitCommonDotNet.Utilities.MessageBoxes.MessageBoxType.ConfirmLibraryMove, callback, false);

         return moveSuccessful;
      }

      private bool DoMove(string currentLocation, string newLocation)
      {
         // Gives up without touching the store if any item is still open after the handler has
         // been asked to close everything.
         _openLibraryFileHandler.CloseAllItems();
         if (_openLibraryFileHandler.GetNumberOfItems() > 0)
         {
            return false;
         }

         var moveSuccessful = true;

         // Only top-level files that LibraryUtils.IsLibraryFile accepts are moved. Other files and
         // subfolders stay behind, except the metadata folder added below.
         var itemsToMove = _directory.GetFiles(currentLocation, "*", System.IO.SearchOption.TopDirectoryOnly).Where(LibraryUtils.IsLibraryFile).ToList();
         // Metadata\Thumbs has to move as a single folder, otherwise we can end up with multiple merge dialogs
         var aggregateThumbsDirectory = _libraryStore.LibraryMetadataDirectory;
         if (_directory.Exists(aggregateThumbsDirectory))
         {
            itemsToMove.Add(aggregateThumbsDirectory);
         }
         try
         {
            // Reindexing stays off for the whole move. The finally block switches it back on and
            // clears IsMoving on every path, including exceptions.
            _libraryStore.EnableReindexingOnFolderChange = false;
            // With nothing to move, moveSuccessful stays true. The store is then simply pointed at
            // the new folder, and the old folder is deleted if empty.
            if (itemsToMove.Any())
            {
               // The store's directory is blank while files are in transit; the finally block
               // always sets it to the new folder or the old one.
               _libraryStore.LibraryDirectory = "";
               _libraryStore.IsMoving = true;
               var progressSink = new FileOperationProgressSink(newLocation);
               moveSuccessful = MoveItems(itemsToMove, newLocation, progressSink);
               if (!moveSuccessful && progressSink.FinishedItems?.Any() == true)
               {
                  // Partial failure sends the already-moved items back to the old folder, with no
                  // UI and no confirmations, before the store is pointed back at the old folder.
                  if (!MoveItems(progressSink.FinishedItems, currentLocation, null, false))
                  {
                     ObsaDex.Logging.Log.Warning($"Library move rollback failed; items left in {newLocation}");
                  }
               }
            }
         }
         catch (Exception)
         {
            // Any exception counts as failure, including one from MoveItems other than
            // COMException.
            moveSuccessful = false;
         }
         finally
         {
            if (moveSuccessful)
            {
               _libraryStore.LibraryDirectory = newLocation;

               // The old folder is removed only if the move left it empty; the result of the
               // delete is discarded.
               _ = _directory.DeleteIfEmpty(currentLocation);
            }
            else
            {
               _libraryStore.LibraryDirectory = currentLocation;
            }

            _libraryStore.EnableReindexingOnFolderChange = true;
            _libraryStore.IsMoving = false;
         }

         return moveSuccessful;
      }

      /// <summary>
      /// Runs one shell move of all the paths into newLocation. With showUI false, extra flags
      /// suppress error dialogs and confirmations. A COMException yields false, and other
      /// exceptions reach the caller.
      /// </summary>
      private bool MoveItems(IEnumerable<string> paths, string newLocation, IFileOperationProgressSink progressSink, bool showUI = true)
      {
         var moveSuccess = false;
         try
         {
            using (var fileOperation = _fileOperationWrapperFactory.CreateWrapper(progressSink, _parentWindow.Handle))
            {
               var moveFlags = FileOperationFlags.FOFX_NOCOPYHOOKS | FileOperationFlags.FOFX_NOMINIMIZEBOX;

               if (!showUI)
               {
                  moveFlags |= FileOperationFlags.FOF_NOERRORUI | FileOperationFlags.FOF_NOCONFIRMATION;
               }

               fileOperation.SetOperationFlags(moveFlags);

               moveSuccess = fileOperation.MoveItems(paths, newLocation);
               // PerformOperations runs only if queuing the move succeeded.
               moveSuccess = moveSuccess && fileOperation.PerformOperations();
            }

         }
         catch (COMException)
         {
            return false;
         }

         return moveSuccess;
      }

      private readonly IFileOperationWrapperFactory _fileOperationWrapperFactory;
      private readonly IOpenLibraryFileHandler _openLibraryFileHandler;
      private readonly ILibraryStore _libraryStore;
      private readonly SnagitCommonDotNet.Utilities.Wrappers.IDirectory _directory;
      private readonly SnagitCommonDotNet.Utilities.IParentWindowWrapper _parentWindow;
      private readonly SnagitCommonDotNet.Utilities.MessageBoxes.IMessageBoxFactory _messageBoxFactory;
   }

   /// <summary>
   /// Owns one COM file-operation object, created when the wrapper is constructed. MoveItems queues
   /// moves, PerformOperations executes them, and Dispose unadvises the sink and releases the
   /// object.
   /// </summary>
   [ExcludeFromCodeCoverage]
   internal sealed class FileOperationWrapper : IFileOperationWrapper
   {
      public FileOperationWrapper(IFileOperationProgressSink progressSink, IntPtr parentHwnd)
      {
         // A null sink is never advised, which leaves the cookie at 0; Dispose reads 0 as nothing
         // to unadvise.
         if (progressSink != null)
         {
            _progressSinkCookie = _fileOperation.Advise(progressSink);
         }
         _fileOperation.SetOwnerWindow(parentHwnd);
      }

      public void SetOperationFlags(FileOperationFlags operationFlags)
      {
         _fileOperation.SetOperationFlags(operationFlags);
      }

      /// <summary>
      /// Queues a move of all the sources into the destination. Returns true only if both shell
      /// items were built and the queuing call returned 0. Sources that can't be resolved are
      /// dropped while the array is built. Any exception becomes false, and the temporary shell
      /// items are released in every case.
      /// </summary>
      public bool MoveItems(IEnumerable<string> sourcePaths, string destinationPath)
      {
         IShellItemArray shellSourceItemArray = null;
         IShellItem shellDestItem = null;

         try
         {
            if (FileOperationUtils.CreateShellItemArrayFromPathList(sourcePaths, out shellSourceItemArray) &&
               FileOperationUtils.CreateShellItemFromPath(destinationPath, out shellDestItem) &&
               FileOperationUtils.Succeeded(_fileOperation.MoveItems(shellSourceItemArray, shellDestItem)))
            {
               // Counts queued moves so that PerformOperations knows whether there is work to do.
               _pendingOperationCount++;
               return true;
            }
         }
         catch
         {
            //Unable to get moves to apply
         }
         finally
         {
            FileOperationUtils.DisposeComObject(ref shellSourceItemArray);
            FileOperationUtils.DisposeComObject(ref shellDestItem);
         }

         return false;
      }

      /// <summary>
      /// With nothing queued, returns true without calling the COM object. On success the count is
      /// reset; on failure it is kept.
      /// </summary>
      public bool PerformOperations()
      {
         if (_pendingOperationCount > 0)
         {
            if (!FileOperationUtils.Succeeded(_fileOperation.PerformOperations()))
            {
               return false;
            }

            _pendingOperationCount = 0;
         }

         return true;
      }

      public void Dispose()
      {
         if (_progressSinkCookie != 0)
         {
            _fileOperation.Unadvise(_progressSinkCookie);
         }

         FileOperationUtils.DisposeComObject(ref _fileOperation);
      }

      private readonly uint _progressSinkCookie;
      /// <summary>
      /// CLSID used to create the COM object that _fileOperation casts to IFileOperation.
      /// </summary>
      private static readonly Type FileOperationType = Type.GetTypeFromCLSID(new Guid("3ad05575-8857-4850-9277-11b85bdb8e09"));
      private IFileOperation _fileOperation = (IFileOperation)Activator.CreateInstance(FileOperationType);
      private int _pendingOperationCount;
   }

   [ExcludeFromCodeCoverage]
   internal static class FileOperationUtils
   {
      /// <summary>
      /// Parses a path into a shell item using the interface ID in _shellItemGuid; returns true
      /// when an item came back.
      /// </summary>
      public static bool CreateShellItemFromPath(string filePath, out IShellItem shellItem)
      {
         shellItem = (IShellItem)NativeMethods.SHCreateItemFromParsingName(filePath, null, ref _shellItemGuid);

         return shellItem != null;
      }

      /// <summary>
      /// Converts each path to a shell item and then to an ID list, skipping any path where either
      /// step fails, and builds one shell item array from the collected lists. Example: three paths
      /// with one unresolvable give a two-item array. The ID lists are freed in the finally block
      /// whatever happens. False with a null array means nothing resolved, the array call failed,
      /// or an exception was thrown.
      /// </summary>
      public static bool CreateShellItemArrayFromPathList(IEnumerable<string> filePaths, out IShellItemArray shellItemArray)
      {
         var pidls = new List<NativeMethods.PIDLIST_ABSOLUTE>();

         try
         {
            foreach (var filePath in filePaths)
            {
               IShellItem shellItem = null;

               try
               {
                  if (CreateShellItemFromPath(filePath, out shellItem))
                  {
                     if (Succeeded(NativeMethods.SHGetIDListFromObject(shellItem, out var pidl)))
                     {
                        pidls.Add(pidl);
                     }
                  }
               }
               finally
               {
                  // Each intermediate shell item is released straight away; only its ID list is
                  // kept.
                  DisposeComObject(ref shellItem);
               }
            }

            if (pidls.Any())
            {
               var pidlArray = pidls.ToArray();

               if (Succeeded(NativeMethods.SHCreateShellItemArrayFromIDLists(pidlArray.Length, pidlArray, out shellItemArray)))
               {
                  return true;
               }
            }
         }
         catch
         {
         }
         finally
         {
            foreach (var pidl in pidls)
            {
               Marshal.FreeCoTaskMem(pidl.Ptr);
            }
         }

         shellItemArray = null;

         return false;
      }

      /// <summary>
      /// Fully releases the runtime callable wrapper and nulls the caller's reference, so a second
      /// call does nothing.
      /// </summary>
      public static void DisposeComObject<T>(ref T comObject) where T : class
      {
         if (comObject != null)
         {
            Marshal.FinalReleaseComObject(comObject);
            comObject = null;
         }
      }

      /// <summary>
      /// Only exactly 0 (S_OK) counts as success; other success codes such as S_FALSE (1) are
      /// treated as failure.
      /// </summary>
      public static bool Succeeded(int returnValue) { return returnValue == 0; }

      /// <summary>
      /// This static field is not readonly because it is passed by ref to
      /// SHCreateItemFromParsingName.
      /// </summary>
      private static Guid _shellItemGuid = new Guid("43826d1e-e718-42ee-bc55-a1e261c37bfe");
   }
}
