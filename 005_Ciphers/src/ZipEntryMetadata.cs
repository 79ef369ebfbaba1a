/*
 * Keeps the header fields of one ZIP entry: name, method, sizes, CRC, flags, encryption settings
 * and modification time. Many properties are stored in a shared StringCodec.ParseState object
 * whose field names do not match their meaning. For example, Length holds the compression method,
 * EndIndex the encryption kind, Limit the AES vendor version, Count a DOS timestamp and Total a
 * tick timestamp. The time is kept in one of two forms, and a nonzero DOS value takes precedence
 * over the tick value. CloneEntry copies every field, but the byte arrays are shared between the
 * copies.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Ciphers
{
	internal sealed partial class ZipEntryMetadata
	{
		public const int StoredMethod = 0;

		public const int DeflatedMethod = 8;

		public const int Deflate64Method = 9;

		public const int AesVendorTag = 98;

		public const int Bzip2Method = 12;

		public const int AesMethodId = 99;

		public const int VersionOne = 1;

		public const int VersionTwo = 2;

		public const int FlagFour = 4;

		public const int BitShiftSixteen = 16;

		public const int DefaultFlags32 = 32;

		public const int DefaultFlagsX = 32;

		public const int NoValue = -1;

		public const int HighByteIndex = 10;

		public const int DefaultVersionNeeded = 20;

		public const int Zip64VersionNeeded = 45;

		public const int FlagOne = 1;

		public const int FlagTwo = 2;

		public const int FlagThree = 3;

		public const int ZeroValue = 0;

		public const int OneValue = 1;

		public const int TwoValue = 2;

		public const int OneAlias = 1;

		public const int TwoAlias = 2;

		private string password;

		private int keyStrength;

		private int hashSize;

		private int writePhase;

		private long streamOffset;

		private long compressedSize;

		private bool encryptionPending;

		private bool folderFlag;

		private int rawFlags;

		private bool changed;

		private byte[] extraData;

		public long fileLength;

		private byte[] nameBytes;

		/// <summary>
		/// Property mapping: Label is the file name, Text the encoded name, Data the salt,
		/// Separator the comment, Offset the external attributes, StartIndex the internal flags and
		/// IsSet the descriptor flag.
		/// </summary>
		private StringCodec.ParseState data;

		/// <summary>
		/// Defaults are compression method 8, hash size 4 and version needed 20. Sizes, CRC, flags
		/// and attributes start at -1 or 0, which means "not yet known".
		/// </summary>
		public ZipEntryMetadata()
		{
			data = new StringCodec.ParseState();
			password = "";
			data.Text = "";
			keyStrength = 0;
			data.StartIndex = 0;
			data.EndIndex = 0;
			data.Length = 8;
			hashSize = 4;
			writePhase = 0;
			streamOffset = -1L;
			compressedSize = -1L;
			data.Value = -1L;
			encryptionPending = false;
			data.IsNegative = false;
			folderFlag = false;
			data.IsSet = false;
			data.Total = 0L;
			data.Count = 0;
			rawFlags = -1;
			data.Version = 20;
			changed = false;
			extraData = new byte[0];
			data.Data = null;
			data.Separator = "";
			fileLength = -1L;
			data.Offset = -1;
			data.Limit = 0;
			nameBytes = ProtocolConstants.EmptyBytes;
		}

		public ZipEntryMetadata(string fileName)
			: this()
		{
			data.Label = fileName;
		}

		public bool IsChanged()
		{
			bool result = changed;
			return result;
		}

		public void SetChanged(bool value)
		{
			changed = value;
		}

		public string GetFileName()
		{
			return data.Label;
		}

		public void SetFileName(string value)
		{
			data.Label = value;
		}

		public int GetCompressionMethod()
		{
			return data.Length;
		}

		public void SetCompressionMethod(int value)
		{
			data.Length = value;
		}

		public int GetHashSize()
		{
			return hashSize;
		}

		public void SetHashSize(int value)
		{
			hashSize = value;
		}

		public int GetEffectiveCompressionMethod()
		{
			// For AES entries the ZIP method field reports 99, while the real method stays in
			// data.Length, where AppendAesExtraData records it.
			int result = !IsAesEncrypted() ? data.Length : 99;
			return result;
		}

		public byte[] GetNameBytes()
		{
			return nameBytes;
		}

		public void SetNameBytes(byte[] value)
		{
			nameBytes = value;
		}

		public long GetStreamOffset()
		{
			return streamOffset;
		}

		public void SetStreamOffset(long value)
		{
			streamOffset = value;
		}

		public bool HasDescriptor()
		{
			return data.IsSet;
		}

		public void SetDescriptor(bool value)
		{
			data.IsSet = value;
		}

		public long GetCompressedSize()
		{
			return compressedSize;
		}

		public void SetCompressedSize(long value)
		{
			compressedSize = value;
		}

		public long GetCrc32()
		{
			return data.Value;
		}

		public void SetCrc32(long value)
		{
			data.Value = value;
		}

		public bool IsStored()
		{
			return data.IsNegative;
		}

		public void SetStored(bool value)
		{
			data.IsNegative = value;
		}

		public bool IsAesEncrypted()
		{
			// EndIndex encodes the encryption kind: 0 none, 1 strong (set by
			// ParseEncryptionFlags), 2 AES.
			return data.EndIndex == 2;
		}

		public bool IsAesVersionTwo()
		{
			return data.EndIndex == 2 && data.Limit == 2;
		}

		public bool NeedsLegacyCrypt()
		{
			// True only when the flag read by IsStored is set and no AES or strong encryption is
			// recorded.
			return data.IsNegative && data.EndIndex == 0;
		}

		public void SetAesFlag(bool value)
		{
			data.EndIndex = (value ? 2 : 0);
		}

		public bool IsAnyEncryption()
		{
			return IsAesEncrypted() || IsStrongEncrypted();
		}

		public bool IsStrongEncrypted()
		{
			// Strong encryption counts only if a key strength of 1 to 3 was recognised.
			return data.EndIndex == 1 && (keyStrength == 1 || keyStrength == 2 || keyStrength == 3);
		}

		/// <summary>
		/// A strength outside 1 to 3 still marks the entry as AES but leaves the previous
		/// keyStrength in place.
		/// </summary>
		public void EnableAes(int strength)
		{
			data.EndIndex = 2;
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

		public bool IsEncryptionPending()
		{
			return encryptionPending;
		}

		public void SetEncryptionPending(bool value)
		{
			encryptionPending = value;
		}

		public byte[] GetSalt()
		{
			return data.Data;
		}

		public void SetSalt(byte[] value)
		{
			data.Data = value;
		}

		public void SetPassword(string value)
		{
			password = value;
		}

		public void SetEncodedName(string value)
		{
			data.Text = value;
		}

		public byte[] GetEncodedNameBytes()
		{
			// An empty encoded name gives an empty array. With no password the name is UTF-8
			// encoded; otherwise the name and the password are both passed to EncodeWithCharset.
			return ObjectStack.AreStringsEqual<string, string>(data.Text, "", 747, 661) ? new byte[0] : (ObjectStack.AreStringsEqual<string, string>(password, "", 748, 658) ? EncodingUtilities.EncodeUtf8(data.Text) : Asn1Codec.PemEncodingHelper.EncodeWithCharset(data.Text, password));
		}

		public void SetRawFlags(int value)
		{
			rawFlags = value;
		}

		public int GetRawFlags()
		{
			return rawFlags;
		}

		public byte[] GetExtraData()
		{
			return extraData;
		}

		public void SetExtraData(byte[] value)
		{
			extraData = value;
		}

		public int GetExternalAttributes()
		{
			return data.Offset;
		}

		public void SetExternalAttributes(int value)
		{
			data.Offset = value;
		}

		public long GetFileLength()
		{
			return fileLength;
		}

		public void SetFileLength(long value)
		{
			fileLength = value;
			// A length above the 32-bit limit sets the changed flag, which makes GetVersionNeeded
			// report 45. Nothing here clears the flag again.
			if (fileLength > ZipConstants.Max32BitValue)
			{
				SetChanged(true);
			}
		}

		public int GetInternalFlags()
		{
			return data.StartIndex;
		}

		public void SetInternalFlags(int value)
		{
			data.StartIndex = value;
		}

		public void AddInternalFlags(int value)
		{
			data.StartIndex |= value;
		}

		public bool IsFolderFlagSet()
		{
			return folderFlag;
		}

		public void SetFolderFlag(bool value)
		{
			folderFlag = value;
		}

		public string GetComment()
		{
			return data.Separator;
		}

		public void SetComment(string value)
		{
			data.Separator = value;
		}

		public int GetVersionNeeded()
		{
			return changed ? Zip64VersionNeeded : data.Version;
		}

		public void SetVersionNeeded(int value)
		{
			data.Version = value;
		}

		public int GetWritePhase()
		{
			return writePhase;
		}

		public void SetWritePhase(int value)
		{
			writePhase = value;
		}

		public void ParseAesExtra(byte[] extra)
		{
			// Expects exactly 7 bytes: a vendor version (1 or 2, else IOException), a vendor id
			// that is read and discarded, one strength byte, then the actual compression method.
			if (extra.Length != 7)
			{
				throw new IOException("AES: Unrecognized format for extra data.");
			}
			data.Limit = ZipArchive2.ReadUInt16(extra, 0);
			if (data.Limit != 1 && data.Limit != 2)
			{
				throw new IOException("AES: Unknown specification. [" + data.Limit + "]");
			}
			ZipArchive2.ReadUInt16(extra, 2);
			keyStrength = extra[4];
			SetCompressionMethod(ZipArchive2.ReadUInt16(extra, 5));
		}

		public void ParseEncryptionFlags(byte[] extra)
		{
			// Reads four 16-bit values but uses only the first two. A format of 2 marks the entry
			// as strong-encrypted, and the algorithm id selects strength 1, 2 or 3. An unknown id
			// leaves keyStrength as it was.
			int format = ZipArchive2.ReadUInt16(extra, 0);
			int algorithmId = ZipArchive2.ReadUInt16(extra, 2);
			ZipArchive2.ReadUInt16(extra, 4);
			ZipArchive2.ReadUInt16(extra, 6);
			if (format == 2)
			{
				data.EndIndex = 1;
				if (algorithmId == 0x660E)
				{
					keyStrength = 1;
					return;
				}
				if (algorithmId == 0x660F)
				{
					keyStrength = 2;
					return;
				}
				if (algorithmId == 0x6610)
				{
					keyStrength = 3;
				}
			}
		}

		public void AppendAesExtraData()
		{
			// Builds an 11-byte extra record: header id and size, vendor version 2 (always,
			// whatever data.Limit says), two vendor bytes, strength, then the method as low and
			// high bytes. For method 8, array[9] is 8 and array[10] is 0.
			byte[] array = new byte[11] { 1, 153, 7, 0, 2, 0, 65, 69, (byte)keyStrength, 0, 0 };
			array[9] = (byte)(data.Length & 0xFF);
			array[HighByteIndex] = (byte)((data.Length >> 8) & 0xFF);
			// Makes a new array with the existing extra data first and the record appended.
			// Calling this again appends a second record.
			byte[] array2 = new byte[extraData.Length + 11];
			ArrayUtil.m(extraData, 0, array2, 0, extraData.Length);
			ArrayUtil.m(array, 0, array2, extraData.Length, 11);
			extraData = array2;
		}

		public int GetDosTimestamp()
		{
			int result;
			if (data.Count != 0)
			{
				result = data.Count;
			}
			else
			{
				DateTime d = new DateTime(EpochMilliseconds.p(data.Total));
				// Years before 1980 give 0. Otherwise the value packs the year minus 1980 at bit
				// 25, the month at 21, the day at 16, the value from ExtractSecond at 11, the
				// minute at 5, and the seconds halved. Example: year 2000, month 1, day 1, all
				// other parts 0 gives (20<<25)|(1<<21)|(1<<16) = 673251328.
				result = ((SignerInfoSequence.ReadYear(ref d, 322, '\u0114') < 1980) ? 0 : (((SignerInfoSequence.ReadYear(ref d, 228, '\u00B2') - 1980 & 0x7F) << 25) | (FrameDecoder.GetMonth(ref d, 54, 'B') << 21) | (NameValueAttribute.ExtractDay(ref d, 614, 537) << BitShiftSixteen) | (ChaCha20Algorithm.ExtractSecond(ref d, '\u00A3', '\u00B2') << 11) | (d.Minute << 5) | (d.Second >> 1)));
			}
			return result;
		}

		public void SetLastModifiedNow()
		{
			// Clearing the DOS value lets the tick value govern both getters.
			data.Count = 0;
			DateTime now = OaepParameters.GetTimestamp(870, 814);
			data.Total = EpochMilliseconds.E(TimeAttributeValue.GetTicks(ref now, 528, 591));
		}

		public void SetLastModifiedTicks(long value)
		{
			data.Count = 0;
			data.Total = value;
		}

		public void SetDosTimestamp(int value)
		{
			// Storing 0 makes the getters fall back to the tick value in data.Total.
			data.Count = value;
		}

		public long GetLastModifiedTicks()
		{
			long result = ((data.Count == 0) ? data.Total : ConvertDosToTicks(data.Count));
			return result;
		}

		public long ConvertDosToTicks(int dosTime)
		{
			// Unpacks the DOS fields, so odd seconds are lost. Example: 673251328 gives 2000-01-01
			// 00:00:00.
			int second = 2 * (dosTime & 0x1F);
			int minute = (dosTime >> 5) & 0x3F;
			int hour = (dosTime >> 11) & 0x1F;
			int day = (dosTime >> BitShiftSixteen) & 0x1F;
			int month = (dosTime >> 21) & 0xF;
			int year = ((dosTime >> 25) & 0x7F) + 1980;
			try
			{
				DateTime time = new DateTime(year, month, day, hour, minute, second);
				return EpochMilliseconds.E(TimeAttributeValue.GetTicks(ref time, 537, 582));
			}
			catch
			{
				return data.Total;
			}
		}

		public object CloneEntry()
		{
			try
			{
				// Creates a new instance of the runtime type and then assigns each field.
				// extraData, the salt and nameBytes are array references, so the original and the
				// copy share them.
				ZipEntryMetadata copy = (ZipEntryMetadata)ExtensionSequence.CreateFromType<Type>(RsaKeyParser.GetRuntimeType<object>(this, '\u00C0', 217), '%', 'a');
				copy.password = password;
				copy.data.Label = data.Label;
				copy.data.Text = data.Text;
				copy.keyStrength = keyStrength;
				copy.data.StartIndex = data.StartIndex;
				copy.data.EndIndex = data.EndIndex;
				copy.data.Length = data.Length;
				copy.hashSize = hashSize;
				copy.writePhase = writePhase;
				copy.streamOffset = streamOffset;
				copy.compressedSize = compressedSize;
				copy.data.Value = data.Value;
				copy.encryptionPending = encryptionPending;
				copy.data.IsNegative = data.IsNegative;
				copy.folderFlag = folderFlag;
				copy.data.IsSet = data.IsSet;
				copy.data.Total = data.Total;
				copy.data.Count = data.Count;
				copy.rawFlags = rawFlags;
				copy.data.Version = data.Version;
				copy.changed = changed;
				copy.extraData = extraData;
				copy.data.Data = data.Data;
				copy.data.Separator = data.Separator;
				copy.fileLength = fileLength;
				copy.data.Offset = data.Offset;
				copy.data.Limit = data.Limit;
				copy.nameBytes = nameBytes;
				return copy;
			}
			catch (Exception ex)
			{
				// Any failure during the copy is wrapped in CodecException.
				throw new CodecException(ex);
			}
		}

	}
}
