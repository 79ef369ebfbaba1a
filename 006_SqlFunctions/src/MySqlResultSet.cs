/*
 * Reads a query's results, possibly several, from a packet queue. ReadResultHeader consumes the
 * first packet of each result, stepping over OK packets while more results are flagged, then reads
 * the column definitions. Next loads one row packet at a time into rowBuffer until an end packet,
 * and ReadTypedValue decodes one column of that row. state tracks progress: 0 before a header, 1
 * after an OK packet, 2 after an error, 3 while rows can be read. moreResults, taken from flag 8
 * of OK and end packets, decides whether another header can be read.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class MySqlResultSet : IResultSet, IMultipleResultSet, ICounter
	{
		private bool moreResults;
		private global::Asn1Codec.SqlValueConverter converter;
		private CharsetMap charsetMap;
		private PacketQueue packetQueue;
		private int state;
		private int resultCount;
		private int rowsAffected;
		private object insertId;
		private bool endOfRows;
		private ColumnMetadata[] columns;
		private ColumnMetadata[] parameterColumns;
		protected internal ParameterBuffer rowBuffer;
		private ColumnInfo[] metadata;
		private MySqlCommand command;
		private int resultIndex = -1;
		/// <summary>
		/// Set when an OK packet came before the current result; in that case ReadResultHeader
		/// fetches the first row itself.
		/// </summary>
		private bool rowAvailable;
		/// <summary>
		/// When true, zero dates and times decode to null; see IsZeroDate.
		/// </summary>
		private bool nullForZeroDates;

		public MySqlResultSet(MySqlCommand connection, global::Asn1Codec.SqlValueConverter convert)
		{
			// Reset(null, null) builds empty column arrays and a new row buffer. charsetMap and
			// packetQueue stay null until Reset is called again with real ones, and
			// ReadResultHeader, Next and ReadColumnDefinitions all depend on both.
			Reset(null, null);
			this.command = connection;
			converter = convert;
			this.rowAvailable = false;
			endOfRows = false;
			this.nullForZeroDates = false;
		}

		public bool Previous()
		{
			throw new NamedException("MySqlResult", "Moving previous is not supported by current cursor.");
		}

		public bool Next()
		{
			// Nothing is read after the end packet or when the last header did not leave state 3,
			// so repeated calls past the end simply return false.
			bool z = endOfRows | (state != 3);
			bool v;

			if (z) {
				v = false;
			} else {
				int num = columns.Length;

				// A result with no columns reads nothing and reports whether the buffer still
				// holds data.
				if (num > 0) {
					// Cleared first so that a failed read leaves no stale row behind.
					this.rowBuffer.Data = null;
					byte[] bytes = packetQueue.Read(true);
					int byteCount = (bytes == null) ? 0 : (bytes.Length);

					try {
						int num2 = PacketHelpers.ReadMarkerByte(bytes, byteCount);

						// Marker 254 ends the rows: its status flags update moreResults, and
						// endOfRows blocks further reads.
						if (num2 == 254) {
							CapabilityFlags Demand = new CapabilityFlags();
							PacketHelpers.ReadOkPacket(bytes, -1, Demand);
							moreResults = Demand.HasFlag(8);
							endOfRows = true;
							return false;
						}
						// Marker 255 is an error packet, which is turned into an exception
						// carrying the server's description.
						if (num2 == 255) {
							ColumnDescriptor p = ProtocolHelper.ReadErrorPacket(new ByteArrayReader(bytes), this.charsetMap.GetBufferSize(), this.charsetMap.GetResultEncoding());
							throw new NamedException("QueryResult", p.Describe());
						}
						// LoadRow attaches the packet and, on the first row, allocates the column
						// buffers that SetColumnOffsets then works on.
						LoadRow(bytes);
						ProtocolHelper.SetColumnOffsets(this.rowBuffer, bytes, num);
					} catch (ProtocolException c) {
						SqlBuilder2 BuildException = new SqlBuilder2();
						BuildException.h(ErrorMessages5.Format("Invalid row packet.", new object[0]));
						BuildException.E(ErrorFormatter.k(c));
						throw new NamedException("QueryResult", BuildException.P());
					}
				}
				v = ((this.rowBuffer.Data != null) ? true : false);
			}

			return v;
		}

		public bool Absolute(int p)
		{
			throw new NamedException("MySqlResult", "Moving absolute is not supported by current cursor.");
		}

		public void Close()
		{
			// Drains the remaining rows, ignoring any error, then resets while keeping the same
			// charset map and queue.
			try {
				while (Next()) {
				}
			} catch (Exception) {
			}
			Reset(this.charsetMap, packetQueue);
		}

		public EvdeFen.Sql.ColumnInfo[] GetMetadata()
		{
			// Built once per result and cached; ReadResultHeader clears the cache when a new
			// result starts.
			if (metadata == null) {
				int columnCount = this.GetColumnCount();
				metadata = new EvdeFen.Sql.ColumnInfo[columnCount];

				// A new map is used for each build, so duplicate display names are numbered only
				// within this result.
				ExtraInfoMap Demand = new ExtraInfoMap();

				for (int i = 0; i < columnCount; i++) {
					ColumnMetadata column = columns[i];
					metadata[i] = BuildColumnInfo(Demand, i, column);
				}
			}

			return metadata;
		}

		public object GetValue(int index)
		{
			// Requires metadata to be built already, either by GetMetadata or by ReadResultHeader
			// for a result that followed an OK packet.
			int fieldType = this.metadata[index].GetDataType();
			return GetValue(index, fieldType);
		}

		public object GetValue(int index, int fieldType)
		{
			return this.ReadColumnValue(index, fieldType);
		}

		public int GetColumnCount()
		{
			return ((columns == null) ? 0 : (columns.Length));
		}

		public void SetResultIndex(int index)
		{
			resultIndex = index;
		}

		public int GetResultIndex()
		{
			return resultIndex;
		}

		public int GetRowsAffected()
		{
			return rowsAffected;
		}

		public void AddNextPageWatcher(INextPageWatcher nextPageWatcher)
		{
		}

		public object GetInsertId()
		{
			return insertId;
		}

		public void Reset(CharsetMap querySetting, PacketQueue resultSet)
		{
			charsetMap = querySetting;
			packetQueue = resultSet;
			state = 0;
			moreResults = true;
			rowsAffected = 0;
			insertId = null;
			parameterColumns = new ColumnMetadata[0];
			columns = new ColumnMetadata[0];
			rowBuffer = new ParameterBuffer();
			resultCount = 0;
		}

		public bool HasResultRows()
		{
			return (state == 3);
		}

		public ColumnMetadata GetColumnField(int index)
		{
			ColumnMetadata result;

			// A negative or out-of-range index, or a null column array, gives null rather than an
			// exception.
			if (!((index <= -1 | columns == null))) {
				if (index < columns.Length) {
					result = columns[index];
					return result;
				}
			}

			result = null;
			return result;
		}

		public bool NextResult()
		{
			bool result;

			try {
				// Skips any unread rows of the current result before reading the next header. true
				// means a new result with columns is ready; any failure is rethrown as a
				// NamedException.
				while (Next()) {
				}
				result = ((ReadResultHeader() == 0) ? true : false);
			} catch (Exception ex) {
				throw new NamedException("", ErrorFormatter.k(ex));
			}

			return result;
		}

		public bool IsRowAvailable()
		{
			return rowAvailable;
		}

		public int ReadRowCount()
		{
			byte[] bytes = packetQueue.ReadPacket(true, true);
			int byteCount = (bytes == null) ? 0 : bytes.Length;
			return PacketHelpers.ReadLengthEncodedInt(bytes, byteCount);
		}

		/// <summary>
		/// Returns 0 when a result with columns is ready. Returns -1 when no more results are
		/// flagged, or when the first row is missing for a result that followed an OK packet.
		/// Throws on error packets, local-infile requests or a non-positive column count.
		/// </summary>
		public int ReadResultHeader()
		{
			state = 0;

			if (!moreResults) {
				return -1;
			}
			rowAvailable = false;

			int num;
			byte[] bytes;
			// Each OK packet (leading value 0) records rows affected, insert id and the
			// more-results flag. If more results follow, rowAvailable is set and the loop reads
			// the next packet, which marks that result for loading its first row here.
			do {
				bytes = packetQueue.Read(true);
				num = PacketHelpers.ReadLengthEncodedInt(bytes, -1);
				if (num == 0) {
					ResultSetInfo info = ProtocolHelper.ReadOkPacket(new ByteArrayReader(bytes), this.charsetMap.GetBufferSize(), this.charsetMap.GetResultEncoding());
					state = 1;
					rowsAffected = info.GetRowCount();
					int columnCount = info.GetColumnCount();

					if (columnCount > 0) {
						insertId = columnCount;
					} else {
						insertId = null;
					}

					moreResults = info.HasFlag(8);

					if (!moreResults) {
						return -1;
					}
					rowAvailable = true;
					continue;
				}

				if (num == 255) {
					state = 2;
					ColumnDescriptor Demand = new ColumnDescriptor();

					try {
						Demand = ProtocolHelper.ReadErrorPacket(new ByteArrayReader(bytes), this.charsetMap.GetBufferSize(), this.charsetMap.GetResultEncoding());
					} catch (ProtocolException c) {
						throw new NamedException("QueryResult", ServerError.GetExceptionMessage(c));
					}
					throw new NamedException("QueryResult", Demand.Describe());
				}
				if (num == 251) {
					throw ErrorMessages5.CreateException("QueryResult", "The packet '{0}' is not supported.", new object[] {
						"Protocol::LOCAL_INFILE_Data"
					});
				}

				// Any other leading value is taken as the column count of a result set.
				break;
			} while (true);

			if (num > 0) {
				columns = ReadColumnDefinitions(num);
				rowBuffer.Clear();
				metadata = null;
				state = 3;
				this.resultCount = this.packetQueue.GetPackets().Count - 1;
			} else {
				throw ErrorMessages5.CreateException("QueryResult", "Invalid column count.", new object[0]);
			}
			endOfRows = false;
			// For a result that followed an OK packet, metadata is built and the first row read
			// here. OnColumnsLoaded runs only if that row exists.
			if (rowAvailable) {
				metadata = GetMetadata();

				if (!Next()) {
					return -1;
				}
				OnColumnsLoaded();
			}
			return 0;
		}

		public int Count()
		{
			return resultCount;
		}

		public void SetFields(int parameterCount, int columnCount)
		{
			// ReadColumnDefinitions consumes packets from the queue in sequence, so parameter
			// definitions must be read before column definitions.
			parameterColumns = ReadColumnDefinitions(parameterCount);
			columns = ReadColumnDefinitions(columnCount);
			rowBuffer.Clear();
		}

		public void SetConvertDates(bool value)
		{
			nullForZeroDates = value;
		}

		/// <summary>
		/// Hook run after ReadResultHeader has loaded the first row of a result that followed an OK
		/// packet; it does nothing in this class.
		/// </summary>
		protected internal virtual void OnColumnsLoaded()
		{
		}

		private EvdeFen.Sql.ColumnInfo BuildColumnInfo(ExtraInfoMap hashtable, int ordinal, ColumnMetadata info)
		{
			string tableName;
			string aliasTableName;
			string text;
			string columnName;
			string text2;
			string catalogName;
			// PacketHelpers.IsEnabled decides where the Database value goes: into aliasTableName
			// with a null tableName, or into tableName with an empty alias.
			if (PacketHelpers.IsEnabled) {
				tableName = null;
				aliasTableName = info.Database;
			} else {
				tableName = info.Database;
				aliasTableName = "";
			}

			text = info.OriginalTable;
			columnName = info.Table;
			text2 = info.OriginalName;
			catalogName = info.Name;

			if (Utilities.IsNullOrEmpty(text2)) {
				text2 = catalogName;
			}

			string str;

			// The display name is OriginalTable.Name when an original table exists, otherwise just
			// Name.
			if (!Utilities.IsNullOrEmpty(text)) {
				str = text + "." + catalogName;
			} else {
				str = catalogName;
			}

			if (hashtable != null) {
				int i = 0;

				// Appends 1, 2 and so on until the upper-cased name is unused, so a second t.id
				// becomes t.id1 and a third becomes t.id2. Names that differ only in case still
				// count as duplicates.
				while (true) {
					string text3 = str;

					if (i > 0) {
						text3 = str + i;
					}

					string key = Utilities.ToUpperInvariant(text3);

					if (!hashtable.ContainsKey(key)) {
						hashtable.a(key, "");
						str = text3;
						break;
					}
					i++;
				}
			}

			CharsetSetting charsetInfo = info.GetCharacterSet();
			int columnSize = ProtocolHelper.MapToParameterType(info.ColumnType, info.ColumnLength, info.IsUnsigned(), info.IsBinary());
			int num2 = info.ColumnLength;
			int flags = 0;
			int precision;

			// Integer types get a fixed digit count, plus one for the sign when signed: type 3
			// gives 10 unsigned and 11 signed, and num2 takes the same value.
			switch (info.ColumnType) {
			case 1:
				flags = 0;
				precision = 3;
				if (!info.IsUnsigned()) {
					precision += 1;
				}
				num2 = precision;
				break;

			case 2:
				flags = 0;
				precision = 5;
				if (!info.IsUnsigned()) {
					precision += 1;
				}
				num2 = precision;
				break;

			case 9:
				flags = 0;
				precision = 7;
				if (!info.IsUnsigned()) {
					precision += 1;
				}
				num2 = precision;
				break;

			case 3:
				flags = 0;
				precision = 10;
				if (!info.IsUnsigned()) {
					precision += 1;
				}
				num2 = precision;
				break;

			case 8:
				flags = 0;
				precision = 19;
				if (!info.IsUnsigned()) {
					precision += 1;
				}
				num2 = precision;
				break;

			// Types 0 and 246 subtract one from ColumnLength for a signed column and one more in
			// every case, so a signed length of 12 gives precision 10. Scale comes from Decimals.
			case 0:
			case 246:
				precision = num2;

				if (!info.IsUnsigned()) {
					precision -= 1;
				}
				precision -= 1;
				flags = info.Decimals;
				break;

			case 4:
			case 5:
				precision = num2;
				flags = info.Decimals;
				break;

			case 16:
				precision = num2;
				flags = 0;
				break;

			case 15:
			case 247:
			case 248:
			case 253:
			case 254:
				// Byte lengths are divided by the charset's maximum bytes per character, so 30
				// bytes in a charset with a maximum of 3 gives 10.
				num2 = num2 / charsetInfo.GetMaxLength();
				precision = num2;
				break;

			case 7:
			case 10:
			case 11:
			case 12:
			case 13:
			case 17:
			case 18:
			case 19:
				precision = num2;
				flags = info.Decimals;
				break;

			case 252:
				// A negative length becomes int.MaxValue. Binary or blob columns keep their byte
				// length; other text is divided by the charset maximum.
				if (num2 < 0) {
					num2 = 2147483647;
				}

				if ((info.IsBinary() | info.IsBlob())) {
					precision = num2;
				} else {
					num2 = num2 / (charsetInfo.GetMaxLength());
					precision = num2;
				}
				flags = 0;
				break;

			case 249:
			case 250:
			case 251:
				if (num2 < 0) {
					num2 = 2147483647;
				}
				precision = num2;
				flags = 0;
				break;

			default:
				precision = num2;
				flags = 0;
				break;
			}
			ExtraInfoMap DBTypeInfo = new ExtraInfoMap();
			DBTypeInfo.a("IsUnsigned", (info.IsUnsigned()) ? "true" : "false");
			DBTypeInfo.a("ProviderType", info.GetMappedType() + "");

			string typeName = ProtocolHelper.GetColumnTypeName(info.ColumnType, info.ColumnLength, info.IsUnsigned(), info.IsBinary());
			EvdeFen.Sql.ColumnInfo result = new EvdeFen.Sql.ColumnInfo(ordinal, str, tableName, aliasTableName, text, columnName, text2, catalogName, columnSize, num2, precision, flags, typeName, false, false, false, !info.IsNotNull(), info.IsAutoIncrement(), info.IsPrimaryKey(), info.IsAutoIncrement(), null, null, DBTypeInfo);

			return result;
		}

		protected internal object ReadColumnValue(int index, int fieldType)
		{
			return ReadTypedValue(this.rowBuffer, index, fieldType);
		}

		protected internal object ReadTypedValue(ParameterBuffer buffer, int index, int fieldType)
		{
			ColumnBuffer column = buffer.Parameters[index];
			string output = null;

			// Text is decoded only for non-null columns and for every field type except 1. Type 16
			// columns are read with GetBigEndianValue and turned into a string.
			if (fieldType != 1 && column.dataLength > -1) {
				if (16 == column.columnType) {
					output = PacketReaderBase.GetBigEndianValue(buffer.Data, column.dataOffset, column.dataLength) + "";
				} else {
					output = column.encoding.GetString(buffer.Data, column.dataOffset, column.dataLength);
				}
			}

			// A negative dataLength marks SQL NULL and returns null; field type 1 on a null column
			// also ends here.
			if (output == null && column.dataLength < 0) {
				return null;
			}
			int fieldLength = -1;
			switch (fieldType) {
			case 7:
			case 8:
			case 15:
				// Field types 7, 8 and 15 pass the column's Decimals to the converter as the
				// length.
				fieldLength = this.GetColumnField(index).Decimals;
				return converter.ConvertValue(output, fieldType, fieldLength);
			case 1:
				// Field type 1 returns a new array holding the column's raw bytes.
				byte[] array = new byte[column.dataLength];
				SystemHelper.CopyArray(buffer.Data, column.dataOffset, array, 0, column.dataLength);
				return array;
			case 17:
				if (nullForZeroDates && IsZeroDate(output, column.columnType)) {
					return null;
				}
				return ParseTime(output);
			case 5:
				if (nullForZeroDates && IsZeroDate(output, column.columnType)) {
					return null;
				}
				// Column type 13 is parsed as a four-digit year. Type 10 tries ParseDate and falls
				// back to the converter if that throws.
				if (13 == column.columnType) {
					return DateValue.ParseExact(output, "yyyy");
				}
				if (10 == column.columnType) {
					try {
						return ParseDate(output);
					} catch (Exception) {
					}
				}
				return converter.ConvertValue(output, fieldType, fieldLength);
			case 6:
				if (nullForZeroDates && IsZeroDate(output, column.columnType)) {
					return null;
				}
				if (10 == column.columnType) {
					try {
						return ParseDate(output);
					} catch (Exception) {
					}
				}
				return converter.ConvertValue(output, fieldType, fieldLength);
			case 3:
				try {
					return converter.ConvertValue(output, fieldType, fieldLength);
				} catch (Exception) {
					return (output != null);
				}
			default:
				return converter.ConvertValue(output, fieldType, fieldLength);
			}
		}

		/// <summary>
		/// Reads hours, minutes and seconds at fixed offsets counted back from the last dot, or
		/// from the end when there is no fraction. The fraction is padded with two zeros and cut to
		/// three characters to give milliseconds. Hours take everything before the minutes, so
		/// values above 23 are accepted.
		/// </summary>
		private static object ParseTime(string value)
		{
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			int num4 = 0;
			int num5 = -1;
			int num6 = 0;
			object result;

			if (value == null) {
				result = null;
			} else {
				try {
					num6 = value.Length;
					num5 = value.LastIndexOf('.');

					// A dot at position 0 or as the last character is treated as no fraction.
					if (num5 > 0 & num5 < (num6 - 1)) {
						num4 = int.Parse((StringUtil.u(value, num5 + 1) + "00").Substring(0, 3));
						num3 = int.Parse(StringUtil.h(value, num5 - 2, num5));
						num2 = int.Parse(StringUtil.h(value, num5 - 5, num5 - 3));
						num = int.Parse(StringUtil.h(value, 0, num5 - 6));
					} else {
						num3 = int.Parse(StringUtil.u(value, num6 - 2));
						num2 = int.Parse(StringUtil.h(value, num6 - 5, num6 - 3));
						num = int.Parse(StringUtil.h(value, 0, num6 - 6));
					}
					// Only the hour carries its own sign, so the other parts are negated to match.
					// The leading '-' check covers values like -00:10:00, whose hours parse to
					// zero.
					if (num < 0 || value[0] == '-') {
						num2 = -num2;
						num3 = -num3;
						num4 = -num4;
					}
					result = new System.TimeSpan(0, num, num2, num3, num4);
				} catch (Exception) {
					throw ErrorMessages5.CreateException("Parse", "The data format of the value '{0}' is invalid for type '{1}'.", new object[] {
						value,
						"Time"
					});
				}
			}
			return result;
		}

		/// <summary>
		/// Passes the fixed index pairs (0,4), (5,7) and (8,10) to StringUtil.h and parses the
		/// results as year, month and day. Any failure becomes a Parse exception naming the value.
		/// </summary>
		private static DateValue ParseDate(string value)
		{
			try {
				int num = int.Parse(StringUtil.h(value, 0, 4));
				int num2 = int.Parse(StringUtil.h(value, 5, 7));
				int num3 = int.Parse(StringUtil.h(value, 8, 10));
				DateValue date = new DateValue(num, num2, num3);
				return date;
			} catch (Exception) {
				throw ErrorMessages5.CreateException("Parse", "The data format of the value '{0}' is invalid for type '{1}'.", new object[] {
					value,
					"Date"
				});
			}
		}

		/// <summary>
		/// Reads justMeta column definition packets and attaches each column's charset by its
		/// collation id; an empty packet throws.
		/// </summary>
		private ColumnMetadata[] ReadColumnDefinitions(int justMeta)
		{
			ExpressionList<ColumnMetadata> list = new ExpressionList<ColumnMetadata>();
			System.Text.Encoding encoding = this.charsetMap.GetResultEncoding();

			for (int i = 0; i < justMeta; i++) {
				byte[] bytes = packetQueue.Read(true);
				int byteCount = (bytes == null) ? 0 : bytes.Length;

				if (byteCount == 0) {
					throw ErrorMessages5.CreateException("QueryResult", "No expected response packet from server.", new object[0]);
				}

				ColumnMetadata column;

				try {
					PacketReaderBase reader = new ByteArrayReader(bytes);
					column = ProtocolHelper.ReadColumnDefinition(reader, encoding, false);
					column.SetCharacterSet(this.charsetMap.GetCharsetByCollationId(column.CharacterSet));
				} catch (ProtocolException c) {
					throw new NamedException("QueryResult", ServerError.GetExceptionMessage(c));
				}
				list.Add(column);

			}

			// After at least one definition, one more packet is read for its status flags, which
			// update moreResults. A count of zero reads nothing extra.
			if (justMeta > 0) {
				try {
					byte[] bytes2 = packetQueue.Read(true);
					int byteCount2 = (bytes2 == null) ? 0 : bytes2.Length;
					CapabilityFlags Demand = new CapabilityFlags();
					PacketHelpers.ReadOkPacket(bytes2, byteCount2, Demand);
					moreResults = ((Demand.GetFlags() & 8) > 0);
				} catch (ProtocolException c2) {
					throw new NamedException("QueryResult", ServerError.GetExceptionMessage(c2));
				}
			}

			return list.ToTypedArray(typeof(ColumnMetadata));
		}

		private void LoadRow(byte[] row)
		{
			this.rowBuffer.Data = row;

			// Buffers are set up only while IsUnallocated reports true, so column types and
			// encodings are fixed on the first row of a result and reused for later rows.
			if (this.rowBuffer.IsUnallocated()) {
				this.rowBuffer.Allocate(columns.Length);
				System.Text.Encoding defaultEncoding = this.charsetMap.GetResultEncoding();

				for (int i = 0; i < columns.Length; i++) {
					ColumnMetadata field = columns[i];
					ColumnBuffer buffer = this.rowBuffer.Parameters[i];
					buffer.columnType = field.ColumnType;
					CharsetSetting charset = field.GetCharacterSet();

					// Columns without a charset decode with the result encoding.
					if (charset == null) {
						buffer.encoding = defaultEncoding;
					} else {
						buffer.encoding = charset.GetEncoding();
					}
				}
			}
		}

		/// <summary>
		/// Returns true when value is null, or when the column type has a zero pattern and
		/// StringUtil.n(value, pattern) holds. Types without a pattern give false for any non-null
		/// value.
		/// </summary>
		private bool IsZeroDate(string value, int columnType)
		{
			string text = null;

			switch (columnType) {
			case 13:
				text = "0000";
				break;

			case 10:
				text = "0000-00-00";
				break;

			case 11:
			case 19:
				text = "00:00:00";
				break;

			case 7:
			case 12:
			case 17:
			case 18:
				text = "0000-00-00 00:00:00";
				break;
			}

			bool result;
			if ((value != null) && ((text == null) || !StringUtil.n(value, text))) {
				result = false;
			} else {
				result = true;
			}

			return result;
		}
	}
}
