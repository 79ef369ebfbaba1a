/*
 * Builds, encodes and incrementally parses WebSocket frames, and sends form variables and files as
 * a multipart/form-data request. WebSocketFrame keeps a mode in Offset, where 0 selects the
 * sentinel-delimited legacy framing and any other value the header-and-length framing, together
 * with a parse stage in Limit, a final flag in IsReady and a payload in Digest. Its sending
 * constructor splits a payload into a first frame plus continuation children, while Parse fills
 * the same fields stage by stage as bytes arrive and resumes where it stopped.
 * MultipartFormRequest collects text and file parts, builds the body through InnerRequest under a
 * busy flag guarded by a lock, and relays callback events to the owner when the owner is an
 * IStreamHandlerB.
 */
using System;
using System.Collections;
using System.Threading;

namespace Asn1Codec
{
  /// <summary>
  /// One frame plus, for a fragmented message, its continuation frames kept as children in
  /// state.children; the child list is only one level deep, because continuation frames never
  /// create children of their own.
  /// </summary>
  internal sealed class WebSocketFrame : ConnectionBase
  {
    /// <summary>
    /// Mirrors the 0x40 bit of the first header byte, set by Parse and written back by EncodeFrame.
    /// </summary>
    private bool reserved1;
    /// <summary>
    /// Mirrors the 0x10 bit of the first header byte.
    /// </summary>
    private bool reserved3;
    private int opcode;
    /// <summary>
    /// Four-byte key that each payload byte is XORed with, as key[index % 4]; it stays empty for
    /// unmasked frames.
    /// </summary>
    private byte[] maskKey;
    /// <summary>
    /// isSet mirrors header bit 0x20, isRequired is the mask bit, sequence is this frame's own
    /// payload length, and children holds continuation frames.
    /// </summary>
    private EdmxElement.ElementState state;

    /// <summary>
    /// Application close codes; Parse and ParseLegacy throw 4003, the same value as
    /// CloseCustomInvalidPacket, for malformed input.
    /// </summary>
    public const int CloseCustomRejected = 4000;
    public const int CloseCustomTimeout = 4001;
    public const int CloseCustomInvalidHandshake = 4002;
    public const int CloseCustomInvalidPacket = 4003;
    /// <summary>
    /// Opcode values occupy the low four bits of the first header byte.
    /// </summary>
    public const int OpcodeContinuation = 0x00;
    public const int OpcodeText = 0x01;
    public const int OpcodeBinary = 0x02;
    public const int OpcodeReserved3 = 0x03;
    public const int FlagNone = 0x00;
    public const int CodeReserved4 = 0x04;
    public const int WebSocketVersion13 = 0x0D;
    /// <summary>
    /// Offset equal to this value selects the legacy branches in Parse and EncodeFrame.
    /// </summary>
    public const int ReadStateNone = 0x00;
    public const int FlagOne = 0x01;
    public const int ReadStateLength = 0x02;
    public const int OpcodeClose = 0x08;
    public const int OpcodePing = 0x09;
    public const int OpcodePong = 0x0A;
    public const int WriteStateNone = 0x00;
    public const int FlagTextValue = 0x01;
    public const int FlagBinaryValue = 0x02;
    public const int SwitchingProtocolsStatus = 0x65;
    public const int HttpBadRequestStatus = 0x190;
    public const int HttpMethodNotAllowedStatus = 0x195;
    public const int NoStatus = -1;
    public const int NormalClosureCode = 0x3E8;
    public const int GoingAwayCode = 0x3E9;
    public const int ProtocolErrorCode = 0x3EA;
    public const int UnsupportedDataCode = 0x3EB;
    public const int NoStatusReceivedCode = 0x3ED;
    public const int AbnormalClosureCode = 0x3EE;
    public const int InvalidFramePayloadCode = 0x3EF;
    public const int PolicyViolationCode = 0x3F0;
    public const int MessageTooBigCode = 0x3F1;
    public const int MandatoryExtensionMissingCode = 0x3F2;
    public const int InternalServerErrorCode = 0x3F3;
    public const int TlsHandshakeErrorCode = 0x3F7;
    public const string HandshakeGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
    public const int DefaultBufferSize = 0x20000;
    /// <summary>
    /// Values of Limit, the parse stage; Parse moves through them in order and can stop and resume
    /// at any of them.
    /// </summary>
    private const int StateStart = 0x00;
    private const int StateLength = 0x01;
    private const int StateExtendedLength = 0x02;
    private const int StateMask = 0x03;
    private const int StatePayload = 0x04;
    private const int StateContinuation = 0x05;
    private const int StateDone = 0x06;

    /// <summary>
    /// Empty frame ready for Parse, with the mode set to 13, so the header-and-length framing is
    /// used unless SetMode changes it.
    /// </summary>
    public WebSocketFrame()
      : base()
    {
      this.state = new EdmxElement.ElementState();
      this.Limit = WebSocketFrame.StateStart;
      this.IsReady = false;
      this.reserved1 = false;
      this.state.isSet = false;
      this.reserved3 = false;
      this.opcode = 0;
      this.state.isRequired = false;
      this.state.sequence = 0;
      this.maskKey = ProtocolConstants.EmptyBytes;
      this.Digest = ProtocolConstants.EmptyBytes;
      this.state.children = new NamespaceList();
      this.Offset = WebSocketFrame.WebSocketVersion13;
    }

