/*
 * Holds the metadata of one ZIP entry, split between its own fields and the entryData record, and
 * exposes it through get and set pairs. Some getters derive a value rather than return a field.
 * GetEffectiveCompressionMethod reports AesMethod while encryptionMode is 2, and GetVersionNeeded
 * reports 45 once Zip64 is on. The modification time comes from a packed DOS value when one is
 * set, and from a tick count otherwise. SetUncompressedSize can switch Zip64 on, and the
 * extra-data methods move encryption settings to and from raw extra-field bytes.
 */
using System;
namespace Asn1Codec
{
	internal sealed class ZipEntry
	{
		internal sealed class EntryOwner
		{
			internal EntityContext Owner;

			internal EntryOwner()
			{
			}
		}

		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct EntryCache
		{
			internal bool Loaded;

			internal DataDescriptor Descriptor;
		}

		public const int Stored = 0;

		public const int Deflated = 8;

		public const int Deflate64 = 9;

		public const int AesExtraId = 98;

		public const int Bzip2 = 12;

		public const int AesMethod = 99;

		public const int AesVersion1 = 1;

		public const int AesVersion2 = 2;

		public const int Reserved4 = 4;

		public const int Reserved16 = 16;

		public const int Archived = 32;

		public const int Normal = 32;

		public const int NoValue = -1;

		public const int Version10 = 10;

		public const int Version20 = 20;

		public const int Version45 = 45;

		public const int Flag1 = 1;

		public const int Level2 = 2;

		public const int Level3 = 3;

		public const int NoCompression = 0;

		public const int EncryptionNone = 1;

		public const int EncryptionLegacy = 2;

		public const int AesStrength128 = 1;

		public const int AesStrength192 = 2;

		/// <summary>
		/// Set by SetPassword; GetFileNameBytes uses it as the charset name.
		/// </summary>
		private string charsetName;

		private string name;

		private string fileName;

		private int aesStrength;

		/// <summary>
		/// 0 means none, 1 is set by ReadExtraData for a header id of 2, and 2 is set by
		/// SetEncryptionEnabled(true) or SetAesMode. IsEncryptedMode tests only for 2 and
		/// IsLegacyAes only for 1.
		/// </summary>
		private int encryptionMode;

		private int compressionMethod;

		private int internalAttributes;

		private long offset;

		private bool symbolicLink;

		private bool dataDescriptor;

		private int versionMadeBy;

		private int defaultVersion;

		private bool useZip64;

		private byte[] encryptionKeyData;

		private string comment;

		/// <summary>
		/// Assigning this public field directly skips the Zip64 switch that SetUncompressedSize
		/// performs.
		/// </summary>
		public long UncompressedSize;

		private KeyServerPrefsPacket.EntryData entryData;

		/// <summary>
		/// Starts with compression method 8, level 4 and defaultVersion 20, with the compressed
		/// size, both offsets, the CRC and versionMadeBy at -1; name stays null.
		/// </summary>
		public ZipEntry()
		{
			this.entryData = new KeyServerPrefsPacket.EntryData();
			this.charsetName = "";
			this.fileName = "";
			this.aesStrength = 0;
			this.entryData.M = 0;
			this.encryptionMode = 0;
			this.compressionMethod = 8;
			this.entryData.x = 4;
			this.internalAttributes = 0;
			this.entryData.y = -1L;
			this.offset = -1L;
			this.entryData.L = -1L;
			this.entryData.U = false;
			this.symbolicLink = false;
			this.entryData.p = false;
			this.dataDescriptor = false;
			this.entryData.o = 0L;
			this.entryData.g = 0;
			this.versionMadeBy = -1;
			this.defaultVersion = Version20;
			this.useZip64 = false;
			this.entryData.f = new byte[0];
			this.encryptionKeyData = null;
			this.comment = "";
			this.UncompressedSize = -1L;
			this.entryData.I = -1;
			this.entryData.d = 0;
			this.entryData.k = ProtocolConstants.EmptyBytes;
		}

