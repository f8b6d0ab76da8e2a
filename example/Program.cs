/*
 * Logs each command-line argument with SscLogFileAdapter, prints the last lines of the log back
 * with tail_lines, and prints each argument's QuotedPrintable encoding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Seal.General;
using Seal.Slogger;

namespace Seal.Example
{
    class Program
    {
        static void Main(string[] args)
        {
            var file = Path.Combine(Path.GetTempPath(), "seal-example.log");
            var log = new SscLogFileAdapter(file);
            foreach (var arg in args)
                log.put(arg);

            Console.WriteLine("Last lines of " + file + ":");
            var cache = new List<string>();
            long top = 0;
            if (log.tail_lines(args.Length, cache, -1, ref top))
                cache.ForEach(Console.WriteLine);

            foreach (var arg in args)
                Console.WriteLine(arg + " => " + QuotedPrintable.Encode(arg, Encoding.UTF8));
        }
    }
}