    /// <summary>
    /// Outgoing frame for data[offset .. offset+length); chunkSize at or below zero keeps the whole
    /// range in this one frame.
    /// </summary>
    public WebSocketFrame(int mode, int opcode, bool masked, byte[] data, int offset, int length, int chunkSize)
      : base()
    {
      this.state = new EdmxElement.ElementState();
      this.Limit = WebSocketFrame.StateStart;
      this.IsReady = false;
      this.reserved1 = false;
      this.state.isSet = false;
      this.reserved3 = false;
      this.opcode = 0;
      this.state.isRequired = false;
      this.state.sequence = 0;
      this.maskKey = ProtocolConstants.EmptyBytes;
      this.Digest = ProtocolConstants.EmptyBytes;
      this.state.children = new NamespaceList();
      this.Offset = WebSocketFrame.WebSocketVersion13;
      // The mode argument replaces the default of 13 set on the line above.
      this.Offset = mode;
      this.opcode = opcode;
      if (this.Offset == WebSocketFrame.ReadStateNone)
      {
        // Legacy mode copies the whole range and never fragments, masks or sets sequence.
        this.Digest = TextCodec3.CopySegment(data, offset, length);
      }
      else
      {
        int chunkLength = chunkSize > 0 ? ClampHelper.d(length, chunkSize, 'ə', 624) : length;
        this.Digest = TextCodec3.CopySegment(data, offset, chunkLength);
        // EncodeFrame writes sequence as the length field, so it must equal this frame's own
        // chunk, not the whole message.
        this.state.sequence = chunkLength;
        offset += chunkLength;
        length -= chunkLength;
        this.state.isRequired = masked;

        // A new random key is drawn per frame, children included, because each child runs this
        // constructor with the same masked flag.
        if (this.state.isRequired) this.maskKey = CryptoBridge.GenerateRandomBytes(4);

        // Children are built with OpcodeContinuation, so this check stops the recursion at one
        // level.
        if (this.opcode != WebSocketFrame.OpcodeContinuation)
        {
          // With nothing left after the first chunk, this frame is itself the final frame;
          // otherwise the final flag moves to the last child.
          this.IsReady = (length <= 0);
          WebSocketFrame lastFrame = null;
          while (length > 0)
          {
            chunkLength = chunkSize > 0 ? ClampHelper.d(length, chunkSize, 'ǚ', 499) : length;

            // Each child gets only its own chunk as length, so it ends up with no further
            // remainder to split.
            lastFrame = new WebSocketFrame(this.Offset, WebSocketFrame.OpcodeContinuation, this.state.isRequired, data, offset, chunkLength, chunkSize);
            DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(this.state.children, lastFrame, 'ί', 959);

            offset += chunkLength;
            length -= chunkLength;
          }
          if (lastFrame != null) lastFrame.IsReady = true;
        }
      }
    }

    /// <summary>
    /// Returns the frame to its pre-parse state for reuse; the mode in Offset is kept.
    /// </summary>
    public void Reset()
    {
      this.Limit = WebSocketFrame.StateStart;
      this.IsReady = false;
      this.reserved1 = false;
      this.state.isSet = false;
      this.reserved3 = false;
      this.opcode = 0;
      this.state.isRequired = false;
      this.state.sequence = 0;
      this.maskKey = ProtocolConstants.EmptyBytes;
      this.Digest = ProtocolConstants.EmptyBytes;
      HashWriter.ClearArrayList<System.Collections.ArrayList>(this.state.children, 902, 997);
    }

    /// <summary>
    /// Empties this payload, then walks only down the last child, leaving earlier children's
    /// payloads in place.
    /// </summary>
    public void ClearPayloadChain()
    {
      this.Digest = ProtocolConstants.EmptyBytes;

      if (GetChildCount() > 0)
      {
        GetChild(GetChildCount() - 1).ClearPayloadChain();
      }
    }

    public void SetFinal(bool isFinal)
    {
      this.IsReady = isFinal;
    }

    /// <summary>
    /// True once parsing finished; while waiting in the continuation stage it is true if this frame
    /// holds payload bytes or, when empty, if the last child reports true.
    /// </summary>
    public bool GetTag()
    {
      bool hasData;

      if (this.IsComplete())
      {
        hasData = true;
      }
      else if (this.Limit == WebSocketFrame.StateContinuation)
      {
        if (this.Digest != null && (this.Digest.Length > 0))
        {
          hasData = true;
        }
        else
        {
          if (GetChildCount() > 0)
          {
            hasData = GetChild(GetChildCount() - 1).GetTag();
          }
          else
          {
            hasData = false;
          }

        }
      }
      else
      {
        hasData = false;
      }

      return hasData;
    }

