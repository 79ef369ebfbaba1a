/*
 * Adds length, byte-array and truncation helpers to the buffered stream base, plus helpers that
 * work on native pointers.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Asn1Codec {
    internal sealed class StreamHelper : BufferedStreamBase
    {
        public long GetStreamLength() {
            return  SessionKeyPacket.GetStreamLength<Stream>(BaseStream,402,387);
        }
        public byte[] ToByteArray() {
            return  (byte[])ToArray();
        }
        public void ClearStream() {
            EventBinder.x<Stream>(BaseStream,0L,'˹',645);
            // SetLength(0) discards all content of the underlying stream.
            BaseStream.SetLength(0);
        }
        internal static void WriteIntToPointer(System.IntPtr ptr, int value, int value2, char value3, short value4) {
            // Marshal.WriteInt32 takes the offset before the value, so value is the byte offset
            // from ptr and value2 is the integer written; value3 and value4 are unused.
            Marshal.WriteInt32(ptr, value, value2);
        }
        internal static nsoftware.Sys.Internal.Public.CRYPT_BLOB GetIssuerCertBlob(System.IntPtr ptr, short value, short value2) {
            return nsoftware.Sys.Internal.Public.CertMgrLib.GetIssuerBlob(ptr);
        }
        [StructLayout(LayoutKind.Auto)]
        internal struct StringList
        {
            internal string[] items;
        }
    }
}
