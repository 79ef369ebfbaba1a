/*
 * A variant of Inflater with a 65536-byte window. Length symbol 285 becomes base 3 with 16 extra
 * bits, and distance codes 30 and 31 are added with 14 extra bits each. It writes into the same
 * static tables Inflater uses, so the values of whichever constructor ran last apply to every
 * instance of either class.
 */
namespace Asn1Codec
{
  internal sealed class LargeWindowInflater : Inflater
  {
    /// <summary>
    /// The base constructor runs first and, through the virtual call, already fills the tables with
    /// this override and sets up a 32768-byte window. This body repeats the table fill and replaces
    /// BitInput, and OutputWindow with a 65536-byte window.
    /// </summary>
    public LargeWindowInflater()
    {
      InitializeTables();
      TotalInput = 0;
      TotalOutput = 0;
      BitInput = new BitBuffer();
      OutputWindow = new SlidingWindow(65536);
      State = 0;
    }

    protected internal override void InitializeTables()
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
      // Symbol 285 now has base 3 with the 16 extra bits below, covering lengths 3 to 65538.
      LengthBase[c++] = 3;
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
      LengthExtraBits[c++] = 16;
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
      // Codes 30 and 31 use 14 extra bits, so the largest distance is 49153 + 16383 = 65536, the
      // window size.
      DistanceBase[c++] = 32769;
      DistanceBase[c++] = 49153;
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
      DistanceExtraBits[c++] = 14;
      DistanceExtraBits[c++] = 14;
    }
  }
}
