using System;
using System.Diagnostics;
using System.IO;

namespace Util
{
    /// <summary>
    /// Application log: once Init has named a folder, every line goes, time-stamped, to
    /// "log.txt" in it (appended); before that, and always, lines also go to the trace output.
    /// </summary>
    public static class Log
    {
        private static readonly object _lock = new object();
        private static string _file;

        public static void Init(string folder)
        {
            Directory.CreateDirectory(folder);
            lock (_lock)
                _file = Path.Combine(folder, "log.txt");
        }

        public static void WriteLine(string text)
        {
            var line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text;
            Trace.WriteLine(line);
            lock (_lock)
            {
                if (_file == null)
                    return;
                try
                {
                    File.AppendAllText(_file, line + Environment.NewLine);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        public static void WriteException(Exception e)
        {
            WriteLine(e == null ? "Exception: (null)" : "Exception: " + e);
        }

        /// <summary>Writes a line marked DEBUG.</summary>
        public static void DebugLog(string text)
        {
            WriteLine("DEBUG " + text);
        }
    }
}
