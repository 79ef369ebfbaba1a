/*
 * Builds a mail message with file attachments as MIME, and defines the form-data parts and
 * firewall settings that go with it. MimeMessage keeps a list of attachment entries and a
 * MimeEncoder whose first part holds the message text. A send goes through RunAction: it marks the
 * object busy under a lock, BuildMimeBody copies the attachments into the encoder and either
 * writes the encoded body to a temporary file or puts it in the message text, and ExecuteAction(3)
 * runs. Afterwards the busy flags are cleared and any temporary file is deleted. FormDataPart and
 * TextPart are form-data parts holding content or a string value, and FirewallSettings refuses
 * most changes while connected.
 */
using System;
using System.Collections;
using System.Threading;

namespace Asn1Codec {
/// <summary>
/// Attachments and message text are staged here and handed to the base class as headers, body text
/// and a source path.
/// </summary>
internal class MimeMessage : SmtpMailer {
    /// <summary>
    /// Values held in state.k: 0 means no action is running, and 1 means a send is in progress.
    /// </summary>
    internal const int StateStopped = 0;
    internal const int StateRunning = 1;
    private IRecordCounter listener;
    private MimeEncoder mimeCodec;
    /// <summary>
    /// Extra header text produced by the encoder, which GetBodyText appends to the base body text;
    /// it is empty when there are no attachments.
    /// </summary>
    private string mimeHeaders;
    private EntryList attachments;
    /// <summary>
    /// Encoding index applied to the text part in SetPassword, except when the charset is
    /// ISO-2022-JP.
    /// </summary>
    private int messageTextEncoding;
    private Support.ParseState state;
    internal bool IsOpen;
    internal ByteBuffer6 eventSink;
    /// <summary>
    /// Event callbacks are forwarded only when the first argument also implements IRecordCounter;
    /// otherwise listener stays null and every callback returns at once.
    /// </summary>
    public MimeMessage(object i, object d) : base(i, d) {
        state = new Support.ParseState();
        bool m;
        int z = 0;
        state.k = z;
        mimeHeaders = "";
        isQueued = false;
        queueFolder = null;
        attachments = new EntryList();
        messageTextEncoding = 1;
        isTracing = false;
        m = !(i is IRecordCounter);
        if (!m) {
            listener = (IRecordCounter)i;
        }
        // The field settings above are applied again here, together with the encoder setup that
        // only InitializeState performs.
        InitializeState();
    }

    private void InitializeState() {
        this.state.k = 0;
        this.mimeHeaders = "";
        this.isQueued = false;
        this.queueFolder = null;
        this.attachments = new EntryList();
        this.messageTextEncoding = 1;
        this.isTracing = false;
        // A fresh encoder is built on every reset; OnOpenChanged disposes the previous one, and
        // only this method creates a new one.
        this.mimeCodec = new MimeEncoder(null, this.aqf);
        this.mimeCodec.W(1000);
        try {
            var L = this.mimeCodec.aq();
            // This first entity becomes part 0 of the encoder's list, which SetPassword fills and
            // GetPasswordString reads back; a CryptoException here is swallowed so the reset still
            // completes.
            DavLockEntry.AddAndGetIndex<ArrayList, object>(L, new MimeEntity(), 'Ϗ', 991);
        } catch (CryptoException) {
        }
    }

    public override void ResetState() {
        this.InitializeState();
    }

    /// <summary>
    /// The encoder is disposed before the base class handles the change and is not recreated here.
    /// </summary>
    public override void OnOpenChanged(bool V) {
        bool E = this.mimeCodec != null;
        if (E) {
            this.mimeCodec.Dispose();
        }
        base.OnOpenChanged(V);
    }

