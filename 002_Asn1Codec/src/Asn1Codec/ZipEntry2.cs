/*
 * Models one entry of a ZIP archive: its name and comment, sizes, compression method, general
 * flags, offsets, extra fields, encryption settings, modification time and data bytes. Some values
 * sit in plain fields and the rest in the record object, and get/set pairs read and write them
 * directly. ParseAesExtraData and ParseExtendedHeader read encryption state from extra fields, and
 * AppendAesExtraData writes it back. Time is held either as a packed DOS value or as lastModified,
 * and a nonzero DOS value takes priority. The file also declares NetworkConstants, which holds
 * integer codes, a decode-state struct and two small helpers.
 */
using System;
using System.IO;

namespace Asn1Codec
{
	internal sealed partial class ZipEntry2
	{
		public const int MethodStored = 0;

		public const int MethodDeflated = 8;

		public const int MethodDeflate64 = 9;

		public const int MethodAes = 98;

		public const int MethodBzip2 = 12;

		public const int MethodAesAlt = 99;

		public const int FlagEncrypted = 1;

		public const int FlagCompressionOption1 = 2;

		public const int FlagCompressionOption2 = 4;

		public const int FlagEnhancedDeflating = 16;

		public const int FlagPatchedData = 32;

		public const int AttributeArchive = 32;

		public const int NotSet = -1;

		public const int Version10 = 10;

		public const int Version20 = 20;

		public const int Version45 = 45;

		public const int AesStrength128 = 1;

		public const int AesStrength192 = 2;

		public const int AesStrength256 = 3;

		public const int EncryptionNone = 0;

		public const int EncryptionStandard = 1;

		public const int EncryptionAes = 2;

		public const int AesVersion1 = 1;

		public const int AesVersion2 = 2;

		/// <summary>
		/// Holds the charset name that GetEncodedName uses, where empty means the default encoding.
		/// SetPassword is the method that writes it.
		/// </summary>
		private string nameCharset;

		private string entryName;

		private int generalFlags;

		private int versionNeeded;

		/// <summary>
		/// Starts at -1 until set, as do uncompressedSize, localHeaderOffset and the data offset in
		/// record.timestamp.
		/// </summary>
		private long compressedSize;

		private long uncompressedSize;

		private bool isZip64;

		private bool isDirty;

		/// <summary>
		/// Read when dosDateTime is 0. It is also the fallback when a DOS value does not form a
		/// valid date.
		/// </summary>
		private long lastModified;

		/// <summary>
		/// Holds the packed DOS date and time. A value of 0 means not set, so GetDosDateTime then
		/// derives a value from lastModified.
		/// </summary>
		private int dosDateTime;

		private int externalAttributes;

		/// <summary>
		/// Defaults to 20 (Version20). GetEffectiveLevel reports 45 instead whenever
		/// record.isLocked is set.
		/// </summary>
		private int compressionLevel;

		private byte[] extraData;

		public long localHeaderOffset;

		private byte[] dataBytes;

		/// <summary>
		/// Backs many accessors: label is the raw name, width the strength, height the encryption
		/// kind (0, 1 or 2) and depth the method. Order is the key length, timestamp the data
		/// offset, isEnabled the data-descriptor flag, isHidden the strong flag and isLocked the
		/// encrypted flag. Data is the local extra, description the comment, priority the
		/// sub-format and index the AES version.
		/// </summary>
		private ObjectStack.Record record;

		public ZipEntry2()
		{
			record = new ObjectStack.Record();
			nameCharset = "";
			record.label = "";
			record.width = 0;
			generalFlags = 0;
			record.height = 0;
			// The default method 8 equals MethodDeflated.
			record.depth = 8;
			versionNeeded = 4;
			record.order = 0;
			compressedSize = -1L;
			uncompressedSize = -1L;
			record.timestamp = -1L;
			record.isEnabled = false;
			record.isHidden = false;
			isZip64 = false;
			isDirty = false;
			lastModified = 0L;
			dosDateTime = 0;
			externalAttributes = -1;
			compressionLevel = Version20;
			record.isLocked = false;
			extraData = new byte[0];
			record.data = null;
			record.description = "";
			localHeaderOffset = -1L;
			record.priority = -1;
			record.index = 0;
			dataBytes = ProtocolConstants.EmptyBytes;
		}

