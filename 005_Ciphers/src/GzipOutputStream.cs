using System;
namespace Ciphers
{
    /// <summary>
    /// Writes a GZip header, the compressed data through the base class and a footer of CRC-32 and
    /// length.
    /// </summary>
    internal sealed class GzipOutputStream : CompressionOutputStream
    {
		private static byte[] Magic = new byte[]{(byte) ((int) (byte) 31), (byte) ((int) (byte) 139)};

		internal long TotalBytes;

		// the last modified time in seconds
		internal long LastModifiedSeconds;

	private Crc32Checksum crc = new Crc32Checksum();

	private RssPushKeyword.AttributePair nameInfo = new RssPushKeyword.AttributePair();

		/// <summary>Sets the modification time, given in milliseconds.</summary>
    internal void SetModifiedTime(long millis)
    {
      // The header stores whole seconds; 1500 ms becomes 1 second, the remainder being dropped.
      LastModifiedSeconds = millis / 1000L;
    }

		/// <summary>Sets the comment field.</summary>
    public void SetComment(string comment)
    {
      Label2 = comment;
    }

		/// <summary>Gets the comment field.</summary>
    public string GetComment()
    {
      return (string) Label2;
    }

		/// <summary>Sets the file name field.</summary>
    public void SetFileName(string name)
    {
		this.nameInfo.Key = name as string;
    }

		/// <summary>Gets the file name field.</summary>
    public string GetFileName()
    {
		return this.nameInfo.Key as string;
    }

    /// <summary>Creates a GZip output stream that writes names with the specified encoding.</summary>
    internal GzipOutputStream(StreamWrapper output, string encoding, Asn1Codec.IArchiveCallback host) : base()
    {
		nameInfo = new RssPushKeyword.AttributePair();

		this.LastModifiedSeconds = 0;
		this.Label2 = "";
		this.nameInfo.Key = "";
		this.nameInfo.Value = "";
		this.crc = new Crc32Checksum();

		    this.rangeEncoder = new BufferedZipSink(output, host);
		    this.model = new Model(this.rangeEncoder);
		    this.headerWritten = false;
		    this.TotalBytes = 0;
		    this.nameInfo.Value = encoding;
    }

    public GzipOutputStream(StreamWrapper output) : this(output, "", null) { }

		/// <summary>Writes the GZip header.</summary>
    protected internal override void WriteHeader()
    {
      // Writes the magic bytes 31, 139 followed by method 8 (Deflate).
      this.rangeEncoder.ReadChunk(Magic, 0, 2);
      this.rangeEncoder.SetPriority(8);
      int num = 0;
      // Flag bit 4 announces a comment and bit 3 a file name; the flags must agree with the fields
      // written below.
      if (AtomFeedWriter3.GetStringLength<string>(Label2, '͡', 797) > 0)
      {
        num |= 16;
      }
      if (AtomFeedWriter3.GetStringLength<string>(this.nameInfo.Key, '˩', 661) > 0)
      {
        num |= 8;
      }
      this.rangeEncoder.SetPriority(num);
      // A time of zero means none was set, so the current time is used.
      if (this.LastModifiedSeconds == 0)
      {
        System.DateTime datetime = OaepParameters.GetTimestamp(276, 348);
        this.SetModifiedTime(EpochMilliseconds.E(TimeAttributeValue.GetTicks(ref datetime, 681, 758)));
      }
      // The time is written as 32 bits, so only the low 32 bits of the seconds survive.
      this.EncodeRun((int) (this.LastModifiedSeconds & 4294967295L));
      // An extra-flags byte of 0, then operating system byte 255, which means unknown.
      this.rangeEncoder.SetPriority(0);
      this.rangeEncoder.SetPriority(255);
      if (AtomFeedWriter3.GetStringLength<string>(this.nameInfo.Key, 'ϛ', 935) > 0)
      {
        // The file name is encoded with the chosen charset, or UTF-8 when none is set, then
        // zero-terminated.
        object result = Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(this.nameInfo.Value) ? EncodingUtilities.EncodeUtf8(this.nameInfo.Key) : Asn1Codec.PemEncodingHelper.EncodeWithCharset(this.nameInfo.Key, this.nameInfo.Value);
        this.rangeEncoder.ReadChunk((byte[]) result, 0, ((object) result as byte[]).Length);
        this.rangeEncoder.SetPriority(0);
      }
      if (AtomFeedWriter3.GetStringLength<string>(Label2, 'r', 14) > 0)
      {
        System.Array result = Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(this.nameInfo.Value) ? EncodingUtilities.EncodeUtf8(Label2) : Asn1Codec.PemEncodingHelper.EncodeWithCharset(Label2, this.nameInfo.Value);
        this.rangeEncoder.ReadChunk((byte[]) result, 0, ((object) result as byte[]).Length);
        this.rangeEncoder.SetPriority(0);
      }
    }

    /// <summary>
		/// Writes the specified bytes into this output stream.
		/// </summary>
		/// <param name="buffer">
		/// data
		/// </param>
		/// <param name="offset">
		/// offset
		/// </param>
		/// <param name="count">
		/// length
		/// </param>
    public override void WriteRange(byte[] buffer, int offset, int count)
    {
      base.WriteRange(buffer, offset, count);
      // The CRC and count cover the uncompressed bytes handed in, matching what a reader checks
      // after decompressing.
      crc.i(buffer, offset, count);
      this.TotalBytes += count;
    }

		/// <summary>
		/// Writes the CRC-32 checksum and the number of bytes written.
		/// </summary>
    protected internal override void WriteFooter()
    {
      // Both values are written as 32 bits; the length is the total modulo 2^32.
      this.EncodeRun((int) (crc.W() & 4294967295L));
      this.EncodeRun((int) (this.TotalBytes & 4294967295L));
    }
  }
}
