namespace SqlFunctions
{
	using System.Text;
	using System.Threading;

	/// <summary>
	/// Maps server character set and collation names to encodings, plus per-connection settings.
	/// The character set table is static and guarded by syncRoot; the collation lists belong to
	/// each instance.
	/// </summary>
	internal class CharsetMap
	{
		/// <summary>
		/// The connection.
		/// </summary>
		private NetworkConnection connection;

		/// <summary>
		/// The buffer size.
		/// </summary>
		private int bufferSize;

		/// <summary>
		/// The timeout.
		/// </summary>
		private int timeout;

		/// <summary>
		/// The client character set.
		/// </summary>
		private CharsetSetting clientCharset;

		/// <summary>
		/// The result character set.
		/// </summary>
		private CharsetSetting resultCharset;

		/// <summary>
		/// The character sets.
		/// </summary>
		private static TypedList<CharsetSetting> charsets = new TypedList<CharsetSetting>();

		/// <summary>
		/// The lock.
		/// </summary>
		private static object syncRoot = new object();

		/// <summary>
		/// The character set name.
		/// </summary>
		private SqlBuilder2 charsetName = new SqlBuilder2();

		/// <summary>
		/// The collation names.
		/// </summary>
		private ConfigAccessor collationNames = new ConfigAccessor();

		/// <summary>
		/// The character set names of the collation names.
		/// </summary>
		private ConfigAccessor collationCharsets = new ConfigAccessor();

		/// <summary>
		/// The collation IDs.
		/// </summary>
		private ConfigAccessor collationIds = new ConfigAccessor();

		/// <summary>
		/// The character set names of the collation IDs.
		/// </summary>
		private ConfigAccessor collationIdCharsets = new ConfigAccessor();

		/// <summary>
		/// Initialize a new instance of the <see cref="CharsetMap" /> class.
		/// </summary>
		public CharsetMap()
		{
			this.Initialize();
		}

