/*
 * Builds and reads HTTP/2 PRIORITY frames, whose payload is the stream dependency followed by a
 * one-byte weight. Serialize sets type 2 and leaves the header to Frame. Parse lets Frame split
 * off the header, then reads the dependency with BB and the weight with GetSequence. The weight is
 * kept in field k of a Support.ParseState.
 */
using System;
using System.Security;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace Asn1Codec
{
#pragma warning disable 1591

  sealed class PriorityFrame : Frame {
    private int dependency;

    public void SetDependency(int n) { dependency = n; }
    public void SetWeight(int n) { this.fields.k = n; }
    public int GetDependency() { return dependency; }
    public int GetWeight() { return this.fields.k; }
    public override byte[] Serialize() {
      PacketBuffer buffer = new PacketBuffer();
      buffer.yk(dependency);
      // The weight is cast to byte, so only its low 8 bits are sent.
      buffer.yN((byte)this.fields.k);
      this.SetFrameType(2);
      this.SetPayload(buffer.V());
      return base.Serialize() as byte[];
    }
    public override void Parse(byte[] n) {
      base.Parse(n);
      PacketBuffer buffer = new PacketBuffer(this.GetPayload());
      dependency = buffer.BB();
      this.fields.k = buffer.GetSequence();
    }
    private Support.ParseState fields;

    public PriorityFrame() { this.fields = new Support.ParseState(); dependency = 0; this.fields.k = 0; }

    /// <summary>
    /// Forwards flags, location, argument and callback to WinSSL.CertEnumSystemStore and returns
    /// its result. salt and key are not passed on.
    /// </summary>
    internal static Boolean EnumerateCertStore(int flags, System.IntPtr location, System.IntPtr argument, nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate callback, short salt, int key) {
      return nsoftware.Sys.Internal.Public.WinSSL.CertEnumSystemStore(flags, location, argument, callback);
    }
    internal sealed class PriorityFields {
      internal long Offset;
      internal long Length;
      internal Boolean IsComplete;
      internal PriorityFields() {}
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    internal struct PaddedBuffer {
      internal byte[] Data;
      internal ushort Count;
      internal byte[] Extra;
    }
  }

#pragma warning restore 1591
}
