using System;
using System.IO;

namespace ValriVik.SDKCommon.Common
{
    public enum Severity
    {
        ERROR
    }

    /// <summary>
    /// Appends time-stamped lines to ValriVik.log beside the program.
    /// </summary>
    public class Logger
    {
        private static readonly Logger m_instance = new Logger();
        private readonly object m_lock = new object();

        public static Logger Instance
        {
            get { return m_instance; }
        }

        public string LogFilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValriVik.log"); }
        }

        public void Log(Exception p_ex, string p_text)
        {
            Log(Severity.ERROR, p_text + ": " + p_ex);
        }

        public void Log(Severity p_severity, string p_text)
        {
            lock (m_lock)
            {
                File.AppendAllText(LogFilePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + p_severity + " " + p_text + Environment.NewLine);
            }
        }
    }
}
