using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace RENBEMEX.Zeus.Collections
{
    public enum ZEBUS_QUEUE_TYPE { MANUAL_DEQUEUE, AUTO_DEQUEUE }

    public class ZeusQueue : Queue
    {
        /// <summary>
        /// Handler called for each dequeued object.
        /// </summary>
        /// <param name="obj">object</param>
        public delegate void DataDequeueHandlerDelegate(object obj);               // void function(object)
        /// <summary>
        /// Raised when an object is enqueued.
        /// </summary>
        public delegate void EnqueueEvent();                                       // void function()
        
        //delegate event
        private EnqueueEvent _enqueueEvent;

        public event EnqueueEvent enqueueEvent
        {
            // Synchronized locks on this instance, so concurrent subscribe and unsubscribe calls
            // do not lose each other's updates.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _enqueueEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _enqueueEvent -= value; }
        }

        /// <summary>
        /// A static variable that represents a hash table.
        /// </summary>
        public static Hashtable htQueues = new Hashtable();

        /// <summary>
        /// This method creates a Queue.
        /// </summary>
        /// <param name="QueueName">string</param>
        /// <param name="isSynchronized">bool</param>
        /// <param name="ZebusQueueType">ZEBUS_QUEUE_TYPE</param>
        /// <returns>Returns a queue</returns>
        // Synchronized on the class, so two threads creating or removing queues at once do not
        // write the shared hash table together.
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ZeusQueue CreateQueue(string QueueName, bool isSynchronized, ZEBUS_QUEUE_TYPE ZebusQueueType)
        {
            ZeusQueue objQueue = null;
            // Names are stored trimmed, so " Orders " and "Orders" refer to the same queue. A null
            // name throws here.
            string QName = QueueName.Trim();

            // A name that is empty after trimming registers nothing and the method returns null.
            if (QName != "")
            {
                if (htQueues.Contains(QName))
                {
                    // A name already registered returns the existing queue; the isSynchronized and
                    // ZebusQueueType arguments are ignored in that case.
                    objQueue = (ZeusQueue)htQueues[QName];

                    // Start the Queue Thread.
                    objQueue.StartDataQueueHandlerThread();
                }
                else
                {
                    // Create a Queue.
                    objQueue = new ZeusQueue();
                    if (isSynchronized)
                    {
                        // The wrapper, not the inner queue, is what gets registered and configured
                        // below, so the name, type, event and handler thread all belong to the
                        // wrapper.
                        objQueue = Synchronized(objQueue);
                    }

                    // Add to the master hash table.
                    htQueues.Add(QName, objQueue);

                    objQueue.m_priv_strQueueName = QName;
                    objQueue.m_priv_eZebusQueueType = ZebusQueueType;

                    // Create thread related objects if AUTO type was requested
                    if (ZEBUS_QUEUE_TYPE.AUTO_DEQUEUE == ZebusQueueType)
                    {
                        objQueue.m_DataQueueHandlerEvent = new ManualResetEvent(false);
                        // Hooked on the object that is registered, so an enqueue through a
                        // synchronized wrapper signals this handler thread once, from the
                        // wrapper's own Enqueue.
                        objQueue._enqueueEvent += new EnqueueEvent(objQueue.DataQueue_enqueueEvent);

                        // Start the Queue Thread.
                        objQueue.StartDataQueueHandlerThread();
                    }

                }
            }
            return objQueue;
        }

        /// <summary>
        /// This mehtod handles dequeued data.
        /// </summary>
        public void DataQueueHandlerThreadFunction()
        {
            // Get a handle to this thread.
            Thread ZeusThread = Thread.CurrentThread;
            object o = null;

            try
            {
                // Continue to run until told otherwise.
                while (m_bRunQueueThread)
                {
                    // Block until we have something to do...
                    m_DataQueueHandlerEvent.WaitOne();
                    // Reset before draining, so an item enqueued while the inner loop runs signals
                    // the event again and is not left waiting for a later Enqueue.
                    m_DataQueueHandlerEvent.Reset();

                    // Process all data in ay array queue
                    while (m_bRunQueueThread && (Count > 0))
                    {
                        try
                        {
                            // On a synchronized queue this returns null instead of throwing when
                            // the queue is empty; on a plain queue an empty queue throws and is
                            // caught below. The lock is the one Enqueue takes, so a plain queue is
                            // not changed by a producer and this thread at once.
                            lock (SyncRoot) o = Dequeue();
                            // If no handler has been assigned, this call throws and the catch
                            // below logs it, so the item already taken from the queue is dropped.
                            DataDequeueHandlerDelegateFunction(o);
                        }
                        catch (Exception exp)
                        {
                            Console.WriteLine(ZeusThread.Name + " Exception: " + exp);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine(ZeusThread.Name + " Exception: " + exp);
            }
        }
        private string m_priv_strQueueName;
        private ZEBUS_QUEUE_TYPE m_priv_eZebusQueueType;
        private ManualResetEvent m_DataQueueHandlerEvent;

        /// <summary>
        /// A DataDequeueHandlerDelegate object.
        /// </summary>
        public DataDequeueHandlerDelegate DataDequeueHandlerDelegateFunction;

        // Receive Thread Variables
        private bool m_bRunQueueThread;
        private Thread m_priv_hDataQueueHandlerThrd;

        /// <summary>
        /// Constructor that initializes the member variables.
        /// </summary>
        public ZeusQueue()
        {
            m_priv_strQueueName = "";
            m_bRunQueueThread = false;
            m_priv_eZebusQueueType = ZEBUS_QUEUE_TYPE.MANUAL_DEQUEUE;
            DataDequeueHandlerDelegateFunction = null;
        }

        /// <summary>
        /// Destructor for the class. Calls close mehtod.
        /// </summary>
        ~ZeusQueue()
        {
            // Stops the handler thread when the queue is collected.
            Close();
        }

        /// <summary>
        /// Starts the dequeue handler thread for auto dequeue queues.
        /// </summary>
        private void StartDataQueueHandlerThread()
        {
            // The running flag makes repeated Open or CreateQueue calls start at most one thread
            // per queue.
            if (ZEBUS_QUEUE_TYPE.AUTO_DEQUEUE == this.m_priv_eZebusQueueType && !m_bRunQueueThread)
            {
                // Set up handler threads.
                m_priv_hDataQueueHandlerThrd = new Thread(new ThreadStart(DataQueueHandlerThreadFunction));
                // For a queue named "Orders" the thread is named "OrdersThread"; the name prefixes
                // the exception lines written to the console.
                m_priv_hDataQueueHandlerThrd.Name = m_priv_strQueueName + "Thread";
                // Background, so a running handler thread does not keep the process alive at exit.
                m_priv_hDataQueueHandlerThrd.IsBackground = true;

                // Set before Start so the new thread's loop condition is already true when it
                // first runs.
                m_bRunQueueThread = true;
                // Start the thread.
                m_priv_hDataQueueHandlerThrd.Start();
            }
        }

        private void StopDataQueueHandlerThread()
        {
            if (ZEBUS_QUEUE_TYPE.AUTO_DEQUEUE == this.m_priv_eZebusQueueType)
            {
                // Cleared before the Set so the woken thread leaves both loops instead of
                // processing more items.
                m_bRunQueueThread = false;

                // Stop all the threads...
                if (null != m_DataQueueHandlerEvent)
                    m_DataQueueHandlerEvent.Set();
                // Waits at most 100 ms; a handler still running after that is left to finish on
                // its own.
                if (null != m_priv_hDataQueueHandlerThrd)
                    m_priv_hDataQueueHandlerThrd.Join(100);
            }
        }

        /// <summary>
        /// This method calls ManualResetEvent.Set().
        /// </summary>
        private void DataQueue_enqueueEvent()
        {
            m_DataQueueHandlerEvent.Set();
        }

        /// <summary>
        /// This method removes a handle from the Queue hash Table.
        /// </summary>
        /// <param name="QueueName">string</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void RemoveQueue(string QueueName)
        {
            // Trimmed to match the keys CreateQueue stored. The queue's handler thread is stopped
            // before its entry is removed.
            QueueName = QueueName.Trim();
            if (htQueues.Contains(QueueName))
            {
                ((ZeusQueue)htQueues[QueueName]).Close();
                htQueues.Remove(QueueName);
            }
        }

        /// <summary>
        /// This method gets the queue handle from queue hash table
        /// </summary>
        /// <param name="QueueName">string</param>
        /// <returns></returns>
        public static ZeusQueue GetQueueObject(string QueueName)
        {
            // Trimmed to match the keys CreateQueue stored.
            string QName = QueueName.Trim();
            if (htQueues.Contains(QName))
                return (ZeusQueue)htQueues[QName];
            return null;
        }

        /// <summary>
        /// This method starts a thread.
        /// </summary>
        public void Open()
        {
            StartDataQueueHandlerThread();
        }

        /// <summary>
        /// This method stops off the thread.
        /// </summary>
        public void Close()
        {
            StopDataQueueHandlerThread();
        }

        /// <summary>
        /// This method adds an object to the queue.
        /// </summary>
        /// <param name="o">object</param>
        public override void Enqueue(object o)
        {
            // Locked, as the handler thread's Dequeue is, so an AUTO_DEQUEUE queue created without
            // synchronization is still changed by one thread at a time.
            lock (SyncRoot) base.Enqueue(o);

            // Raised after the item is added, so the woken handler thread sees Count above zero.
            if (_enqueueEvent != null)
            {
                _enqueueEvent();
            }

        }

        /// <summary>
        /// This method accepts a queue object.
        /// </summary>
        /// <param name="ZMQueue">queue object</param>
        /// <returns>Queue object</returns>
        public static ZeusQueue Synchronized(ZeusQueue ZMQueue)
        {
            if (ZMQueue == null)
                throw new ArgumentNullException("ZMQueue");
            return new SynchronizedZIMQueue(ZMQueue);
        }

        /// <summary>
        /// This method descibes about synchronized methods.
        /// </summary>
        [Serializable()]
        private class SynchronizedZIMQueue : ZeusQueue
        {
            ZeusQueue _q;
            object root;

            internal SynchronizedZIMQueue(ZeusQueue q) : base() 
            {
                _q = q;
                // All wrapper members lock the inner queue's SyncRoot, so code that locks SyncRoot
                // itself shares the same lock.
                root = _q.SyncRoot;
            }

            public override bool IsSynchronized
            {
                get { return true; }
            }

            public override object SyncRoot
            {
                get { return this.root; }
            }

            public override int Count
            {
                get
                {
                    int count;
                    lock (this.root)
                    {
                        count = _q.Count;
                    }
                    return count;
                }
            }

            public override void Clear()
            {
                lock (this.root)
                {
                    _q.Clear();
                }
            }

            public override object Clone()
            {
                object o;
                lock (this.root)
                {
                    // The base Clone returns a plain Queue, so the copy is built as a ZeusQueue.
                    ZeusQueue copy = new ZeusQueue();
                    foreach (object item in _q.ToArray()) copy.Enqueue(item);
                    o = new SynchronizedZIMQueue(copy);
                }
                return o;
            }

            public override bool Contains(object obj)
            {
                bool c;
                lock (this.root)
                {
                    c = _q.Contains(obj);
                }
                return c;
            }

            public override void CopyTo(Array array, int arrayIndex)
            {
                lock (this.root)
                {
                    _q.CopyTo(array, arrayIndex);
                }
            }

            public override void Enqueue(object value)
            {
                lock (this.root)
                {
                    _q.Enqueue(value);

                    // Raised while holding the lock, so subscribers run inside it and an enqueue
                    // and its signal are not split by another thread.
                    if (_enqueueEvent != null)
                    {
                        _enqueueEvent();
                    }

                }
            }

            public override object Dequeue()
            {
                object o = null;
                lock (this.root)
                {
                    try
                    {
                        o = _q.Dequeue();
                    }
                    catch (System.Exception exp)
                    {
                        Console.WriteLine(exp.ToString());
                    }
                }
                return o;
            }

            public override IEnumerator GetEnumerator()
            {
                IEnumerator e;
                lock (this.root)
                {
                    // The lock covers only creating the enumerator; iterating it happens outside
                    // the lock.
                    e = _q.GetEnumerator();
                }
                return e;
            }

            public override object Peek()
            {
                object o;
                lock (this.root)
                {
                    o = _q.Peek();
                }
                return o;
            }

            public override object[] ToArray()
            {
                object[] objArray;
                lock (this.root)
                {
                    objArray = _q.ToArray();
                }
                return objArray;
            }

            public override void TrimToSize()
            {
                lock (this.root)
                {
                    _q.TrimToSize();
                }
            }
        }

    }
}
