/*
 * Bundles a message's bytes with a native handle, both held in public, settable fields.
 */
using System;

namespace RENBEMEX.Zeus.ZeBusWrapper
{
    class ReceivedDataAndHandle
    {
       public byte[] m_ByteData;
       public IntPtr m_handle;

       public ReceivedDataAndHandle(byte[] bytarrMsg, IntPtr handle)
       {
          m_ByteData = bytarrMsg;
          m_handle = handle;
       }
    }
}
