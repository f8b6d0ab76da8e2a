/*
 * Log levels passed to SscLogFileAdapter.put; LOGLEVEL_ALWAYS is the only member.
 */
namespace Seal.Slogger
{
    public enum ELogLevel
    {
        LOGLEVEL_ALWAYS,
    }
}
