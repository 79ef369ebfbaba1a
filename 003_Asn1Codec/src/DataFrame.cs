/*
 * Builds and reads HTTP/2 DATA frames on top of Frame. Serialize puts an optional pad-length byte,
 * the data and that many zero bytes into the payload, then sets type 0 so Frame can add the
 * header. Parse lets Frame split off the header first. It then reads the pad length when flag 8 is
 * set and takes the remaining data bytes.
 */
using System;
using System.Security;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.IO;

namespace Asn1Codec
{
#pragma warning disable 1591

  sealed class DataFrame : Frame {
    public const int EndStreamFlag = 1;
    public const int PaddedFlag = 8;
    private byte[] data;

    public void SetPadLength(int n) { this.padLength = n; }
    public void SetData(byte[] n) { this.data = n; }
    /// <summary>
    /// Allocates a fresh array of w bytes and fills it through ArrayCopier.F from n starting at
    /// offset v.
    /// </summary>
    public void LoadData(byte[] n, int v, int w) {
      this.data = new byte[w];
      ArrayCopier.F(n, v, this.data, 0, w);
    }
    public int GetPadLength() { return this.padLength; }
    public new byte[] GetStreamId() { return this.data; }
    public Boolean HasPadding() { return (this.GetFlags() & 1) == 1; }
    public void SetEndStream() { this.SetFlags(this.GetFlags() | 1); }
    /// <summary>
    /// Flag 8 is set only when padLength is positive, so a pad length of zero sends no pad byte.
    /// For example, 3 data bytes with padLength 2 give the payload [2, d0, d1, d2, 0, 0].
    /// </summary>
    public override byte[] Serialize() {
      PacketBuffer buffer = new PacketBuffer();
      if (this.padLength > 0) {
        buffer.yN((byte)this.padLength);
        this.SetFlags(this.GetFlags() | 8);
      }
      buffer.j(this.data);
      if (this.padLength > 0) buffer.j(new byte[this.padLength]);
      this.SetFrameType(0);
      this.SetPayload(buffer.V());
      return base.Serialize() as byte[];
    }
    public override void Parse(byte[] n) {
      base.Parse(n);
      PacketBuffer buffer = new PacketBuffer(this.GetPayload());
      int length = this.GetPayloadLength();
      if ((this.GetFlags() & 8) == 8) {
        this.padLength = buffer.GetSequence();
        // The data length leaves out the pad-length byte and the trailing padding: a payload of 6
        // with pad 2 leaves 6 - 1 - 2 = 3 data bytes.
        length = length - 1 - this.padLength;
        // A pad length at least as large as the payload leaves no room for data and is rejected
        // with error code 1.
        if (this.GetPadLength() >= this.GetPayloadLength()) throw new PgpException(1, "PROTOCOL_ERROR: Receive Data Frame with PadLength "+this.GetPadLength()+" more than dataLen "+length+".");
      }
      // Only the computed data length is taken, so the trailing padding bytes are left unread.
      this.data = buffer.yq(length);
    }
    public DataFrame() {
      this.padLength = 0;
      this.data = null;
    }

    internal static void SetLastWriteTime<T0>(T0 info, System.DateTime time, int key, short salt) where T0 : System.IO.FileSystemInfo {
      info.LastWriteTime = time;
    }
  }

#pragma warning restore 1591
}
