/*
 * Collects into Handles the given window and each descendant whose extended style has
 * WS_EX_ACCEPTFILES, meaning it accepts dropped files.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Seal.Scoal
{
    public class DragAcceptWindowFinder
    {
        public List<IntPtr> Handles { get; protected set; }

        public DragAcceptWindowFinder()
        {
            Handles = new List<IntPtr>();
        }

        public bool Find(IntPtr handle)
        {
            if (isDropAccepted(handle))
                Handles.Add(handle);

            return NativeWin32.EnumChildWindows(handle, windowChecker, IntPtr.Zero);
        }

        bool isDropAccepted(IntPtr handle)
        {
            return (NativeWin32.GetWindowLongPtr(handle, (int)WindowsStyle.GWL_EXSTYLE).ToInt64() & (int)ExtendedWindowsStyle.WS_EX_ACCEPTFILES) != 0;
        }

        private bool windowChecker(IntPtr hWnd, IntPtr lParam)
        {
            if(isDropAccepted(hWnd) && !Handles.Contains(hWnd))
                Handles.Add(hWnd);

            // EnumChildWindows already visits all descendants, so this nested call revisits them;
            // Contains keeps each handle once, and returning true continues the enumeration.
            NativeWin32.EnumChildWindows(hWnd, windowChecker, lParam);

            return true;
        }
    }
}
