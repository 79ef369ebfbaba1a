/*
 * Decodes deflate data incrementally. AddInput feeds compressed bytes to BitInput, and Inflate
 * copies decoded bytes out of OutputWindow, calling DecodeStep whenever the caller wants more.
 * DecodeStep is a state machine: State 0 reads a block header, 1 to 3 handle a stored block, 6
 * reads a dynamic header, 8 runs DecodeHuffman and 7 means the final block has ended. Any step can
 * stop when the bits run out, and it resumes from State and SubState once more input arrives. The
 * length and distance tables are static, so every instance shares them.
 */
namespace Asn1Codec
{
  using System;
  using System.Diagnostics;

  internal class Inflater
  {
    protected internal const int BlockHeaderState = 0;
    protected internal const int StoredLengthState = 1;
    protected internal const int StoredCheckState = 2;
    protected internal const int StoredCopyState = 3;
    private const int DynamicHeaderState = 6;
    protected internal const int FinishedState = 7;
    private const int HuffmanState = 8;
    private const int LiteralState = 10;
    private const int LengthExtraState = 11;
    private const int DistanceState = 12;
    private const int DistanceExtraState = 13;
    /// <summary>
    /// DecodeStep's position, holding one of 0, 1, 2, 3, 6, 7 or 8 as named by the constants above.
    /// </summary>
    protected internal int State;
    /// <summary>
    /// DecodeHuffman's position within one literal, length and distance sequence (10 to 13). It is
    /// kept between calls so an interrupted match resumes at the same part.
    /// </summary>
    internal int SubState;
    internal int ExtraBits;
    /// <summary>
    /// MatchLength and MatchDistance build up a match across calls: the base value is set first and
    /// the extra bits are added later.
    /// </summary>
    internal int MatchLength;
    internal int MatchDistance;
    /// <summary>
    /// Bytes of the current stored block not yet copied.
    /// </summary>
    internal int StoredLength;
    protected internal BitBuffer BitInput;
    protected internal SlidingWindow OutputWindow;
    protected internal int TotalInput;
    protected internal int TotalOutput;
    private DynamicBlockReader dynamicReader;
    private HuffmanTree4 literalTree;
    private HuffmanTree4 distanceTree;
    /// <summary>
    /// Its IsEnabled field carries the final-block bit of the block being decoded.
    /// </summary>
    private execmodel.Debug.AssertState lastBlock;

