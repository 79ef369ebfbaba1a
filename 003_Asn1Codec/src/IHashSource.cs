/*
 * Declares a reader with a position getter, single-byte reads, and counted reads into a buffer.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IHashSource
    {
        int GetPosition();
        int ReadByte();
        int Read(byte[] buffer, int count);
    }
}