		/// <summary>
		/// Sets the same defaults as the parameterless constructor, so a default added to one must
		/// also be added here and copied in Clone.
		/// </summary>
		public ZipEntry(string name)
		{
			this.entryData = new KeyServerPrefsPacket.EntryData();
			this.charsetName = "";
			this.fileName = "";
			this.aesStrength = 0;
			this.entryData.M = 0;
			this.encryptionMode = 0;
			this.compressionMethod = 8;
			this.entryData.x = 4;
			this.internalAttributes = 0;
			this.entryData.y = -1L;
			this.offset = -1L;
			this.entryData.L = -1L;
			this.entryData.U = false;
			this.symbolicLink = false;
			this.entryData.p = false;
			this.dataDescriptor = false;
			this.entryData.o = 0L;
			this.entryData.g = 0;
			this.versionMadeBy = -1;
			this.defaultVersion = Version20;
			this.useZip64 = false;
			this.entryData.f = new byte[0];
			this.encryptionKeyData = null;
			this.comment = "";
			this.UncompressedSize = -1L;
			this.entryData.I = -1;
			this.entryData.d = 0;
			this.entryData.k = ProtocolConstants.EmptyBytes;
			this.name = name;
		}

		public bool GetUseZip64()
		{
			return this.useZip64;
		}

		public void SetUseZip64(bool value)
		{
			this.useZip64 = value;
		}

		public string GetName()
		{
			return this.name;
		}

		public void SetName(string value)
		{
			this.name = value;
		}

		public int GetCompressionMethod()
		{
			return this.compressionMethod;
		}

		public void SetCompressionMethod(int value)
		{
			this.compressionMethod = value;
		}

		public int GetCompressionLevel()
		{
			return this.entryData.x;
		}

		public void SetCompressionLevel(int value)
		{
			this.entryData.x = value;
		}

		public int GetEffectiveCompressionMethod()
		{
			int result;
			if (this.IsEncryptedMode())
			{
				result = AesMethod;
			}
			else
			{
				result = this.compressionMethod;
			}
			return result;
		}

		public byte[] GetBuffer()
		{
			return this.entryData.k;
		}

		public void SetBuffer(byte[] value)
		{
			this.entryData.k = value;
		}

		public long GetCompressedSize()
		{
			return this.entryData.y;
		}

		public void SetCompressedSize(long value)
		{
			this.entryData.y = value;
		}

		public bool GetDataDescriptorFlag()
		{
			return this.dataDescriptor;
		}

		public void SetDataDescriptorFlag(bool value)
		{
			this.dataDescriptor = value;
		}

		public long GetOffset()
		{
			return this.offset;
		}

		public void SetOffset(long value)
		{
			this.offset = value;
		}

		public long GetLocalHeaderOffset()
		{
			return this.entryData.L;
		}

		public void SetLocalHeaderOffset(long value)
		{
			this.entryData.L = value;
		}

		public bool IsSymbolicLink()
		{
			return this.symbolicLink;
		}

		public void SetSymbolicLink(bool value)
		{
			this.symbolicLink = value;
		}

		public bool IsEncryptedMode()
		{
			return this.encryptionMode == 2;
		}

		public bool IsAesVersion2()
		{
			// The version tested here is the one ReadAesExtraData stored; it stays 0 until that
			// method runs.
			return this.encryptionMode == 2 && this.entryData.d == 2;
		}

		public bool IsPlainSymbolicLink()
		{
			return this.symbolicLink && this.encryptionMode == 0;
		}

		public void SetEncryptionEnabled(bool value)
		{
			this.encryptionMode = (value ? 2 : 0);
		}

		public bool IsAnyEncrypted()
		{
			return this.IsEncryptedMode() || this.IsLegacyAes();
		}