    protected internal override string ApplySetting(ConfigReader I) {
        bool B;
        int K;
        B = !I.X("MessageTextEncoding");
        if (!B) {
            B = !I.t();
            if (!B) {
                var p = NumberBlock.JoinPair<object, object>("", (object)this.messageTextEncoding, 394, 463);
                return p as string;
            }
            this.messageTextEncoding = I.C();
            return "";
        }
        B = !I.X("OverrideFilename");
        if (!B) {
            B = !I.t();
            if (!B) {
                var S = NumberBlock.JoinPair<object, object>("", (object)this.GetOutputPath(), 225, 164);
                return S as string;
            }
            // The OverrideFilename setting maps to isTracing, which in BuildMimeBody makes each
            // attachment's file name equal to its name.
            this.SendAndAwaitResponse(I.u());
            return "";
        }
        B = !I.X("AttachmentType");
        if (!B) {
            // The attachment settings read an index first; GetItemAt is used directly, so the
            // index must already refer to a stored entry.
            K = I.r();
            B = !I.t();
            if (!B) {
                var h = ((ConnectionEndpoint)this.attachments.GetItemAt(K)).GetContentType();
                return h as string;
            }
            ((ConnectionEndpoint)this.attachments.GetItemAt(K)).SetContentType(I.W());
            return "";
        }
        B = !I.X("AttachmentEncoding");
        if (!B) {
            K = I.r();
            B = !I.t();
            if (!B) {
                var v = NumberBlock.JoinPair<object, object>("", (object)((ConnectionEndpoint)this.attachments.GetItemAt(K)).GetEncodingIndex(), 133, 192);
                return v as string;
            }
            ((ConnectionEndpoint)this.attachments.GetItemAt(K)).SetEncodingIndex(I.C());
            return "";
        }
        var n = base.ApplySetting(I);
        return n as string;
    }

    /// <summary>
    /// Adds a new attachment entry for the given path with empty remaining fields; this is refused
    /// while a body is staged.
    /// </summary>
    public void SetRemotePath(string y) {
        bool d = !this.isQueued;
        if (!d) {
            throw new CryptoException(166, "Busy performing current action.");
        }
        this.AppendAttachment(new ConnectionEndpoint(y, "", (StreamAdapter)null, ""));
    }

    /// <summary>
    /// Action 1 is the full send; GetTargetPath passes 0, which only closes the connection.
    /// </summary>
    public override void SendMessage() {
        this.RunAction(1);
    }

    public void GetTargetPath() {
        this.RunAction(0);
    }

    /// <summary>
    /// True when state.k is 0, meaning no action is in progress.
    /// </summary>
    public bool IsFlagSet() {
        bool c = this.state.k == 0;
        return c;
    }

    public int GetAlgorithm() {
        int v = this.state.k;
        return v;
    }

    /// <summary>
    /// Attachments are dropped before the base session is cleared.
    /// </summary>
    protected internal override void ClearSession() {
        bool I = this.attachments == null;
        if (!I) {
            TableInfoCollection.ClearArrayList<ArrayList>(this.attachments, 163, 192);
        }
        base.ClearSession();
    }

    /// <summary>
    /// Returning true makes BuildMimeBody stream the body through a temporary file rather than
    /// building it in memory.
    /// </summary>
    protected internal virtual bool IsMimeEnabled() {
        bool H = true;
        return H;
    }

    /// <summary>
    /// When a body is already staged (isQueued), nothing is rebuilt.
    /// </summary>
    protected internal void GetBuffer() {
        bool q = this.isQueued;
        if (!q) {
            this.BuildMimeBody(this.IsMimeEnabled());
        }
    }

    public void SetStoreName(string F) {
        this.mimeCodec.S(F);
    }