    public bool IsComplete()
    {
      bool complete = Limit == WebSocketFrame.StateDone;

      return complete;
    }

    /// <summary>
    /// Passes the whole message from ToBytes through TrimNulTerminator and returns the result as a
    /// string, which is null if that result is not a string.
    /// </summary>
    public string GetOsMajor()
    {
      return TextCodec3.TrimNulTerminator(this.ToBytes()) as string;
    }

    public int GetOpcode()
    {
      int result = this.opcode;

      return result;
    }

    public int GetChildCount()
    {
      int count = this.state.children.ItemCount();

      return count;
    }

    public WebSocketFrame GetChild(int index)
    {
      return (WebSocketFrame)this.state.children.GetItemAt(index);
    }

    public void SetMode(int mode)
    {
      Offset = mode;
    }

    /// <summary>
    /// Passes this frame's payload and then each child's ToBytes result, in child order, to one
    /// ByteBuffer3, so a fragmented message comes back as one byte array.
    /// </summary>
    public byte[] ToBytes()
    {
      ByteBuffer3 buffer = new ByteBuffer3();
      buffer.K(this.Digest);
      for (int index = 0; index < state.children.ItemCount(); index++)
      {
        buffer.K(((WebSocketFrame)state.children.GetItemAt(index)).ToBytes());
      }
      byte[] result = (byte[])buffer.r();

      return result;
    }

    /// <summary>
    /// Uses this payload plus only the last child's bytes, not all children as ToBytes does.
    /// </summary>
    public byte[] ToBytesShallow()
    {
      ByteBuffer3 buffer = new ByteBuffer3();
      buffer.K(this.Digest);
      if (this.GetChildCount() > 0)
      {
        buffer.K(this.GetChild((this.GetChildCount() - 1)).ToBytes());
      }
      return (byte[])buffer.r();
    }

    /// <summary>
    /// Close frames become two bytes, 0xFF followed by 0x00 since new arrays are zeroed; other
    /// frames become 0x00, the payload, then 0xFF.
    /// </summary>
    private byte[] EncodeLegacyFrame()
    {
      byte[] result;
      if (this.opcode == WebSocketFrame.OpcodeClose)
      {
        result = new byte[2];
        result[0] = 0xFF;
      }
      else
      {
        ByteBuffer3 buffer = new ByteBuffer3();
        buffer.u(0x00);
        buffer.K(this.Digest);
        buffer.u(0xFF);
        result = (byte[])buffer.r();
      }
      return result;
    }

    /// <summary>
    /// Encodes only this frame; continuation children are not included and must be encoded one by
    /// one through GetChild.
    /// </summary>
    public byte[] EncodeFrame()
    {
      byte[] result;
      if (this.Offset == WebSocketFrame.ReadStateNone)
      {
        result = this.EncodeLegacyFrame();
      }
      else
      {
        ByteBuffer3 buffer = new ByteBuffer3();

        // First byte: final 0x80, the three reserved bits 0x40, 0x20 and 0x10, and the opcode in
        // the low nibble.
        byte header = 0x00;
        if (this.IsReady)
          header |= 0x80;
        if (this.reserved1)
          header |= 0x40;
        if (this.state.isSet)
          header |= 0x20;
        if (this.reserved3)
          header |= 0x10;
        header |= (byte)(this.opcode & 0x0F);

        buffer.u(header);

        // Second byte: mask bit 0x80 plus a 7-bit length or an escape value.
        header = 0x00;

        byte[] lengthBytes = null;

        if (this.state.isRequired)
          header |= 0x80;

        // Length 70000 gives 0x7F and eight length bytes, 300 gives 0x7E and two length bytes, and
        // 100 fits directly in the second byte.
        if (this.state.sequence > 65535L)
        {
          header |= 0x7F;
          lengthBytes = new byte[8];
          WriteBigEndian(this.state.sequence, lengthBytes, 0, 8);
        }
        else if (this.state.sequence >= 126L)
        {
          header |= 0x7E;
          lengthBytes = new byte[2];
          WriteBigEndian(this.state.sequence, lengthBytes, 0, 2);
        }
        else
        {
          header |= (byte)(this.state.sequence & 0x7F);
        }

        buffer.u(header);

        if (lengthBytes != null)
          buffer.K(lengthBytes);

        // The payload is XORed in place, so after this call Digest holds masked bytes, and a
        // second call would XOR it again.
        if (this.state.isRequired)
        {
          buffer.K(maskKey);
          for (int index = 0; index < this.Digest.Length; index++)
          {
            this.Digest[index] = (byte)(this.Digest[index] ^ maskKey[index % 4]);
          }
        }
        buffer.K(this.Digest);
        result = (byte[])buffer.r();
      }
      return result;
    }

