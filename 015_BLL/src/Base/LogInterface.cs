using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace BLL.Base
{
    /// <summary>
    /// The application's log: one text file a day under App_Data/Logs of the running program, one entry a
    /// line (date, category, branch, user, title, message, tab-separated; line breaks in the text escaped).
    /// </summary>
    public static class LogInterface
    {
        public enum LogCategory
        {
            Error,
            Exception,
            Fatal,
            Warning,
            Information,
            Debug,
            Application,
            Database,
            Web,
            WorkFlow,
            Service,
            Performance,
            General,
            Go
        }

        public class LogEntry
        {
            public DateTime Date { get; set; }
            public LogCategory Category { get; set; }
            public int BranchId { get; set; }
            public int UserCode { get; set; }
            public string Title { get; set; }
            public string Message { get; set; }
        }

        private static readonly object FileLock = new object();

        private static string LogFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Logs");

        /// <summary>
        /// Logging never throws: a log that can't be written is dropped. try_catch_save says whether the
        /// caller logs from the catch of a save; the entry is written either way.
        /// </summary>
        public static void WriteLog(string message, LogCategory category, string title = null, bool try_catch_save = true)
        {
            Write(new LogEntry { Date = DateTime.Now, Category = category, Title = title, Message = message });
        }

        /// <summary>
        /// For work running on its own thread, where no request or session is at hand: the caller passes
        /// the branch and user it works for.
        /// </summary>
        public static void WriteLogThread(string message, LogCategory category, string title, string connectionString, int branchId, int userCode)
        {
            Write(new LogEntry { Date = DateTime.Now, Category = category, Title = title, Message = message, BranchId = branchId, UserCode = userCode });
        }

        /// <summary>
        /// The error, exception and fatal entries of all log files, newest first.
        /// </summary>
        public static List<LogEntry> GetExceptionLog()
        {
            var entries = new List<LogEntry>();
            if (!Directory.Exists(LogFolder))
                return entries;
            lock (FileLock)
            {
                foreach (var file in Directory.GetFiles(LogFolder, "log-*.txt"))
                {
                    foreach (var line in File.ReadAllLines(file, Encoding.UTF8))
                    {
                        var entry = Parse(line);
                        if (entry != null && (entry.Category == LogCategory.Error || entry.Category == LogCategory.Exception || entry.Category == LogCategory.Fatal))
                            entries.Add(entry);
                    }
                }
            }
            return entries.OrderByDescending(e => e.Date).ToList();
        }

        private static void Write(LogEntry entry)
        {
            try
            {
                var line = string.Join("\t", entry.Date.ToString("o"), entry.Category.ToString(), entry.BranchId.ToString(),
                    entry.UserCode.ToString(), Escape(entry.Title), Escape(entry.Message));
                lock (FileLock)
                {
                    Directory.CreateDirectory(LogFolder);
                    File.AppendAllText(Path.Combine(LogFolder, "log-" + entry.Date.ToString("yyyyMMdd") + ".txt"), line + Environment.NewLine, Encoding.UTF8);
                }
            }
            catch (Exception)
            {
            }
        }

        private static LogEntry Parse(string line)
        {
            var parts = line.Split('\t');
            if (parts.Length != 6 || !DateTime.TryParse(parts[0], null, System.Globalization.DateTimeStyles.RoundtripKind, out var date)
                || !Enum.TryParse(parts[1], out LogCategory category))
                return null;
            int.TryParse(parts[2], out var branchId);
            int.TryParse(parts[3], out var userCode);
            return new LogEntry { Date = date, Category = category, BranchId = branchId, UserCode = userCode, Title = Unescape(parts[4]), Message = Unescape(parts[5]) };
        }

        private static string Escape(string text) =>
            (text ?? string.Empty).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");

        private static string Unescape(string text)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    var c = text[++i];
                    sb.Append(c == 't' ? '\t' : c == 'r' ? '\r' : c == 'n' ? '\n' : c);
                }
                else
                    sb.Append(text[i]);
            }
            return sb.ToString();
        }
    }
}
