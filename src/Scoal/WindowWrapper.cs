/*
 * Wraps a raw window handle as an IWin32Window so that a native window can act as the owner in
 * WinForms calls such as ShowDialog(owner).
 */
using System;
using System.Windows.Forms;

namespace Seal.Scoal
{
    /// <remarks>
    /// https://learn.microsoft.com/ja-jp/dotnet/desktop/winforms/advanced/how-to-make-a-managed-dialog-owned-by-an-unmanaged-window?view=netframeworkdesktop-4.8
    /// </remarks>
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(System.IntPtr handle)
        {
            // Stored as given, with no check for zero or for a live window.
            _hwnd = handle;
        }

        public System.IntPtr Handle
        {
            get
            {
                return _hwnd;
            }
        }

        private System.IntPtr _hwnd;
    }
}
