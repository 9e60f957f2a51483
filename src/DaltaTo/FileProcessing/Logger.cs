/*
 * Appends multi-line entries to one dated log file in a Logs folder beside the application. A lock
 * serialises writers so entries from different threads never interleave. Before each write the
 * file size is checked, and at 10 MiB the file is shifted into numbered backups so a fresh file is
 * started. Any failure while logging or rotating is swallowed, so callers never get an exception
 * from the logger. The level helpers all funnel into Log.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace DaltaTo.FileProcessing
{
    public class Logger
    {
        private static readonly Lazy<Logger> _instance = new Lazy<Logger>(() => new Logger());
        public static Logger Instance => _instance.Value;
        
        private readonly string _logFilePath;
        private readonly object _lockObject = new object();
        /// <summary>
        /// 10 * 1024 * 1024 = 10,485,760 bytes; a file at or above this size is rotated before the
        /// next entry is written.
        /// </summary>
        private readonly int _maxLogFileSize = 10 * 1024 * 1024;
        private readonly int _maxLogBackupCount = 5;

        private Logger()
        {
            var logDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            if (!Directory.Exists(logDirectory))
            {
                Directory.CreateDirectory(logDirectory);
            }

            // The name is fixed when the single instance is created, so a long-running process
            // keeps writing to the same dated file.
            _logFilePath = Path.Combine(logDirectory, $"FileProcessor_{DateTime.Now:yyyyMMdd}.log");
        }

        public void Log(LogLevel level, string message, Exception exception = null)
        {
            try
            {
                lock (_lockObject)
                {
                    // Rotation runs inside the lock, so no other thread appends while the file is
                    // being renamed.
                    CheckLogFileSize();

                    var logEntry = new StringBuilder();
                    logEntry.AppendLine($"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}]");
                    logEntry.AppendLine($"[{level}]");
                    // Each entry puts the timestamp, level, managed thread id and message on
                    // separate lines. Optional exception details follow, then an 80-dash
                    // separator.
                    logEntry.AppendLine($"[{Thread.CurrentThread.ManagedThreadId}]");
                    logEntry.AppendLine($"{message}");

                    if (exception != null)
                    {
                        logEntry.AppendLine($"Exception: {exception.GetType().Name}");
                        logEntry.AppendLine($"Message: {exception.Message}");
                        logEntry.AppendLine($"StackTrace: {exception.StackTrace}");
                        if (exception.InnerException != null)
                        {
                            logEntry.AppendLine($"Inner Exception: {exception.InnerException.Message}");
                        }
                    }

                    logEntry.AppendLine(new string('-', 80));

                    File.AppendAllText(_logFilePath, logEntry.ToString(), Encoding.UTF8);
                }
            }
            catch (Exception)
            {
            }
        }

        public void Debug(string message)
        {
            Log(LogLevel.Debug, message);
        }

        public void Info(string message)
        {
            Log(LogLevel.Info, message);
        }

        public void Warning(string message, Exception exception = null)
        {
            Log(LogLevel.Warning, message, exception);
        }

        public void Error(string message, Exception exception = null)
        {
            Log(LogLevel.Error, message, exception);
        }

        public void Fatal(string message, Exception exception = null)
        {
            Log(LogLevel.Fatal, message, exception);
        }

        private void CheckLogFileSize()
        {
            try
            {
                if (File.Exists(_logFilePath))
                {
                    var fileInfo = new FileInfo(_logFilePath);
                    if (fileInfo.Length >= _maxLogFileSize)
                    {
                        RotateLogFile();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void RotateLogFile()
        {
            try
            {
                var directory = Path.GetDirectoryName(_logFilePath);
                var fileName = Path.GetFileNameWithoutExtension(_logFilePath);
                var extension = Path.GetExtension(_logFilePath);

                // Walks from the highest index down so each target name is free before the file
                // below moves into it, since File.Move fails when the target exists. Example with
                // _1 to _4 present: _4 is deleted, then _3 moves to _4, _2 to _3 and _1 to _2, and
                // the current file becomes _1.
                for (int i = _maxLogBackupCount - 1; i >= 1; i--)
                {
                    var oldFile = Path.Combine(directory, $"{fileName}_{i}{extension}");
                    var newFile = Path.Combine(directory, $"{fileName}_{i + 1}{extension}");

                    if (File.Exists(oldFile))
                    {
                        if (i == _maxLogBackupCount - 1)
                        {
                            File.Delete(oldFile);
                        }
                        else
                        {
                            File.Move(oldFile, newFile);
                        }
                    }
                }

                var backupFile = Path.Combine(directory, $"{fileName}_1{extension}");
                // The live file is moved away, so the next AppendAllText creates a new, empty file
                // under the original name.
                File.Move(_logFilePath, backupFile);
            }
            catch (Exception)
            {
            }
        }

        public string GetLogFilePath()
        {
            return _logFilePath;
        }

        public void ClearLogs()
        {
            try
            {
                var logDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                if (Directory.Exists(logDirectory))
                {
                    var directory = new DirectoryInfo(logDirectory);
                    // The pattern also matches the numbered backups, since they keep the .log
                    // extension.
                    foreach (var file in directory.GetFiles("FileProcessor_*.log"))
                    {
                        file.Delete();
                    }
                    // This entry recreates the current log file right after it was deleted.
                    Info("日志已清空");
                }
            }
            catch (Exception ex)
            {
                Error("清空日志失败", ex);
            }
        }
    }
}
