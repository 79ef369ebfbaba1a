/*
 * Layers a pushback queue over another StreamAdapter. Bytes written through WriteSingleByte,
 * WriteAll or AppendToBuffer are queued and handed back by later reads before anything is read
 * from the wrapped adapter. pending counts queued bytes not yet read, and readState.k is the
 * offset of the next one in pushback. While pending is positive, reads consume from the queue;
 * otherwise they defer to the base. GetLength reports queued bytes plus the base length.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec {
    internal sealed class ReadWriteBuffer : StreamAdapter
    {
        /// <summary>
        /// Its size is fixed at construction to bufferSize bytes, which is 1024 when the
        /// single-argument constructor is used.
        /// </summary>
        private byte[] pushback;
        private int pending;
        private Support.ParseState readState = new Support.ParseState();
        internal ReadWriteBuffer(StreamAdapter rdr) : this(rdr,1024) {
        }
        internal ReadWriteBuffer(StreamAdapter cbr, int bufferSize) : base(cbr) {
            pushback = new byte[bufferSize];
            this.readState.k = 0;
            this.pending = 0;
        }
        public override int ReadByte() {
            if(pending <= 0){
                return  base.ReadByte();
            }
            return  this.ReadBuffered();
        }
        public override int ReadRange(byte[] buffer, int index, int count) {
            // While bytes are pending, a ranged read is served from the queue alone, and the base
            // is not consulted in the same call.
            if(pending <= 0){
                return  base.ReadRange(buffer,index,count);
            }
            return  this.ReadBufferedRange(buffer,index,count);
        }
        public override int GetLength() {
            return  pending + base.GetLength();
        }
        private int ReadBuffered() {
            // Example: after three bytes are written, pending is 3 and k is 0; this read returns
            // pushback[0] and leaves pending at 2 and k at 1.
            --pending;
            return  pushback[this.readState.k++];
        }
        private int ReadBufferedRange(byte[] buffer, int index, int count) {
            count = ClampHelper.d(pending,count,'ɤ',589);
            ServerEventForwarder.o<Array,Array>(pushback,readState.k,buffer,index,count,394,'ǝ');
            readState.k += count;
            pending -= count;
            return  count;
        }
        public int WriteSingleByte(int chr) {
            byte[] temp = new byte[1];
            temp[0] = (byte)chr;
            WriteAll(temp);
            return  chr;
        }
        public int WriteAll(byte[] buffer) {
            return  AppendToBuffer(buffer,0,buffer.Length);
        }
        public int AppendToBuffer(byte[] buffer, int index, int count) {
            ServerEventForwarder.o<Array,Array>(pushback,readState.k,pushback,0,pending,40,'\u007F');
            // k restarts at 0 because the call above passes 0 as the destination offset for the
            // unread bytes. pending is passed below as the destination offset and grows only after
            // that second call.
            readState.k = 0;
            ServerEventForwarder.o<Array,Array>(buffer,index,pushback,pending,count,555,'ɼ');
            pending += count;
            return  count;
        }
        internal static byte[] TransformData<T0>(T0 value, byte[] value2, int value3, int value4, short value5, short value6) where T0:HashAlgorithm {
            // TransformFinalBlock returns the processed input bytes, not the digest; the hash is
            // read from the algorithm's Hash property afterwards.
            return value.TransformFinalBlock(value2,value3,value4);
        }
        internal static char[] ToCharBuffer<T0>(T0 value, int value2, char value3) where T0:class {
            return (value as string).ToCharArray();
        }
    }
}
