/*
 * Declares three archive operations, each taking a window handle and a command line, returning an
 * int and writing text into output.
 */
using System;

namespace Seal.Archiver
{
	public abstract class Archiver
	{
		public abstract int Execute(IntPtr handle, string commandLine, ref System.Text.StringBuilder output);
		public abstract int Freeze(IntPtr handle, string commandLine, ref System.Text.StringBuilder output);
		public abstract int Melt(IntPtr handle, string commandLine, ref System.Text.StringBuilder output);
	}
}
