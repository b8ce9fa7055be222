// Stand-in for the usage-log service. Sends nothing: each event is appended as one line to
// <ApplicationData>/NewWordList/log/usage.log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BingApps.Instrumentation
{
    public enum SendingType
    {
        Private
    }

    public static class Common
    {
        public static string GetCurrentTimeStamp()
        {
            return DateTime.UtcNow.ToString("o");
        }
    }

    public class InstrumentationLogger
    {
        private static readonly InstrumentationLogger instance = new InstrumentationLogger();
        private readonly object writeLock = new object();

        private InstrumentationLogger() { }

        public static InstrumentationLogger GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Appends "timestamp TAB eventName TAB key=value TAB ..." (one line per event).
        /// Tabs, line breaks and backslashes inside names and values are escaped.
        /// </summary>
        public void Log(SendingType type, Dictionary<string, string> context, string eventName)
        {
            var line = new StringBuilder();
            line.Append(Common.GetCurrentTimeStamp()).Append('\t').Append(Escape(eventName));
            if (context != null)
            {
                foreach (KeyValuePair<string, string> pair in context)
                    line.Append('\t').Append(Escape(pair.Key)).Append('=').Append(Escape(pair.Value));
            }
            line.Append(Environment.NewLine);

            string logDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "NewWordList", "log");
            lock (writeLock)
            {
                try
                {
                    Directory.CreateDirectory(logDir);
                    File.AppendAllText(Path.Combine(logDir, "usage.log"), line.ToString());
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
        }

        private static string Escape(string text)
        {
            if (text == null)
                return string.Empty;
            return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
        }
    }
}
