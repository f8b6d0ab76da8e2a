/*
 * The remotable object that IpcServer creates and publishes and that IpcClient reaches through a
 * proxy. A client's call to Communicate runs in the server process, and it raises OnCommunicate
 * there with process id, product key, command and value packed into an IpcMessageEventArg. If no
 * handler is subscribed, the call has no effect. InitializeLifetimeService returns null, which
 * gives the object no lease, so the published instance is never collected while the server runs.
 */
using System;

namespace Seal.Ipc
{
    /// <summary>
    /// IPC通信を行うオブジェクト
    /// </summary>
    public class IpcMessage : MarshalByRefObject
    {
        /// <summary>
        /// リモートオブジェクトを永続的に生成するように設定
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService()
        {
            // リモートオブジェクトを永続的に生成するように
            // 戻り値をnullにしてオーバーライド
            return null;
        }

        /// <summary>
        /// イベントハンドラの型定義
        /// </summary>
        public delegate void CallEventHandler( IpcMessageEventArg e );

        /// <summary>
        /// to retrieve even.
        /// </summary>
        public event CallEventHandler OnCommunicate;

        /// <summary>
        /// to retrieve even.
        /// </summary>
        /// <param name="product_key">product id</param>
        /// <param name="command">control command</param>
        /// <param name="value">comuniate value</param>
        public void Communicate( int process_id , string product_key , int command , string value )
        {
            // イベント「OnCommunicate」が登録されている場合
            if( this.OnCommunicate != null )
            {
                // イベントを発生
                this.OnCommunicate( new IpcMessageEventArg( process_id , product_key , command , value ));
            }
        }

        /// <summary>
        /// イベントハンドラの引数定義
        /// </summary>
        public class IpcMessageEventArg : EventArgs
        {
            /// <summary>
            /// If process id is exist.
            /// </summary>
            public int ProcessId { get; set; }

            /// <summary>
            /// Send product id
            /// </summary>
            public string ProductKey { get; set; }

            /// <summary>
            /// Send command code.
            /// </summary>
            public int Command { get; set; }

            /// <summary>
            /// Send value.
            /// </summary>
            public string Value { get; set; }

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="process_id"></param>
            /// <param name="product_key"></param>
            /// <param name="command"></param>
            /// <param name="value"></param>
            public IpcMessageEventArg( int process_id , string product_key , int command , string value )
            {
                // The values are stored exactly as received, so null strings from the sender
                // arrive as null.
                this.ProcessId  = process_id;
                this.ProductKey = product_key;
                this.Command    = command;
                this.Value      = value;
            }

        }
    }
}
