/*
 * Compresses and decompresses data in the Unix compress LZW format, with codes from 9 up to 16
 * bits wide. T looks up (prefix code, next byte) pairs in two static tables and packs each code it
 * emits into a 64-bit accumulator, least significant bit first, writing it out four bytes at a
 * time. B checks the three-byte header and then takes codes from an LzwCodeReader. It rebuilds the
 * strings as byte arrays and, in block mode, treats code 256 as a reset. Both methods compute a
 * progress percentage from a total length that the caller passes in.
 */
namespace kwo170n
{
internal sealed class LzwCodec
{
  /// <summary>
  /// Both tables are shared by every call of T. Slots are paired by index: codeTable holds the code
  /// for the key that hashTable stores in the same slot.
  /// </summary>
  private static int[] hashTable = new int[ 69019 ];
  private static int[] codeTable = new int[ 69019 ];

  private const int FirstCode = 257;
  /// <summary>
  /// Every primary index (character &lt;&lt; 8) ^ prefix fits in 16 bits, so it stays below 69019.
  /// </summary>
  private const int HashSize = 69019;
  private const int MaxBits = 16;

  public static void T(
    StreamWrapperBase input,
    StreamWrapperBase output,
    IArchiveEvents progress,
    long totalLength )
  {
    // Bytes 31 and 157 form the magic number 8093 that B checks. 128 + 16 = 144 sets the
    // block-mode flag and a maximum width of 16.
    output.jY( 31 );
    output.jY( 157 );
    output.jY( 128 + MaxBits );

    int i;
    int maxCode;
    int nextCode;
    bool tableFull;
    long bytesRead;
    long shifted;
    long bitBuffer;
    int bitCount;
    int prefix;
    int current;
    short character;
    int hashIndex;
    int key;
    int entry;
    int probe;

    // Only hashTable is cleared, because a codeTable slot is read only where hashTable holds the
    // matching key.
    for ( i = 0; i < LzwCodec.HashSize; i++ )
    {
      LzwCodec.hashTable[ i ] = -1;
    }

    int bits = 9;

    maxCode = 1 << bits;
    nextCode = LzwCodec.FirstCode;
    tableFull = false;
    bytesRead = 0;
    shifted = 0;
    bitBuffer = 0;
    bitCount = 0;
    prefix = 0;

    for ( var readByte = input.bM(); readByte != -1; readByte = input.bM() )
    {
      current = readByte;

      character = (short)( current & 255 );

      bytesRead++;

      if ( bytesRead > 1 )
      {
        // The width grows once nextCode passes maxCode. At 16 bits maxCode becomes 65535; after
        // that, tableFull stops new entries while codes are still emitted.
        if ( tableFull || nextCode <= maxCode )
        {
        }
        else if ( bits >= MaxBits )
        {
          tableFull = true;
        }
        else
        {
          if ( ++bits >= MaxBits )
          {
            maxCode = ( 1 << bits ) - 1;
          }
          else
          {
            maxCode = 1 << bits;
          }
        }

        // Example: prefix 65 and byte 66 give index (66 << 8) ^ 65 = 16961 and key (66 << 16) | 65
        // = 4325441.
        hashIndex = ( ( character << 8 ) ^ prefix );
        key = ( ( character << MaxBits ) | prefix );
        entry = LzwCodec.hashTable[ hashIndex];

        if ( entry != -1 && entry != key )
        {
          // On a collision the index steps backward by HashSize - index - 1, wrapping below zero,
          // until it finds the key or an empty slot (-1).
          probe = LzwCodec.HashSize - hashIndex - 1;

          do
          {
            if ( ( hashIndex -= probe ) < 0 )
            {
              hashIndex += LzwCodec.HashSize;
            }

            if ( ( entry = LzwCodec.hashTable[ hashIndex ] ) == key )
            {
              break;
            }
          }
          while ( entry != -1 );
        }

        // A key that is found extends the current string. Otherwise the prefix code is emitted and
        // the pair becomes a new entry.
        if ( entry != -1 )
        {
          prefix = LzwCodec.codeTable[ hashIndex];
        }
        else
        {
          // Each new code goes above the pending bits. At most 32 leftover bits plus 16 new bits
          // fit in the 64-bit buffer.
          shifted = (long)prefix << bitCount;
          bitBuffer |= shifted;

          bitCount += bits;

          // Only the low 32 bits are written out. For example, a bitCount of 36 leaves 4 bits
          // pending.
          if ( bitCount > 32 )
          {
            var chunk = LzwCodec.ToBytes( bitBuffer );

            if ( progress != null )
            {
              int percent = 0;
              // A total of zero would divide by zero, so the percentage stays 0. For example, 250
              // of 1000 bytes gives 25.
              if ( totalLength != 0 )
              {
                percent = (int)( 100 * bytesRead / totalLength );
              }

              progress.xz( chunk, "", bytesRead, percent );
            }

            output.ck( chunk, 0, chunk.Length );
            bitBuffer >>= 32;
            bitCount -= 32;
          }

          if ( !tableFull )
          {
            LzwCodec.hashTable[ hashIndex] = key;
            LzwCodec.codeTable[ hashIndex] = nextCode++;
          }

          prefix = character;
        }
      }
      else
      {
        prefix = character;
      }
    }

    // The last prefix is emitted only after the input ends. Empty input produces only the three
    // header bytes.
    if ( bytesRead > 0 )
    {
      shifted = (long)prefix << bitCount;
      bitBuffer |= shifted;

      bitCount += bits;

      if ( bitCount > 32 )
      {
        var lastChunk = LzwCodec.ToBytes( bitBuffer );

        if ( progress != null )
        {
          int chunkPercent = 0;
          if ( totalLength != 0 )
          {
            chunkPercent = (int)( 100 * bytesRead / totalLength );
          }

          progress.xz( lastChunk, "", bytesRead, chunkPercent );
        }

        output.ck( lastChunk, 0, lastChunk.Length );

        bitBuffer >>= 32;
        bitCount -= 32;
      }

      // Leftover bits are written one byte at a time, rounding up, so 12 pending bits become two
      // bytes.
      for ( i = 0; bitCount > 0 && i < 4; i++ )
      {
        var lastByte = (int)(byte)( bitBuffer & 255 );

        if ( progress != null )
        {
          int bytePercent = 0;
          if ( totalLength != 0 )
          {
            bytePercent = (int)( 100 * bytesRead / totalLength );
          }

          progress.xz( new byte[] { ( (byte)( lastByte ) ) }, "", bytesRead, bytePercent );
        }

        output.jY( lastByte );
        bitBuffer >>= 8;
        bitCount -= 8;
      }
    }
  }

