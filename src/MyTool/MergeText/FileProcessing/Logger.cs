/*
 * Writes plain-text, multi-line log entries for the whole program to one file, in a Logs folder
 * beside the application, named with the date the logger was created. The singleton holds one
 * lock, so each Log call checks the size, rotates the file when needed and appends as one step.
 * Every level method funnels into Log. Writes, size checks and rotation each swallow their own
 * errors, so logging does not throw into callers. ClearLogs deletes the current file and the
 * rotated files.
 */
using System;
using System.IO;
using System.Text;

namespace MyTool.MergeText.FileProcessing
{
    /// <summary>
    /// 日志级别枚举
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// 调试级别
        /// </summary>
        Debug = 0,

        /// <summary>
        /// 信息级别
        /// </summary>
        Info = 1,

        /// <summary>
        /// 警告级别
        /// </summary>
        Warning = 2,

        /// <summary>
        /// 错误级别
        /// </summary>
        Error = 3,

        /// <summary>
        /// 致命错误级别
        /// </summary>
        Fatal = 4
    }

    /// <summary>
    /// 日志记录器
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Lazy creates the instance on first use and, in its default mode, only once across
        /// threads, so every class shares the same file and lock.
        /// </summary>
        private static readonly Lazy<Logger> _instance = new Lazy<Logger>(() => new Logger());
        private readonly object _lockObject = new object();
        private readonly string _logFilePath;
        /// <summary>
        /// 10 * 1024 * 1024 = 10,485,760 bytes. The size is checked before each write, so a file
        /// can exceed this by up to one entry before it rotates.
        /// </summary>
        private readonly int _maxLogFileSize = 10 * 1024 * 1024; // 10MB
        /// <summary>
        /// With 5, rotation keeps numbered backups _1 through _4 (see RotateLogFile).
        /// </summary>
        private readonly int _maxLogBackupCount = 5;

        /// <summary>
        /// 获取单例实例
        /// </summary>
        public static Logger Instance => _instance.Value;

        private Logger()
        {
            // 使用纯文本日志文件
            string logDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            if (!Directory.Exists(logDirectory))
            {
                Directory.CreateDirectory(logDirectory);
            }

            // The date is read once, here, so a long-running process keeps writing to the file
            // named for the day it started.
            _logFilePath = Path.Combine(logDirectory, $"FileProcessor_{DateTime.Now:yyyyMMdd}.log");
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="level">日志级别</param>
        /// <param name="message">日志消息</param>
        /// <param name="exception">异常对象（可选）</param>
        public void Log(LogLevel level, string message, Exception exception = null)
        {
            try
            {
                // The size check, rotation and append share one lock, so concurrent threads cannot
                // interleave entries or rotate the same file twice.
                lock (_lockObject)
                {
                    CheckLogFileSize();

                    var logBuilder = new StringBuilder();
                    // Each entry spans several lines: timestamp, level name such as [Warning],
                    // managed thread id, message, optional exception details, then an 80-dash
                    // separator.
                    logBuilder.AppendLine($"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}]");
                    logBuilder.AppendLine($"[{level}]");
                    logBuilder.AppendLine($"[{System.Threading.Thread.CurrentThread.ManagedThreadId}]");
                    logBuilder.AppendLine(message);
                    
                    if (exception != null)
                    {
                        logBuilder.AppendLine($"Exception: {exception.GetType().Name}");
                        logBuilder.AppendLine($"Message: {exception.Message}");
                        logBuilder.AppendLine($"StackTrace: {exception.StackTrace}");
                        if (exception.InnerException != null)
                        {
                            // Only the inner exception's message is written, not its type or stack
                            // trace.
                            logBuilder.AppendLine($"Inner Exception: {exception.InnerException.Message}");
                        }
                    }
                    logBuilder.AppendLine(new string('-', 80));

                    // AppendAllText opens, writes and closes the file on every call, and creates
                    // the file if it is absent.
                    File.AppendAllText(_logFilePath, logBuilder.ToString(), Encoding.UTF8);
                }
            }
            catch (Exception)
            {
                // 日志写入失败时不影响主程序运行
            }
        }

        /// <summary>
        /// 记录调试日志
        /// </summary>
        /// <param name="message">日志消息</param>
        public void Debug(string message)
        {
            // Log applies no level filter, so Debug entries are written like any other level.
            Log(LogLevel.Debug, message);
        }

        /// <summary>
        /// 记录信息日志
        /// </summary>
        /// <param name="message">日志消息</param>
        public void Info(string message)
        {
            Log(LogLevel.Info, message);
        }

        /// <summary>
        /// 记录警告日志
        /// </summary>
        /// <param name="message">日志消息</param>
        /// <param name="exception">异常对象（可选）</param>
        public void Warning(string message, Exception exception = null)
        {
            Log(LogLevel.Warning, message, exception);
        }

        /// <summary>
        /// 记录错误日志
        /// </summary>
        /// <param name="message">日志消息</param>
        /// <param name="exception">异常对象（可选）</param>
        public void Error(string message, Exception exception = null)
        {
            Log(LogLevel.Error, message, exception);
        }

        /// <summary>
        /// 记录致命错误日志
        /// </summary>
        /// <param name="message">日志消息</param>
        /// <param name="exception">异常对象（可选）</param>
        public void Fatal(string message, Exception exception = null)
        {
            Log(LogLevel.Fatal, message, exception);
        }

        /// <summary>
        /// 检查日志文件大小并进行轮转
        /// </summary>
        private void CheckLogFileSize()
        {
            try
            {
                if (File.Exists(_logFilePath))
                {
                    var fileInfo = new FileInfo(_logFilePath);
                    // The file is rotated only if it exists and has reached the limit; if the
                    // check fails, rotation is skipped and the write goes ahead.
                    if (fileInfo.Length >= _maxLogFileSize)
                    {
                        RotateLogFile();
                    }
                }
            }
            catch (Exception)
            {
                // 日志文件大小检查失败时不影响主程序运行
            }
        }

        /// <summary>
        /// 轮转日志文件
        /// </summary>
        private void RotateLogFile()
        {
            try
            {
                string directory = Path.GetDirectoryName(_logFilePath);
                string fileNameWithoutExt = Path.GetFileNameWithoutExtension(_logFilePath);
                string extension = Path.GetExtension(_logFilePath);

                // 重命名现有备份文件
                for (int i = _maxLogBackupCount - 1; i >= 1; i--)
                {
                    // The counter runs downward so that each target name is free before a move.
                    // With 5, _4 is deleted, then _3 moves to _4, _2 to _3 and _1 to _2, leaving
                    // _1 free for the current file.
                    string oldBackup = Path.Combine(directory, $"{fileNameWithoutExt}_{i}{extension}");
                    string newBackup = Path.Combine(directory, $"{fileNameWithoutExt}_{i + 1}{extension}");

                    if (File.Exists(oldBackup))
                    {
                        if (i == _maxLogBackupCount - 1)
                        {
                            File.Delete(oldBackup);
                        }
                        else
                        {
                            File.Move(oldBackup, newBackup);
                        }
                    }
                }

                // 重命名当前日志文件
                string backupFile = Path.Combine(directory, $"{fileNameWithoutExt}_1{extension}");
                // If this move fails, the catch leaves the current file in place, and the pending
                // entry is still appended to it.
                File.Move(_logFilePath, backupFile);
            }
            catch (Exception)
            {
                // 日志轮转失败时不影响主程序运行
            }
        }

        /// <summary>
        /// 获取日志文件路径
        /// </summary>
        /// <returns>日志文件路径</returns>
        public string GetLogFilePath()
        {
            return _logFilePath;
        }

        /// <summary>
        /// 清空日志
        /// </summary>
        public void ClearLogs()
        {
            try
            {
                string logDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                if (Directory.Exists(logDirectory))
                {
                    // The pattern also matches rotated backups such as name_1.log, so every dated
                    // file and every backup is deleted.
                    var logFiles = new DirectoryInfo(logDirectory).GetFiles("FileProcessor_*.log");
                    foreach (var file in logFiles)
                    {
                        file.Delete();
                    }
                    // Writing this entry recreates today's file, so the folder is not empty
                    // afterwards.
                    this.Info("日志已清空");
                }
            }
            catch (Exception ex)
            {
                this.Error("清空日志失败", ex);
            }
        }
    }
}
