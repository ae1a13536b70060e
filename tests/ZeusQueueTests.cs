using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;
using Q = RENBEMEX.Zeus.ZeusQueue.ZeusQueue;
using QT = RENBEMEX.Zeus.ZeusQueue.ZEBUS_QUEUE_TYPE;

namespace ZeusTests
{
    public class ZeusQueueTests
    {
        readonly BlockingCollection<string> got = new BlockingCollection<string>();

        // An AUTO_DEQUEUE queue whose handler records "item@background" and then throws on "bad".
        Q Auto(string name, bool isSynchronized, bool isBackground)
        {
            Q q = Q.CreateQueue(name, isSynchronized, QT.AUTO_DEQUEUE, isBackground);
            q.DataDequeueHandlerDelegateFunction = o =>
            {
                got.Add(o + "@" + Thread.CurrentThread.IsBackground);
                if (o.ToString().StartsWith("bad")) throw new InvalidOperationException(o.ToString());
            };
            return q;
        }

        string Take()
        {
            string s;
            return got.TryTake(out s, 5000) ? s : null;
        }

        [Fact]
        public void ManualQueueIsRegisteredUnderItsTrimmedName()
        {
            string name = "z" + Guid.NewGuid().ToString("N");
            Q q = Q.CreateQueue(" " + name + " ", false, QT.MANUAL_DEQUEUE);
            Assert.Same(q, Q.CreateQueue(name, true, QT.AUTO_DEQUEUE));
            Assert.Same(q, Q.GetQueueObject(name));
            Assert.Null(Q.CreateQueue("  ", false, QT.MANUAL_DEQUEUE));
            q.Enqueue("x");
            q.Enqueue("y");
            Assert.Equal("x", q.Dequeue());
            Q.RemoveQueue(" " + name + " ");
            Assert.Null(Q.GetQueueObject(name));
            Assert.Null(Q.CreateQueue(name + "s", true, QT.MANUAL_DEQUEUE).Dequeue());
        }

        [Fact]
        public void AutoQueuesHandItemsToTheWorkerInOrderAndLogAThrow()
        {
            string name = "z" + Guid.NewGuid().ToString("N"), bad = "bad " + name;
            Q sync = Q.CreateQueue(name, true, QT.AUTO_DEQUEUE), plain = Auto(name + "p", false, true);
            sync.DataDequeueHandlerDelegateFunction = plain.DataDequeueHandlerDelegateFunction;
            sync.Enqueue("1");
            sync.Enqueue(bad);
            sync.Enqueue("2");
            Assert.Equal(new[] { "1@False", bad + "@False", "2@False" }, new[] { Take(), Take(), Take() });
            plain.Enqueue("3");
            Assert.Equal("3@True", Take());
            sync.Close();
            plain.Close();
            string folder = (string)typeof(Q).GetField("StatusLogpath", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Contains(bad, File.ReadAllText(Path.Combine(folder, "ZeusQueue_" + Process.GetCurrentProcess().ProcessName + ".txt")));
        }

        [Fact]
        public void CloseStopsTheWorker()
        {
            Q q = Auto("z" + Guid.NewGuid().ToString("N"), false, true);
            q.Enqueue("1");
            Assert.Equal("1@True", Take());
            q.Close();
            q.Enqueue("2");
            Assert.False(got.TryTake(out _, 300));
        }
    }
}
