/*
 * Base for HTTP/2 frames: keeps the header fields (payload length, type, flags, stream id) and the
 * payload, and writes or reads them. Subclasses build their own payload, set the type and then
 * call base.Serialize, which puts the header in front. On read they call base.Parse first and then
 * decode GetPayload. Type and stream id are kept in the Offset and Count fields of a
 * ByteArrayStream.Segment, not in fields of their own.
 */
using System;
using System.Security;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace Asn1Codec
{
#pragma warning disable 1591

  class Frame {
    public const int DataFrameType = 0;
    public const int HeadersFrameType = 1;
    public const int PriorityFrameType = 2;
    public const int RstStreamFrameType = 3;
    public const int SettingsFrameType = 4;
    public const int PushPromiseFrameType = 5;
    public const int PingFrameType = 6;
    public const int GoAwayFrameType = 7;
    public const int WindowUpdateFrameType = 8;
    public const int ContinuationFrameType = 9;
    public const int LastFrameType = 9;
    public const int WindowUpdateAlias = 8;
    public const int SettingsAlias = 4;
    public const int NoError = 0;
    public const int ProtocolError = 1;
    public const int InternalError = 2;
    public const int FlowControlError = 3;
    public const int SettingsTimeout = 4;
    public const int StreamClosed = 5;
    public const int FrameSizeError = 6;
    public const int RefusedStream = 7;
    public const int CancelError = 8;
    public const int CompressionError = 9;
    public const int ConnectError = 10;
    public const int EnhanceYourCalm = 11;
    public const int InadequateSecurity = 12;
    public const int Http11Required = 13;
    /// <summary>
    /// The client connection preface text that opens an HTTP/2 connection before any frame.
    /// </summary>
    public const string Preface = "PRI * HTTP/2.0\r\n\r\nSM\r\n\r\n";
    private int payloadLength;
    private int flags;
    private byte[] payload;
    public int GetPayloadLength() { return this.payloadLength; }
    public int GetFrameType() { return this.header.Offset; }
    public int GetFlags() { return this.flags; }
    public int GetStreamId() { return this.header.Count; }
    public byte[] GetPayload() { return this.payload; }
    public void SetFrameType(int frameType) { this.header.Offset = frameType; }
    public void SetFlags(int flags) { this.flags = flags; }
    public void SetStreamId(int streamId) { this.header.Count = streamId; }
    public void SetPayload(byte[] payload) { this.payload = payload; }
    private ByteArrayStream.Segment header;
    internal int padLength;
    internal ConfigContext stream;
    internal byte[] rawBuffer;
    internal int rawLength;
    internal ConfigContext ownerStream;

    /// <summary>
    /// Header order: a length slot written as 0, one type byte, one flags byte, the stream id, then
    /// the payload. WriteNumericCommand is called last with position 0 and the payload length,
    /// because the length is only known once the payload is in place.
    /// </summary>
    public virtual byte[] Serialize()  {
      PacketBuffer buffer = new PacketBuffer();
      buffer.yW(0);
      // Type and flags are cast to byte, so only their low 8 bits are written.
      buffer.yN((byte)this.header.Offset);
      buffer.yN((byte)this.flags);
      buffer.yk(this.header.Count);
      if (this.payload != null) buffer.j(this.payload);
      buffer.WriteNumericCommand(0, this.payload == null ? 0 : this.payload.Length);
      return buffer.V();
    }
    /// <summary>
    /// Reads the fields in the same order Serialize writes them and takes exactly payloadLength
    /// bytes as the payload. payloadLength keeps the value read, and subclasses use it for their
    /// padding checks.
    /// </summary>
    public virtual void Parse(byte[] data) {
      PacketBuffer buffer = new PacketBuffer(data);
      this.payloadLength = buffer.BA();
      this.header.Offset = buffer.GetSequence();
      this.flags = buffer.GetSequence();
      this.header.Count = buffer.BB();
      this.payload = buffer.yq(this.payloadLength);
    }
    /// <summary>
    /// A new frame has type 0, flags 0, stream 0 and a null payload, which Serialize writes as
    /// length 0.
    /// </summary>
    public Frame() {
      this.header = new ByteArrayStream.Segment();
      this.payloadLength = 0;
      this.header.Offset = 0;
      this.flags = 0;
      this.header.Count = 0;
      this.payload = null;
    }

    internal sealed class FrameCodingState {
      internal uint[] state;
      internal uint byteCount;
      internal uint bitCount;
      internal Boolean finished;
      internal uint[] hashWords;

      internal FrameCodingState() {}
    }
  }

#pragma warning restore 1591
}
