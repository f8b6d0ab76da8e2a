/*
 * Tests for the file log adapters: writing lines, reading them back whole or from the end, failure
 * values for a missing file, and message formatting. They also cover size-limited truncation while
 * two threads write, and keeping the last line in a ".last" side file. Each test logs to a fresh
 * random path in the temp folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Seal.Slogger;
using Xunit;

namespace Seal.Tests
{
    public class SloggerTests
    {
        static string TempLog()
        {
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".log");
        }

        [Fact]
        public void LogFileAdapter_WritesLinesAndReadsThemBackEachWay()
        {
            var file = TempLog();
            var log = new SscLogFileAdapter(file);
            Assert.True(log.put("first"));
            // Given member name, path and line, the message gets a tag of file name without
            // extension, member and line, e.g. Worker::Run(42); the plain puts carry no "::".
            Assert.True(log.put("second", ELogLevel.LOGLEVEL_ALWAYS, "Run", "/src/Worker.cs", 42));
            Assert.True(log.put("third"));

            var lines = log.getLines();
            Assert.Equal(3, log.getLineCount());
            Assert.EndsWith(" first", lines[0]);
            Assert.DoesNotContain("::", lines[0]);
            Assert.EndsWith(" Worker::Run(42) second", lines[1]);
            Assert.Equal(new FileInfo(file).Length, log.getSize());
            Assert.Equal(lines, log.ReadLines());

            var cache = new List<string>();
            long top = 0;
            // From -1, tail_lines reads from the end: the cache gets the last two lines and then
            // an empty string, and top receives a position to continue from.
            Assert.True(log.tail_lines(2, cache, -1, ref top));
            Assert.Equal(new[] { lines[1], lines[2], "" }, cache);
            cache.Clear();
            // Passing top back continues upward: the one remaining line comes back and top becomes
            // 0.
            Assert.True(log.tail_lines(2, cache, top, ref top));
            Assert.Equal(new[] { lines[0], "" }, cache);
            Assert.Equal(0, top);
            cache.Clear();
            Assert.True(log.tail_lines(1, cache, -1, ref top));
            Assert.Equal(new[] { lines[2], "" }, cache);
            cache.Clear();
            // Asking for more lines than exist returns all of them, still followed by an empty
            // string.
            Assert.True(log.tail_lines(9, cache, -1, ref top));
            Assert.Equal(lines.Concat(new[] { "" }), cache);
            // Starting from position 0 there is nothing above, so the call returns false.
            Assert.False(log.tail_lines(1, cache, 0, ref top));
        }

        [Fact]
        public void LogFileAdapter_MissingFileGivesFailureValues()
        {
            // The parent directory does not exist, so size is -1, the line count 0, the lines
            // null, and open fails.
            var log = new SscLogFileAdapter(Path.Combine(TempLog(), "none.log"));
            Assert.Equal(-1, log.getSize());
            Assert.Equal(0, log.getLineCount());
            Assert.Null(log.getLines());
            Assert.False(log.open());
        }

        [Fact]
        public void BuildMessage_DropsTagUnlessMemberAndPathAreGiven()
        {
            var log = new SscLogFileAdapter(TempLog());
            // Dropping either the path or the member name leaves the tag out.
            Assert.DoesNotContain("::", log.buildMessage("m", ELogLevel.LOGLEVEL_ALWAYS, "Run", "", 7));
            Assert.DoesNotContain("::", log.buildMessage("m", ELogLevel.LOGLEVEL_ALWAYS, "", "/src/Worker.cs", 7));
        }

        [Fact]
        public void LimitAdapter_CutsAtLineStartPastMaximumAndGoesOn()
        {
            var file = TempLog();
            // With a maximum of 300 the file is cut back at a line start once it grows past it, so
            // its size stays under 300 plus one line and two more characters, fewer than 20 lines
            // remain, each was seen before, and the newest is last.
            var log = new SscLimitLogFileAdapter(file, 100, 300);
            var written = new HashSet<string>();
            for (int i = 10; i < 30; i++)
            {
                Assert.True(log.put("line " + i));
                written.UnionWith(log.getLines());
            }

            var lines = log.getLines();
            Assert.True(log.getSize() < 300 + lines[0].Length + 2);
            Assert.True(lines.Length < 20);
            Assert.Subset(written, new HashSet<string>(lines));
            Assert.EndsWith(" line 29", lines.Last());

            // Two threads share the open writer while it is cut down.
            Assert.True(log.open());
            var fails = 0;
            // Two threads each put 300 lines through the opened writer while truncation keeps
            // happening, and no put may fail.
            ThreadStart putMany = () => { for (int i = 0; i < 300; i++) if (!log.put("line " + i)) Interlocked.Increment(ref fails); };
            var one = new Thread(putMany);
            var two = new Thread(putMany);
            one.Start(); two.Start(); one.Join(); two.Join();
            log.close();
            Assert.Equal(0, fails);
        }

        [Fact]
        public void KeepLastAdapter_KeepsLastLineInDotLastFile()
        {
            var file = TempLog();
            var log = new SscKeepLastLimitLogFileAdapter(file, 1000, 2000);
            Assert.Null(log.lastLine());
            log.put("one");
            log.put("two");
            long top = 0;
            // tail_lines accepts a null cache and still returns true.
            Assert.True(log.tail_lines(1, null, -1, ref top));

            var last = log.getLines().Last();
            Assert.EndsWith(" two", last);
            Assert.Equal(last, log.lastLine());
            Assert.Equal(new[] { last }, File.ReadAllLines(file + ".last"));
            // A new adapter on the same path reads the same last line back, so it persists beyond
            // one instance.
            Assert.Equal(last, new SscKeepLastLimitLogFileAdapter(file, 1000, 2000).lastLine());
        }
    }
}
