/*
 * Writes each timestamped line to the console and appends it to a per-day file
 * Log\<name>\yyyy-MM-dd.log under the current directory. Old day files are pruned only once, in
 * the constructor. ConsoleMessageError sends an exception's full text down the same path.
 */
using System;
using System.Globalization;
using System.IO;

namespace DataHelper
{
    /// <summary>
    /// 运行日志：每行带时间戳，输出到控制台并写入当前目录 Log\名称 文件夹下当天的文件；创建时删除该名称超过保留天数的文件
    /// </summary>
    public class LogRunConsole
    {
        private static readonly object fileLock = new object();
        private readonly string dir;

        /// <param name="name">日志名称</param>
        /// <param name="days">保留天数</param>
        public LogRunConsole(string name, int days)
        {
            dir = Path.Combine(Environment.CurrentDirectory, "Log", name);
            Directory.CreateDirectory(dir);
            foreach (string file in Directory.GetFiles(dir, "*.log"))
            {
                // Only files whose name parses exactly as yyyy-MM-dd are considered, and any other
                // .log file is left alone. The comparison is strict: with days 60, a file dated
                // today-61 is deleted and one dated today-60 is kept.
                if (DateTime.TryParseExact(Path.GetFileNameWithoutExtension(file), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime day)
                    && day < DateTime.Today.AddDays(-days))
                    File.Delete(file);
            }
        }

        /// <summary>
        /// 输出一行日志
        /// </summary>
        public void ConsoleMessage(string message)
        {
            // One DateTime.Now read supplies both the timestamp and the file name, so a line
            // written just after midnight carries the new date and goes into the new day's file.
            DateTime now = DateTime.Now;
            string line = $"{now:yyyy-MM-dd HH:mm:ss.fff} {message}";
            Console.WriteLine(line);
            lock (fileLock)
            {
                File.AppendAllText(Path.Combine(dir, now.ToString("yyyy-MM-dd") + ".log"), line + Environment.NewLine);
            }
        }

        /// <summary>
        /// 输出异常
        /// </summary>
        public void ConsoleMessageError(Exception ex)
        {
            ConsoleMessage(ex.ToString());
        }
    }
}
