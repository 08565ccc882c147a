/*
 * Appends timestamped lines to a rotating set of numbered log files named after the application
 * id, in a fixed folder under the user's application-data directory. Each Write makes sure the
 * folder exists, picks a file by scanning the numbered files, and appends to it. IO errors during
 * the append are swallowed, so that line is lost.
 */
using System;
using System.IO;

namespace ObsaDex.MobileConnect
{
    public class RequestLogWriter : IRequestLogWriter
    {
        private readonly HttpServer.IServerInfoProvider _serverInfoProvider;
        private readonly IFileSystem _fileSystem;

        public long LogFileMaxSize
        {
            get => _logFileMaxSize;
            set => _logFileMaxSize = value;
        }

        /// <summary>
        /// Default limit of one mebibyte; a file is reused while its length stays below this.
        /// </summary>
        private long _logFileMaxSize = 1048576L;

        public int MaxLogFileCount
        {
            get => _maxLogFileCount;
            set => _maxLogFileCount = value;
        }

        static readonly string _logPath = GetLogPath();
        private string _logFileName;
        private int _maxLogFileCount = 9;

        public RequestLogWriter(HttpServer.IServerInfoProvider serverInfoProvider, IFileSystem fileSystem)
        {
            _serverInfoProvider = serverInfoProvider;
            _fileSystem = fileSystem;
        }

        private string GetLogFileName()
        {
            var applicationName = _serverInfoProvider.GetApplicationId();
            // With nine files, if 1 to 3 exist and are full and 4 is missing, file 5 is deleted
            // and 4 is returned. If 9 is the missing one, 9 % 9 + 1 selects file 1 for deletion.
            // Deleting the next number keeps a gap ahead of the current file.
            for (var i = 1; i <= MaxLogFileCount; i++)
            {
                var possibleFileName = $"{applicationName}_Requests{i}.log";
                var possibleLogFile = Path.Combine(_logPath, possibleFileName);
                if (!_fileSystem.FileExists(possibleLogFile))
                {
                    var staleFileNumber = (i % MaxLogFileCount) + 1;
                    var staleFileName = $"{applicationName}_Requests{staleFileNumber}.log";
                    _fileSystem.DeleteFile(Path.Combine(_logPath, staleFileName));
                    return possibleFileName;
                }
                if (_fileSystem.GetFileLength(possibleLogFile) < LogFileMaxSize)
                {
                    return $"{applicationName}_Requests{i}.log";
                }
            }
            // Reached when every numbered file exists at or over the limit, or when
            // MaxLogFileCount is below 1; writing then goes to file 1.
            return applicationName + "_Requests1.log";
        }

        private static string GetLogPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ObsaDex\\SOLVOFENConnect\\Logs");
        }

        public void Write(string dataToLog)
        {
            EnsureLogFileDirectoryExists();

            _logFileName = GetLogFileName();
            AppendToLogFile(dataToLog);
        }

        private void EnsureLogFileDirectoryExists()
        {
            if (!_fileSystem.DirectoryExists(_logPath))
            {
                _fileSystem.CreateDirectory(_logPath);
            }
        }

        private void AppendToLogFile(string data)
        {
            var now = DateTime.Now;
            var logFile = Path.Combine(_logPath, _logFileName);
            // The date and time use the current culture's short date and long time formats.
            var formattedData = $"[{now.ToShortDateString()} {now.ToLongTimeString()}] {data}{Environment.NewLine}";
            try
            {
                _fileSystem.AppendAllText(logFile, formattedData);
            }
            catch (IOException)
            {
            }
        }
    }
}
