/*
 * Exercises RENBEMEX.Zeus.Collections.ZeusQueue. It covers registering queues by trimmed name in a
 * shared registry, plain first-in-first-out dequeue, cloning, and AUTO_DEQUEUE queues whose worker
 * thread passes each item to DataDequeueHandlerDelegateFunction. The shared got collection carries
 * what the handlers saw back to the test thread, and Take waits up to five seconds, so a stalled
 * worker fails an assertion instead of hanging the run. Each queue name carries a fresh Guid, so
 * tests that share the registry never collide.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Q = RENBEMEX.Zeus.Collections.ZeusQueue;
using QT = RENBEMEX.Zeus.Collections.ZEBUS_QUEUE_TYPE;

namespace ZeusTests
{
    public class CollectionsQueueTests
    {
        /// <summary>
        /// Filled from worker threads and drained on the test thread; BlockingCollection makes that
        /// handoff between threads work without extra locking.
        /// </summary>
        readonly BlockingCollection<string> got = new BlockingCollection<string>();

        // An AUTO_DEQUEUE queue whose handler records "item@thread name" and then throws on "bad".
        Q Auto(string name, bool isSynchronized)
        {
            Q q = Q.CreateQueue(name, isSynchronized, QT.AUTO_DEQUEUE);
            q.DataDequeueHandlerDelegateFunction = o =>
            {
                got.Add(o + "@" + Thread.CurrentThread.Name);
                if ("bad".Equals(o)) throw new InvalidOperationException("bad item");
            };
            return q;
        }

        string Take()
        {
            string s;
            // Gives null on a five-second timeout, so a missing item shows up as a mismatch in
            // Assert.Equal rather than as an exception here.
            return got.TryTake(out s, 5000) ? s : null;
        }

        [Fact]
        public void ManualQueueIsRegisteredUnderItsTrimmedName()
        {
            string name = "c" + Guid.NewGuid().ToString("N");
            Q q = Q.CreateQueue(" " + name + " ", false, QT.MANUAL_DEQUEUE);
            // Creating again under the trimmed name returns the existing queue even though the
            // synchronized flag and type differ.
            Assert.Same(q, Q.CreateQueue(name, true, QT.AUTO_DEQUEUE));
            Assert.Same(q, Q.GetQueueObject(name));
            // A name that is blank after trimming is rejected with null and is not registered.
            Assert.Null(Q.CreateQueue("  ", false, QT.MANUAL_DEQUEUE));
            q.Enqueue("x");
            q.Enqueue("y");
            Assert.Equal("x", q.Dequeue());
            // RemoveQueue trims too, so the padded name removes the entry stored under the trimmed
            // one.
            Q.RemoveQueue(" " + name + " ");
            Assert.Null(Q.GetQueueObject(name));
            Q sync = Q.CreateQueue(name + "s", true, QT.MANUAL_DEQUEUE);
            // Dequeue on an empty queue gives null rather than throwing.
            Assert.Null(sync.Dequeue());
            sync.Enqueue("a");
            // The clone keeps the synchronized wrapper and copies the one queued item.
            Q clone = (Q)sync.Clone();
            Assert.True(clone.IsSynchronized);
            Assert.Equal(new object[] { "a" }, clone.ToArray());
        }

        [Fact]
        public void AutoQueuesHandItemsToTheWorkerInOrderAndGoOnAfterAThrow()
        {
            string name = "c" + Guid.NewGuid().ToString("N");
            Q sync = Auto(name, true), plain = Auto(name + "p", false);
            sync.Enqueue("1");
            sync.Enqueue("bad");
            sync.Enqueue("2");
            // The worker thread is named after the queue plus "Thread". Because "2" still arrives
            // after "bad", a handler that throws does not end the worker.
            Assert.Equal(new[] { "1@" + name + "Thread", "bad@" + name + "Thread", "2@" + name + "Thread" }, new[] { Take(), Take(), Take() });
            plain.Enqueue("bad");
            // The unsynchronized queue must also survive a throw before it hands over "3".
            Assert.StartsWith("bad@", Take());
            plain.Enqueue("3");
            Assert.Equal("3@" + name + "pThread", Take());
            sync.Close();
            plain.Close();
        }

        [Fact]
        public void PlainAutoQueueLosesNothingWhileTheWorkerDequeues()
        {
            const int N = 200000;
            long count = 0, sum = 0;
            Q q = Q.CreateQueue("c" + Guid.NewGuid().ToString("N"), false, QT.AUTO_DEQUEUE);
            q.DataDequeueHandlerDelegateFunction = o => { Interlocked.Add(ref sum, (int)o); Interlocked.Increment(ref count); };
            // 200000 concurrent enqueues race the worker's dequeues. The sum 1+…+N = N(N+1)/2 =
            // 20000100000 proves each item arrived exactly once; it exceeds int, so it is computed
            // as long.
            Parallel.For(1, N + 1, i => q.Enqueue(i));
            // Waits at most ten seconds; on timeout, the Equal assertions below report the
            // shortfall.
            SpinWait.SpinUntil(() => Interlocked.Read(ref count) >= N, 10000);
            q.Close();
            Assert.Equal(N, Interlocked.Read(ref count));
            Assert.Equal((long)N * (N + 1) / 2, Interlocked.Read(ref sum));
        }

        [Fact]
        public void CloseStopsTheWorkerAndOpenOrCreateQueueStartsItAgain()
        {
            string name = "c" + Guid.NewGuid().ToString("N");
            Q q = Auto(name, true);
            q.Close();
            q.Enqueue("1");
            // Close stopped the worker, so the item stays queued; 300 ms without a handler call is
            // the evidence.
            Assert.False(got.TryTake(out _, 300));
            q.Open();
            Assert.StartsWith("1@", Take());
            q.Close();
            q.Enqueue("2");
            // CreateQueue on an existing closed AUTO_DEQUEUE queue starts its worker again, and
            // the worker delivers the item queued while it was closed.
            Assert.Same(q, Q.CreateQueue(name, true, QT.AUTO_DEQUEUE));
            Assert.StartsWith("2@", Take());
            q.Close();
        }
    }
}
