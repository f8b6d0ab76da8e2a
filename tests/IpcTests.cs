/*
 * Checks that a message sent by IpcClient from a second AppDomain reaches an IpcServer handler in
 * this one with process id, product key, command and value intact. The server name travels through
 * AppDomain data because DoCallBack takes a static method with no arguments. A fresh GUID keeps
 * the name distinct for each run.
 */
using System;
using System.Diagnostics;
using Seal.Ipc;
using Xunit;

namespace Seal.Tests
{
    public class IpcTests
    {
        static void SendFromClient()
        {
            var client = new IpcClient((string)AppDomain.CurrentDomain.GetData("ipc_name"), "message");
            client.Send(Process.GetCurrentProcess().Id, "PRODUCT-KEY", 7, "value");
        }

        [Fact]
        public void Client_InAnotherDomain_ReachesServerHandler()
        {
            var name = "seal-test-" + Guid.NewGuid().ToString("N");
            var server = new IpcServer(name, "message");
            IpcMessage.IpcMessageEventArg received = null;
            server.OnOnRecieve += e => received = e;

            var domain = AppDomain.CreateDomain("client", null, AppDomain.CurrentDomain.SetupInformation);
            domain.SetData("ipc_name", name);
            domain.DoCallBack(SendFromClient);
            AppDomain.Unload(domain);

            Assert.NotNull(received);
            Assert.Equal(Process.GetCurrentProcess().Id, received.ProcessId);
            Assert.Equal("PRODUCT-KEY", received.ProductKey);
            Assert.Equal(7, received.Command);
            Assert.Equal("value", received.Value);
        }
    }
}
