namespace Asn1Codec {
	/// <summary>
	/// Serves a string as a forward-only source of byte values, one per character, tracked by a
	/// read position that only grows.
	/// </summary>
	internal sealed class CharReader {
		private int position;
		private MelmeTro.AppOps.ImportUsers.CharBuffer buffer;
		public CharReader(string text) {
			position = 0;
			// A null string gives an empty array, so Length returns 0 and every read reports end
			// of data (-1) straight away.
			object chars = text != null ? CharArrays.i<string>(text, '.', 'C') : new char[0];
			buffer.chars = (char[])chars;
		}
		public int Length() {
			return buffer.chars.Length;
		}
		/// <summary>
		/// Returns -1 once the position has reached the end. Otherwise it shortens count to what
		/// remains, advances the position by that amount and returns it. Example: length 10,
		/// position 8, count 5 gives count 2, position 10, result 2.
		/// </summary>
		private int ReadChars(char[] target, int offset, int count) {
			int read;
			bool available = position < buffer.chars.Length;
			if (!available) {
				read = -1;
			} else {
				available = position + count <= buffer.chars.Length;
				if (!available) {
					count = buffer.chars.Length - position;
				}
				ArrayCopier.s<System.Array, System.Array>(buffer.chars, position, target, offset, count, 'ξ', 946);
				position += count;
				read = count;
			}
			return read;
		}
		/// <summary>
		/// Keeps only the low 8 bits of each character (the &amp; 255), so a character above U+00FF
		/// does not come back as its full code. Returns the same count or -1 as ReadChars.
		/// </summary>
		public int Read(byte[] target, int offset, int count) {
			System.Array chars = new char[count];
			count = this.ReadChars((char[])(object)chars, 0, count);
			int read;
			bool hasData = !(count == -1);
			if (!hasData) {
				read = -1;
			} else {
				for (int i = 0; i < count; i++) {
					target[offset + i] = (byte)(((char[])(object)chars)[i] & 255);
				}
				read = count;
			}
			return read;
		}
		/// <summary>
		/// Uses the same low-8-bit rule as Read and returns -1 at the end without moving the
		/// position.
		/// </summary>
		public int ReadByte() {
			int value;
			bool atEnd = position >= buffer.chars.Length;
			if (!atEnd) {
				char[] chars = buffer.chars;
				int index;
				// The old position indexes the character, then the position moves one step past
				// it.
				position = (index = position) + 1;
				value = chars[index] & 255;
			} else {
				value = -1;
			}
			return value;
		}
	}
	internal sealed partial class AddressWriter : StreamAdapter {
		internal AddressWriter() {
		}
		/// <summary>
		/// Hands the full array from ToArray, from offset 0 to its whole length, to the conversion
		/// helper and returns the result as a string.
		/// </summary>
		public override string ToString() {
			System.Array data = ToArray();
			System.IComparable<string> text = EncodingHelper.s<System.Text.Encoding>(BufferHelper.M(), (object)data as byte[], 0, ((byte[])(object)data).Length, 506, 461);
			return (string)(object)text;
		}
	}
	internal sealed partial class ByteStream2 : StreamAdapter {
		/// <summary>
		/// Both constructors wrap the given bytes in a MemoryStream; the second uses only the
		/// window from offset for count bytes.
		/// </summary>
		internal ByteStream2(byte[] data) : base((System.IO.Stream)new System.IO.MemoryStream(data)) {
		}
		internal ByteStream2(byte[] data, int offset, int count) : base((System.IO.Stream)new System.IO.MemoryStream(data, offset, count)) {
		}
		/// <summary>
		/// Returns the Value property of the given DbParameter as it is.
		/// </summary>
		internal static object GetParameterValue<T0>(T0 parameter, short check1, int check2) where T0 : System.Data.Common.DbParameter {
			return parameter.Value;
		}
	}
	internal sealed partial class BufferedStream : StreamAdapter {
		/// <summary>
		/// Holds bytes pushed back by the write methods. Its size is fixed when the object is
		/// built, 1024 by default.
		/// </summary>
		private byte[] buffer;
		internal BufferedStream(StreamAdapter inner) : this(inner, 1024) {
		}
		/// <summary>
		/// Offset is the index of the next unread buffered byte and Count is how many remain. Count
		/// &lt;= 0 means reads go straight to the inner stream.
		/// </summary>
		private SafeBag.ParseState state = new SafeBag.ParseState();
		internal BufferedStream(StreamAdapter inner, int size) : base((System.IO.Stream)inner) {
			buffer = new byte[size];
			state.Offset = 0;
			state.Count = 0;
		}
		/// <summary>
		/// Buffered bytes are used up before anything is read from the inner stream.
		/// </summary>
		public override int ReadByte() {
			int value;
			bool empty = state.Count <= 0;
			if (!empty) {
				value = this.ReadBuffered();
			} else {
				value = base.ReadByte();
			}
			return value;
		}
		/// <summary>
		/// When bytes are buffered, only they are returned, so a call can give back fewer bytes
		/// than asked even if the inner stream has more.
		/// </summary>
		public override int ReadBlock(byte[] target, int offset, int count) {
			int read;
			bool empty = state.Count <= 0;
			if (!empty) {
				read = ReadBufferedBlock(target, offset, count);
			} else {
				read = base.ReadBlock(target, offset, count);
			}
			return read;
		}
		/// <summary>
		/// The reported length counts the bytes still buffered plus whatever the inner stream
		/// reports.
		/// </summary>
		public override int ReadLength() {
			return state.Count + base.ReadLength();
		}
		/// <summary>
		/// Callers only reach this when Count &gt; 0. It returns the byte at Offset, then moves
		/// Offset forward and lowers Count.
		/// </summary>
		private int ReadBuffered() {
			state.Count = state.Count - 1;
			int index = state.Offset;
			state.Offset = index + 1;
			return buffer[index];
		}
		/// <summary>
		/// Returns at most the buffered count. Example: Count 3, request 10 gives 3, Offset moves
		/// forward by 3 and Count drops to 0.
		/// </summary>
		private int ReadBufferedBlock(byte[] target, int offset, int count) {
			count = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(state.Count, count, 174, '\u0092');
			ArrayCopier.s<System.Array, System.Array>(buffer, state.Offset, target, offset, count, '̠', 812);
			state.Offset = state.Offset + count;
			state.Count = state.Count - count;
			return count;
		}
		/// <summary>
		/// Wraps the single value as a one-byte array and returns the value it was given.
		/// </summary>
		public int WriteByte2(int value) {
			object data = new byte[1];
			((byte[])data)[0] = (byte)value;
			Write((byte[])data);
			return value;
		}
		public int Write(byte[] data) {
			return this.WriteRange2(data, 0, data.Length);
		}
		/// <summary>
		/// Moves the unread region down to index 0 and appends the new bytes after it, so they are
		/// read after the bytes already waiting. Example: Offset 3, Count 2, writing 4 bytes leaves
		/// Offset 0 and Count 6.
		/// </summary>
		public int WriteRange2(byte[] data, int offset, int count) {
			ArrayCopier.s<System.Array, System.Array>(buffer, state.Offset, buffer, 0, state.Count, '˙', 725);
			state.Offset = 0;
			ArrayCopier.s<System.Array, System.Array>(data, offset, buffer, state.Count, count, 'ʥ', 681);
			state.Count = state.Count + count;
			return count;
		}
	}
	/// <summary>
	/// Opens a file read-only for a stream adapter, passing FileShare.ReadWrite so other handles
	/// may keep reading and writing the same file.
	/// </summary>
	internal sealed class FileStreamReader : StreamAdapter {
		internal FileStreamReader(FileNode file) : this(file.GetRawPath()) {
		}
		internal FileStreamReader(string path) {
			try {
				this.BaseStream = FileNode.OpenStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
			} catch (System.IO.IOException) {
				throw;
			} catch (System.Exception ex) {
				throw new System.IO.IOException(OperationDispatcher.GetExceptionMessage<System.Exception>(ex, 'ĉ', 294), ex);
			}
		}
	}
	/// <summary>
	/// Reads the current user's Internet Settings from the registry on every call. No result is
	/// cached, so a settings change shows up on the next lookup.
	/// </summary>
	internal sealed class ProxySettings2 {
		private const string InternetSettingsKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings";
		internal static string GetProxyHost(string scheme) {
			object proxy = FindProxy(scheme);
			System.IComparable host = proxy is ProxyEntry ? (proxy as ProxyEntry).Host : "";
			return (object)host as string;
		}
		internal static int GetProxyPort(string scheme) {
			object proxy = FindProxy(scheme);
			return proxy is ProxyEntry ? (proxy as ProxyEntry).Port : 0;
		}
		/// <summary>
		/// Any exception while opening the key or reading the value gives an empty string instead.
		/// </summary>
		private static string ReadRegistryValue(Microsoft.Win32.RegistryKey root, string path, string name) {
			object value;
			try {
				value = ValueHelper2.ConvertToString<object>(JsonStreamWriter.O<Microsoft.Win32.RegistryKey, string>(DynamicTempItem.U<Microsoft.Win32.RegistryKey, string>(root, path, ';', 798), name, 309, 'Ŕ'), '̍', 814);
			} catch {
				value = "";
			}
			return (string)value;
		}
		private static string[] GetProxyServers() {
			object servers;
			// Only a ProxyEnable value that reads as "0" turns proxies off. A missing or
			// unreadable value reads as an empty string, so the ProxyServer list is still read.
			bool enabled = !MelmeTro.unauth_rst.StringsEqual<string, string>(ReadRegistryValue(Microsoft.Win32.Registry.CurrentUser, ProxySettings2.InternetSettingsKey, "ProxyEnable"), "0", 509, 384);
			if (!enabled) {
				servers = new string[0];
			} else {
				string list = ReadRegistryValue(Microsoft.Win32.Registry.CurrentUser, ProxySettings2.InternetSettingsKey, "ProxyServer");
				object separators = new char[1];
				(separators as char[])[0] = ';';
				servers = SqliteAdoDialect.SplitByChars<string>(list, separators as char[], '²', 193);
			}
			return (string[])servers;
		}
		/// <summary>
		/// Returns the first entry whose scheme matches the given one, or null when none does.
		/// GetProxyHost and GetProxyPort turn null into "" and 0.
		/// </summary>
		internal static ProxyEntry FindProxy(string scheme) {
			string[] servers = GetProxyServers();
			scheme = MelmeTro.includes.infoModal_rst.GetPathPart<string>(scheme, 414, 425);
			for (int i = 0; i < servers.Length; i++) {
				ProxyEntry entry = new ProxyEntry(servers[i]);
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(scheme, entry.Scheme, 276, 361)) {
					return entry;
				}
			}
			return null;
		}
		internal static ProxyEntry[] GetProxies() {
			string[] servers = GetProxyServers();
			ProxyEntry[] proxies = new ProxyEntry[servers.Length];
			for (int i = 0; i < servers.Length; i++) {
				proxies[i] = new ProxyEntry(servers[i]);
			}
			return proxies;
		}
	}
	/// <summary>
	/// Splits one ProxyServer item of the form "scheme=host:port". Both the scheme part and the
	/// port are optional.
	/// </summary>
	internal sealed class ProxyEntry {
		internal string Scheme;
		internal string Host;
		internal int Port;
		internal ProxyEntry(string spec) {
			int equals = ResponseState.FindCharIndex<string>(spec, '=', 'ȓ', 'ȯ');
			// Without '=' the scheme defaults to "http".
			this.Scheme = equals == -1 ? "http" : MelmeTro.includes.infoModal_rst.GetPathPart<string>(Annotation.SliceText<string>(spec, 0, equals, 80, '\n'), 159, 168);
			// equals now points just after '=', or to 0 when there is none, so the host and the
			// search for ':' start there. Example: "ftp=h:21" gives scheme from "ftp", host "h",
			// port 21; "h:80" gives host "h", port 80.
			int colon = OperationDispatcher.FindCharIndex<string>(spec, ':', equals = equals + 1, 'Ǘ', 504);
			bool hasPort = !(colon == -1);
			if (!hasPort) {
				Host = SyncStatusTable.SubstringFrom<string>(spec, equals, 768, 781);
			} else {
				Host = Annotation.SliceText<string>(spec, equals, colon - equals, 282, 'ŀ');
				// When the text after ':' is not a number, the exception is swallowed and Port
				// keeps its default of 0.
				try {
					Port = int.Parse(spec.Substring(colon + 1));
				} catch {
				}
			}
		}
	}
	/// <summary>
	/// Wraps an IPv4 TCP listening socket. The full constructor binds and starts listening at once;
	/// the parameterless one leaves the socket unbound, so Bind and then Listen must be called
	/// before Accept.
	/// </summary>
	internal sealed class SocketWrapper {
		/// <summary>
		/// The state's BytesSent field holds the accept timeout set by the constructors and
		/// SetTimeout, not a count of bytes.
		/// </summary>
		private ConnectionEncoder.ConnectionState2 state;
		internal SocketWrapper(int port, int backlog, System.Net.IPAddress address) {
			this.state = new ConnectionEncoder.ConnectionState2();
			object socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
			this.state.Socket = socket as System.Net.Sockets.Socket;
			int timeout = 0;
			this.state.BytesSent = timeout;
			MelmeTro.FeedOps.Filter.BindSocket<System.Net.Sockets.Socket, System.Net.EndPoint>(this.state.Socket, new System.Net.IPEndPoint(address, port), 384, 407);
			EvdeFen.Functions.TIMEFROMPARTS.StartListening<System.Net.Sockets.Socket>(this.state.Socket, backlog, 'Ȳ', 513);
		}
		internal SocketWrapper(int port, int backlog, string host) : this(port, backlog, IpAddressResolver.ResolveHost(host)) {
		}
		internal SocketWrapper(int port, int backlog) : this(port, backlog, IpAddressResolver.GetLocalHostAddress()) {
		}
		/// <summary>
		/// Uses a backlog of 50 on the local host address.
		/// </summary>
		internal SocketWrapper(int port) : this(port, 50, IpAddressResolver.GetLocalHostAddress()) {
		}
		internal SocketWrapper() {
			this.state = new ConnectionEncoder.ConnectionState2();
			object socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
			this.state.Socket = socket as System.Net.Sockets.Socket;
			int timeout = 0;
			this.state.BytesSent = timeout;
		}
		internal void SetTimeout(int timeout) {
			this.state.BytesSent = timeout;
		}
		internal System.Net.IPAddress GetLocalAddress() {
			return InflaterStream.GetEndpointAddress<System.Net.IPEndPoint>((System.Net.IPEndPoint)(object)CombinedHashAlgorithm.GetLocalEndPoint<System.Net.Sockets.Socket>(this.state.Socket, 'Ũ', 342), 467, 489);
		}
		internal int GetLocalPort() {
			return MelmeTro.AppOps.ImportUsers.GetPort<System.Net.IPEndPoint>((System.Net.IPEndPoint)(object)CombinedHashAlgorithm.GetLocalEndPoint<System.Net.Sockets.Socket>(this.state.Socket, 'Ϣ', 988), 769, '̲');
		}
		/// <summary>
		/// Polls for a pending connection first and throws SocketInterruptedException when none is
		/// reported within the timeout. The default timeout of 0 waits until a connection arrives.
		/// </summary>
		internal System.Net.Sockets.Socket Accept() {
			object client;
			bool timedOut = !MelmeTro.help.odata.Connection_rst.PollSocket<System.Net.Sockets.Socket>(this.state.Socket, this.state.BytesSent == 0 ? -1 : this.state.BytesSent * 1000, System.Net.Sockets.SelectMode.SelectRead, 'ý', 141);
			if (!timedOut) {
				client = MelmeTro.Formatters.tourl.AcceptSocket<System.Net.Sockets.Socket>(this.state.Socket, 545, 526);
			} else {
				throw new SocketInterruptedException();
			}
			return client as System.Net.Sockets.Socket;
		}
		internal System.IAsyncResult BeginAccept(System.AsyncCallback callback, object userState) {
			return AttributeValueSet.Q<System.AsyncCallback, object, System.Net.Sockets.Socket>(this.state.Socket, callback, userState, 697, 701);
		}
		internal System.Net.Sockets.Socket EndAccept(System.IAsyncResult result) {
			return DsaKeyBase2.AcceptSocket<System.IAsyncResult, System.Net.Sockets.Socket>(this.state.Socket, result, '\u0015', 125);
		}
		internal void Close() {
			NetworkConstants.ArrayUtil<System.Net.Sockets.Socket>(this.state.Socket, 'ō', 310);
		}
		internal void SetSocketOption(System.Net.Sockets.SocketOptionLevel level, System.Net.Sockets.SocketOptionName name, int value) {
			MiscCommand.SetSocketOption<System.Net.Sockets.Socket>(this.state.Socket, level, name, value, 'ɓ', 609);
		}
		internal void Bind(int port, System.Net.IPAddress address) {
			MelmeTro.FeedOps.Filter.BindSocket<System.Net.Sockets.Socket, System.Net.EndPoint>(this.state.Socket, new System.Net.IPEndPoint(address, port), 879, 888);
		}
		internal void Listen(int backlog) {
			EvdeFen.Functions.TIMEFROMPARTS.StartListening<System.Net.Sockets.Socket>(this.state.Socket, backlog, 'Τ', 919);
		}
		/// <summary>
		/// Uses Marshal.PtrToStructure to build an instance of the given type from the memory at
		/// the pointer.
		/// </summary>
		internal static object ReadStructure<T0>(System.IntPtr pointer, T0 structureType, int check1, short check2) where T0 : System.Type {
			return System.Runtime.InteropServices.Marshal.PtrToStructure(pointer, (System.Type)structureType);
		}
	}
	/// <summary>
	/// Thrown by SocketWrapper.Accept when polling reports no pending connection.
	/// </summary>
	internal sealed class SocketInterruptedException : System.Exception {
		internal SocketInterruptedException() : base("Socket IO interrupted.") {
		}
		/// <summary>
		/// Returns Marshal.SizeOf of the value, which is the unmanaged size of its type.
		/// </summary>
		internal static int GetMarshalSize<T0>(T0 value, short check1, short check2) {
			return System.Runtime.InteropServices.Marshal.SizeOf((object)value);
		}
	}
}
