/*
 * Extends ListView so callers can switch double buffering, and cuts flicker by filtering window
 * messages. WndProc raises a flag for as long as the base control handles WM_PAINT. The
 * reflected-notify branch reads that flag and passes custom-draw notifications on only while a
 * paint is running. Mouse moves are dropped unless the left button is down. AdjustLastColumnWidth
 * stretches the final column to fill the space the other columns leave.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;

namespace Seal.Scoal
{
    internal class SsListView_dummy
    {
        #region Constructors

        #endregion
    }

    /// <summary>
    /// SsListView.
    /// </summary>
    [ComVisibleAttribute(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class SsListView : ListView
    {
        /// <summary>
        /// DoubleBuffered is protected on Control, so this method is the only public way to set it.
        /// </summary>
        public void SetDoubleBuffered(bool value)
        {
            this.DoubleBuffered = value;
        }

        #region Api declarations

        /// <summary>
        /// NMHDR
        /// </summary>
        public struct NMHDR
        {
            /// <summary>
            /// hwndFrom: MSDN: Window handle to the control sending a notification message.
            /// </summary>
            public System.IntPtr hwndFrom;

            /// <summary>
            /// idFrom: MSDN: Identifier of the control sending a notification message.
            /// </summary>
            public System.IntPtr idFrom;

            /// <summary>
            /// code: MSDN: Notification code.
            /// </summary>
            public int code;
        }

        private const int WM_PAINT = 0xF;
        private const int WM_NOTIFY = 0x004E;
        /// <summary>
        /// WinForms reflects a child's WM_NOTIFY back to the sending control as 0x2000 plus the
        /// message, giving 0x204E here.
        /// </summary>
        private const int OCM_NOTIFY = 0x2000 + WM_NOTIFY;
        private const int NM_FIRST = 0;
        private const int NM_CUSTOMDRAW = (NM_FIRST - 12);

        /// <summary>
        /// Set only while base handling of WM_PAINT runs, and read by the OCM_NOTIFY branch to tell
        /// paint-time custom draw apart from other custom draw.
        /// </summary>
        private bool isInWmPaintMsg;

        #endregion

        /// <summary>
        /// WndProc(ByRef Message)
        /// Overrides Control.WndProc(ByRef Message)
        /// </summary>
        /// <param name="msg">
        /// A Windows Message object.
        /// </param>

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        [SecurityPermission(SecurityAction.InheritanceDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message msg)
        {
            try
            {
                switch (msg.Msg)
                {
                    case WM_PAINT: //本メッセージ入り口と出口
                        this.isInWmPaintMsg = true;
                        base.WndProc(ref msg);
                        this.isInWmPaintMsg = false;
                        break;
                    case OCM_NOTIFY:  //カスタムドローメッセージは反射されたWM_NOTIFY
                        // lParam points to a notification header, and only its code field is read.
                        NMHDR hdr = (NMHDR)msg.GetLParam(typeof(NMHDR));  //lParam
                        if (hdr.code == NM_CUSTOMDRAW)
                        {  //カスタムドローメッセージ
                            // Custom-draw notifications that arrive outside a paint never reach
                            // the base control, so no drawing work is done for them.
                            if (this.isInWmPaintMsg)
                            {  // 本メッセージ中なら
                                base.WndProc(ref msg);
                            }
                            ;  //上記以外はパスする
                        }
                        else
                        {  //カスタムドロー以外
                            base.WndProc(ref msg);
                        }
                        break;
                    //マウス左ボタンが押されていないのにマウスが移動しているなら何もせず
                    case 0x0200: //ユーザーがカーソルを動かした
                        // Reads the global button state through Control.MouseButtons, not the
                        // message's wParam.
                        if ((Control.MouseButtons & MouseButtons.Left) != MouseButtons.Left)
                        {
                            return;
                        }
                        base.WndProc(ref msg);
                        break;
                    default:
                        base.WndProc(ref msg);
                        break;
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Resize the last column to fit in client size
        /// </summary>
        public void AdjustLastColumnWidth()
        {
            int columnw = 0;
            int index = 0;
            // Runs only with three or more columns, so with one or two columns nothing is resized.
            if (this.Columns.Count > 2)
            {
                // When the loop ends, index equals Count - 1, the last column. Example: client
                // width 500 and widths 100, 150, 120, 80 give a sum of 370, so the last column
                // becomes 130.
                for (index = 0; index < this.Columns.Count - 1; index++)
                    columnw += this.Columns[index].Width;
                //
                int remaining = this.ClientSize.Width - columnw;
                // If the earlier columns already fill or overflow the client area, the last column
                // keeps its width.
                if (remaining > 0)
                    this.Columns[index].Width = remaining;
            }
        }
    }//SsListView
}//namespace
