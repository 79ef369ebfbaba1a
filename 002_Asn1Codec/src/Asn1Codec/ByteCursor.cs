/*
 * Holds a byte array together with a read position that starts at zero.
 */
namespace Asn1Codec
{

internal sealed class ByteCursor
{

    internal byte[] Bytes;


    internal int Position = 0;

}


}
