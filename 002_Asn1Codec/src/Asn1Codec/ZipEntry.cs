/*
 * Holds the metadata of one ZIP archive entry: name, sizes, compression method, flags, header
 * offset, timestamps, extra data and encryption settings. Many values live in fields of record
 * whose names do not match their use, so only the accessor methods show what each one stores.
 * Besides plain getters and setters, the class parses and builds AES and strong-encryption extra
 * fields and converts between DOS date-time words and the stored modification time. Clone copies
 * each field one by one.
 */
using System;
using System.IO;

namespace Asn1Codec
{
    internal sealed partial class ZipEntry
    {
        public const int MethodStore = 0;
        public const int MethodDeflate = 8;
        public const int MethodDeflate64 = 9;
        public const int MethodPpmd = 98;
        public const int MethodBzip2 = 12;
        public const int MethodAes = 99;
        public const int FlagEncrypted = 1;
        public const int FlagDataDescriptor = 2;
        public const int FlagPatchedData = 4;
        public const int FlagEnhancedDeflation = 16;
        public const int FlagStrongEncryption = 32;
        public const int FlagStrongEncryptionMask = 32;
        public const int NoValue = -1;
        public const int VersionBasic = 10;
        public const int VersionDeflate = 20;
        public const int VersionZip64 = 45;
        public const int AesStrength128 = 1;
        public const int AesStrength192 = 2;
        public const int AesStrength256 = 3;
        /// <summary>
        /// The record.Script values 0, 1 and 2 match ModeNone, ModeEncrypted and ModeAlternate, but
        /// the methods below compare against the literals. ModeEncrypted and ModeStandard share the
        /// value 1, just as FlagStrongEncryption and its mask share 32.
        /// </summary>
        public const int ModeNone = 0;
        public const int ModeEncrypted = 1;
        public const int ModeAlternate = 2;
        public const int ModeStandard = 1;
        public const int AesVersionTwo = 2;
        private string filePath;
        private int aesStrength;
        private int versionNeeded;
        private long localHeaderOffset;
        private bool dataDescriptorFlag;
        private int dosTime;
        private int fileIndex;
        private byte[] extraData;
        private byte[] rawData;
        public long fileSize;
        private int aesVersion;
        private byte[] rawFileName;
        /// <summary>
        /// Accessor mapping: Name holds the password, Connection the file name, Description the
        /// compression method, Table the general flags, Script the encryption mode, RestrictUser
        /// the disk start, RestrictRole the compressed size, Created the uncompressed size,
        /// Modified the last-modified time, Order the version made by, Path the comment, Flags the
        /// attributes, and IsEnabled the flag that GetEncrypted reads.
        /// </summary>
        private MelmeTro.AppOps.GetAPI.ApiRecord record;

        /// <summary>
        /// Defaults are method 8 (MethodDeflate), version needed 4, version made by 20, -1 for
        /// unknown sizes, offsets and index, and no encryption mode (Script 0). Both constructors
        /// set the same defaults; the second one also stores the file name.
        /// </summary>
        public ZipEntry()
        {
            this.record.Name = "";
            this.filePath = "";
            this.aesStrength = 0;
            this.record.Table = 0;
            this.record.Script = 0;
            this.record.Description = 8;
            this.versionNeeded = 4;
            this.record.RestrictUser = 0;
            this.localHeaderOffset = -1L;
            this.record.RestrictRole = -1L;
            this.record.Created = -1L;
            this.record.IsUnicode = false;
            this.record.UseCrc = false;
            this.record.UseUtf8 = false;
            this.dataDescriptorFlag = false;
            this.record.Modified = 0L;
            this.dosTime = 0;
            this.fileIndex = -1;
            this.record.Order = ZipEntry.VersionDeflate;
            this.record.IsEnabled = false;
            // extraData starts as an empty array, so BuildAesExtraData can read its Length before
            // anything has been set.
            this.extraData = new byte[0];
            this.rawData = null;
            this.record.Path = "";
            this.fileSize = -1L;
            this.record.Flags = -1;
            this.aesVersion = 0;
            this.rawFileName = Defaults.EmptyBytes;
        }

