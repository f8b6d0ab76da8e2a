/*
 * Event data carrying the text of one logged message, set once at construction.
 */
using System;

namespace Seal.Slogger
{
    public class LogPutEventArgs : EventArgs
    {
        public LogPutEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