		public ZipEntry2(string name) : this()
		{
			entryName = name;
		}

		public bool GetIsEncrypted()
		{
			return record.isLocked;
		}

		public void SetIsEncrypted(bool value)
		{
			record.isLocked = value;
		}

		public string GetEntryName()
		{
			return entryName;
		}

		public void SetEntryName(string name)
		{
			entryName = name;
		}

		public int GetCompressionMethod()
		{
			return record.depth;
		}

		public void SetCompressionMethod(int method)
		{
			record.depth = method;
		}

		public int GetVersionNeeded()
		{
			return versionNeeded;
		}

		public void SetVersionNeeded(int version)
		{
			versionNeeded = version;
		}

		/// <summary>
		/// Reports 99 (MethodAesAlt) for any entry whose record.height is 2, and the stored method
		/// in depth otherwise.
		/// </summary>
		public int GetEffectiveCompression()
		{
			return IsAesEncrypted() ? MethodAesAlt : record.depth;
		}

		public byte[] GetDataBytes()
		{
			return dataBytes;
		}

		public void SetDataBytes(byte[] data)
		{
			dataBytes = data;
		}

		public long GetCompressedSize()
		{
			return compressedSize;
		}

		public void SetCompressedSize(long size)
		{
			compressedSize = size;
		}

		public bool GetIsDirty()
		{
			return isDirty;
		}

		public void SetIsDirty(bool value)
		{
			isDirty = value;
		}

		public long GetUncompressedSize()
		{
			return uncompressedSize;
		}

		public void SetUncompressedSize(long size)
		{
			uncompressedSize = size;
		}

		public long GetDataOffset()
		{
			return record.timestamp;
		}

		public void SetDataOffset(long offset)
		{
			record.timestamp = offset;
		}

		public bool GetIsStrong()
		{
			return record.isHidden;
		}

		public void SetIsStrong(bool value)
		{
			record.isHidden = value;
		}

		public bool IsAesEncrypted()
		{
			return record.height == 2;
		}

		public bool IsAesVersionTwo()
		{
			return record.height == 2 && record.index == 2;
		}

		/// <summary>
		/// True only when the strong flag is set and there is no encryption kind (height 0).
		/// </summary>
		public bool IsStoredUnencrypted()
		{
			return record.isHidden && record.height == 0;
		}

		public void SetAesEncrypted(bool value)
		{
			record.height = (value ? 2 : 0);
		}

		public bool IsEncryptedOrAes()
		{
			return IsAesEncrypted() || IsLegacyEncrypted();
		}

		public bool IsLegacyEncrypted()
		{
			// Height 1 counts only with a width of 1, 2 or 3. ParseExtendedHeader is the method
			// that sets height 1.
			return record.height == 1 && (record.width == 1 || record.width == 2 || record.width == 3);
		}

		/// <summary>
		/// Always sets height 2. A mode other than 1, 2 or 3 leaves the current width unchanged.
		/// </summary>
		public void SetEncryptionMode(int mode)
		{
			record.height = 2;
			if (mode == 1)
			{
				record.width = 1;
			}
			else if (mode == 2)
			{
				record.width = 2;
			}
			else if (mode == 3)
			{
				record.width = 3;
			}
		}

		public int GetEncryptionStrength()
		{
			return record.width;
		}

		public void SetEncryptionStrengthValue(int strength)
		{
			record.width = strength;
		}

		public bool GetHasDataDescriptor()
		{
			return record.isEnabled;
		}

		public void SetHasDataDescriptor(bool value)
		{
			record.isEnabled = value;
		}

		public byte[] GetLocalExtra()
		{
			return (byte[])record.data;
		}

		public void SetLocalExtra(byte[] data)
		{
			record.data = data;
		}

		public void SetPassword(string s)
		{
			nameCharset = s;
		}

		public void SetRawName(string s)
		{
			record.label = s;
		}