    /// <summary>
    /// Parses legacy framing from offset and returns the new offset; on short input it returns
    /// early with Limit set so the next call resumes.
    /// </summary>
    private int ParseLegacy(byte[] data, int offset)
    {
      byte value;

      if (this.Limit == WebSocketFrame.StateStart)
      {
        if (data.Length - offset < 1)
        {
          return offset;
        }

        value = data[offset++];
        // A lead byte of 0x00 starts a text frame ending in 0xFF; a lead byte of 0xFF starts a
        // length-prefixed frame; any other value throws.
        this.IsReady = !IsBitSet(value, 7);
        if ((this.IsReady && value != 0x00) || (!this.IsReady && value != 0xFF))
        {
          throw new PgpException(4003, "Invalid data packet.");
        }

        this.opcode = WebSocketFrame.OpcodeText;

        this.state.isRequired = false;

        this.Limit = this.IsReady ? WebSocketFrame.StatePayload : WebSocketFrame.StateExtendedLength;
      }

      if (this.Limit == WebSocketFrame.StateExtendedLength)
      {
        if (data.Length - offset < 1)
        {
          return offset;
        }

        // Length bytes are base-128 digits with the high bit meaning more follow: 0x81 0x05 gives
        // 1*128 + 5 = 133.
        value = data[offset++];
        this.state.sequence = 0;
        if (value != 0x00)
        {
          int position = offset;
          do
          {
            this.state.sequence = state.sequence * 128 + (value & 0x7F);
            // Checked after each digit so a long run of digits cannot grow sequence past int
            // range.
            if (this.state.sequence > int.MaxValue)
            {
              throw new PgpException(4003, "Invalid data packet.");
            }
            if (!IsBitSet(value, 7))
            {
              break;
            }

            // If the length digits run past the buffer, the offset of the first digit is returned,
            // so the next call rereads the digits from the start. State is already
            // StateExtendedLength, so the lead byte is not read again.
            if (position >= data.Length)
            {
              return offset - 1;
            }
            value = data[position++];
          } while (true);
          offset = position;
        }

        this.Limit = WebSocketFrame.StatePayload;
      }

      if (this.Limit == WebSocketFrame.StatePayload)
      {
        // Length-prefixed payloads wait until all sequence bytes are present before copying.
        if (state.sequence > 0)
        {
          if (data.Length - offset < state.sequence)
          {
            return offset;
          }
          this.Digest = TextCodec3.CopySegment(data, offset, (int)this.state.sequence);
          offset += (int)this.state.sequence;
          this.Limit = WebSocketFrame.StateDone;
        }
        else
        {
          // Sentinel scan: Digest is fed back in first, so bytes from earlier calls are kept and
          // the payload can span several buffers.
          ByteBuffer3 buffer = new ByteBuffer3();
          buffer.K(this.Digest);

          while (offset < data.Length && this.Limit == WebSocketFrame.StatePayload)
          {
            if ((data[offset] & 0xFF) != 0xFF)
            {
              buffer.u(data[offset]);
            }
            else
            {
              this.Limit = WebSocketFrame.StateDone;
            }

            offset++;
          }
          this.Digest = (byte[])buffer.r();

          // sequence is set to the collected length only after the 0xFF sentinel has been seen.
          if (this.Limit == WebSocketFrame.StateDone)
            this.state.sequence = buffer.j();
        }
      }
      return offset;
    }

