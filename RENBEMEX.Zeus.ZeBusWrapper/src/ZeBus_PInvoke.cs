/*
 * Declares the native entry points of a message-bus library and builds the configuration structure
 * that one of them accepts. All externs bind to one DLL by explicit entry-point name with the
 * stdcall convention. Most take as their first argument the instance pointer that
 * createZebusInstance returns, which ZebusConnector stores and treats as connected only when it is
 * non-zero. GetConfigData produces a tagZMIR_ConfigData in one of two ways: from one INI section,
 * with a fallback value for each key, or purely from built-in values. The two sets of fallbacks
 * differ in several fields.
 */
using System;
using System.Runtime.InteropServices;
using RENBEMEX.Zeus.Utilities;
using System.Text;


namespace RENBEMEX.Zeus.ZeBusWrapper
{
    /// <summary>
    /// This a wrapper class for the PInvoke of the unmanaged ZEBUS library
    /// This project contains methods based on the functionalities 
    /// </summary>
    public class ZeBus_PInvoke
    {
        /// <summary>
        /// Being a const lets every DllImport attribute below use it. The runtime loads the DLL on
        /// the first call to any of these externs, not when the class loads, so a missing DLL
        /// surfaces as DllNotFoundException at that call. No CharSet is given, so String and
        /// StringBuilder parameters use the default ANSI marshalling.
        /// </summary>
        public const String m_gstrDllName = "DotNetZebusFE.dll";
        /// <summary>
        /// No code in this library reads this value.
        /// </summary>
        public static string m_gstrINIFileName = "TestZeBus.ini";

        /// <summary>
        /// createZebusInstance
        /// </summary>
        /// <param name="strConfigeFileName"></param>
        /// <param name="strConfigeSectionName"></param>
        /// <param name="fpCallback"></param>
        /// <param name="strConfigeInfo"></param>
        /// <param name="iPurgeQueue"></param>
        /// <param name="strMCSectionName"></param>
        /// <returns></returns>
        [DllImport(m_gstrDllName, EntryPoint = "createZebusInstace", CallingConvention = CallingConvention.StdCall)]

        public static extern IntPtr createZebusInstance(String strConfigeFileName, String strConfigeSectionName, IntPtr fpCallback, StringBuilder strConfigeInfo, int iPurgeQueue, String strMCSectionName);

