// Stand-in for the Apewer library (no registry serves it), written from the project's calls:
// the logger. A line goes to the console and, when UseFile is set, to the file
// logs/yyyy-MM-dd.log beside the program (AppContext.BaseDirectory).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Apewer
{

    /// <summary>Writes log lines: time, sender and the other items, separated by " | ".</summary>
    public sealed class Logger
    {

        static readonly Logger _default = new Logger();

        /// <summary>The logger of the program.</summary>
        public static Logger Default { get { return _default; } }

        readonly object _lock = new object();
        DateTime _lastCleanup = DateTime.MinValue;

        /// <summary>Also write lines to the log file of the day.</summary>
        public bool UseFile { get; set; }

        /// <summary>Days of log files to keep; older files are deleted (0: keep all).</summary>
        public int FileReserved { get; set; }

        /// <summary>The folder of the log files.</summary>
        static string Directory { get { return Path.Combine(AppContext.BaseDirectory, "logs"); } }

        /// <summary>Writes a line with the default logger; the first item is the sender (a type, or an object without
        /// its own text, gives the name of its type).</summary>
        public static void Write(params object[] content) => _default.Text(content);

        /// <summary>Writes a line; the first item is the sender (a type gives its name).</summary>
        void Text(params object[] content)
        {
            var now = DateTime.Now;
            var line = Format(now, content);
            lock (_lock)
            {
                try { Console.WriteLine(line); } catch { }
                if (!UseFile) return;
                try
                {
                    var dir = Directory;
                    System.IO.Directory.CreateDirectory(dir);
                    File.AppendAllText(Path.Combine(dir, now.ToString("yyyy-MM-dd") + ".log"), line + Environment.NewLine, Encoding.UTF8);
                    if (FileReserved > 0 && _lastCleanup.Date != now.Date)
                    {
                        _lastCleanup = now;
                        Cleanup(dir, now);
                    }
                }
                catch { }
            }
        }

        void Cleanup(string dir, DateTime now)
        {
            var limit = now.Date.AddDays(-FileReserved);
            foreach (var path in System.IO.Directory.GetFiles(dir, "*.log"))
            {
                if (DateTime.TryParseExact(Path.GetFileNameWithoutExtension(path), "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out DateTime day) && day < limit)
                {
                    try { File.Delete(path); } catch { }
                }
            }
        }

        static string Format(DateTime now, object[] content)
        {
            var items = new List<string>();
            items.Add(now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            if (content != null)
            {
                for (int i = 0; i < content.Length; i++)
                {
                    var item = content[i];
                    if (item == null) continue;
                    string text;
                    if (item is Type type) text = type.Name;
                    else if (i == 0 && item.ToString() == item.GetType().ToString()) text = item.GetType().Name;
                    else if (item is Exception ex) text = ex.GetType().Name + ": " + ex.Message();
                    else text = item.ToString();
                    if (!string.IsNullOrEmpty(text)) items.Add(text);
                }
            }
            return string.Join(" | ", items);
        }

        /// <summary>Lines are written at once; this makes sure the console has written them too.</summary>
        public void Flush()
        {
            lock (_lock)
            {
                try { Console.Out.Flush(); } catch { }
            }
        }

    }

}
