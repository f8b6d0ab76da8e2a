/*
 * Stand-in for the user32 and shell32 calls that the library imports, for Mono, which has no
 * Windows: a plain stub, not Windows. win32.c hands each call here. Windows are Mono's own
 * Windows Forms controls.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Seal.General;
using Seal.Scoal;

namespace Seal.Stubs
{
    public static class Win32
    {
        // Mono's internal XplatUI.PostMessage(IntPtr, Msg, IntPtr, IntPtr).
        static readonly MethodInfo XplatUIPostMessage = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI")
            .GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
            .First(m => m.Name == "PostMessage" && m.GetParameters().Length == 4 && m.GetParameters()[0].ParameterType == typeof(IntPtr));

        static readonly PropertyInfo CreateParamsProperty = typeof(Control).GetProperty("CreateParams", BindingFlags.Instance | BindingFlags.NonPublic);

        // Queues the message in Mono's own Windows Forms, as Windows would.
        public static int PostMessageW(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            var msgType = XplatUIPostMessage.GetParameters()[1].ParameterType;
            return (bool)XplatUIPostMessage.Invoke(null, new object[] { hwnd, Enum.ToObject(msgType, msg), wParam, lParam }) ? 1 : 0;
        }

        // Calls back for every descendant of the window until the callback answers false.
        public static bool EnumChildWindows(IntPtr hwnd, IntPtr callback, IntPtr lParam)
        {
            var proc = Marshal.GetDelegateForFunctionPointer(callback, typeof(NativeWin32.EnumWindowsProc));
            var parent = Control.FromHandle(hwnd);
            if (parent != null)
                enumerate(parent, proc, lParam);
            return true;
        }

        static bool enumerate(Control parent, Delegate proc, IntPtr lParam)
        {
            foreach (Control child in parent.Controls)
            {
                if (!(bool)proc.DynamicInvoke(child.Handle, lParam) || !enumerate(child, proc, lParam))
                    return false;
            }
            return true;
        }

        // The extended style is the ExStyle of the control's CreateParams, which Windows Forms
        // hands to CreateWindowEx on Windows.
        public static IntPtr GetWindowLongPtrW(IntPtr hwnd, int index)
        {
            var control = Control.FromHandle(hwnd);
            if (control == null || index != (int)WindowsStyle.GWL_EXSTYLE)
                return IntPtr.Zero;
            var createParams = (CreateParams)CreateParamsProperty.GetValue(control, null);
            return new IntPtr(createParams.ExStyle);
        }

        // Runs File with Parameters in Directory and answers whether it started.
        public static bool ShellExecuteExW(IntPtr info)
        {
            var execInfo = (ShellExecuteExtra.ShellExecuteInfo)Marshal.PtrToStructure(info, typeof(ShellExecuteExtra.ShellExecuteInfo));
            try
            {
                var start = new ProcessStartInfo(execInfo.File, execInfo.Parameters) { WorkingDirectory = execInfo.Directory ?? "", UseShellExecute = false };
                return Process.Start(start) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