    /// <summary>
    /// Lengths are indexed by symbol minus 257: symbol 266 is index 9, base 13 with 1 extra bit,
    /// giving lengths 13 or 14. Distance code 4 is base 5 plus 1 extra bit, giving 5 or 6. Every
    /// constructor call refills these shared arrays.
    /// </summary>
    protected internal virtual void InitializeTables()
    {
      int c = 0;
      LengthBase[c++] = 3;
      LengthBase[c++] = 4;
      LengthBase[c++] = 5;
      LengthBase[c++] = 6;
      LengthBase[c++] = 7;
      LengthBase[c++] = 8;
      LengthBase[c++] = 9;
      LengthBase[c++] = 10;
      LengthBase[c++] = 11;
      LengthBase[c++] = 13;
      LengthBase[c++] = 15;
      LengthBase[c++] = 17;
      LengthBase[c++] = 19;
      LengthBase[c++] = 23;
      LengthBase[c++] = 27;
      LengthBase[c++] = 31;
      LengthBase[c++] = 35;
      LengthBase[c++] = 43;
      LengthBase[c++] = 51;
      LengthBase[c++] = 59;
      LengthBase[c++] = 67;
      LengthBase[c++] = 83;
      LengthBase[c++] = 99;
      LengthBase[c++] = 115;
      LengthBase[c++] = 131;
      LengthBase[c++] = 163;
      LengthBase[c++] = 195;
      LengthBase[c++] = 227;
      // Symbol 285 is a fixed length of 258 with no extra bits.
      LengthBase[c++] = 258;
      c = 0;
      LengthExtraBits[c++] = 0;
      LengthExtraBits[c++] = 0;
      LengthExtraBits[c++] = 0;
      LengthExtraBits[c++] = 0;
      LengthExtraBits[c++] = 0;
      LengthExtraBits[c++] = 0;
      LengthExtraBits[c++] = 0;
      LengthExtraBits[c++] = 0;
      LengthExtraBits[c++] = 1;
      LengthExtraBits[c++] = 1;
      LengthExtraBits[c++] = 1;
      LengthExtraBits[c++] = 1;
      LengthExtraBits[c++] = 2;
      LengthExtraBits[c++] = 2;
      LengthExtraBits[c++] = 2;
      LengthExtraBits[c++] = 2;
      LengthExtraBits[c++] = 3;
      LengthExtraBits[c++] = 3;
      LengthExtraBits[c++] = 3;
      LengthExtraBits[c++] = 3;
      LengthExtraBits[c++] = 4;
      LengthExtraBits[c++] = 4;
      LengthExtraBits[c++] = 4;
      LengthExtraBits[c++] = 4;
      LengthExtraBits[c++] = 5;
      LengthExtraBits[c++] = 5;
      LengthExtraBits[c++] = 5;
      LengthExtraBits[c++] = 5;
      LengthExtraBits[c++] = 0;
      c = 0;
      DistanceBase[c++] = 1;
      DistanceBase[c++] = 2;
      DistanceBase[c++] = 3;
      DistanceBase[c++] = 4;
      DistanceBase[c++] = 5;
      DistanceBase[c++] = 7;
      DistanceBase[c++] = 9;
      DistanceBase[c++] = 13;
      DistanceBase[c++] = 17;
      DistanceBase[c++] = 25;
      DistanceBase[c++] = 33;
      DistanceBase[c++] = 49;
      DistanceBase[c++] = 65;
      DistanceBase[c++] = 97;
      DistanceBase[c++] = 129;
      DistanceBase[c++] = 193;
      DistanceBase[c++] = 257;
      DistanceBase[c++] = 385;
      DistanceBase[c++] = 513;
      DistanceBase[c++] = 769;
      DistanceBase[c++] = 1025;
      DistanceBase[c++] = 1537;
      DistanceBase[c++] = 2049;
      DistanceBase[c++] = 3073;
      DistanceBase[c++] = 4097;
      DistanceBase[c++] = 6145;
      DistanceBase[c++] = 8193;
      DistanceBase[c++] = 12289;
      DistanceBase[c++] = 16385;
      DistanceBase[c++] = 24577;
      c = 0;
      DistanceExtraBits[c++] = 0;
      DistanceExtraBits[c++] = 0;
      DistanceExtraBits[c++] = 0;
      DistanceExtraBits[c++] = 0;
      DistanceExtraBits[c++] = 1;
      DistanceExtraBits[c++] = 1;
      DistanceExtraBits[c++] = 2;
      DistanceExtraBits[c++] = 2;
      DistanceExtraBits[c++] = 3;
      DistanceExtraBits[c++] = 3;
      DistanceExtraBits[c++] = 4;
      DistanceExtraBits[c++] = 4;
      DistanceExtraBits[c++] = 5;
      DistanceExtraBits[c++] = 5;
      DistanceExtraBits[c++] = 6;
      DistanceExtraBits[c++] = 6;
      DistanceExtraBits[c++] = 7;
      DistanceExtraBits[c++] = 7;
      DistanceExtraBits[c++] = 8;
      DistanceExtraBits[c++] = 8;
      DistanceExtraBits[c++] = 9;
      DistanceExtraBits[c++] = 9;
      DistanceExtraBits[c++] = 10;
      DistanceExtraBits[c++] = 10;
      DistanceExtraBits[c++] = 11;
      DistanceExtraBits[c++] = 11;
      DistanceExtraBits[c++] = 12;
      DistanceExtraBits[c++] = 12;
      DistanceExtraBits[c++] = 13;
      DistanceExtraBits[c++] = 13;
    }

    protected internal static int[] LengthBase = new int[29];
    protected internal static int[] LengthExtraBits = new int[29];
    /// <summary>
    /// The distance arrays have 32 slots while this class fills only 30; LargeWindowInflater fills
    /// all 32.
    /// </summary>
    protected internal static int[] DistanceBase = new int[32];
    protected internal static int[] DistanceExtraBits = new int[32];

