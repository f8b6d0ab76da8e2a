/*
 * Publishes one IpcMessage instance under the object name node on an IPC server channel named
 * ipc_name. It relays each incoming Communicate call to its own OnOnRecieve event.
 */
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace Seal.Ipc
{
    public class IpcServer
    {
        private IpcServerChannel ServerChannel;
        private IpcMessage Message;

        public event IpcMessage.CallEventHandler OnOnRecieve;

        /// <summary>
        /// Initialize instance.
        /// サーバ(SCOAL側)でのIPC通信実現のためにIpcServerChannelを作成し、受信のためのイベントを取り込む
        /// </summary>
        /// <param name="ipc_name"></param>
        /// <param name="node"></param>
        public IpcServer(string ipc_name , string node )
        {
            // Clients must use this same ipc_name as the host part of their URI.
            this.ServerChannel = new IpcServerChannel( ipc_name );

            ChannelServices.RegisterChannel( this.ServerChannel , false );
            this.Message = new IpcMessage();
            // The handler is attached before the object is published, so even the first incoming
            // call reaches the relay.
            this.Message.OnCommunicate += new IpcMessage.CallEventHandler( this.Message_OnCommunicate );

            // A single shared instance serves every client.
            RemotingServices.Marshal( this.Message , node , typeof( IpcMessage ) );
        }

        private void Message_OnCommunicate( IpcMessage.IpcMessageEventArg e )
        {
            // Calls with no subscriber are dropped. Handlers run on a remoting thread, not the UI
            // thread.
            if( OnOnRecieve != null )
            {
                OnOnRecieve( e );
            }
        }
    }
}