		public bool IsLegacyAes()
		{
			// Example: after ReadExtraData sees header id 2 with 26127, the mode is 1 and the
			// strength is 2, so this returns true while IsEncryptedMode stays false.
			return this.encryptionMode == 1 && (this.aesStrength == 1 || this.aesStrength == 2 || this.aesStrength == 3);
		}

		/// <summary>
		/// Always switches to mode 2; a value outside 1 to 3 keeps the previous strength.
		/// </summary>
		public void SetAesMode(int value)
		{
			this.encryptionMode = 2;
			if (value == 1)
			{
				this.aesStrength = 1;
			}
			else
			{
				if (value == 2)
				{
					this.aesStrength = 2;
				}
				else
				{
					if (value == 3)
					{
						this.aesStrength = 3;
					}
				}
			}
		}

		public int GetAesStrength()
		{
			return this.aesStrength;
		}

		public void SetAesStrength(int value)
		{
			this.aesStrength = value;
		}

		public bool GetHasZip64()
		{
			return this.entryData.U;
		}

		public void SetHasZip64(bool value)
		{
			this.entryData.U = value;
		}

		public byte[] GetEncryptionKeyData()
		{
			return this.encryptionKeyData;
		}

		public void SetEncryptionKeyData(byte[] value)
		{
			this.encryptionKeyData = value;
		}

		public void SetPassword(string value)
		{
			this.charsetName = value;
		}

		public void SetFileName(string value)
		{
			this.fileName = value;
		}

		public byte[] GetFileNameBytes()
		{
			byte[] result;
			// An empty name gives an empty array before any encoding; otherwise an empty
			// charsetName selects the default encoder.
			if (this.fileName == "")
			{
				result = new byte[0];
			}
			else
			{
				if (this.charsetName == "")
				{
					result = TextCodec3.EncodeDefault(this.fileName);
				}
				else
				{
					result = TextCodec3.EncodeWithCharset(this.fileName, this.charsetName);
				}
			}
			return result;
		}

		public void SetVersionMadeBy(int value)
		{
			this.versionMadeBy = value;
		}

		public int GetVersionMadeBy()
		{
			return this.versionMadeBy;
		}

		public byte[] GetExtraField()
		{
			return this.entryData.f;
		}

		public void SetExtraField(byte[] value)
		{
			this.entryData.f = value;
		}

		public int GetCrc()
		{
			return this.entryData.I;
		}

		public void SetCrc(int value)
		{
			this.entryData.I = value;
		}

		public long GetUncompressedSize()
		{
			return this.UncompressedSize;
		}

		public void SetUncompressedSize(long value)
		{
			this.UncompressedSize = value;
			// The Zip64 flag is only ever set here, never cleared, so lowering the size later
			// leaves it on.
			if (this.UncompressedSize > ZipConstants.MaxSizeLimit)
			{
				this.SetUseZip64(true);
			}
		}

		public int GetGeneralPurposeFlags()
		{
			return this.entryData.M;
		}

		public void SetGeneralPurposeFlags(int value)
		{
			this.entryData.M = value;
		}

		public void AddGeneralPurposeFlags(int flags)
		{
			this.entryData.M |= flags;
		}

		public bool GetUsesUtf8()
		{
			return this.entryData.p;
		}

		public void SetUsesUtf8(bool value)
		{
			this.entryData.p = value;
		}

		public string GetComment()
		{
			return this.comment;
		}

		public void SetComment(string value)
		{
			this.comment = value;
		}

		public int GetVersionNeeded()
		{
			int result;
			if (this.useZip64)
			{
				result = 45;
			}
			else
			{
				result = this.defaultVersion;
			}
			return result;
		}

		public void SetDefaultVersion(int value)
		{
			this.defaultVersion = value;
		}

		public int GetInternalFileAttributes()
		{
			return this.internalAttributes;
		}

		public void SetInternalFileAttributes(int value)
		{
			this.internalAttributes = value;
		}

