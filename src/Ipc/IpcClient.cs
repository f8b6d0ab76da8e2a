using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace Seal.Ipc
{
    /// <summary>
    /// クライアント側のIPCウラップクラス
    /// </summary>
    public class IpcClient
    {
        private IpcMessage Message;
        private IpcClientChannel ClientChannel;

        /// <summary>
        /// インスタンスを初期化
        /// </summary>
        /// <param name="ipc_name">IPCの論理名</param>
        /// <param name="node">アクセス先のオブジェクト名</param>
        public IpcClient(string ipc_name , string node )
        {
            this.ClientChannel = new IpcClientChannel();
            // The false argument registers the channel without security.
            ChannelServices.RegisterChannel( this.ClientChannel , false );
            var uri     = string.Format( "ipc://{0}/{1}" , ipc_name , node );
            // GetObject only builds a proxy and does not contact the server, so a missing server
            // shows up as an exception from Send.
            this.Message = (IpcMessage) Activator.GetObject( typeof( IpcMessage ) , uri );
        }

        /// <summary>
        /// メッセージを送信
        /// </summary>
        /// <param name="process_id">SCOALを起動しているプロセスのプロセスID</param>
        /// <param name="product_key">SCOALのキーコード</param>
        /// <param name="command">命令</param>
        /// <param name="value">値</param>
        public void Send( int process_id , string product_key , int command , string value )
        {
            // The remote call is synchronous and returns only after the server's handlers have
            // finished.
            this.Message.Communicate( process_id , product_key , command , value );
        }
    }
}
