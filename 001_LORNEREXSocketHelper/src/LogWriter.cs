/*
 * Appends timestamped lines to Log\<name>.log under the current directory, creating the folder
 * when the writer is built. One static lock is shared by every instance, so appends from a receive
 * thread and a sender never overlap.
 */
using System;
using System.IO;

namespace LORNEREX.CommonHelper
{
    /// <summary>
    /// 日志记录：每行带时间戳，追加到当前目录 Log 文件夹下以名称命名的文件；接收线程和发送方可同时调用
    /// </summary>
    class LogWriter
    {
        private static readonly object fileLock = new object();
        private readonly string filePath;

        public LogWriter(string name)
        {
            string dir = Path.Combine(Environment.CurrentDirectory, "Log");
            Directory.CreateDirectory(dir);
            filePath = Path.Combine(dir, name + ".log");
        }

        /// <summary>
        /// 记录一行日志
        /// </summary>
        public void RecordLog(string message)
        {
            lock (fileLock)
            {
                // The timestamp is local time to the millisecond. Each call opens, appends and
                // closes the file, so nothing stays open between lines.
                File.AppendAllText(filePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}{Environment.NewLine}");
            }
        }

        /// <summary>
        /// 记录异常
        /// </summary>
        public void RecordError(Exception e)
        {
            RecordLog(e.ToString());
        }
    }
}
