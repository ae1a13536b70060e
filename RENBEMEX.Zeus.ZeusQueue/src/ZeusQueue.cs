using System;
using System.IO;
using System.Threading;
using System.Collections;
using System.Runtime.CompilerServices;
namespace RENBEMEX.Zeus.ZeusQueue
{
    /// <summary>
    /// Queue behaviour flag: MANUAL_DEQUEUE leaves items for the caller to Dequeue, AUTO_DEQUEUE
    /// starts a worker that passes each item to DataDequeueHandlerDelegateFunction.
    /// </summary>
    public enum ZEBUS_QUEUE_TYPE
    {
        MANUAL_DEQUEUE = 0,
        AUTO_DEQUEUE = 1
    }
    public class ZeusQueue : Queue
    {
        #region  constructor & destructor
        /// <summary>
        /// Process-wide registry keyed by the trimmed queue name; a second CreateQueue with the
        /// same name returns the existing queue and ignores the new settings.
        /// </summary>
        public static Hashtable htQueues = new Hashtable();
        #region >>> private members---
        private string strZeusQueueLogs = string.Empty;
        public event EnqueueEvent enqueueEvent;
        private string m_priv_strQueueName;
        private ZEBUS_QUEUE_TYPE m_priv_eZebusQueueType;
        private System.Threading.ManualResetEvent m_DataQueueHandlerEvent;
        public DataDequeueHandlerDelegate DataDequeueHandlerDelegateFunction;
        private bool m_bRunQueueThread;
        private System.Threading.Thread m_priv_hDataQueueHandlerThrd;
        private bool m_priv_bIsBackGroundThread;
        private static string StatusLogpath = string.Empty;
        #endregion<<<<<<<<<< private members---
        #region >>> public CreateQueue --
        // Synchronized on the class, as the other CreateQueue and RemoveQueue are, so concurrent
        // callers do not write the shared hash table together.
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ZeusQueue CreateQueue(string QueueName, bool isSynchronized, ZEBUS_QUEUE_TYPE ZebusQueueType, bool IsBackGroundThread)
        {
            string strQName = QueueName.Trim();
            ZeusQueue zMQueue;
            if (string.IsNullOrEmpty(strQName))
                return null;
            if (htQueues.Contains(strQName)) // if the queue exists, then return the same
                return (ZeusQueue)htQueues[strQName];
            zMQueue = new ZeusQueue(); //create a new queue and intialize the parameter
            if (isSynchronized)
            {
                // When synchronized, the wrapper is what gets registered and returned, so its own
                // event and worker fields are the ones set up below, not those of the inner queue.
                zMQueue = ZeusQueue.Synchronized(zMQueue);
            }
            htQueues.Add(strQName, zMQueue);
            zMQueue.m_priv_strQueueName = strQName;
            zMQueue.m_priv_eZebusQueueType = ZebusQueueType;
            if (ZEBUS_QUEUE_TYPE.AUTO_DEQUEUE == ZebusQueueType)
            {
                zMQueue.m_DataQueueHandlerEvent = new ManualResetEvent(false);
                // Each Enqueue raises this event, which signals the worker; without the
                // subscription the worker would wait forever.
                zMQueue.enqueueEvent += new EnqueueEvent(zMQueue.DataQueue_enqueueEvent);
                zMQueue.m_priv_hDataQueueHandlerThrd = new Thread(new ThreadStart(zMQueue.DataQueueHandlerThreadFunction));
                // The thread name uses the untrimmed QueueName, while the registry key uses the
                // trimmed one.
                zMQueue.m_priv_hDataQueueHandlerThrd.Name = QueueName + "Thread";
                zMQueue.m_priv_hDataQueueHandlerThrd.IsBackground = IsBackGroundThread;
                zMQueue.m_priv_bIsBackGroundThread = IsBackGroundThread;
                // DataDequeueHandlerDelegateFunction is not set here, so the first dequeued item
                // throws and is only logged unless the caller assigns it right after creation.
                zMQueue.StartDataQueueHandlerThread();
            }
            return zMQueue;
        }
        #endregion public CreateQueue <<
        /// <summary>
        /// to overload CreateQueue for backwardcompatibility
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ZeusQueue CreateQueue(string QueueName, bool isSynchronized, ZEBUS_QUEUE_TYPE ZebusQueueType)
        {
            string strQName = QueueName.Trim();
            ZeusQueue zMQueue;
            if (string.IsNullOrEmpty(strQName))
                return null;
            if (htQueues.Contains(strQName)) // if the queue exists, then return the same
                return (ZeusQueue)htQueues[strQName];
            zMQueue = new ZeusQueue(); //create a new queue and intialize the parameter
            if (isSynchronized)
            {
                zMQueue = ZeusQueue.Synchronized(zMQueue);
            }
            htQueues.Add(strQName, zMQueue);
            zMQueue.m_priv_strQueueName = strQName;
            zMQueue.m_priv_eZebusQueueType = ZebusQueueType;
            if (ZEBUS_QUEUE_TYPE.AUTO_DEQUEUE == ZebusQueueType)
            {
                zMQueue.m_DataQueueHandlerEvent = new ManualResetEvent(false);
                zMQueue.enqueueEvent += new EnqueueEvent(zMQueue.DataQueue_enqueueEvent);
                zMQueue.m_priv_hDataQueueHandlerThrd = new Thread(new ThreadStart(zMQueue.DataQueueHandlerThreadFunction));
                zMQueue.m_priv_hDataQueueHandlerThrd.Name = QueueName + "Thread";
                zMQueue.StartDataQueueHandlerThread();
            }
            return zMQueue;
        }
        //thread function that can be used for the case of autodequeue
        public void DataQueueHandlerThreadFunction()
        {
            Thread CurThrd = Thread.CurrentThread;

            object DQData = null;

            try
            {
                while (m_bRunQueueThread)
                {
                    m_DataQueueHandlerEvent.WaitOne();
                    // Reset before draining, so an item enqueued while the inner loop runs signals
                    // the event again and is not left waiting for a later Enqueue.
                    m_DataQueueHandlerEvent.Reset();
                    // Drains every item present before blocking again; m_bRunQueueThread is
                    // checked per item so Close stops the loop between items.
                    while (m_bRunQueueThread && Count > 0)
                    {
                        try
                        {
                            // Locked as Enqueue is, so an unsynchronized queue is not changed by a
                            // producer and this thread at once.
                            lock (SyncRoot) DQData = this.Dequeue();
                            DataDequeueHandlerDelegateFunction(DQData);
                        }
                        catch (Exception ex)
                        {
                            // A handler failure is appended to the log and the loop carries on
                            // with the next item; the item that failed is not re-queued. A log
                            // that cannot be written does not end the worker.
                            try
                            {
                                Directory.CreateDirectory(StatusLogpath);
                                File.AppendAllText(Path.Combine(StatusLogpath, "ZeusQueue_" + System.Diagnostics.Process.GetCurrentProcess().ProcessName + ".txt"), "\n" + ex.GetBaseException().ToString());
                            }
                            catch { }
                        }
                    }
                }
            }
            catch { }
        }
        //default Constructor
        public ZeusQueue()
        {
            m_priv_strQueueName = "";
            m_priv_eZebusQueueType = ZEBUS_QUEUE_TYPE.MANUAL_DEQUEUE;
        }
        static ZeusQueue()
        {
            // The log folder is fixed once per process, so the dated folder name keeps the startup
            // day, for example "05Mar2024Logs", even after midnight.
            StatusLogpath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            if (!Directory.Exists(StatusLogpath))
            {
                StatusLogpath = Path.Combine(System.Environment.GetEnvironmentVariable("HOMEPATH") ?? "", "My Documents");
            }
            // If neither subfolder exists, logs go straight into the documents folder; the chosen
            // folder is created by the worker before it appends to the log.
            if (Directory.Exists(StatusLogpath + "//ZTP"))
                StatusLogpath = StatusLogpath + "//ZTP//" + DateTime.Now.ToString("ddMMMyyyy") + "Logs";
            else if (Directory.Exists(StatusLogpath + "//Zest"))
                StatusLogpath = StatusLogpath + "//Zest//" + DateTime.Now.ToString("ddMMMyyyy") + "Logs";
        }
        ~ZeusQueue()
        {
            // Stops the worker when the object is finalized; an AUTO_DEQUEUE queue stays
            // referenced by its running thread and by htQueues, so Close has to be called
            // explicitly.
            Close();
        }
        #endregion-------------constructor & destructor
        #region >>>>--private helper functions
        private void StartDataQueueHandlerThread()
        {
            // The running flag makes Open on a running queue do nothing.
            if (ZEBUS_QUEUE_TYPE.AUTO_DEQUEUE == m_priv_eZebusQueueType && !m_bRunQueueThread)
            {
                m_bRunQueueThread = true;
                // A Thread can be started only once, so Open after Close starts a new one of the
                // same name and kind.
                if (0 == (m_priv_hDataQueueHandlerThrd.ThreadState & ThreadState.Unstarted))
                    m_priv_hDataQueueHandlerThrd = new Thread(new ThreadStart(DataQueueHandlerThreadFunction)) { Name = m_priv_hDataQueueHandlerThrd.Name, IsBackground = m_priv_bIsBackGroundThread };
                m_priv_hDataQueueHandlerThrd.Start();
            }
        }
        private void StopDataQueueHandlerThread()
        {
            if (ZEBUS_QUEUE_TYPE.AUTO_DEQUEUE == m_priv_eZebusQueueType)
            {
                m_bRunQueueThread = false;
                if (null != m_DataQueueHandlerEvent) m_DataQueueHandlerEvent.Set();
                // Waits at most 100 ms; a handler still running may keep going after Close
                // returns.
                if (null != m_priv_hDataQueueHandlerThrd) m_priv_hDataQueueHandlerThrd.Join(100);
            }
        }
        private void DataQueue_enqueueEvent()
        {
            m_DataQueueHandlerEvent.Set();
        }
        #endregion-------------<<<<--private helper functions
        #region >>>>--publicfunctions
        /// <summary>
        /// Closes the queue's worker, removes the registry entry and always returns 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static int RemoveQueue(string QueueName)
        {
            QueueName = QueueName.Trim();
            if (htQueues.Contains(QueueName))
            {
                ((ZeusQueue)htQueues[QueueName]).Close();
                htQueues.Remove(QueueName);
            }
            return 0;
        }
        public static ZeusQueue GetQueueObject(string QueueName)
        {
            // Throws NullReferenceException for a null name, as CreateQueue does.
            string strQName = QueueName.Trim();
            if (htQueues.Contains(strQName))
            {
                return (ZeusQueue)htQueues[strQName];
            }
            else return null;
        }
        public void Open()
        {
            StartDataQueueHandlerThread();
        }
        public void Close()
        {
            StopDataQueueHandlerThread();
        }
        public override void Enqueue(object o)
        {
            lock (SyncRoot) base.Enqueue(o);
            if (null != enqueueEvent)
                enqueueEvent();
        }
        #endregion-------------<<<<--publicfunctions
        public static ZeusQueue Synchronized(ZeusQueue ZMQueue)
        {
            if (ZMQueue == null)
                throw new ArgumentNullException("ZMQueue");

            return new SynchronizedZIMQueue(ZMQueue);
        }
        /// <summary>
        /// Locks on the inner queue's SyncRoot and forwards each call; Enqueue raises the wrapper's
        /// event inside the lock, so the worker signal is sent while the lock is held.
        /// </summary>
        private class SynchronizedZIMQueue : ZeusQueue
        {
            private ZeusQueue _q;
            private object root;

