/*
 * Wraps a ZebusConnector with optional file logging and, for QUEUED instances, a ZeusQueue step
 * between receiving and delivering data. Connect takes settings from an INI section or a
 * tagZMIR_ConfigData, replaces any earlier connector, and wires the connector's data callback.
 * That callback is either ReceiveAndForwardData directly, or ReceiveAndEnqueueData, whose queue
 * later calls DequeuedData and then ReceiveAndForwardData, which hands bytes and handle to the
 * caller's delegate. The connector, queue, connected flag and log writer are shared by all
 * members, and each connector pass-through needs an earlier Connect because oZebusConnector starts
 * null. The enums and struct below describe connector settings.
 */
using RENBEMEX.Zeus.Collections;
using System;
using System.IO;
using RENBEMEX.Zeus.Utilities;
using System.Threading;
using System.Globalization;
using System.Text;

namespace RENBEMEX.Zeus.ZeBusWrapper
{
    /// <summary>
    /// Holds one connector at a time; the connector type is fixed by the constructor and picks the
    /// receive path in every Connect.
    /// </summary>
    public class DotNetZebus
    {

        public void DequeuedData(object obj)
        {
            // Connect hands this method to the QUEUED path's ZeusQueue as its dequeue callback; the
            // argument must be a ReceivedDataAndHandle, or the cast throws InvalidCastException.
            ReceivedDataAndHandle _obj = (ReceivedDataAndHandle)obj;
            ReceiveAndForwardData(_obj.m_ByteData, _obj.m_handle);
        }
        /// <summary>
        /// Assign DotNetZebusDataHandlerDelegateFunction before data can arrive:
        /// ReceiveAndForwardData invokes it without a null check, so an unset delegate throws
        /// NullReferenceException on the first message.
        /// </summary>
        public delegate void DotNetZebusDataHandlerDelegate(Byte[] bytes, IntPtr handle);
        public DotNetZebusDataHandlerDelegate DotNetZebusDataHandlerDelegateFunction;
        /// <summary>
        /// Set only for QUEUED instances and replaced by each Connect; it stays null for
        /// NON_QUEUED, which StopQueueThread and StartQueueThread check for.
        /// </summary>
        private ZeusQueue m_DataQueue;
        string m_priv_strDotNetZebusName;
        public string Name { get { return m_priv_strDotNetZebusName; } }
        /// <summary>
        /// Key passed to ZeusQueue.CreateQueue in Connect and to ZeusQueue.RemoveQueue in
        /// Disconnect; Disconnect removes by this name for NON_QUEUED instances too.
        /// </summary>
        string m_priv_strQueueName;
        ZEBUS_CONNECTOR_TYPE m_priv_eZebusConnectorType;
        public ZEBUS_CONNECTOR_TYPE ZebusConnectorType { get { return m_priv_eZebusConnectorType; } }
        ZebusConnector oZebusConnector;
        /// <summary>
        /// Set only from the latest Connect result and cleared by Disconnect; it gates Disconnect's
        /// teardown and decides whether LoggerOn = true takes effect.
        /// </summary>
        bool m_priv_bIsConnected;
        /// <summary>
        /// Like the other connector pass-throughs, reading this before the first Connect throws
        /// NullReferenceException because oZebusConnector is still null.
        /// </summary>
        public IntPtr ZebusBasic
        {
            get { return oZebusConnector.ZebusBasic; }
        }
        public IntPtr SocketHandle
        {
            get { return oZebusConnector.SocketHandle; }
        }
        public bool IsConnected { get { return m_priv_bIsConnected; } }

        bool m_priv_bLoggerOn;
        /// <summary>
        /// Logging can only be switched on while not connected; setting true while connected turns
        /// it off. A writer is opened once and reused, and if opening fails the flag is still set
        /// but LogData finds no writer and writes nothing.
        /// </summary>
        public bool LoggerOn
        {
            get { return m_priv_bLoggerOn; }
            set
            {
                if (true == value)
                {
                    if (false == m_priv_bIsConnected)
                    {
                        if (null == m_priv_oLogWriter)
                        {
                            try
                            {
                                string FileLocation = GetLogFileName();
                                // Example: name "Feed" on 5 March 2024 gives
                                // "<dir>/Feed_2024_03_5.log". The day has no leading zero because
                                // the format is "d", not "dd".
                                String LogFilePath = Path.Combine(FileLocation, string.Format("{0}_{1}.log", m_priv_strDotNetZebusName, DateTime.Now.ToString("yyyy_MM_d")));
                                // Appends, so reconnecting on the same day keeps that day's log.
                                m_priv_oLogWriter = new StreamWriter(LogFilePath, true);
                            }
                            catch (Exception)
                            {

                            }
                        }
                        m_priv_bLoggerOn = true;
                    }
                    else
                    {
                        m_priv_bLoggerOn = false;
                    }
                }
                else
                {
                    // Turning logging off leaves the writer open; only Disconnect closes it.
                    m_priv_bLoggerOn = value;
                }
            }

        }