        public ZipEntry(string fileName)
        {
            this.record.Name = "";
            this.filePath = "";
            this.aesStrength = 0;
            this.record.Table = 0;
            this.record.Script = 0;
            this.record.Description = 8;
            this.versionNeeded = 4;
            this.record.RestrictUser = 0;
            this.localHeaderOffset = -1L;
            this.record.RestrictRole = -1L;
            this.record.Created = -1L;
            this.record.IsUnicode = false;
            this.record.UseCrc = false;
            this.record.UseUtf8 = false;
            this.dataDescriptorFlag = false;
            this.record.Modified = 0L;
            this.dosTime = 0;
            this.fileIndex = -1;
            this.record.Order = ZipEntry.VersionDeflate;
            this.record.IsEnabled = false;
            this.extraData = new byte[0];
            this.rawData = null;
            this.record.Path = "";
            this.fileSize = -1L;
            this.record.Flags = -1;
            this.aesVersion = 0;
            this.rawFileName = Defaults.EmptyBytes;
            this.record.Connection = fileName;
        }

        public bool GetEncrypted()
        {
            return this.record.IsEnabled;
        }

        public void SetEncrypted(bool value)
        {
            this.record.IsEnabled = value;
        }

        public string GetFileName()
        {
            return this.record.Connection;
        }

        public void SetFileName(string value)
        {
            this.record.Connection = value;
        }

        public int GetCompressionMethod()
        {
            return this.record.Description;
        }

        public void SetCompressionMethod(int value)
        {
            this.record.Description = value;
        }

        public int GetVersionNeeded()
        {
            return this.versionNeeded;
        }

        public void SetVersionNeeded(int value)
        {
            this.versionNeeded = value;
        }

        /// <summary>
        /// AES entries report 99 here, while the real compression method stays stored in
        /// Description, where ParseAesExtra puts it.
        /// </summary>
        public int GetEffectiveMethod()
        {
            if (this.IsAesMode())
            {
                return ZipEntry.MethodAes;
            }
            return this.record.Description;
        }

        public byte[] GetRawFileName()
        {
            return this.rawFileName;
        }

        public void SetRawFileName(byte[] value)
        {
            this.rawFileName = value;
        }

        public long GetLocalHeaderOffset()
        {
            return this.localHeaderOffset;
        }

        public void SetLocalHeaderOffset(long value)
        {
            this.localHeaderOffset = value;
        }

        public bool HasDataDescriptorFlag()
        {
            return this.dataDescriptorFlag;
        }

        public void SetDataDescriptorFlag(bool value)
        {
            this.dataDescriptorFlag = value;
        }

        public long GetCompressedSize()
        {
            return this.record.RestrictRole;
        }

        public void SetCompressedSize(long value)
        {
            this.record.RestrictRole = value;
        }

        public long GetUncompressedSize()
        {
            return this.record.Created;
        }

        public void SetUncompressedSize(long value)
        {
            this.record.Created = value;
        }

        public bool GetUseCrc()
        {
            return this.record.UseCrc;
        }

        public void SetUseCrc(bool value)
        {
            this.record.UseCrc = value;
        }

        /// <summary>
        /// Mode 2 is set by SetAesEncryption(true) and by SetAesStrength; ParseAesExtra does not
        /// change it.
        /// </summary>
        public bool IsAesMode()
        {
            return this.record.Script == 2;
        }

        public bool IsAesVersionTwo()
        {
            return this.record.Script == 2 && this.aesVersion == 2;
        }

        /// <summary>
        /// True only when UseCrc is set and no encryption mode is chosen.
        /// </summary>
        public bool UsesTraditionalWithDescriptor()
        {
            return this.record.UseCrc && this.record.Script == 0;
        }

        public void SetAesEncryption(bool value)
        {
            this.record.Script = value ? 2 : 0;
        }

        public bool IsStrongEncryption()
        {
            return this.IsAesMode() || this.IsStrongCipher();
        }