    /// <summary>
    /// isQueued acts as a busy flag: it is set at the end of this method and only cleared in
    /// RunAction's finally block, so a second build before that throws error 166.
    /// </summary>
    private void BuildMimeBody(bool l) {
        bool N = !this.isQueued;
        if (!N) {
            throw new CryptoException(166, "Busy performing current action.");
        }
        this.mimeCodec.qO(1);
        ArrayList Q = this.mimeCodec.aq();
        // Every stored attachment is copied into the encoder's part list after part 0;
        // GetConnectionTimeout returns the attachment count.
        for (int B = 0; B < this.GetConnectionTimeout(); B++) {
            MimeEntity K = (ConnectionEndpoint)this.attachments.GetItemAt(B);
            N = !this.isTracing;
            if (!N) {
                K.SetFileName(K.GetName());
            }
            DavLockEntry.AddAndGetIndex<ArrayList, object>(Q, K, '϶', 998);
        }

        // With no attachments the message is plain: no extra headers, the text comes from part 0
        // and there is no source file.
        N = this.GetConnectionTimeout() <= 0;
        if (N) {
            this.mimeHeaders = "";
            this.SetMessageText(GetPasswordString());
            this.SetSourcePath("");
        }
        else if (l) {
            // The temporary file's path is passed to the encoder and later set as the source path,
            // so the base class reads the encoded body from disk.
            this.queueFolder = FileSource2.m("ipw", "tmp");
            this.mimeCodec.u(PemEncodingHelper.EncodeDefault(this.queueFolder.xU()));
            this.mimeCodec.qK(3);
            this.mimeHeaders = this.mimeCodec.ae();
            this.SetMessageText("\r\nThis is a message encoded in MIME format.\r\n\r\n");
            this.SetSourcePath(this.queueFolder.xU());
        }
        else {
            // The in-memory branch appends the encoded body, decoded with the session charset,
            // after the fixed preamble.
            this.mimeCodec.aa();
            this.mimeHeaders = this.mimeCodec.ae();
            this.SetMessageText(AtomFeed.ConcatValues<string, string>("\r\nThis is a message encoded in MIME format.\r\n\r\n", PemEncodingHelper.fh(this.mimeCodec.aU(), ((SessionBase)this).M.V()), 906, 947));
        }
        this.isQueued = true;
    }

    /// <summary>
    /// Action 0 closes and returns, action 1 sends, and any other value does nothing.
    /// </summary>
    private void RunAction(int Q) {
        bool A = !(Q == 0);
        if (!A) {
            this.Close();
            return;
        }
        A = Q != 1;
        if (A) {
            return;
        }
        object nL;
        // The busy check and the setting of state.k happen while holding aqf, the same object that
        // is released around the reset in the later finally block.
        HmacMd5.ReleaseResources<object>(nL = this.aqf, 601, 'ɿ');
        try {
            A = this.state.k != 0;
            if (A) {
                throw new CryptoException(166, "Busy performing current action.");
            }
            // The base is started before state.k is set; if it throws, state.k stays 0 and the
            // object is not left marked busy.
            base.EnsureStarted();
            this.state.k = Q;
        } finally {
            TimedLockHelper.ExitLock<object>(nL, 938, 'Τ');
        }
        try {
            this.GetBuffer();
            this.ExecuteAction(3);
        } finally {
            // Cleanup runs even when building or sending fails, so isQueued is reset and the
            // temporary file is removed; a failed delete is handed to Y as error 304 instead of
            // being thrown.
            this.isQueued = false;
            A = this.queueFolder != null;
            if (A) {
                try {
                    this.queueFolder.V();
                } catch (Exception) {
                    this.Y(new CryptoException(304, "Could not delete temporary file \"" + this.queueFolder.d() + "\"."));
                }
                this.queueFolder = null;
            }

            HmacMd5.ReleaseResources<object>(nL = this.aqf, 605, 'ɻ');
            try {
                // state.k returns to 0 under the lock, which lets IsFlagSet report idle and allows
                // the next send.
                this.state.k = 0;
            } finally {
                Monitor.Exit(nL);
            }
        }
    }

    public override string GetBodyText() {
        // Base body text followed by the MIME headers staged by BuildMimeBody.
        string z = AtomFeed.ConcatValues<string, string>(base.GetBodyText(), this.mimeHeaders, 42, 19);
        return (string) z;
    }

    /// <summary>
    /// Goes through EnsureAttachment first, so a valid index that holds null returns a newly
    /// created empty entry instead of null.
    /// </summary>
    public ConnectionEndpoint GetAttachment(int A) {
        this.EnsureAttachment(A);
        var Y = (ConnectionEndpoint)this.attachments.GetItem(A);
        return (ConnectionEndpoint)Y;
    }

