/*
 * Holds the metadata of one zip entry: name, method, level, CRC, sizes, offset, disk number,
 * attributes, comment, extra bytes, password, encryption settings and timestamp. Most members are
 * plain accessors, but some derive values. GetStoredMethod reports 99 for AES, GetVersionNeeded
 * reports 45 under zip64, and SetSize turns zip64 on for large sizes. The timestamp is kept either
 * as a packed DOS value or as ticks, and a nonzero DOS value takes precedence. The Read methods
 * fill encryption fields from raw header bytes, and Clone copies every field.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

namespace kwo170n
{
	internal sealed class ZipEntryInfo
	{
		internal struct ListContext
		{
			internal IList Items;
		}

		internal sealed class PatternContext
		{
			internal Regex Pattern;

			internal vj Handler;

			internal PatternContext()
			{
			}
		}

		internal struct ParseState
		{
			internal RkQ Input;

			internal RZR Output;

			internal GrowableByteBuffer Value1;

			internal GrowableByteBuffer Value2;

			internal GrowableByteBuffer Value3;

			internal GrowableByteBuffer Value4;

			internal bool Flag1;

			internal bool Flag2;

			internal int Count;

			internal bool Flag3;

			internal bool Flag4;
		}

		/// <summary>
		/// These are compression method identifiers; method holds one of them. AesMethod is what
		/// GetStoredMethod reports for AES entries in place of the real method.
		/// </summary>
		public const int Stored = 0;

		public const int Deflated = 8;

		public const int Deflate64 = 9;

		public const int Ppmd = 98;

		public const int BZip2 = 12;

		public const int AesMethod = 99;

		/// <summary>
		/// These attribute bits are combined by OR in AddAttributes. FlagDefault has the same value
		/// as FlagArchive.
		/// </summary>
		public const int FlagReadOnly = 1;

		public const int FlagHidden = 2;

		public const int FlagSystem = 4;

		public const int FlagDirectory = 16;

		public const int FlagArchive = 32;

		public const int FlagDefault = 32;

		public const int UnknownValue = -1;

		public const int Version10 = 10;

		public const int Version20 = 20;

		public const int Version45 = 45;

		public const int Aes128 = 1;

		public const int Aes192 = 2;

		public const int Aes256 = 3;

		/// <summary>
		/// These are the values of encryptionMode. IsAes, IsStrongEncrypted and IsStandardEncrypted
		/// each compare the field against them, and the Aes128 to Aes256 values are what
		/// keyStrength holds.
		/// </summary>
		public const int EncryptionStandard = 0;

		public const int EncryptionStrong = 1;

		public const int EncryptionAes = 2;

		public const int AesVersion1 = 1;

		public const int AesVersion2 = 2;

		private string password;

		private int keyStrength;

		private int attributes;

		private int encryptionMode;

		private int method;

		private int options;

		private bool marked;

		private bool encrypted;

		private bool customFlag;

		private int entryIndex;

		private int versionNeeded;

		private bool zip64;

		private byte[] extra;

		private byte[] rawData;

		private string comment;

		public long Size;

		private byte[] buffer;

		/// <summary>
		/// Name, encoding, level, CRC, sizes, offset, descriptor flag, times and AES version live
		/// in this struct. Because it is a struct, it must be changed in place as fields.X; a local
		/// copy would not change the entry.
		/// </summary>
		private ZipCryptoKeys.EntryFields fields;

		/// <summary>
		/// Unknown numbers start at -1 (UnknownValue), method starts as Deflated, level is 4,
		/// version needed is 20, and the name is null. The next constructor repeats all of these
		/// defaults, so any change must be made in both.
		/// </summary>
		public ZipEntryInfo()
		{
			fields.EncodingName = "";
			password = "";
			keyStrength = 0;
			attributes = 0;
			encryptionMode = 0;
			method = 8;
			fields.Level = 4;
			options = 0;
			fields.Crc = -1L;
			fields.CompressedSize = -1L;
			fields.Offset = -1L;
			marked = false;
			encrypted = false;
			fields.DescriptorFlag = false;
			customFlag = false;
			fields.Ticks = 0L;
			fields.DosTime = 0;
			entryIndex = -1;
			versionNeeded = 20;
			zip64 = false;
			extra = new byte[0];
			rawData = null;
			comment = "";
			Size = -1L;
			fields.DiskNumber = -1;
			fields.AesVersion = 0;
			buffer = Rdn.ZeroLengthBytes;
		}

		public ZipEntryInfo(string name)
		{
			fields.EncodingName = "";
			password = "";
			keyStrength = 0;
			attributes = 0;
			encryptionMode = 0;
			method = 8;
			fields.Level = 4;
			options = 0;
			fields.Crc = -1L;
			fields.CompressedSize = -1L;
			fields.Offset = -1L;
			marked = false;
			encrypted = false;
			fields.DescriptorFlag = false;
			customFlag = false;
			fields.Ticks = 0L;
			fields.DosTime = 0;
			entryIndex = -1;
			versionNeeded = 20;
			zip64 = false;
			extra = new byte[0];
			rawData = null;
			comment = "";
			Size = -1L;
			fields.DiskNumber = -1;
			fields.AesVersion = 0;
			buffer = Rdn.ZeroLengthBytes;
			fields.Name = name;
		}

		public bool IsZip64()
		{
			return zip64;
		}

		public void SetZip64(bool value)
		{
			zip64 = value;
		}

		public string GetName()
		{
			return fields.Name;
		}

		public void SetName(string name)
		{
			fields.Name = name;
		}

		public int GetMethod()
		{
			return method;
		}

		public void SetMethod(int value)
		{
			method = value;
		}

		public int GetLevel()
		{
			return fields.Level;
		}

		public void SetLevel(int value)
		{
			fields.Level = value;
		}

		/// <summary>
		/// For AES entries this reports 99, while method keeps the real compression method that
		/// ReadAesExtra stored.
		/// </summary>
		public int GetStoredMethod()
		{
			if (!IsAes())
			{
				return method;
			}
			return 99;
		}

		public byte[] GetBuffer()
		{
			return buffer;
		}

		public void SetBuffer(byte[] value)
		{
			buffer = value;
		}

		public long GetCrc()
		{
			return fields.Crc;
		}

		public void SetCrc(long value)
		{
			fields.Crc = value;
		}

		public bool GetCustomFlag()
		{
			return customFlag;
		}

		public void SetCustomFlag(bool value)
		{
			customFlag = value;
		}

		public long GetCompressedSize()
		{
			return fields.CompressedSize;
		}

		public void SetCompressedSize(long value)
		{
			fields.CompressedSize = value;
		}

		public long GetOffset()
		{
			return fields.Offset;
		}

		public void SetOffset(long value)
		{
			fields.Offset = value;
		}

		public bool IsEncrypted()
		{
			return encrypted;
		}

		public void SetEncrypted(bool value)
		{
			encrypted = value;
		}

		public bool IsAes()
		{
			return encryptionMode == 2;
		}

		public bool IsAe2()
		{
			if (encryptionMode == 2)
			{
				return fields.AesVersion == 2;
			}
			return false;
		}

		/// <summary>
		/// This needs both the encrypted flag and mode 0. IsAes and IsStrongEncrypted never look at
		/// encrypted.
		/// </summary>
		public bool IsStandardEncrypted()
		{
			if (encrypted)
			{
				return encryptionMode == 0;
			}
			return false;
		}

		/// <summary>
		/// Passing false resets the mode to standard (0) even when the entry was in strong mode
		/// (1).
		/// </summary>
		public void SetAes(bool value)
		{
			encryptionMode = (value ? 2 : 0);
		}

		/// <summary>
		/// This is true for mode 2 at any key strength, but true for mode 1 only when keyStrength
		/// is 1, 2 or 3.
		/// </summary>
		public bool UsesAes()
		{
			return IsAes() || IsStrongEncrypted();
		}

		public bool IsStrongEncrypted()
		{
			return encryptionMode == 1 && (keyStrength == 1 || keyStrength == 2 || keyStrength == 3);
		}

		/// <summary>
		/// This always switches to AES mode. A strength outside 1 to 3, for example 5, leaves
		/// keyStrength at its previous value.
		/// </summary>
		public void SetAesStrength(int strength)
		{
			encryptionMode = 2;
			if (strength == 1)
			{
				keyStrength = 1;
			}
			else if (strength == 2)
			{
				keyStrength = 2;
			}
			else if (strength == 3)
			{
				keyStrength = 3;
			}
		}

		public int GetKeyStrength()
		{
			return keyStrength;
		}

		public void SetKeyStrength(int value)
		{
			keyStrength = value;
		}

		public bool GetMarked()
		{
			return marked;
		}

		public void SetMarked(bool value)
		{
			marked = value;
		}

		public byte[] GetRawData()
		{
			return rawData;
		}

		public void SetRawData(byte[] value)
		{
			rawData = value;
		}

		public void SetEncoding(string encodingName)
		{
			fields.EncodingName = encodingName;
		}

		public void SetPassword(string value)
		{
			password = value;
		}

		/// <summary>
		/// A password that StringEqualsProxy.Q matches against "" gives a new zero-length array.
		/// Otherwise TextByteUtil.HP converts the password when no encoding name was set, and
		/// TextByteUtil.BK converts it with that name when one was.
		/// </summary>
		public byte[] GetPasswordBytes()
		{
			if (StringEqualsProxy.Q<string, string>(password, "", 207, 245))
			{
				return new byte[0];
			}
			if (StringEqualsProxy.Q<string, string>(fields.EncodingName, "", 737, 731))
			{
				return TextByteUtil.HP(password);
			}
			return TextByteUtil.BK(password, fields.EncodingName);
		}

		public void SetEntryIndex(int value)
		{
			entryIndex = value;
		}

		public int GetEntryIndex()
		{
			return entryIndex;
		}

		public byte[] GetExtra()
		{
			return extra;
		}

		public void SetExtra(byte[] value)
		{
			extra = value;
		}

		public int GetDiskNumber()
		{
			return fields.DiskNumber;
		}

		public void SetDiskNumber(int value)
		{
			fields.DiskNumber = value;
		}

		public long GetSize()
		{
			return this.Size;
		}

		/// <summary>
		/// This can turn zip64 on but never off. Setting a smaller size later leaves zip64 on until
		/// SetZip64(false) is called.
		/// </summary>
		public void SetSize(long value)
		{
			this.Size = value;
			if (this.Size > ZipFormatConstants.a)
			{
				SetZip64(true);
			}
		}

		public int GetAttributes()
		{
			return attributes;
		}

		public void SetAttributes(int value)
		{
			attributes = value;
		}

		public void AddAttributes(int value)
		{
			attributes |= value;
		}

		public bool GetDescriptorFlag()
		{
			return fields.DescriptorFlag;
		}

		public void SetDescriptorFlag(bool value)
		{
			fields.DescriptorFlag = value;
		}

		public string GetComment()
		{
			return comment;
		}

		public void SetComment(string value)
		{
			comment = value;
		}

		/// <summary>
		/// zip64 overrides the stored value, so SetVersionNeeded has no visible effect while zip64
		/// is on.
		/// </summary>
		public int GetVersionNeeded()
		{
			if (!zip64)
			{
				return versionNeeded;
			}
			return 45;
		}

		public void SetVersionNeeded(int value)
		{
			versionNeeded = value;
		}

		public int GetOptions()
		{
			return options;
		}

		public void SetOptions(int value)
		{
			options = value;
		}

		/// <summary>
		/// The data must be exactly 7 bytes: the version at offset 0 (1 or 2), the vendor at 2, the
		/// key strength as the single byte at 4, and the method at 5, which replaces method.
		/// encryptionMode is not touched, so IsAes stays false until SetAes or SetAesStrength is
		/// called.
		/// </summary>
		public void ReadAesExtra(byte[] data)
		{
			if (data.Length != 7)
			{
				throw new IOException("AES: Unrecognized format for extra data.");
			}
			fields.AesVersion = FHj.i(data, 0);
			if (fields.AesVersion != 1 && fields.AesVersion != 2)
			{
				throw new IOException(StringConcatProxy.K<object, object, object>("AES: Unknown specification. [", fields.AesVersion, "]", 'ʼ', 748));
			}
			int vendor = FHj.i(data, 2);
			keyStrength = data[4];
			SetMethod(FHj.i(data, 5));
		}

		/// <summary>
		/// This acts only when the first value is 2. The mode becomes strong (1), and algorithm ids
		/// 0x660E, 0x660F and 0x6610 map to strengths 1, 2 and 3; any other id leaves keyStrength
		/// unchanged.
		/// </summary>
		public void ReadStrongEncryptionHeader(byte[] data)
		{
			int format = FHj.i(data, 0);
			int algorithm = FHj.i(data, 2);
			int bitLength = FHj.i(data, 4);
			int flags = FHj.i(data, 6);
			if (format == 2)
			{
				encryptionMode = 1;
				if (algorithm == 0x660E)
				{
					keyStrength = 1;
				}
				else if (algorithm == 0x660F)
				{
					keyStrength = 2;
				}
				else if (algorithm == 0x6610)
				{
					keyStrength = 3;
				}
			}
		}

		/// <summary>
		/// The last three bytes of the block are keyStrength, then method's low byte, then its high
		/// byte. Each call builds a new array, so calling twice appends the block twice. For
		/// example, with 4 existing extra bytes the result is 15 bytes long and the block starts at
		/// offset 4.
		/// </summary>
		public void AddAesExtra()
		{
			byte[] aesExtra = new byte[11]
			{
				1,
				153,
				7,
				0,
				2,
				0,
				65,
				69,
				(byte)keyStrength,
				(byte)(method & 0xFF),
				(byte)((method >> 8) & 0xFF)
			};
			byte[] combined = new byte[extra.Length + 11];
			RMO.y(extra, 0, combined, 0, extra.Length);
			RMO.y(aesExtra, 0, combined, extra.Length, 11);
			extra = combined;
		}

		/// <summary>
		/// A nonzero stored DOS value is returned as it is. Otherwise the ticks are packed into the
		/// layout that DosToTime reads, and years before 1980 give 0. Seconds are halved, so 59 is
		/// stored as 29.
		/// </summary>
		public int GetDosTime()
		{
			DateTime time;
			if (fields.DosTime != 0)
			{
				return fields.DosTime;
			}
			time = new DateTime(RMX.C(fields.Ticks));
			if (Fdd.L(ref time, 1013, 1009) < 1980)
			{
				return 0;
			}
			return (Fdd.L(ref time, 896, 900) - 1980 & 0x7F) << 25 | RSZ.c(ref time, 424, 464) << 21 | RSZ.c(ref time, 196, 189) << 16 | RHF.j(ref time, '˝', 647) << 11 | time.Minute << 5 | time.Second >> 1;
		}

		public void SetTimeNow()
		{
			fields.DosTime = 0;
			DateTime now = FYu.f(508, 407);
			fields.Ticks = RMX.O(nkw.T(ref now, 'Ǩ', 'Ɓ'));
		}

		/// <summary>
		/// Clearing DosTime makes GetTime and GetDosTime use these ticks instead of a stale DOS
		/// value.
		/// </summary>
		public void SetTime(long ticks)
		{
			fields.DosTime = 0;
			fields.Ticks = ticks;
		}

		/// <summary>
		/// The ticks are kept so that DosToTime can fall back on them. A value of 0 cannot be told
		/// apart from having no DOS time.
		/// </summary>
		public void SetDosTime(int dosTime)
		{
			fields.DosTime = dosTime;
		}

		public long GetTime()
		{
			if (fields.DosTime != 0)
			{
				return DosToTime(fields.DosTime);
			}
			return fields.Ticks;
		}

		/// <summary>
		/// Bits 0-4 hold seconds/2, bits 5-10 minutes, 11-15 hours, 16-20 day, 21-24 month, and
		/// 25-31 years since 1980. For example, 0x00210000 decodes to 1980, month 1, day 1, at
		/// midnight. An invalid date such as 0 (month 0, day 0) makes the DateTime constructor
		/// throw, and the stored ticks are returned instead.
		/// </summary>
		public long DosToTime(int dosTime)
		{
			int second = 2 * (dosTime & 0x1F);
			int minute = (dosTime >> 5) & 0x3F;
			int hour = (dosTime >> 11) & 0x1F;
			int day = (dosTime >> 16) & 0x1F;
			int month = (dosTime >> 21) & 0xF;
			int year = ((dosTime >> 25) & 0x7F) + 1980;
			try
			{
				DateTime date = new DateTime(year, month, day, hour, minute, second);
				return RMX.O(nkw.T(ref date, 'ň', 'ġ'));
			}
			catch
			{
				return fields.Ticks;
			}
		}

		/// <summary>
		/// Each field is copied by hand, so a new field must be added here as well. extra, rawData
		/// and buffer are arrays assigned by reference, so the clone shares them with this entry.
		/// Any exception is wrapped in CodedException.
		/// </summary>
		public object Clone()
		{
			ZipEntryInfo clone;
			try
			{
				clone = (ZipEntryInfo)Hj.S<Type>(ERO.A<object>(this, 938, 'ϫ'), 795, 851);
				clone.fields.EncodingName = fields.EncodingName;
				clone.fields.Name = fields.Name;
				clone.password = password;
				clone.keyStrength = keyStrength;
				clone.attributes = attributes;
				clone.encryptionMode = encryptionMode;
				clone.method = method;
				clone.fields.Level = fields.Level;
				clone.options = options;
				clone.fields.Crc = fields.Crc;
				clone.fields.CompressedSize = fields.CompressedSize;
				clone.fields.Offset = fields.Offset;
				clone.marked = marked;
				clone.encrypted = encrypted;
				clone.fields.DescriptorFlag = fields.DescriptorFlag;
				clone.customFlag = customFlag;
				clone.fields.Ticks = fields.Ticks;
				clone.fields.DosTime = fields.DosTime;
				clone.entryIndex = entryIndex;
				clone.versionNeeded = versionNeeded;
				clone.zip64 = zip64;
				clone.extra = extra;
				clone.rawData = rawData;
				clone.comment = comment;
				clone.Size = Size;
				clone.fields.DiskNumber = fields.DiskNumber;
				clone.fields.AesVersion = fields.AesVersion;
				clone.buffer = buffer;
			}
			catch (Exception innerException)
			{
				throw new CodedException(innerException);
			}
			return clone;
		}
	}
}
