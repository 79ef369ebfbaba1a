using System.Collections;

namespace Asn1Codec {
  internal sealed partial class WebSocketFrame : KeyBase {
    public const int ErrorCodeFirst = 4000;
    public const int ErrorCodeSecond = 4001;
    public const int ErrorCodeThird = 4002;
    public const int ErrorCodeFourth = 4003;
    public const int ReservedZero = 0;
    public const int ReservedOne = 1;
    public const int ReservedTwo = 2;
    public const int ReservedThree = 3;
    public const int ZeroFlag = 0;
    public const int FourValue = 4;
    public const int ThirteenValue = 13;
    public const int OpcodeContinuation = 0;
    public const int OpcodeText = 1;
    public const int OpcodeBinary = 2;
    public const int OpcodeClose = 8;
    public const int OpcodePing = 9;
    public const int OpcodePong = 10;
    public const int ControlZero = 0;
    public const int ControlOne = 1;
    public const int ControlTwo = 2;
    public const int ErrorCodeOneHundredOne = 101;
    public const int BadRequestCode = 400;
    public const int ErrorCodeFourOhFive = 405;
    public const int NoStatusValue = -1;
    public const int CloseNormal = 1000;
    public const int CloseGoingAway = 1001;
    public const int CloseProtocolError = 1002;
    public const int CloseUnsupportedData = 1003;
    public const int CloseNoStatus = 1005;
    public const int CloseAbnormal = 1006;
    public const int CloseInvalidPayload = 1007;
    public const int ClosePolicyViolation = 1008;
    public const int CloseMessageTooBig = 1009;
    public const int CloseMissingExtension = 1010;
    public const int CloseInternalError = 1011;
    public const int CloseTlsHandshake = 1015;
    public const string WebSocketAcceptGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
    public const int MaxBufferSize = 131072;
#region Private Fields

    private const int StateHeader = 0;
    private const int StateLength = 1;
    private const int StateExtendedLength = 2;
    private const int StateMaskingKey = 3;
    private const int StatePayload = 4;
    private const int StateFragments = 5;
    private const int StateDone = 6;

    private int m_state;
    private bool m_fin;
    private bool m_rsv1;
    private bool m_rsv2;
    private bool m_rsv3;
    private bool m_mask;
    private long m_payloadLength;
    private byte[] m_payload;
#endregion
#region Constructors
    public WebSocketFrame() {
      m_state = StateHeader;
      m_fin = false;
      m_rsv1 = false;
      m_rsv2 = false;
      m_rsv3 = false;
      base.OV = 0;
      m_mask = false;
      m_payloadLength = 0;
      base.P = Defaults.gfk;
      m_payload = Defaults.gfk;
      base.y = new EntryList();
      Ob = ThirteenValue;
    }

    public WebSocketFrame(int version, int opcode, bool mask, byte[] data, int offset, int count, int fragmentSize) : this() {
      Ob = version;
      base.OV = opcode;
      if (Ob == 0) {
        m_payload = BufferHelper.F(data, offset, count);
        return;
      }
      int size = fragmentSize > 0 ? MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(count, fragmentSize, 832, '\u037C') : count;
      m_payload = BufferHelper.F(data, offset, size);
      m_payloadLength = size;
      offset += size;
      count -= size;
      m_mask = mask;
      if (m_mask) {
        base.P = CryptoHelper.GenerateRandomBytes(4);
      }
      if (base.OV != 0) {
        m_fin = count <= 0;
        WebSocketFrame fragment = null;
        while (count > 0) {
          size = fragmentSize > 0 ? MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(count, fragmentSize, 867, '\u035F') : count;
          fragment = new WebSocketFrame(Ob, 0, m_mask, data, offset, size, fragmentSize);
          EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(base.y, fragment, 532, '\u0202');
          offset += size;
          count -= size;
        }
        if (fragment != null) {
          fragment.m_fin = true;
        }
      }
    }
#endregion
#region Public Methods

    public void Reset() {
      m_state = StateHeader;
      m_fin = false;
      m_rsv1 = false;
      m_rsv2 = false;
      m_rsv3 = false;
      base.OV = 0;
      m_mask = false;
      m_payloadLength = 0;
      base.P = Defaults.gfk;
      m_payload = Defaults.gfk;
      TableInfoCollection.ClearList<ArrayList>(base.y, 243, 212);
    }

    public void ClearPayload() {
      m_payload = Defaults.gfk;
      if (GetChildCount() > 0) {
        GetChild(GetChildCount() - 1).ClearPayload();
      }
    }

    public void SetFinal(bool final) {
      m_fin = final;
    }

    public bool IsComplete() {
      if (GetDivFlag()) {
        return true;
      }
      if (m_state == StateFragments) {
        if (m_payload != null && m_payload.Length > 0) {
          return true;
        }
        if (GetChildCount() > 0) {
          return GetChild(GetChildCount() - 1).IsComplete();
        }
      }
      return false;
    }