    internal void EnsureAttachment(int c) {
        // Valid indexes run from 0 to count minus 1; for example, with 3 entries an index of 3 or
        // -1 throws error 202.
        bool B = c >= 0 && c < this.attachments.ItemCount();
        if (!B) {
            throw new CryptoException(202, "Invalid FileAttachmentIndex.");
        }
        B = this.attachments.GetItem(c) == null;
        if (!B) {
            return;
        }
        this.attachments.SetItem(new ConnectionEndpoint(), c);
    }

    public EntryList GetLevel() {
        object h = this.attachments;
        return (EntryList) h;
    }

    public int GetConnectionTimeout() {
        int s = this.attachments.ItemCount();
        return s;
    }

    public bool GetOutputPath() {
        bool F = this.isTracing;
        return F;
    }

    public void SendAndAwaitResponse(bool u) {
        this.isTracing = u;
    }

    public void AppendAttachment(ConnectionEndpoint W) {
        DavLockEntry.AddAndGetIndex<ArrayList, object>(this.attachments, W, 'ƹ', 425);
    }

    /// <summary>
    /// Removal is allowed at any time, even while a body is staged; that staged body already holds
    /// copies in the encoder.
    /// </summary>
    public void RemoveAttachment(int t) {
        this.attachments.RemoveAtIndex(t);
    }

    /// <summary>
    /// Returns part 0's content decoded with the session charset, or an empty string when the
    /// encoder raises a CryptoException.
    /// </summary>
    public string GetPasswordString() {
        var e = string.Empty;
        try {
            e = PemEncodingHelper.fh(this.mimeCodec.qF(0), ((SessionBase)this).M.V());
        } catch (CryptoException) {
            e = "";
        }
        return e;
    }

    /// <summary>
    /// Fills part 0 as text/plain. For ISO-2022-JP the encoding argument is 0; for other charsets
    /// the stored messageTextEncoding is used, and a charset parameter is added only when the
    /// charset name is not empty.
    /// </summary>
    public void SetPassword(string V) {
        bool k = !this.isQueued;
        if (!k) {
            throw new CryptoException(166, "Busy performing current action.");
        }
        var M = "ISO-2022-JP";
        k = !PemEncodingHelper.EqualsIgnoreCase(M, ((SessionBase)this).M.V());
        if (!k) {
            this.mimeCodec.u(0 , 0);
            this.mimeCodec.S(0 , "charset=\"" + ((SessionBase)this).M.V() +"\"");
        }
        else {
            k = StringUtil.LengthOf<string>(((SessionBase)this).M.V(), 499, 464) <= 0;
            if (!k) {
                this.mimeCodec.S(0 , "charset=\"" + ((SessionBase)this).M.V() +"\"");
            }
            this.mimeCodec.u(0 , this.messageTextEncoding);
        }
        this.mimeCodec.r(0 , "text/plain");
        // A null argument stores SessionBase.v; any other text is converted through the session's
        // M.
        this.mimeCodec.G(0 , V == null ? SessionBase.v : ((SessionBase)this).M.i(V));
    }

    public override void OnMessageEvent(string iK, int I, string K, string P) {
        bool U = this.listener != null;
        if (!U) {
            return;
        }
        this.listener.A(iK,I,K);
    }

    public override void WriteLog(int T, string x) {
        bool Q = this.listener != null;
        if (!Q) {
            return;
        }
        this.listener.N(T,x);
    }

    public override void OpenMime(int X) {
        bool P = this.listener != null;
        if (!P) {
            return;
        }
        this.listener.O(X);
    }

    public override void NotifyBytes(int y, long k, byte[] S) {
        bool G = this.listener != null;
        if (!G) {
            return;
        }
        // The bytes passed on are read from Buffers[y] at offset k, not taken from the array
        // parameter.
        byte[] f = this.Buffers[y].Q(k);
        this.listener.I(y,k,f);
    }

    public override void CloseMime(int Z) {
        bool z = this.listener != null;
        if (!z) {
            return;
        }
        this.listener.j(Z);
    }

