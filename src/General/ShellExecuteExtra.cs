/*
 * Declares the shell32 ShellExecuteEx call for P/Invoke, together with its parameter structure and
 * the SEE_MASK flag and SW show values used to fill it. The caller fills a ShellExecuteInfo, sets
 * Size to its marshalled size, ORs mask flags into Mask and passes the structure by reference.
 */
using System;
using System.Runtime.InteropServices;

namespace Seal.General
{
    public class ShellExecuteExtra
    {
        public const uint SEE_MASK_DEFAULT = 0x0;
        public const uint SEE_MASK_CLASSNAME = 0x1;
        /// <summary>
        /// This value includes the SEE_MASK_CLASSNAME bit, just as 0xc below includes the
        /// SEE_MASK_IDLIST bit.
        /// </summary>
        public const uint SEE_MASK_CLASSKEY = 0x3;
        public const uint SEE_MASK_IDLIST = 0x4;
        public const uint SEE_MASK_INVOKEIDLIST = 0xc;
        public const uint SEE_MASK_ICON = 0x10;
        public const uint SEE_MASK_HOTKEY = 0x20;
        public const uint SEE_MASK_NOCLOSEPROCESS = 0x40;
        public const uint SEE_MASK_CONNECTNETDRV = 0x80;
        /// <summary>
        /// SEE_MASK_NOASYNC and SEE_MASK_FLAG_DDEWAIT share the value 0x100.
        /// </summary>
        public const uint SEE_MASK_NOASYNC = 0x100;
        public const uint SEE_MASK_FLAG_DDEWAIT = 0x100;
        public const uint SEE_MASK_DOENVSUBST = 0x200;
        public const uint SEE_MASK_FLAG_NO_UI = 0x400;
        public const uint SEE_MASK_UNICODE = 0x4000;
        public const uint SEE_MASK_NO_CONSOLE = 0x8000;
        public const uint SEE_MASK_ASYNCOK = 0x100000;
        public const uint SEE_MASK_NOQUERYCLASSSTORE = 0x1000000;
        public const uint SEE_MASK_HMONITOR = 0x200000;
        public const uint SEE_MASK_NOZONECHECKS = 0x800000;
        public const uint SEE_MASK_WAITFORINPUTIDLE = 0x2000000;
        public const uint SEE_MASK_FLAG_LOG_USAGE = 0x4000000;
        public const uint SEE_MASK_FLAG_HINST_IS_SITE = 0x8000000;

        /// <summary>
        /// Show command values for the Show field of ShellExecuteInfo.
        /// </summary>
        public const uint SW_HIDE = 0x0;
        public const uint SW_SHOWNORMAL = 0x1;
        public const uint SW_SHOWMINIMIZED = 0x2;
        public const uint SW_SHOWMAXIMIZED = 0x3;
        public const uint SW_SHOWNOACTIVATE = 0x4;
        public const uint SW_SHOW = 0x5;
        public const uint SW_SHOWMINIMIZE = 0x6;
        public const uint SW_SHOWMINNOACTIVE = 0x7;
        public const uint SW_SHOWNA = 0x8;
        public const uint SW_RESTORE = 0x9;
        public const uint SW_SHOWDEFAULT = 0xa;
        public const uint SW_FORCEMINIMIZE = 0xb;

        /// <summary>
        /// Sequential layout means the field order here is the native order, so reordering or
        /// removing a field shifts every later offset. The Unicode charset makes the LPTStr strings
        /// wide.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct ShellExecuteInfo
        {
            /// <summary>
            /// Must be set to Marshal.SizeOf of this struct before the call, since the native
            /// function checks this size.
            /// </summary>
            public int Size;
            public uint Mask;
            public IntPtr hwnd;

            [MarshalAs(UnmanagedType.LPTStr)]
            public string Verb;

            [MarshalAs(UnmanagedType.LPTStr)]
            public string File;

            [MarshalAs(UnmanagedType.LPTStr)]
            public string Parameters;

            [MarshalAs(UnmanagedType.LPTStr)]
            public string Directory;
            public uint Show;
            public IntPtr InstApp;
            public IntPtr IDList;

            [MarshalAs(UnmanagedType.LPTStr)]
            public string Class;
            public IntPtr hkeyClass;
            public uint HotKey;
            public IntPtr Icon;
            public IntPtr Monitor;
        }

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report the cause after a false return.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool ShellExecuteEx(
          ref ShellExecuteExtra.ShellExecuteInfo lpExecInfo);

    }
}
