/*
 * Puts setter/getter facades over three inner components (an encoder, a connection object and a
 * document processor) and holds the request state for HTTP-style calls. Each facade builds its
 * component in its constructor, passing itself twice, and applies default settings; an
 * AuthException during that setup is swallowed. Afterwards the setters rethrow AuthException as
 * ProviderException, while the getters let exceptions pass unchanged. Callback methods forward to
 * an optional sink or handler and do nothing when it is null. RequestBase fixes the call order for
 * each verb: store the Url if given, store the Verb, call the abstract Prepare, then ReadBody.
 */
namespace SqlFunctions {
	using System;
	using System.Data.Common;
	using System.Data.OleDb;
	using System.Data.SqlClient;
	using System.Net.Sockets;
	using System.Security.Permissions;
	using System.Text;
	
	
	/// <summary>
	/// Wraps a DistinguishedNameEncoder: writes go into it as CertificateInfo values, reads come
	/// back through encoder.B(), and Relay callbacks are passed on to an optional IMessageSink.
	/// </summary>
	internal class RequestBody : IRequestBody, IDisposable {
		
		internal static char[] Delimiters;
		
		/// <summary>
		/// Chains with a null sink, so every Relay overload becomes a no-op.
		/// </summary>
		public RequestBody() : 
				this(null) {
		}

		private DistinguishedNameEncoder encoder = null;

		private IMessageSink sink = null;

		/// <summary>
		/// If the encoder constructor throws AuthException, encoder stays null and every later read
		/// or write dereferences null. If a later setup call throws, the encoder is kept with only
		/// the settings applied before the failure.
		/// </summary>
		public RequestBody(IMessageSink c) {
			this.sink = c;
			try {
				this.encoder = new DistinguishedNameEncoder(this, this);
				this.encoder.y(ByteUtils.wy("MY"));
				this.encoder.V("");
				this.encoder.I(0);
			}
			catch (AuthException) {
			}
		}
		
		/// <summary>
		/// Safe to call more than once: the first call disposes the encoder and nulls the field,
		/// and later calls see null and return.
		/// </summary>
		public void Dispose() {
			bool c = encoder == null;
			if ((!(c))) {
				encoder.Dispose();
				encoder = null;
			}
		}
		
		/// <summary>
		/// The text is wrapped in a CertificateInfo before it reaches the encoder. AuthException is
		/// rethrown as ProviderException so callers handle a single exception type.
		/// </summary>
		public void WriteText(string c) {
			try {
				encoder.h(new CertificateInfo(c));
			}
			catch (AuthException e) {
				throw new ProviderException(e);
			}
		}
		
		/// <summary>
		/// Clones the array so later changes the caller makes to c do not reach the encoder's copy;
		/// a null array is passed through as null.
		/// </summary>
		public void WriteBytes(byte[] c) {
			try {
				encoder.h(new CertificateInfo(((byte[])(c != null ? ((byte[])(c.Clone())) : null))));
			}
			catch (AuthException e) {
				throw new ProviderException(e);
			}
		}
		
		/// <summary>
		/// The read methods fetch a fresh result from encoder.B() on every call and, unlike the
		/// writers, do not convert exceptions.
		/// </summary>
		public byte[] ReadBytes() {
			byte[] c = encoder.B().h();
			return c;
		}
		
		public string ReadText() {
			string c = encoder.B().tp();
			return c;
		}
		
		public string ReadContentType() {
			string c = encoder.B().ta();
			return c;
		}
		
		public string ReadEncoding() {
			string c = encoder.B().tm();
			return c;
		}
		
		/// <summary>
		/// Each Relay overload checks the sink for null and forwards its arguments unchanged to the
		/// matching sink method (Write, Emit, SendCode, SendDetailed, SendText). Being virtual,
		/// they can be overridden to intercept events without a sink.
		/// </summary>
		public virtual void Relay(byte[] c, string e, string g, string h, int i, int l) {
			bool m = this.sink == null;
			if ((!(m))) {
				this.sink.Write(c, e, g, h, i, l);
			}
		}
		
		public virtual void Relay(byte[] c, string e, string g, string h, bool i) {
			bool l = this.sink == null;
			if ((!(l))) {
				this.sink.Emit(c, e, g, h, i);
			}
		}
		
		public virtual void Relay(int c, string e) {
			bool g = this.sink == null;
			if ((!(g))) {
				this.sink.SendCode(c, e);
			}
		}
		
		public virtual void Relay(string c, int e, string g, int h) {
			bool i = this.sink == null;
			if ((!(i))) {
				this.sink.SendDetailed(c, e, g, h);
			}
		}
		
