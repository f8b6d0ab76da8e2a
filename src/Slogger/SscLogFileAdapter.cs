/*
 * Writes log entries to a UTF-8 text file through a StreamWriter that appends to an existing file
 * or creates a new one. When the adapter is closed, put opens the file for one entry and closes it
 * again, so a single call leaves no handle behind. A caller that calls open first keeps one writer
 * across many puts. Size and line queries read the file directly and report failure as -1, 0 or
 * null rather than throwing.
 */
using System;
using System.IO;

namespace Seal.Slogger
{
    public class SscLogFileAdapter : SscLogAdapter
    {
        protected StreamWriter Writer;
        protected System.Text.Encoding Utf8Encoder;

        public SscLogFileAdapter(String filename) : base(filename)
        {
            Writer = null;
            Utf8Encoder = System.Text.Encoding.GetEncoding("utf-8");
        }

        public override bool open()
        {
            Writer = null;
            try
            {
                // Any failure leaves Writer null and Opened false, which put reports as a failure.
                Writer = File.Exists(Filename) ? File.AppendText(Filename) : File.CreateText(Filename);
            }
            catch
            {
                Writer = null;
            }

            Opened = (Writer != null);
            return Opened;
        }

        public override void close()
        {
            if (Writer != null)
            {
                // Exceptions are swallowed so close never throws, and Writer is cleared either
                // way, making a second close a no-op.
                try         // close() is called in destracter (cannot be detect through raw Exception. So check it has CanWrite property)
                {
                    if(Writer.BaseStream.CanWrite)
                        Writer.Close();
                }
                catch (Exception)
                {
                }

            Writer = null;
            }

            Opened = false;
        }

        public override long getSize()
        {
            long ret = -1;
            try
            {
                var info = new FileInfo(Filename);
                ret = info.Length;
            }
            catch
            {
                ret = -1;
            }
            return ret;
        }

        public override int getLineCount()
        {
            int ret = 0;
            try
            {
                // Reads the whole file only to count lines; a missing or unreadable file yields 0.
                var lines = File.ReadAllLines(Filename, System.Text.Encoding.GetEncoding("UTF-8"));
                return lines.Length;
            }
            catch
            {
                ret = 0;
            }
            return ret;
        }

        public override string[] getLines()
        {
            string[] ret = null;
            try
            {
                ret = File.ReadAllLines(Filename, System.Text.Encoding.GetEncoding("UTF-8"));
            }
            catch
            {
                ret = null;
            }
            return ret;
        }

        void getCalledMethod(ref string filename, ref int line)
        {
            // Takes the frame four levels up; its file name and line exist only with debug
            // symbols, otherwise they come back null and 0.
            var frame = new System.Diagnostics.StackFrame(4, true);
            var file = frame.GetFileName();
            filename = System.IO.Path.GetFileName(file);
            line = frame.GetFileLineNumber();
        }

        public override bool put(string msg, ELogLevel lebel = ELogLevel.LOGLEVEL_ALWAYS, string callerMemberName = "", string callerFilePath = "", int callerLineNumber = 0)
        {
            var ret = true;

            // Closing after a one-off put also flushes the line; on an already open adapter
            // StreamWriter buffers, so a concurrent tail read may not see the line until flush or
            // close.
            var local_open = !Opened;
            if (local_open)
                open();

            if (Writer != null)
            {
                try
                {
                    string log_message = buildMessage(msg, lebel, callerMemberName, callerFilePath, callerLineNumber);

                    if(wait(log_message))
                        Writer.WriteLine(log_message);
                }
                catch (Exception)
                {
                    ret = false;
                }
                finally
                {
                    release();
                }
            }
            else
                ret = false;

            if(local_open)
                close();

            return ret;
        }
    }
}