        /// <summary>
        /// Opened by LoggerOn and closed by Disconnect. LogData also locks on this object, so lines
        /// logged from different threads do not interleave.
        /// </summary>
        TextWriter m_priv_oLogWriter;
        public string ConnectionConfige { get { return oZebusConnector.ConnectionConfige; } }
        /// <summary>
        /// Nothing is opened here; the connector, the queue and the log file wait for Connect.
        /// </summary>
        public DotNetZebus(string strDotNetZebusName, string strQueueName, ZEBUS_CONNECTOR_TYPE eZebusConnectorType)
        {
            m_priv_bIsConnected = false;
            m_priv_bLoggerOn = false;
            m_priv_strDotNetZebusName = strDotNetZebusName;
            m_priv_strQueueName = strQueueName;
            m_priv_eZebusConnectorType = eZebusConnectorType;
            m_priv_oASCIIEncoder = new ASCIIEncoding();
        }

        /// <summary>
        /// The finalizer runs on the finalizer thread. Disconnect only disconnects when IsConnected
        /// is true; otherwise it only closes a log file left open.
        /// </summary>
        ~DotNetZebus() { Disconnect(); }


        /// <summary>
        /// Picks a base folder under the user's Personal folder: an existing ZEST folder wins, then
        /// an existing ZTP folder, and otherwise ZEST is created. Then it adds a per-day subfolder
        /// and returns its path.
        /// </summary>
        string GetLogFileName()
        {
            string FileLocation = "";
            string strLogPathDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (Directory.Exists(Path.Combine(strLogPathDir, "ZEST")) == false)
            {
                if (Directory.Exists(Path.Combine(strLogPathDir, "ZTP")) == false)
                {
                    try
                    {
                        Directory.CreateDirectory(Path.Combine(strLogPathDir, "ZEST"));
                        strLogPathDir = Path.Combine(strLogPathDir, "ZEST");
                    }
                    catch (Exception)
                    {
                        // This value is overwritten below whenever strLogPathDir is non-empty, so
                        // a failed ZEST creation puts the day folder directly under the Personal
                        // folder.
                        FileLocation = "";
                    }
                }
                else
                {
                    strLogPathDir = Path.Combine(strLogPathDir, "ZTP");
                }
            }
            else
            {
                strLogPathDir = Path.Combine(strLogPathDir, "ZEST");
            }

            // strLogPathDir is empty only when GetFolderPath returned an empty string, and then
            // the result stays empty too.
            if ("" != strLogPathDir)
            {
                // Example: 5 March 2024 gives ".../ZEST/05Mar2024Logs". The month abbreviation
                // follows the current culture.
                FileLocation = Path.Combine(strLogPathDir, DateTime.Now.ToString("ddMMMyyyy") + "Logs");
                if (Directory.Exists(FileLocation) == false)
                {
                    try
                    {
                        Directory.CreateDirectory(FileLocation);
                    }
                    catch (Exception)
                    {
                        // An empty result puts the log file in the current folder.
                        FileLocation = "";
                    }
                }

            }
            return FileLocation;

        }
        /// <summary>
        /// Drops the entry without error when logging is off, no writer exists, or the write
        /// throws.
        /// </summary>
        void LogData(string strData)
        {
            if (m_priv_bLoggerOn == true && null != m_priv_oLogWriter)
            {
                try
                {
                    lock (m_priv_oLogWriter)
                    {
                        // The hh specifier is a 12-hour clock with no AM/PM marker, so 15:07:09.4
                        // is written as 03:07:09.4. The en-US culture keeps day and month names in
                        // English whatever the machine culture is.
                        m_priv_oLogWriter.WriteLine(DateTime.Now.ToString("ddd d MMM  hh:mm:ss.f", CultureInfo.CreateSpecificCulture("en-US")) + "\r\n" + strData + "\r\n" + "\tThread ID: " + Thread.CurrentThread.ManagedThreadId + " Thread Name: " + Thread.CurrentThread.Name);
                        m_priv_oLogWriter.Flush();
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Used only to turn byte payloads into log text; ASCIIEncoding turns bytes above 0x7F into
        /// '?', so logged text can differ from the bytes sent or received.
        /// </summary>
        ASCIIEncoding m_priv_oASCIIEncoder;
        /// <summary>
        /// The caller's delegate runs before the log line, so a handler that throws skips the log
        /// entry and passes the exception back to whichever caller invoked this method, the
        /// connector or the queue.
        /// </summary>
        void ReceiveAndForwardData(Byte[] bytarrMsg, IntPtr handle)
        {
            DotNetZebusDataHandlerDelegateFunction(bytarrMsg, handle);
            LogData("Data to caller application: " + m_priv_oASCIIEncoder.GetString(bytarrMsg));
        }
        /// <summary>
        /// QUEUED path: the connector's callback wraps each message with its handle and hands it to
        /// the queue, which delivers it later through DequeuedData.
        /// </summary>
        void ReceiveAndEnqueueData(Byte[] bytarrMsg, IntPtr handle)
        {
            ReceivedDataAndHandle obj = new ReceivedDataAndHandle(bytarrMsg, handle);
            // Connect creates m_DataQueue before the connector that calls this method.
            m_DataQueue.Enqueue(obj);
            LogData("Enqueue Data: " + m_priv_oASCIIEncoder.GetString(bytarrMsg));
        }

        /// <summary>
        /// Reads LOGGER from the section (default OFF, compared in upper case) and sets LoggerOn
        /// first. On a second Connect without Disconnect, IsConnected is still true, so LOGGER=ON
        /// switches logging off.
        /// </summary>
        public bool Connect(string strINIFileName, string strSectionName, int iPurgeQueue)
        {
            bool bSuccess = false;
            IniFile oIniFile = new IniFile(strINIFileName);
            string LOGGER = oIniFile.GetString(strSectionName, "LOGGER", "OFF");
            if ("ON" == LOGGER.ToUpper())
            {
                LoggerOn = true;
            }
            else
            {
                LoggerOn = false;
            }

            // Each Connect creates a new connector. A previous one is disconnected first, so its
            // native connection is released.
            if (null != oZebusConnector) oZebusConnector.Disconnect();
            oZebusConnector = new ZebusConnector();
            if (ZEBUS_CONNECTOR_TYPE.QUEUED == m_priv_eZebusConnectorType)
            {
                // A Connect after Disconnect (which removes the queue by name) gets a live queue again.
                m_DataQueue = ZeusQueue.CreateQueue(m_priv_strQueueName, true, ZEBUS_QUEUE_TYPE.AUTO_DEQUEUE);
                m_DataQueue.DataDequeueHandlerDelegateFunction = new ZeusQueue.DataDequeueHandlerDelegate(DequeuedData);
                oZebusConnector.ZebusDataHandlerDelegateFunction = new ZebusConnector.ZebusDataHandlerDelegate(ReceiveAndEnqueueData);
            }
            else
                oZebusConnector.ZebusDataHandlerDelegateFunction = new ZebusConnector.ZebusDataHandlerDelegate(ReceiveAndForwardData);

            // If the connection fails, only the new queue is closed and IsConnected becomes false.
            // If it succeeds, the connector's configuration text is printed to the console.
            bSuccess = oZebusConnector.Connect(strINIFileName, strSectionName, iPurgeQueue);
            if (false == bSuccess)
                StopQueueThread();
            else
                Console.WriteLine(oZebusConnector.ConnectionConfige);

            m_priv_bIsConnected = bSuccess;
            return bSuccess;
        }
        /// <summary>
        /// Same as the three-argument form with iPurgeQueue 0.
        /// </summary>
        public bool Connect(string strINIFileName, string strSectionName)
        {
            return Connect(strINIFileName, strSectionName, 0);
        }
        public bool Connect(tagZMIR_ConfigData otagZMIR_ConfigData)
        {
            return Connect(otagZMIR_ConfigData, 0);
        }
        /// <summary>
        /// Same steps as the INI form, but LOGGER is not read, so logging stays in whatever state
        /// LoggerOn was set to beforehand.
        /// </summary>
        public bool Connect(tagZMIR_ConfigData otagZMIR_ConfigData, int iPurgeQueue)
        {
            bool bSuccess = false;
            if (null != oZebusConnector) oZebusConnector.Disconnect();
            oZebusConnector = new ZebusConnector();
            if (ZEBUS_CONNECTOR_TYPE.QUEUED == m_priv_eZebusConnectorType)
            {
                // A Connect after Disconnect (which removes the queue by name) gets a live queue again.
                m_DataQueue = ZeusQueue.CreateQueue(m_priv_strQueueName, true, ZEBUS_QUEUE_TYPE.AUTO_DEQUEUE);
                m_DataQueue.DataDequeueHandlerDelegateFunction = new ZeusQueue.DataDequeueHandlerDelegate(DequeuedData);
                oZebusConnector.ZebusDataHandlerDelegateFunction = new ZebusConnector.ZebusDataHandlerDelegate(ReceiveAndEnqueueData);
            }
            else
                oZebusConnector.ZebusDataHandlerDelegateFunction = new ZebusConnector.ZebusDataHandlerDelegate(ReceiveAndForwardData);

            bSuccess = oZebusConnector.Connect(otagZMIR_ConfigData, iPurgeQueue);
            if (false == bSuccess)
                StopQueueThread();
            else
                Console.WriteLine(oZebusConnector.ConnectionConfige);

            m_priv_bIsConnected = bSuccess;
            return bSuccess;
        }
        /// <summary>
        /// Returns the connector's result when connected and -1 otherwise. The queue is closed
        /// before the connector disconnects and removed by name afterwards. Logging is switched off
        /// and the writer closed in every case, so a later LoggerOn = true opens a fresh file named
        /// for that day.
        /// </summary>
        public int Disconnect()
        {
            int iSuccess = -1;
            if (true == m_priv_bIsConnected)
            {
                StopQueueThread();
                iSuccess = oZebusConnector.Disconnect();
                ZeusQueue.RemoveQueue(m_priv_strQueueName);
                m_priv_bIsConnected = false;
            }
            // The log file is closed even when not connected, so one opened for a failed Connect
            // is released too.
            try
            {
                if (null != m_priv_oLogWriter)
                {
                    m_priv_oLogWriter.Flush();
                    m_priv_oLogWriter.Close();
                    m_priv_oLogWriter = null;
                }
            }
            catch (Exception)
            {

            }
            m_priv_bLoggerOn = false;
            return iSuccess;
        }
        /// <summary>
        /// Passes the handle straight to the connector; nothing is logged.
        /// </summary>
        public int closeConnection(IntPtr handle)
        {
            return oZebusConnector.closeConnection(handle);
        }
        /// <summary>
        /// Public, so callers can close and later reopen the current queue through
        /// StartQueueThread. Both calls do nothing for NON_QUEUED instances, where m_DataQueue is
        /// null.
        /// </summary>
        public void StopQueueThread()
        {
            if (null != m_DataQueue)
            {
                m_DataQueue.Close();
            }
        }
        public void StartQueueThread()
        {
            if (null != m_DataQueue)
            {
                m_DataQueue.Open();
            }
        }

        /// <summary>
        /// Each Write logs the payload before forwarding, so a log entry does not show that the
        /// send succeeded. The connector's return value is passed back unchanged.
        /// </summary>
        public int Write(byte[] buffer, IntPtr handle)
        {
            LogData("Write: " + m_priv_oASCIIEncoder.GetString(buffer));
            return oZebusConnector.Write(buffer, handle );
        }
        public int Write(string strData, IntPtr handle)
        {
            LogData("Write: " + strData);
            return oZebusConnector.Write(strData, handle );
        }
        /// <summary>
        /// These overloads address the receiver by a unicast address string instead of a connection
        /// handle.
        /// </summary>
        public int Write(byte[] buffer, string unicastAdd)
        {
            LogData("Write: " + m_priv_oASCIIEncoder.GetString(buffer));
            return oZebusConnector.Write(buffer, unicastAdd );
        }
        public int Write(string strData, string unicastAdd)
        {
            LogData("Write: " + strData);
            return oZebusConnector.Write(strData, unicastAdd );
        }

        /// <summary>
        /// Sends through the connector's WriteAll instead of one handle or address, logging the
        /// payload first.
        /// </summary>
        public int WriteAll(byte[] buffer)
        {
            LogData("WriteAll: " + m_priv_oASCIIEncoder.GetString(buffer));
            return oZebusConnector.WriteAll(buffer);
        }
        public int WriteAll(string strData)
        {
            LogData("WriteAll: " + strData);
            return oZebusConnector.WriteAll(strData);
        }
        /// <summary>
        /// Both asynchronous-callback setters pass the pointer and flag straight to the connector
        /// without logging.
        /// </summary>
        public int SetAsynchRead(IntPtr fpCallback, bool isSubscribe)
        {
            return oZebusConnector.SetAsynchRead(fpCallback, isSubscribe);
        }
        public int SetAsynchWrite(IntPtr fpCallback, bool isSubscribe)
        {
            return oZebusConnector.SetAsynchWrite(fpCallback, isSubscribe);
        }
        public int CloseSocket(IntPtr handle)
        {
            return oZebusConnector.CloseSocket(handle);
        }
    }

	public enum APPLICATION_TYPE
	{
		APPLICATION_THREADED,
		APPLICATION_UNTHREADED
	};

    /// <summary>
    /// Each value is a distinct single bit, from 0x01 to 0x80, one per channel.
    /// </summary>
    public enum COMMCHNNEL
    {
        TCPCOMM = 0x00000001,
        UDPCOMM = 0x00000002,
        NPCOMM  = 0x00000004,
        SMCOMM  = 0x00000008,
        MSCOMM  = 0x00000010,
        MSMQCOM = 0x00000020,
        QUCOMM  = 0x00000040,
        FILECOMM= 0x00000080
    };

    /// <summary>
    /// Starts at 1, so a zero value matches no member.
    /// </summary>
    public enum COMMTYPE
    {
        CLIENT=1,
        SERVER
    };

    /// <summary>
    /// Implicit values run from 0 to 11, with cZ_NONE last at 11; the struct's field comment stops
    /// at cZ_XCD = 10.
    /// </summary>
    public enum COMPRESSION_TYPE
    {
        cZ_ZLIB,
        cZ_LZO1,
        cZ_LZO1A,
        cZ_LZO_1B,
        cZ_LZO_1C,
        cZ_LZO_1F,
        cZ_LZO_1X,
        cZ_LZO_1Y,
        cZ_LZO_1Z,
        cZ_LZO_2A,
        cZ_XCD,
        cZ_NONE
    };

    /// <summary>
    /// THREAD_PER_CONNECTION_CONCURRENCY_STRATEGY takes the implicit value 7, one past the last
    /// explicit value.
    /// </summary>
    public enum CONCURRENCY_STRATEGY_TYPE
    {
        CONCURRENCY_STRATEGY=0x00000001,
        REACTIVE_CONCURRENCY_STRATEGY=0x00000002,
        PROACTIVE_CONCURRENCY_STRATEGY=0x00000003,
        THREADED_CONCURRENCY_STRATEGY=0x00000004,
        PROCESS_CONCURRENCY_STRATEGY=0x00000005,
        NOOP_CONCURRENCY_STRATEGY=0x00000006,
        THREAD_PER_CONNECTION_CONCURRENCY_STRATEGY
    };

    public enum CREATION_STRATEGY_TYPE
    {
        CREATION_STRATEGY=0x00000001,
        SINGLETON_CREATION_STRATEGY=0x00000002,
        DLL_CREATION_STRATEGY=0x00000003,
        NOOP_CREATION_STRATEGY=0x00000004
    };

    public enum DATA_BLOCK_TYPE
    {
        NONE_DATA,
        ORDER_DATA,
        TRADE_DATA,
        END_OF_FILE
    };

    public enum DESTINATION_TYPE
    {
        SINGLE=1,
        MULTI
    };

    public enum DGRAM_TYPE
    {
        UNICAST=1,
        BCAST,
        MCAST
    };

    public enum FRAGMENTATION_TYPE
    {
        STRING_BASED_FRAGMENTATION,
        INT_LITTLE_ENDIAN_FRAGMENTATION,
        INT_BIG_ENDIAN_FRAGMENTATION,
        FRAGMENTATION_NONE
    };

    /// <summary>
    /// SYNCH_IMPL takes the implicit value 4, which the struct's field comment does not list.
    /// </summary>
    public enum IMPLEMENTATION_TYPE
    {
        ASYNCH_IMPL=1,
        STRATEGY_IMPL,
        ONESHOT_IMPL,
        SYNCH_IMPL
    };

	public enum MEMORY_TYPE
	{
		MEMORY_MAP_FILE,
		MEMORY_PAGE_FILE
	};

    public enum MESSAGE_TYPE
    {
        EXPRESS=1,
        RECOVERABLE
    };

    public enum PIPE_TYPE
    {
        SPIPE=1,
        UPIPE
    };

    public enum QUEUE_ACTION
    {
        PEEK=1,
        READ
    };

    /// <summary>
    /// ACED_FIFO_QUEUE takes the implicit value 4, which the struct's field comment does not list.
    /// </summary>
    public enum QUEUE_IMPLEMENTATION_TYPE
    {
        LABELLED=1,
        NUCLEUS_COLLECTOR,
        COLLECTOR_RECOVERY,
        ACED_FIFO_QUEUE
    };

    public enum QUEUE_TYPE
    {
        MSMQ=1,
        JMS
    };

	public enum READ_TYPE
	{
		READ_RECORD,
		READ_BLOCK
	};

	public enum READ_WRITE_IMPL_TYPE
	{
		SINGLE_WRITER_MULTIPLE_READERS,
		SINGLE_WRITER_SINGLE_READER
	};

    /// <summary>
    /// FIFO_SCHEDULING_STRATEGY takes the implicit value 4, one past REACTIVE_SCHEDULING_STRATEGY.
    /// </summary>
    public enum SCHEDULING_STRATEGY_TYPE
    {
        SCHEDULING_STRATEGY=0x00000001,
        THREADED_SCHEDULING_STRATEGY=0x00000002,
        REACTIVE_SCHEDULING_STRATEGY=0x00000003,
        FIFO_SCHEDULING_STRATEGY
    };

	public enum WRITE_TYPE
	{
		WRITE_RECORD,
		WRITE_BLOCK
	};

    /// <summary>
    /// NON_QUEUED is 0, so a default value takes the direct path. Connect treats any value other
    /// than QUEUED the same way.
    /// </summary>
    public enum ZEBUS_CONNECTOR_TYPE
    {
        NON_QUEUED,
        QUEUED
    };

    /// <summary>
    /// DISABLE is 0, so each option field of a default tagZMIR_ConfigData is disabled.
    /// </summary>
    public enum ZEBUS_OPTION_STATE
    {
		DISABLE,
        ENABLE
    };

    /// <summary>
    /// The field order and types match the native structure that the connector passes on, so
    /// reordering them would break that interop.
    /// </summary>
    public struct tagZMIR_ConfigData
        {
            /// <summary>
            /// In a default-constructed struct every enum field is 0, which matches no named member
            /// for the enums that start at 1, such as COMMTYPE, IMPLEMENTATION_TYPE and DGRAM_TYPE.
            /// </summary>
            public COMMTYPE m_eCommtype;//1 = CLIENT, 2 = SERVER
            public COMMCHNNEL m_eCommChanel;//1 = TCP, 2 = UDP, 4 = NAMEDPIPE, 8 = SHAREDMEMORY, 16 = MESSAGEQ, 32 = MSMQ, 64 = QUEUED
            public IMPLEMENTATION_TYPE m_eImplementationType;//1 = ASYNCH_IMPL, 2 = STRATEGY_IMPL, 3 = ONESHOT_IMPL
            public CONCURRENCY_STRATEGY_TYPE m_eConcurrencyStrategy;//1 = CONCURRENCY_STRATEGY, 2 = REACTIVE_CONCURRENCY_STRATEGY, 3 = PROACTIVE_CONCURRENCY_STRATEGY, 4 = THREADED_CONCURRENCY_STRATEGY, 5 = PROCESS_CONCURRENCY_STRATEGY, 6 = NOOP_CONCURRENCY_STRATEGY
            public CREATION_STRATEGY_TYPE m_eCreationStrategy;//1 = CREATION_STRATEGY, 2 = SINGLETON_CREATION_STRATEGY, 3 = DLL_CREATION_STRATEGY, 4 = NOOP_CREATION_STRATEGY
            public SCHEDULING_STRATEGY_TYPE m_eSchedulingStrategy;//1 = SCHEDULING_STRATEGY, 2 = THREADED_SCHEDULING_STRATEGY, 3 = REACTIVE_SCHEDULING_STRATEGY
            /// <summary>
            /// String fields default to null in a new struct, not to empty strings.
            /// </summary>
            public string m_strServerAdd;//CHAR
            public string m_strSourceAdd;//CHAR
            public string m_pchMulticastAdd;//CHAR
            public Int32 m_iPortNo;//UINT
            public DGRAM_TYPE m_eDgramType;//1 = UNICAST, 2 = BCAST, 3 = MCAST
            public COMPRESSION_TYPE m_eCompressionType; // cZ_ZLIB = 0, cZ_LZO1 = 1, cZ_LZO1A = 2, cZ_LZO_1B = 3, cZ_LZO_1C = 4, cZ_LZO_1F = 5, cZ_LZO_1X = 6, cZ_LZO_1Y = 7, cZ_LZO_1Z = 8, cZ_LZO_2A = 9, cZ_XCD = 10
            public FRAGMENTATION_TYPE m_eFragmentationType;//0 = STRING_BASED_FRAGMENTATION, 1 = INT_LITTLE_ENDIAN_FRAGMENTATION, 2 = INT_BIG_ENDIAN_FRAGMENTATION
            public ZEBUS_OPTION_STATE m_bIsCompressionEnabled;//0=false, 1=true
            public ZEBUS_OPTION_STATE m_bIsPackingAtDispatchEnabled;//bool
            public ZEBUS_OPTION_STATE m_bIsUnPackingAtRecievalEnabled;//bool
            public Int32 m_iPacketSendInterval;//LONG
            public Int32 m_iPacketCountThreshold;//LONG
            public Int32 m_iPacketSizeThreshold;//LONG
            public Int32 m_iSendBufferSize;//Int32
            public Int32 m_iReceiveBufferSize;//Int32
            public Int32 m_iKeepAliveSize;//LONG
            public ZEBUS_OPTION_STATE m_bIsNoDelayEnabled;//bool
            public Int32 m_iNoDelaySize;//Int32
            /// <summary>
            /// PIPE_TYPE starts at 1, while MEMORY_TYPE, READ_WRITE_IMPL_TYPE, WRITE_TYPE and
            /// READ_TYPE below start at 0.
            /// </summary>
            public PIPE_TYPE m_ePipeType;// 1 == SPIPE, 2 = UPIPE
            public MEMORY_TYPE m_eMemoryType;// 0 == MEMORY_MAP_FILE, 1 == MEMORY_PAGE_FILE
            public READ_WRITE_IMPL_TYPE m_eReadWriteImplType;// 0 == SINGLE_WRITER_MULTIPLE_READERS, 1 == SINGLE_WRITER_SINGLE_READER
            public WRITE_TYPE m_eWriteType;// 0 == WRITE_RECORD, 1 == WRITE_BLOCK
            public READ_TYPE m_eReadType;// 0 == READ_RECORD, 1 == READ_BLOCK
            public Int32 m_iClientNo;//Int32
            public Int32 m_iSequenceNo;//Int32
            /// <summary>
            /// The four queue enums here start at 1, so their zero default matches no member
            /// either.
            /// </summary>
            public QUEUE_TYPE m_iQueueCommType;//1 = MSMQ, 2 = JMS
            public MESSAGE_TYPE m_iMsgType;//1 = EXPRESS, 2 = RECOVERABLE
            public DESTINATION_TYPE m_iDestinationType;//1 = SINGLE, 2 = MULTI
            public QUEUE_ACTION m_iQueueActionValue;//1 = PEEK, 2 = READ
            public Int32 m_iPriority;//Int32
            public string m_pchQueueName;//CHAR
            public string m_pchConnectionName;//CHAR
            public string m_pchSubscriberName;//CHAR
            public string m_pchMessageDescriptor;//CHAR
            public QUEUE_IMPLEMENTATION_TYPE m_eQueueImplementationType;//1 = LABELLED, 2 = NUCLEUS_COLLECTOR, 3 = COLLECTOR_RECOVERY
            public UInt32 m_uiMod;
            public UInt32 m_uiResult;
            public Int32 m_iTCPQueuedImpl;//Int32
            public UInt32 m_iTCPServerBackLog;//UInt32
            public Int32 m_iACELocalPort;//Int32
            public ZEBUS_OPTION_STATE m_priv_bisKeepAliveEnabled;
             public Int32 m_priv_activityLogtype;
         };
      }