		public virtual void Relay(string c) {
			bool e = this.sink == null;
			if ((!(e))) {
				this.sink.SendText(c);
			}
		}
	}
	
	/// <summary>
	/// Adds nothing but constructors that forward the sink to RequestBody.
	/// </summary>
	internal class DefaultRequestBody : RequestBody {
		
		public DefaultRequestBody() : 
				this(null) {
		}
		
		public DefaultRequestBody(IMessageSink c) : 
				base(c) {
		}
	}
	
	/// <summary>
	/// Facade over an IHttpConnection: request settings go to the connection, and its event
	/// callbacks are forwarded to an optional HandlerBase.
	/// </summary>
	internal class HttpSession : IBlockWriter, IClientEvents, IDisposable {
		
		public HttpSession() : 
				this(null) {
		}

		private IHttpConnection connection = null;

		private HandlerBase handler = null;

		/// <summary>
		/// Defaults applied in order: empty strings, keep-alive false, zero counts and sizes, zero
		/// content length, and a timeout of 60. An AuthException during setup is ignored, so the
		/// connection may be null or only partly configured.
		/// </summary>
		public HttpSession(HandlerBase g) {
			this.handler = g;
			try {
				this.connection = new IHttpConnection(this, this);
				this.connection.kA("");
				this.connection.SU(false);
				this.connection.kp("");
				this.connection.ki(0);
				this.connection.kQ(0);
				this.connection.SetFilePath("");
				this.connection.kk("");
				this.connection.SendText("");
				this.connection.SetTimeout(60);
				this.connection.kB(0L);
				this.connection.Sw("");
				this.connection.kS("");
			}
			catch (AuthException) {
			}
		}
		
		/// <summary>
		/// Idempotent: disposes the connection once and nulls it, so a second call does nothing.
		/// </summary>
		public void Dispose() {
			bool g = connection == null;
			if ((!(g))) {
				connection.Dispose();
				connection = null;
			}
		}
		
		/// <summary>
		/// Replaces the handler; callbacks that arrive afterwards go to the new one, or are dropped
		/// if it is null.
		/// </summary>
		public void SetHandler(HandlerBase g) {
			this.handler = g;
		}
		
