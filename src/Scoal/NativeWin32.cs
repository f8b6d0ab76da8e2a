/*
 * user32 imports used by DragAcceptWindowFinder.
 */
using System;
using System.Runtime.InteropServices;

namespace Seal.Scoal
{
    /// <summary>
    /// Index values for GetWindowLongPtr; GWL_EXSTYLE selects the window's extended style.
    /// </summary>
    public enum WindowsStyle
    {
        GWL_EXSTYLE = -20,
    }

    public enum ExtendedWindowsStyle
    {
        /// <summary>
        /// Extended-style bit carried by windows that accept dropped files.
        /// </summary>
        WS_EX_ACCEPTFILES = 0x10,
    }

    public class NativeWin32
    {
        /// <summary>
        /// Callback for EnumChildWindows; returning false stops the enumeration.
        /// </summary>
        public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtrW")]
        public static extern IntPtr GetWindowLongPtr(IntPtr hWnd, int nIndex);
    }
}
