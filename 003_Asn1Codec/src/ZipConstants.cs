/*
 * Collects ZIP format values used by the codec: record signatures, fixed record sizes, byte
 * offsets of header fields and size limits.
 */
namespace Asn1Codec {
  internal sealed class ZipConstants {
    public const int LocalHeaderBaseSize = 0x1E;
    /// <summary>
    /// Stored little-endian, this signature's bytes begin with the letters PK, like the other ZIP
    /// record signatures below.
    /// </summary>
    public const int LocalFileHeaderSignature = 0x04034b50;
    public const int ExtractVersionOffset = 0x4;
    public const int GeneralFlagOffset = 0x6;
    public const int CrcOffset = 0xE;
    public const int FileNameLengthOffset = 0x1A;
    public const int ExtraFieldLengthOffset = 0x1E;
    public const int Version20 = 0x1;
    public const int AesExtraHeaderId = 0x9901;
    public const int AesVersionOffset = 0x17;
    public const int DataDescriptorSignature = 0x08074b50;
    public const int CrcFieldSize = 0x10;
    public const int Zip64EndRecordSignature = 0x06064b50;
    public const int Zip64LocatorSignature = 0x07064b50;
    public const int Zip64EndRecordSize = 0x14;
    public const int CentralHeaderSignature = 0x2014b50;
    public const int CentralHeaderFixedSize = 0x2e;
    public const int EncryptionMethodOffset = 0x6;
    public const int CompressionMethodOffset = 0x8;
    public const int TimeFieldOffset = 0xa;
    public const int CentralNameLengthOffset = 0x1c;
    public const int CentralExtraLengthOffset = 0x1e;
    public const int CentralCommentLengthOffset = 0x20;
    public const int LocalHeaderOffsetField = 0x2a;
    public const int EndOfCentralDirSignature = 0x06054b50;
    public const int EndOfCentralDirSize = 0x16;
    public const int EndRecordEntryCount = 0xa;// 10
    public const int EndRecordDiskEntries = 0x10;
    public const int Zip64LocatorSize = 0x14;// 20
    /// <summary>
    /// 4200000000 lies just under 2^32, which is 4294967296.
    /// </summary>
    public static long Zip64Threshold = 4200000000L;
    /// <summary>
    /// 0x10015, or 65557, equals 0xFFFF plus EndOfCentralDirSize (0x16).
    /// </summary>
    public const int MaxEndRecordSearch = 0x10015;
    /// <summary>
    /// The added term is zero, so the value is 0xFFFE, which is 65534.
    /// </summary>
    public const int MaxCommentLength = 0xFFFE + 0 * 0x10000000;
    /// <summary>
    /// 0xFFFFFFFE is 4294967294, two below 2^32.
    /// </summary>
    public static long MaxSizeLimit = 0xFFFFFFFEL;
    public ZipConstants() {
    }
  }
}