    public override void ReportMessage(int z, string WJ) {
        bool o = this.listener != null;
        if (!o) {
            return;
        }
        this.listener.L(z,WJ);
    }
}
/// <summary>
/// A form-data part whose content comes from a file path, a stream or a byte array.
/// </summary>
internal sealed class FormDataPart : MimeEntity {
    private string partName;
    /// <summary>
    /// Holds the byte-array stream so it can be closed when the content is replaced.
    /// </summary>
    private DeflateWrapper.Holder content;
    public FormDataPart() : this("", "", default(StreamAdapter), (byte[]) null) {
    }

    public FormDataPart(string x, string M) : this(x, M, default(StreamAdapter), (byte[]) null) {
    }

    public FormDataPart(string l, StreamAdapter c) : this(l, "", c, (byte[]) null) {
    }

    public FormDataPart(string P, byte[] g) : this(P, "", default(StreamAdapter), g) {
    }

    /// <summary>
    /// The content-type argument is treated as a file path and loaded first. A non-empty byte array
    /// takes priority over the stream; the disposition is always set to form-data last.
    /// </summary>
    public FormDataPart(string KN, string ct, StreamAdapter h, byte[] B) {
        this.content = new DeflateWrapper.Holder();
        this.content.Payload = null;
        this.partName = "";
        bool y;
        y = StringUtil.LengthOf<string>(ct, 600, 635) <= 0;
        if (!y) {
            this.SetFileName3(ct);
        }
        y = StringUtil.LengthOf<string>(KN, 588, 623) <= 0;
        if (!y) {
            this.SetName(KN);
        }
        y = B == null || !(B.Length > 0);
        if (!y) {
            this.SetContentBytes(B);
        }
        else {
            y = h != null;
            if (y) {
                this.SetContentStream(h);
            }
        }

        this.SetContentDisposition("form-data");
    }

    /// <summary>
    /// Form-data parts add no extra content-type parameters.
    /// </summary>
    protected internal override string BuildContentTypeParameters() {
        object H = "";
        return H as string;
    }

    public string GetBoundary2() {
        object B = this.GetDnTag();
        return B as string;
    }

    public StreamAdapter GetContent() {
        object F = this.content.Payload != null ? default(StreamAdapter) : this.GetInputStream();
        return F as StreamAdapter;
    }

    /// <summary>
    /// Loads the file at the path and takes the file name from FileSource2; the disposition is set
    /// again after the file name change.
    /// </summary>
    public void SetFileName3(string c) {
        this.LoadFromFile(c);
        var p = new FileSource2(c);
        this.SetFileName(p.d());
        this.SetContentDisposition("form-data");
    }

    public void SetContentStream(StreamAdapter b) {
        this.SetInputStream(b);
    }

    /// <summary>
    /// Wraps the whole array; for example, a 10-byte array becomes SetContentSegment(P, 0, 10).
    /// </summary>
    public void SetContentBytes(byte[] P) {
        this.SetContentSegment(P , 0 , P != null ? P.Length : 0);
    }

    /// <summary>
    /// Any previous byte payload is closed first. A null array or non-positive length stores no new
    /// payload.
    /// </summary>
    public void SetContentSegment(byte[] G, int ck, int J) {
        this.ReleaseContent();
        bool M = G == null || !(J > 0);
        if (!M) {
            this.content.Payload = new ByteStream2(G , ck , J);
            this.SetInputStream(this.content.Payload);
        }
    }

    /// <summary>
    /// Errors while closing the old stream are ignored so that replacing content still succeeds.
    /// </summary>
    private void ReleaseContent() {
        bool K = this.content.Payload == null;
        if (!K) {
            try {
                this.content.Payload.Close();
            } catch (Exception) {
            }
            object f = null;
            this.content.Payload = f as ByteStream2;
        }
    }

    public string GetNetVersion() {
        System.IConvertible y = this.partName;
        return y as string;
    }

    /// <summary>
    /// Null is stored as an empty string, so GetNetVersion never returns null.
    /// </summary>
    public void SetName3(string Z) {
        bool H = !(Z == null);
        if (!H) {
            this.partName = "";
        }
        else {
            this.partName = Z;
        }
    }