    public Inflater()
    {
      lastBlock = new execmodel.Debug.AssertState();
      ExtraBits = 0;
      MatchLength = 0;
      MatchDistance = 0;
      StoredLength = 0;
      lastBlock.IsEnabled = false;
      InitializeTables();
      TotalInput = 0;
      TotalOutput = 0;
      BitInput = new BitBuffer();
      // 32768 is the largest distance these tables reach: 24577 plus 13 extra bits gives 24577 +
      // 8191.
      OutputWindow = new SlidingWindow(32768);
      State = 0;
    }

    public bool IsFinished()
    {
      // Finished only once the final block has ended and OutputWindow.M() reports 0, so bytes
      // still waiting to be copied keep the decoder open.
      return State == 7 && OutputWindow.M() == 0;
    }

    public int GetOutputAvailable()
    {
      return OutputWindow.M();
    }

    public bool IsInputEmpty()
    {
      return BitInput.IsAtEnd();
    }

    private bool DecodeHuffman()
    {
      int c;
      // f starts from OutputWindow.Y() and drops by one for each literal and by MatchLength for
      // each match. Decoding continues only while f is at least 258, the longest fixed-table
      // match.
      int f = OutputWindow.Y();
      while (f >= 258)
      {
        switch (SubState)
        {
          case 10:
            // Symbols 0 to 255 have no bits above the low eight and are literals. A value of -1
            // means the bits ran out, 256 ends the block, and 257 and above start a match.
            while (((c = literalTree.DecodeSymbol(BitInput)) & -256) == 0)
            {
              OutputWindow.i(c);
              if (--f < 258)
              {
                // Stops once fewer than 258 remain, before decoding another symbol.
                return true;
              }
            }
            if (c == -1)
            {
              return false;
            } else if (c == 256)
            {
              // Returns to the block-header state, where the final-block flag is checked.
              State = 0;
              return true;
            }
            MatchLength = LengthBase[c - 257];
            ExtraBits = LengthExtraBits[c - 257];
            SubState = 11;
            goto case 11;
          case 11:
            if (ExtraBits > 0)
            {
              // A negative PeekBits result means too few bits. SubState stays 11, so the same
              // extra bits are read next time; DropBits runs only after a successful peek.
              int w = BitInput.PeekBits(ExtraBits);
              if (w < 0)
              {
                return false;
              }
              MatchLength += w;
              BitInput.DropBits(ExtraBits);
            }
            SubState = 12;
            goto case 12;
          case 12:
            c = distanceTree.DecodeSymbol(BitInput);
            if (c == -1)
            {
              return false;
            }
            MatchDistance = DistanceBase[c];
            ExtraBits = DistanceExtraBits[c];
            SubState = 13;
            goto case 13;
          case 13:
            // A match longer than f waits with SubState 13 until Inflate has copied bytes out. Its
            // distance extra bits stay unconsumed until then.
            if (MatchLength > f)
            {
              return true;
            }
            if (ExtraBits > 0)
            {
              int n = BitInput.PeekBits(ExtraBits);
              if (n < 0)
              {
                return false;
              }
              MatchDistance += n;
              BitInput.DropBits(ExtraBits);
            }
            // Copies the match; SubState then returns to 10 for the next symbol.
            OutputWindow.Y(MatchLength, MatchDistance);
            f -= MatchLength;
            SubState = 10;
            break;
        }
      }
      // true means decoding may continue; false means more input is needed.
      return true;
    }

