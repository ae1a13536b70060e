/*
 * Tests RENBEMEX.Zeus.ZeusQueue.ZeusQueue, which adds an isBackground flag for the worker thread
 * and a failure log written when a handler throws. Handlers record "item@IsBackground" into got,
 * and Take waits five seconds per item. Two tests reach the private static StatusLogpath field by
 * reflection. One reads the log file that field names; the other points it at a path below a
 * regular file so the log cannot be written. The second restores the field in finally, since every
 * queue shares it.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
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
            // The padded name resolves to the trimmed one, and creating again returns the existing
            // queue, as with the Collections queue.
            Assert.Same(q, Q.CreateQueue(name, true, QT.AUTO_DEQUEUE));
            Assert.Same(q, Q.GetQueueObject(name));
            Assert.Null(Q.CreateQueue("  ", false, QT.MANUAL_DEQUEUE));
            q.Enqueue("x");
            q.Enqueue("y");
            Assert.Equal("x", q.Dequeue());
            Q.RemoveQueue(" " + name + " ");
            Assert.Null(Q.GetQueueObject(name));
            Q sync = Q.CreateQueue(name + "s", true, QT.MANUAL_DEQUEUE);
            // Dequeue on an empty synchronized queue gives null.
            Assert.Null(sync.Dequeue());
            sync.Enqueue("a");
            Q clone = (Q)sync.Clone();
            Assert.True(clone.IsSynchronized);
            Assert.Equal(new object[] { "a" }, clone.ToArray());
        }

        [Fact]
        public void AutoQueuesHandItemsToTheWorkerInOrderAndLogAThrow()
        {
            string name = "z" + Guid.NewGuid().ToString("N"), bad = "bad " + name;
            // sync uses the overload without isBackground, and its worker reports False; plain
            // asks for a background worker.
            Q sync = Q.CreateQueue(name, true, QT.AUTO_DEQUEUE), plain = Auto(name + "p", false, true);
            // Sharing plain's handler makes both queues record into got and throw on "bad…".
            sync.DataDequeueHandlerDelegateFunction = plain.DataDequeueHandlerDelegateFunction;
            sync.Enqueue("1");
            sync.Enqueue(bad);
            sync.Enqueue("2");
            // The item after the one that threw is still delivered, in order.
            Assert.Equal(new[] { "1@False", bad + "@False", "2@False" }, new[] { Take(), Take(), Take() });
            plain.Enqueue("3");
            Assert.Equal("3@True", Take());
            sync.Close();
            plain.Close();
            string folder = (string)typeof(Q).GetField("StatusLogpath", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // The failure log is named "ZeusQueue_" plus the process name with ".txt", sits in the
            // StatusLogpath folder, and holds the thrown item's text.
            Assert.Contains(bad, File.ReadAllText(Path.Combine(folder, "ZeusQueue_" + Process.GetCurrentProcess().ProcessName + ".txt")));
        }

        [Fact]
        public void PlainAutoQueueLosesNothingWhileTheWorkerDequeues()
        {
            const int N = 200000;
            long count = 0, sum = 0;
            // The same loss check as in CollectionsQueueTests, here with a background worker; the
            // sum 20000100000 needs long.
            Q q = Q.CreateQueue("z" + Guid.NewGuid().ToString("N"), false, QT.AUTO_DEQUEUE, true);
            q.DataDequeueHandlerDelegateFunction = o => { Interlocked.Add(ref sum, (int)o); Interlocked.Increment(ref count); };
            Parallel.For(1, N + 1, i => q.Enqueue(i));
            SpinWait.SpinUntil(() => Interlocked.Read(ref count) >= N, 10000);
            q.Close();
            Assert.Equal(N, Interlocked.Read(ref count));
            Assert.Equal((long)N * (N + 1) / 2, Interlocked.Read(ref sum));
        }

        [Fact]
        public void AFailureLogThatCannotBeWrittenDoesNotStopTheWorker()
        {
            FieldInfo logPath = typeof(Q).GetField("StatusLogpath", BindingFlags.NonPublic | BindingFlags.Static);
            object folder = logPath.GetValue(null);
            string file = Path.GetTempFileName();
            // A folder below a regular file can never be created, so writing the failure log must
            // fail.
            logPath.SetValue(null, Path.Combine(file, "logs"));
            try
            {
                Q q = Auto("z" + Guid.NewGuid().ToString("N"), false, true);
                q.Enqueue("bad");
                q.Enqueue("good");
                // The worker goes on to "good" after the failed log write.
                Assert.Equal(new[] { "bad@True", "good@True" }, new[] { Take(), Take() });
                q.Close();
            }
            finally
            {
                // Restored so that later tests log to the real folder again.
                logPath.SetValue(null, folder);
                File.Delete(file);
            }
        }

        [Fact]
        public void CloseStopsTheWorkerAndOpenStartsItAgain()
        {
            Q q = Auto("z" + Guid.NewGuid().ToString("N"), false, true);
            q.Enqueue("1");
            Assert.Equal("1@True", Take());
            // Open on a running queue followed by Close must leave the worker stopped, so "2" is
            // held until the next Open.
            q.Open();
            q.Close();
            q.Enqueue("2");
            Assert.False(got.TryTake(out _, 300));
            q.Open();
            Assert.Equal("2@True", Take());
            q.Close();
        }
    }
}