    /// <summary>
    /// Incremental parser: returns the offset reached; when bytes run out it returns early, and the
    /// stage in Limit lets the next call continue with more data.
    /// </summary>
    public int Parse(byte[] data, int offset)
    {
      byte value;
      // Null or empty input returns 0, not the offset passed in.
      if (data == null || data.Length <= 0)
        return 0;

      if (this.Offset == WebSocketFrame.ReadStateNone)
      {
        return this.ParseLegacy(data, offset);
      }

      if (this.Limit == WebSocketFrame.StateStart)
      {
        if (data.Length - offset < 1)
        {
          return offset;
        }

        // First header byte fills the final flag, the three reserved flags and the opcode.
        value = data[offset++];
        this.IsReady = IsBitSet(value, 7);
        this.reserved1 = IsBitSet(value, 6);
        this.state.isSet = IsBitSet(value, 5);

        this.reserved3 = IsBitSet(value, 4);
        this.opcode = value & 0x0F;
        this.Limit = WebSocketFrame.StateLength;
      }

      if (this.Limit == WebSocketFrame.StateLength)
      {
        if (data.Length - offset < 1)
        {
          return offset;
        }

        // Second header byte gives the mask bit and a 7-bit length, where 126 or 127 mean an
        // extended length follows.
        value = data[offset++];
        this.state.isRequired = IsBitSet(value, 7);

        this.state.sequence = value & 0x7F;

        this.Limit = WebSocketFrame.StateExtendedLength;
      }

      if (this.Limit == WebSocketFrame.StateExtendedLength)
      {
        if (state.sequence >= 126L)
        {
          // 126 reads two length bytes and 127 reads eight; nothing is consumed until all of them
          // are present.
          int lengthSize = state.sequence >= 127L ? 8 : 2;
          if (data.Length - offset < lengthSize)
          {
            return offset;
          }

          this.state.sequence = ReadBigEndian(data, offset, lengthSize);
          // Negative or above-int values throw, because the payload is later copied using an int
          // length.
          if (this.state.sequence < 0 || this.state.sequence > int.MaxValue)
          {
            throw new PgpException(4003, "Invalid data packet.");
          }

          offset += lengthSize;
        }

        if (state.isRequired)
        {
          this.Limit = WebSocketFrame.StateMask;
        }
        else
        {
          this.Limit = WebSocketFrame.StatePayload;
        }
      }


      if (this.Limit == WebSocketFrame.StateMask)
      {
        if (data.Length - offset < 4)
        {
          return offset;
        }

        // The four key bytes are copied only when all four are available.
        this.maskKey = TextCodec3.CopySegment(data, offset, 4);
        offset += 4;
        this.Limit = WebSocketFrame.StatePayload;
      }

      if (this.Limit == WebSocketFrame.StatePayload)
      {
        // The payload is taken in one piece once all sequence bytes are present, so a partial
        // payload consumes nothing.
        if (data.Length - offset < state.sequence)
        {
          return offset;
        }

        this.Digest = TextCodec3.CopySegment(data, offset, (int)this.state.sequence);
        offset += (int)this.state.sequence;

        if (this.state.isRequired)
        {
          for (int index = 0; index < this.Digest.Length; index++)
          {
            this.Digest[index] = (byte)(this.Digest[index] ^ maskKey[index % 4]);
          }
        }

        // A final frame or a continuation frame ends here; a non-final data frame goes on to
        // collect continuation frames as children.
        if (this.IsReady || this.opcode == WebSocketFrame.OpcodeContinuation)
        {
          this.Limit = WebSocketFrame.StateDone;
        }
        else
        {
          this.Limit = WebSocketFrame.StateContinuation;
        }
      }

      if (this.Limit == WebSocketFrame.StateContinuation)
      {
        WebSocketFrame child = null;

        // A new child starts when there is none or the last one is complete, so a child
        // interrupted by short input is resumed.
        if (state.children.ItemCount() <= 0)
        {
          child = new WebSocketFrame();
          DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(state.children, child, 'Ǥ', 500);
        }
        else
        {
          child = (WebSocketFrame)state.children.GetItemAt(state.children.ItemCount() - 1);
          if (child.IsComplete())
          {
            child = new WebSocketFrame();
            DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(state.children, child, '\u0090', 128);
          }
        }

        offset = child.Parse(data, offset);

        // The message is done only when a final continuation frame completes; a complete but
        // non-final child leaves this frame waiting for the next call.
        if (child.IsComplete() && child.IsReady)
        {
          this.Limit = WebSocketFrame.StateDone;
        }
        else
        {
          return offset;
        }
      }
      return offset;
    }

    /// <summary>
    /// Unknown codes give an empty string.
    /// </summary>
    public static string GetStatusText(int code)
    {
      switch (code)
      {
        case 0x3E8: return "Normal Closure";
        case 0x3E9: return "Going Away";
        case 0x3EA: return "Protocol Error";
        case 0x3EB: return "Unsupported Data";
        case 0x3ED: return "No Status Received";
        case 0x3EE: return "Abnormal Closure";
        case 0x3EF: return "Invalid Frame Payload Data";
        case 0x3F0: return "Policy Violation";
        case 0x3F1: return "Message Too Big";
        case 0x3F2: return "Mandatory Extension Missing";
        case 0x3F3: return "Internal Server Error";
        case 0x3F7: return "TLS Handshake Error";
        default: return "";
      }
    }

    /// <summary>
    /// Close frame whose payload is the two-byte status code followed by the UTF-8 reason;
    /// chunkSize -1 keeps it in one frame.
    /// </summary>
    public static WebSocketFrame CreateFrame(int mode, int statusCode, string reason, bool masked)
    {
      ByteBuffer3 buffer = new ByteBuffer3();
      byte[] codeBytes = new byte[2];
      WriteBigEndian((long)statusCode, codeBytes, 0, codeBytes.Length);
      buffer.K(codeBytes);
      buffer.K(TextCodec3.EncodeUtf8Bytes(reason));
      return new WebSocketFrame(mode, 0x08, masked, (byte[])buffer.r(), 0, buffer.j(), -1);
    }

    public static void WriteBigEndian(long value, byte[] data, int offset, int length)
    {
      TextCodec3.WriteLittleEndian(value, data, offset, length);
    }

    public static long ReadBigEndian(byte[] data, int offset, int length)
    {
      long value = TextCodec3.ReadLittleEndianUnsigned(data, offset, length);

      return value;
    }

    /// <summary>
    /// Tests one bit, counting from 0 at the low end: IsBitSet(0x81, 7) and IsBitSet(0x81, 0) are
    /// true, and IsBitSet(0x81, 6) is false.
    /// </summary>
    private static bool IsBitSet(byte value, int bit)
    {
      bool isSet = !((value & (1 << bit)) == 0);

      return isSet;
    }