    public bool GetDivFlag() {
      return m_state == StateDone;
    }

    public string GetPayloadText() {
      return BufferHelper.UI(ContributorUri());
    }

    public int GetOpcode() {
      return base.OV;
    }

    public int GetChildCount() {
      return base.y.GetCount();
    }

    public WebSocketFrame GetChild(int index) {
      return base.y.PeekItem(index) as WebSocketFrame;
    }

    public void SetOpcode(int value) {
      Ob = value;
    }

    public byte[] ContributorUri() {
      ByteBuilder builder = new ByteBuilder();
      builder.Append(m_payload);
      for (int i = 0; i < base.y.GetCount(); i++) {
        builder.Append(((WebSocketFrame)base.y.PeekItem(i)).ContributorUri());
      }
      return builder.ToArray();
    }

    public byte[] GetFrameBytes() {
      ByteBuilder builder = new ByteBuilder();
      builder.Append(m_payload);
      if (GetChildCount() > 0) {
        builder.Append(GetChild(GetChildCount() - 1).ContributorUri());
      }
      return builder.ToArray();
    }

    public byte[] Encode() {
      if (Ob == 0) {
        return EncodeLegacy();
      }
      ByteBuilder builder = new ByteBuilder();
      byte header = 0;
      if (m_fin) {
        header |= 128;
      }
      if (m_rsv1) {
        header |= 64;
      }
      if (m_rsv2) {
        header |= 32;
      }
      if (m_rsv3) {
        header |= 16;
      }
      header |= (byte)(base.OV & 15);
      builder.AppendByte(header);
      header = 0;
      byte[] extendedLength = null;
      if (m_mask) {
        header |= 128;
      }
      if (m_payloadLength > 65535L) {
        header |= 127;
        extendedLength = new byte[8];
        WriteLength(m_payloadLength, extendedLength, 0, 8);
      } else if (m_payloadLength >= 126L) {
        header |= 126;
        extendedLength = new byte[2];
        WriteLength(m_payloadLength, extendedLength, 0, 2);
      } else {
        header |= (byte)(m_payloadLength & 127L);
      }
      builder.AppendByte(header);
      if (extendedLength != null) {
        builder.Append(extendedLength);
      }
      if (m_mask) {
        builder.Append(base.P);
        for (int i = 0; i < m_payload.Length; i++) {
          m_payload[i] ^= base.P[i % 4];
        }
      }
      builder.Append(m_payload);
      return builder.ToArray();
    }

    public int Parse(byte[] data, int offset) {
      if (data == null || data.Length == 0) {
        return 0;
      }
      if (Ob == 0) {
        return ParseLegacy(data, offset);
      }
      byte value;
      if (m_state == StateHeader) {
        if (data.Length - offset < 1) {
          return offset;
        }
        value = data[offset++];
        m_fin = IsBitSet(value, 7);
        m_rsv1 = IsBitSet(value, 6);
        m_rsv2 = IsBitSet(value, 5);
        m_rsv3 = IsBitSet(value, 4);
        base.OV = value & 15;
        m_state = StateLength;
      }
      if (m_state == StateLength) {
        if (data.Length - offset < 1) {
          return offset;
        }
        value = data[offset++];
        m_mask = IsBitSet(value, 7);
        m_payloadLength = value & 127;
        m_state = StateExtendedLength;
      }
      if (m_state == StateExtendedLength) {
        if (m_payloadLength >= 126L) {
          int size = m_payloadLength >= 127L ? 8 : 2;
          if (data.Length - offset < size) {
            return offset;
          }
          m_payloadLength = ReadLength(data, offset, size);
          if (m_payloadLength < 0L || m_payloadLength > int.MaxValue) {
            throw new OpmlException(ErrorCodeFourth, "Invalid data packet.");
          }
          offset += size;
        }
        m_state = m_mask ? StateMaskingKey : StatePayload;
      }
      if (m_state == StateMaskingKey) {
        if (data.Length - offset < 4) {
          return offset;
        }
        base.P = BufferHelper.F(data, offset, 4);
        offset += 4;
        m_state = StatePayload;
      }
      if (m_state == StatePayload) {
        if (data.Length - offset < m_payloadLength) {
          return offset;
        }
        m_payload = BufferHelper.F(data, offset, (int)m_payloadLength);
        offset += (int)m_payloadLength;
        if (m_mask) {
          for (int i = 0; i < m_payload.Length; i++) {
            m_payload[i] ^= base.P[i % 4];
          }
        }
        m_state = (m_fin || base.OV == 0) ? StateDone : StateFragments;
      }
      if (m_state == StateFragments) {
        WebSocketFrame fragment;
        if (base.y.GetCount() <= 0) {
          fragment = new WebSocketFrame();
          EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(base.y, fragment, 438, '\u01A0');
        } else {
          fragment = (WebSocketFrame)base.y.PeekItem(base.y.GetCount() - 1);
          if (fragment.GetDivFlag()) {
            fragment = new WebSocketFrame();
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(base.y, fragment, 982, '\u03C0');
          }
        }
        offset = fragment.Parse(data, offset);
        if (!fragment.GetDivFlag() || !fragment.m_fin) {
          return offset;
        }
        m_state = StateDone;
      }
      return offset;
    }