		/// <summary>
		/// Initialize the encoding context.
		/// </summary>
		internal void Initialize()
		{
			this.connection = null;
			this.bufferSize = 0;
			this.timeout = 0;
			this.charsetName.l();
			object monitor;
			Monitor.Enter(monitor = syncRoot);
			try
			{
				if (charsets.GetCount() == 0)
				{
					// The table is static and shared by every instance, so it is filled only once,
					// by the first instance to find it empty; later instances and Reset reuse it.
					this.AddCharset("latin1", "latin1", 1252, 1);
					this.AddCharset("ascii", "us-ascii", 20127, 1);
					this.AddCharset("big5", "big5", 950, 2);
					this.AddCharset("binary", "iso-8859-1", 20127, 1);
					this.AddCharset("cp1250", "windows-1250", 1250, 1);
					this.AddCharset("cp1251", "windows-1251", 1251, 1);
					this.AddCharset("cp1251cias", "windows-1251", 1251, 1);
					this.AddCharset("cp1251csas", "windows-1251", 1251, 1);
					this.AddCharset("cp1256", "cp1256", 1256, 1);
					this.AddCharset("cp1257", "windows-1257", 1257, 1);
					this.AddCharset("cp850", "ibm850", 850, 1);
					this.AddCharset("cp852", "ibm852", 852, 1);
					this.AddCharset("cp866", "cp866", 866, 1);
					this.AddCharset("cp932", "sjis", 932, 2);
					this.AddCharset("croat", "iso-8859-2", 28592, 1);
					this.AddCharset("czech", "iso-8859-2", 28592, 1);
					this.AddCharset("danish", "iso-8859-1", 1252, 1);
					this.AddCharset("dec8", "latin1", 1252, 1);
					this.AddCharset("dos", "ibm437", 437, 1);
					this.AddCharset("estonia", "iso-8859-13", 28603, 1);
					this.AddCharset("euc_kr", "euc-kr", 51949, 1);
					this.AddCharset("eucjpms", "EUC-JP", 51932, 3);
					this.AddCharset("euckr", "euc-kr", 51949, 2);
					this.AddCharset("gb2312", "gb2312", 936, 2);
					this.AddCharset("gbk", "gb2312", 936, 2);
					this.AddCharset("german1", "iso-8859-1", 1252, 1);
					this.AddCharset("greek", "greek", 28597, 1);
					this.AddCharset("hebrew", "hebrew", 28598, 1);
					this.AddCharset("hp8", "latin1", 1252, 1);
					this.AddCharset("hungarian", "iso-8859-2", 28592, 1);
					this.AddCharset("keybcs2", "latin1", 1252, 1);
					this.AddCharset("koi8_ru", "koi8-u", 21866, 1);
					this.AddCharset("koi8r", "koi8-u", 21866, 1);
					this.AddCharset("koi8u", "koi8-u", 21866, 1);
					this.AddCharset("latin1_de", "iso-8859-1", 1252, 1);
					this.AddCharset("latin2", "latin2", 28592, 1);
					this.AddCharset("latin3", "latin3", 28593, 1);
					this.AddCharset("latin4", "latin4", 28594, 1);
					this.AddCharset("latin5", "latin5", 28599, 1);
					this.AddCharset("latin7", "iso-8859-7", 28597, 1);
					this.AddCharset("latvian", "iso-8859-13", 28603, 1);
					this.AddCharset("latvian1", "iso-8859-13", 28603, 1);
					this.AddCharset("sjis", "sjis", 932, 2);
					this.AddCharset("swe7", "latin1", 1252, 1);
					this.AddCharset("tis620", "windows-874", 874, 1);
					// The last argument is the maximum bytes per character; ucs2 uses 2, utf8 3
					// and utf8mb4 4, while both utf8 entries share code page 65001.
					this.AddCharset("ucs2", "UTF-16BE", 1201, 2);
					this.AddCharset("ujis", "EUC-JP", 51932, 3);
					this.AddCharset("usa7", "us-ascii", 20127, 1);
					this.AddCharset("utf16", "utf-16BE", 1201, 4);
					this.AddCharset("utf32", "utf-32BE", 12001, 4);
					this.AddCharset("utf8", "utf-8", 65001, 3);
					this.AddCharset("utf8mb4", "utf-8", 65001, 4);
					this.AddCharset("win1250", "windows-1250", 1250, 1);
					this.AddCharset("win1251", "windows-1251", 1251, 1);
					this.AddCharset("win1251ukr", "windows-1251", 1251, 1);
				}
			}
			finally
			{
				Monitor.Exit(monitor);
			}
			// Defaults are looked up after the lock is released; FindCharset takes the same lock
			// itself, and either result may be null if no entry matches.
			this.clientCharset = this.FindCharset("latin1");
			this.resultCharset = this.FindCharset("utf8");
			// Clearing the collation lists here means Reset discards every collation added since
			// the last Initialize.
			this.collationNames.Clear();
			this.collationCharsets.Clear();
			this.collationIds.Clear();
			this.collationIdCharsets.Clear();
		}

		/// <summary>
		/// Sets the connection.
		/// </summary>
		internal void SetConnection(NetworkConnection value)
		{
			this.connection = value;
		}

		/// <summary>
		/// Gets the connection.
		/// </summary>
		/// <returns> Returns the connection. </returns>
		internal NetworkConnection GetConnection()
		{
			NetworkConnection result = this.connection;
			return result;
		}

		/// <summary>
		/// Sets the character set name.
		/// </summary>
		internal void SetCharsetName(string name)
		{
			this.charsetName.h(name);
		}

		/// <summary>
		/// Sets the timeout.
		/// </summary>
		internal void SetTimeout(int value)
		{
			this.timeout = value;
		}

		/// <summary>
		/// Gets the timeout.
		/// </summary>
		/// <returns> Returns the timeout. </returns>
		internal int GetTimeout()
		{
			int result = this.timeout;
			return result;
		}

		/// <summary>
		/// Sets the buffer size.
		/// </summary>
		internal void SetBufferSize(int value)
		{
			this.bufferSize = value;
		}

		/// <summary>
		/// Gets the buffer size.
		/// </summary>
		/// <returns> Returns the buffer size. </returns>
		internal int GetBufferSize()
		{
			int result = this.bufferSize;
			return result;
		}

		/// <summary>
		/// Adds the collation.
		/// </summary>
		internal void AddCollation(int id, string charset)
		{
			// The id list and the charset list are parallel: item i of one pairs with item i of
			// the other, so both must always be appended together.
			this.collationIds.SetIntValue(id);
			this.collationIdCharsets.SetStringValue(charset);
		}

