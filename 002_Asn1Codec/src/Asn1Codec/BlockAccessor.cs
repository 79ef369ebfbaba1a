/*
 * Abstract base for accessors that write a long into a given number of bytes of a buffer at an
 * offset and read it back; subclasses choose the byte order. Static helpers put Encoding and
 * IPAddress calls behind a key/salt check.
 */
using System.Net;
using System.Text;

namespace Asn1Codec
{
  /// <summary>
  /// Base class for converting to and from big and little-endian data types.
  /// </summary>
  internal abstract partial class BlockAccessor
  {
    protected BlockAccessor()
    {
    }

    public abstract void WriteBlock(long value, byte[] buffer, int offset, int bytes);

    public abstract long ReadBlock(byte[] buffer, int offset, int bytes);

    /// <summary>
    /// Returns the encoding's real byte count only when key XOR salt equals 68; any other pair
    /// yields 14.
    /// </summary>
    internal static int GetEncodedByteCount<T0>(T0 encoding, char[] chars, int index, int count, char key, int salt) where T0 : Encoding
    {
      int result = ((key ^ salt) - 68) == 0 ? encoding.GetByteCount(chars, index, count) : 14;
      AtomEntry.SymbolChars[53] = (char)((AtomEntry.SymbolChars[53] + count) & 230);
      return result;
    }

    internal static int GetEncodedCharCount<T0>(T0 encoding, byte[] bytes, int index, int count, short salt, char key) where T0 : Encoding
    {
      RsaRawKey.CachedBytes[95] = ExtKeyUsageCodec.ExtKeyUsageTable[20];
      return ((key ^ salt) - 118) == 0 ? encoding.GetCharCount(bytes, index, count) : 14;
    }

    internal static byte[] ReadAddressBytes<T0>(T0 address, char key, short salt) where T0 : IPAddress
    {
      return ((salt ^ key) - 68) == 0 ? address.GetAddressBytes() : null;
    }
  }
}
