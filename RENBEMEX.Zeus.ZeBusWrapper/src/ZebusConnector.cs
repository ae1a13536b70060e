using System;
using System.Runtime.InteropServices;
using RENBEMEX.Zeus.Utilities;
using System.Text;


namespace RENBEMEX.Zeus.ZeBusWrapper
{
    /// <summary>
    /// Wraps one native bus instance. Connect creates it, Disconnect tears it down, and incoming
    /// data arrives through asynch_Read on whatever thread the native library calls from.
    /// </summary>
    public class ZebusConnector
    {
        public delegate void ZebusDataHandlerDelegate(byte[] bytes, IntPtr handle);

        /// <summary>
        /// Must be assigned before any data can arrive, because asynch_Read invokes it without a
        /// null check. If it is unset, the first received message throws inside the native
        /// callback.
        /// </summary>
        public ZebusDataHandlerDelegate ZebusDataHandlerDelegateFunction;
        /// <summary>
        /// Managed Delegate will provide the unmanaged function pointer
        /// </summary>
        /// <param name="pchBuffer">This will carry the incoming data </param>
        /// <param name="len"> This will carry the length of the data</param>
        /// <param name="handle">This will carry the connection handle</param>
        /// <returns>This will return the length of the read data</returns>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int CallbackAsynchReadDelegate(IntPtr pchBuffer, uint len, IntPtr handle);

        //### PRIVATE ###
        private IntPtr m_priv_poZebus;//#### This will carry the _ZebusBasic object 
        private IntPtr m_priv_poSocketHandle;
        /// <summary>
        /// This field keeps the delegate alive for as long as this object lives. The native side
        /// holds only the raw pointer from m_privFunctionPointer, so if the delegate were collected
        /// that pointer would dangle.
        /// </summary>
        private CallbackAsynchReadDelegate m_priv_dReadCallback;
        private IntPtr m_privFunctionPointer;
        private bool m_priv_bIsConnected;
        private System.Text.ASCIIEncoding m_priv_oASCIIEncoder;
        /// <summary>
        /// This initial buffer is replaced in the constructor and again on every Connect, so each
        /// connection attempt gets a fresh 2048-character buffer that the native call fills.
        /// </summary>
        private System.Text.StringBuilder m_priv_strConnectionConfige = new StringBuilder(2048);
        //### CONSTRUCTOR ###
        public ZebusConnector()
        {
            m_priv_poZebus = IntPtr.Zero;
            m_priv_poSocketHandle = IntPtr.Zero;
            // The delegate is bound once here, so all Connect overloads hand the native library
            // the same function pointer.
            m_priv_dReadCallback = asynch_Read; // here the write function  will give us the asynchronous mesages .....
            // The pointer is only valid while m_priv_dReadCallback stays reachable, and that field
            // ties its lifetime to this instance.
            m_privFunctionPointer = Marshal.GetFunctionPointerForDelegate(m_priv_dReadCallback);
            m_priv_bIsConnected = false;
            m_priv_oASCIIEncoder = new System.Text.ASCIIEncoding();
            m_priv_strConnectionConfige = new System.Text.StringBuilder(2048);
        }

        //### DESTRUCTOR ###
        ~ZebusConnector()
        {
            // The finalizer releases the native instance if Disconnect was never called. It does
            // nothing when no connection succeeded, because Disconnect checks the connected flag
            // first.
            Disconnect();
        }
        //### PROPERTIES ###
        public IntPtr ZebusBasic
        {
            get
            {
                return m_priv_poZebus;
            }
        }

        public IntPtr SocketHandle
        {
            get
            {
                return m_priv_poSocketHandle;
            }
        }
        public Boolean IsConnected
        {
            get { return m_priv_bIsConnected; }
        }

        public String ConnectionConfige
        {
            get
            {
                return m_priv_strConnectionConfige.ToString();
            }
        }

        //### FUNCTIONS ###
        public bool Connect(String strINIFileName, String strSectionName, int iPurgeQueue)
        {
            bool bisSuccess = false;
            // A new buffer is created before each connect so that text left from an earlier
            // connection never shows through ConnectionConfige.
            m_priv_strConnectionConfige = new System.Text.StringBuilder(2048);
            // Passing null for the multicast section name selects the variant that has no
            // multicast section.
            this.m_priv_poZebus = ZeBus_PInvoke.createZebusInstance(strINIFileName, strSectionName, m_privFunctionPointer, m_priv_strConnectionConfige, iPurgeQueue, null);

            // A zero pointer from the native call is the only failure signal. The pointer is
            // stored either way, so after a failure ZebusBasic returns zero.
            bisSuccess = (IntPtr.Zero != m_priv_poZebus);
            m_priv_bIsConnected = bisSuccess;

            return bisSuccess;
        }

