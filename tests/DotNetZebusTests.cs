/*
 * Runs a QUEUED DotNetZebus server and a NON_QUEUED DotNetZebus client against each other over
 * loopback TCP, with settings from an INI file written for each test. Both handlers push
 * "text@handle@thread name" into blocking collections. Tests can therefore see which handle a
 * message came on, and whether the server's queue worker delivered it. Pair connects both sides
 * and learns the server's handle for the client from a first message, so each test calls it before
 * anything else. Dispose disconnects the client before the server and then deletes the INI file.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;
using RENBEMEX.Zeus.Collections;
using RENBEMEX.Zeus.ZeBusWrapper;
using Xunit;

namespace ZeusTests
{
    public class DotNetZebusTests : IDisposable
    {
        /// <summary>
        /// Distinct from the 15510 used by ZebusConnectorTests, so the two classes never bind the
        /// same port.
        /// </summary>
        const int Port = 15520;
        /// <summary>
        /// The Guid makes the queue name, and with it the registry entry and the worker thread
        /// name, unique for each test instance.
        /// </summary>
        readonly string ini = Path.GetTempFileName(), queueName = "q" + Guid.NewGuid().ToString("N");
        readonly BlockingCollection<string> atServer = new BlockingCollection<string>(), atClient = new BlockingCollection<string>();
        readonly DotNetZebus server, client;

        public DotNetZebusTests()
        {
            // LOGGER=on in the server section makes the server write the log file checked in
            // DisconnectUnregistersTheQueueClosesTheLogAndConnectsAgain. The client section sets
            // no COMM_TYPE and relies on the default comm type.
            File.WriteAllText(ini, "[SERVER]\nCOMM_TYPE=2\nSERVER_ADD=127.0.0.1\nPORT=" + Port + "\nLOGGER=on\n[CLIENT]\nSERVER_ADD=127.0.0.1\nPORT=" + Port + "\n");
            server = new DotNetZebus("srv" + queueName, queueName, ZEBUS_CONNECTOR_TYPE.QUEUED);
            // The tests expect this client's handler to run on an unnamed thread, not on a queue
            // worker, so this queue name plays no part in them.
            client = new DotNetZebus("cli" + queueName, "unused", ZEBUS_CONNECTOR_TYPE.NON_QUEUED);
            // Each message is recorded as "text@handle@thread name".
            server.DotNetZebusDataHandlerDelegateFunction = (b, h) => atServer.Add(Encoding.ASCII.GetString(b) + "@" + h + "@" + Thread.CurrentThread.Name);
            client.DotNetZebusDataHandlerDelegateFunction = (b, h) => atClient.Add(Encoding.ASCII.GetString(b) + "@" + h + "@" + Thread.CurrentThread.Name);
        }

        public void Dispose()
        {
            client.Disconnect();
            server.Disconnect();
            File.Delete(ini);
        }

        static string Take(BlockingCollection<string> from)
        {
            string s;
            // Fails rather than blocks if nothing arrives within five seconds.
            Assert.True(from.TryTake(out s, 5000));
            return s;
        }

        // Connects both by section; the client's first message gives the server's handle for it.
        IntPtr Pair()
        {
            Assert.True(server.Connect(ini, "SERVER"));
            Assert.True(client.Connect(ini, "CLIENT", 0));
            Assert.True(server.IsConnected && client.IsConnected);
            client.Write("hello", IntPtr.Zero);
            // Split yields the text, the handle and the thread name; the thread name shows that
            // delivery went through the server's queue worker.
            string[] m = Take(atServer).Split('@');
            Assert.Equal(new[] { "hello", queueName + "Thread" }, new[] { m[0], m[2] });
            // The handler wrote the handle as a number, so parsing it back gives the IntPtr the
            // server uses for this client.
            return new IntPtr(long.Parse(m[1]));
        }

        [Fact]
        public void QueuedServerAndDirectClientDeliverInOrderAndWrite()
        {
            IntPtr handle = Pair();
            // Connecting a QUEUED server registers its queue in ZeusQueue under the queue name
            // given to the constructor.
            Assert.NotNull(ZeusQueue.GetQueueObject(queueName));
            foreach (string s in new[] { "1", "2", "3" })
                client.Write(Encoding.ASCII.GetBytes(s), IntPtr.Zero);
            foreach (string s in new[] { "1", "2", "3" })
                Assert.Equal(s + "@" + handle + "@" + queueName + "Thread", Take(atServer));
            Assert.Equal(1, server.Write("s", handle));
            Assert.Equal(1, server.Write(Encoding.ASCII.GetBytes("b"), handle));
            Assert.Equal(1, server.WriteAll("all"));
            Assert.Equal(1, server.WriteAll(Encoding.ASCII.GetBytes("all bytes")));
            foreach (string s in new[] { "s", "b", "all", "all bytes" })
            {
                string received = Take(atClient);
                // The empty thread name after the last '@' shows the client handler ran on an
                // unnamed thread. The handle it receives is the client's own SocketHandle.
                Assert.Equal(s + "@" + client.SocketHandle + "@", received);
            }
            // Writes addressed as "host:port" reach the server just like writes addressed by
            // handle.
            Assert.Equal(1, client.Write("by address", "127.0.0.1:" + Port));
            Assert.Equal(1, client.Write(Encoding.ASCII.GetBytes("bytes by address"), "127.0.0.1:" + Port));
            Assert.StartsWith("by address@", Take(atServer));
            Assert.StartsWith("bytes by address@", Take(atServer));
        }

        [Fact]
        public void PassesAsynchReadAndWriteAndClosesThroughTheConnector()
        {
            IntPtr handle = Pair();
            // With asynchronous read off, the next message stays pending, so the raw read below
            // can take it.
            Assert.Equal(1, server.SetAsynchRead(IntPtr.Zero, false));
            Assert.Equal(1, server.SetAsynchWrite(IntPtr.Zero, false));
            client.Write("pending", IntPtr.Zero);
            // read returns the number of bytes read, 7 for "pending".
            Assert.Equal(7, ZeBus_PInvoke.read(server.ZebusBasic, new byte[16], handle));
            Assert.Equal(1, server.closeConnection(handle));
            // Closing the same handle a second time gives 0, and closing a socket with an invalid
            // handle gives -1.
            Assert.Equal(0, server.closeConnection(handle));
            Assert.Equal(-1, server.CloseSocket(new IntPtr(-1)));
        }

        [Fact]
        public void DisconnectUnregistersTheQueueClosesTheLogAndConnectsAgain()
        {
            IntPtr handle = Pair();
            server.Write("logged write", handle);
            Assert.Equal(1, server.Disconnect());
            // Disconnect gives 1 the first time and -1 once already disconnected.
            Assert.Equal(-1, server.Disconnect());
            Assert.False(server.IsConnected);
            // Disconnect also removes the server's queue from the registry.
            Assert.Null(ZeusQueue.GetQueueObject(queueName));
            string docs = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // The log folder sits under the Personal folder, in ZEST if that exists and in ZTP
            // otherwise, inside a subfolder named from today's date. The file name joins the
            // connector name with a second date format.
            string folder = Path.Combine(docs, Directory.Exists(Path.Combine(docs, "ZEST")) ? "ZEST" : "ZTP", DateTime.Now.ToString("ddMMMyyyy") + "Logs");
            string logFile = Path.Combine(folder, "srv" + queueName + "_" + DateTime.Now.ToString("yyyy_MM_d") + ".log"), log = File.ReadAllText(logFile);
            File.Delete(logFile);
            Assert.Contains("Enqueue Data: hello", log);
            // The log records each enqueue, each handoff to the handler with its thread ID and
            // thread name, and each write.
            Assert.Contains("Data to caller application: hello\r\n\tThread ID: ", log);
            Assert.Contains("Thread Name: " + queueName + "Thread", log);
            Assert.Contains("Write: logged write", log);

            // A section missing from the INI makes Connect fail.
            Assert.False(server.Connect(ini, "MISSING"));
            TextWriter console = Console.Out, printed = new StringWriter();
            // Console output is captured only around this Connect and restored in finally, so a
            // failed assertion cannot leave it redirected.
            Console.SetOut(printed);
            try
            {
                Assert.True(server.Connect(ini, "SERVER", 0));
            }
            finally
            {
                Console.SetOut(console);
            }
            // A successful Connect prints the connection description to the console.
            Assert.Contains("SERVER TCP 127.0.0.1:" + Port, printed.ToString());
            client.Disconnect();
            // GetConfigData without arguments gives a default config; setting address and port
            // here lets the client reach the server without reading the INI.
            tagZMIR_ConfigData config = ZeBus_PInvoke.GetConfigData();
            config.m_strServerAdd = "127.0.0.1";
            config.m_iPortNo = Port;
            Assert.True(client.Connect(config));
            client.Write("again", IntPtr.Zero);
            Assert.EndsWith("@" + queueName + "Thread", Take(atServer));
            // Connecting while connected disconnects the old connector first, freeing its port.
            Assert.True(server.Connect(ini, "SERVER"));
            Assert.True(client.Connect(config));
            client.Write("third", IntPtr.Zero);
            Assert.StartsWith("third@", Take(atServer));
        }
    }
}
