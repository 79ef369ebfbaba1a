/*
 * Wraps a ZipOutputStream3 engine as an OutputStream and as ZipOutputStream2. The constructors
 * that take a target build the engine over a BufferedOutput that wraps that target and callback.
 * Every member forwards to the engine, and each ZipOutputStream2 member maps to one of the public
 * methods.
 */
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using execmodel;

namespace Asn1Codec
{
    internal sealed partial class CompressionStream2 : OutputStream, ZipOutputStream2
    {
        void ZipOutputStream2.SetUseZip64(bool value) { this.SetDirty(value); }
        void ZipOutputStream2.PutNextEntry(ZipEntry2 entry) { this.SetOptions(entry); }
        void ZipOutputStream2.CloseEntry() { this.Close(); }
        void ZipOutputStream2.Close() { this.Flush(); }
        void ZipOutputStream2.SetComment(string comment) { this.WriteText(comment); }
        void ZipOutputStream2.SetBufferSize(long size) { this.Seek(size); }
        protected internal ZipOutputStream3 Engine;

        /// <summary>
        /// Leaves Engine null, so Engine must be assigned before any other member is called,
        /// because each one dereferences it.
        /// </summary>
        public CompressionStream2()
        {
        }

        public void Seek(long offset)
        {
            Engine.SetOffset(offset);
        }

        public CompressionStream2(OutputStream target, CodecBase codec, string encoding, IArchiveCallback callback)
        {
            Engine = new ZipOutputStream3(new BufferedOutput(target, callback), codec, encoding);
        }

        public CompressionStream2(OutputStream target, string encoding, IArchiveCallback callback)
        {
            Engine = new ZipOutputStream3(new BufferedOutput(target, callback), encoding);
        }

        public void SetDirty(bool value)
        {
            Engine.SetZip64(value);
        }

        public void SetLevel(int level)
        {
            Engine.F(level);
        }

        /// <summary>
        /// Reaches the engine through ICompressorHost and sets the flag on its P member; the cast
        /// throws InvalidCastException if the engine does not implement that interface.
        /// </summary>
        public void SetLeaveOpen(bool value)
        {
            ((ICompressorHost)Engine).P.SetFlag(value);
        }

        public void SetOptions(ZipEntry2 entry)
        {
            Engine.PutEntry(entry);
        }

        public void Close()
        {
            Engine.CloseEntry();
        }

        public override void Write(byte[] data, int offset, int count)
        {
            Engine.Write(data, offset, count);
        }

        /// <summary>
        /// Routes a single byte through Write in a new one-element array, keeping only its low 8
        /// bits.
        /// </summary>
        public override void WriteByte(int value)
        {
            object single = new byte[1];
            ((byte[])single)[0] = (byte)value;
            Write((byte[])single, 0, 1);
        }

        public void Finish()
        {
            Engine.WriteCentralDirectory();
        }

        public override void Flush()
        {
            Engine.Close();
        }

        public void WriteText(string text)
        {
            Engine.SetComment(text);
        }

    }
}
