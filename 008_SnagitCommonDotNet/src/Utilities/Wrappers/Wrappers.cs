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
    }

    /// <summary>IDirectory over System.IO; each operation reports success instead of throwing.</summary>
    public class DirectoryWrapper : IDirectory
    {
        public bool Exists(string path) => Directory.Exists(path);

        public bool DeleteIfExists(string path) => Try(() =>
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        });

        public bool CreateDirectoryIfItDoesntExist(string path) => Try(() => Directory.CreateDirectory(path));

        public bool Move(string sourcePath, string destinationPath) => Try(() => Directory.Move(sourcePath, destinationPath));

        public string[] GetFiles(string path, string searchPattern, SearchOption searchOption) =>
            Directory.Exists(path) ? Directory.GetFiles(path, searchPattern, searchOption) : new string[0];

        public System.Collections.Generic.IEnumerable<string> GetDirectories(string path) =>
            Directory.Exists(path) ? Directory.GetDirectories(path) : Enumerable.Empty<string>();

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
    }

    public class EnvironmentWrapper : IEnvironment
    {
        public string GetFolderPath(Environment.SpecialFolder folder) => Environment.GetFolderPath(folder);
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
