// Stand-in for the TracerX logger, which NuGet does not serve here. Each entry is appended as one
// line (time, level, arguments) to <name>.log in the program's folder.
using System;
using System.IO;
using System.Linq;

namespace TracerX
{
    /// <summary>
    /// A named logger that writes to its own log file.
    /// </summary>
    public class Logger
    {
        private static readonly object _fileLock = new object();
        private readonly string _fileName;

        private Logger(string name)
        {
            _fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".log");
        }

        /// <summary>
        /// Gets the logger with the given name.
        /// </summary>
        public static Logger GetLogger(string name)
        {
            return new Logger(name);
        }

        /// <summary>
        /// Logs an error made of the given objects.
        /// </summary>
        public void Error(params object[] msgObjects)
        {
            string text = string.Join(" ", msgObjects.Select(o => Convert.ToString(o)).ToArray());
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} ERROR {1}", DateTime.Now, text.Replace(Environment.NewLine, " "));
            lock (_fileLock)
            {
                File.AppendAllText(_fileName, line + Environment.NewLine);
            }
        }
    }
}