		/// <summary>
		/// An empty label yields an empty array without consulting the charset.
		/// </summary>
		public byte[] GetEncodedName()
		{
			return checked((record.label == "") ? new byte[0] : ((nameCharset == "") ? PemEncodingHelper.EncodeDefault(record.label) : PemEncodingHelper.EncodeWithCharset(record.label, nameCharset)));
		}

		public void SetExternalAttributes(int attributes)
		{
			externalAttributes = attributes;
		}

		public int GetExternalAttributes()
		{
			return externalAttributes;
		}

		public byte[] GetExtraData()
		{
			return extraData;
		}

		public void SetExtraData(byte[] data)
		{
			extraData = data;
		}

		public int GetSubFormat()
		{
			return record.priority;
		}

		public void SetSubFormat(int format)
		{
			record.priority = format;
		}

		public long GetLocalOffset()
		{
			return localHeaderOffset;
		}

		public void SetLocalOffset(long offset)
		{
			localHeaderOffset = offset;
			// An offset beyond ZipFormat.Zip32Maximum sets record.isLocked, which makes
			// GetIsEncrypted return true and GetEffectiveLevel return 45. A later, smaller offset
			// does not clear it.
			if (localHeaderOffset > ZipFormat.Zip32Maximum)
			{
				SetIsEncrypted(true);
			}
		}

		public int GetGeneralFlags()
		{
			return generalFlags;
		}

		public void SetGeneralFlags(int flags)
		{
			generalFlags = flags;
		}

		public void AddGeneralFlags(int flags)
		{
			generalFlags |= flags;
		}

		public bool GetIsZip64()
		{
			return isZip64;
		}

		public void SetIsZip64(bool value)
		{
			isZip64 = value;
		}

		public string GetComment()
		{
			return record.description;
		}

		public void SetComment(string comment)
		{
			record.description = comment;
		}

		public int GetEffectiveLevel()
		{
			return record.isLocked ? 45 : compressionLevel;
		}

		public void SetCompressionLevel(int level)
		{
			compressionLevel = level;
		}

		public int GetPasswordKeyLength()
		{
			return record.order;
		}

		public void SetPasswordKeyLength(int length)
		{
			record.order = length;
		}

		/// <summary>
		/// Expects exactly seven bytes: a short at offset 0 that must be 1 or 2, the strength byte
		/// at 4 and a short compression method at 5. Bytes 2 and 3 are not read. Height is not
		/// touched, so IsAesEncrypted still depends on a separate SetAesEncrypted or
		/// SetEncryptionMode call.
		/// </summary>
		public void ParseAesExtraData(byte[] data)
		{
			if (data.Length != 7)
			{
				throw new IOException("AES: Unrecognized format for extra data.");
			}
			record.index = ZipArchive3.ReadShortFrom(data, 0);
			if (record.index != 1 && record.index != 2)
			{
				throw new IOException("AES: Unknown specification. [" + record.index + "]");
			}
			record.width = data[4];
			SetCompressionMethod(ZipArchive3.ReadShortFrom(data, 5));
		}

		/// <summary>
		/// Acts only when the first short is 2. It then sets height 1 and maps the three recognized
		/// ids to width 1, 2 or 3, leaving width as it is for any other id.
		/// </summary>
		public void ParseExtendedHeader(byte[] data)
		{
			int format = ZipArchive3.ReadShortFrom(data, 0);
			int algorithmId = ZipArchive3.ReadShortFrom(data, 2);
			if (format == 2)
			{
				record.height = 1;
				if (algorithmId == 0x660E)
				{
					record.width = 1;
				}
				else if (algorithmId == 0x660F)
				{
					record.width = 2;
				}
				else if (algorithmId == 0x6610)
				{
					record.width = 3;
				}
			}
		}

