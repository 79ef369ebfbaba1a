/*
 * Builds and reads HTTP/2 RST_STREAM frames, whose payload is just the error code. Serialize
 * writes the code with yk and sets type 3 before Frame adds the header. Parse reads the code back
 * with BB after Frame splits off the header.
 */
using System;
using System.Security;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace Asn1Codec
{
#pragma warning disable 1591

  sealed class RstStreamFrame : Frame {
    public void SetErrorCode(int n) { errorCode = n; }
    public int GetErrorCode() { return errorCode; }
    public override byte[] Serialize() {
      PacketBuffer buffer = new PacketBuffer();
      buffer.yk(errorCode);
      this.SetFrameType(3);
      this.SetPayload(buffer.V());
      return base.Serialize() as byte[];
    }
    public override void Parse(byte[] n) {
      base.Parse(n);
      PacketBuffer buffer = new PacketBuffer(this.GetPayload());
      errorCode = buffer.BB();
    }
    /// <summary>
    /// Starts at 0, the NoError code defined in Frame.
    /// </summary>
    private int errorCode = 0;

    public RstStreamFrame() {}

    internal static void SetFocusedState<T0>(T0 item, Boolean focused, short salt, int key) where T0 : System.Windows.Forms.ListViewItem {
      item.Focused = focused;
    }
  }

#pragma warning restore 1591
}
