/*
 * Appends lines of the form "label: text" to logfile.txt through one static writer that all
 * callers share, with a lock around each write.
 */
using System.Collections.Generic;
using System.IO;

namespace LilypadChat
{
    public sealed class LogManager
    {
        private static string fname = "logfile.txt";
        /// <summary>
        /// Maps each AlertLevel to its label, so writeToLog("x", AlertLevel.Serious) writes
        /// "Serious Error: x".
        /// </summary>
        private static Dictionary<AlertLevel, string> logLevelTxt = new Dictionary<AlertLevel, string> () {
            {AlertLevel.Normal, "Log Normal"},
            {AlertLevel.Fatal, "Fatal Error"},
            {AlertLevel.Serious, "Serious Error"},
        };

        /// <summary>
        /// Opened once, when the type is first initialized, in append mode and relative to the
        /// current working directory.
        /// </summary>
        private static StreamWriter file = new StreamWriter(fname, true);
        private static LogManager instance = null;
        private static readonly object padlock = new object();

        public LogManager() { }

        private LogManager getInstance
        {
            get
            {
                lock (padlock)
                {
                    if(instance == null)
                    {
                        instance = new LogManager();
                    }
                }

                return instance;
            }
        }

        public static void writeToLog(string text, AlertLevel lvl = AlertLevel.Normal)
        {
            lock (padlock)
            {
                file.WriteLine("{0}: {1}", logLevelTxt[lvl], text);
                // Flushing after every line puts each entry on disk at once instead of leaving it
                // in the writer's buffer.
                file.Flush();
            }
        }
        public enum AlertLevel
        {
            Normal,
            Serious,
            Fatal,
        }
    }
}