		/// <summary>
		/// Builds an 11-byte block and appends it after the current extraData in a new array. Its
		/// last seven bytes follow the layout ParseAesExtraData reads: 2 at offset 0, width at 4,
		/// and depth as a low-then-high byte pair at 5. For example, width 3 and depth 8 end the
		/// block with 3, 8, 0, and a width above 255 throws OverflowException from the checked
		/// cast.
		/// </summary>
		public void AppendAesExtraData()
		{
			byte[] array = new byte[11];
			array[0] = 1;
			array[1] = 153;
			array[2] = 7;
			array[3] = 0;
			array[4] = 2;
			array[5] = 0;
			array[6] = 65;
			array[7] = 69;
			array[8] = checked((byte)record.width);
			array[9] = (byte)(checked(record.depth) & 0xFF);
			array[10] = (byte)(record.depth >> 8 & 0xFF);
			byte[] array2 = new byte[checked(extraData.Length + 11 - 1 + 1)];
			Array.Copy(extraData, 0, array2, 0, extraData.Length);
			Array.Copy(array, 0, array2, extraData.Length, 11);
			extraData = array2;
		}

		/// <summary>
		/// Returns the stored DOS value when it is nonzero; otherwise it packs lastModified. A year
		/// before 1980 cannot be encoded and yields 0, which also reads as not set. Year minus 1980
		/// goes in bits 25 and up, then the fields ConvertDosDateTime reads back as month at bit
		/// 21, day at 16, hour at 11 and minute at 5. Seconds are halved at bit 0, so odd seconds
		/// are lost: 10:30:45 stores 22 and reads back as 44.
		/// </summary>
		public int GetDosDateTime()
		{
			if (dosDateTime != 0)
			{
				return dosDateTime;
			}
			System.DateTime t = new System.DateTime(PathUtil.X(lastModified));
			if (RequestData.GetYear(ref t, 6, 'd') < 1980)
			{
				return 0;
			}
			return (((RequestData.GetYear(ref t, 947, '\u03D1') - 1980) & 0x7F) << 25) | (BearerAuthenticator.ReadDatePart(ref t, '\u01AD', '\u018C') << 21) | (DateHourPart.l(ref t, 899, '\u03CF') << 16) | (SecureClient.GetDateField(ref t, 188, 175) << 11) | (t.Minute << 5) | (t.Second >> 1);
		}

		public void SetCurrentTime()
		{
			// Both this method and SetLastModified clear dosDateTime, so GetDosDateTime and
			// GetLastModified switch to the new lastModified.
			dosDateTime = 0;
			System.DateTime now = DistinguishedNameWrapper.GetCurrentTime(190, '\u00F6');
			lastModified = PathUtil.s(CommandBase.GetTicks(ref now, 789, '\u0312'));
		}

		public void SetLastModified(long myDateTime)
		{
			dosDateTime = 0;
			lastModified = myDateTime;
		}

		/// <summary>
		/// Leaves lastModified untouched, and that older value is still returned if this one does
		/// not form a valid date.
		/// </summary>
		public void SetDosTime(int msDosDateTime)
		{
			dosDateTime = msDosDateTime;
		}

		public long GetLastModified()
		{
			return (dosDateTime != 0) ? ConvertDosDateTime(dosDateTime) : lastModified;
		}

		/// <summary>
		/// Unpacks the fields laid out in GetDosDateTime. A zero month or day, or any out-of-range
		/// field, makes the DateTime constructor throw, and the catch returns lastModified instead.
		/// For example, v = 0 gives year 1980 and month 0, so it falls back.
		/// </summary>
		public long ConvertDosDateTime(int v)
		{
			int second = 2 * (v & 0x1F);
			int minute = (v >> 5) & 0x3F;
			int hour = (v >> 11) & 0x1F;
			int day = (v >> 16) & 0x1F;
			int month = (v >> 21) & 0xF;
			int year = checked(((v >> 25) & 0x7F) + 1980);
			try
			{
				System.DateTime dateTime = new System.DateTime(year, month, day, hour, minute, second);
				return PathUtil.s(CommandBase.GetTicks(ref dateTime, 812, '\u032B'));
			}
			catch
			{
				return lastModified;
			}
		}