        /// <summary>
        /// createZebusInstance with Structure struct tagZMIR_ConfigData
        /// </summary>
        /// <param name="eZMIR_ConfigData"></param>
        /// <param name="fpCallback"></param>
        /// <param name="strConfigeInfo"></param>
        /// <param name="iPurgeQueue"></param>
        /// <returns></returns>
        [DllImport(m_gstrDllName, EntryPoint = "createZebusInstaceUsingStruct", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr createZebusInstance(tagZMIR_ConfigData eZMIR_ConfigData, IntPtr fpCallback, StringBuilder strConfigeInfo, int iPurgeQueue);

        /// <summary>
        /// Disconnect which actually neat deletes the Zebus Instance
        /// </summary>
        /// <param name="pZebusInstance"></param>
        /// <returns> 1 - if success , else Zero</returns>
        [DllImport(m_gstrDllName, EntryPoint = "disconnect", CallingConvention = CallingConvention.StdCall)]
        public static extern int disconnect(IntPtr pZebusInstance);

        /// <summary>
        /// Any callback pointer passed here must stay valid while the native side may call it. A
        /// pointer from Marshal.GetFunctionPointerForDelegate stays valid only while its delegate
        /// is still referenced. The Boolean is marshalled as a 4-byte Win32 BOOL by default.
        /// </summary>
        [DllImport(m_gstrDllName, EntryPoint = "setAsynchRead", CallingConvention = CallingConvention.StdCall)]
        public static extern int setAsynchRead(IntPtr pZebusInstance, IntPtr fpCallback, Boolean isSubscribe);

        /// <summary>
        /// Same shape as setAsynchRead, including the 4-byte BOOL marshalling of isSubscribe and
        /// the callback lifetime rule.
        /// </summary>
        [DllImport(m_gstrDllName, EntryPoint = "setAsynchWrite", CallingConvention = CallingConvention.StdCall)]
        public static extern int setAsynchWrite(IntPtr pZebusInstance, IntPtr fpCallback, Boolean isSubscribe);

        /// <summary>
        /// [In, Out] makes the marshaller carry the native side's writes back into the managed
        /// array. Only the array is passed, with no length beside it.
        /// </summary>
        [DllImport(m_gstrDllName, EntryPoint = "readWithHandle", CallingConvention = CallingConvention.StdCall)]
        public static extern int read(IntPtr pZebusInstance, [In, Out] byte[] buffer, IntPtr handle);

        /// <summary>
        /// The length travels separately from the array. ZebusConnector always sends buffer.Length,
        /// so a null buffer throws there before this call is reached.
        /// </summary>
        [DllImport(m_gstrDllName, EntryPoint = "writeWithHandle", CallingConvention = CallingConvention.StdCall)]
        public static extern int write(IntPtr pZebusInstance, byte[] buffer, UInt32 len, IntPtr handle);

        //additional signature 
        [DllImport(m_gstrDllName, EntryPoint = "writeUnicast", CallingConvention = CallingConvention.StdCall)]
        public static extern int write(IntPtr pZebusInstance, byte[] buffer, UInt32 len, String unicastAdd);

        /// <summary>
        /// Same buffer-and-length convention as write, but with no handle or address, so the set of
        /// targets is left to the native side.
        /// </summary>
        [DllImport(m_gstrDllName, EntryPoint = "writeAll", CallingConvention = CallingConvention.StdCall)]
        public static extern int writeAll(IntPtr pZebusInstance, byte[] buffer, UInt32 len);

        //closes the connection with  the particylar connectionHandle
        [DllImport(m_gstrDllName, EntryPoint = "closeConnection", CallingConvention = CallingConvention.StdCall)]
        public static extern int closeConnection(IntPtr pZebusInstance, IntPtr socketHandle);

        /// <summary>
        /// Unlike closeConnection, this takes no instance pointer, only the socket handle;
        /// ZebusConnector.CloseSocket forwards the handle unchanged.
        /// </summary>
        [DllImport(m_gstrDllName, EntryPoint = "closeSocket", CallingConvention = CallingConvention.StdCall)]
        public static extern int closeSocket(IntPtr socketHandle);

        /*Following methods are added on 1-04-2014*/
        [DllImport(m_gstrDllName, EntryPoint = "RemoveMessage", CallingConvention = CallingConvention.StdCall)]
        public static extern int RemoveMessage(IntPtr pZebusInstance, string sHopId, string sUnitId, int iForkId);

        [DllImport(m_gstrDllName, EntryPoint = "Restart", CallingConvention = CallingConvention.StdCall)]
        public static extern int Restart(IntPtr pZebusInstance, UInt32 ulMod, UInt32 ulResult);

        [DllImport(m_gstrDllName, EntryPoint = "MoveNext", CallingConvention = CallingConvention.StdCall)]
        public static extern int MoveNext(IntPtr pZebusInstance);

        /// <summary>
        /// Like RemoveMessage, Restart, MoveNext and SetPriority, this takes the instance pointer
        /// explicitly. ZebusConnector's wrappers for these forward a pointer supplied by their
        /// caller rather than the one they store.
        /// </summary>
        [DllImport(m_gstrDllName, EntryPoint = "PurgeQueue", CallingConvention = CallingConvention.StdCall)]
        public static extern int PurgeQueue(IntPtr pZebusInstance);

        [DllImport(m_gstrDllName, EntryPoint = "SetPriority", CallingConvention = CallingConvention.StdCall)]
        public static extern int SetPriority(IntPtr pZebusInstance, int iPriority);

        /*This Method is added on 11-SEPT-2014*/
        [DllImport(m_gstrDllName, EntryPoint = "ReadFromConfigeFile", CallingConvention = CallingConvention.StdCall)]
        public static extern int ReadFromConfigeFile(string strConfigFileName, string strConfigSectionName, string strKey, StringBuilder strValue);
        #region STATIC FUNCTIONS FOR GETTING INFORMATION FROM ZEBUS INI FILE

        /// <summary>
        /// Builds the configuration from section strSectionName of strINIFileName, one key per
        /// field. The third argument of each lookup is the fallback value for that key.
        /// </summary>
        public static tagZMIR_ConfigData GetConfigData(string strINIFileName, string strSectionName)
        {
            IniFile oINIFile = new IniFile(strINIFileName);
            // This struct local is declared without new, so C# requires every field to be assigned
            // before it is returned. A field added to tagZMIR_ConfigData must therefore gain an
            // assignment both here and in the parameterless overload, or the code will not
            // compile.
            tagZMIR_ConfigData oTagZMIR_ConfigData;
            // Integers from the file are cast straight to the enum types. C# does not check such
            // casts, so a number with no matching enum member is stored as is.
            oTagZMIR_ConfigData.m_eCommtype = (COMMTYPE)oINIFile.GetInt16(strSectionName, "COMM_TYPE", (short)COMMTYPE.CLIENT);
            oTagZMIR_ConfigData.m_eCommChanel = (COMMCHNNEL)oINIFile.GetInt16(strSectionName, "COMM_CHANNEL", (short)COMMCHNNEL.TCPCOMM);
            // The fallback here is THREAD_PER_CONNECTION, whereas the parameterless overload uses
            // REACTIVE. Scheduling, datagram and implementation type below also fall back
            // differently: FIFO against REACTIVE, BCAST against MCAST, and SYNCH_IMPL against
            // ASYNCH_IMPL.
            oTagZMIR_ConfigData.m_eConcurrencyStrategy = (CONCURRENCY_STRATEGY_TYPE)oINIFile.GetInt16(strSectionName, "CON_TYPE", (short)CONCURRENCY_STRATEGY_TYPE.THREAD_PER_CONNECTION_CONCURRENCY_STRATEGY);
            oTagZMIR_ConfigData.m_eCreationStrategy = (CREATION_STRATEGY_TYPE)oINIFile.GetInt16(strSectionName, "CREA_TYPE", (short)CREATION_STRATEGY_TYPE.CREATION_STRATEGY);
            oTagZMIR_ConfigData.m_eSchedulingStrategy = (SCHEDULING_STRATEGY_TYPE)oINIFile.GetInt16(strSectionName, "SCHED_TYPE", (short)SCHEDULING_STRATEGY_TYPE.FIFO_SCHEDULING_STRATEGY);
            oTagZMIR_ConfigData.m_eDgramType = (DGRAM_TYPE)oINIFile.GetInt16(strSectionName, "DGRAM_TYPE", (short)DGRAM_TYPE.BCAST);
            oTagZMIR_ConfigData.m_eImplementationType = (IMPLEMENTATION_TYPE)oINIFile.GetInt16(strSectionName, "IMPL_TYPE", (short)IMPLEMENTATION_TYPE.SYNCH_IMPL);
            oTagZMIR_ConfigData.m_ePipeType = (PIPE_TYPE)oINIFile.GetInt16(strSectionName, "PIPE_TYPE", (short)PIPE_TYPE.SPIPE);
            oTagZMIR_ConfigData.m_iPortNo = oINIFile.GetInt32(strSectionName, "PORT", 0);
            // The server and source addresses default as in the parameterless overload.
            oTagZMIR_ConfigData.m_strServerAdd = oINIFile.GetString(strSectionName, "SERVER_ADD", "localhost");
            oTagZMIR_ConfigData.m_strSourceAdd = oINIFile.GetString(strSectionName, "SOURCE_ADD", "239.239.1.2");
            oTagZMIR_ConfigData.m_pchMulticastAdd = oINIFile.GetString(strSectionName, "MULTICAST_ADD", "239.239.1.2");
            // Compression and fragmentation fall back to none here, while the parameterless
            // overload picks cZ_LZO_1Z and STRING_BASED_FRAGMENTATION. The compression enable flag
            // below still falls back to ENABLE in both.
            oTagZMIR_ConfigData.m_eCompressionType = (COMPRESSION_TYPE)oINIFile.GetInt16(strSectionName, "COMPR_TYPE", (short)COMPRESSION_TYPE.cZ_NONE);
            oTagZMIR_ConfigData.m_eFragmentationType = (FRAGMENTATION_TYPE)oINIFile.GetInt16(strSectionName, "FRAGM_TYPE", (short)FRAGMENTATION_TYPE.FRAGMENTATION_NONE);
            oTagZMIR_ConfigData.m_bIsCompressionEnabled = (ZEBUS_OPTION_STATE)oINIFile.GetInt16(strSectionName, "COMPR_ENABLE", (short)ZEBUS_OPTION_STATE.ENABLE);
            oTagZMIR_ConfigData.m_bIsPackingAtDispatchEnabled = (ZEBUS_OPTION_STATE)oINIFile.GetInt16(strSectionName, "PACK_ENABLE", (short)ZEBUS_OPTION_STATE.ENABLE);
            oTagZMIR_ConfigData.m_bIsUnPackingAtRecievalEnabled = (ZEBUS_OPTION_STATE)oINIFile.GetInt16(strSectionName, "UNPACK_ENABLE", (short)ZEBUS_OPTION_STATE.ENABLE);
            // The interval, thresholds and buffer sizes share the parameterless overload's
            // numbers: 1500, then 10, then 32767 for each size.
            oTagZMIR_ConfigData.m_iPacketSendInterval = oINIFile.GetInt32(strSectionName, "PACKET_SEND_INTERVAL", 1500);
            oTagZMIR_ConfigData.m_iPacketCountThreshold = oINIFile.GetInt32(strSectionName, "PACKET_COUNT_THRESHOLD", 10);
            oTagZMIR_ConfigData.m_iPacketSizeThreshold = oINIFile.GetInt32(strSectionName, "PACKET_SIZE_THRESHOLD", 32767);
            oTagZMIR_ConfigData.m_iSendBufferSize = oINIFile.GetInt32(strSectionName, "SEND_BUFFER_SIZE", 32767);
            oTagZMIR_ConfigData.m_iReceiveBufferSize = oINIFile.GetInt32(strSectionName, "RECEIVE_BUFFER_SIZE", 32767);
            oTagZMIR_ConfigData.m_iKeepAliveSize = oINIFile.GetInt32(strSectionName, "KEEP_ALIVE_SIZE", 32767);
            oTagZMIR_ConfigData.m_bIsNoDelayEnabled = (ZEBUS_OPTION_STATE)oINIFile.GetInt16(strSectionName, "NO_DELAY_ENABLED", (short)ZEBUS_OPTION_STATE.DISABLE);
            oTagZMIR_ConfigData.m_iNoDelaySize = oINIFile.GetInt32(strSectionName, "NO_DELAY_SIZE", 32767);
            oTagZMIR_ConfigData.m_iClientNo = oINIFile.GetInt16(strSectionName, "CLIENT_NO", 0);
            oTagZMIR_ConfigData.m_eMemoryType = (MEMORY_TYPE)oINIFile.GetInt16(strSectionName, "MEMORY_TYPE", (short)MEMORY_TYPE.MEMORY_MAP_FILE);
            oTagZMIR_ConfigData.m_eReadWriteImplType = (READ_WRITE_IMPL_TYPE)oINIFile.GetInt16(strSectionName, "READ_WRITE_IMPL_TYPE", (short)READ_WRITE_IMPL_TYPE.SINGLE_WRITER_SINGLE_READER);
            oTagZMIR_ConfigData.m_eWriteType = (WRITE_TYPE)oINIFile.GetInt16(strSectionName, "WRITE_TYPE", (short)WRITE_TYPE.WRITE_RECORD); //Default will be 0
            oTagZMIR_ConfigData.m_eReadType = (READ_TYPE)oINIFile.GetInt16(strSectionName, "READ_TYPE", (short)READ_TYPE.READ_RECORD); //Default will be 0
            // The sequence number and priority are read with GetInt16 and fall back to 1 and 3,
            // matching the parameterless overload.
            oTagZMIR_ConfigData.m_iSequenceNo = oINIFile.GetInt16(strSectionName, "SEQUENCE_NO", 1); //### Dont care we are not using shared memory
            oTagZMIR_ConfigData.m_iPriority = oINIFile.GetInt16(strSectionName, "MSG_PRIORITY", 3);
            // Queue type, message type, destination and queue action fall back exactly as in the
            // parameterless overload.
            oTagZMIR_ConfigData.m_iQueueCommType = (QUEUE_TYPE)oINIFile.GetInt16(strSectionName, "QUEUE_TYPE", (short)QUEUE_TYPE.MSMQ);
            oTagZMIR_ConfigData.m_iMsgType = (MESSAGE_TYPE)oINIFile.GetInt16(strSectionName, "MESSAGE_TYPE", (short)MESSAGE_TYPE.EXPRESS);
            oTagZMIR_ConfigData.m_iDestinationType = (DESTINATION_TYPE)oINIFile.GetInt16(strSectionName, "DESTINATION_TYPE", (short)DESTINATION_TYPE.SINGLE);
            oTagZMIR_ConfigData.m_iQueueActionValue = (QUEUE_ACTION)oINIFile.GetInt16(strSectionName, "QUEUE_ACTION", (short)QUEUE_ACTION.READ);
            // The three name strings fall back to the same literals as the parameterless overload.
            // MSG_DESCRIPTOR, however, falls back to "MSMQ" rather than "MsgDescriptor".
            oTagZMIR_ConfigData.m_pchQueueName = oINIFile.GetString(strSectionName, "QUEUE_NAME", "QueueName");
            oTagZMIR_ConfigData.m_pchConnectionName = oINIFile.GetString(strSectionName, "CONNECTION_NAME", "ConnectionName");
            oTagZMIR_ConfigData.m_pchSubscriberName = oINIFile.GetString(strSectionName, "SUBSCRIBER_NAME", "SubscriberName");
            oTagZMIR_ConfigData.m_pchMessageDescriptor = oINIFile.GetString(strSectionName, "MSG_DESCRIPTOR", "MSMQ");
            // Falls back to ACED_FIFO_QUEUE, while the parameterless overload uses
            // NUCLEUS_COLLECTOR.
            oTagZMIR_ConfigData.m_eQueueImplementationType = (QUEUE_IMPLEMENTATION_TYPE)oINIFile.GetInt16(strSectionName, "QUEUE_IMPL_TYPE", (short)QUEUE_IMPLEMENTATION_TYPE.ACED_FIFO_QUEUE);
            // The int that is read is cast to uint. In C#'s default unchecked context a negative
            // entry wraps around instead of failing: -1 becomes 4294967295.
            oTagZMIR_ConfigData.m_uiMod = (uint)oINIFile.GetInt32(strSectionName, "MOD", 1); //### DEFAULT WILL BE 1
            oTagZMIR_ConfigData.m_uiResult = (uint)oINIFile.GetInt32(strSectionName, "RESULT", 0);
            oTagZMIR_ConfigData.m_iTCPQueuedImpl = oINIFile.GetInt32(strSectionName, "TCP_CLIENT_QUEUED_IMPL", 0);
            // Uses the same int-to-uint cast as MOD. The key name NO_OF_CONNECTIONS differs from
            // the field name, so look up the key when editing the INI file.
            oTagZMIR_ConfigData.m_iTCPServerBackLog = (uint)oINIFile.GetInt32(strSectionName, "NO_OF_CONNECTIONS", 10);
            oTagZMIR_ConfigData.m_iACELocalPort = oINIFile.GetInt32(strSectionName, "LOOP_BACK_PORT", 15000);
            // Unlike the other option states, this one is read with GetInt32.
            oTagZMIR_ConfigData.m_priv_bisKeepAliveEnabled = (ZEBUS_OPTION_STATE)oINIFile.GetInt32(strSectionName, "TCP_KEEP_ALIVE", (int)ZEBUS_OPTION_STATE.ENABLE);
            // ZEBUS_LOG falls back to -1, identical to the parameterless overload.
            oTagZMIR_ConfigData.m_priv_activityLogtype = oINIFile.GetInt32(strSectionName, "ZEBUS_LOG", -1);

            // The struct is returned by value, so each call hands back an independent copy that
            // the caller may change before passing it to createZebusInstance.
            return oTagZMIR_ConfigData;
        }

        /// <summary>
        /// Builds the configuration from built-in values only, without reading any file. It matches
        /// the INI overload's fallbacks except in eight fields: concurrency, scheduling, datagram
        /// type, implementation type, compression type, fragmentation type, message descriptor and
        /// queue implementation.
        /// </summary>
        public static tagZMIR_ConfigData GetConfigData()
        {
            tagZMIR_ConfigData oTagZMIR_ConfigData;
            oTagZMIR_ConfigData.m_eCommtype = COMMTYPE.CLIENT;
            oTagZMIR_ConfigData.m_eCommChanel = COMMCHNNEL.TCPCOMM;
            // Reactive concurrency and scheduling appear only in this overload; the INI overload
            // falls back to thread-per-connection and FIFO.
            oTagZMIR_ConfigData.m_eConcurrencyStrategy = CONCURRENCY_STRATEGY_TYPE.REACTIVE_CONCURRENCY_STRATEGY;
            oTagZMIR_ConfigData.m_eCreationStrategy = CREATION_STRATEGY_TYPE.CREATION_STRATEGY;
            oTagZMIR_ConfigData.m_eSchedulingStrategy = SCHEDULING_STRATEGY_TYPE.REACTIVE_SCHEDULING_STRATEGY;
            oTagZMIR_ConfigData.m_eDgramType = DGRAM_TYPE.MCAST;
            oTagZMIR_ConfigData.m_eImplementationType = IMPLEMENTATION_TYPE.ASYNCH_IMPL;
            oTagZMIR_ConfigData.m_ePipeType = PIPE_TYPE.SPIPE;
            oTagZMIR_ConfigData.m_iPortNo = 0; // Port Number to be allocated Dynamically;
            oTagZMIR_ConfigData.m_strServerAdd = "localhost";
            oTagZMIR_ConfigData.m_strSourceAdd = "239.239.1.2";
            oTagZMIR_ConfigData.m_pchMulticastAdd = "239.239.1.2";
            // LZO compression with string-based fragmentation is the default only in this
            // overload.
            oTagZMIR_ConfigData.m_eCompressionType = COMPRESSION_TYPE.cZ_LZO_1Z;
            oTagZMIR_ConfigData.m_eFragmentationType = FRAGMENTATION_TYPE.STRING_BASED_FRAGMENTATION;
            oTagZMIR_ConfigData.m_bIsCompressionEnabled = ZEBUS_OPTION_STATE.ENABLE;
            oTagZMIR_ConfigData.m_bIsPackingAtDispatchEnabled = ZEBUS_OPTION_STATE.ENABLE;
            oTagZMIR_ConfigData.m_bIsUnPackingAtRecievalEnabled = ZEBUS_OPTION_STATE.ENABLE;
            oTagZMIR_ConfigData.m_iPacketSendInterval = 1500;
            oTagZMIR_ConfigData.m_iPacketCountThreshold = 10;
            oTagZMIR_ConfigData.m_iPacketSizeThreshold = 32767;
            oTagZMIR_ConfigData.m_iSendBufferSize = 32767;
            oTagZMIR_ConfigData.m_iReceiveBufferSize = 32767;
            oTagZMIR_ConfigData.m_iKeepAliveSize = 32767;
            oTagZMIR_ConfigData.m_bIsNoDelayEnabled = ZEBUS_OPTION_STATE.DISABLE;
            oTagZMIR_ConfigData.m_iNoDelaySize = 32767;
            oTagZMIR_ConfigData.m_iClientNo = 0;
            oTagZMIR_ConfigData.m_eMemoryType = MEMORY_TYPE.MEMORY_MAP_FILE;
            oTagZMIR_ConfigData.m_eReadWriteImplType = READ_WRITE_IMPL_TYPE.SINGLE_WRITER_SINGLE_READER;
            oTagZMIR_ConfigData.m_eWriteType = WRITE_TYPE.WRITE_RECORD; //Default will be 0
            oTagZMIR_ConfigData.m_eReadType = READ_TYPE.READ_RECORD; //Default will be 0
            oTagZMIR_ConfigData.m_iSequenceNo = 1; //### Dont care we are not using shared memory
            oTagZMIR_ConfigData.m_iPriority = 3; // This is the default priority
            oTagZMIR_ConfigData.m_iQueueCommType = QUEUE_TYPE.MSMQ;
            oTagZMIR_ConfigData.m_iMsgType = MESSAGE_TYPE.EXPRESS;
            oTagZMIR_ConfigData.m_iDestinationType = DESTINATION_TYPE.SINGLE;
            oTagZMIR_ConfigData.m_iQueueActionValue = QUEUE_ACTION.READ;
            oTagZMIR_ConfigData.m_pchQueueName = "QueueName";
            oTagZMIR_ConfigData.m_pchConnectionName = "ConnectionName";
            oTagZMIR_ConfigData.m_pchSubscriberName = "SubscriberName";
            oTagZMIR_ConfigData.m_pchMessageDescriptor = "MsgDescriptor"; // MSMQ , MSMQ-BINARY , BINARY
            // NUCLEUS_COLLECTOR here, not the ACED_FIFO_QUEUE fallback of the INI overload.
            oTagZMIR_ConfigData.m_eQueueImplementationType = QUEUE_IMPLEMENTATION_TYPE.NUCLEUS_COLLECTOR;
            oTagZMIR_ConfigData.m_uiMod = 1;//### 1 or 2
            oTagZMIR_ConfigData.m_uiResult = 0;//### 0 or 1
            oTagZMIR_ConfigData.m_iTCPQueuedImpl = 0;//### 0 or 1
            oTagZMIR_ConfigData.m_iTCPServerBackLog = 10;
            oTagZMIR_ConfigData.m_iACELocalPort = 15000;//### To be allocated dynamically
            oTagZMIR_ConfigData.m_priv_bisKeepAliveEnabled = ZEBUS_OPTION_STATE.ENABLE;
            oTagZMIR_ConfigData.m_priv_activityLogtype = -1;

            return oTagZMIR_ConfigData;
        }
        #endregion
    }
}
