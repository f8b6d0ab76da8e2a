/*
 * Wraps a raw window handle as an IWin32Window so it can be passed to WinForms calls that take an
 * owner window.
 */
using System;
using System.Windows.Forms;

namespace Seal.General
{
    public class WindowWrapper : System.Windows.Forms.IWin32Window
	{
		private IntPtr _hwnd;
		public WindowWrapper(IntPtr handle)
		{
            _hwnd = handle;
		}

		#region IWin32Window Members
        
		public IntPtr Handle
		{
            
			get { return _hwnd; }
		}
        
		#endregion   	
	}
}