    /// <summary>
    /// MemberwiseClone makes a shallow copy, so the clone shares the same content holder and
    /// payload stream as the original.
    /// </summary>
    public override object Clone() {
        var x = this.MemberwiseClone();
        return x;
    }
}
/// <summary>
/// Firewall connection settings. The port is kept in base.Mask, the user in Hash, the type and
/// auto-detect flag in options, the target in base.Body, and the enabled flag in IsFinal, which
/// defaults to true.
/// </summary>
internal sealed class FirewallSettings : ConnectionBase {
    private bool connected;
    private string authorization;
    private string host;
    private string password;
    private string label;
    private NavigatedEntityType.PropertyState options;
    public FirewallSettings() {
        this.options = new NavigatedEntityType.PropertyState();
        this.connected = false;
        this.authorization = "";
        this.host = "";
        this.password = "";
        base.Mask = 0;
        var z = 0;
        this.options.count=z;
        this.Hash = "";
        var tj = false;
        this.options.active=tj;
        base.Body = "";
        this.label = "";
        base.IsFinal = true;
    }

    /// <summary>
    /// The port is set before the type, so a port of 0 lets SetType choose a default port.
    /// </summary>
    public FirewallSettings(string host, string password, int port, int type, string user) {
        this.options = new NavigatedEntityType.PropertyState();
        this.connected = false;
        this.authorization = "";
        this.host = "";
        this.password = "";
        base.Mask = 0;
        var wvv = 0;
        this.options.count=wvv;
        this.Hash = "";
        var pRv = false;
        this.options.active=pRv;
        base.Body = "";
        this.label = "";
        base.IsFinal = true;
        this.SetHost(host);
        this.SetPassword(password);
        this.SetPort(port);
        this.SetType(type);
        this.SetUser(user);
    }

    public string GetAuthorization() {
        object i = this.authorization;
        return (string) i;
    }

    public string GetHost() {
        object z = this.host;
        return (string) z;
    }

    public string GetPassword() {
        System.IConvertible d = this.password;
        return d as string;
    }

    public int GetDnTag() {
        int B = base.Mask;
        return B;
    }

    /// <summary>
    /// Hides object.GetType and returns the firewall type number stored in options.count.
    /// </summary>
    public new int GetType() {
        int i = this.options.count;
        return i;
    }

    public string GetUser() {
        object n = this.Hash;
        return (string) n;
    }

    public bool IsConnected() {
        bool W = this.connected;
        return W;
    }

    public bool GetAutoDetect() {
        bool d = this.options.active;
        return d;
    }

    public string GetTarget() {
        System.Collections.IEnumerable r = base.Body;
        return r as string;
    }

    public string GetLabel() {
        object a = this.label;
        return (string) a;
    }

    /// <summary>
    /// Like the other connection setters, this throws error 211 while connected; null is stored as
    /// an empty string. A value set here stays until the next user or password change recomputes
    /// it.
    /// </summary>
    public void SetAuthorization(string I) {
        bool l = !this.connected;
        if (!l) {
            throw new CryptoException(211 , "Cannot change Firewall Authorization while connected.");
        }
        this.authorization = I != null ? I : "";
    }

    public void SetHost(string B) {
        bool u = !this.connected;
        if (!u) {
            throw new CryptoException(211 , "Cannot change Firewall Host while connected.");
        }
        this.host = B != null ? B : "";
    }

    public void SetPassword(string L) {
        bool w = !this.connected;
        if (!w) {
            throw new CryptoException(211 , "Cannot change Firewall Password while connected.");
        }
        this.password = L != null ? L : "";
        this.UpdateAuthorization();
    }

    public void SetPort(int d) {
        bool Q = !this.connected;
        if (!Q) {
            throw new CryptoException(211 , "Cannot change Firewall Port while connected.");
        }
        base.Mask = d;
    }

    public void SetType(int I) {
        bool E = !this.connected;
        if (!E) {
            throw new CryptoException(211 , "Cannot change Firewall Type while connected.");
        }
        var z = this;
        int x = I;
        z.options.count=x;
        // A default port is chosen only when no port is set and the type is not 0. For example,
        // SetType(1) with port 0 gives 80, SetType(2) gives 1080, and an existing port of 8080 is
        // kept.
        E = base.Mask != 0 || I == 0;
        if (!E) {
            base.Mask = I == 1 ? 80 : 1080;
        }
    }