		/// <summary>
		/// Copies field by field into a new instance obtained through
		/// HashSeedDeriver.CreateInstanceOfType and cast to ZipEntry2. extraData, dataBytes and
		/// record.data are assigned by reference, so the clone shares those arrays. Any failure is
		/// rethrown wrapped in MimeCodecException.
		/// </summary>
		public object Clone()
		{
			try
			{
				ZipEntry2 copy = (ZipEntry2)HashSeedDeriver.CreateInstanceOfType<System.Type>(ListingParser.ResolveType<object>(this, 351, 272), 806, 849);
				copy.nameCharset = nameCharset;
				copy.entryName = entryName;
				copy.record.label = record.label;
				copy.record.width = record.width;
				copy.generalFlags = generalFlags;
				copy.record.height = record.height;
				copy.record.depth = record.depth;
				copy.versionNeeded = versionNeeded;
				copy.record.order = record.order;
				copy.compressedSize = compressedSize;
				copy.uncompressedSize = uncompressedSize;
				copy.record.timestamp = record.timestamp;
				copy.record.isEnabled = record.isEnabled;
				copy.record.isHidden = record.isHidden;
				copy.isZip64 = isZip64;
				copy.isDirty = isDirty;
				copy.lastModified = lastModified;
				copy.dosDateTime = dosDateTime;
				copy.externalAttributes = externalAttributes;
				copy.compressionLevel = compressionLevel;
				copy.record.isLocked = record.isLocked;
				copy.extraData = extraData;
				copy.record.data = record.data;
				copy.record.description = record.description;
				copy.localHeaderOffset = localHeaderOffset;
				copy.record.priority = record.priority;
				copy.record.index = record.index;
				copy.dataBytes = dataBytes;
				return copy;
			}
			catch (Exception ex)
			{
				throw new MimeCodecException(ex);
			}
		}
	}
	internal sealed partial class NetworkConstants
	{
		/// <summary>
		/// Auto layout lets the runtime reorder these fields, so the struct has no fixed memory
		/// layout to rely on for interop.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct DecodeState
		{
			internal bool[] flags;

			internal int count;

			internal char[] buffer;

			internal char[] outputBuffer;

			internal int[] table;

			internal IArchiveCallback reader;

			internal int position;

			internal int length;

			internal int index;

			internal int depth;

			internal int mode;

			internal int offset;

			internal int tag;

			internal OutputStream stream;
		}

		internal const int Code100 = 100;

		internal const int Code101 = 101;

		internal const int Code102 = 102;

		internal const int Code103 = 103;

		internal const int Code104 = 104;

		internal const int Code105 = 105;

		internal const int Code106 = 106;

		internal const int Code111 = 111;

		internal const int Code112 = 112;

		internal const int Code113 = 113;

		internal const int Code114 = 114;

		internal const int Code115 = 115;

		internal const int Code116 = 116;

		internal const int Code117 = 117;

		internal const int Code118 = 118;

		internal const int Code119 = 119;

		internal const int Code120 = 120;

		internal const int Code121 = 121;

		internal const int Code122 = 122;

		internal const int Code124 = 124;

		internal const int Code125 = 125;

		internal const int Code126 = 126;

		internal const int Code127 = 127;

		internal const int Code128 = 128;

		internal const int Code129 = 129;

		internal const int Code130 = 130;

		internal const int Code131 = 131;

		internal const int Code132 = 132;

		internal const int Code133 = 133;

		internal const int Code134 = 134;

		internal const int Code135 = 135;

		internal const int Code150 = 150;

		internal const int Code151 = 151;

		internal const int Code152 = 152;

		internal const int Code153 = 153;

		internal const int Code154 = 154;

		internal const int Code155 = 155;

		internal const int Code156 = 156;

		internal const int Code199 = 199;

		internal const int Code250 = 250;

		internal const int Code300 = 300;

		internal const int Code301 = 301;

		/// <summary>
		/// Closes the socket passed in.
		/// </summary>
		internal static void ArrayUtil<T0>(T0 socket, char key, short seed) where T0 : System.Net.Sockets.Socket
		{
			socket.Close();
		}

		/// <summary>
		/// Empties the given SortedList.
		/// </summary>
		internal static void ClearSortedList<T0>(T0 list, short key, int seed) where T0 : System.Collections.SortedList
		{
			list.Clear();
		}
	}
}
