/*
 * Drives two raw ZebusConnector instances, a server and a client, over loopback TCP configured by
 * an INI file written for each test, and checks the integer results of their calls. Handlers
 * record each message's text together with the handle it arrived on, and Take waits up to five
 * seconds per message. Pair connects both sides and returns the handle the server uses for the
 * client. Several tests switch off asynchronous read on the server, so messages stay pending and
 * can be read, counted or removed through ZeBus_PInvoke and the pending-list calls.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using RENBEMEX.Zeus.ZeBusWrapper;
using Xunit;

namespace ZeusTests
{
    public class ZebusConnectorTests : IDisposable
    {
        const int Port = 15510;
        readonly string ini = Path.GetTempFileName();
        readonly BlockingCollection<Tuple<string, IntPtr>> atServer = new BlockingCollection<Tuple<string, IntPtr>>();
        readonly BlockingCollection<Tuple<string, IntPtr>> atClient = new BlockingCollection<Tuple<string, IntPtr>>();
        readonly ZebusConnector server = new ZebusConnector(), client = new ZebusConnector();

        public ZebusConnectorTests()
        {
            // [MC] holds only a multicast address and is passed as an extra section next to
            // [CLIENT]. The server section has none, so the default address appears in its
            // ConnectionConfige.
            File.WriteAllText(ini, "[SERVER]\nCOMM_TYPE=2\nSERVER_ADD=127.0.0.1\nPORT=" + Port + "\n[CLIENT]\nCOMM_TYPE=1\nSERVER_ADD=127.0.0.1\nPORT=" + Port + "\n[MC]\nMULTICAST_ADD=239.1.2.3\n");
            server.ZebusDataHandlerDelegateFunction = (b, h) => atServer.Add(Tuple.Create(Encoding.ASCII.GetString(b), h));
            client.ZebusDataHandlerDelegateFunction = (b, h) => atClient.Add(Tuple.Create(Encoding.ASCII.GetString(b), h));
        }

        public void Dispose()
        {
            client.Disconnect();
            server.Disconnect();
            File.Delete(ini);
        }

        static Tuple<string, IntPtr> Take(BlockingCollection<Tuple<string, IntPtr>> from)
        {
            Tuple<string, IntPtr> m;
            Assert.True(from.TryTake(out m, 5000));
            return m;
        }

        // Connects the server and the client by section; the client's first message gives the
        // server's handle for it.
        IntPtr Pair()
        {
            Assert.True(server.Connect(ini, "SERVER", 0));
            Assert.True(client.Connect(ini, "CLIENT", 0));
            Assert.Equal(1, client.Write("hello", IntPtr.Zero));
            Tuple<string, IntPtr> m = Take(atServer);
            Assert.Equal("hello", m.Item1);
            // After a message arrives, the server's SocketHandle equals the handle of the client
            // that sent it.
            Assert.Equal(m.Item2, server.SocketHandle);
            return m.Item2;
        }

        [Fact]
        public void ConnectsBySectionWithAMulticastSectionAndByStruct()
        {
            Pair();
            Assert.True(server.IsConnected && client.IsConnected);
            // A server section without MULTICAST_ADD reports the default multicast address
            // 239.239.1.2.
            Assert.StartsWith("SERVER TCP 127.0.0.1:" + Port + " MULTICAST 239.239.1.2", server.ConnectionConfige);
            Assert.StartsWith("CLIENT TCP 127.0.0.1:" + Port, client.ConnectionConfige);
            ZebusConnector multicast = new ZebusConnector();
            // The extra section name "mc" matches [MC] regardless of case, and its MULTICAST_ADD
            // replaces the default.
            Assert.True(multicast.Connect(ini, "CLIENT", "mc", 0));
            Assert.Contains("MULTICAST 239.1.2.3", multicast.ConnectionConfige);
            Assert.Equal(1, multicast.Disconnect());
            tagZMIR_ConfigData config = ZeBus_PInvoke.GetConfigData();
            config.m_strServerAdd = "127.0.0.1";
            config.m_iPortNo = Port;
            ZebusConnector byStruct = new ZebusConnector();
            // A struct from GetConfigData defaults to CLIENT, so setting only the address and port
            // is enough to connect as a client.
            Assert.True(byStruct.Connect(config, 0));
            Assert.StartsWith("CLIENT TCP 127.0.0.1:" + Port, byStruct.ConnectionConfige);
            Assert.Equal(1, byStruct.Disconnect());
        }

        [Fact]
        public void FailedConnectsReturnFalse()
        {
            Assert.True(server.Connect(ini, "SERVER", 0));
            Assert.False(client.Connect(ini, "MISSING", 0));
            // An unknown main section or an unknown extra section both make Connect return false.
            Assert.False(client.Connect(ini, "CLIENT", "MISSING", 0));
            server.Disconnect();
            // With the server disconnected, nothing listens on the port, so the client cannot
            // connect.
            Assert.False(client.Connect(ini, "CLIENT", 0));
            Assert.False(client.IsConnected);
            // Disconnect on a connector that never connected returns -1.
            Assert.Equal(-1, client.Disconnect());
        }

        [Fact]
        public void ReceivesAndWritesByHandleByAddressAndToAll()
        {
            IntPtr handle = Pair();
            Assert.Equal(1, server.Write("back", handle));
            Tuple<string, IntPtr> m = Take(atClient);
            Assert.Equal("back", m.Item1);
            Assert.Equal(m.Item2, client.SocketHandle);
            Assert.Equal(1, client.Write("by address", "127.0.0.1:" + Port));
            Assert.Equal(Tuple.Create("by address", handle), Take(atServer));
            // Writes to an address or handle that has no connection return 0 rather than throwing.
            Assert.Equal(0, client.Write("nobody", "127.0.0.1:1"));
            Assert.Equal(0, server.Write("nobody", new IntPtr(99999)));
            Assert.Equal(1, server.WriteAll("all"));
            Assert.Equal("all", Take(atClient).Item1);
        }

        [Fact]
        public void ClosesAConnectionASocketAndDisconnects()
        {
            IntPtr handle = Pair();
            Assert.Equal(1, server.closeConnection(handle));
            // Once closeConnection succeeds, the handle is gone: closing it again gives 0, and so
            // does writing to it.
            Assert.Equal(0, server.closeConnection(handle));
            Assert.Equal(0, server.Write("closed", handle));
            // The client learns of the close asynchronously, so its writes are retried until one
            // returns 0.
            Assert.True(SpinWait.SpinUntil(() => client.Write("dropped", IntPtr.Zero) == 0, 5000));
            ZebusConnector second = new ZebusConnector();
            Assert.True(second.Connect(ini, "CLIENT", 0));
            second.Write("second", IntPtr.Zero);
            // The server's handle for the second client comes from that client's first message.
            IntPtr secondHandle = Take(atServer).Item2;
            Assert.Equal(1, server.CloseSocket(secondHandle));
            // CloseSocket also takes effect asynchronously, so the test polls until writes to that
            // handle fail.
            Assert.True(SpinWait.SpinUntil(() => server.Write("gone", secondHandle) == 0, 5000));
            Assert.Equal(-1, server.CloseSocket(new IntPtr(-1)));
            Assert.Equal(1, second.Disconnect());
            Assert.Equal(1, server.Disconnect());
            Assert.Equal(-1, server.Disconnect());
        }

        [Fact]
        public void ReadsWithAsynchReadOffAndCallsTheAsynchWriteCallback()
        {
            IntPtr handle = Pair();
            // With asynchronous read off, "pending" stays unread until ZeBus_PInvoke.read pulls
            // its 7 bytes into the buffer.
            Assert.Equal(1, server.SetAsynchRead(IntPtr.Zero, false));
            client.Write("pending", IntPtr.Zero);
            byte[] buffer = new byte[64];
            Assert.Equal(7, ZeBus_PInvoke.read(server.ZebusBasic, buffer, handle));
            Assert.Equal("pending", Encoding.ASCII.GetString(buffer, 0, 7));
            string written = null;
            // Reads len bytes of ANSI text from the native pointer and tags them with the handle,
            // so the test can see both what was written and where.
            ZebusConnector.CallbackAsynchReadDelegate onWrite = (p, len, h) => { written = Marshal.PtrToStringAnsi(p, (int)len) + "@" + h; return (int)len; };
            // Native code holds only this function pointer, so onWrite must stay reachable until
            // the callback has run; GC.KeepAlive below ensures that.
            Assert.Equal(1, server.SetAsynchWrite(Marshal.GetFunctionPointerForDelegate(onWrite), true));
            server.Write("sent", handle);
            // Checked with no wait, so the test expects the callback to have run before Write
            // returned.
            Assert.Equal("sent@" + handle, written);
            GC.KeepAlive(onWrite);
        }

        [Fact]
        public void ManagesThePendingListAndReadsTheConfigFile()
        {
            IntPtr handle = Pair(), bus = server.ZebusBasic;
            server.SetAsynchRead(IntPtr.Zero, false);
            // Each message starts with a key of three parts separated by '|', then a space and the
            // text. RemoveMessage selects pending messages by those three parts.
            foreach (string s in new[] { "A|U|1 one", "B|U|1 two", "A|U|1 three", "C|U|1 four", "Z|Z|9 end" })
                client.Write(s, IntPtr.Zero);
            // "Z|Z|9 end" is sent last, so once it can be removed, the earlier messages are
            // pending as well; the polling waits for that.
            Assert.True(SpinWait.SpinUntil(() => server.RemoveMessage(bus, "Z", "Z", 9) == 1, 5000));
            // Removes both "A|U|1" messages and leaves the B and C ones.
            Assert.Equal(2, server.RemoveMessage(bus, "A", "U", 1));
            Assert.Equal(1, server.MoveNext(bus));
            Assert.Equal(1, server.PurgeQueue(bus));
            // MoveNext gives 1 while messages remain and 0 after PurgeQueue has emptied the list.
            Assert.Equal(0, server.MoveNext(bus));
            // SetPriority returns the previous priority: first the default of 3, then the 7 set
            // just before.
            Assert.Equal(3, server.SetPriority(bus, 7));
            Assert.Equal(7, server.SetPriority(bus, 1));
            // Restart rejects the arguments 0, 0 with -1.
            Assert.Equal(-1, server.Restart(bus, 0, 0));
            Assert.Equal(1, server.Restart(bus, 2, 1));
            foreach (string s in new[] { "0", "1", "2", "3" })
                client.Write(s, IntPtr.Zero);
            byte[] buffer = new byte[8];
            // Each read here returns a count of 1 for the one-character message it takes.
            Assert.Equal(1, ZeBus_PInvoke.read(bus, buffer, handle));
            Assert.Equal((byte)'1', buffer[0]);
            Assert.Equal(1, ZeBus_PInvoke.read(bus, buffer, IntPtr.Zero));
            Assert.Equal((byte)'3', buffer[0]);
            StringBuilder value = new StringBuilder(256);
            // ReadFromConfigeFile matches section and key regardless of case and returns the
            // value's length, 5 for "15510".
            Assert.Equal(5, ZeBus_PInvoke.ReadFromConfigeFile(ini, "server", "port", value));
            Assert.Equal(Port.ToString(), value.ToString());
            // A missing key gives a length of 0.
            Assert.Equal(0, ZeBus_PInvoke.ReadFromConfigeFile(ini, "server", "missing", value));
        }
    }
}