        public bool Connect(String strINIFileName, String strSectionName, String strMCSectionName, int iPurgeQueue)
        {
            bool bisSuccess = false;
            m_priv_strConnectionConfige = new System.Text.StringBuilder(2048);
            // Same as the INI overload, except that strMCSectionName is passed through to the
            // native call.
            this.m_priv_poZebus = ZeBus_PInvoke.createZebusInstance(strINIFileName, strSectionName, m_privFunctionPointer, m_priv_strConnectionConfige, iPurgeQueue, strMCSectionName);
            bisSuccess = (IntPtr.Zero != m_priv_poZebus);
            m_priv_bIsConnected = bisSuccess;
            return bisSuccess;
        }

        public bool Connect(tagZMIR_ConfigData otagZMIR_ConfigData, int iPurgeQueue)
        {
            bool bisSuccess = false;
            m_priv_strConnectionConfige = new System.Text.StringBuilder(2048);
            // The struct is usually built by ZeBus_PInvoke.GetConfigData, which reads it from an
            // INI section or supplies fixed defaults.
            this.m_priv_poZebus = ZeBus_PInvoke.createZebusInstance(otagZMIR_ConfigData, m_privFunctionPointer, m_priv_strConnectionConfige, iPurgeQueue);
            bisSuccess = (IntPtr.Zero != m_priv_poZebus);
            m_priv_bIsConnected = bisSuccess;

            return bisSuccess;
        }
        /// <summary>
        /// This will diconnect from ZEBUS (Will not delete ZEBUS )
        /// </summary>
        /// <returns>Will return 1 on successfull dicoonection</returns>
        public int Disconnect()
        {
            int ires = -1;
            // Both checks are needed so that repeated calls, or calls after a failed Connect,
            // never pass a zero pointer to the native disconnect. In those cases the method
            // returns -1.
            if (m_priv_bIsConnected && m_priv_poZebus != IntPtr.Zero)
            {
                ires = ZeBus_PInvoke.disconnect(m_priv_poZebus);
                // The flag is cleared whatever the native result was, so a second Disconnect,
                // including the one from the finalizer, is a no-op.
                m_priv_bIsConnected = false;
            }
            return ires;
        }

        //<param name="handle">this is an optional parametr and should be made zero when in 
        //symmertical (Connection Less) mode
        //otherwise it should be given the value carried by the "HandleReceiver"
        // return values 
        // 0 -> if write is not attempted because that connection does not exist in openHstTable
        //-1 -> write was attempted but attempt did not succeed
        // 1- > write succeded
        public int Write(byte[] buffer, IntPtr handle)
        {
            // The whole buffer is always sent, and its length comes from the array. A null buffer
            // throws before the native call is made.
            return ZeBus_PInvoke.write(m_priv_poZebus, buffer, (uint)buffer.Length, handle);
        }

        //<param name="handle">this is an optional parametr and should be made zero when in 
        //symmertical (Connection Less) mode
        //otherwise it should be given the value carried by the "HandleReceiver"
        // return values 
        // 0 -> if write is not attempted because that connection does not exist in openHstTable
        //-1 -> write was attempted but attempt did not succeed
        // 1- > write succeded
        public int Write(string strData, IntPtr handle)
        {
            // ASCII encoding turns each non-ASCII character into a single '?', so the byte count
            // always equals the string length. For example, "é1" is sent as 2 bytes.
            return Write(m_priv_oASCIIEncoder.GetBytes(strData), handle);
        }

        /* Following write call will return -1 on failure  and number of bytes written on success  */
        //## additional signatures for the unicaste address

        //<param name="unicastAdd">this carries the remote endpoints address  
        //<param name="len">this will carry the length that is to be altually written;
        // it must always be <= to the size of the buffer
        //This is a voilation to the old implementation 
        // return values 
        // 0 -> if write is not attempted because that connection does not exist in openHstTable
        //-1 -> write was attempted but attempt did not succeed
        // 1- > write succeded
        public int Write(byte[] buffer, String unicastAdd)
        {
            // The whole buffer length is sent here as well, so there is no separate len argument
            // to keep within range.
            return ZeBus_PInvoke.write(m_priv_poZebus, buffer, (uint)buffer.Length, unicastAdd);
        }

