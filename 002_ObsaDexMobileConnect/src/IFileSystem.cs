using System.IO;

namespace ObsaDex.MobileConnect
{
    /// <summary>
    /// The file operations the request log needs.
    /// </summary>
    public interface IFileSystem
    {
        bool FileExists(string path);
        void DeleteFile(string path);
        long GetFileLength(string path);
        bool DirectoryExists(string path);
        void CreateDirectory(string path);
        void AppendAllText(string path, string contents);
    }

    /// <summary>
    /// IFileSystem over System.IO.
    /// </summary>
    public class FileSystem : IFileSystem
    {
        public bool FileExists(string path) => File.Exists(path);

        public void DeleteFile(string path) => File.Delete(path);

        public long GetFileLength(string path) => new FileInfo(path).Length;

        public bool DirectoryExists(string path) => Directory.Exists(path);

        public void CreateDirectory(string path) => Directory.CreateDirectory(path);

        public void AppendAllText(string path, string contents) => File.AppendAllText(path, contents);
    }
}
