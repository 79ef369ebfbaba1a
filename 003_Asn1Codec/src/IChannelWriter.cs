/*
 * Declares an entry-based writer that takes compression level and Zip64 switches, opens a ZipEntry
 * and closes it, and accepts byte writes. It also finishes, closes, and sets a comment and a size.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IChannelWriter
    {
        void SetCompressionLevel(int level);
        void SetZip64(bool enabled);
        void PutEntry(ZipEntry entry);
        void CloseEntry();
        void SetBuffered(bool buffered);
        void WriteRange(byte[] data, int offset, int count);
        void Write(int value);
        void Finish();
        void Close();
        void SetComment(string comment);
        void SetArchiveSize(long size);
    }
}
