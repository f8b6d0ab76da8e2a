/*
 * Subclasses an existing native window by its handle so that its messages pass through this object
 * first. It detaches itself when the window receives WM_CLOSE. The Handled flag records whether a
 * handle is attached, so Release detaches only once and does nothing if attaching failed.
 */
using System;
using System.Windows.Forms;

namespace Seal.Scoal
{
    /// <summary>
    /// 任意のウィンドウのメッセージを横取りするクラス
    /// </summary>
    public class WindowCustomHook : NativeWindow
    {
        private const int WM_CLOSE = 0x0010;
        /// <summary>
        /// Becomes true only after AssignHandle succeeds, and guards ReleaseHandle.
        /// </summary>
        private bool Handled;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="handle">
        /// WndProcを横取りするウィンドウのハンドラ
        /// </param>
        public WindowCustomHook(IntPtr handle)
        {
            // A zero handle leaves the hook unattached, and Assign can still be called later.
            if (handle != System.IntPtr.Zero) { Assign(handle); }
        }

        /// <summary>
        /// ウィンドウのメッセージを横取りするメソッド
        /// </summary>
        /// <param name="handle">
        /// WndProcを横取りするウィンドウのハンドラ
        /// </param>
        public void Assign(System.IntPtr handle)
        {
            // An exception from AssignHandle is swallowed and Handled stays false, so a failed
            // attach is silent.
            try
            {
                this.AssignHandle(handle);
                this.Handled = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// ウィンドウのメッセージの横取りを解除するメソッド
        /// </summary>
        public void Release()
        {
            if (this.Handled)
            {
                this.ReleaseHandle();
                this.Handled = false;
            }
        }

        /// <summary>
        /// WndProcメソッドをオーバライドし、
        /// WM_CLOSEメッセージ発生時にウィンドウのメッセージの横取りを
        /// 解除するように変更
        /// </summary>
        /// <param name="m">
        /// ウィンドウのメッセージ
        /// </param>
        protected override void WndProc(ref Message m)
        {
            // Detaches first and then still forwards the close message, so the window goes on
            // handling WM_CLOSE as usual.
            if (m.Msg == WM_CLOSE) { this.Release(); }
            base.WndProc(ref m);
        }
    }
}