        //<param name="unicastAdd">this carries the remote endpoints address  
        //<param name="len">this will carry the length that is to be altually written;
        // it must always be <= to the size of the buffer
        //This is a voilation to the old implementation 
        // return values 
        // 0 -> if write is not attempted because that connection does not exist in openHstTable
        //-1 -> write was attempted but attempt did not succeed
        // 1- > write succeded
        public int Write(string strData, String unicastAdd)
        {
            return Write(m_priv_oASCIIEncoder.GetBytes(strData), unicastAdd);
        }


        //returns the number of connections that writes are sent to 
        public int WriteAll(byte[] buffer)
        {
            // Broadcasts the entire buffer to every open connection of this instance.
            return ZeBus_PInvoke.writeAll(m_priv_poZebus, buffer, (uint)buffer.Length);
        }

        public int WriteAll(string strData)
        {
            return this.WriteAll(m_priv_oASCIIEncoder.GetBytes(strData));
        }

        //closes the connection with  the particylar connectionHandle
        public int closeConnection(IntPtr handle)//we are keeping it intptr in the interest of abstraction
        {
            // The handle should be one received through asynch_Read or SocketHandle for this same
            // instance.
            return ZeBus_PInvoke.closeConnection(m_priv_poZebus, handle);
        }

        /// <summary>
        /// This API will be called from the ZEBUS library 
        /// This AOPI will be called by the ZEBUS library when they receive a Data 
        /// This will be connectionLess Implimentation
        /// </summary>
        /// <param name="pchBuffer">This will carry the incoming data </param>
        /// <param name="len"> This will carry the length of the data</param>
        /// <param name="handle">This will carry the connection handle</param>
        /// <returns>This will return the length of the read data</returns>
        private Int32 asynch_Read(IntPtr pchBuffer, uint len, IntPtr handle)
        {
            // When len is 0, the handler still receives an empty, non-null array.
            byte[] bytarrData = new byte[len];
            // Only the most recent sender's handle is kept. With concurrent callbacks,
            // SocketHandle reflects whichever one ran last.
            m_priv_poSocketHandle = handle;
            if (len != 0)
            {
                //### Copy the data to the managed byte stream
                System.Runtime.InteropServices.Marshal.Copy(pchBuffer, bytarrData, 0, (int)len);
            }
            this.ZebusDataHandlerDelegateFunction(bytarrData,handle);
            // The full length is reported back as consumed.
            return (int)len;
        }


        //this will set the callback for the asycnhronous reading
        //pass NULL pointer as fpCallback to switch off the asynch read mode 
        public int SetAsynchRead(IntPtr fpCallback, bool isSubscribe)
        {
            return ZeBus_PInvoke.setAsynchRead(m_priv_poZebus, fpCallback, isSubscribe);
        }

        //this will set the callback for the asycnhronous reading
        //pass NULL pointer as fpCallback to switch off the asynch read mode 
        public int SetAsynchWrite(IntPtr fpCallback ,bool isSubscribe)
        {
            return ZeBus_PInvoke.setAsynchWrite(m_priv_poZebus, fpCallback,isSubscribe);
        }

        public int CloseSocket(IntPtr handle)
        {
            // This call is not bound to this connector's instance, so any socket handle can be
            // passed.
            return ZeBus_PInvoke.closeSocket(handle);
        }


        /// <summary>
        /// This method and the four that follow take the instance pointer explicitly instead of
        /// using m_priv_poZebus. Callers usually pass ZebusBasic.
        /// </summary>
        public int RemoveMessage(IntPtr pZebusInstance, string sHopId, string sUnitId, int iForkId)
        {
            return ZeBus_PInvoke.RemoveMessage(pZebusInstance, sHopId, sUnitId, iForkId);
        }

        public int Restart(IntPtr pZebusInstance, UInt32 ulMod, UInt32 ulResult)
        {
            return ZeBus_PInvoke.Restart(pZebusInstance, ulMod, ulResult);
        }

        public int MoveNext(IntPtr pZebusInstance)
        {
            return ZeBus_PInvoke.MoveNext(pZebusInstance);
        }

        public int PurgeQueue(IntPtr pZebusInstance)
        {
            return ZeBus_PInvoke.PurgeQueue(pZebusInstance);
        }

        public int SetPriority(IntPtr pZebusInstance, int iPriority)
        {
            return ZeBus_PInvoke.SetPriority(pZebusInstance, iPriority);
        }
    }
}