        public bool IsStrongCipher()
        {
            // Mode 1 counts only with a strength of 1, 2 or 3. ParseVersionExtra sets mode 1 even
            // for algorithm IDs it does not recognize, and in that case this result depends on
            // whatever strength was set earlier.
            return this.record.Script == 1 && (this.aesStrength == 1 || this.aesStrength == 2 || this.aesStrength == 3);
        }

        public void SetAesStrength(int value)
        {
            // Any argument switches the mode to 2; values other than 1, 2 or 3 keep the previous
            // strength.
            this.record.Script = 2;
            if (value == 1)
            {
                this.aesStrength = 1;
            }
            else if (value == 2)
            {
                this.aesStrength = 2;
            }
            else if (value == 3)
            {
                this.aesStrength = 3;
            }
        }

        public int GetAesStrength()
        {
            return this.aesStrength;
        }

        public void SetAesStrengthRaw(int value)
        {
            this.aesStrength = value;
        }

        public bool GetIsUnicode()
        {
            return this.record.IsUnicode;
        }

        public void SetIsUnicode(bool value)
        {
            this.record.IsUnicode = value;
        }

        public byte[] GetRawData()
        {
            return this.rawData;
        }

        public void SetRawData(byte[] value)
        {
            this.rawData = value;
        }

        public void SetPassword(string value)
        {
            this.record.Name = value;
        }

        public void SetFilePath(string value)
        {
            this.filePath = value;
        }