		/// <summary>
		/// Adds the collation.
		/// </summary>
		internal void AddCharsetNameEntry(string collation, string charset)
		{
			// A null collation adds nothing to either list, so the parallel lists stay aligned.
			if (collation != null)
			{
				this.collationNames.SetStringValue(collation);
				this.collationCharsets.SetStringValue(charset);
			}
		}

		/// <summary>
		/// Gets the character set name of the collation.
		/// </summary>
		public string GetCharsetNameByCollationId(int id)
		{
			// Linear scan, first match wins, so for a duplicate id the earliest entry is used.
			for (int index = 0; index < this.collationIds.GetCount(); index++)
			{
				int current = this.collationIds.ParseItem(index);
				if (current == id)
				{
					return this.collationIdCharsets.GetItemText(index);
				}
			}
			// An unknown id falls back to latin1, never null, so callers always get a name.
			return "latin1";
		}

		/// <summary>
		/// Gets the collation encoding.
		/// </summary>
		public CharsetSetting GetCharsetByCollationId(int id)
		{
			string name = this.GetCharsetNameByCollationId(id);
			CharsetSetting result = this.FindCharset(name);
			return result;
		}

		/// <summary>
		/// Sets the result encoding.
		/// </summary>
		public void SetResultCharset(string name)
		{
			// An unknown name leaves the setting null; GetResultEncoding then falls back to UTF-8.
			this.resultCharset = this.FindCharset(name);
		}

		/// <summary>
		/// Sets the client encoding.
		/// </summary>
		public void SetClientCharset(string name)
		{
			// An unknown name leaves the setting null; GetClientEncoding then falls back to
			// ISO-8859-1.
			this.clientCharset = this.FindCharset(name);
		}

