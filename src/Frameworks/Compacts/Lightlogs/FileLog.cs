/*
 * Appends log lines to a local text file whose name comes from the current time, optionally in
 * batches. WriteLine either writes each line at once or, when the cached buffer size is above one,
 * queues it under queueLock and lets TryFlush append the whole queue once it reaches that size.
 * Flush, which Dispose also calls, writes out whatever is still queued. The target path is rebuilt
 * from FileLogConfig on every write, so the file name follows the clock and the configured format.
 */
using ZenriTec.Frameworks.Compacts.Utilities;
using System;
using System.Collections.Generic;
using System.Text;

namespace ZenriTec.Frameworks.Compacts.LightLogs
{
    /// <summary>
    /// å°æ¥å¿è¾åºå°æ¬å°æä»¶å­æ¾ä¸­
    /// </summary>
    public class FileLog : StringLogSkeleton
    {
        private object queueLock = new object();
        private Queue<string> queue = new Queue<string>();
        /// <summary>
        /// Set by every write attempt before the append, so it holds the path last tried even if
        /// that write failed.
        /// </summary>
        public string LastFilePath { get; private set; }
        public override bool OutputRawMessage { get { return FileLogConfig.RawMessage; } set { FileLogConfig.RawMessage = value; } }

        protected override void WriteLine(LogLevel level, string str)
        {
            str = str + Environment.NewLine;
            var buffer = GetBuffer();
            // A buffer of 1, the lowest GetBuffer returns, skips the queue and its lock, so each
            // line is its own append.
            if (buffer <= 1)
            {
                WriteToFile(str, GetFilePath());
                return;
            }
            // TryFlush reads and clears the queue without locking itself, so it relies on this
            // lock being held by its caller.
            lock (queueLock)
            {
                queue.Enqueue(str);

                TryFlush();
            }
        }

        private void TryFlush()
        {
            var buffer = GetBuffer();
            // With a buffer of 3, the first two lines wait here; the third makes Count 3 and all
            // three go out in arrival order as one append.
            if (queue.Count < buffer)
            {
                return;
            }
            var builder = new StringBuilder();
            var buffers = new string[queue.Count];
            queue.CopyTo(buffers, 0);
            queue.Clear();
            foreach (var item in buffers)
            {
                builder.Append(item);
            }
            WriteToFile(builder.ToString(), GetFilePath());
        }

        public override void Flush()
        {
            // The unlocked check only avoids taking the lock when nothing is queued; the count is
            // checked again under the lock.
            if (queue.Count > 0)
            {
                var builder = new StringBuilder();
                lock (queueLock)
                {
                    if (queue.Count == 0)
                        return;
                    var buffers = new string[queue.Count];
                    queue.CopyTo(buffers, 0);
                    queue.Clear();
                    foreach (var item in buffers)
                    {
                        builder.Append(item);
                    }
                    WriteToFile(builder.ToString(), GetFilePath());
                }
            }
        }

        private static String DEFAULT_FORMAT = "yyyyMMdd\".log\"";
        private void WriteToFile(string content, string filepath)
        {
            try
            {
                // Exceptions from creating or appending are caught and ignored, so a logging call
                // does not throw on I/O errors and that content is not written.
                FileUtility.MakesureFileExist(filepath);
                System.IO.File.AppendAllText(filepath, content, Encoding.Unicode);
            }
            catch (Exception)
            {
            }
        }

        private int? cachebuffer = null;
        public int GetBuffer()
        {
            if (cachebuffer == null)
            {
                int buffer = FileLogConfig.Buffer;
                // Read from config once and cached; values below 1, such as 0 or -5, become 1,
                // which means unbuffered.
                if (buffer < 1)
                {
                    buffer = 1;
                }
                cachebuffer = buffer;
            }
            return cachebuffer.Value;
        }
        public void SetBuffer(int bufferCount)
        {
            // Values below 1 are ignored; after a change, a queue already at the new size is
            // written, e.g. 5 queued lines with a new size of 3.
            if (bufferCount < 1)
            {
                return;
            }
            cachebuffer = bufferCount;
            lock (queueLock)
            {
                TryFlush();
            }
        }

        #region æä»¶è·¯å¾å¤ç
        private string GetFilePath()
        {
            LastFilePath = ParseFilePath();
            return LastFilePath;
        }
        protected virtual string ParseFilePath()
        {
            string folder = FileLogConfig.Folder;
            folder = FileUtility.GetRealPath(folder);

            var fileFormat = FileLogConfig.FileFormat;
            if (string.IsNullOrEmpty(fileFormat))
            {
                fileFormat = DEFAULT_FORMAT;
            }

            // The default format yields an eight-digit year-month-day name ending in .log, giving
            // a new file each day.
            var logfile = DateTime.Now.ToString(fileFormat);
            var filepath = System.IO.Path.Combine(folder, logfile);
            filepath = System.IO.Path.GetFullPath(filepath);
            return filepath;
        }
        #endregion

        /// <summary>
        /// Null when Config is not a FileLogConfig.
        /// </summary>
        public FileLogConfig FileLogConfig { get { return Config as FileLogConfig; } }

        public override void Dispose()
        {
            base.Dispose();
            Flush();
        }
    }
}