            internal SynchronizedZIMQueue(ZeusQueue q)
            {
                _q = q;
                root = _q.SyncRoot;
            }

            public override bool IsSynchronized
            {
                get { return true; }
            }
            public override object SyncRoot
            {
                get { return root; }
            }
            public override int Count
            {
                get { lock (root) { return _q.Count; } }
            }

            public override void Clear()
            {
                lock (root) { _q.Clear(); }
            }
            public override object Clone()
            {
                lock (root)
                {
                    // The base Clone returns a plain Queue, so the copy is built as a ZeusQueue.
                    ZeusQueue copy = new ZeusQueue();
                    foreach (object item in _q.ToArray()) copy.Enqueue(item);
                    return new SynchronizedZIMQueue(copy);
                }
            }
            public override bool Contains(object obj)
            {
                lock (root) { return _q.Contains(obj); }
            }
            public override void CopyTo(Array array, int arrayIndex)
            {
                lock (root) { _q.CopyTo(array, arrayIndex); }
            }
            public override void Enqueue(object value)
            {
                lock (root)
                {
                    _q.Enqueue(value);
                    if (null != enqueueEvent)
                        enqueueEvent();
                }
            }
            public override object Dequeue()
            {
                // Dequeue on an empty queue returns null instead of throwing, so a null result can
                // mean empty or a null item.
                lock (root) { try { return _q.Dequeue(); } catch (Exception ex) { Console.WriteLine(ex.ToString()); } }
                return null;
            }
            public override System.Collections.IEnumerator GetEnumerator()
            {
                // The enumerator is returned after the lock is released, so enumeration itself is
                // not protected.
                lock (root) { return _q.GetEnumerator(); }
            }
            public override object Peek()
            {
                lock (root) { return _q.Peek(); }
            }
            public override object[] ToArray()
            {
                lock (root) { return _q.ToArray(); }
            }
            public override void TrimToSize()
            {
                lock (root) { _q.TrimToSize(); }
            }
        }
        public delegate void DataDequeueHandlerDelegate(object obj);
        public delegate void EnqueueEvent();
    }
}