		/// <summary>
		/// Maps a collation into a character set.
		/// </summary>
		public string MapCharsetName(string collation)
		{
			// Returns null both for a null collation and for one that was never added.
			if (collation != null)
			{
				int index = this.collationNames.IndexOfValue(collation);
				if (index > -1)
				{
					return this.collationCharsets.GetItemText(index);
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the client encoding.
		/// </summary>
		/// <returns> Returns the client encoding. </returns>
		public CharsetSetting GetClientCharset()
		{
			CharsetSetting result = this.clientCharset;
			return result;
		}

		/// <summary>
		/// Gets the client encoding.
		/// </summary>
		/// <returns> Returns the client encoding. </returns>
		public Encoding GetClientEncoding()
		{
			// A null client setting falls back to ISO-8859-1 rather than failing.
			Encoding result = this.clientCharset == null ? CharsetInfo.Iso88591Encoding : this.clientCharset.GetEncoding();
			return result;
		}

		/// <summary>
		/// Gets the result encoding.
		/// </summary>
		/// <returns> Returns the result encoding. </returns>
		public Encoding GetResultEncoding()
		{
			Encoding result = this.resultCharset == null ? CharsetInfo.Utf8Encoding : this.resultCharset.GetEncoding();
			return result;
		}

		/// <summary>
		/// Clears the collation information.
		/// </summary>
		public void Reset()
		{
			this.Initialize();
		}

		/// <summary>
		/// Initializes a character encoding.
		/// </summary>
		private void AddCharset(string name, string encodingName, int codePage, int maxLength)
		{
			CharsetSetting setting = new CharsetSetting();
			setting.Initialize(name, encodingName, codePage, maxLength);
			charsets.Add(setting);
		}

		/// <summary>
		/// Gets the encoding.
		/// </summary>
		private CharsetSetting FindCharset(string name)
		{
			object monitor;
			Monitor.Enter(monitor = syncRoot);
			try
			{
				for (int index = 0; index < charsets.GetCount(); index++)
				{
					CharsetSetting setting = charsets.PeekAt(index);
					if (setting.MatchesName(name))
					{
						return setting;
					}
				}
				return null;
			}
			finally
			{
				Monitor.Exit(monitor);
			}
		}
	}

	/// <summary>
	/// Splits incoming bytes into whole packets, keeping any partial tail in buffer across calls.
	/// expectedLength is -1 while no header is pending.
	/// </summary>
	internal sealed class PacketAssembler
	{
		/// <summary>
		/// The lock.
		/// </summary>
		private static object syncRoot = new object();

		/// <summary>
		/// The body packets.
		/// </summary>
		private ExpressionList<byte[]> packets;

		/// <summary>
		/// The cached buffer.
		/// </summary>
		private MemoryBuffer buffer;

		/// <summary>
		/// The length.
		/// </summary>
		private int expectedLength;

		/// <summary>
		/// Initialize a new instance of the <see cref="PacketAssembler" /> class.
		/// </summary>
		public PacketAssembler()
		{
			this.packets = null;
			this.buffer = new MemoryBuffer();
			this.expectedLength = -1;
		}

		/// <summary>
		/// Handle fragments.
		/// </summary>
		public void Append(byte[] data)
		{
			object monitor;
			// The lock is static, so every assembler in the process shares it.
			Monitor.Enter(monitor = syncRoot);
			try
			{
				if (this.packets == null)
				{
					this.packets = new ExpressionList<byte[]>();
				}
				// Leftover bytes from the last call go in front of the new data so a header or
				// body split across reads is joined.
				if (this.buffer.n() > 0L)
				{
					try
					{
						this.buffer.pj(data);
					}
					catch (System.IO.IOException ex)
					{
						throw new LocalizedFailure(ServerError.GetExceptionMessage(ex));
					}
					data = this.buffer.S();
					this.buffer = new MemoryBuffer();
				}
				for (int offset = 0; offset < data.Length; )
				{
					int remaining = data.Length - offset;
					int length = this.expectedLength;
					// The header is a 3-byte little-endian body length; the total adds those 3
					// bytes plus 1 more. For example, bytes 05 00 00 give 5 + 3 + 1 = 9.
					if (length == -1 && remaining >= 3)
					{
						int low = 255 & data[offset];
						int middle = 255 & data[offset + 1];
						int high = 255 & data[offset + 2];
						length = (high << 16 | middle << 8 | low) + 3 + 1;
					}
					// With fewer than 3 bytes the length is unknown, so all of them are kept for
					// the next call.
					if (length == -1)
					{
						this.buffer.sd(data, offset, remaining);
						break;
					}
					else
					{
						if (length <= remaining)
						{
							this.buffer.sd(data, offset, length);
							offset += length;
							this.packets.Add(this.buffer.S());
							this.expectedLength = -1;
							this.buffer = new MemoryBuffer();
							continue;
						}
						// A partial packet stores its full length so the next call skips
						// re-reading the header.
						this.expectedLength = length;
						this.buffer.sd(data, offset, remaining);
						break;
					}
				}
			}
			finally
			{
				Monitor.Exit(monitor);
			}
		}

		/// <summary>
		/// Determines whether all fragments have been received.
		/// </summary>
		public bool IsPacketComplete()
		{
			bool result;
			object monitor;
			Monitor.Enter(monitor = syncRoot);
			try
			{
				if (this.packets == null)
				{
					result = false;
				}
				else if (this.expectedLength == -1)
				{
					result = this.buffer.n() == 0L;
				}
				else if (this.buffer.n() < this.expectedLength)
				{
					result = false;
				}
				else
				{
					// A buffer longer than expected means the framing has been lost, which is
					// reported as an error.
					if (this.buffer.n() != this.expectedLength)
					{
						throw ErrorMessages5.CreateException("readyException", "Invalid packet size.");
					}
					result = true;
				}
			}
			finally
			{
				Monitor.Exit(monitor);
			}
			return result;
		}

		/// <summary>
		/// Gets the response.
		/// </summary>
		public void DrainTo(PacketQueue queue)
		{
			// Moves the finished packets into the queue in order of arrival and empties the list;
			// does not take the lock, and callers in this code already hold their own.
			if (this.packets != null)
			{
				for (int index = 0; index < this.packets.GetCount(); index++)
				{
					queue.Enqueue(this.packets.GetAt(index));
				}
				this.packets.Clear();
			}
		}

		/// <summary>
		/// Resets the gatherer.
		/// </summary>
		public void Reset()
		{
			// Drops any partial packet, so a fresh exchange never starts with leftover bytes.
			this.packets = null;
			this.buffer = new MemoryBuffer();
			this.expectedLength = -1;
		}
	}
}