    /// <summary>
    /// Decodes the range to text, re-encodes that text as UTF-8 and passes both byte runs over
    /// length bytes to ByteBuffer3.Q, whose result is returned.
    /// </summary>
    public static bool BytesEqual(byte[] data, int offset, int length)
    {
      byte[] encoded = TextCodec3.EncodeUtf8Bytes(TextCodec3.DecodeUnicodeRange(data, offset, length));
      bool equal = ByteBuffer3.Q(data, offset, encoded, 0, length);

      return equal;
    }
  }

  /// <summary>
  ///  Sends form variables and files as a multipart/form-data request.
  /// </summary>
  internal sealed class MultipartFormRequest : AtomFeedBase
  {
    /// <summary>
    /// 0x214 is 532, the code RunAction throws when an action is already running.
    /// </summary>
    public const int BusyErrorCode = 0x214;

    /// <summary>
    /// Values of currentAction and of the argument to BeginAction; ActionNone doubles as both
    /// "idle" and "abort".
    /// </summary>
    private const int ActionNone = 0x00;
    internal const int ModeSend = 0x01;
    private const int ActionClear = 0x02;

    private int currentAction;
    /// <summary>
    /// File parts, as FormDataPart items; slots may hold null until EnsureFileField fills them.
    /// </summary>
    private NamespaceList fileFields;
    protected internal IBodyCodec InnerRequest;

    /// <summary>
    /// Header holds the form variables as TextPart items, and Trailer is the owner's handler that
    /// the Forward methods relay to.
    /// </summary>
    private DeflateWrapper.ResourcePair formState;

    public MultipartFormRequest(object owner, object config)
      : base(owner, config)
    {
      currentAction = ActionNone;
      fileFields = new NamespaceList();
      formState.Header = new NamespaceList();

      // Trailer stays unset when the owner is not an IStreamHandlerB, and every Forward method
      // then relays nothing.
      if (owner is IStreamHandlerB)
      {
        formState.Trailer = (IStreamHandlerB)owner;
      }

      this.InnerRequest = new IBodyCodec(null, config);
      this.InnerRequest.qc(false);
      this.InnerRequest.W(-1);

    }