    public static string GetCloseReason(int code) {
      switch (code)
      {
          case CloseNormal:
              return "Normal Closure";
          case CloseGoingAway:
              return "Going Away";
          case CloseProtocolError:
              return "Protocol Error";
          case CloseUnsupportedData:
              return "Unsupported Data";
          case CloseNoStatus:
              return "No Status Received";
          case CloseAbnormal:
              return "Abnormal Closure";
          case CloseInvalidPayload:
              return "Invalid Frame Payload Data";
          case ClosePolicyViolation:
              return "Policy Violation";
          case CloseMessageTooBig:
              return "Message Too Big";
          case CloseMissingExtension:
              return "Mandatory Extension Missing";
          case CloseInternalError:
              return "Internal Server Error";
          case CloseTlsHandshake:
              return "TLS Handshake Error";
          default:
              return "";
      }
    }

    public static WebSocketFrame CreateClose(int version, int code, string reason, bool mask)
    {
      ByteBuilder builder = new ByteBuilder();
      byte[] status = new byte[2];
      WriteLength(code, status, 0, status.Length);
      builder.Append(status);
      builder.Append(BufferHelper.UL(reason));
      return new WebSocketFrame(version, OpcodeClose, mask, builder.ToArray(), 0, builder.GetLength(), -1);
    }

    public static void WriteLength(long value, byte[] buffer, int offset, int count) {
      BufferHelper.F(value, buffer, offset, count);
    }

    public static long ReadLength(byte[] buffer, int offset, int count) {
      return BufferHelper.Gs(buffer, offset, count);
    }

    public static bool VerifyMask(byte[] data, int offset, int count) {
      byte[] encoded = BufferHelper.UL(BufferHelper.GG(data, offset, count));
      return ByteBuilder.RegionMatches(data, offset, encoded, 0, count);
    }
#endregion
#region Private Methods

    private byte[] EncodeLegacy() {
      if (base.OV == OpcodeClose) {
        byte[] frame = new byte[2];
        frame[0] = 255;
        return frame;
      }
      ByteBuilder builder = new ByteBuilder();
      builder.AppendByte(0);
      builder.Append(m_payload);
      builder.AppendByte(255);
      return builder.ToArray();
    }

    private int ParseLegacy(byte[] data, int offset) {
      byte value;
      if (m_state == StateHeader) {
        if (data.Length - offset < 1) {
          return offset;
        }
        value = data[offset++];
        m_fin = !IsBitSet(value, 7);
        if ((m_fin && value != 0) || (!m_fin && value != 255)) {
          throw new OpmlException(ErrorCodeFourth, "Invalid data packet.");
        }
        base.OV = 1;
        m_mask = false;
        m_state = m_fin ? StatePayload : StateExtendedLength;
      }
      if (m_state == StateExtendedLength) {
        if (data.Length - offset < 1) {
          return offset;
        }
        value = data[offset++];
        m_payloadLength = 0;
        if (value != 0) {
          int position = offset;
          do {
            m_payloadLength = m_payloadLength * 128L + (value & 127);
            if (m_payloadLength > int.MaxValue) {
              throw new OpmlException(ErrorCodeFourth, "Invalid data packet.");
            }
            if (!IsBitSet(value, 7)) {
              break;
            }
            if (position >= data.Length) {
              return offset - 1;
            }
            value = data[position++];
          } while (true);
          offset = position;
        }
        m_state = StatePayload;
      }
      if (m_state == StatePayload) {
        if (m_payloadLength > 0L) {
          if (data.Length - offset < m_payloadLength) {
            return offset;
          }
          m_payload = BufferHelper.F(data, offset, (int)m_payloadLength);
          offset += (int)m_payloadLength;
          m_state = StateDone;
        } else {
          ByteBuilder builder = new ByteBuilder();
          builder.Append(m_payload);
          while (offset < data.Length && m_state == StatePayload) {
            if ((data[offset] & 255) == 255) {
              m_state = StateDone;
            } else {
              builder.AppendByte(data[offset]);
            }
            offset++;
          }
          m_payload = builder.ToArray();
          if (m_state == StateDone) {
            m_payloadLength = builder.GetLength();
          }
        }
      }
      return offset;
    }

    private static bool IsBitSet(byte value, int bit) {
      return (value & 1 << bit) != 0;
    }
#endregion
  }
}
