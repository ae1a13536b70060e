// Connects a QUEUED server DotNetZebus and a NON_QUEUED client DotNetZebus from example.ini and
// sends each line of standard input from the client. The server prints each message with its
// handle and answers it on that handle; the client prints the answer. At the end of input both
// disconnect.
using System;
using System.IO;
using System.Text;
using System.Threading;
using RENBEMEX.Zeus.ZeBusWrapper;

string ini = Path.Combine(AppContext.BaseDirectory, "example.ini");
DotNetZebus server = new DotNetZebus("ExampleServer", "ExampleQueue", ZEBUS_CONNECTOR_TYPE.QUEUED);
DotNetZebus client = new DotNetZebus("ExampleClient", "ExampleClientQueue", ZEBUS_CONNECTOR_TYPE.NON_QUEUED);
AutoResetEvent answered = new AutoResetEvent(false);
server.DotNetZebusDataHandlerDelegateFunction = (bytes, handle) =>
{
    string text = Encoding.ASCII.GetString(bytes);
    Console.WriteLine("server got \"" + text + "\" on handle " + handle);
    server.Write("answer to " + text, handle);
};
client.DotNetZebusDataHandlerDelegateFunction = (bytes, handle) =>
{
    Console.WriteLine("client got \"" + Encoding.ASCII.GetString(bytes) + "\"");
    answered.Set();
};
if (!server.Connect(ini, "SERVER") || !client.Connect(ini, "CLIENT"))
{
    Console.WriteLine("connect failed");
    return 1;
}
string line;
while ((line = Console.ReadLine()) != null)
{
    client.Write(line, IntPtr.Zero);
    answered.WaitOne(5000);
}
client.Disconnect();
server.Disconnect();
return 0;