    public override void Dispose(bool disposing)
    {
      if (InnerRequest != null)
      {
        InnerRequest.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Handles two entries itself and passes the rest to the base class; for
    /// "FileVarContentTransferEncoding" the branch on entry.t() either returns the file field's
    /// value or stores entry.W() and returns an empty string.
    /// </summary>
    protected internal override string GetHeaderValue(ConfigEntry2 entry)
    {
      if (entry.X("DontFoldHeaders"))
      {
        return InnerRequest.Dp(entry);
      }
      else if (entry.X("FileVarContentTransferEncoding"))
      {
        // An index out of range throws 202 through EnsureFileField inside GetFileField.
        int index = entry.r();
        if (entry.t())
        {
          return GetFileField(index).GetNetVersion();
        }
        else
        {
          GetFileField(index).SetName3(entry.W());
          return "";
        }
      }

      return base.GetHeaderValue(entry);
    }

    /// <summary>
    ///  Adds a file variable.
    /// </summary>
    public void AddFileField(string name, string value)
    {
      DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(fileFields, new FormDataPart(name, value, (BufferedStreamBase)null, (byte[])null), 'Ș', 520);
    }

    /// <summary>
    ///  Adds a form variable.
    /// </summary>
    /// <param name="name">Variable name.</param>
    /// <param name="value">Variable value.</param>
    public void AddFormField(string name, string value)
    {
      DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(formState.Header, new TextPart(name, value), 'ǲ', 482);
    }

    public void Abort()
    {
      BeginAction(ActionNone);
    }

    public override void CompleteRequest()
    {
      BeginAction(ActionClear);
    }

    public void Send()
    {
      BeginAction(ModeSend);
    }

    public void SendString(string text)
    {
      Wh(text);
      BeginAction(ModeSend);
    }

    /// <summary>
    ///  Gets the form variable at the given index position in the collection.
    /// </summary>
    /// <param name="index">Index into collection.</param>
    public TextPart GetFormField(int index)
    {
      EnsureFormField(index);

      return ((TextPart)formState.Header.GetItem(index));
    }

    /// <summary>
    /// Throws 202 for an index outside 0 .. count-1, and fills a null slot with an empty TextPart
    /// so GetFormField never returns null.
    /// </summary>
    internal void EnsureFormField(int index)
    {
      if ((index < 0) || (index >= formState.Header.ItemCount()))
      {
        throw new PgpException(202, "Invalid FormVarIndex.");
      }

      if (formState.Header.GetItem(index) == null)
      {
        formState.Header.SetItem(new TextPart(), index);
      }
    }

    public NamespaceList GetFormFields()
    {
      return formState.Header as NamespaceList;
    }

    /// <summary>
    ///  The number of records in the FormVars collection.
    /// </summary>
    public int FormFieldCount()
    {
      int count = formState.Header.ItemCount();

      return count;
    }

    /// <summary>
    /// Negative counts throw; this is only called with 0 here, to clear the list.
    /// </summary>
    private void SetFormFieldCount(int count)
    {
      if (count < 0)
      {
        throw new PgpException(202, "Invalid FormVarCount.");
      }

      this.formState.Header.TruncateTo(count);
    }

    public void AppendFormField(TextPart field)
    {
      DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(this.formState.Header, field, '̱', 801);
    }

    public void RemoveFormField(int index)
    {
      this.formState.Header.RemoveAtIndex(index);
    }

    public FormDataPart GetFileField(int index)
    {
      EnsureFileField(index);

      return ((FormDataPart)fileFields.GetItem(index));
    }

    /// <summary>
    /// Same rule as EnsureFormField for file parts: range check first, then a null slot gets an
    /// empty FormDataPart.
    /// </summary>
    internal void EnsureFileField(int index)
    {
      if ((index < 0) || (index >= fileFields.ItemCount()))
      {
        throw new PgpException(202, "Invalid FileVarIndex.");
      }

      if (fileFields.GetItem(index) == null)
      {
        fileFields.SetItem(new FormDataPart(), index);
      }
    }

    public NamespaceList GetFileFields()
    {
      return fileFields as NamespaceList;
    }

    public int FileFieldCount()
    {
      int count = fileFields.ItemCount();

      return count;
    }

    /// <summary>
    /// Growing pads the list with empty FormDataPart items, then TruncateTo cuts it to count when
    /// it is longer.
    /// </summary>
    private void SetFileFieldCount(int count)
    {
      int index;
      if (count < 0)
      {
        throw new PgpException(202, "Invalid FileVarCount.");
      }

      if (count > fileFields.ItemCount())
      {
        index = fileFields.ItemCount();
        while (index < count)
        {
          DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(fileFields, new FormDataPart(), 'G', 87);
          index++;
        }
      }
      fileFields.TruncateTo(count);
    }

    public void AppendFileField(FormDataPart field)
    {
      DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(fileFields, field, '˷', 743);
    }

    public void RemoveFileField(int index)
    {
      fileFields.RemoveAtIndex(index);
    }

    /// <summary>
    ///  The action currently being performed.
    /// </summary>
    public int GetCurrentAction()
    {
      int action = currentAction;

      return action;
    }

    public void BeginAction(int action)
    {
      RunAction(action);
    }
    public override void StartTextPart(string text)
    {
      Wh(text);
      WL(1);
    }
    public override void StartFilePart(string text)
    {
      Wh(text);
      WL(3);
    }
    public override void StartBinaryPart(string text)
    {
      Wh(text);
      WL(2);
    }
    public override void StartDataPart(string text)
    {
      Wh(text);
      WL(6);
    }

    /// <summary>
    /// Abort runs without the lock; other actions mark the request busy under the lock, do the work
    /// outside it, then clear the busy state under the lock again.
    /// </summary>
    private void RunAction(int action)
    {
      object lockObject;
      ByteEncoder tempFile = null;

      if (action == ActionNone)
      {
        DJ();
        return;
      }

      // Enters the lock on aqf; the matching exits are ExitLock just below and, for the second
      // entry in the finally block, Monitor.Exit.
      HmacMd5.ReleaseResources<object>(lockObject = aqf, 77, 'k');

      try {

          // A second caller arriving while an action is in progress is rejected here instead of
          // waiting.
          if (currentAction != ActionNone)
          {
            throw new PgpException(532, "Busy performing current action.");
          }

          xo();
          this.currentAction = action;
      } finally {
          TimedLockHelper.ExitLock<object>(lockObject, 542, 'Ȑ');
      }

      try
      {
        switch (action)
        {
          case ActionClear:
          {
            // A count of 0 removes all form fields and all file fields.
            SetFormFieldCount(0);
            SetFileFieldCount(0);

            WL(4);
            break;
          }
          case ModeSend:
          {
            // Each form field and file field is prepared and added to InnerRequest's part list
            // before the body is built.
            int formCount = 0;
            int fileCount = 0;
            int index = 0;

            InnerRequest.qK(5);

            formCount = FormFieldCount();
            fileCount = FileFieldCount();

            System.Collections.ArrayList parts = InnerRequest.aq();

            for (index = 0; index < formCount; index++)
            {
              // GetFormField fills any null slot, so every index up to the count yields a part.
              TextPart field = GetFormField(index);
              field.SetData(TextCodec3.EncodeDefault(field.GetContentType()));

              if (field.NeedsEncoding())
              {
                field.SetRawValue("");
              }

              field.SetEncodingIndex(0);
              field.SetTransferEncoding("");

              DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>((NamespaceList)parts, field, '\0', 16);
            }

            for (index = 0; index < fileCount; index++)
            {
              FormDataPart file = GetFileField(index);

              // Files without a content type are sent as application/octet-stream.
              if (StringLengthHelper.LengthOf<string>(file.GetContentType(), 382, 349) == 0)
              {
                file.SetContentType("application/octet-stream");
              }

              // An empty value from GetNetVersion gives encoding index 4 and no transfer encoding;
              // otherwise that value becomes the transfer encoding.
              if (StringLengthHelper.LengthOf<string>(file.GetNetVersion(), 741, 710) == 0)
              {
                file.SetEncodingIndex(0x04);
                file.SetTransferEncoding("");
              }
              else
              {
                file.SetTransferEncoding(file.GetNetVersion());
              }


              DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>((NamespaceList)parts, file, '_', 79);
            }

            // With no parts, no temporary file is made and the content type is left as it was.
            if ((formCount + fileCount) > 0)
            {
              tempFile = ByteEncoder.m("ipw", "tmp");
              InnerRequest.u(TextCodec3.EncodeDefault(tempFile.t()));
              InnerRequest.qK(3);

              // The boundary from InnerRequest.aJ() is quoted inside the content type so it
              // matches the body built by InnerRequest.
              Wy("multipart/form-data; boundary=\"" + this.InnerRequest.aJ() + "\"");

              r(tempFile.t());
            }

            WL(2);
            break;
          }
        }
      }
      finally
      {
        // Runs even if the send failed; a failure in tempFile.V() is reported through Y as error
        // 304 instead of thrown.
        if (tempFile != null)
        {
          try
          {
            tempFile.V();
          }
          catch (Exception)
          {
            Y(new PgpException(304, ("Could not delete temporary file \"" + tempFile.d() + "\".")));
          }
        }
  
        HmacMd5.ReleaseResources<object>(lockObject = aqf, 609, 'ɇ');
  
        try
        {
          try
          {
            if (this.aqc != null)
            {
              // When aqc.r() is 201, a PgpException from O(false, false) is swallowed so cleanup
              // still reaches the busy reset.
              if (this.aqc.r() == 201)
              {
                try
                {
                  this.O(false, false);
                }
                catch (PgpException)
                {
                }
              }
              base.IsFlagSet();
            }
          }
          finally
          {
            // The busy flag clears in a finally block, so a failed action never leaves the request
            // stuck at 532.
            currentAction = ActionNone;
            YV();
          }
        }
        finally
        {
          // Releases the second lock entry taken at the start of this finally block.
          System.Threading.Monitor.Exit(lockObject);
        }
      }
    }

    /// <summary>
    /// Each Forward method relays a callback to Trailer only when the owner supplied one.
    /// </summary>
    public override void ForwardStatus(int code, string text)
    {
      if (formState.Trailer != null)
        formState.Trailer.r(code, text);
    }
    public override void ForwardHeader(string name, int code, string value, string extra)
    {
      if (formState.Trailer != null)
        formState.Trailer.F(name, code, value);
    }
    public override void ForwardFlags(string name, bool[] flags)
    {

      if (formState.Trailer != null)
        formState.Trailer.j(name, flags);
    }
    public override void ForwardIndexedText(int code, string text)
    {
      base.ForwardIndexedText(code, text);

      if (formState.Trailer != null)
        formState.Trailer.O(code, text);
    }
    public override void ForwardIndexedValue(int code, string text)
    {
      if (formState.Trailer != null)
        formState.Trailer.W(code, text);
    }
    /// <summary>
    /// Forwarded only while aqc is null.
    /// </summary>
    public override void ForwardPair(string name, string value)
    {

      if (formState.Trailer != null && this.aqc == null)
        formState.Trailer.t(name, value);
    }
    public override void ForwardFileDetails(string first, string second, string third, string fourth, string fifth, bool flag)
    {
      if (formState.Trailer != null && this.aqc == null)
        formState.Trailer.m(first, second, third, fourth, fifth, flag);
    }
    /// <summary>
    /// Index 0 goes to Trailer.J(0) and any other index to Trailer.A(index).
    /// </summary>
    public override void ForwardCode(int index)
    {

      if (formState.Trailer != null)
      {
        if (index == 0)
          formState.Trailer.J(0);
        else
          formState.Trailer.A(index);
      }
    }
    public override void ForwardBinaryChunk(int index, long count, byte[] data)
    {
      if (formState.Trailer != null)
      {
        // The size comes from aud[index].Q(count); index 0 passes only that size to J, other
        // indexes pass all values to O.
        int size = aud[index].Q(count);

        if (index == 0)
          formState.Trailer.J(size);
        else
          formState.Trailer.O(index, count, size, data);
      }
    }

    public override void ForwardCount(int index)
    {
      if (formState.Trailer != null)
      {
        // Index 0 passes the fixed value 100 to Trailer.J, and any other index goes to Trailer.I.
        if (index == 0)
          formState.Trailer.J(100);
        else
          formState.Trailer.I(index);
      }
    }
    public override void ForwardTriple(int code, string first, string second)
    {
      if (formState.Trailer != null)
        formState.Trailer.h(code, first, second);
    }
    public override void ForwardMixed(string first, int code, string second)
    {
      if (formState.Trailer != null)
        formState.Trailer.b(first, code, second);
    }
  }
}