    public void SetUser(string g) {
        bool o = !this.connected;
        if (!o) {
            throw new CryptoException(211 , "Cannot change Firewall User while connected.");
        }
        this.Hash = g != null ? g : "";
        this.UpdateAuthorization();
    }

    public void SetAutoDetect(bool s) {
        bool q = !this.connected;
        if (!q) {
            throw new CryptoException(211 , "Cannot change Firewall AutoDetect while connected.");
        }
        var F = this;
        bool O = s;
        F.options.active=O;
    }

    /// <summary>
    /// Target, label, enabled and connected can be changed while connected.
    /// </summary>
    public void SetTarget(string B) {
        base.Body = B;
    }

    public void SetLabel(string Q) {
        this.label = Q;
    }

    /// <summary>
    /// When the user and password are both empty the authorization is cleared. Otherwise the text
    /// "user:password" is passed through StreamCodec with a 65535 line length, and its output
    /// becomes the authorization string; a CryptoException from Process is ignored and whatever is
    /// in the buffer is used.
    /// </summary>
    private void UpdateAuthorization() {
        bool W = StringUtil.LengthOf<string>(this.Hash, 196, 231) != 0 || StringUtil.LengthOf<string>(this.password, 394, 425) != 0;
        object i;
        if (!W) {
            this.authorization = "";
        }
        else {
            i = new StreamCodec(null,new object());
            (i as StreamCodec).operation = 1;
            ((StreamCodec)i).SetLineLength(65535);
            ((StreamCodec)i).SetInputBytes(PemEncodingHelper.EncodeDefault(this.Hash + ":" + this.password));
            try {
                (i as StreamCodec).Process(2);
            } catch (CryptoException) {
            }
            this.authorization = PemEncodingHelper.DecodeAsciiOrLatin1(((StreamCodec)i).GetBuffer());
        }
    }

    public bool IsEnabled() {
        bool J = base.IsFinal;
        return J;
    }

    public void SetEnabled(bool l) {
        base.IsFinal = l;
    }

    public void SetConnected(bool Y) {
        this.connected = Y;
    }
}
/// <summary>
/// A form-data part that carries a plain string value instead of content.
/// </summary>
internal sealed class TextPart : MimeEntity {
    public TextPart() : this("", "") {
    }
    private bool needsEncoding = false;
    /// <summary>
    /// Field initializers run before either constructor body, so value exists when SetValue is
    /// called.
    /// </summary>
    private CharAppender.DocumentSettings value = new CharAppender.DocumentSettings();

    public TextPart(string iL, string P) {
        this.SetName(iL);
        this.SetValue(P);
        this.SetContentDisposition("form-data");
    }

    protected internal override string BuildContentTypeParameters() {
        System.IComparable s = "";
        return s as string;
    }

    /// <summary>
    /// Hides the base getter and returns the stored value, not the content type.
    /// </summary>
    public new string GetContentType() {
        System.IConvertible D = this.value.M;
        return D as string;
    }

    public void SetValue(string h) {
        var kE = this;
        System.IConvertible A = h;
        kE.value.M=A as string;
    }

    /// <summary>
    /// Setting a content type also records whether it is null or short (needsEncoding) and clears
    /// HeaderList; SetRawValue calls the base setter without either step.
    /// </summary>
    public override void SetContentType(string p) {
        this.needsEncoding = PemEncodingHelper.IsNullOrShort(p);
        base.SetContentType(p);
        TableInfoCollection.ClearArrayList<ArrayList>(this.HeaderList, 818, 849);
    }

    public void SetRawValue(string U) {
        base.SetContentType(U);
    }

    public bool NeedsEncoding() {
        bool C = this.needsEncoding;
        return C;
    }

    /// <summary>
    /// A shallow copy, so the clone shares the same value object as the original.
    /// </summary>
    public override object Clone() {
        var X = this.MemberwiseClone();
        return X;
    }
}
}
