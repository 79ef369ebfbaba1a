/*
 * Holds proxy settings, header-line and header-parameter parsing, and an HTTP/2 session that
 * writes frames through an IHttpConnection. Http2Session resets its settings and flow-control
 * values, then sends the connection preface followed by a SETTINGS and a WINDOW_UPDATE frame. It
 * keeps only the most recently opened stream, whose odd identifiers advance by two. Each frame
 * class fills its payload and calls Http2Frame.Serialize for the common nine-byte header, and
 * Deserialize reads in the same order. HeadersFrame holds the HPACK-style integer and header-block
 * coding, which PushPromiseFrame and ContinuationFrame reuse with the session's remote settings
 * table.
 */
namespace SqlFunctions {
	using System;
	/// <summary>
	/// Proxy fields are locked while the connected flag is set. Every setter that throws code 211
	/// refuses changes until SetConnected(false). NoProxy, ProxyScheme, AllowFallback and Connected
	/// itself can change at any time.
	/// </summary>
	internal sealed class ProxySettings : CloneableBase {
		private bool connected = false;
		private string authorization = "";
		private string host = "";
		private string password = "";
		private int port = 0;
		private int proxyType = 0;
		private string user = "";
		private bool autoDetect = false;
		private string noProxy = "";
		private string proxyScheme = "";
		private bool allowFallback = true;
		public ProxySettings() {
		}
		public string GetAuthorization() {
			return authorization;
		}
		public string GetHost() {
			return host;
		}
		public string GetPassword() {
			return password;
		}
		public int GetPort() {
			return port;
		}
		public int GetProxyType() {
			return proxyType;
		}
		public string GetUser() {
			return user;
		}
		public bool GetConnected() {
			return connected;
		}
		public bool GetAutoDetect() {
			return autoDetect;
		}
		public string GetNoProxy() {
			return noProxy;
		}
		public string GetProxyScheme() {
			return proxyScheme;
		}
		public void SetAuthorization(string value) {
			if (connected) {
				throw new AuthException(211, "Cannot change Firewall Authorization while connected.");
			}
			// Null is stored as the empty string here and in the other locked string setters, so
			// the Length checks in UpdateAuthorization never meet null.
			authorization = value != null ? value : "";
		}
		public void SetHost(string value) {
			if (connected) {
				throw new AuthException(211, "Cannot change Firewall Host while connected.");
			}
			host = value != null ? value : "";
		}
		public void SetPassword(string value) {
			if (connected) {
				throw new AuthException(211, "Cannot change Firewall Password while connected.");
			}
			password = value != null ? value : "";
			// Changing the password recomputes authorization, which replaces any value set earlier
			// through SetAuthorization, so set user and password first.
			UpdateAuthorization();
		}
		public void SetPort(int value) {
			if (connected) {
				throw new AuthException(211, "Cannot change Firewall Port while connected.");
			}
			port = value;
		}
		public void SetProxyType(int value) {
			if (connected) {
				throw new AuthException(211, "Cannot change Firewall Type while connected.");
			}
			proxyType = value;
			// A default port is filled in only while no port is set. Type 1 gives 80 and any other
			// nonzero type gives 1080, so SetProxyType(2) on a fresh object leaves port 1080. Type
			// 0 leaves the port at 0, and a later SetPort still overrides the default.
			if (port == 0 && value != 0) {
				port = value == 1 ? 80 : 1080;
			}
		}
		public void SetUser(string value) {
			if (connected) {
				throw new AuthException(211, "Cannot change Firewall User while connected.");
			}
			user = value != null ? value : "";
			UpdateAuthorization();
		}
		public void SetAutoDetect(bool value) {
			if (connected) {
				throw new AuthException(211, "Cannot change Firewall AutoDetect while connected.");
			}
			autoDetect = value;
		}
		public void SetNoProxy(string value) {
			noProxy = value;
		}
		public void SetProxyScheme(string value) {
			proxyScheme = value;
		}
		/// <summary>
		/// When user and password are both empty, authorization becomes empty. Otherwise the text
		/// user + ":" + password is fed through a ByteEncoder, and the encoder's output, converted
		/// by ByteUtils, is stored.
		/// </summary>
		private void UpdateAuthorization() {
			ByteEncoder encoder;
			if (user.Length == 0 && password.Length == 0) {
				authorization = "";
			} else {
				encoder = new ByteEncoder(null, new object());
				encoder.A = 1;
				encoder.m(65535);
				encoder.R(ByteUtils.wy(user + ":" + password));
				// An AuthException from this call is swallowed, so authorization is still taken
				// from encoder.a() afterwards.
				try {
					encoder.D(2);
				} catch (AuthException) {
				}
				authorization = ByteUtils.wC(encoder.a());
			}
		}
		public bool GetAllowFallback() {
			return allowFallback;
		}
		public void SetAllowFallback(bool value) {
			allowFallback = value;
		}
		/// <summary>
		/// Has no connected check because it is the switch that locks and unlocks the other
		/// setters.
		/// </summary>
		public void SetConnected(bool value) {
			connected = value;
		}
	}
	internal sealed class HeaderLine : CloneableBase {
		/// <summary>
		/// Chains to the two-argument constructor with empty strings, so name and value never start
		/// as null.
		/// </summary>
		public HeaderLine() : this("", "") {}
		private string name = "";
		private string value = "";
		public HeaderLine(string name, string value) {
			this.name = name;
			this.value = value;
		}
		public string GetName() {
			return name;
		}
		public void SetValue(string value) {
			this.value = value;
		}
		public string GetValue() {
			return value;
		}
		/// <summary>
		/// Appended text is joined with one space unless the value is still empty: appending "b" to
		/// "a" gives "a b", and to "" gives "b".
		/// </summary>
		public void AppendValue(string text) {
			if (value.Length > 0) {
				value += " ";
			}
			value += text;
		}
		public bool MatchesName(string text) {
			return ByteUtils.S(text, name);
		}
	}
	/// <summary>
	/// One name=value parameter of a header value. The static ParseList splits a whole header value
	/// into these, joins numbered segments and decodes charset-tagged values.
	/// </summary>
	internal sealed class HeaderParameter {
		private string charset;
		private string language;
		/// <summary>
		/// Returns chars from start up to end, after optionally trimming whitespace at both ends
		/// and removing at most one double quote at each end. The quotes are removed independently,
		/// so "abc with only a leading quote still yields abc. The end &gt; start guards stop a
		/// range of only spaces or quotes from inverting.
		/// </summary>
		private static string ExtractToken(char[] chars, int start, int end, bool trim, bool unquote) {
			if (trim) {
				while (start < chars.Length && char.IsWhiteSpace(chars[start])) {
					start++;
				}
				while (end > start && char.IsWhiteSpace(chars[end - 1])) {
					end--;
				}
			}
			if (unquote) {
				if (start < end && chars[start] == '"') {
					start++;
				}
				if (start < end && chars[end - 1] == '"') {
					end--;
				}
			}
			return new string(chars, start, end - start);
		}
		public static NodeList Parse(string text) {
			return ParseList(text, ';');
		}
		/// <summary>
		/// Each byte 37 ('%') followed by at least two more bytes is replaced by ByteEncoder.B's
		/// result on the next two bytes, which are then skipped. A '%' among the last two bytes is
		/// kept as is. The bytes go into a ByteBuilder set to the parameter's charset, which
		/// produces the returned string.
		/// </summary>
		private static string DecodeExtendedValue(string value, string charset, string language) {
			byte[] bytes = ByteUtils.wU(value);
			ByteBuilder builder = new ByteBuilder();
			builder.SetEncoding(charset);
			int index = 0;
			while (index < bytes.Length) {
				byte current = bytes[index++];
				if (current == 37 && index + 1 < bytes.Length) {
					current = ByteEncoder.B(bytes, index);
					index += 2;
				}
				builder.AppendInt32(current);
			}
			return builder.ToTextWithEncoding();
		}
		/// <summary>
		/// Works in three passes. A character state machine splits name=value pairs, a second pass
		/// merges numbered segments and splits the charset'language'value form, and a third decodes
		/// every parameter marked as encoded. For example, a=1; b="x;y" yields a=1 and b=x;y,
		/// because the ';' inside the quotes does not end the value.
		/// </summary>
		public static NodeList ParseList(string text, char separator) {
			NodeList parameters = new NodeList();
			// State 0 scans a name up to '=' and state 1 scans a value up to an unquoted
			// separator.
			int state = 0;
			int start = 0;
			int position = 0;
			string name = "";
			string value = "";
			bool inQuotes = false;
			char[] chars = new char[0];
			string prefix, encodedCharset, encodedLanguage;
			HeaderParameter first;
			// Null or empty text leaves chars empty, so no loop runs and an empty list is
			// returned.
			if (text != null && text.Length > 0) {
				chars = text.ToCharArray();
			}
			for (position = 0; position < chars.Length; position++) {
				char current = chars[position];
				switch (state) {
					case 0 :
						// In state 0 a ';' restarts the name regardless of the separator argument.
						// A bare token without '=', such as flag in "flag;a=1", is therefore
						// dropped.
						if (current == ';') {
							start = position + 1;
						} else if (current == '=') {
							name = ExtractToken(chars, start, position, true, false);
							start = position + 1;
							state = 1;
						}
						break;
					case 1 :
						// Quotes toggle only while a value is being read, so a separator between
						// quotes stays part of the value. ExtractToken strips the outer quotes
						// afterwards.
						if (current == '"') {
							inQuotes = !inQuotes;
						} else if (current == separator && !inQuotes) {
							value = ExtractToken(chars, start, position, true, true);
							parameters.S(new HeaderParameter(name, value));
							start = position + 1;
							state = 0;
						}
						break;
				}
			}
			// A value still open when the text ends is closed here, so the last pair needs no
			// trailing separator. A name whose '=' never arrives is lost.
			if (state == 1) {
				value = ExtractToken(chars, start, position, true, true);
				parameters.S(new HeaderParameter(name, value));
			}
			prefix = "";
			encodedCharset = "";
			encodedLanguage = "";
			first = null;
			for (int index = 0; index < parameters.C(); index++) {
				HeaderParameter parameter = (HeaderParameter) parameters.a(index);
				name = parameter.GetName();
				value = parameter.GetValue();
				// A name containing *0 after its first character starts a run of numbered
				// segments. The prefix is recorded, and this parameter becomes the one that later
				// segments are merged into.
				int marker = name.IndexOf("*0");
				if (marker > 0) {
					prefix = ByteUtils.B(name, 0, marker + 1);
					first = parameter;
					parameter.SetName(ByteUtils.B(name, 0, marker));
				}
				// A name ending in * marks an extended value. Only a name without the *0 marker
				// has its trailing * handled here, because a *0 name was already renamed above.
				if (name.EndsWith("*")) {
					if (marker < 0) {
						parameter.SetName(ByteUtils.B(name, 0, name.Length - 1));
					}
					int open = value.IndexOf('\'', 0);
					int close = value.IndexOf('\'', open + 1);
					// Charset and language are split off only when the first quote is not at
					// position 0 and a second quote follows: utf-8'en'abc gives charset utf-8,
					// language en and value abc. Otherwise the whole value is kept but is still
					// marked encoded.
					if (open > 0 && close > open) {
						encodedCharset = ByteUtils.B(value, 0, open);
						encodedLanguage = ByteUtils.B(value, open + 1, close);
						value = ByteUtils.V(value, close + 1);
						parameter.charset = encodedCharset;
						parameter.language = encodedLanguage;
					}
					parameter.isEncoded = true;
					parameter.SetValue(value);
				}
				// While a segment run is open, a parameter whose name starts with the prefix has
				// its value appended to the first segment's value. Any other name ends the run.
				if (first != null && marker < 0) {
					if (name.StartsWith(prefix)) {
						first.SetValue(first.GetValue() + value);
						parameters.q(index);
					} else {
						first = null;
						prefix = "";
					}
					// The index is stepped back in both branches, so the same slot is examined
					// again on the next pass. After a run ends, that second look handles the
					// parameter as an ordinary one.
					index--;
				}
			}
			// Decoding waits until merging is done, so escapes that span joined segments are
			// decoded over the full merged value.
			for (int index = 0; index < parameters.C(); index++) {
				HeaderParameter parameter = (HeaderParameter) parameters.a(index);
				if (parameter.isEncoded) {
					parameter.Decode();
				}
			}
			return parameters;
		}
		public static bool ContainsName(NodeList parameters, string name) {
			for (int index = 0; index < parameters.C(); index++) {
				HeaderParameter parameter = (HeaderParameter) parameters.a(index);
				if (parameter.MatchesName(name)) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Returns the value of the first matching parameter, or the empty string when none
		/// matches. Callers therefore cannot tell a missing parameter from an empty value.
		/// </summary>
		public static string GetValueByName(NodeList parameters, string name) {
			for (int index = 0; index < parameters.C(); index++) {
				HeaderParameter parameter = (HeaderParameter) parameters.a(index);
				if (parameter.MatchesName(name)) {
					return parameter.GetValue();
				}
			}
			return "";
		}
		private string name = "";
		private string value = "";
		private bool isEncoded = false;
		public HeaderParameter(string name, string value) {
			this.name = name;
			this.value = value;
		}
		public void SetName(string name) {
			this.name = name;
		}
		public string GetName() {
			return name;
		}
		public void SetValue(string value) {
			this.value = value;
		}
		public string GetValue() {
			return value;
		}
		public bool MatchesName(string text) {
			return ByteUtils.S(text, name);
		}
		/// <summary>
		/// Renders the pair with the value wrapped in double quotes, so name a with value 1 gives
		/// a="1".
		/// </summary>
		public override string ToString() {
			return name + "=\"" + value + "\"";
		}
		private void Decode() {
			if (isEncoded) {
				value = DecodeExtendedValue(value, charset, language);
			}
		}
	}
	/// <summary>
	/// Keeps the local and remote settings tables, the flow-control counters and the single current
	/// stream for one connection. Most writes are forwarded to the IHttpConnection passed to the
	/// constructor.
	/// </summary>
	internal sealed class Http2Session {
		public SettingsTable GetLocalSettings() {
			return localTable;
		}
		public SettingsTable GetRemoteSettings() {
			return remoteTable;
		}
		public int GetAvailableBytes() {
			return connection.SS();
		}
		public int GetLastStreamId() {
			return lastStreamId;
		}
		public int GetWindowSize() {
			return windowSize;
		}
		public int GetRemoteWindowSize() {
			return remoteWindowSize;
		}
		public int GetMaxFrameSize() {
			return maxFrameSize;
		}
		public string GetAuthority() {
			return authority;
		}
		public void SetHeaderTableSize(int value) {
			headerTableSize = value;
		}
		public void SetLastStreamId(int value) {
			lastStreamId = value;
		}
		public void SetMaxConcurrentStreams(int value) {
			maxConcurrentStreams = value;
		}
		public void SetRemoteWindowSize(int value) {
			remoteWindowSize = value;
		}
		public void SetMaxFrameSize(int value) {
			maxFrameSize = value;
		}
		public void SetInitialWindowSize(int value) {
			initialWindowSize = value;
		}
		public void SetAuthority(string value) {
			authority = value;
		}
		public bool IsPrefaceSent() {
			return prefaceSent;
		}
		private IHttpConnection connection = null;
		private SettingsTable localTable = new SettingsTable();
		private SettingsTable remoteTable = new SettingsTable();
		private Http2Stream stream = null;
		private bool prefaceSent = false;
		/// <summary>
		/// Stream identifiers start at 1 and OpenStream steps them by two, giving 1, 3, 5.
		/// </summary>
		private int nextStreamId = 1;
		/// <summary>
		/// These -1 values never survive construction, because the constructor calls ResetSettings.
		/// </summary>
		private int headerTableSize = -1;
		private int lastStreamId = -1;
		private int maxConcurrentStreams = -1;
		private int windowSize = -1;
		private int remoteWindowSize = -1;
		private int maxFrameSize = -1;
		private int initialWindowSize = -1;
		/// <summary>
		/// Public counters that start at 65535. SendPreface adds windowSize to receivedWindow.
		/// </summary>
		public int receivedWindow = 65535;
		public int pendingWindow = 65535;
		private string authority = "";
		internal Http2Session(IHttpConnection connection) {
			this.connection = connection;
			ResetSettings();
		}
		/// <summary>
		/// Restores every default and drops the current stream, so stream ids restart at 1. After
		/// ResetSession, OpenStream must be called again before stream data is sent.
		/// </summary>
		public void ResetSettings() {
			stream = null;
			localTable.J();
			remoteTable.J();
			headerTableSize = 4096;
			lastStreamId = 0;
			maxConcurrentStreams = 100;
			windowSize = 65535;
			remoteWindowSize = 65535;
			maxFrameSize = 16384;
			initialWindowSize = 32768;
			prefaceSent = false;
			nextStreamId = 1;
			receivedWindow = 65535;
			pendingWindow = 65535;
		}
		/// <summary>
		/// Requires the connection to be a TransferChannel, since the cast throws otherwise. It
		/// sends the preface text, a SETTINGS frame carrying max concurrent streams and, through
		/// SettingsFrame.SetStreamId, windowSize as the initial window, then a WINDOW_UPDATE of the
		/// same size. After ResetSettings this means 100 streams and 65535, and receivedWindow goes
		/// from 65535 to 131070.
		/// </summary>
		public void SendPreface() {
			((TransferChannel) connection).SendText("PRI * HTTP/2.0\r\n\r\nSM\r\n\r\n");
			SettingsFrame settings = new SettingsFrame();
			settings.SetMaxConcurrentStreams(maxConcurrentStreams);
			settings.SetStreamId(windowSize);
			WriteBytes(settings.Serialize());
			WindowUpdateFrame update = new WindowUpdateFrame();
			update.SetWindowSizeIncrement(windowSize);
			WriteBytes(update.Serialize());
			receivedWindow += windowSize;
			prefaceSent = true;
		}
		/// <summary>
		/// Replaces the current stream with a new Http2Stream on nextStreamId before advancing it
		/// by two, so only the latest stream is reachable from this session.
		/// </summary>
		public void OpenStream(NodeList headers, bool endStream) {
			stream = new Http2Stream(this);
			stream.W(nextStreamId);
			stream.J(headers, endStream);
			nextStreamId += 2;
		}
		/// <summary>
		/// The stream field is dereferenced, so OpenStream must have run first. Data is passed on
		/// only when stream.I() returns non-null.
		/// </summary>
		public void SendStreamData(byte[] data, int offset, int count, bool endStream) {
			if (stream.I() != null) {
				stream.B(data, offset, count, endStream);
			}
		}
		/// <summary>
		/// Uses the same guard and the same OpenStream precondition as SendStreamData.
		/// </summary>
		public void EndStream() {
			if (stream.I() != null) {
				stream.y();
			}
		}
		public void ResetSession() {
			ResetSettings();
		}
		public void Flush() {
			connection.hm();
		}
		/// <summary>
		/// Same guard as SendStreamData, but the whole array is handed to the stream at once.
		/// </summary>
		public void SendStreamBytes(byte[] data, bool endStream) {
			if (stream.I() != null) {
				stream.m(data, endStream);
			}
		}
		/// <summary>
		/// SendPreface sends each serialized frame through this path.
		/// </summary>
		public void WriteBytes(byte[] data) {
			connection.u(data);
		}
		public void WriteRawBytes(byte[] data, int offset, int count, int flags) {
			connection.E(data, offset, count, flags);
		}
		public void SendSetting(int id, object value) {
			connection.UU(id, value);
		}
		public void AddHeader(string name, string value) {
			connection.Ul(name, value);
		}
		public void SetHeader(string name, string value) {
			connection.UA(name, value);
		}
	}
	internal sealed class PriorityOptions {
		public bool exclusive = false;
		public PriorityOptions() {
		}
	}
	/// <summary>
	/// Base frame holding the common header fields. Subclasses set the type and payload, then call
	/// base.Serialize.
	/// </summary>
	internal class Http2Frame {
		public int GetLength() {
			return length;
		}
		public int GetFlags() {
			return flags;
		}
		public int GetStreamId() {
			return streamId;
		}
		public byte[] GetPayload() {
			return payload;
		}
		public void SetFrameType(int value) {
			frameType = value;
		}
		public void SetFlags(int value) {
			flags = value;
		}
		public void SetStreamId(int value) {
			streamId = value;
		}
		public void SetPayload(byte[] value) {
			payload = value;
		}
		/// <summary>
		/// Writes a 24-bit length placeholder, the type and flags octets, a 32-bit stream id and
		/// the payload, then patches the length at offset 0 from the payload size. A 4-byte payload
		/// gives length 4 and a 13-byte frame, and a null payload gives length 0 and 9 bytes.
		/// </summary>
		public virtual byte[] Serialize() {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.WriteInt24(0);
			buffer.WriteOctet((byte) frameType);
			buffer.WriteOctet((byte) flags);
			buffer.WriteInt32(streamId);
			if (payload != null) {
				buffer.WriteBytes(payload);
			}
			buffer.WriteInt24At(0, payload == null ? 0 : payload.Length);
			return buffer.ToArray();
		}
		/// <summary>
		/// Reads the header fields in Serialize's order, then exactly length payload bytes.
		/// GetLength reports the received length, while a frame built for sending keeps length at
		/// 0.
		/// </summary>
		public virtual void Deserialize(byte[] frame) {
			ByteBuffer2 buffer = new ByteBuffer2(frame);
			length = buffer.ReadInt24();
			frameType = buffer.ReadByte();
			flags = buffer.ReadByte();
			streamId = buffer.ReadInt32();
			payload = buffer.ReadBytesExact(length);
		}
		private int length = 0;
		private int frameType = 0;
		private int flags = 0;
		private int streamId = 0;
		private byte[] payload = null;
		public Http2Frame() {
		}
	}
	internal sealed class DataFrame : Http2Frame {
		public void SetData(byte[] source, int offset, int count) {
			data = new byte[count];
			ArrayUtils.g(source, offset, data, 0, count);
		}
		public int GetPadLength() {
			return padLength;
		}
		public byte[] GetData() {
			return data;
		}
		/// <summary>
		/// Flag bit 1 marks end of stream, and SetEndStream sets it without clearing other bits.
		/// </summary>
		public bool IsEndStream() {
			return (GetFlags() & 1) == 1;
		}
		public void SetEndStream() {
			SetFlags(GetFlags() | 1);
		}
		/// <summary>
		/// The payload is an optional pad-length octet, the data and that many zero bytes. The
		/// padded flag 8 is set only when padLength is above zero, and the type is fixed to 0
		/// before the header is written.
		/// </summary>
		public override byte[] Serialize() {
			ByteBuffer2 buffer = new ByteBuffer2();
			if (padLength > 0) {
				buffer.WriteOctet((byte) padLength);
				SetFlags(GetFlags() | 8);
			}
			buffer.WriteBytes(data);
			if (padLength > 0) {
				buffer.WriteBytes(new byte[padLength]);
			}
			SetFrameType(0);
			SetPayload(buffer.ToArray());
			return base.Serialize();
		}
		/// <summary>
		/// With the padded flag, the pad-length octet and the padding are taken off the frame
		/// length, so length 10 with padLength 3 leaves 6 data bytes. A padLength not below the
		/// whole frame length raises a PROTOCOL_ERROR AuthException before any data is read.
		/// </summary>
		public override void Deserialize(byte[] frame) {
			base.Deserialize(frame);
			ByteBuffer2 buffer = new ByteBuffer2(GetPayload());
			int dataLength = GetLength();
			if ((GetFlags() & 8) == 8) {
				padLength = buffer.ReadByte();
				dataLength = dataLength - 1 - padLength;
				if (GetPadLength() >= GetLength()) {
					throw new AuthException(1, "PROTOCOL_ERROR: Receive Data Frame with PadLength " + GetPadLength() + " more than dataLen " + dataLength + ".");
				}
			}
			data = buffer.ReadBytesExact(dataLength);
		}
		private int padLength = 0;
		private byte[] data = null;
		public DataFrame() {
		}
	}
	internal sealed class HeadersFrame : Http2Frame {
		/// <summary>
		/// Stores the flag that Serialize passes to EncodeHeaders as its huffman argument.
		/// </summary>
		public void SetIndexing(bool value) {
			huffmanEncoding = value;
		}
		public NodeList GetHeaders() {
			return headers;
		}
		/// <summary>
		/// These new members hide the base ones only for calls through a HeadersFrame reference.
		/// GetLength reports flag bit 1, GetPayload reports flag bit 4, and GetFlags sets bit 1.
		/// Calls through an Http2Frame reference still reach the base getters, which is why this
		/// class uses base. internally.
		/// </summary>
		public new bool GetLength() {
			return (base.GetFlags() & 1) == 1;
		}
		public new bool GetPayload() {
			return (base.GetFlags() & 4) == 4;
		}
		/// <summary>
		/// Flag bit 32 marks the priority fields, which Serialize and Deserialize write or read
		/// only when it is set.
		/// </summary>
		public bool HasPriority() {
			return (base.GetFlags() & 32) == 32;
		}
		public new void GetFlags() {
			this.SetFlags(base.GetFlags() | 1);
		}
		public void SetEndHeaders() {
			this.SetFlags(base.GetFlags() | 4);
		}
		private bool huffmanEncoding = true;
		private int padLength = 0;
		private int weight = 0;
		private int streamDependency = 0;
		private NodeList headers = new NodeList();
		private Http2Stream stream = null;
		public HeadersFrame(Http2Stream stream) {
			this.stream = stream;
		}
		/// <summary>
		/// Compares name with each of the six entries in connectionHeaders through ByteUtils.S and
		/// returns on the first hit.
		/// </summary>
		public static bool IsConnectionHeader(string name) {
			for (int index = 0; index < connectionHeaders.Length; index++) {
				if (ByteUtils.S(name, connectionHeaders[index])) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// The payload is written in this order: optional pad length; the 4-byte dependency and
		/// weight when the priority flag is already set; the header block encoded from the stream's
		/// cdq list; then the padding. The header block uses the local settings table, and the
		/// session's authority string serves as the sensitive-name list. The type is fixed to 1.
		/// </summary>
		public override byte[] Serialize() {
			ByteBuffer2 buffer = new ByteBuffer2();
			if (padLength > 0) {
				buffer.WriteByte(padLength);
				this.SetFlags(base.GetFlags() | 8);
			}
			if (HasPriority()) {
				buffer.WriteInt32(streamDependency);
				buffer.WriteByte(weight);
			}
			buffer.WriteBytes(EncodeHeaders(huffmanEncoding, stream.cdq, stream.I().GetLocalSettings(), stream.I().GetAuthority()));
			if (padLength > 0) {
				buffer.WriteBytes(new byte[padLength]);
			}
			SetFrameType(1);
			SetPayload(buffer.ToArray());
			return base.Serialize();
		}
		/// <summary>
		/// Reads the fields in Serialize's order, then decodes all remaining bytes except the
		/// trailing padLength bytes with the remote settings table. A padLength not below the frame
		/// length raises a PROTOCOL_ERROR AuthException.
		/// </summary>
		public override void Deserialize(byte[] frame) {
			base.Deserialize(frame);
			ByteBuffer2 buffer = new ByteBuffer2(base.GetPayload());
			byte[] block;
			if ((base.GetFlags() & 8) == 8) {
				padLength = buffer.ReadByte();
				if (padLength >= base.GetLength()) {
					throw new AuthException(1, "PROTOCOL_ERROR: Received HeadersFrame has padLength greater than dataLength");
				}
			}
			if (HasPriority()) {
				streamDependency = buffer.ReadInt32();
				weight = buffer.ReadByte();
			}
			block = buffer.ReadRemaining();
			headers = DecodeHeaders(block, 0, block.Length - padLength, stream.I().GetRemoteSettings());
		}
		/// <summary>
		/// Values below 2^N-1 fit in one byte. Otherwise the prefix is filled and the rest follows
		/// seven bits at a time, low bits first, with 128 set on every byte but the last. With N =
		/// 5, 1337 gives 31, then 1306 yields 154 (26 + 128) and 10, so the bytes are 31, 154, 10.
		/// Bits above the prefix stay zero for callers to OR in.
		/// </summary>
		public static byte[] EncodeInteger(int value, int prefixBits) {
			ByteCollector bytes = new ByteCollector();
			int max = (1 << prefixBits) - 1;
			if (value < max) {
				bytes.Add((byte) (value & 255));
			} else {
				bytes.Add((byte) (max & 255));
				value -= max;
				while (value >= 128) {
					bytes.Add((byte) (value % 128 + 128 & 255));
					value /= 128;
				}
				bytes.Add((byte) (value & 255));
			}
			return bytes.GetBytes();
		}
		/// <summary>
		/// Keeps the low N bits of the first byte, dropping any representation bits. When they
		/// equal 2^N-1, each continuation byte adds seven more bits until one lacks bit 128.
		/// Decoding 31, 154, 10 with N = 5 gives 31 + 26 + 10 × 128 = 1337.
		/// </summary>
		public static int DecodeInteger(ByteBuffer2 buffer, int prefixBits) {
			int max = (1 << prefixBits) - 1;
			int value = buffer.ReadByte() & 255 & max;
			int shift, current;
			if (value >= max) {
				shift = 0;
				do {
					current = buffer.ReadByte() & 255;
					value += (current & 127) * (1 << shift);
					shift += 7;
				} while ((current & 128) == 128);
			}
			return value;
		}
		/// <summary>
		/// Each header name is lower-cased and counts as sensitive when it matches any
		/// comma-separated entry of sensitiveNames. An empty sensitiveNames makes no header
		/// sensitive.
		/// </summary>
		public static byte[] EncodeHeaders(bool huffman, NodeList headers, SettingsTable table, string sensitiveNames) {
			string[] sensitive = sensitiveNames.Length > 0 ? ByteUtils.y(sensitiveNames, ",", true) : new string[0];
			ByteBuffer2 buffer = new ByteBuffer2();
			for (int index = 0; index < headers.C(); index++) {
				bool isSensitive = false;
				string name = ((HeaderEntry) headers.f(index)).g().ToLower();
				string value = ((HeaderEntry) headers.f(index)).y();
				int tableIndex;
				byte[] prefix, encoded, length;
				int encodedLength;
				for (int item = 0; item < sensitive.Length; item++) {
					if (ByteUtils.S(name, sensitive[item])) {
						isSensitive = true;
						break;
					}
				}
				// A table result other than -1 for the full name and value writes an indexed field
				// with bit 128 set, and nothing else is written for that header.
				tableIndex = table.l(new HeaderEntry(name, value));
				if (tableIndex != -1) {
					prefix = EncodeInteger(tableIndex, 7);
					prefix[0] |= 128;
					buffer.WriteBytes(prefix);
				} else {
					// Otherwise a name-only result writes a 6-bit index under 64 for an ordinary
					// header, or a 4-bit index with the top four bits cleared for a sensitive one.
					tableIndex = table.P(name);
					if (tableIndex != -1) {
						prefix = null;
						if (isSensitive) {
							prefix = EncodeInteger(tableIndex, 4);
							prefix[0] &= 15;
						} else {
							prefix = EncodeInteger(tableIndex, 6);
							prefix[0] |= 64;
						}
						buffer.WriteBytes(prefix);
					} else {
						// With no name result, a single octet 64 or 0 is written, followed by the
						// name as a string literal.
						if (isSensitive) {
							buffer.WriteOctet(0);
						} else {
							buffer.WriteOctet(64);
						}
						// Huffman strings set bit 128 on the length prefix, and the length counts
						// the encoded bytes. Raw strings use the character count as the length.
						if (huffman) {
							encoded = HuffmanCodec.D(name);
							encodedLength = encoded.Length;
							length = EncodeInteger(encodedLength, 7);
							length[0] |= 128;
							buffer.WriteBytes(length);
							buffer.WriteRange(encoded, 0, encodedLength);
						} else {
							length = EncodeInteger(name.Length, 7);
							buffer.WriteBytes(length);
							buffer.WriteBytes(ByteUtils.wD(name));
						}
					}
					if (huffman) {
						encoded = HuffmanCodec.D(value);
						encodedLength = encoded.Length;
						length = EncodeInteger(encodedLength, 7);
						length[0] |= 128;
						buffer.WriteBytes(length);
						buffer.WriteRange(encoded, 0, encodedLength);
					} else {
						length = EncodeInteger(value.Length, 7);
						buffer.WriteBytes(length);
						buffer.WriteBytes(ByteUtils.wD(value));
					}
					// Only non-sensitive literals are passed to table.J with 62, so sensitive ones
					// leave the table untouched.
					if (!isSensitive) {
						table.J(62, name, value);
					}
				}
			}
			return buffer.ToArray();
		}
		/// <summary>
		/// Peeks at the first byte without consuming it to read the Huffman bit. DecodeInteger then
		/// consumes the 7-bit length, and exactly that many bytes are read as Huffman or raw text.
		/// </summary>
		private static string ReadString(ByteBuffer2 buffer) {
			int first = buffer.GetByteAt(buffer.GetPosition());
			bool huffman = (first & 128) == 128;
			int length = DecodeInteger(buffer, 7);
			string text;
			if (huffman) {
				text = HuffmanCodec.q(buffer.ReadBytesExact(length));
			} else {
				text = ByteUtils.ww(buffer.ReadBytesExact(length));
			}
			return text;
		}
		/// <summary>
		/// Parses fields until the buffer position plus offset reaches length, so callers pass the
		/// block length, minus any padding, as the limit. The first byte of each field selects its
		/// form by checking 128, 64, 32 and 16 in that order.
		/// </summary>
		public static NodeList DecodeHeaders(byte[] data, int offset, int length, SettingsTable table) {
			NodeList headers = new NodeList();
			ByteBuffer2 buffer = new ByteBuffer2(data);
			while (buffer.GetPosition() + offset < length) {
				int index = 0;
				string name = "";
				string value = "";
				int first = buffer.GetByteAt(buffer.GetPosition());
				// An indexed field takes both the name and the value from table entry index.
				if ((first & 128) == 128) {
					index = DecodeInteger(buffer, 7);
					name = table.J(index).g();
					value = table.J(index).y();
				} else if ((first & 64) == 64) {
					if (first != 64) {
						index = DecodeInteger(buffer, 6);
						name = table.J(index).g();
					} else {
						buffer.ReadByte();
						name = ReadString(buffer);
					}
					value = ReadString(buffer);
					table.J(62, name, value);
				} else if ((first & 32) == 32) {
					// A dynamic table size update carries no header; its size is read and skipped.
					DecodeInteger(buffer, 5);
					continue;
				} else if ((first & 16) == 16) {
					if (first != 16) {
						index = DecodeInteger(buffer, 4);
						name = table.J(index).g();
					} else {
						buffer.ReadByte();
						name = ReadString(buffer);
					}
					value = ReadString(buffer);
				} else if ((first & 15) == first) {
					if (first != 0) {
						index = DecodeInteger(buffer, 4);
						name = table.J(index).g();
					} else {
						buffer.ReadByte();
						name = ReadString(buffer);
					}
					value = ReadString(buffer);
				}
				// Every field form reaches this point except the 32 form, which skips it through
				// continue.
				headers.Add(new HeaderEntry(name, value));
			}
			return headers;
		}
		private static string[] connectionHeaders = new string[] {"connection", "keep-alive", "proxy-connection", "te", "transfer-encoding", "upgrade"};
	}
	internal sealed class PriorityFrame : Http2Frame {
		/// <summary>
		/// The payload is the 32-bit dependency and one weight octet, 5 bytes under type 2, and
		/// Deserialize reads them back in that order.
		/// </summary>
		public override byte[] Serialize() {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.WriteInt32(streamDependency);
			buffer.WriteOctet((byte) weight);
			SetFrameType(2);
			SetPayload(buffer.ToArray());
			return base.Serialize();
		}
		public override void Deserialize(byte[] frame) {
			base.Deserialize(frame);
			ByteBuffer2 buffer = new ByteBuffer2(GetPayload());
			streamDependency = buffer.ReadInt32();
			weight = buffer.ReadByte();
		}
		private int streamDependency = 0;
		private int weight = 0;
		public PriorityFrame() {
		}
	}
	internal sealed class RstStreamFrame : Http2Frame {
		public void SetErrorCode(int value) {
			errorCode = value;
		}
		public int GetErrorCode() {
			return errorCode;
		}
		/// <summary>
		/// The payload is only the 32-bit error code under type 3, and Deserialize reads it back.
		/// </summary>
		public override byte[] Serialize() {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.WriteInt32(errorCode);
			SetFrameType(3);
			SetPayload(buffer.ToArray());
			return base.Serialize();
		}
		public override void Deserialize(byte[] frame) {
			base.Deserialize(frame);
			ByteBuffer2 buffer = new ByteBuffer2(GetPayload());
			errorCode = buffer.ReadInt32();
		}
		private int errorCode = 0;
		public RstStreamFrame() {
		}
	}
	internal sealed class SettingsFrame : Http2Frame {
		public int GetHeaderTableSize() {
			return headerTableSize;
		}
		public int GetEnablePush() {
			return enablePush;
		}
		public int GetMaxConcurrentStreams() {
			return maxConcurrentStreams;
		}
		public int GetInitialWindowSize() {
			return initialWindowSize;
		}
		public int GetMaxFrameSize() {
			return maxFrameSize;
		}
		public int GetMaxHeaderListSize() {
			return maxHeaderListSize;
		}
		public void SetMaxConcurrentStreams(int value) {
			maxConcurrentStreams = value;
		}
		/// <summary>
		/// Hides the base SetStreamId and stores the value in initialWindowSize, leaving the
		/// frame's stream id at 0. SendPreface uses this to put windowSize in setting 4.
		/// </summary>
		public new void SetStreamId(int value) {
			initialWindowSize = value;
		}
		public bool IsAck() {
			return (GetFlags() & 1) == 1;
		}
		/// <summary>
		/// Returns nothing and sets ack flag bit 1. Inside this class, base.GetPayload is used to
		/// reach the real payload.
		/// </summary>
		public new void GetPayload() {
			SetFlags(GetFlags() | 1);
		}
		/// <summary>
		/// Each setting not left at -1 is written as a 16-bit id and a 32-bit value, 6 bytes each,
		/// in id order 1 to 6. With only settings 3 and 4 set, the payload is 12 bytes and the
		/// frame 21.
		/// </summary>
		public override byte[] Serialize() {
			ByteBuffer2 buffer = new ByteBuffer2();
			if (headerTableSize != -1) {
				buffer.WriteInt16(1);
				buffer.WriteInt32(headerTableSize);
			}
			if (enablePush != -1) {
				buffer.WriteInt16(2);
				buffer.WriteInt32(enablePush);
			}
			if (maxConcurrentStreams != -1) {
				buffer.WriteInt16(3);
				buffer.WriteInt32(maxConcurrentStreams);
			}
			if (initialWindowSize != -1) {
				buffer.WriteInt16(4);
				buffer.WriteInt32(initialWindowSize);
			}
			if (maxFrameSize != -1) {
				buffer.WriteInt16(5);
				buffer.WriteInt32(maxFrameSize);
			}
			if (maxHeaderListSize != -1) {
				buffer.WriteInt16(6);
				buffer.WriteInt32(maxHeaderListSize);
			}
			SetFrameType(4);
			SetPayload(buffer.ToArray());
			return base.Serialize();
		}
		/// <summary>
		/// Reads id and value pairs until the payload is used up. An unknown id has its 4-byte
		/// value read and dropped, and a repeated id keeps the last value.
		/// </summary>
		public override void Deserialize(byte[] frame) {
			base.Deserialize(frame);
			ByteBuffer2 buffer = new ByteBuffer2(base.GetPayload());
			while (buffer.RemainingLength() > 0) {
				int id = buffer.ReadInt16();
				switch (id) {
					case 1 :
						headerTableSize = buffer.ReadInt32();
						break;
					case 2 :
						enablePush = buffer.ReadInt32();
						break;
					case 3 :
						maxConcurrentStreams = buffer.ReadInt32();
						break;
					case 4 :
						initialWindowSize = buffer.ReadInt32();
						break;
					case 5 :
						maxFrameSize = buffer.ReadInt32();
						break;
					case 6 :
						maxHeaderListSize = buffer.ReadInt32();
						break;
					default :
						buffer.ReadInt32();
						break;
				}
			}
		}
		/// <summary>
		/// -1 marks a setting as absent both when sending and after receiving.
		/// </summary>
		private int headerTableSize = -1;
		private int enablePush = -1;
		private int maxConcurrentStreams = -1;
		private int initialWindowSize = -1;
		private int maxFrameSize = -1;
		private int maxHeaderListSize = -1;
		public SettingsFrame() {
		}
	}
	internal sealed class PushPromiseFrame : Http2Frame {
		public NodeList GetHeaders() {
			return headers;
		}
		public bool IsEndHeaders() {
			return (GetFlags() & 4) == 4;
		}
		private int padLength = 0;
		private int promisedStreamId = 0;
		private byte[] headerBlock = null;
		private NodeList headers = new NodeList();
		private Http2Stream stream = null;
		public PushPromiseFrame(Http2Stream stream) {
			this.stream = stream;
		}
		/// <summary>
		/// The payload is an optional pad-length octet, the 32-bit promised stream id, the stored
		/// header block and the padding, under type 5.
		/// </summary>
		public override byte[] Serialize() {
			ByteBuffer2 buffer = new ByteBuffer2();
			if (padLength > 0) {
				buffer.WriteByte(padLength);
				SetFlags(GetFlags() | 8);
			}
			buffer.WriteInt32(promisedStreamId);
			buffer.WriteBytes(headerBlock);
			if (padLength > 0) {
				buffer.WriteBytes(new byte[padLength]);
			}
			SetFrameType(5);
			SetPayload(buffer.ToArray());
			return base.Serialize();
		}
		/// <summary>
		/// After the pad octet and padding are removed, the 4-byte promised id must still fit.
		/// Length 8 with padLength 3 leaves 4 bytes and an empty block, while padLength 4 leaves 3
		/// and raises PROTOCOL_ERROR. The rest is decoded with the remote settings table.
		/// </summary>
		public override void Deserialize(byte[] frame) {
			base.Deserialize(frame);
			ByteBuffer2 buffer = new ByteBuffer2(GetPayload());
			int dataLength = GetLength();
			if ((GetFlags() & 8) == 8) {
				padLength = buffer.ReadByte();
				dataLength = dataLength - 1 - padLength;
			}
			if (dataLength < 4) {
				throw new AuthException(1, "PROTOCOL_ERROR: Received PushPromiseFrame has padLength " + padLength + " greater than frame length " + GetLength() + ".");
			}
			promisedStreamId = buffer.ReadInt32();
			headerBlock = buffer.ReadBytesExact(dataLength - 4);
			headers = HeadersFrame.DecodeHeaders(headerBlock, 0, headerBlock.Length, stream.I().GetRemoteSettings());
		}
	}
	internal sealed class PingFrame : Http2Frame {
		public void SetOpaqueData(byte[] value) {
			opaqueData = value;
		}
		public byte[] GetOpaqueData() {
			return opaqueData;
		}
		public bool IsAck() {
			return (GetFlags() & 1) == 1;
		}
		/// <summary>
		/// Returns nothing and sets ack flag bit 1, the same bit IsAck tests.
		/// </summary>
		public new void GetPayload() {
			SetFlags(GetFlags() | 1);
		}
		/// <summary>
		/// The payload is the opaque data as given, under type 6, and Deserialize takes every
		/// remaining payload byte.
		/// </summary>
		public override byte[] Serialize() {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.WriteBytes(opaqueData);
			SetFrameType(6);
			SetPayload(buffer.ToArray());
			return base.Serialize();
		}
		public override void Deserialize(byte[] frame) {
			base.Deserialize(frame);
			ByteBuffer2 buffer = new ByteBuffer2(base.GetPayload());
			opaqueData = buffer.ReadRemaining();
		}
		private byte[] opaqueData = null;
		public PingFrame() {
		}
	}
	internal sealed class GoAwayFrame : Http2Frame {
		/// <summary>
		/// The payload is the last stream id, the error code and optional debug data, under type 7.
		/// Deserialize fills debugData only when bytes remain after the eight fixed ones.
		/// </summary>
		public override byte[] Serialize() {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.WriteInt32(lastStreamId);
			buffer.WriteInt32(errorCode);
			if (debugData != null) {
				buffer.WriteBytes(debugData);
			}
			SetFrameType(7);
			SetPayload(buffer.ToArray());
			return base.Serialize();
		}
		public override void Deserialize(byte[] frame) {
			base.Deserialize(frame);
			ByteBuffer2 buffer = new ByteBuffer2(GetPayload());
			lastStreamId = buffer.ReadInt32();
			errorCode = buffer.ReadInt32();
			if (buffer.RemainingLength() > 0) {
				debugData = buffer.ReadRemaining();
			}
		}
		private int lastStreamId = 0;
		private int errorCode = 0;
		private byte[] debugData = null;
		public GoAwayFrame() {
		}
	}
	internal sealed class WindowUpdateFrame : Http2Frame {
		public void SetWindowSizeIncrement(int value) {
			windowSizeIncrement = value;
		}
		/// <summary>
		/// Hides the base GetStreamId to return the increment, so the frame's real stream id is
		/// reachable only through an Http2Frame reference.
		/// </summary>
		public new int GetStreamId() {
			return windowSizeIncrement;
		}
		/// <summary>
		/// The payload is the 4-byte increment under type 8. The frame SendPreface builds keeps
		/// stream id 0.
		/// </summary>
		public override byte[] Serialize() {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.WriteInt32(windowSizeIncrement);
			SetFrameType(8);
			SetPayload(buffer.ToArray());
			return base.Serialize();
		}
		public override void Deserialize(byte[] frame) {
			base.Deserialize(frame);
			ByteBuffer2 buffer = new ByteBuffer2(GetPayload());
			windowSizeIncrement = buffer.ReadInt32();
		}
		private int windowSizeIncrement = 0;
		public WindowUpdateFrame() {
		}
	}
	internal sealed class ContinuationFrame : Http2Frame {
		public NodeList GetHeaders() {
			return headers;
		}
		public bool IsEndHeaders() {
			return (GetFlags() & 4) == 4;
		}
		private byte[] headerBlock = null;
		private NodeList headers = new NodeList();
		private Http2Stream stream = null;
		public ContinuationFrame(Http2Stream stream) {
			this.stream = stream;
		}
		/// <summary>
		/// The payload is only the header block, under type 9.
		/// </summary>
		public override byte[] Serialize() {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.WriteBytes(headerBlock);
			SetFrameType(9);
			SetPayload(buffer.ToArray());
			return base.Serialize();
		}
		/// <summary>
		/// Decodes the whole payload with the remote settings table, using GetLength as the limit,
		/// since this frame has no padding or priority fields.
		/// </summary>
		public override void Deserialize(byte[] frame) {
			base.Deserialize(frame);
			ByteBuffer2 buffer = new ByteBuffer2(GetPayload());
			headerBlock = buffer.ReadRemaining();
			headers = HeadersFrame.DecodeHeaders(headerBlock, 0, GetLength(), stream.I().GetRemoteSettings());
		}
	}
}