  // 4 * 8 = 32 bits = 4 bytes
  private static byte[] ToBytes( long value )
  {
    var result = new byte[ 4 ];

    int index = 0;

    while ( index < 4 )
    {
      var part = (byte)( value & 255 );
      result[ index] = part;

      value >>= 8;
      index++;
    }

    return result;
  }

  public static void B(
    StreamWrapperBase input,
    StreamWrapperBase output,
    IArchiveEvents progress,
    long totalLength )
  {
    // After the two magic bytes this reaches 3. It then grows by each positive count from the
    // reader and feeds the progress percentage.
    long position = 1;

    int value = input.bM();

    if ( value < 0 )
    {
      throw new CodedException( 102, "Unable to read magic number" );
    }

    position++;
    // The magic number is read big-endian: 31 and 157 give (31 << 8) + 157 = 8093.
    var magic = ( value & 255 ) << 8;

    value = input.bM();

    if ( value < 0 )
    {
      throw new CodedException( 102, "Unable to read magic number" );
    }

    magic += ( value & 255 );

    if ( magic != 8093 )
    {
      throw new CodedException( 102, "Invalid input magic number." );
    }

    position++;

    var header = input.bM();

    if ( header < 0 )
    {
      throw new CodedException( 102, "Unable to read header" );
    }

    // Bit 7 enables the clear code 256, the low five bits give the maximum width, and bits 5 and 6
    // must be zero. For example, 144 means block mode with 16 bits.
    var blockMode = ( ( header & 128 ) > 0 );
    var maxBits = ( header & 31 );

    if ( maxBits > MaxBits )
    {
      throw new CodedException( 102, "Data compressed with " + maxBits + " but can only handle " + MaxBits + "." );
    }

    if ( ( header & 32 ) > 0 )
    {
      throw new CodedException( 102, "Header extension bit set" );
    }

    if ( ( header & 64 ) > 0 )
    {
      throw new CodedException( 102, "Header bit 6 set" );
    }

    int bits = 9;
    int maxCode = 511;
    bool moreInput = true;
    byte[] previous = null;
    // There is one slot per possible code. Slots 0 to 255 stay empty because single bytes are
    // produced directly.
    var table = new byte[ 1 << maxBits ][];

    int nextCode = blockMode ? LzwCodec.FirstCode : 256;

    var reader = new LzwCodeReader();

    while ( moreInput || reader.S() >= bits )
    {
      // Before the width grows, the position skips to the end of the current group of codes.
      // maxCode then goes from 511 to 1023 at 10 bits.
      if ( nextCode > maxCode && bits < maxBits )
      {
        reader.u( bits );
        reader.L();
        bits++;
        maxCode = ( 1 + maxCode ) * 2 - 1;
      }

      // Refills once the position reaches the last whole group of bits bytes in the loaded data.
      if ( moreInput && reader.T( bits ) )
      {
        int read = reader.B( input );
        position += read > 0 ? read : 0;
        moreInput = ( read > 0 );
      }

      if ( !moreInput && reader.S() < bits )
      {
        break;
      }

      int code = reader.L( bits );

      // This is the clear code: it aligns to the group boundary and restarts with 9-bit codes and
      // an empty table.
      if ( blockMode && code == 256 )
      {
        reader.u( bits );
        reader.L();
        table = new byte[ 1 << maxBits ][];
        nextCode = LzwCodec.FirstCode;
        bits = 9;
        maxCode = 511;
        previous = null;
      }
      else
      {
        // A code above nextCode, or beyond the table, cannot come from valid data.
        if ( code > 255 && ( code >= table.Length || code > nextCode ) )
        {
          throw new CodedException( 102, "Invalid code in compressed data." );
        }

        byte[] entry = null;
        if ( code > 255 && table[ code] != null && table[ code].Length > 0 )
        {
          entry = table[ code];
        }
        else if ( previous != null && code > 255 && ( table[ code] == null || table[ code].Length == 0 ) )
        {
          entry = LzwCodec.Append( previous, previous[ 0] );
        }
        else
        {
          entry = new byte[ 1 ] { (byte)( code ) };
        }

        if ( progress != null )
        {
          int percent = 0;
          if ( totalLength != 0 )
          {
            percent = (int)( 100 * position / totalLength );
          }

          progress.xz( entry, "", position, percent );
        }

        if ( output != null )
        {
          output.jY( entry );
        }

        // After the first code, each code adds the previous string plus the current first byte,
        // until the table is full.
        if ( previous != null && nextCode < table.Length )
        {
          table[ nextCode++] = LzwCodec.Append( previous, entry[ 0] );
        }

        previous = entry;
      }
    }
  }

  /// <summary>
  /// Returns a new array one byte longer, with last at the end. source itself is not modified.
  /// </summary>
  private static byte[] Append( byte[] source, byte last )
  {
    var result = new byte[ source.Length + 1 ];

    for ( int i = 0; i < source.Length; i++ )
    {
      result[ i] = source[ i];
    }

    result[ source.Length] = last;

    return result;
  }
}
}
