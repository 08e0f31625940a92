/*
 * Keeps an in-memory, timestamped log. Each line is also written to Trace, and the text and level,
 * without the timestamp, go to the optional onAppendLog callback.
 */
using System;

namespace GarnoDex
{
    /// <summary>
    /// Simple log class
    /// </summary>
    public class Log
    {
        public string text;

        public Action<string, LogLevel> onAppendLog = null;

        public void Append(string t, LogLevel level = LogLevel.INFO)
        {
            // The "s" format gives a sortable yyyy-MM-ddTHH:mm:ss prefix in local time.
            var msg = DateTime.Now.ToString("s") + " " + t;
            System.Diagnostics.Trace.WriteLine(msg);
            string line = msg + Environment.NewLine;
            text += line;
            // Once text passes 500,000 characters, its first 200,000 are dropped; for example,
            // 500,050 characters shrink to 300,050, which keeps the buffer bounded.
            if (text.Length > 500000)
                text = text.Substring(200000); // remove text!
            if (this.onAppendLog != null)
                this.onAppendLog(t, level);
        }
    }
}