		public void SetKeepAlive(bool g) {
			try {
				connection.SU(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public int GetStatusCode() {
			int g = connection.Rw();
			return g;
		}
		
		public void SetRetryCount(int g) {
			try {
				connection.ki(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		/// <summary>
		/// Forwards the flag to connection.BeginConnect and wraps AuthException like the other
		/// setters.
		/// </summary>
		public void SetFollowRedirects(bool g) {
			try {
				connection.BeginConnect(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public string GetHost() {
			string g = connection.RT();
			return g;
		}
		
		public void SetHost(string g) {
			try {
				connection.SY(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		/// <summary>
		/// Adds to the collection returned by connection.RZ(); there is no try/catch here, so
		/// errors propagate unwrapped.
		/// </summary>
		public void AddHeader(string g, string l) {
			connection.RZ().Add(new HeaderEntry2(g, l));
		}
		
		/// <summary>
		/// Gives the connection a new ProxySettings object. The Write* setters below change
		/// whatever GetFirewallSettings returns, so calling Send after them hands over a fresh
		/// ProxySettings object.
		/// </summary>
		public void Send() {
			try {
				connection.SetFirewallSettings(new ProxySettings());
			}
			catch (AuthException g) {
				throw new ProviderException(g);
			}
		}

		/// <summary>
		/// Setter mapping on the firewall settings object: WriteInt sets proxy type, WriteString
		/// host, WriteLine password, WriteNumber port, WriteText user.
		/// </summary>
		public void WriteInt(int g) {
			try {
				connection.GetFirewallSettings().SetProxyType(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public void WriteString(string g) {
			try {
				connection.GetFirewallSettings().SetHost(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public void WriteLine(string g) {
			try {
				connection.GetFirewallSettings().SetPassword(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public void WriteNumber(int g) {
			try {
				connection.GetFirewallSettings().SetPort(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public void WriteText(string g) {
			try {
				connection.GetFirewallSettings().SetUser(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public int GetRetryCount() {
			int g = connection.RU();
			return g;
		}
		
		/// <summary>
		/// Writes the same connection value that the constructor set to 0 with kQ.
		/// </summary>
		public void SetBufferSize(int g) {
			try {
				connection.kQ(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public void SetMethod(string g) {
			try {
				connection.kF(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public void SetAccept(string g) {
			try {
				connection.kH(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public void SetAgent(string g) {
			try {
				connection.SetLocalHost(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public void SetReferer(string g) {
			try {
				connection.kO(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public string GetContentType() {
			string g = connection.Rd();
			return g;
		}
		
		public void SetCharset(string g) {
			try {
				connection.kk(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public byte[] GetBody() {
			byte[] g = connection.RH();
			return g;
		}
		
		public void SetBody(byte[] g) {
			try {
				connection.SL(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		/// <summary>
		/// Host and port travel together as one ProxyConfig, for example ("proxy", 8080).
		/// </summary>
		public void SetProxyAddress(string g, int l) {
			try {
				connection.Sd(new ProxyConfig(g, l));
			}
			catch (AuthException p) {
				throw new ProviderException(p);
			}
		}
		
		/// <summary>
		/// These five setters change the object returned by connection.RL(): SetMaxLength sets
		/// scheme, SetFlag bypass-on-local, SetName password, SetLimit forced scheme, SetValue
		/// username.
		/// </summary>
		public void SetMaxLength(int g) {
			try {
				connection.RL().SetScheme(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public void SetFlag(bool g) {
			try {
				connection.RL().SetBypassOnLocal(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public void SetName(string g) {
			try {
				connection.RL().SetPassword(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public void SetLimit(int g) {
			try {
				connection.RL().SetForcedScheme(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public void SetValue(string g) {
			try {
				connection.RL().SetUsername(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public void SetPath(string g) {
			try {
				connection.kn(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		/// <summary>
		/// The four arguments are packed in order into a single CertificateInfo passed to SetMeta.
		/// </summary>
		public void Write(int g, string l, string p, string q) {
			try {
				connection.SetMeta(new CertificateInfo(g, l, p, q));
			}
			catch (AuthException u) {
				throw new ProviderException(u);
			}
		}
		
		public string GetStatusText() {
			string g = connection.RK();
			return g;
		}
		
		/// <summary>
		/// Overrides the 60 set by the constructor.
		/// </summary>
		public void SetTimeoutSeconds(int g) {
			try {
				connection.SetTimeout(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public byte[] GetResponseBody() {
			byte[] g = connection.SO();
			return g;
		}
		
		public void SetContentLength(long g) {
			try {
				connection.kB(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public string GetServerName() {
			string g = connection.SR();
			return g;
		}
		
		public string GetRequestUri() {
			string g = connection.RV();
			return g;
		}
		
		public void SetUri(string g) {
			try {
				connection.Sw(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public string GetUserAgent() {
			string g = connection.Re();
			return g;
		}
		
		public void SetVersion(string g) {
			try {
				connection.kS(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		/// <summary>
		/// Returns the connection's answer for the key g; AuthException becomes ProviderException.
		/// </summary>
		public string Lookup(string g) {
			try {
				return connection.ConfigureProperty(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public void Register(string g) {
			try {
				connection.SetEncoding(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public void Verify(string g) {
			try {
				connection.C(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public void Bind(string g) {
			try {
				connection.t(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		public void Unbind(string g) {
			try {
				connection.J(g);
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		/// <summary>
		/// The stream must actually be a StreamWrapper2. Any other Stream type throws
		/// InvalidCastException, which is not an AuthException and so is not wrapped.
		/// </summary>
		public void SetStream(System.IO.Stream g) {
			try {
				connection.X(((StreamWrapper2)(g)));
			}
			catch (AuthException l) {
				throw new ProviderException(l);
			}
		}
		
		/// <summary>
		/// Event forwarders: each checks the handler for null, then passes its arguments unchanged
		/// to a HandlerBase method. Overloads of O and j on the handler are chosen by argument
		/// types.
		/// </summary>
		public virtual void WriteNamed(int g, string l) {
			bool p = this.handler == null;
			if ((!(p))) {
				this.handler.O(g, l);
			}
		}
		
		public virtual void WriteTagged(string g, int l, string p) {
			bool q = this.handler == null;
			if ((!(q))) {
				this.handler.H(g, l, p);
			}
		}
		
		public virtual void WriteRecordLine(int g, string l) {
			bool p = this.handler == null;
			if ((!(p))) {
				this.handler.d(g, l);
			}
		}
		
		public virtual void WriteCode(int g) {
			bool l = this.handler == null;
			if ((!(l))) {
				this.handler.T(g);
			}
		}
		
		public virtual void WriteSlot(int g, string l) {
			bool p = this.handler == null;
			if ((!(p))) {
				this.handler.e(g, l);
			}
		}
		
		public virtual void WriteMeta(string g, string l) {
			bool p = this.handler == null;
			if ((!(p))) {
				this.handler.M(g, l);
			}
		}
		
		public virtual void WriteTriple(int g, string l, string p) {
			bool q = this.handler == null;
			if ((!(q))) {
				this.handler.r(g, l, p);
			}
		}
		
		public virtual void WriteFlags(string g, bool[] l) {
			bool p = this.handler == null;
			if ((!(p))) {
				this.handler.w(g, l);
			}
		}
		
		public virtual void WriteHeaderRow(string g, string l, string p, string q, string u, bool z) {
			bool ag = this.handler == null;
			if ((!(ag))) {
				this.handler.j(g, l, p, q, u, z);
			}
		}
		
		/// <summary>
		/// The explicit interface members route to the virtual OnText and OnPayload, so subclasses
		/// can override the behaviour behind IClientEvents.
		/// </summary>
		void IClientEvents.NotifyMessage(string g) { OnText(g); }
		void IClientEvents.ValidateServerCertificate(byte[] g, string l, string p, string q, bool[] u) { OnPayload(g, l, p, q, u); }

		public virtual void OnPayload(byte[] g, string l, string p, string q, bool[] u) {
			bool z = this.handler == null;
			if ((!(z))) {
				this.handler.j(g, l, p, q, u);
			}
		}
		
		public virtual void OnText(string g) {
			bool l = this.handler == null;
			if ((!(l))) {
				this.handler.x(g);
			}
		}
		
		public virtual void WriteIndex(int g) {
			bool l = this.handler == null;
			if ((!(l))) {
				this.handler.O(g);
			}
		}
		
		public virtual void WriteEntry(string g, int l, string p) {
			bool q = this.handler == null;
			if ((!(q))) {
				this.handler.U(g, l, p);
			}
		}
		
		public virtual void WriteBlock(int g, long l, int p, byte[] q) {
			bool u = this.handler == null;
			if ((!(u))) {
				this.handler.j(g, l, p, q);
			}
		}
	}
	
	/// <summary>
	/// Only forwards its constructor argument; base(g) needs ClientHandler to be usable as a
	/// HandlerBase.
	/// </summary>
	internal class DefaultHttpSession : HttpSession {
		
		public DefaultHttpSession() : 
				this(null) {
		}
		
		public DefaultHttpSession(ClientHandler g) : 
				base(g) {
		}
	}
	

	/// <summary>
	/// Facade over a DocumentProcessor: settings and a Flush that runs Process go in, results are
	/// read back through getters, and processor events are forwarded to an optional FlattenerBase.
	/// </summary>
	internal class HeaderCollection : HeaderCollectionBase, IDisposable {
		
		public HeaderCollection() : 
				this(null) {
		}

		private DocumentProcessor processor = null;

		private FlattenerBase handler = null;
		
		/// <summary>
		/// Defaults: trimming and literal collection on, keep-open off, all string settings empty.
		/// An AuthException here is swallowed, leaving processor null or partly set up.
		/// </summary>
		public HeaderCollection(FlattenerBase c) {
			this.handler = c;
			try {
				this.processor = new DocumentProcessor(this, this);
				this.processor.SetTrimming(true);
				this.processor.SetInputText("");
				this.processor.SetInputFile("");
				this.processor.SetBuffer("");
				this.processor.SetThreadCulture("");
				this.processor.SetKeepOpen(false);
				this.processor.SetCollectLiterals(true);
				this.processor.SetEncoding("");
				this.processor.SetRecordToFile("");
				this.processor.SetSeparator("");
				this.processor.ConfigureProperty("");
			}
			catch (AuthException) {
			}
		}
		
		public void Dispose() {
			bool c = processor == null;
			if ((!(c))) {
				processor.Dispose();
				processor = null;
			}
		}
		
		/// <summary>
		/// Setter mapping: SetEnabled sets trimming, SetName sets the input text, Remove sets the
		/// separator.
		/// </summary>
		public void SetEnabled(bool c) {
			try {
				processor.SetTrimming(c);
			}
			catch (AuthException e) {
				throw new ProviderException(e);
			}
		}

		public void SetName(string c) {
			try {
				processor.SetInputText(c);
			}
			catch (AuthException e) {
				throw new ProviderException(e);
			}
		}
		
		/// <summary>
		/// Counts the collection returned by processor.IsMonoRuntime(); the getters here do not
		/// wrap exceptions.
		/// </summary>
		public int GetCount() {
			int c = processor.IsMonoRuntime().Count;
			return c;
		}
		
		public string GetKey() {
			string c = processor.GetEncoding();
			return c;
		}
		
		public int GetSize() {
			int c = processor.GetDepth();
			return c;
		}
		
		public string GetValue() {
			string c = processor.GetSynchronizeEvents();
			return c;
		}
		
		public void Remove(string c) {
			try {
				processor.SetSeparator(c);
			}
			catch (AuthException e) {
				throw new ProviderException(e);
			}
		}
		
		public string GetLast() {
			string c = processor.GetLastMessage();
			return c;
		}
		
		/// <summary>
		/// Calls ConfigureProperty through the SessionBase type of the processor, which picks that
		/// type's member of the name.
		/// </summary>
		public string Find(string c) {
			try {
				return ((SessionBase)(processor)).ConfigureProperty(c);
			}
			catch (AuthException e) {
				throw new ProviderException(e);
			}
		}
		
		/// <summary>
		/// GetIndex and GetItem take a position c and ask the processor for the child count and the
		/// name at that position.
		/// </summary>
		public int GetIndex(int c) {
			try {
				return processor.CountChildrenAt(c);
			}
			catch (AuthException e) {
				throw new ProviderException(e);
			}
		}
		
		public string GetItem(int c) {
			try {
				return processor.NameAt(c);
			}
			catch (AuthException e) {
				throw new ProviderException(e);
			}
		}
		
		public int CountItems() {
			try {
				return processor.GetUseCustomAwtEventQueue();
			}
			catch (AuthException c) {
				throw new ProviderException(c);
			}
		}
		
		/// <summary>
		/// Runs the processor on the input set so far, so SetName (input text) must come first for
		/// Process to see it.
		/// </summary>
		public void Flush() {
			try {
				processor.Process();
			}
			catch (AuthException c) {
				throw new ProviderException(c);
			}
		}
		
		/// <summary>
		/// Each On* method forwards one string, or an int and a string, to a FlattenerBase method
		/// and does nothing when no handler is set.
		/// </summary>
		public virtual void OnAdd(string c) {
			bool e = this.handler == null;
			if ((!(e))) {
				this.handler.d(c);
			}
		}
		
		public virtual void OnRemove(string c) {
			bool e = this.handler == null;
			if ((!(e))) {
				this.handler.e(c);
			}
		}
		
		public virtual void OnSet(int c, string e) {
			bool g = this.handler == null;
			if ((!(g))) {
				this.handler.Q(c, e);
			}
		}
		
		public virtual void OnLookup(string c) {
			bool e = this.handler == null;
			if ((!(e))) {
				this.handler.M(c);
			}
		}
		
		public virtual void OnCopy(string c) {
			bool e = this.handler == null;
			if ((!(e))) {
				this.handler.w(c);
			}
		}
		
		public virtual void OnDelete(string c) {
			bool e = this.handler == null;
			if ((!(e))) {
				this.handler.Q(c);
			}
		}
	}
	
	internal class DefaultHeaderCollection : HeaderCollection {
		
		public DefaultHeaderCollection() : 
				this(null) {
		}
		
		public DefaultHeaderCollection(CollectionHandler c) : 
				base(c) {
		}
		
		/// <summary>
		/// Sets the input text, then processes it; swapping the two calls would process the old
		/// input.
		/// </summary>
		public void Reload(string c) {
			this.SetName(c);
			this.Flush();
		}
	}
	
	/// <summary>
	/// A command whose description declares one required input, connectionid. Execute reads that
	/// value and closes the matching pooled HTTP connections.
	/// </summary>
	internal class CloseConnectionHandler : Definition {
		
		public string GetDescription() {
			string c = "<mirorel:info desc=\'Close the alive http connections.\'><input name=\'connectionid\' de" 
						+ "sc=\'The connection id.\' required=\'true\' /></mirorel:info>";
			return c;
		}
		
		/// <summary>
		/// The "connectionid" key must match the input name in GetDescription.
		/// </summary>
		public void Execute(ElementFactory c) {
			HttpConnection.ClosePooledConnections(c.pN("connectionid"));
		}
		
		public CloseConnectionHandler() {
		}
	}
	
	/// <summary>
	/// Shared state and helpers for HTTP requests. Subclasses do the actual exchange in Prepare and
	/// expose results through the Read* members. The verb methods below depend on Prepare running
	/// before ReadBody.
	/// </summary>
	internal abstract class RequestBase : RequestComponent {
		
		protected internal ElementFactory RequestInfo;
		
		protected internal abstract void Prepare();
		
		public abstract void SetCredentials(string p0, string p1);
		
		public abstract string ReadResponseText();
		
		public abstract string ReadUrl();
		
		public abstract int ReadStatusCode();
		
		public abstract string ReadErrorText();
		
		public abstract string ReadBody();
		
		public abstract byte[] ReadBytes();
		
		public abstract System.IO.Stream OpenStream();
		
		protected internal string Url = null;
		
		/// <summary>
		/// Headers, QueryParams and FormData are replaced with new maps by Reset. FormFields and
		/// FileFields are never reset here.
		/// </summary>
		protected internal ExtraInfoMap Headers = new ExtraInfoMap();
		
		protected internal string[] KeyNames = null;
		
		protected internal string[] Keys = null;
		
		protected internal string[] Values = null;
		
		protected internal string ContentText = null;
		
		protected internal string ResponseText = null;
		
		protected internal string UserAgent = "";
		
		protected internal string Referer = "";
		
		protected internal string Origin = "";
		
		protected internal string Authorization = "";
		
		protected internal string Proxy = null;
		
		/// <summary>
		/// Held as the string "false", not a bool.
		/// </summary>
		protected internal string Chunked = "false";
		
		/// <summary>
		/// Starts at -1; ContentLength and MaxRedirects are only stored and returned here.
		/// </summary>
		protected internal int ContentLength = -1;
		
		protected internal string Cookie = null;
		
		protected internal string Encoding = null;
		
		protected internal string Range = null;
		
		protected internal string Ranges = null;
		
		protected internal string Decompression = "auto";
		
		protected internal string Language = null;
		
		protected internal int MaxRedirects = -1;
		
		protected internal string Location = null;
		
		protected internal string Connection = null;
		
		protected internal string Boundary = null;
		
		protected internal ExtraInfoMap QueryParams = new ExtraInfoMap();
		
		protected internal int TimeoutSeconds = 60;
		
		protected internal string Scheme = null;
		
		protected internal string LocalPath = null;
		
		protected internal string Filename = null;
		
		protected internal string Verb = null;
		
		protected internal string Mime = null;
		
		protected internal byte[] RawBody = null;
		
		protected internal bool AutoRedirect = true;
		
		protected internal ExtraInfoMap FormFields = new ExtraInfoMap();
		
		protected internal ExtraInfoMap FileFields = new ExtraInfoMap();
		
		/// <summary>
		/// PostBody and PutBody start as empty arrays rather than null.
		/// </summary>
		protected internal byte[] PostBody = new byte[0];
		
		protected internal byte[] PutBody = new byte[0];
		
		protected internal ExtraInfoMap FormData = new ExtraInfoMap();
		
		protected internal string MultipartName = null;
		
		protected internal byte[] Payload = null;
		
		/// <summary>
		/// Only "1.0" or "1.1" are stored here, through SetProtocolVersion.
		/// </summary>
		protected internal string ProtocolVersion = "1.1";
		
		protected internal string UrlKind = "URL";
		
		protected internal string Cache = null;
		
		protected internal bool KeepAlive = true;
		
		protected internal string TextEncoding = "utf-8";
		
		protected internal string ContentDisposition = null;
		
		protected internal string Authority = "";
		
		protected internal string Fragment = "";
		
		protected internal string Certificate = null;
		
		protected internal ClientHandler Handler = null;
		
		protected internal string ClientCert = null;
		
		protected internal int RetryCount = 1;
		
		protected internal string ProxyUrl = null;
		
		protected internal string ProxyCredentials = null;
		
		protected internal bool IsClosed = false;
		
		public RequestBase() {
		}
		
		/// <summary>
		/// Joins the map entries as key=value pairs separated by "&amp;", in the order the map
		/// enumerates them. The separator goes before every pair except the first, so there is no
		/// leading or trailing "&amp;". Keys are URL-encoded, and values through EscapeSingleQuote.
		/// An empty map yields "".
		/// </summary>
		protected internal string BuildQueryString(ExtraInfoMap n) {
			TextBuilder q = new TextBuilder();
			ListEnumerator u = n.q();
			while (u.HasMore()) {
				string z = ((string)(u.NextItem()));
				bool ah = q.W() <= 0;
				if ((!(ah))) {
					q.TO("&");
				}
				// A null key is encoded as "", giving "=value". A key such as "a b" becomes
				// "a%20b".
				q.TO(Uri.EscapeDataString(z ?? ""));
				q.TO("=");
				q.TO(Utilities.EscapeSingleQuote(((string)(n.l(z)))));
			}
			string ag = q.ToString();
			return ag;
		}
		
		public void AddFormField(string n, string q) {
			this.FormData.a(n, q);
		}
		
		public void SetHandler(ClientHandler n) {
			this.Handler = n;
		}
		
		public void AddHeader(string n, string q) {
			this.Headers.a(n, q);
		}
		
		/// <summary>
		/// The overloads without a URL reuse Url from SetUrl or an earlier call. Each stores the
		/// lowercase verb, runs Prepare, and returns ReadBody.
		/// </summary>
		public string Get() {
			this.Verb = "get";
			this.Prepare();
			string n = this.ReadBody();
			return n;
		}
		
		public string Get(string n) {
			this.Url = n;
			this.Verb = "get";
			this.Prepare();
			string q = this.ReadBody();
			return q;
		}
		
		public string Post() {
			this.Verb = "post";
			this.Prepare();
			string n = this.ReadBody();
			return n;
		}
		
		public string Post(string n) {
			this.Url = n;
			this.Verb = "post";
			this.Prepare();
			string q = this.ReadBody();
			return q;
		}
		
		public string Put() {
			this.Verb = "put";
			this.Prepare();
			string n = this.ReadBody();
			return n;
		}
		
		public string Put(string n) {
			this.Url = n;
			this.Verb = "put";
			this.Prepare();
			string q = this.ReadBody();
			return q;
		}
		
		public string Delete() {
			this.Verb = "delete";
			this.Prepare();
			string n = this.ReadBody();
			return n;
		}
		
		public string Delete(string n) {
			this.Url = n;
			this.Verb = "delete";
			this.Prepare();
			string q = this.ReadBody();
			return q;
		}
		
		public string Head() {
			this.Verb = "head";
			this.Prepare();
			string n = this.ReadBody();
			return n;
		}
		
		public string Head(string n) {
			this.Url = n;
			this.Verb = "head";
			this.Prepare();
			string q = this.ReadBody();
			return q;
		}
		
		/// <summary>
		/// Upload has only the URL form and uses the verb "upload".
		/// </summary>
		public string Upload(string n) {
			this.Url = n;
			this.Verb = "upload";
			this.Prepare();
			string q = this.ReadBody();
			return q;
		}
		
		/// <summary>
		/// Clears headers, key arrays, query parameters, the local path and form data. Url, Verb,
		/// cookies, timeouts, FormFields and FileFields keep their values. Maps passed in earlier
		/// through SetHeaders or SetQueryParams are detached, not emptied.
		/// </summary>
		public void Reset() {
			this.Headers = new ExtraInfoMap();
			this.KeyNames = null;
			this.Keys = null;
			this.QueryParams = new ExtraInfoMap();
			this.LocalPath = null;
			this.FormData = new ExtraInfoMap();
		}
		
		public ExtraInfoMap GetFormFields() {
			ExtraInfoMap n = this.FormFields;
			return n;
		}
		
		public ExtraInfoMap GetFileFields() {
			ExtraInfoMap n = this.FileFields;
			return n;
		}
		
		public string GetAuthority() {
			string n = this.Authority;
			return n;
		}
		
		public string GetFragment() {
			string n = this.Fragment;
			return n;
		}
		
		public string GetProtocolVersion() {
			string n = this.ProtocolVersion;
			return n;
		}
		
		/// <summary>
		/// Trace: null gives "1.1"; "1.0" or "1" gives "1.0"; "1.1" gives "1.1". Anything else, for
		/// example "2" or " 1.1" with a space, throws LocalizedFailure. The comparisons are exact.
		/// </summary>
		public void SetProtocolVersion(string n) {
			bool q = (n == null);
			if ((!(q))) {
				q = ((!(n.Equals("1.0")))
							&& (!(n.Equals("1"))));
				if ((!(q))) {
					this.ProtocolVersion = "1.0";
				}
				else {
					q = (!(n.Equals("1.1")));
					if ((!(q))) {
						this.ProtocolVersion = "1.1";
					}
					else {
						throw new LocalizedFailure(("Unknown HTTP Protocol version: " 
										+ n));
					}
				}
			}
			else {
				this.ProtocolVersion = "1.1";
			}
		}
		
		public string GetUrl() {
			string n = this.Url;
			return n;
		}
		
		public void SetUrl(string n) {
			this.Url = n;
		}
		
		/// <summary>
		/// Stores the caller's map itself, so later AddHeader calls write into that same map.
		/// </summary>
		public void SetHeaders(ExtraInfoMap n) {
			this.Headers = n;
		}
		
		public ExtraInfoMap GetHeaders() {
			ExtraInfoMap n = this.Headers;
			return n;
		}
		
		public string GetContentText() {
			string n = this.ContentText;
			return n;
		}
		
		public void SetContentText(string n) {
			this.ContentText = n;
		}
		
		public string GetResponseText() {
			string n = this.ResponseText;
			return n;
		}
		
		public void SetResponseText(string n) {
			this.ResponseText = n;
		}
		
		public string GetUserAgent() {
			string n = this.UserAgent;
			return n;
		}
		
		public void SetUserAgent(string n) {
			this.UserAgent = n;
		}
		
		public string GetProxy() {
			string n = this.Proxy;
			return n;
		}
		
		public void SetProxy(string n) {
			this.Proxy = n;
		}
		
		public void SetContentLength(int n) {
			this.ContentLength = n;
		}
		
		public int GetContentLength() {
			int n = this.ContentLength;
			return n;
		}
		
		public void SetCookie(string n) {
			this.Cookie = n;
		}
		
		public string GetCookie() {
			string n = this.Cookie;
			return n;
		}
		
		public void SetEncoding(string n) {
			this.Encoding = n;
		}
		
		public string GetEncoding() {
			string n = this.Encoding;
			return n;
		}
		
		public void SetRange(string n) {
			this.Range = n;
		}
		
		public string GetRange() {
			string n = this.Range;
			return n;
		}
		
		public void SetRanges(string n) {
			this.Ranges = n;
		}
		
		public string GetRanges() {
			string n = this.Ranges;
			return n;
		}
		
		public void SetDecompression(string n) {
			this.Decompression = n;
		}
		
		public string GetDecompression() {
			string n = this.Decompression;
			return n;
		}
		
		public void SetLanguage(string n) {
			this.Language = n;
		}
		
		public string GetLanguage() {
			string n = this.Language;
			return n;
		}
		
		public void SetMaxRedirects(int n) {
			this.MaxRedirects = n;
		}
		
		public int GetMaxRedirects() {
			int n = this.MaxRedirects;
			return n;
		}
		
		public void SetLocation(string n) {
			this.Location = n;
		}
		
		public string GetLocation() {
			string n = this.Location;
			return n;
		}
		
		public void SetConnection(string n) {
			this.Connection = n;
		}
		
		public string GetConnection() {
			string n = this.Connection;
			return n;
		}
		
		public string GetBoundary() {
			string n = this.Boundary;
			return n;
		}
		
		public void SetBoundary(string n) {
			this.Boundary = n;
		}
		
		public ExtraInfoMap GetQueryParams() {
			ExtraInfoMap n = this.QueryParams;
			return n;
		}
		
		public void SetQueryParams(ExtraInfoMap n) {
			this.QueryParams = n;
		}
		
		/// <summary>
		/// Adds to the current QueryParams map, which may be one supplied through SetQueryParams.
		/// </summary>
		public void AddQueryParam(string n, string q) {
			this.QueryParams.a(n, q);
		}
		
		public int GetTimeoutSeconds() {
			int n = this.TimeoutSeconds;
			return n;
		}
		
		public void SetTimeoutSeconds(int n) {
			this.TimeoutSeconds = n;
		}
		
		public string GetScheme() {
			string n = this.Scheme;
			return n;
		}
		
		public string GetLocalPath() {
			string n = this.LocalPath;
			return n;
		}
		
		public void SetSource(string n) {
			this.SetLocalPath(n);
		}
		
		/// <summary>
		/// A non-empty LocalPath wins over form data. Otherwise, empty FormData returns LocalPath
		/// as it is (null or ""), and non-empty FormData returns its query string. Example:
		/// LocalPath null and FormData {x:1} give "x=1"; LocalPath "abc" gives "abc" even with form
		/// data.
		/// </summary>
		public string BuildRequestBody() {
			string n;
			bool q = (((this.LocalPath != null)
						&& (!(this.LocalPath.Equals(""))))
						|| (this.FormData.W() <= 0));
			if ((!(q))) {
				n = this.BuildQueryString(this.FormData);
			}
			else {
				n = this.LocalPath;
			}
			return n;
		}
		
		public void SetLocalPath(string n) {
			bool q = Utilities.IsNullOrEmpty(n);
			if ((!(q))) {
				q = (!(n.StartsWith("file://")));
				if ((!(q))) {
					this.LocalPath = Utilities.ReadAllText(StringUtil.u(n, "file://".Length));
				}
				else {
					this.LocalPath = n;
				}
			}
		}
		
		public void SetFilename(string n) {
			this.Filename = n;
		}
		
		public string GetFilename() {
			string n = this.Filename;
			return n;
		}
		
		/// <summary>
		/// AutoRedirect starts true; these accessors only store and return it.
		/// </summary>
		public bool IsAutoRedirect() {
			bool n = this.AutoRedirect;
			return n;
		}
		
		public void SetAutoRedirect(bool n) {
			this.AutoRedirect = n;
		}
		
		public string GetContentDisposition() {
			string n = this.ContentDisposition;
			return n;
		}
		
		public void SetContentDisposition(string n) {
			this.ContentDisposition = n;
		}
	}
}