        public byte[] ComputeKeyBytes()
        {
            // An empty path gives an empty key, and an empty password converts the path alone;
            // otherwise the path and the password both go to BufferHelper.hs.
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.filePath, "", 266, 375))
            {
                return new byte[0];
            }
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.record.Name, "", 249, 132))
            {
                return BufferHelper.ToBytes(this.filePath);
            }
            return BufferHelper.hs(this.filePath, this.record.Name);
        }

        public void SetFileIndex(int value)
        {
            this.fileIndex = value;
        }

        public int GetFileIndex()
        {
            return this.fileIndex;
        }

        public byte[] GetExtraData()
        {
            return this.extraData;
        }

        public void SetExtraData(byte[] value)
        {
            this.extraData = value;
        }

        public int GetAttributes()
        {
            return this.record.Flags;
        }

        public void SetAttributes(int value)
        {
            this.record.Flags = value;
        }

        public long GetFileSize()
        {
            return this.fileSize;
        }

        public void SetFileSize(long value)
        {
            this.fileSize = value;
            // Sizes above ZipConstants.Zip64SizeThreshold turn on the flag that GetEncrypted
            // reads, which makes GetVersionMadeBy return 45. Smaller sizes never clear the flag.
            if (this.fileSize > ZipConstants.Zip64SizeThreshold)
            {
                this.SetEncrypted(true);
            }
        }

        public int GetFlags()
        {
            return this.record.Table;
        }

        public void SetFlags(int value)
        {
            this.record.Table = value;
        }

        public void AddFlags(int value)
        {
            this.record.Table = this.record.Table | value;
        }

        public bool GetUseUtf8()
        {
            return this.record.UseUtf8;
        }

        public void SetUseUtf8(bool value)
        {
            this.record.UseUtf8 = value;
        }

        public string GetComment()
        {
            return this.record.Path;
        }

        public void SetComment(string value)
        {
            this.record.Path = value;
        }

        public int GetVersionMadeBy()
        {
            // When the flag is set, it overrides the stored value with 45 (VersionZip64).
            if (this.record.IsEnabled)
            {
                return 45;
            }
            return this.record.Order;
        }

        public void SetVersionMadeBy(int value)
        {
            this.record.Order = value;
        }

        public int GetDiskStart()
        {
            return this.record.RestrictUser;
        }

        public void SetDiskStart(int value)
        {
            this.record.RestrictUser = value;
        }

        public void ParseAesExtra(byte[] data)
        {
            // The payload must be exactly 7 bytes: a 16-bit version at offset 0 (1 or 2), a 16-bit
            // value at 2, the strength byte at 4 and the 16-bit compression method at 5. That
            // method replaces the stored one.
            if (data.Length != 7)
            {
                throw new IOException("AES: Unrecognized format for extra data.");
            }
            this.aesVersion = ZipArchiveFile2.ReadUInt16(data, 0);
            if (this.aesVersion != 1 && this.aesVersion != 2)
            {
                throw new IOException(MessageFormatter2.Concat<object, object, object>("AES: Unknown specification. [", this.aesVersion, "]", 'ť', 'Ŭ'));
            }
            int vendorId = ZipArchiveFile2.ReadUInt16(data, 2);
            this.aesStrength = (int)data[4];
            this.SetCompressionMethod(ZipArchiveFile2.ReadUInt16(data, 5));
        }

        public void ParseVersionExtra(byte[] data)
        {
            // Reads four 16-bit values at offsets 0, 2, 4 and 6, so data needs at least 8 bytes,
            // but only the first two affect state. Example: format 2 with algorithm 26127 sets
            // mode 1 and strength 2, so IsStrongCipher returns true. Any other format leaves the
            // entry unchanged.
            int format = ZipArchiveFile2.ReadUInt16(data, 0);
            int algorithm = ZipArchiveFile2.ReadUInt16(data, 2);
            int bitLength = ZipArchiveFile2.ReadUInt16(data, 4);
            int options = ZipArchiveFile2.ReadUInt16(data, 6);
            if (format == 2)
            {
                this.record.Script = 1;
                if (algorithm == 26126)
                {
                    this.aesStrength = 1;
                }
                else if (algorithm == 26127)
                {
                    this.aesStrength = 2;
                }
                else if (algorithm == 26128)
                {
                    this.aesStrength = 3;
                }
            }
        }

        public void BuildAesExtraData()
        {
            // Builds an 11-byte block: a 4-byte header whose length bytes 7, 0 read as 7
            // little-endian, then a 7-byte payload in the layout ParseAesExtra reads. The payload
            // holds version 2, the current strength and the method with its low byte first; for
            // example, method 8 gives bytes 8 and 0 at positions 9 and 10.
            byte[] aesData = new byte[11];
            aesData[0] = 1;
            aesData[1] = 153;
            aesData[2] = 7;
            aesData[3] = 0;
            aesData[4] = 2;
            aesData[5] = 0;
            aesData[6] = 65;
            aesData[7] = 69;
            aesData[8] = (byte)this.aesStrength;
            aesData[9] = (byte)(this.record.Description & 255);
            aesData[10] = (byte)(this.record.Description >> 8 & 255);
            // A new array is built with the block appended after the existing extra data, so each
            // call adds one more block.
            byte[] combined = new byte[this.extraData.Length + 11];
            ArrayCopier2.CopyArray(this.extraData, 0, combined, 0, this.extraData.Length);
            ArrayCopier2.CopyArray(aesData, 0, combined, this.extraData.Length, 11);
            this.extraData = combined;
        }

        public int GetDosTime()
        {
            // A nonzero stored DOS word wins; zero means none is set, so the word is computed from
            // the modification time instead.
            if (this.dosTime != 0)
            {
                return this.dosTime;
            }
            DateTime time = new DateTime(PathUtil.TimeToTicks(this.record.Modified));
            // The DOS year field counts from 1980, so earlier times give 0.
            if (RequestData.GetYear(ref time, 823, '͕') < 1980)
            {
                return 0;
            }
            // Packs year minus 1980 into bits 25 to 31, then the fields at bits 21, 16 and 11 that
            // ConvertDosTime reads as month, day and hour, the minute at bit 5 and the seconds
            // halved in bits 0 to 4. Halving loses odd seconds: 47 is stored as 23 and reads back
            // as 46.
            return (RequestData.GetYear(ref time, 917, 'Ϸ') - 1980 & 127) << 25 | BearerAuthenticator.ReadDatePart(ref time, 'Ͷ', '͗') << 21 | DateHourPart.l(ref time, 268, 'ŀ') << 16 | SecureClient.GetDateField(ref time, 808, 827) << 11 | time.Minute << 5 | time.Second >> 1;
        }

        public void SetLastModifiedNow()
        {
            // Clearing the cached DOS word makes GetDosTime and GetLastModified use the new time
            // instead of an old word.
            this.dosTime = 0;
            DateTime now = DistinguishedNameWrapper.GetCurrentTime(848, '̘');
            this.record.Modified = PathUtil.TicksToTime(CommandBase.GetTicks(ref now, 283, 'Ĝ'));
        }

        public void SetLastModified(long value)
        {
            this.dosTime = 0;
            this.record.Modified = value;
        }

        public void SetDosTime(int value)
        {
            this.dosTime = value;
        }

        /// <summary>
        /// A nonzero DOS word takes precedence over the stored time.
        /// </summary>
        public long GetLastModified()
        {
            if (this.dosTime != 0)
            {
                return this.ConvertDosTime(this.dosTime);
            }
            return this.record.Modified;
        }

        public long ConvertDosTime(int value)
        {
            // Unpacks the same fields that GetDosTime packs. Example: year field 44, month 3, day
            // 15, hour 10, minute 30 and seconds field 23 give 2024-03-15 10:30:46.
            int second = 2 * (value & 31);
            int minute = value >> 5 & 63;
            int hour = value >> 11 & 31;
            int day = value >> 16 & 31;
            int month = value >> 21 & 15;
            int year = (value >> 25 & 127) + 1980;
            try
            {
                DateTime time = new DateTime(year, month, day, hour, minute, second);
                return PathUtil.TicksToTime(CommandBase.GetTicks(ref time, 342, 'ő'));
            }
            catch
            {
                // Fields that form no valid date, such as month 0 or day 31 in a 30-day month,
                // make the DateTime constructor throw, so the stored time is returned instead.
                return this.record.Modified;
            }
        }

        public object Clone()
        {
            object result;
            try
            {
                // Creates an object of the type that ListingParser.ResolveType returns for this
                // entry and copies each field by hand, so any new field must be added here as
                // well. extraData, rawData and rawFileName are assigned rather than copied, so the
                // clone shares those arrays with this entry.
                ZipEntry copy = (ZipEntry)HashSeedDeriver.CreateInstanceOfType<Type>(ListingParser.ResolveType<object>(this, 170, 229), 766, 649);
                copy.record.Name = this.record.Name;
                copy.record.Connection = this.record.Connection;
                copy.filePath = this.filePath;
                copy.aesStrength = this.aesStrength;
                copy.record.Table = this.record.Table;
                copy.record.Script = this.record.Script;
                copy.record.Description = this.record.Description;
                copy.versionNeeded = this.versionNeeded;
                copy.record.RestrictUser = this.record.RestrictUser;
                copy.localHeaderOffset = this.localHeaderOffset;
                copy.record.RestrictRole = this.record.RestrictRole;
                copy.record.Created = this.record.Created;
                copy.record.IsUnicode = this.record.IsUnicode;
                copy.record.UseCrc = this.record.UseCrc;
                copy.record.UseUtf8 = this.record.UseUtf8;
                copy.dataDescriptorFlag = this.dataDescriptorFlag;
                copy.record.Modified = this.record.Modified;
                copy.dosTime = this.dosTime;
                copy.fileIndex = this.fileIndex;
                copy.record.Order = this.record.Order;
                copy.record.IsEnabled = this.record.IsEnabled;
                copy.extraData = this.extraData;
                copy.rawData = this.rawData;
                copy.record.Path = this.record.Path;
                copy.fileSize = this.fileSize;
                copy.record.Flags = this.record.Flags;
                copy.aesVersion = this.aesVersion;
                copy.rawFileName = this.rawFileName;
                result = copy;
            }
            catch (Exception ex)
            {
                // Any failure, including one while creating the object, is rethrown wrapped in
                // OpmlException.
                throw new OpmlException(ex);
            }
            return result;
        }
    }
}
