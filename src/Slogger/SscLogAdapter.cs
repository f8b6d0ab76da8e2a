/*
 * Provides the shared base for a line-oriented log: subclasses supply open, close, size and line
 * queries and put, while this class formats each entry and reads lines back. Each entry is the
 * local time, an optional Class::Member(line) tag and the message. Lines come back either lazily
 * from the start of the file or as the last N lines before a given byte position. Writes and tail
 * reads are serialised through one per-instance mutex: wait takes it and release frees it, so
 * every successful wait must be paired with a release on the same thread. Reads use their own
 * FileStream shared for read and write, so they work whether or not the adapter is open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Seal.Slogger
{
    public abstract class SscLogAdapter
    {
        public delegate void OnLockedFileHandler(object sender, LogPutEventArgs e);

        /// <summary>
        /// Raised by wait only after the mutex has been acquired, carrying the pending log line, the
        /// read notice or null, so handlers run while the mutex is held.
        /// </summary>
        protected event OnLockedFileHandler OnLockedFile;

        protected string Filename;
        /// <summary>The message tail_lines hands to wait; it is no log line.</summary>
        protected const string ReadNotice = "Waiting to read";
        public abstract bool open();
        public abstract void close();

        public abstract long getSize();
        public abstract int getLineCount();
        public abstract string[] getLines();

        protected bool Opened;
        /// <summary>
        /// Unnamed, so it only coordinates threads using this same instance; a second adapter on
        /// the same file gets a separate mutex.
        /// </summary>
        protected Mutex Locker;

        public string ErrorMessage { get; protected set; }

        public SscLogAdapter(String filename)
        {
            Opened = false;
            Filename = filename;
            Locker = new Mutex();
        }

        /// <summary>
        /// Closes a still-open file when the object is collected, so a subclass's close must
        /// tolerate running during finalization.
        /// </summary>
        ~SscLogAdapter()
        {
            if (Opened) close();
        }

        public abstract bool put(string msg, ELogLevel lebel = ELogLevel.LOGLEVEL_ALWAYS, string callerMemberName = "", string callerFilePath = "", int callerLineNumber = 0);
        /// <summary>
        /// Strips directory and extension, e.g. C:\src\Worker.cs gives Worker.
        /// </summary>
        public static string getClassName(string path) => Path.GetFileNameWithoutExtension(path);

        // Wait mutax
        protected bool wait(string msg)
        {
            // WaitOne blocks with no timeout until this thread owns the mutex.
            var ret = Locker.WaitOne();
            if (ret)    // Locked file
                OnLockedFile?.Invoke(this, new LogPutEventArgs(msg));
            return ret;
        }

        // Release mutax
        protected void release() { Locker.ReleaseMutex(); }

        // return opened
        public bool opened() { return Opened; }

        public virtual string buildMessage(string msg, ELogLevel lebel = ELogLevel.LOGLEVEL_ALWAYS, string callerMemberName = "", string callerFilePath = "", int callerLineNumber = 0)
        {
            string caller = build_caller(callerMemberName, callerFilePath, callerLineNumber);
            return DateTime.Now.ToString() + " " + caller + msg;
        }

        //Method from which the function is called, class name and current line
        protected string build_caller(string callerMemberName, string callerFilePath, int callerLineNumber)
        {
            string className = getClassName(callerFilePath);
            string caller = "";
            // Both member name and path must be non-empty, otherwise the tag is dropped and the
            // message follows the timestamp directly; the trailing space separates tag and
            // message.
            if (!String.IsNullOrEmpty(callerMemberName) && !String.IsNullOrEmpty(callerFilePath))
                caller = String.Format("{0}::{1}({2}) ", className, callerMemberName, callerLineNumber);

            return caller;
        }

        #region Read Functions
        /// <summary>
        /// 最新の行を lines で指定された数分を
        /// cache に格納して返す
        /// offset を指定した場合はその位置までファイルを参照し、
        /// top_offset に読んだ一番古い行の開始位置を入れて返す
        /// 古い行で現在の読んだ先頭束の前について調べたいときは
        /// top_offset を offset に入れて実行すれば
        /// top_offset には の先頭の改行位置が入る
        /// </summary>
        /// <param name="lines">読み込む行数</param>
        /// <param name="cache">読んだ行をいれる場所</param>
        /// <param name="offset">対象ファイルの先頭を0とした調査開始位置</param>
        /// <param name="top_offset">読み込んだ先頭の改行位置</param>
        /// <returns></returns>
        public virtual bool tail_lines(int lines, List<string> cache, long offset, ref long top_offset)
        {
            // ret starts false, so comparing open()'s result against it detects a failed open.
            var ret = false;
            var local_open = false;

            // An adapter that is not open is opened just for this read and closed again in the
            // outer finally, leaving its state as the caller had it.
            if (!Opened)
            {
                local_open = true;
                if (open() == ret) return ret;
            }

            try
            {
                if (wait(ReadNotice))
                {
                    try
                    {
                        // FileShare.ReadWrite lets this read stream coexist with the adapter's own
                        // writer handle.
                        using (var fs = new FileStream(Filename, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            // A negative offset means tail from end of file, e.g. -1 on a
                            // 1000-byte file scans backwards from byte 1000.
                            if (offset < 0)     // If offset is not specified, tail from the end
                                offset = fs.Length;

                            // search num of lines from offset in reverse.
                            var new_offset = search_offset(fs, lines, offset);

                            if (0 <= offset) // mean, we need data
                            {
                                // top_offset changes only on success; passing it back as the next
                                // offset reads the block just before the one returned.
                                ret = read_lines(fs, new_offset, offset, cache);
                                if (ret)
                                    top_offset = new_offset;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        ret = false;
                        ErrorMessage = e.Message;
                    }
                    finally
                    {
                        // Runs even when reading throws, so the mutex taken by wait is always
                        // returned.
                        release();
                    }
                }
            }
            finally
            {
                if (local_open)
                    close();
            }

            return ret;
        }

        /// <summary>
        /// 新しい行から数えて lines の行位置を求める
        /// </summary>
        /// <param name="fs"></param>
        /// <param name="lines"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        private long search_offset(FileStream fs, int lines, long offset)
        {
            int start = 0;
            var work_size = 8192;
            var buff = new byte[work_size ];
            var line_cnt = 0;
            var num_by_work = (offset + work_size - 1) / work_size;
            long work_start = -1;
            long ret = -1;

            try
            {
                // Walks backwards in 8192-byte chunks until enough newlines are counted; offset
                // 20000 gives 3 chunks starting at 11808, 3616 and then 0, the last of size 20000
                // % 8192 = 3616.
                for (var chunk = 0; chunk < num_by_work && line_cnt < lines; chunk++)
                {
                    var size = work_size;

                    work_start = offset - work_size * (chunk + 1);

                    if (work_start == offset) return -1;    // seems infinit loop

                    if (work_start < 0)
                    {
                        work_start = 0;
                        size = (int)(offset % work_size);
                    }

                    fs.Seek(work_start, System.IO.SeekOrigin.Begin);
                    fs.Read(buff, 0, size);

                    for (var i = size - 1; 0 <= i; i--)
                    {
                        byte b = buff[i];
                        // The newline just before offset ends the block's last line and starts none.
                        if (b == '\n' && work_start + i != offset - 1)
                        {
                            if (++line_cnt == lines)    // found
                            {
                                start = i + 1;
                                break;
                            }
                        }
                    }

                    if (0 < start)
                        break;
                }

                // Converts the in-chunk index to an absolute position, the first byte of the
                // oldest line to return; with fewer lines than asked the oldest starts at byte 0.
                if(0 < start)
                    ret = work_start + start;
                else if (line_cnt < lines)
                    ret = 0;
            }
            catch (Exception e)
            {
                ret = -1;
                ErrorMessage = e.Message;
            }

            return ret;
        }

        /// <summary>
        /// read data from specified file position and create string
        /// </summary>
        /// <param name="fs"></param>
        /// <param name="start_offset">読み出しファイルの開始位置</param>
        /// <param name="end_offset">読み出しファイルの終了位置</param>
        /// <param name="cache">読んだデータを格納する</param>
        /// <returns></returns>
        private bool read_lines(FileStream fs, long start_offset, long end_offset, List<string> cache)
        {
            // A zero or negative span returns false without touching cache.
            var size = (int)(end_offset - start_offset);

            var ret = (0 < size);
            if (!ret) return ret;

            try
            {
                var buff = new byte[size];

                fs.Seek(start_offset, System.IO.SeekOrigin.Begin);

                fs.Read(buff, 0, size);

                // Split keeps empty entries, so a block ending in a newline adds a trailing empty
                // string, e.g. "b\r\n" adds "b" and ""; a null cache still returns true.
                cache?.AddRange(System.Text.Encoding.UTF8.GetString(buff).Split(new string[] { Environment.NewLine }, StringSplitOptions.None).ToList());
            }
            catch (Exception e)
            {
                ret = false;
                ErrorMessage = e.Message;
            }
            return ret;
        }
        #endregion //Read Functions

        /// <summary>
        /// Runs lazily, opening the file on the first MoveNext and holding it until enumeration
        /// ends or is disposed; it takes no mutex, and the encoding is read from a byte order mark,
        /// falling back to UTF-8.
        /// </summary>
        public IEnumerable<string> ReadLines()
        {
            using (var reader = new StreamReader(new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), System.Text.Encoding.UTF8, true))
            {
                while (reader.Peek() > -1)
                {
                    yield return reader.ReadLine();
                }
            }
        }
    }
}
