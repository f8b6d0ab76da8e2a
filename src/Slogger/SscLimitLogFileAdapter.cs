/*
 * Stops a log file from growing without bound. Before each message is written, check_size compares
 * the writer's position with MaxSize and, once that is reached, cuts off the start of the file.
 * The kept part is copied to a temporary file, which then replaces the log, and the writer is
 * reopened for appending. put runs this check between the base class's wait and release, then
 * passes the message to the base put.
 */
using System;
using System.IO;

namespace Seal.Slogger
{
    public class SscLimitLogFileAdapter : SscLogFileAdapter
    {
        /// <summary>
        /// Chunk size used both to search for a line break and to copy the file.
        /// </summary>
        private int BufferSize = 8 * 1024; //8 kbytes
        /// <summary>
        /// Number of bytes cut from the start of the file when trimming, before moving on to the
        /// next line break.
        /// </summary>
        private long LimitSize;
        private long MaxSize;

        public SscLimitLogFileAdapter(string filename, long limit, long max)
            : base(filename)
        {
            LimitSize = limit;
            MaxSize = max;
        }
        /// <summary>
        /// Returns false when there is no writer or trimming failed, and true otherwise, including
        /// when no trim was needed. Errors are recorded only in ErrorMessage.
        /// </summary>
        private bool check_size()
        {
            bool bRet = true;

            if (Writer == null || Writer.BaseStream == null) return false;

            try
            {
                long pos = Writer.BaseStream.Position;
                if (MaxSize <= pos)
                {
                    // The writer is closed before the log is opened for reading and then deleted
                    // and replaced.
                    Writer.Close();
                    Writer.Dispose();

                    string filename = Filename + ".tmp";
                    using (FileStream writeStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite))
                    {
                        using (FileStream readStream = new FileStream(Filename, FileMode.Open, FileAccess.Read))
                        {
                            try
                            {
                                byte[] buffer = new byte[BufferSize];
                                long readStart = LimitSize;
                                readStream.Seek(readStart, SeekOrigin.Begin);
                                int length = readStream.Read(buffer, 0, BufferSize);
                                if (0 < length)
                                {
                                    // Moves the cut just past the first line break at or after
                                    // LimitSize, so the kept file starts on a whole line. For
                                    // example, LimitSize 600000 with the first '\n' at byte 600010
                                    // gives readStart 600011, and everything from there on is
                                    // copied.
                                    for (int idx = 0; idx < BufferSize; idx++)
                                    {
                                        if (buffer[idx] == (byte)'\n')
                                        {
                                            readStart = readStart + 1;
                                            break;
                                        }
                                        readStart = readStart + 1;
                                    }
                                }
                                readStream.Seek(readStart, SeekOrigin.Begin);
                                while (0 < (length = readStream.Read(buffer, 0, BufferSize)))
                                {
                                    writeStream.Write(buffer, 0, length);
                                }
                            }
                            catch (Exception ex)
                            {
                                ErrorMessage = ex.Message;
                                bRet = false;
                            }
                        }
                    }

                    // A failed copy keeps the original log rather than a partial one.
                    if (bRet)
                    {
                        File.Delete(Filename);
                        File.Move(filename, Filename);
                    }

                    // Reopens the log for appending whether or not the trim succeeded; CreateText
                    // is used only if the log no longer exists.
                    Writer = File.Exists(Filename) ? File.AppendText(Filename) : File.CreateText(Filename);
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                bRet = false;
            }

            return bRet;
        }
        /// <summary>
        /// Opens the log when it is not already open and closes it again afterwards, so a single
        /// call works on a closed adapter. Any exception makes it return false.
        /// </summary>
        public override bool put(string msg, ELogLevel lebel = ELogLevel.LOGLEVEL_ALWAYS, string callerMemberName = "", string callerFilePath = "", int callerLineNumber = 0)
        {
            bool bRet = false;
            bool needopen = !Opened;

            try
            {
                if (needopen)
                {
                    open();
                }
                // Under the mutex, so no other thread writes while the writer is swapped.
                if (wait(null))
                {
                    try
                    {
                        // If wait returns false, the size check is skipped, but the message is
                        // still written by the base put.
                        check_size();
                    }
                    finally
                    {
                        release();
                    }
                }
                bRet = base.put(msg, lebel, callerMemberName, callerFilePath, callerLineNumber);
            }
            catch
            {
                bRet = false;
            }
            finally
            {
                if (needopen) close();
            }

            return bRet;
        }
    }
}
