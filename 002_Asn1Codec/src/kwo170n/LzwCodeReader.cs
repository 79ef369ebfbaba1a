/*
 * Holds compressed bytes and pulls variable-width codes from them, least significant bit first.
 * bitPosition and byteCount index one shared buffer: B compacts with L() and then appends, L(bits)
 * takes one code, and u skips ahead to a group boundary.
 */
namespace kwo170n
{
internal sealed class LzwCodeReader
{
  internal byte[] buffer = new byte[ 65536 ];

  internal int bitPosition = 0;
  internal int byteCount = 0;

  public LzwCodeReader()
  {
  }

  public void L()
  {
    var consumed = bitPosition / 8;
    byteCount -= consumed;
    RMO.y( buffer, consumed, buffer, 0, byteCount );
    bitPosition %= 8;
  }

  public bool T( int bits )
  {
    // Shift binds looser than subtraction. For example, byteCount 100 and bits 9 give (100 - 1) *
    // 8 = 792.
    var limit = byteCount - byteCount % bits << 3;
    return bitPosition >= limit;
  }

  public int B( StreamWrapperBase input )
  {
    this.L();
    var read = input.cY( buffer, byteCount, buffer.Length - byteCount - 1 );

    int result;
    if ( read <= 0 )
    {
      result = read;
    }
    else
    {
      byteCount += read;

      result = read;
    }

    return result;
  }

  public int S()
  {
    var remainingBytes = byteCount - bitPosition / 8;
    return remainingBytes * 8 - bitPosition % 8;
  }

  public int L( int bits )
  {
    var index = bitPosition / 8;

    // Three bytes hold 24 bits, so any code up to 17 bits fits even at bit offset 7.
    var code = ( buffer[ index] & 255 | ( buffer[ index + 1] & 255 ) << 8 | ( buffer[ index + 2] & 255 ) << 16 ) >> bitPosition % 8
      & ~( -1 << bits );

    bitPosition += bits;

    return code;
  }

  public void u( int bits )
  {
    var groupBits = bits * 8;
    // Rounds up to a multiple of bits * 8. For example, bits 9 turns position 100 into 144, and
    // 144 stays 144.
    bitPosition = bitPosition - 1 + groupBits - ( bitPosition - 1 + groupBits ) % groupBits;
  }
}
}