		public void ReadAesExtraData(byte[] data)
		{
			// The body must be exactly 7 bytes: a 16-bit version at 0, the strength byte at 4 and
			// a 16-bit compression method at 5. Bytes 2 and 3 are not read.
			if (data.Length != 7)
			{
				throw new System.IO.IOException("AES: Unrecognized format for extra data.");
			}
			this.entryData.d = ZipArchive.ReadUInt16(data, 0);
			// Only versions 1 and 2 pass. The version is stored before the check, so a rejected
			// value still remains in the entry.
			if (this.entryData.d != 1 && this.entryData.d != 2)
			{
				throw new System.IO.IOException("AES: Unknown specification. [" + this.entryData.d + "]");
			}
			this.aesStrength = (int)data[4];
			// Replaces compressionMethod with the method carried in the record; encryptionMode is
			// left as it was.
			this.SetCompressionMethod(ZipArchive.ReadUInt16(data, 5));
		}

		public void ReadExtraData(byte[] data)
		{
			int headerId = ZipArchive.ReadUInt16(data, 0);
			int flags = ZipArchive.ReadUInt16(data, 2);
			// Any other header id leaves the entry unchanged. For id 2 the mode becomes 1 even
			// when the algorithm id matches none of the three, and in that case aesStrength keeps
			// its earlier value.
			if (headerId == 2)
			{
				this.encryptionMode = 1;
				// The algorithm id is compared whole: 26126 is AES-128, 26127 AES-192 and 26128
				// AES-256.
				if (flags == 26126)
				{
					this.aesStrength = 1;
				}
				else
				{
					if (flags == 26127)
					{
						this.aesStrength = 2;
					}
					else
					{
						if (flags == 26128)
						{
							this.aesStrength = 3;
						}
					}
				}
			}
		}

		public void WriteAesExtraData()
		{
			// The third byte, 7, equals the count of bytes after the first four, the same body
			// length that ReadAesExtraData requires. The strength goes at index 8, and the method
			// goes low byte first at indexes 9 and 10.
			byte[] array = new byte[]
			{
				1,
				153,
				7,
				0,
				2,
				0,
				65,
				69,
				(byte)this.aesStrength,
				(byte)(this.compressionMethod & 255),
				(byte)((this.compressionMethod >> 8) & 255)
			};
			// The record is appended after the existing extra field, so each call adds another
			// 11-byte copy.
			byte[] array2 = new byte[this.entryData.f.Length + 11];
			Array.Copy(this.entryData.f, 0, array2, 0, this.entryData.f.Length);
			Array.Copy(array, 0, array2, this.entryData.f.Length, 11);
			this.entryData.f = array2;
		}

		public int GetLastModifiedDosTime()
		{
			int result;
			// A non-zero value from SetDosTime takes precedence over the tick count.
			if (this.entryData.g != 0)
			{
				result = this.entryData.g;
			}
			else
			{
				DateTime dateTime = new DateTime(this.entryData.o);
				// The 7-bit year field counts from 1980, so earlier years give 0. The default tick
				// count 0 is year 1, so it also gives 0.
				if (dateTime.Year < 1980)
				{
					result = 0;
				}
				else
				{
					// Seconds are halved, so odd seconds round down. Example: 2000-01-01 00:00:00
					// packs as (20<<25)|(1<<21)|(1<<16) = 673251328.
					result = (dateTime.Year - 1980 & 127) << 25 | dateTime.Month << 21 | dateTime.Day << 16 | dateTime.Hour << 11 | dateTime.Minute << 5 | dateTime.Second >> 1;
				}
			}
			return result;
		}

		public void ResetLastModified()
		{
			// Clearing the DOS value is needed, because a non-zero one would otherwise keep hiding
			// the new tick count.
			this.entryData.g = 0;
			this.entryData.o = DateTime.Now.Ticks;
		}

