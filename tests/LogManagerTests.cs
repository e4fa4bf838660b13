/*
 * Checks that each writeToLog call appends one line to logfile.txt, prefixed by its level's label.
 * A fresh GUID in both messages ties the lines found to this run, even when the file already holds
 * older lines.
 */
using System;
using System.IO;
using Xunit;

namespace LilypadChat.Tests
{
    public class LogManagerTests
    {
        [Fact]
        public void EachCallWritesOneLineWithItsLevel()
        {
            string id = Guid.NewGuid().ToString();
            LogManager.writeToLog("room saved " + id);
            LogManager.writeToLog("disk full " + id, LogManager.AlertLevel.Serious);

            using (FileStream fs = new FileStream("logfile.txt", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(fs))
            {
                string[] lines = reader.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                Assert.Contains("Log Normal: room saved " + id, lines);
                Assert.Contains("Serious Error: disk full " + id, lines);
            }
        }
    }
}
