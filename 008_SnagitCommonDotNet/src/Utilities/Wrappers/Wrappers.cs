using System;
using System.IO;
using System.Linq;

namespace SnagitCommonDotNet.Utilities.Wrappers
{
    /// <summary>Folder operations, so callers can be given another file system.</summary>
    public interface IDirectory
    {
        bool Exists(string path);
        bool DeleteIfExists(string path);
        bool CreateDirectoryIfItDoesntExist(string path);
        bool Move(string sourcePath, string destinationPath);
        string[] GetFiles(string path, string searchPattern, SearchOption searchOption);
        System.Collections.Generic.IEnumerable<string> GetDirectories(string path);
        System.Collections.Generic.IEnumerable<string> Enumerate(string path, string searchPattern);
        bool CanWriteToDirectory(string path);
        bool EditAttributesOfFolder(string path, uint attributesToSet, uint attributesToRemove);
        bool DeleteIfEmpty(string path);
        string GetDirectoryRoot(string path);
    }

    /// <summary>IDirectory over System.IO; each operation reports success instead of throwing.</summary>
    public class DirectoryWrapper : IDirectory
    {
        public bool Exists(string path) => System.IO.Directory.Exists(path);

        /// <summary>
        /// Deletes recursively, contents included. A missing folder counts as success. Only IO and
        /// access errors turn into false.
        /// </summary>
        public bool DeleteIfExists(string path) => Try(() =>
        {
            if (System.IO.Directory.Exists(path))
            {
                System.IO.Directory.Delete(path, true);
            }
        });

        /// <summary>
        /// CreateDirectory does nothing for a folder that already exists, so an existing path also
        /// returns true.
        /// </summary>
        public bool CreateDirectoryIfItDoesntExist(string path) => Try(() => System.IO.Directory.CreateDirectory(path));

        public bool Move(string sourcePath, string destinationPath) => Try(() =>
        {
            // The destination's parent is created first because Directory.Move fails when that
            // parent is missing.
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
            System.IO.Directory.Move(sourcePath, destinationPath);
        });

        /// <summary>
        /// A missing folder gives an empty array instead of a DirectoryNotFoundException.
        /// </summary>
        public string[] GetFiles(string path, string searchPattern, SearchOption searchOption) =>
            System.IO.Directory.Exists(path) ? System.IO.Directory.GetFiles(path, searchPattern, searchOption) : new string[0];

        public System.Collections.Generic.IEnumerable<string> GetDirectories(string path) =>
            System.IO.Directory.Exists(path) ? System.IO.Directory.GetDirectories(path) : Enumerable.Empty<string>();

        /// <summary>
        /// EnumerateFiles is lazy, so errors after the existence check surface while the caller
        /// iterates, outside any Try.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> Enumerate(string path, string searchPattern) =>
            System.IO.Directory.Exists(path) ? System.IO.Directory.EnumerateFiles(path, searchPattern) : Enumerable.Empty<string>();

        /// <summary>Whether a file can be created in the folder (one is written and removed).</summary>
        public bool CanWriteToDirectory(string path) => Try(() =>
        {
            // The GUID in "N" form (32 hex digits) keeps the probe from matching an existing file.
            // The probe is deleted at once.
            var probe = Path.Combine(path, Guid.NewGuid().ToString("N") + ".tmp");
            File.WriteAllText(probe, "");
            File.Delete(probe);
        });

        public bool EditAttributesOfFolder(string path, uint attributesToSet, uint attributesToRemove) => Try(() =>
        {
            var info = new DirectoryInfo(path);
            // Bits are set before they are removed, so a bit in both masks ends up cleared.
            // Example: Directory 0x10, set 0x2, remove 0x1 gives 0x12.
            info.Attributes = (FileAttributes)(((uint)info.Attributes | attributesToSet) & ~attributesToRemove);
        });

        /// <summary>
        /// The &amp;&amp; order means a folder is deleted only if it exists and is empty. The
        /// non-recursive Delete throws if an entry appears meanwhile, and Try turns that into
        /// false.
        /// </summary>
        public bool DeleteIfEmpty(string path) => System.IO.Directory.Exists(path) && !System.IO.Directory.EnumerateFileSystemEntries(path).Any() && Try(() => System.IO.Directory.Delete(path));

        public string GetDirectoryRoot(string path) => System.IO.Directory.GetDirectoryRoot(path);

        /// <summary>
        /// DirectoryNotFoundException and PathTooLongException derive from IOException and also
        /// become false. Argument and other exceptions still propagate.
        /// </summary>
        private static bool Try(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }
    }

    public interface IEnvironment
    {
        string GetFolderPath(Environment.SpecialFolder folder);
        string ExpandEnvironmentVariables(string name);
        string GetEnvironmentVariable(string variable, EnvironmentVariableTarget target);
    }

    public class EnvironmentWrapper : IEnvironment
    {
        public string GetFolderPath(Environment.SpecialFolder folder) => Environment.GetFolderPath(folder);

        public string ExpandEnvironmentVariables(string name) => Environment.ExpandEnvironmentVariables(name);

        public string GetEnvironmentVariable(string variable, EnvironmentVariableTarget target) => Environment.GetEnvironmentVariable(variable, target);
    }

    public static class DirectoryIconExtensions
    {
        /// <summary>The shell's icon for a folder or file (Windows); null elsewhere.</summary>
        public static System.Windows.Media.ImageSource GetIcon(this IDirectory directory, string path)
        {
            // shell32 and user32 exist only on Windows NT, so other platforms return before the
            // P/Invoke.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return null;
            }
            var info = new SHFILEINFO();
            // With SHGFI_ICON a zero return means failure, and hIcon is then not a handle to free.
            if (SHGetFileInfo(path, 0, ref info, (uint)System.Runtime.InteropServices.Marshal.SizeOf(info), SHGFI_ICON | SHGFI_LARGEICON) == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(info.hIcon, System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                // The caller owns the icon handle. It is destroyed even when creating the bitmap
                // source throws.
                DestroyIcon(info.hIcon);
            }
        }

        private const uint SHGFI_ICON = 0x100;
        /// <summary>
        /// This flag adds no bit. Large is the size the call gives when no size flag is set.
        /// </summary>
        private const uint SHGFI_LARGEICON = 0x0;

        /// <summary>
        /// The layout must match the native Unicode SHFILEINFO: 260 and 80 characters.
        /// Marshal.SizeOf(info) passes that size.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [System.Runtime.InteropServices.DllImport("shell32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string path, uint attributes, ref SHFILEINFO info, uint size, uint flags);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr icon);
    }

    public interface IFileAccessor
    {
        bool Exists(string path);
        string ReadAllText(string path);
    }

    public class FileAccessor : IFileAccessor
    {
        public bool Exists(string path) => File.Exists(path);

        public string ReadAllText(string path) => File.ReadAllText(path);
    }
}
