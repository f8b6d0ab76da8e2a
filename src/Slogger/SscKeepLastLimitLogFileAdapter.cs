/*
 * Extends the size-limited log adapter by remembering one line in a side file, named after the log
 * with ".last" appended. A handler on OnLockedFile writes the event's message there, overwriting
 * the previous line. lastLine returns that text, reading the side file once and then caching it.
 */
using System;
using System.IO;

namespace Seal.Slogger
{
    public class SscKeepLastLimitLogFileAdapter : SscLimitLogFileAdapter
    {
        public SscKeepLastLimitLogFileAdapter(string filename, long limit, long max)
            : base(filename, limit, max)
        {
            KeepFileName = filename + ".last";
            LastLine = null;
            OnLockedFile += new OnLockedFileHandler(onLockedFile);
        }

        /// <summary>
        /// Returns the cached line and reads the side file only while nothing is cached. A missing
        /// or unreadable file gives null, and the read is tried again on the next call.
        /// </summary>
        public string lastLine()
        {
            if (LastLine == null)
            {
                LastLine = readLastLine();
            }
            return LastLine;
        }
        private string readLastLine()
        {
            string rline = null;

            try
            {
                if (File.Exists(KeepFileName))
                {
                    using (StreamReader reader = new StreamReader(KeepFileName))
                    {
                        rline = reader.ReadLine();
                        reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }

            return rline;
        }
        private void onLockedFile(object sender, LogPutEventArgs e)
        {
            try
            {
                string newline = e.Message;
                // Empty messages and the ReadNotice text are skipped, so they never replace the
                // kept line.
                if (!string.IsNullOrEmpty(newline) && newline != ReadNotice)
                {
                    writeLastLine(newline);
                    LastLine = newline;
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
        }
        /// <summary>
        /// Overwrites the side file; if opening it fails, the exception goes to the catch in
        /// onLockedFile.
        /// </summary>
        private void writeLastLine(string line)
        {
            using (StreamWriter writer = new StreamWriter(KeepFileName, false))
            {
                try
                {
                    writer.WriteLine(line);
                    writer.Close();
                }
                catch (Exception ex)
                {
                    ErrorMessage = ex.Message;
                }
            }
        }

        private string KeepFileName;
        private string LastLine;
    }
}
