/*
 * Holds client-side HTTP/2 connection state: two HPACK tables, settings, flow-control windows and
 * the current stream. It sends all output through the owning AtomFeedBase. The constructor sets
 * placeholders, links the owner and calls Reset to load the defaults. SendPreface should run
 * before OpenStream so the peer sees the preface and SETTINGS first. Each OpenStream creates a
 * ConfigContext with the next odd stream id. The per-stream helpers act only while that stream's
 * t() is non-null.
 */
using System;
using System.Security;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace Asn1Codec
{
#pragma warning disable 1591

  sealed class Http2Connection {
    public const int Unset = -1;
    public const int MaxHpackIndex = 62;
    private const string Preface = "PRI * HTTP/2.0\r\n\r\nSM\r\n\r\n";
    private StaticTable decoderTable;
    private ConfigContext activeStream;
    private Boolean prefaceSent;
    private int headerTableSize;
    private int maxConcurrentStreams;
    private int initialWindowSize;
    private int maxFrameSize;
    private int maxHeaderListSize;
    public int ConnectionWindow;
    public int RemoteWindow;
    /// <summary>
    /// Shared holder: context is the encoder table, owner the transport, offset the peer window,
    /// length the send limit, text the authority and level the next stream id.
    /// </summary>
    private BinaryAttachment.RenderContext context;
    public ConfigContext GetActiveStream() { return this.activeStream as ConfigContext; }
    public StaticTable GetDecoderTable() { return this.decoderTable as StaticTable; }
    public StaticTable GetEncoderTable() { return this.context.context as StaticTable; }
    public int GetHeaderTableCapacity() { return this.context.owner.yQ(); }
    public int GetHeaderTableSize() { return this.headerTableSize; }
    public int GetPeerWindow() { return this.context.offset; }
    public int GetMaxConcurrentStreams() { return this.maxConcurrentStreams; }
    public int GetInitialWindowSize() { return this.initialWindowSize; }
    public int GetSendWindowLimit() { return this.context.length; }
    public int GetMaxFrameSize() { return this.maxFrameSize; }
    public int GetMaxHeaderListSize() { return this.maxHeaderListSize; }
    public string GetPseudoAuthority() { return this.context.text as string; }
    public void SetHeaderTableSize(int size) { this.headerTableSize = size; }
    public void SetPeerWindow(int window) { this.context.offset = window; }
    public void SetMaxConcurrentStreams(int count) { this.maxConcurrentStreams = count; }
    public void SetInitialWindowSize(int size) { this.initialWindowSize = size; }
    public void SetSendWindowLimit(int limit) { this.context.length = limit; }
    public void SetMaxFrameSize(int size) { this.maxFrameSize = size; }
    public void SetMaxHeaderListSize(int size) { this.maxHeaderListSize = size; }
    public void SetPseudoAuthority(string authority) { this.context.text = authority as string; }
    public Boolean IsPrefaceSent() { return this.prefaceSent; }
    /// <summary>
    /// Fields start at -1 or empty until Reset overwrites them. owner must be non-null because
    /// SendPreface and the Write methods call through it.
    /// </summary>
    internal Http2Connection(AtomFeedBase owner) {
      this.context = new BinaryAttachment.RenderContext();
      this.context.owner = null;
      this.decoderTable = new StaticTable();
      this.context.context = new StaticTable() as StaticTable;
      this.activeStream = null;
      this.prefaceSent = false;
      this.context.level = 1;
      this.headerTableSize = -1;
      this.context.offset = -1;
      this.maxConcurrentStreams = -1;
      this.initialWindowSize = -1;
      this.context.length = -1;
      this.maxFrameSize = -1;
      this.maxHeaderListSize = -1;
      this.ConnectionWindow = 65535;
      this.RemoteWindow = 65535;
      this.context.text = "";
      this.context.owner = owner as AtomFeedBase;
      this.Reset();
    }
    /// <summary>
    /// Restores defaults: a header table of 4096, 100 streams, 65535 for the initial window, the
    /// send limit and both connection windows, a frame size of 16384 and a header list size of
    /// 32768. Stream ids restart at 1 and the preface counts as unsent again. Both tables are
    /// refilled with Populate.
    /// </summary>
    public void Reset() {
      this.activeStream = null;
      this.decoderTable.Populate();
      this.context.context.Populate();
      this.headerTableSize = 4096;
      this.context.offset = 0;
      this.maxConcurrentStreams = 100;
      this.initialWindowSize = 65535;
      this.context.length = 65535;
      this.maxFrameSize = 16384;
      this.maxHeaderListSize = 32768;
      this.prefaceSent = false;
      this.context.level = 1;
      this.ConnectionWindow = 65535;
      this.RemoteWindow = 65535;
    }
    /// <summary>
    /// Sends the preface text through SetText, then SETTINGS with the stream limit and initial
    /// window, then a NumberBlock carrying initialWindowSize. ConnectionWindow then grows by the
    /// same amount: with the defaults, 65535 + 65535 = 131070.
    /// </summary>
    public void SendPreface() {
      ((SocketTransfer)this.context.owner).SetText(Preface);
      SettingsFrame settings = new SettingsFrame();
      settings.SetMaxConcurrentStreams(this.maxConcurrentStreams);
      settings.SetInitialWindowSize(this.initialWindowSize);
      this.WriteRaw(settings.Serialize());
      NumberBlock windowUpdate = new NumberBlock();
      windowUpdate.SetValue(this.initialWindowSize);
      this.WriteRaw(windowUpdate.Serialize());
      this.ConnectionWindow += this.initialWindowSize;
      this.prefaceSent = true;
    }
    /// <summary>
    /// Gives the new stream the current level as its id and sends the headers through O. Adding 2
    /// afterwards makes ids run 1, 3, 5, as client-initiated streams are odd.
    /// </summary>
    public void OpenStream(NamespaceList headers, Boolean endStream) {
      this.activeStream = new ConfigContext(this);
      this.activeStream.P(this.context.level);
      this.activeStream.O(headers, endStream);
      this.context.level = this.context.level + 2;
    }
    /// <summary>
    /// Does nothing when the active stream's t() is null.
    /// </summary>
    public void WriteStreamData(byte[] data, int offset, int length, Boolean endStream) {
      if (this.activeStream.t() != null)
        this.activeStream.O(data, offset, length, endStream);
    }
    public void EndStream() { if (this.activeStream.t() != null) this.activeStream.b(); }
    public void Reinitialize() { this.Reset(); }
    public void FlushConnection() { this.context.owner.StartSession(); }
    public void SendHeaders(byte[] data, Boolean endStream) {
      if (this.activeStream.t() != null)
        this.activeStream.r(data, endStream);
    }
    /// <summary>
    /// Bytes go straight to the owner's SendData with no window accounting here.
    /// </summary>
    public void WriteRaw(byte[] data) { this.context.owner.SendData(data); }
    public void WriteFrameData(byte[] data, int offset, int length, int streamId) { this.context.owner.a(data, offset, length, streamId); }
    public void SendValue(int code, object value) { this.context.owner.k(code, value); }
    public void AddHeaderField(string name, string value) { this.context.owner.d(name, value); }
    public void SetHeaderField(string name, string value) { this.context.owner.Z(name, value); }
  }

#pragma warning restore 1591
}