		public void SetLastModifiedTicks(long value)
		{
			this.entryData.g = 0;
			this.entryData.o = value;
		}

		public void SetDosTime(int value)
		{
			this.entryData.g = value;
		}

		public long GetLastModifiedTicks()
		{
			long result;
			if (this.entryData.g != 0)
			{
				result = this.ConvertDosTimeToTicks(this.entryData.g);
			}
			else
			{
				result = this.entryData.o;
			}
			return result;
		}

		/// <summary>
		/// Reverses the packing in GetLastModifiedDosTime: 673251328 gives 2000-01-01 00:00:00.
		/// Fields that DateTime rejects, such as month 0, day 0, or 62 seconds from a low field of
		/// 31, fall back to the stored tick count.
		/// </summary>
		public long ConvertDosTimeToTicks(int dosTime)
		{
			int second = 2 * (dosTime & 31);
			int minute = (dosTime >> 5) & 63;
			int hour = (dosTime >> 11) & 31;
			int day = (dosTime >> 16) & 31;
			int month = (dosTime >> 21) & 15;
			int year = ((dosTime >> 25) & 127) + 1980;
			long ticks;
			try
			{
				DateTime dateTime = new DateTime(year, month, day, hour, minute, second);
				ticks = dateTime.Ticks;
			}
			catch (Exception)
			{
				ticks = this.entryData.o;
			}
			return ticks;
		}

		public object Clone()
		{
			object result;
			try
			{
				// Activator calls the runtime type's parameterless constructor, which gives the
				// copy its own entryData record before the fields are copied over. Arrays such as
				// the extra field, the buffer and the key data are then shared by reference, so
				// changing their contents affects both entries.
				object obj = Activator.CreateInstance(this.GetType());
				(obj as ZipEntry).charsetName = this.charsetName;
				(obj as ZipEntry).name = this.name;
				(obj as ZipEntry).fileName = this.fileName;
				(obj as ZipEntry).aesStrength = this.aesStrength;
				(obj as ZipEntry).entryData.M = this.entryData.M;
				(obj as ZipEntry).encryptionMode = this.encryptionMode;
				(obj as ZipEntry).compressionMethod = this.compressionMethod;
				(obj as ZipEntry).entryData.x = this.entryData.x;
				(obj as ZipEntry).internalAttributes = this.internalAttributes;
				(obj as ZipEntry).entryData.y = this.entryData.y;
				(obj as ZipEntry).offset = this.offset;
				(obj as ZipEntry).entryData.L = this.entryData.L;
				(obj as ZipEntry).entryData.U = this.entryData.U;
				(obj as ZipEntry).symbolicLink = this.symbolicLink;
				(obj as ZipEntry).entryData.p = this.entryData.p;
				(obj as ZipEntry).dataDescriptor = this.dataDescriptor;
				(obj as ZipEntry).entryData.o = this.entryData.o;
				(obj as ZipEntry).entryData.g = this.entryData.g;
				(obj as ZipEntry).versionMadeBy = this.versionMadeBy;
				(obj as ZipEntry).defaultVersion = this.defaultVersion;
				(obj as ZipEntry).useZip64 = this.useZip64;
				(obj as ZipEntry).entryData.f = this.entryData.f;
				(obj as ZipEntry).encryptionKeyData = this.encryptionKeyData;
				(obj as ZipEntry).comment = this.comment;
				(obj as ZipEntry).UncompressedSize = this.UncompressedSize;
				(obj as ZipEntry).entryData.I = this.entryData.I;
				(obj as ZipEntry).entryData.d = this.entryData.d;
				(obj as ZipEntry).entryData.k = this.entryData.k;
				result = obj;
			}
			catch (Exception innerException)
			{
				// Any failure, including one from Activator, is rethrown as PgpException with the
				// original as its inner exception.
				throw new PgpException(innerException);
			}
			return result;
		}
	}
}
