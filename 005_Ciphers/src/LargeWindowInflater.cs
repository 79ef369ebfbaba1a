/*
 * An Inflater with a 65536-byte window and extended tables. Length symbol 285 becomes base 3 with
 * 16 extra bits instead of a fixed 258. Distance symbols 30 and 31 are added with bases 32769 and
 * 49153 and 14 extra bits each. The largest distance is therefore 49153 + 16383 = 65536, which
 * equals the window size. The tables are static, so building one of these rewrites them for every
 * Inflater until a plain Inflater constructor runs the base InitTables again.
 */
namespace Ciphers
{
  internal sealed class LargeWindowInflater : Inflater
  {
    /// <summary>
    /// The base constructor has already run, and its virtual InitTables call reached this override.
    /// This body runs the tables again and replaces bitInput and outputWindow, so the only change
    /// is the larger window. The ConnectionContext created by the base constructor is kept.
    /// </summary>
    public LargeWindowInflater()
    {
      InitTables();
      totalInputBytes = 0;
      totalOutputBytes = 0;
      bitInput = new ByteReader();
      // 65536 bytes covers the largest distance the extended tables can produce.
      outputWindow = new CharLookup(65536);
      state = 0;
    }

    protected internal override void InitTables()
    {
      int i = 0;
      Inflater.LengthBases[i++] = 3;
      Inflater.LengthBases[i++] = 4;
      Inflater.LengthBases[i++] = 5;
      Inflater.LengthBases[i++] = 6;
      Inflater.LengthBases[i++] = 7;
      Inflater.LengthBases[i++] = 8;
      Inflater.LengthBases[i++] = 9;
      Inflater.LengthBases[i++] = 10;
      Inflater.LengthBases[i++] = 11;
      Inflater.LengthBases[i++] = 13;
      Inflater.LengthBases[i++] = 15;
      Inflater.LengthBases[i++] = 17;
      Inflater.LengthBases[i++] = 19;
      Inflater.LengthBases[i++] = 23;
      Inflater.LengthBases[i++] = 27;
      Inflater.LengthBases[i++] = 31;
      Inflater.LengthBases[i++] = 35;
      Inflater.LengthBases[i++] = 43;
      Inflater.LengthBases[i++] = 51;
      Inflater.LengthBases[i++] = 59;
      Inflater.LengthBases[i++] = 67;
      Inflater.LengthBases[i++] = 83;
      Inflater.LengthBases[i++] = 99;
      Inflater.LengthBases[i++] = 115;
      Inflater.LengthBases[i++] = 131;
      Inflater.LengthBases[i++] = 163;
      Inflater.LengthBases[i++] = 195;
      Inflater.LengthBases[i++] = 227;
      // Index 28 gets base 3 here; with 16 extra bits, lengths range from 3 to 3 + 65535 = 65538.
      Inflater.LengthBases[i++] = 3;
      i = 0;
      Inflater.LengthExtraBits[i++] = 0;
      Inflater.LengthExtraBits[i++] = 0;
      Inflater.LengthExtraBits[i++] = 0;
      Inflater.LengthExtraBits[i++] = 0;
      Inflater.LengthExtraBits[i++] = 0;
      Inflater.LengthExtraBits[i++] = 0;
      Inflater.LengthExtraBits[i++] = 0;
      Inflater.LengthExtraBits[i++] = 0;
      Inflater.LengthExtraBits[i++] = 1;
      Inflater.LengthExtraBits[i++] = 1;
      Inflater.LengthExtraBits[i++] = 1;
      Inflater.LengthExtraBits[i++] = 1;
      Inflater.LengthExtraBits[i++] = 2;
      Inflater.LengthExtraBits[i++] = 2;
      Inflater.LengthExtraBits[i++] = 2;
      Inflater.LengthExtraBits[i++] = 2;
      Inflater.LengthExtraBits[i++] = 3;
      Inflater.LengthExtraBits[i++] = 3;
      Inflater.LengthExtraBits[i++] = 3;
      Inflater.LengthExtraBits[i++] = 3;
      Inflater.LengthExtraBits[i++] = 4;
      Inflater.LengthExtraBits[i++] = 4;
      Inflater.LengthExtraBits[i++] = 4;
      Inflater.LengthExtraBits[i++] = 4;
      Inflater.LengthExtraBits[i++] = 5;
      Inflater.LengthExtraBits[i++] = 5;
      Inflater.LengthExtraBits[i++] = 5;
      Inflater.LengthExtraBits[i++] = 5;
      // 16 extra bits for index 28; the base table has 0 there.
      Inflater.LengthExtraBits[i++] = 16;
      i = 0;
      Inflater.DistanceBases[i++] = 1;
      Inflater.DistanceBases[i++] = 2;
      Inflater.DistanceBases[i++] = 3;
      Inflater.DistanceBases[i++] = 4;
      Inflater.DistanceBases[i++] = 5;
      Inflater.DistanceBases[i++] = 7;
      Inflater.DistanceBases[i++] = 9;
      Inflater.DistanceBases[i++] = 13;
      Inflater.DistanceBases[i++] = 17;
      Inflater.DistanceBases[i++] = 25;
      Inflater.DistanceBases[i++] = 33;
      Inflater.DistanceBases[i++] = 49;
      Inflater.DistanceBases[i++] = 65;
      Inflater.DistanceBases[i++] = 97;
      Inflater.DistanceBases[i++] = 129;
      Inflater.DistanceBases[i++] = 193;
      Inflater.DistanceBases[i++] = 257;
      Inflater.DistanceBases[i++] = 385;
      Inflater.DistanceBases[i++] = 513;
      Inflater.DistanceBases[i++] = 769;
      Inflater.DistanceBases[i++] = 1025;
      Inflater.DistanceBases[i++] = 1537;
      Inflater.DistanceBases[i++] = 2049;
      Inflater.DistanceBases[i++] = 3073;
      Inflater.DistanceBases[i++] = 4097;
      Inflater.DistanceBases[i++] = 6145;
      Inflater.DistanceBases[i++] = 8193;
      Inflater.DistanceBases[i++] = 12289;
      Inflater.DistanceBases[i++] = 16385;
      Inflater.DistanceBases[i++] = 24577;
      // Only this override fills indexes 30 and 31; the base InitTables leaves them 0.
      Inflater.DistanceBases[i++] = 32769;
      Inflater.DistanceBases[i++] = 49153;
      i = 0;
      Inflater.DistanceExtraBits[i++] = 0;
      Inflater.DistanceExtraBits[i++] = 0;
      Inflater.DistanceExtraBits[i++] = 0;
      Inflater.DistanceExtraBits[i++] = 0;
      Inflater.DistanceExtraBits[i++] = 1;
      Inflater.DistanceExtraBits[i++] = 1;
      Inflater.DistanceExtraBits[i++] = 2;
      Inflater.DistanceExtraBits[i++] = 2;
      Inflater.DistanceExtraBits[i++] = 3;
      Inflater.DistanceExtraBits[i++] = 3;
      Inflater.DistanceExtraBits[i++] = 4;
      Inflater.DistanceExtraBits[i++] = 4;
      Inflater.DistanceExtraBits[i++] = 5;
      Inflater.DistanceExtraBits[i++] = 5;
      Inflater.DistanceExtraBits[i++] = 6;
      Inflater.DistanceExtraBits[i++] = 6;
      Inflater.DistanceExtraBits[i++] = 7;
      Inflater.DistanceExtraBits[i++] = 7;
      Inflater.DistanceExtraBits[i++] = 8;
      Inflater.DistanceExtraBits[i++] = 8;
      Inflater.DistanceExtraBits[i++] = 9;
      Inflater.DistanceExtraBits[i++] = 9;
      Inflater.DistanceExtraBits[i++] = 10;
      Inflater.DistanceExtraBits[i++] = 10;
      Inflater.DistanceExtraBits[i++] = 11;
      Inflater.DistanceExtraBits[i++] = 11;
      Inflater.DistanceExtraBits[i++] = 12;
      Inflater.DistanceExtraBits[i++] = 12;
      Inflater.DistanceExtraBits[i++] = 13;
      Inflater.DistanceExtraBits[i++] = 13;
      // 14 extra bits: 32769 + 16383 = 49152, which is just below the next base, and 49153 + 16383
      // = 65536.
      Inflater.DistanceExtraBits[i++] = 14;
      Inflater.DistanceExtraBits[i++] = 14;
    }
  }
}
