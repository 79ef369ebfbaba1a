/*
 * Builds and reads HTTP/2 SETTINGS frames as a list of identifier and value pairs. Every setting
 * starts at -1, meaning unset. Serialize writes only the set ones, in id order 1 through 6, with
 * the id through yv and the value through yk, and sets type 4 before Frame adds the header. Parse
 * reads ids with z until no bytes remain. Four values sit in the Sha384Hash.j holder (A, B, k, e)
 * and the other two in private fields.
 */
using System;
using System.Security;
using System.Xml;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace Asn1Codec
{
#pragma warning disable 1591

  sealed class SettingsFrame : Frame {
    public const int HeaderTableSizeSetting = 1;
    public const int HeaderTableSizeId = 1;
    public const int EnablePushSetting = 2;
    public const int MaxConcurrentStreamsSetting = 3;
    public const int InitialWindowSizeSetting = 4;
    public const int MaxFrameSizeSetting = 5;
    public const int MaxHeaderListSizeSetting = 6;
    public const int UnsetValue = -1;
    private int maxConcurrentStreams;
    private int maxHeaderListSize;
    public int GetHeaderTableSize() { return this.values.A; }
    public int GetEnablePush() { return this.values.B; }
    public int GetMaxConcurrentStreams() { return maxConcurrentStreams; }
    public int GetInitialWindowSize() { return this.values.k; }
    public int GetMaxFrameSize() { return this.values.e; }
    public int GetMaxHeaderListSize() { return maxHeaderListSize; }
    public void SetHeaderTableSize(int n) { this.values.A = n; }
    public void SetEnablePush(int n) { this.values.B = n; }
    public void SetMaxConcurrentStreams(int n) { maxConcurrentStreams = n; }
    public void SetInitialWindowSize(int n) { this.values.k = n; }
    public void SetMaxFrameSize(int n) { this.values.e = n; }
    public void SetMaxHeaderListSize(int n) { maxHeaderListSize = n; }
    public Boolean IsAck() { return (this.GetFlags() & 1) == 1; }
    /// <summary>
    /// ACK is flag 1. HTTP/2 requires an ACK to carry no settings, which Serialize produces when
    /// every value is still -1.
    /// </summary>
    public void SetAck() { base.SetFlags(this.GetFlags() | 1); }
    private Sha384Hash.j values;

    public override byte[] Serialize() {
      PacketBuffer buffer = new PacketBuffer();
      if (this.values.A != -1) {
        buffer.yv(1);
        buffer.yk(this.values.A);
      }
      if (this.values.B != -1) {
        buffer.yv(2);
        buffer.yk(this.values.B);
      }
      if (maxConcurrentStreams != -1) {
        buffer.yv(3);
        buffer.yk(maxConcurrentStreams);
      }
      if (this.values.k != -1) {
        buffer.yv(4);
        buffer.yk(this.values.k);
      }
      if (this.values.e != -1) {
        buffer.yv(5);
        buffer.yk(this.values.e);
      }
      if (this.maxHeaderListSize != -1) {
        buffer.yv(6);
        buffer.yk(this.maxHeaderListSize);
      }
      base.SetFrameType(4);
      this.SetPayload(buffer.V());
      return base.Serialize() as byte[];
    }
    public override void Parse(byte[] n) {
      base.Parse(n);
      PacketBuffer buffer = new PacketBuffer(this.GetPayload());
      // Each pass consumes one whole entry, so the loop always advances until l() reaches zero.
      while (buffer.l() > 0) switch ((int)buffer.z()) {
      case 1:
        this.values.A = buffer.BB();
        break;
      case 2:
        this.values.B = buffer.BB();
        break;
      case 3:
        maxConcurrentStreams = buffer.BB();
        break;
      case 4:
        this.values.k = buffer.BB();
        break;
      case 5:
        this.values.e = buffer.BB();
        break;
      case 6:
        this.maxHeaderListSize = buffer.BB();
        break;
      // Unknown ids are skipped by reading and discarding their value, since HTTP/2 says unknown
      // settings are ignored.
      default:
        buffer.BB();
        break;
      }
    }
    public SettingsFrame() {
      this.values = new Sha384Hash.j();
      this.values.A = -1;
      this.values.B = -1;
      maxConcurrentStreams = -1;
      this.values.k = -1;
      this.values.e = -1;
      maxHeaderListSize = -1;
    }

    /// <summary>
    /// Starts an element with the given prefix, local name and namespace. key and salt are not
    /// passed on.
    /// </summary>
    internal static void WriteXmlElement<T0, T1, T2, T3>(T3 writer, T0 prefix, T2 localName, T1 ns, int key, short salt) where T0 : class where T1 : class where T2 : class where T3 : System.Xml.XmlWriter {
      writer.WriteStartElement((string)(object)prefix, (string)(object)localName, (string)(object)ns);
    }
  }

#pragma warning restore 1591
}