    protected internal virtual bool DecodeStep()
    {
      try
      {
        switch (State)
        {
          case 7:
            return false;
          case 0:
            // After the final block there is nothing left to read, so the state becomes finished.
            if (lastBlock.IsEnabled)
            {
              State = 7;
              return false;
            }
            // The low bit is the final-block flag and the next two bits are the block type. Binary
            // 011 is a final fixed-Huffman block, and type 3 is rejected.
            int c = BitInput.ReadBits(3);
            if (c == -1)
            {
              return false;
            }
            lastBlock.IsEnabled = ((c & 1) == 1);
            c >>= 1;
            switch (c)
            {
              case 0:
                // Stored blocks start on a byte boundary.
                BitInput.AlignToByte();
                State = 1;
                break;
              case 1:
                literalTree = HuffmanTree4.CreateFixedLiteralTree();
                distanceTree = HuffmanTree4.CreateFixedDistanceTree();
                SubState = 10;
                State = 8;
                break;
              case 2:
                State = 6;
                dynamicReader = new DynamicBlockReader();
                break;
              default:
                throw new MimeCodecException(101, "Unknown block type.");
            }
            return true;
          case 1:
            StoredLength = BitInput.ReadBits(16);
            if (StoredLength == -1)
            {
              return false;
            }
            State = 2;
            goto case 2;
          case 2:
            int n = BitInput.ReadBits(16);
            if (n == -1)
            {
              return false;
            }
            // The second 16 bits must be the ones' complement of the length, so a length of 5
            // needs 65530.
            if (n != (StoredLength ^ 65535))
            {
              throw new MimeCodecException(101, "Bad length.");
            }
            State = 3;
            goto case 3;
          case 3:
            // f is how many bytes this pass moved; a partly copied block resumes here on the next
            // call.
            int f = OutputWindow.M(BitInput, StoredLength);
            StoredLength -= f;
            if (StoredLength == 0)
            {
              State = 0;
              return true;
            }
            // Returning false once input is exhausted lets the caller fetch more.
            return !BitInput.IsAtEnd();
          case 6:
            if (!dynamicReader.ReadDynamicHeader(BitInput))
            {
              return false;
            }
            literalTree = dynamicReader.GetLiteralTree();
            distanceTree = dynamicReader.GetDistanceTree();
            State = 8;
            SubState = 10;
            goto case 8;
          case 8:
            return DecodeHuffman();
          default:
            throw new MimeCodecException(199, "End of case statement!");
        }
      } catch (Exception)
      {
        // Every exception, including this method's own "Bad length." and "Unknown block type.",
        // leaves as error 101 with this one message.
        throw new MimeCodecException(101, "Error decoding compressed data.");
      }
    }

    public void SetInput(byte[] c)
    {
      AddInput(c, 0, c.Length);
    }

    public void AddInput(byte[] c, int f, int n)
    {
      BitInput.SetInput(c, f, n);
      TotalInput += n;
    }

    public int Inflate(byte[] c, int f, int n)
    {
      if (n <= 0)
      {
        throw new MimeCodecException(199, "Can't inflate <= 0 bytes of input!");
      }
      int p = 0;
      do
      {
        // z bytes reach the caller on each pass, and the offset, the total and the remaining count
        // all advance by it.
        int z = OutputWindow.B(c, f, n);
        f += z;
        p += z;
        TotalOutput += z;
        n -= z;
        if (n == 0)
        {
          // With the request filled and the window empty, one more step lets State reach 7 right
          // after the last byte. IsFinished can then turn true without another Read.
          if (OutputWindow.M() <= 0)
          {
            DecodeStep();
          }
          return p;
        }
      } while (DecodeStep() || OutputWindow.M() > 0);
      return p;
    }

    public int GetAvailableBits()
    {
      // Returns BitInput's count of available bytes, which TakeOutput uses as its limit.
      return BitInput.AvailableBytes();
    }

    public byte[] GetRemainingOutput()
    {
      // Returns the compressed input not yet consumed, aligned to a byte boundary.
      // GzipReader.FlushPending pushes these bytes back into the source.
      byte[] c = new byte[BitInput.AvailableBytes()];
      BitInput.AlignToByte();
      BitInput.CopyAlignedBytes(c, 0, c.Length);
      return c;
    }

    public byte[] TakeOutput(int c)
    {
      // Clamped, so a shorter array comes back when fewer bytes are held. ReadFooter then reads
      // the rest from the source.
      if (c > GetAvailableBits())
      {
        c = GetAvailableBits();
      }
      byte[] f = new byte[c];
      BitInput.AlignToByte();
      BitInput.CopyAlignedBytes(f, 0, f.Length);
      return f;
    }

    /// <summary>
    /// Virtual, so a subclass can change what happens when the source ends before the compressed
    /// data does.
    /// </summary>
    public virtual void OnEndedEarly()
    {
      throw new MimeCodecException(150, "Deflated stream ends early.");
    }
  }
}
