/*
 * Converts data between raw bytes and several text forms: uuencode, standard and URL-safe Base64,
 * Base32, hex, quoted-printable style '=' escapes, percent escapes, HTML character references,
 * UTF-7, ISO-2022-JP, charset conversion and yEnc. It also computes hashes and HMACs. Callers set
 * the source, target and the `operation` selector, then call Encode, which starts action 1 and
 * turns encoded text back into bytes, or Decode, which starts action 2 and produces the encoded
 * form or a digest. Both go through Execute, which claims a busy flag, picks or builds inputStream
 * and outputStream, runs one codec method, and stores any in-memory result back into the settings.
 * The codec methods share those streams, the line buffers and UpdateProgress, and Execute's
 * finally block closes only the streams it created.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Asn1Codec {
	internal sealed class TextCodec2 : ExpectSession {
		/// <summary>
		/// Execute does not consult these Mode values; it chooses the codec from the numeric
		/// `operation` field, whose meanings are listed at that field.
		/// </summary>
		internal const int ModeNone = 0;
		internal const int ModeLine = 1;
		internal const int ModeChunk = 2;
		internal const int ModeBlock = 3;
		internal const int ModeStream = 4;
		internal const int ModeBase64 = 5;
		internal const int ModeBase32 = 6;
		internal const int ModeHex = 7;
		internal const int ModeUU = 8;
		public const int ModeXX = 9;
		internal const int ModeYEnc = 10;
		internal const int ModeQuoted = 11;
		internal const int ModeBinHex = 12;
		internal const int ModeMime = 13;
		internal const int ModeText = 14;
		internal const int ModeRaw = 15;
		internal const int ModeMax = 16;
		/// <summary>
		/// These values match the settings.R cases that DecodeYEncStream switches on: 0 skips
		/// verification, 1 verifies only when the trailer carries crc32, and 2 always verifies.
		/// </summary>
		internal const int CrcCheckNone = 0;
		internal const int CrcCheckIfPresent = 1;
		internal const int CrcCheckAlways = 2;
		/// <summary>
		/// Exceptions in this class pass raw numbers: 1 protocol error, 3 cannot create file, 4
		/// cannot open file, 5 cannot read input, 7 missing file name, 8 file exists, 9 busy, 19
		/// (ErrorCodeBase) unsupported format or HMAC failure, and 26 (InvalidCharCode) bad Base64
		/// character.
		/// </summary>
		public const int ErrNone = 1;
		public const int ErrWrite = 3;
		public const int ErrRead = 4;
		public const int ErrFormat = 5;
		public const int ErrIO = 6;
		public const int ErrState = 7;
		public const int ErrCode8 = 8;
		public const int ErrCode9 = 9;
		/// <summary>
		/// Used as the LF byte when writing and scanning line ends.
		/// </summary>
		public const int LineFeedCode = 10;
		public const int ErrorCodeBase = 19;
		public const int ErrorCodeAlt = 20;
		public const int InvalidCharCode = 26;
		/// <summary>
		/// Key for ComputeHmacDigest. It is set through the HMACKey option or SetInputTextBytes,
		/// which also accepts a 0x-prefixed hex form.
		/// </summary>
		private byte[] hmacKey;
		/// <summary>
		/// Spec that ComputeHmacDigest splits at '-', such as "SHA1", "SHA-256" or "SHA1-96". It is
		/// reached through GetHashAlgorithm and SetHashAlgorithm.
		/// </summary>
		private string hmacAlgorithm;
		/// <summary>
		/// Static alphabets and lookups are shared by every instance and filled by InitTables on
		/// each ResetDefaults. base64Chars is the standard Base64 alphabet, indexed by 6-bit value.
		/// </summary>
		private static char[] base64Chars = new char[64];
		/// <summary>
		/// Slots 0–31 hold the standard Base32 alphabet and slots 32–63 the extended-hex one.
		/// EncodeBase32Stream adds 32 to a 5-bit value to switch to the second set.
		/// </summary>
		private static char[] base32Chars = new char[64];
		/// <summary>
		/// Maps an ASCII code to its 6-bit value. -1 marks a code outside the alphabet, and 99 is
		/// the value the decoders count as a padding slot.
		/// </summary>
		private static sbyte[] base64Lookup = new sbyte[128];
		/// <summary>
		/// Read at the character code, or at code + 128 when UseExtendedHexBase32 is on. It uses
		/// the same -1 and 99 conventions as base64Lookup.
		/// </summary>
		private static sbyte[] base32Lookup = new sbyte[256];
		/// <summary>
		/// These bounds checks prevent out-of-range lookups: DecodeBase64Core rejects codes of 128
		/// or more, and DecodeBase32Stream rejects codes at or above half of base32Lookup's length.
		/// </summary>
		private static int base64LookupLength = base64Lookup.Length;
		private static int base32LookupLength = base32Lookup.Length;
		/// <summary>
		/// Working streams for a single Execute run. They are taken from InputStream/OutputStream
		/// or built from the settings, and CloseStreams sets them back to null. inputStream is the
		/// one read from, despite its type.
		/// </summary>
		internal OutputStream inputStream;
		internal OutputStream outputStream;
		/// <summary>
		/// IsLoggedIn (SetMimeMode) chooses upper case for percent, hex, digest and yEnc CRC text.
		/// FlushQpLine and EncodeXXStream always use upper case.
		/// </summary>
		private static char[] lowerHexDigits = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'};
		private static char[] upperHexDigits = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
		/// <summary>
		/// Progress baseline: the inputStream.j() value read when a run starts. A value of 0 turns
		/// percentages off for that run.
		/// </summary>
		private int totalAvailable;
		private bool handleProgress;
		private bool overwrite;
		/// <summary>
		/// Codec selector read by Execute: 0 uuencode, 1 padded Base64, 2 '=' hex escapes with soft
		/// breaks, 3 percent escapes, 4 ISO-2022-JP, 5 yEnc, 6 MD5, 7 SHA1, 8 hex, 9 HTML
		/// references, 10 HMAC, 11 charset conversion, 12 UTF-7, 13 Base32, 14 URL-safe Base64, 15
		/// SHA-256. The digest values work only in action 2.
		/// </summary>
		protected internal int operation;
		/// <summary>
		/// Name written into uuencode and yEnc headers, and the name read back from them by
		/// ReadMultiline and DecodeYEncStream.
		/// </summary>
		private string fileName;
		/// <summary>
		/// Number of output characters per line when Base64 line breaks are on. The default is 76.
		/// </summary>
		private int base64LineLength;
		/// <summary>
		/// Index into `buffers` of the array outputBuffer currently refers to. FlushQpLine flips it
		/// between 0 and 1.
		/// </summary>
		internal int bufferSwitch;
		/// <summary>
		/// Cursor into lineBuffer and fill count of outputBuffer, shared by the uuencode and '='
		/// escape codecs. Both are -1 until a codec sets them.
		/// </summary>
		internal int lineIndex;
		internal int outputCount;
		/// <summary>
		/// Two 100-byte arrays allocated by ResetDefaults. EncodeXXStream fills one while
		/// FlushQpLine carries the tail of an over-long line into the other.
		/// </summary>
		internal byte[][] buffers;
		/// <summary>
		/// 63-byte window used by ReadMultiline and the uuencode codecs. A full uuencoded line of
		/// 45 bytes is 1 length character + 60 data characters + CR LF, which is 63 bytes.
		/// </summary>
		internal byte[] lineBuffer;
		internal byte[] outputBuffer;
		/// <summary>
		/// When true, DecodeBase64Core throws code 26 on any byte that is neither in the alphabet
		/// nor CR, LF, space or tab. When false, such bytes are skipped.
		/// </summary>
		private bool requireBase64Chars;
		/// <summary>
		/// ComputeHash reads this flag to choose hex text or raw digest bytes. It is set by the
		/// EncodeHash option and SetEncodeHashFlag, not by SetEncodeHash.
		/// </summary>
		private bool encodeHash;
		/// <summary>
		/// Indexed by character code minus 32 for codes 32–127. Bytes whose entry is true are
		/// written unescaped by EncodeQuotedPrintable.
		/// </summary>
		internal bool[] safeCharTable;
		/// <summary>
		/// Holds further state reached through the accessors below, including the in-memory input
		/// and output bytes, the output file text, the CRC mode and the progress step.
		/// </summary>
		private TeaDecryptor.all settings;

		/// <summary>
		/// Gives every field a default and keeps ac as Transport when it is an hb, so
		/// ReportProgress can forward percentages. It then calls ResetDefaults, which repeats most
		/// of these assignments and also allocates the buffers and fills the tables. encodeHash,
		/// safeCharTable and the Base64 line-break flag are set only here, so they survive later
		/// resets.
		/// </summary>
		public TextCodec2(Object ac, Object ad)
			: base(ad) {
			settings = new TeaDecryptor.all();
			hmacKey = EmptyByteArrays.bcg;
			hmacAlgorithm = "SHA1";
			ReadTimeout = 0;
			inputStream = null;
			outputStream = null;
			this.settings.S = 1;
			WriteTimeout = 1;
			totalAvailable = 0;
			handleProgress = true;
			overwrite = false;
			operation = 0;
			fileName = "";
			HostName = "755";
			this.settings.O = EmptyByteArrays.bcg;
			this.settings.G = EmptyByteArrays.bcg;
			this.settings.j = "";
			UserName = "";
			InputStream = null;
			OutputStream = null;
			this.settings.i = false;
			this.settings.e = false;
			this.settings.F = false;
			this.base64LineLength = 76;
			this.settings.U = false;
			this.settings.c = 0;
			bufferSwitch = 0;
			lineIndex = -1;
			outputCount = -1;
			buffers = null;
			lineBuffer = null;
			outputBuffer = null;
			TotalBytes = 0;
			this.PortNumber = 128;
			this.settings.R = 2;
			this.settings.W = 0;
			IsAuthenticated = false;
			IsEncrypted = false;
			requireBase64Chars = true;
			encodeHash = true;
			this.settings.l = "";
			Transport = null;
			this.settings.K = true;
			// Each instance gets a fresh array, so SetSafeChar on one codec never changes another
			// codec's table.
			safeCharTable = new bool[]{false, false, false, false, false, false, false, false, false, false, false, false, false, true, true, false, true, true, true, true, true, true, true, true, true, true, false, false, false, false, false, false, false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, false, false, false, false, true, false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, false, false, false, true, false};
			IsLoggedIn = false;
			// Any other kind of ac leaves Transport null, and ReportProgress then does nothing.
			if (ac is hb) {
				Transport = (hb)ac;
			}
			ResetDefaults();
		}

		/// <summary>
		/// Restores defaults so the instance can be reused. It allocates the two 100-byte work
		/// buffers and the 63-byte lineBuffer, refills the shared static tables, and sets the URL
		/// unreserved characters. encodeHash, the Base64LineBreak flag, safeCharTable, IsLoggedIn
		/// and Transport are left untouched.
		/// </summary>
		public void ResetDefaults() {
			hmacKey = EmptyByteArrays.bcg;
			hmacAlgorithm = "SHA1";
			ReadTimeout = 0;
			inputStream = null;
			outputStream = null;
			this.settings.S = 1;
			WriteTimeout = 1;
			totalAvailable = 0;
			handleProgress = true;
			overwrite = false;
			operation = 0;
			fileName = "";
			HostName = "755";
			this.settings.O = EmptyByteArrays.bcg;
			this.settings.G = EmptyByteArrays.bcg;
			this.settings.j = "";
			UserName = "";
			InputStream = null;
			OutputStream = null;
			this.settings.i = false;
			this.settings.e = false;
			this.settings.F = false;
			this.base64LineLength = 76;
			this.settings.U = false;
			this.settings.c = 0;
			bufferSwitch = 0;
			lineIndex = -1;
			outputCount = -1;
			buffers = null;
			lineBuffer = null;
			outputBuffer = null;
			TotalBytes = 0;
			this.PortNumber = 128;
			this.settings.R = 2;
			this.settings.W = 0;
			IsAuthenticated = false;
			IsEncrypted = false;
			requireBase64Chars = true;
			this.settings.l = "";
			buffers = new byte[2][];
			buffers[0] = new byte[100];
			buffers[1] = new byte[100];
			lineBuffer = new byte[63];
			// bufferSwitch was just reset to 0, so encoding starts in buffers[0].
			outputBuffer = buffers[bufferSwitch];
			InitTables();
			// Overrides the empty value assigned above, so after a reset EncodeQuotedPrintable
			// always treats '*' as unreserved.
			SetUrlUnreservedChars("*");
		}

		public void ResetAll() {
			ResetDefaults();
		}

		/// <summary>
		/// Handles named options. For each known name, a true ac.a() returns the current value as a
		/// string; otherwise the value read from ac is stored and "" is returned. Unknown names go
		/// to the base class. HMACKey, HMACAlgorithm and EncodeHash reach the fields the HMAC and
		/// hash codecs actually read.
		/// </summary>
		protected internal override string ApplyOption(ConnectionOptions7 ac) {
			// MaxFileSize is the value later handed to RollingFileWriter when action 2 writes to a
			// file.
			if (ac.M("MaxFileSize")) {
				if (ac.a()) {
					return "" + GetFileSize();
				}
				SetFileSize(ac.c());
			} else if (ac.M("HMACKey")) {
				if (ac.a()) {
					return GetInputTextFromBytes();
				}
				SetInputTextBytes(ac.i());
			} else if (ac.M("HMACAlgorithm")) {
				if (ac.a()) {
					return GetHashAlgorithm();
				}
				SetHashAlgorithm(ac.i());
			} else if (ac.M("Base64LineLength")) {
				if (ac.a()) {
					return "" + GetLineLengthValue();
				}
				SetLineLengthValue(ac.H());
			} else if (ac.M("Base64LineBreak")) {
				if (ac.a()) {
					return "" + GetBase64LineBreak();
				}
				SetBase64LineBreak(ac.U());
			} else if (ac.M("UseModifiedUTF7")) {
				if (ac.a()) {
					return "" + GetUseModifiedUTF7();
				}
				SetUseModifiedUTF7(ac.U());
			} else if (ac.M("UseExtendedHexBase32")) {
				if (ac.a()) {
					return "" + GetUseExtendedHexBase32();
				}
				SetUseExtendedHexBase32(ac.U());
			} else if (ac.M("RequireBase64Chars")) {
				if (ac.a()) {
					return "" + GetRequireBase64Chars();
				}
				SetRequireBase64Chars(ac.U());
			} else if (ac.M("HandleProgress")) {
				if (ac.a()) {
					return "" + handleProgress;
				}
				handleProgress = ac.U();
			} else if (ac.M("URLUnreservedChars")) {
				if (ac.a()) {
					return GetUrlUnreservedChars();
				}
				SetUrlUnreservedChars(ac.i());
			} else if (ac.M("EncodeHash")) {
				if (ac.a()) {
					return "" + encodeHash;
				}
				encodeHash = ac.U();
			} else {
				return base.ApplyOption(ac);
			}
			return "";
		}

		/// <summary>
		/// Drops both stream properties and clears the in-memory bytes and both file-name texts.
		/// The next run therefore reads from and writes to the byte settings.
		/// </summary>
		public void ClearStreams() {
			InputStream = null;
			OutputStream = null;
			this.settings.G = this.settings.O = EmptyByteArrays.bcg;
			UserName = this.settings.j = "";
		}

		/// <summary>
		/// Action 1 reads the GetOutputText file or GetOutputBytes and runs the decoder chosen by
		/// `operation`. The result goes to the GetInputText file or back into GetInputBytes.
		/// </summary>
		public void Encode() {
			RunOperation(1);
		}

		/// <summary>
		/// Action 2 reads the GetInputText file if it exists, otherwise GetInputBytes. It writes
		/// the encoded form or digest to the GetOutputText file or into GetOutputBytes.
		/// </summary>
		public void Decode() {
			RunOperation(2);
		}

		public int GetLineLength() {
			return this.settings.S;
		}

		/// <summary>
		/// This value is the progress step in percent used by Execute and UpdateProgress. Negative
		/// values become 0, which turns progress reporting off.
		/// </summary>
		public void SetLineLength(int ac) {
			this.settings.S = (ac > -1 ? ac : 0);
		}

		public bool GetHandleProgress() {
			return handleProgress;
		}

		public void SetHandleProgress(bool ac) {
			handleProgress = ac;
		}

		public string GetOutputFileName() {
			return fileName;
		}

		/// <summary>
		/// null is stored as "", so later Length checks in ReadMultiline and Execute never see
		/// null.
		/// </summary>
		public void SetOutputFileName(string ac) {
			fileName = ac != null ? ac : "";
		}

		/// <summary>
		/// null becomes an empty array. These bytes are the source for action 2 and receive the
		/// result of action 1 when no stream or file is used.
		/// </summary>
		public void SetInputBytes(byte[] ac) {
			ac = PemEncodingHelper.NullToEmptyBytes(ac);
			this.SetInputBytesRange(ac, 0, ac.Length);
		}

		public void SetInputBytesRange(byte[] ac, int ad, int af) {
			this.settings.G = PemEncodingHelper.CopyRange(ac, ad, af);
		}

		public byte[] GetInputBytes() {
			return this.settings.G;
		}

		/// <summary>
		/// null becomes an empty array. These bytes are the source for action 1 and receive the
		/// result of action 2 when no stream or file is used.
		/// </summary>
		public void SetOutputBytes(byte[] ac) {
			ac = PemEncodingHelper.NullToEmptyBytes(ac);
			SetOutputBytesRange(ac, 0, ac.Length);
		}

		public void SetOutputBytesRange(byte[] ac, int ad, int af) {
			this.settings.O = PemEncodingHelper.CopyRange(ac, ad, af);
		}

		public byte[] GetOutputBytes() {
			return this.settings.O;
		}

		/// <summary>
		/// Stored in UserName. Action 1 writes its result to this file name, and action 2 reads
		/// from it when FileItem reports it accessible.
		/// </summary>
		public void SetInputText(string ac) {
			UserName = ac;
		}

		public string GetInputText() {
			return UserName;
		}

		/// <summary>
		/// A non-empty value makes action 1 read from this file and action 2 write to it through
		/// RollingFileWriter.
		/// </summary>
		public void SetOutputText(string ac) {
			this.settings.j = ac;
		}

		public string GetOutputText() {
			return this.settings.j;
		}

		/// <summary>
		/// A stream set here takes precedence over the file and byte sources. Execute never closes
		/// it, because only streams it builds are marked for closing.
		/// </summary>
		public void SetInputStream(OutputStream ac) {
			InputStream = ac;
		}

		public void SetOutputStream(OutputStream ac) {
			OutputStream = ac;
		}

		public bool GetOverwriteFiles() {
			return overwrite;
		}

		/// <summary>
		/// Read by OpenOutputFile and passed to RollingFileWriter. When it is false, an existing
		/// target file makes action 1 fail with code 8.
		/// </summary>
		public void SetOverwriteFiles(bool ac) {
			overwrite = ac;
		}

		/// <summary>
		/// Reads settings.U. ComputeHash chooses its output form from encodeHash
		/// (GetEncodeHashFlag) instead.
		/// </summary>
		public bool GetEncodeHash() {
			return this.settings.U;
		}

		public void SetEncodeHash(bool ac) {
			this.settings.U = ac;
		}

		/// <summary>
		/// Returns `operation`, the codec selector Execute dispatches on.
		/// </summary>
		public int GetProgressState() {
			return operation;
		}

		public void SetProgressState(int ac) {
			operation = ac;
		}

		/// <summary>
		/// EncodeBase64Core compares its per-line count with this value in steps of 4, so breaks
		/// appear only for multiples of 4.
		/// </summary>
		public int GetLineLengthValue() {
			return this.base64LineLength;
		}

		public void SetLineLengthValue(int ac) {
			this.base64LineLength = ac;
		}

		/// <summary>
		/// The size limit passed to RollingFileWriter for action 2 file output.
		/// </summary>
		public long GetFileSize() {
			return this.settings.c;
		}

		public void SetFileSize(long ac) {
			this.settings.c = ac;
		}

		/// <summary>
		/// Decodes hmacKey with the default encoding. A key given in 0x hex form comes back as
		/// those raw bytes decoded as text, not as the original hex string.
		/// </summary>
		public String GetInputTextFromBytes() {
			return PemEncodingHelper.DecodeDefault(hmacKey);
		}

		/// <summary>
		/// null or "" clears the key. Otherwise the text is encoded with the default encoding. If
		/// it starts with "0x" or "0X" and has more after that, the rest is hex-decoded, so
		/// "0x0A0B" gives the bytes 0x0A and 0x0B. DecodeHexStream throws on an odd digit count.
		/// </summary>
		public void SetInputTextBytes(string ac) {
			if ((ac == null) || ((ac.Length == 0))) {
				hmacKey = EmptyByteArrays.bcg;
			}
			else {
				hmacKey = PemEncodingHelper.EncodeDefault(ac);
				if (hmacKey.Length > 2 && hmacKey[0] == 48 && (hmacKey[1] == 120 || hmacKey[1] == 88)) {
					hmacKey = DecodeHexRange(hmacKey, 2, hmacKey.Length - 2);
				}
			}
		}

		public string GetHashAlgorithm() {
			return hmacAlgorithm;
		}

		/// <summary>
		/// Stored without a null check. ComputeHmacDigest splits this value when action 2 runs with
		/// operation 10.
		/// </summary>
		public void SetHashAlgorithm(string ac) {
			hmacAlgorithm = ac;
		}

		/// <summary>
		/// Returns HostName, the field written between "begin" and the file name by EncodeUUStream
		/// and read from that position by ReadMultiline.
		/// </summary>
		public string GetHmacAlgorithm() {
			return HostName;
		}

		public void SetHmacAlgorithm(string ac) {
			HostName = ac != null ? ac : "";
		}

		/// <summary>
		/// settings.R is the yEnc CRC mode (see the CrcCheck constants). With 0, EncodeYEncStream
		/// also stops computing the whole-input CRC.
		/// </summary>
		public int GetFileMode() {
			return this.settings.R;
		}

		public void SetFileMode(int ac) {
			this.settings.R = ac;
		}

		/// <summary>
		/// TotalBytes is the yEnc part size. EncodeYEncStream splits input larger than a positive
		/// value into parts of this many bytes, and negatives are stored as 0, which means a single
		/// part.
		/// </summary>
		public long GetOffset() {
			return TotalBytes;
		}

		public void SetOffset(long ac) {
			TotalBytes = ac < 0 ? 0 : ac;
		}

		/// <summary>
		/// PortNumber is the number of yEnc characters per line, 128 by default. SetChunkSize turns
		/// 0 or less back into 128.
		/// </summary>
		public int GetChunkSize() {
			return this.PortNumber;
		}

		public void SetChunkSize(int ac) {
			this.PortNumber = ac <= 0 ? 128 : ac;
		}

		/// <summary>
		/// IsAuthenticated switches UTF-7 to the modified form, which uses '&amp;' as the shift
		/// character and ',' in place of '/'.
		/// </summary>
		public bool GetUseModifiedUTF7() {
			return IsAuthenticated;
		}

		public void SetUseModifiedUTF7(bool ac) {
			IsAuthenticated = ac;
		}

		/// <summary>
		/// IsEncrypted selects the extended-hex half of the Base32 tables.
		/// </summary>
		public bool GetUseExtendedHexBase32() {
			return IsEncrypted;
		}

		public void SetUseExtendedHexBase32(bool ac) {
			IsEncrypted = ac;
		}

		/// <summary>
		/// See requireBase64Chars; it affects only DecodeBase64Core.
		/// </summary>
		public bool GetRequireBase64Chars() {
			return requireBase64Chars;
		}

		public void SetRequireBase64Chars(bool ac) {
			requireBase64Chars = ac;
		}

		public bool GetEncodeHashFlag() {
			return encodeHash;
		}

		public void SetEncodeHashFlag(bool ac) {
			encodeHash = ac;
		}

		/// <summary>
		/// Calls Clock.c with lineBuffer as both source and target, then reads up to 63 - ad bytes
		/// into lineBuffer starting at offset ad. It returns the first ad + read bytes as ASCII
		/// text. End of input (-1) counts as 0, so a result no longer than ad means nothing new
		/// arrived, which ReadMultiline treats as truncated input.
		/// </summary>
		private string ShiftAndRead(int ac, int ad) {
			Clock.c(lineBuffer, ac, lineBuffer, 0, ad);
			int af = inputStream.n(lineBuffer, ad, 63 - ad);
			if (af == -1) {
				af = 0;
			}
			return PemEncodingHelper.DecodeAsciiRange(lineBuffer, 0, af + ad);
		}

		/// <summary>
		/// Finds a uuencode header "begin &lt;field&gt; &lt;name&gt;" and returns the name.
		/// lineBuffer is left starting at the first byte after the header line, where
		/// DecodeUUStream expects it. State 1 looks for "begin ", state 2 takes the text before the
		/// next space as HostName, and state 3 gathers the name up to LF across refills. String
		/// indices are passed back as byte offsets into lineBuffer, so this relies on one character
		/// per byte.
		/// </summary>
		internal string ReadMultiline() {
			Object ac = null;
			Object an = ShiftAndRead(0, 0);
			int aj = 1;
			int ad, af;

			while (true) {
				switch (aj) {
					case 1:
						if ((ad = ((string)an).IndexOf("begin ")) != -1) {
							aj = 2;
							af = ((string)an).Length - (ad + 6);
							an = ShiftAndRead(ad + 6, af);
						}
						else {
							// Keeping the last 5 characters lets a "begin " split across two reads
							// still be found. If the refill adds nothing, the header is absent and
							// a protocol error follows.
							an = ShiftAndRead(((string)an).Length - 5, 5);
							if (((string)an).Length == 5) {
								throw new MimeCodecException(1, "Protocol error.");
							}
						}
						break;
					case 2:
						if ((ad = ((string)an).IndexOf(" ")) != -1) {
							this.HostName = ((string)an).Substring(0, ad);
							aj = 3;
							af = ((string)an).Length - (ad + 1);
							ac = new TextBuilder();
							an = ShiftAndRead(ad + 1, af);
						}
						else {
							// No space yet, so control returns to state 1, which searches the same
							// text again.
							aj = 1;
						}
						break;
					case 3:
						if ((ad = ((string)an).IndexOf("\n")) != -1) {
							af = ((string)an).Length - (ad + 1);
							// The result is discarded on purpose: the header text stays in an,
							// while this call leaves lineBuffer starting at the byte after the LF.
							ShiftAndRead(ad + 1, af);
							// Drops a CR directly before the LF. For "a.txt\r\nM…", the LF is at 6
							// and the first CRLF at 5, so ad becomes 5 and the name is "a.txt".
							if (((string)an).IndexOf("\r\n") + 1 == ad) {
								ad--;
							}
							an = ((TextBuilder)ac).ToString() + ((string)an).Substring(0, ad);
							// Keeps only the last path component, so "dir/a.txt" becomes "a.txt".
							an = GetEntryFileName((string)an);
							// When CheckSuffix accepts the fileName already set, the parsed name
							// is appended to it; otherwise the parsed name replaces it.
							if (AuthenticatedAesStream.CheckSuffix(fileName, EmptyByteArrays.bcm, 353, 350)) {
								fileName = fileName + (string)an;
							}
							else {
								fileName = (string)an;
							}
							return fileName;
						}
						// No LF yet: all but the last character go into the builder, and the last
						// one is kept so a CR ending this window is still seen next to its LF.
						int ap = ((string)an).Length;
						((TextBuilder)ac).Append(((string)an).Substring(0, ap - 1));
						an = ShiftAndRead(ap - 1, 1);
						// Only the kept character came back, so the input ended inside the header
						// line.
						if (((string)an).Length == 1) {
							throw new MimeCodecException(1, "Protocol error.");
						}
						break;
				}
			}
		}

		/// <summary>
		/// An ArgumentException from Path.GetFileName becomes protocol error code 1.
		/// </summary>
		private static string GetEntryFileName(string ac) {
			try {
				return Path.GetFileName(ac);
			}
			catch (ArgumentException) {
				throw new MimeCodecException(1, "Protocol error.");
			}
		}

		/// <summary>
		/// Opens ac as action 1's output file through FileAccessor. An existing file is refused
		/// with code 8 unless overwrite is set, and a missing one is first passed to TryRegister.
		/// An IOException while opening becomes code 4 if the file exists and code 3 if it does
		/// not.
		/// </summary>
		private void OpenOutputFile(string ac) {
			FileItem af = new FileItem(ac);
			if (!overwrite && af.IsAccessible())
				throw new MimeCodecException(8, "File \"" + ac + "\" exists and Overwrite is " + "set to false.");
			if (!af.IsAccessible())
				af.TryRegister();
			try {
				outputStream = new FileAccessor(ac);
			}
			catch (IOException) {
				if (af.IsAccessible())
					throw new MimeCodecException(4, "Cannot open file \"" + ac + "\".");
				else
					throw new MimeCodecException(3, "Cannot create file \"" + ac + "\".");
			}
		}

		/// <summary>
		/// Action 2's file target. Execute later reads GetFileIndex from it into settings.W
		/// (GetFileFormat).
		/// </summary>
		private void OpenRollingOutput(string ac) {
			outputStream = new RollingFileWriter(ac, settings.c, overwrite);
		}

		/// <summary>
		/// Closes inputStream and outputStream only when Execute built them (settings.i and
		/// settings.e), so caller-supplied streams stay open. IOException on close is ignored, and
		/// both fields are nulled either way.
		/// </summary>
		private void CloseStreams() {
			try {
				if (settings.i && inputStream != null) {
					inputStream.Close();
				}
			}
			catch (IOException) {
				// ignore
			}
			try {
				if (settings.e && outputStream != null) {
					outputStream.Close();
				}
			}
			catch (IOException) {
				// ignore
			}
			inputStream = null;
			outputStream = null;
		}

		/// <summary>
		/// After a run, holds the rollover count of a FileReader input (action 1) or the file index
		/// of a RollingFileWriter output (action 2).
		/// </summary>
		public int GetFileFormat() {
			return this.settings.W;
		}

		/// <summary>
		/// ReadTimeout holds the running action number, 1 or 2, while Execute runs and 0 otherwise.
		/// </summary>
		public bool IsReady() {
			return ReadTimeout == 0;
		}

		public int GetStatus() {
			return ReadTimeout;
		}

		public void RunOperation(int ac) {
			Execute(ac);
		}

		private void Execute(int ac) {
			// Checking and setting under one lock ensures only one run starts at a time. A second
			// caller gets code 9 instead of sharing the buffers and streams.
			lock (this.bcs) {
				if (ReadTimeout != 0) {
					throw new MimeCodecException(9, "Control is busy.");
				}
				ReadTimeout = ac;
			}

			// When a progress step is set, 0% is reported before any input is read.
			if (settings.S != 0) {
				ReportProgress(0);
			}

			// WriteTimeout is the multiple of the step to report next. UpdateProgress raises it as
			// percentages are passed.
			WriteTimeout = 1;
			try {
				inputStream = InputStream;
				outputStream = OutputStream;

				// These flags record whether Execute built each stream itself. CloseStreams closes
				// only those.
				this.settings.e = this.settings.i = false;
				switch (ac) {
					case 1:
						if (inputStream == null) {
							// Action 1's source: the GetOutputText file when it is set, otherwise
							// GetOutputBytes.
							if (settings.j.Length > 0) {
								inputStream = new FileReader(settings.j);
							}
							else {
								inputStream = new ByteArrayStream(settings.O);
							}
							this.settings.i = true;
						}
						// For uuencode the header is consumed first. Its name becomes fileName and
						// can name the output file below.
						if (operation == 0) {
							fileName = ReadMultiline();
						}
						if (outputStream == null) {
							// Output target order: an explicit stream, then the GetInputText file,
							// then the name from the uuencode header, then an in-memory
							// ContextState whose bytes end up in GetInputBytes.
							if (UserName.Length > 0) {
								OpenOutputFile(UserName);
								this.settings.F = true;
							}
							else if (operation == 0 && fileName.Length > 0) {
								OpenOutputFile(fileName);
								this.settings.F = true;
							}
							else {
								outputStream = new ContextState();
							}
							this.settings.e = true;
						}
						// The value read here is the baseline for percentages. If the stream
						// cannot supply it, OnError receives code 20 and totalAvailable stays 0,
						// so this run reports no percentages.
						if (settings.S != 0) {
							try {
								totalAvailable = inputStream.j();
							}
							catch (Exception) {
								OnError(ErrorCodeAlt, "The specified stream does not support Available().");
								totalAvailable = 0;
							}
						}

						// Digest operations 6, 7, 10 and 15 have no decoding step. They, like any
						// unknown value, throw code 19.
						switch (operation) {
							case 0:
								DecodeUUStream();
								break;
							case 1:
								DecodeBase64StreamLines();
								break;
							case 2:
								DecodeXXStream();
								break;
							case 3:
								DecodeQuotedPrintable();
								break;
							case 4:
								DecodeIso2022JpText();
								break;
							case 5:
								DecodeYEncStream();
								break;
							case 8:
								DecodeHexInput();
								break;
							case 9:
								DecodeHtml();
								break;
							case 11:
								DecodeCharset();
								break;
							case 12:
								EncodeModifiedUTF7(null);
								break;
							case 13:
								DecodeBase32Stream();
								break;
							case 14:
								DecodeBase64Stream();
								break;
							default:
								throw new MimeCodecException(ErrorCodeBase, "The current format does not support decoding.");
						}

						// Records the rollover count so callers can read it through GetFileFormat.
						if (inputStream is FileReader) {
							this.settings.W = ((FileReader)inputStream).GetRolloverCount();
						}

						// In-memory results are placed where GetInputBytes reads them.
						if (outputStream is ContextState) {
							this.settings.G = ((ContextState)outputStream).O();
						}
						break;
					case 2:
						if (inputStream == null) {
							// The GetInputText file is read only if FileItem reports it
							// accessible; otherwise GetInputBytes is used.
							if (new FileItem(UserName).IsAccessible()) {
								try {
									inputStream = new LockHandle(UserName);
								}
								catch (FileNotFoundException) {
									throw new MimeCodecException(4, "Cannot open file \"" + UserName + "\".");
								}
							}
							else {
								inputStream = new ByteArrayStream(settings.G);
							}
							this.settings.i = true;
						}
						if (outputStream == null) {
							// settings.W is cleared before opening so a stale index from an
							// earlier run is not reported.
							if (settings.j.Length > 0) {
								this.settings.W = 0;
								OpenRollingOutput(settings.j);
								this.settings.F = true;
							}
							else {
								outputStream = new ContextState();
							}
							this.settings.e = true;
						}

						if (settings.S != 0) {
							try {
								totalAvailable = inputStream.j();
							}
							catch (Exception) {
								OnError(ErrorCodeAlt, "The specified " + "stream" + " does not support Available().");
								totalAvailable = 0;
							}
						}

						// Operation 4 here writes ISO-2022-JP and operation 12 writes UTF-7. There
						// is no default branch, so an unlisted value writes nothing and raises no
						// error on this path.
						switch (operation) {
							case 0:
								// uuencode needs a header name. When output goes to a file and no
								// name was set, the output file name is used; with no file, a
								// missing name fails with code 7.
								if (this.settings.F && fileName.Length == 0) {
									fileName = settings.j;
								}
								else if (!this.settings.F && fileName.Length == 0) {
									throw new MimeCodecException(7, "No FileName is provided.");
								}
								EncodeUUStream();
								break;
							case 1:
								EncodeBase64StreamLines();
								break;
							case 2:
								EncodeXXStream();
								break;
							case 3:
								EncodeQuotedPrintable();
								break;
							case 4:
								DecodeIso2022Jp();
								break;
							case 6:
								ComputeHash("MD5");
								break;
							case 7:
								ComputeHash("SHA1");
								break;
							case 15:
								ComputeHash("SHA-256");
								break;
							case 5:
								EncodeYEncStream();
								break;
							case 8:
								EncodeHexStream();
								break;
							case 9:
								EncodeHtml();
								break;
							case 10:
								ComputeHmacDigest();
								break;
							case 11:
								EncodeCharset();
								break;
							case 12:
								DecodeModifiedUTF7(null);
								break;
							case 13:
								EncodeBase32Stream();
								break;
							case 14:
								EncodeBase64Stream();
								break;
						}

						if (outputStream is RollingFileWriter) {
							this.settings.W = ((RollingFileWriter)outputStream).GetFileIndex();
						}

						if (outputStream is ContextState) {
							this.settings.O = ((ContextState)outputStream).O();
						}
						break;
				}
			}
			catch (IOException af) {
				// IOExceptions from any codec are wrapped in MimeCodecException; other exceptions
				// pass through unchanged.
				throw new MimeCodecException(af);
			}
			finally {
				// This runs on success and on failure, so streams Execute built are always closed
				// and the busy state and file flag are always cleared.
				CloseStreams();
				ReadTimeout = 0;
				this.settings.F = false;
			}
		}

		/// <summary>
		/// Turns the drop in inputStream.j() since the run started into a percentage and reports
		/// every step multiple passed since the last call. For example, with step 10, baseline 1000
		/// and a current value of 650: (350 × 100) / 1000 = 35, so 10, 20 and 30 are reported and
		/// WriteTimeout becomes 4.
		/// </summary>
		private void UpdateProgress() {
			if (!handleProgress || settings.S == 0 || totalAvailable == 0) {
				return;
			}
			try {
				int ac = ((totalAvailable - inputStream.j()) * 100) / totalAvailable;
				// A loop rather than a single report, so a large jump still emits every
				// intermediate step.
				while (ac >= settings.S * WriteTimeout) {
					ReportProgress(settings.S * WriteTimeout);
					WriteTimeout++;
				}
			}
			catch (IOException) {
				throw new MimeCodecException(5, "Cannot read from input stream.");
			}
		}

		/// <summary>
		/// Fills the static tables shared by all instances. Every call writes the same values, so
		/// repeated calls from ResetDefaults only rewrite them.
		/// </summary>
		internal void InitTables() {
			// Encoding Table
			int ac;
			base64Chars[(ac = 0)] = 'A';
			base64Chars[(++ac)] = 'B';
			base64Chars[(++ac)] = 'C';
			base64Chars[(++ac)] = 'D';
			base64Chars[(++ac)] = 'E';
			base64Chars[(++ac)] = 'F';
			base64Chars[(++ac)] = 'G';
			base64Chars[(++ac)] = 'H';
			base64Chars[(++ac)] = 'I';
			base64Chars[(++ac)] = 'J';
			base64Chars[(++ac)] = 'K';
			base64Chars[(++ac)] = 'L';
			base64Chars[(++ac)] = 'M';
			base64Chars[(++ac)] = 'N';
			base64Chars[(++ac)] = 'O';
			base64Chars[(++ac)] = 'P';
			base64Chars[(++ac)] = 'Q';
			base64Chars[(++ac)] = 'R';
			base64Chars[(++ac)] = 'S';
			base64Chars[(++ac)] = 'T';
			base64Chars[(++ac)] = 'U';
			base64Chars[(++ac)] = 'V';
			base64Chars[(++ac)] = 'W';
			base64Chars[(++ac)] = 'X';
			base64Chars[(++ac)] = 'Y';
			base64Chars[(++ac)] = 'Z';
			base64Chars[(++ac)] = 'a';
			base64Chars[(++ac)] = 'b';
			base64Chars[(++ac)] = 'c';
			base64Chars[(++ac)] = 'd';
			base64Chars[(++ac)] = 'e';
			base64Chars[(++ac)] = 'f';
			base64Chars[(++ac)] = 'g';
			base64Chars[(++ac)] = 'h';
			base64Chars[(++ac)] = 'i';
			base64Chars[(++ac)] = 'j';
			base64Chars[(++ac)] = 'k';
			base64Chars[(++ac)] = 'l';
			base64Chars[(++ac)] = 'm';
			base64Chars[(++ac)] = 'n';
			base64Chars[(++ac)] = 'o';
			base64Chars[(++ac)] = 'p';
			base64Chars[(++ac)] = 'q';
			base64Chars[(++ac)] = 'r';
			base64Chars[(++ac)] = 's';
			base64Chars[(++ac)] = 't';
			base64Chars[(++ac)] = 'u';
			base64Chars[(++ac)] = 'v';
			base64Chars[(++ac)] = 'w';
			base64Chars[(++ac)] = 'x';
			base64Chars[(++ac)] = 'y';
			base64Chars[(++ac)] = 'z';
			base64Chars[(++ac)] = '0';
			base64Chars[(++ac)] = '1';
			base64Chars[(++ac)] = '2';
			base64Chars[(++ac)] = '3';
			base64Chars[(++ac)] = '4';
			base64Chars[(++ac)] = '5';
			base64Chars[(++ac)] = '6';
			base64Chars[(++ac)] = '7';
			base64Chars[(++ac)] = '8';
			base64Chars[(++ac)] = '9';
			base64Chars[(++ac)] = '+';
			base64Chars[(++ac)] = '/';

			// Decoding Table
			ac = 0;
			// Decoding table, assigned in order from ASCII code 0 upward.
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = 62;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = 63;
			base64Lookup[ac++] = 52;
			base64Lookup[ac++] = 53;
			base64Lookup[ac++] = 54;
			base64Lookup[ac++] = 55;
			base64Lookup[ac++] = 56;
			base64Lookup[ac++] = 57;
			base64Lookup[ac++] = 58;
			base64Lookup[ac++] = 59;
			base64Lookup[ac++] = 60;
			base64Lookup[ac++] = 61;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = 99;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = 0;
			base64Lookup[ac++] = 1;
			base64Lookup[ac++] = 2;
			base64Lookup[ac++] = 3;
			base64Lookup[ac++] = 4;
			base64Lookup[ac++] = 5;
			base64Lookup[ac++] = 6;
			base64Lookup[ac++] = 7;
			base64Lookup[ac++] = 8;
			base64Lookup[ac++] = 9;
			base64Lookup[ac++] = 10;
			base64Lookup[ac++] = 11;
			base64Lookup[ac++] = 12;
			base64Lookup[ac++] = 13;
			base64Lookup[ac++] = 14;
			base64Lookup[ac++] = 15;
			base64Lookup[ac++] = 16;
			base64Lookup[ac++] = 17;
			base64Lookup[ac++] = 18;
			base64Lookup[ac++] = 19;
			base64Lookup[ac++] = 20;
			base64Lookup[ac++] = 21;
			base64Lookup[ac++] = 22;
			base64Lookup[ac++] = 23;
			base64Lookup[ac++] = 24;
			base64Lookup[ac++] = 25;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = -1;
			base64Lookup[ac++] = 26;
			base64Lookup[ac++] = 27;
			base64Lookup[ac++] = 28;
			base64Lookup[ac++] = 29;
			base64Lookup[ac++] = 30;
			base64Lookup[ac++] = 31;
			base64Lookup[ac++] = 32;
			base64Lookup[ac++] = 33;
			base64Lookup[ac++] = 34;
			base64Lookup[ac++] = 35;
			base64Lookup[ac++] = 36;
			base64Lookup[ac++] = 37;
			base64Lookup[ac++] = 38;
			base64Lookup[ac++] = 39;
			base64Lookup[ac++] = 40;
			base64Lookup[ac++] = 41;
			base64Lookup[ac++] = 42;
			base64Lookup[ac++] = 43;
			base64Lookup[ac++] = 44;
			base64Lookup[ac++] = 45;
			base64Lookup[ac++] = 46;
			base64Lookup[ac++] = 47;
			base64Lookup[ac++] = 48;
			base64Lookup[ac++] = 49;
			base64Lookup[ac++] = 50;
			base64Lookup[ac++] = 51;

			// Base32 and Extended Hex Encoding Table
			ac = 0;
			// The first 32 entries are the standard Base32 alphabet and the next 32 the
			// extended-hex alphabet.
			base32Chars[ac++] = 'A';
			base32Chars[ac++] = 'B';
			base32Chars[ac++] = 'C';
			base32Chars[ac++] = 'D';
			base32Chars[ac++] = 'E';
			base32Chars[ac++] = 'F';
			base32Chars[ac++] = 'G';
			base32Chars[ac++] = 'H';
			base32Chars[ac++] = 'I';
			base32Chars[ac++] = 'J';
			base32Chars[ac++] = 'K';
			base32Chars[ac++] = 'L';
			base32Chars[ac++] = 'M';
			base32Chars[ac++] = 'N';
			base32Chars[ac++] = 'O';
			base32Chars[ac++] = 'P';
			base32Chars[ac++] = 'Q';
			base32Chars[ac++] = 'R';
			base32Chars[ac++] = 'S';
			base32Chars[ac++] = 'T';
			base32Chars[ac++] = 'U';
			base32Chars[ac++] = 'V';
			base32Chars[ac++] = 'W';
			base32Chars[ac++] = 'X';
			base32Chars[ac++] = 'Y';
			base32Chars[ac++] = 'Z';
			base32Chars[ac++] = '2';
			base32Chars[ac++] = '3';
			base32Chars[ac++] = '4';
			base32Chars[ac++] = '5';
			base32Chars[ac++] = '6';
			base32Chars[ac++] = '7';
			base32Chars[ac++] = '0';
			base32Chars[ac++] = '1';
			base32Chars[ac++] = '2';
			base32Chars[ac++] = '3';
			base32Chars[ac++] = '4';
			base32Chars[ac++] = '5';
			base32Chars[ac++] = '6';
			base32Chars[ac++] = '7';
			base32Chars[ac++] = '8';
			base32Chars[ac++] = '9';
			base32Chars[ac++] = 'A';
			base32Chars[ac++] = 'B';
			base32Chars[ac++] = 'C';
			base32Chars[ac++] = 'D';
			base32Chars[ac++] = 'E';
			base32Chars[ac++] = 'F';
			base32Chars[ac++] = 'G';
			base32Chars[ac++] = 'H';
			base32Chars[ac++] = 'I';
			base32Chars[ac++] = 'J';
			base32Chars[ac++] = 'K';
			base32Chars[ac++] = 'L';
			base32Chars[ac++] = 'M';
			base32Chars[ac++] = 'N';
			base32Chars[ac++] = 'O';
			base32Chars[ac++] = 'P';
			base32Chars[ac++] = 'Q';
			base32Chars[ac++] = 'R';
			base32Chars[ac++] = 'S';
			base32Chars[ac++] = 'T';
			base32Chars[ac++] = 'U';
			base32Chars[ac++] = 'V';

			// Base32 and Extended Hex Decoding Table
			ac = 0;
			// Lookup for Base32 decoding. The lower half serves the standard alphabet, and the
			// upper half, read at code + 128, serves the extended-hex one.
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = 26;
			base32Lookup[ac++] = 27;
			base32Lookup[ac++] = 28;
			base32Lookup[ac++] = 29;
			base32Lookup[ac++] = 30;
			base32Lookup[ac++] = 31;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = 99;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = 0;
			base32Lookup[ac++] = 1;
			base32Lookup[ac++] = 2;
			base32Lookup[ac++] = 3;
			base32Lookup[ac++] = 4;
			base32Lookup[ac++] = 5;
			base32Lookup[ac++] = 6;
			base32Lookup[ac++] = 7;
			base32Lookup[ac++] = 8;
			base32Lookup[ac++] = 9;
			base32Lookup[ac++] = 10;
			base32Lookup[ac++] = 11;
			base32Lookup[ac++] = 12;
			base32Lookup[ac++] = 13;
			base32Lookup[ac++] = 14;
			base32Lookup[ac++] = 15;
			base32Lookup[ac++] = 16;
			base32Lookup[ac++] = 17;
			base32Lookup[ac++] = 18;
			base32Lookup[ac++] = 19;
			base32Lookup[ac++] = 20;
			base32Lookup[ac++] = 21;
			base32Lookup[ac++] = 22;
			base32Lookup[ac++] = 23;
			base32Lookup[ac++] = 24;
			base32Lookup[ac++] = 25;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = 0;
			base32Lookup[ac++] = 1;
			base32Lookup[ac++] = 2;
			base32Lookup[ac++] = 3;
			base32Lookup[ac++] = 4;
			base32Lookup[ac++] = 5;
			base32Lookup[ac++] = 6;
			base32Lookup[ac++] = 7;
			base32Lookup[ac++] = 8;
			base32Lookup[ac++] = 9;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = 99;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = 10;
			base32Lookup[ac++] = 11;
			base32Lookup[ac++] = 12;
			base32Lookup[ac++] = 13;
			base32Lookup[ac++] = 14;
			base32Lookup[ac++] = 15;
			base32Lookup[ac++] = 16;
			base32Lookup[ac++] = 17;
			base32Lookup[ac++] = 18;
			base32Lookup[ac++] = 19;
			base32Lookup[ac++] = 20;
			base32Lookup[ac++] = 21;
			base32Lookup[ac++] = 22;
			base32Lookup[ac++] = 23;
			base32Lookup[ac++] = 24;
			base32Lookup[ac++] = 25;
			base32Lookup[ac++] = 26;
			base32Lookup[ac++] = 27;
			base32Lookup[ac++] = 28;
			base32Lookup[ac++] = 29;
			base32Lookup[ac++] = 30;
			base32Lookup[ac++] = 31;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
			base32Lookup[ac++] = -1;
		}

		public bool GetBase64LineBreak() {
			return this.settings.K;
		}

		public void SetBase64LineBreak(bool ac) {
			this.settings.K = ac;
		}

		/// <summary>
		/// Operation 14 uses the URL-safe alphabet with '-' and '_'. The URL-safe flag also
		/// suppresses '=' padding and line breaks, even when the line-break setting is on.
		/// </summary>
		internal void EncodeBase64Stream() {
			EncodeBase64Core(inputStream, outputStream, this.settings.K, false, true);
		}

		/// <summary>
		/// Operation 1: standard alphabet with '=' padding, and line breaks when GetBase64LineBreak
		/// is true.
		/// </summary>
		internal void EncodeBase64StreamLines() {
			EncodeBase64Core(inputStream, outputStream, this.settings.K, true, false);
		}

		/// <summary>
		/// With ad set, values 62 and 63 map to '-' and '_' instead of the standard characters.
		/// </summary>
		private static char EncodeBase64Char(int ac, bool ad) {
			if (ad) {
				if (ac == 62) {
					return '-';
				}
				if (ac == 63) {
					return '_';
				}
			}
			return base64Chars[ac];
		}

		/// <summary>
		/// Reads up to 3 bytes at a time and writes 4, 3 or 2 characters for a 3-, 2- or 1-byte
		/// group. aj adds '=' padding, af enables line breaks, and an selects the URL-safe alphabet
		/// and overrides both. Progress is updated only when the streams are the instance's working
		/// streams, so the nested use from FlushUtf7Run does not report. A -1 read ends the method.
		/// </summary>
		private void EncodeBase64Core(OutputStream ac, OutputStream ad, bool af, bool aj, bool an) {
			Object ap = new byte[3];
			int @as;
			int at = 0;
			while (true) {
				@as = ac.j((byte[])ap);
				if (ac == inputStream && ad == outputStream) {
					this.UpdateProgress();
				}
				switch (@as) {
					case -1:
						return;
					case 1:
						ad.u(EncodeBase64Char((((byte[])ap)[0] >> 2) & 63, an));
						ad.u(EncodeBase64Char(((((byte[])ap)[0] << 4) & 48) + 0, an));
						if (aj && !an) {
							ad.u('=');
							ad.u('=');
						}
						break;
					// Example for "Ma" (0x4D 0x61): 0x4D >> 2 = 19 gives 'T'; (0x4D << 4 & 48) +
					// (0x61 >> 4) = 16 + 6 = 22 gives 'W'; (0x61 << 2) & 60 = 4 gives 'E'; one '='
					// follows, so the output is "TWE=".
					case 2:
						ad.u(EncodeBase64Char(((byte[])ap)[0] >> 2 & 63, an));
						ad.u(EncodeBase64Char(((((byte[])ap)[0] << 4) & 48) + ((((byte[])ap)[1] >> 4) & 15), an));
						ad.u(EncodeBase64Char(((((byte[])ap)[1] << 2) & 60) + 0, an));
						if (aj && !an) {
							ad.u('=');
						}
						break;
					case 3:
						ad.u(EncodeBase64Char((((byte[])ap)[0] >> 2) & 63, an));
						ad.u(EncodeBase64Char(((((byte[])ap)[0] << 4) & 48) + ((((byte[])ap)[1] >> 4) & 15), an));
						ad.u(EncodeBase64Char(((((byte[])ap)[1] << 2) & 60) + ((((byte[])ap)[2] >> 6) & 3), an));
						ad.u(EncodeBase64Char(((byte[])ap)[2] & 63, an));
						break;
				}
				// The per-line count grows by 4 per group, so 76 gives 19 groups per line. The
				// break is EmptyByteArrays.W followed by EmptyByteArrays.bch.
				if (af && !an) {
					at += 4;
					if (at == base64LineLength) {
						ad.u(EmptyByteArrays.W);
						ad.u(EmptyByteArrays.bch);
						at = 0;
					}
				}
			}
		}

		/// <summary>
		/// Operation 14, action 1: also accepts '-' and '_' and decodes a final group that has no
		/// padding.
		/// </summary>
		internal void DecodeBase64Stream() {
			DecodeBase64Core(inputStream, outputStream, true);
		}

		internal void DecodeBase64StreamLines() {
			DecodeBase64Core(inputStream, outputStream, false);
		}

		/// <summary>
		/// Gathers four 6-bit values per group from a block buffer refilled from ac, then writes 3,
		/// 2 or 1 bytes depending on how many trailing slots hold 99. In URL-safe mode (af) a short
		/// final group is filled with 99 so it still decodes. Otherwise, input ending mid-group
		/// returns without output for that group.
		/// </summary>
		private void DecodeBase64Core(OutputStream ac, OutputStream ad, bool af) {
			Object aj = new sbyte[4];
			Object an = new byte[EmptyByteArrays.m];
			int ap;
			int at = 0;
			int av = 0;

			while (true) {
				int aw = 0;
				while (aw < 4) {
					if (at >= av) {
						at = 0;
						av = ac.j((byte[])an);
					}
					if (ac == inputStream && ad == outputStream) {
						this.UpdateProgress();
					}
					if (av <= 0) {
						// Example: "TWE" in URL-safe mode gets one 99 slot and decodes to the 2
						// bytes 0x4D 0x61.
						if (af && aw > 0) {
							while (aw < 4) {
								((sbyte[])aj)[aw++] = 99;
							}
							break;
						}
						return;
					}
					int ax = ((byte[])an)[at++];
					// A '=' maps to 99 and is stored like a value. A byte of 128 or more fails the
					// length test and is treated like any other non-alphabet byte.
					if (ax < base64LookupLength && base64Lookup[ax] >= 0)
						((sbyte[])aj)[aw++] = base64Lookup[ax];
					else if (af && (ax == '-' || ax == '_'))
						((sbyte[])aj)[aw++] = (ax == '-' ? (sbyte)62 : (sbyte)63);
					else if (requireBase64Chars && ax != 13 && ax != 10 && ax != ' ' && ax != '\t')
						throw new MimeCodecException(InvalidCharCode, "Invalid character in base64 data.");
				}
				// Three real values and no 99 give 3 bytes; a 99 in slot 3 gives 2; 99 in slots 2
				// and 3 gives 1.
				ap = (((sbyte[])aj)[3] != 99 ? 3 : (((sbyte[])aj)[2] != 99 ? 2 : 1));

				switch (ap) {
					case 1:
						ad.u((((sbyte[])aj)[0] << 2 | (((sbyte[])aj)[1] >> 4)) & 255);
						break;
					case 2:
						ad.u((((sbyte[])aj)[0] << 2 | (((sbyte[])aj)[1] >> 4)) & 255);
						ad.u(((((sbyte[])aj)[1] << 4) | (((sbyte[])aj)[2] >> 2)) & 255);
						break;
					case 3:
						ad.u(((((sbyte[])aj)[0] << 2 | (((sbyte[])aj)[1] >> 4))) & 255);
						ad.u(((((sbyte[])aj)[1] << 4) | (((sbyte[])aj)[2] >> 2)) & 255);
						ad.u(((((sbyte[])aj)[2] << 6) | ((byte)((sbyte[])aj)[3])) & 255);
						break;
				}
				if (av < 0)
					break;
			}
		}

		/// <summary>
		/// Operation 13 reads up to 5 bytes and writes 8 characters: 2, 4, 5, 7 or 8 data
		/// characters for 1–5 bytes, with '=' filling the rest. For example, one byte 0x66 gives
		/// 0x66 &gt;&gt; 3 = 12 ('M') and (0x66 &lt;&lt; 2) &amp; 28 = 24 ('Y'), so the output is
		/// "MY======".
		/// </summary>
		internal void EncodeBase32Stream() {//Base32 codec
			Object ac = new byte[5];
			int ad = 0;
			int af = (GetUseExtendedHexBase32() ? 32 : 0);
			while (true) {
				ad = inputStream.j((byte[])ac);
				UpdateProgress();
				switch (ad) {
					case -1:
						break;
					case 1:
						outputStream.u(base32Chars[((((byte[])ac)[0] >> 3) & 31) + af]);
						outputStream.u(base32Chars[((((byte[])ac)[0] << 2) & 28) + af]);
						outputStream.u('=');
						outputStream.u('=');
						outputStream.u('=');
						outputStream.u('=');
						outputStream.u('=');
						outputStream.u('=');
						break;
					case 2:
						outputStream.u(base32Chars[((((byte[])ac)[0] >> 3) & 31) + af]);
						outputStream.u(base32Chars[(((((byte[])ac)[0] << 2) & 28) + ((((byte[])ac)[1] >> 6) & 3)) + af]);
						outputStream.u(base32Chars[((((byte[])ac)[1] >> 1) & 31) + af]);
						outputStream.u(base32Chars[((((byte[])ac)[1] << 4) & 16) + af]);
						outputStream.u('=');
						outputStream.u('=');
						outputStream.u('=');
						outputStream.u('=');
						break;
					case 3:
						outputStream.u(base32Chars[((((byte[])ac)[0] >> 3) & 31) + af]);
						outputStream.u(base32Chars[(((((byte[])ac)[0] << 2) & 28) + ((((byte[])ac)[1] >> 6) & 3)) + af]);
						outputStream.u(base32Chars[((((byte[])ac)[1] >> 1) & 31) + af]);
						outputStream.u(base32Chars[((((byte[])ac)[1] << 4) & 16) + ((((byte[])ac)[2] >> 4) & 15) + af]);
						outputStream.u(base32Chars[((((byte[])ac)[2] << 1) & 30) + af]);
						outputStream.u('=');
						outputStream.u('=');
						outputStream.u('=');
						break;
					case 4:
						outputStream.u(base32Chars[((((byte[])ac)[0] >> 3) & 31) + af]);
						outputStream.u(base32Chars[(((((byte[])ac)[0] << 2) & 28) + ((((byte[])ac)[1] >> 6) & 3)) + af]);
						outputStream.u(base32Chars[((((byte[])ac)[1] >> 1) & 31) + af]);
						outputStream.u(base32Chars[((((byte[])ac)[1] << 4) & 16) + ((((byte[])ac)[2] >> 4) & 15) + af]);
						outputStream.u(base32Chars[((((byte[])ac)[2] << 1) & 30) + ((((byte[])ac)[3] >> 7) & 1) + af]);
						outputStream.u(base32Chars[((((byte[])ac)[3] >> 2) & 31) + af]);
						outputStream.u(base32Chars[((((byte[])ac)[3] << 3) & 24) + af]);
						outputStream.u('=');
						break;
					case 5:
						outputStream.u(base32Chars[((((byte[])ac)[0] >> 3) & 31) + af]);
						outputStream.u(base32Chars[(((((byte[])ac)[0] << 2) & 28) + ((((byte[])ac)[1] >> 6) & 3)) + af]);
						outputStream.u(base32Chars[((((byte[])ac)[1] >> 1) & 31) + af]);
						outputStream.u(base32Chars[((((byte[])ac)[1] << 4) & 16) + ((((byte[])ac)[2] >> 4) & 15) + af]);
						outputStream.u(base32Chars[((((byte[])ac)[2] << 1) & 30) + ((((byte[])ac)[3] >> 7) & 1) + af]);
						outputStream.u(base32Chars[((((byte[])ac)[3] >> 2) & 31) + af]);
						outputStream.u(base32Chars[((((byte[])ac)[3] << 3) & 24) + ((((byte[])ac)[4] >> 5) & 7) + af]);
						outputStream.u(base32Chars[(((byte[])ac)[4] & 31) + af]);
						break;
				}
				if (ad < 0) {
					break;
				}
			}
		}

		/// <summary>
		/// Collects 8 values per group. Codes of 128 or more, and codes whose lookup is negative,
		/// are skipped silently. Trailing 99 slots are counted off, and 8, 7, 5, 4 or 2 real values
		/// give 5, 4, 3, 2 or 1 bytes. Input must be whole padded groups, because running out of
		/// input returns at once and a partial group writes nothing.
		/// </summary>
		internal void DecodeBase32Stream() {
			Object ac = new sbyte[8];
			int ad = GetUseExtendedHexBase32() ? 128 : 0;
			int af, aj;
			Object an = new byte[EmptyByteArrays.m];
			int ap = 0;
			int @as = 0;

			while (true) {
				int at = 0;
				while (at < 8) {
					if (ap >= @as) {
						ap = 0;
						@as = inputStream.j((byte[])an);
					}
					this.UpdateProgress();

					if (@as <= 0) {
						return;
					}
					af = ((byte[])an)[ap++];

					// ad is 0 or 128, selecting the standard or extended-hex half of the lookup.
					if (af < base32LookupLength / 2 && base32Lookup[af + ad] >= 0) {
						((sbyte[])ac)[at++] = base32Lookup[ad + af];
					}
				}

				aj = 8;
				while ((((sbyte[])ac)[aj - 1]) == 99) {
					aj--;
				}

				switch (aj) {
					case 2:
						outputStream.u(((((sbyte[])ac)[0] << 3) | (((sbyte[])ac)[1] >> 2)) & 255);
						break;
					case 4:
						outputStream.u(((((sbyte[])ac)[0] << 3) | (((sbyte[])ac)[1] >> 2)) & 255);
						outputStream.u(((((sbyte[])ac)[1] << 6) | (((sbyte[])ac)[2] << 1) | (((sbyte[])ac)[3] >> 4)) & 255);
						break;
					case 5:
						outputStream.u(((((sbyte[])ac)[0] << 3) | (((sbyte[])ac)[1] >> 2)) & 255);
						outputStream.u(((((sbyte[])ac)[1] << 6) | (((sbyte[])ac)[2] << 1) | (((sbyte[])ac)[3] >> 4)) & 255);
						outputStream.u(((((sbyte[])ac)[3] << 4) | (((sbyte[])ac)[4] >> 1)) & 255);
						break;
					case 7:
						outputStream.u(((((sbyte[])ac)[0] << 3) | (((sbyte[])ac)[1] >> 2)) & 255);
						outputStream.u(((((sbyte[])ac)[1] << 6) | (((sbyte[])ac)[2] << 1) | (((sbyte[])ac)[3] >> 4)) & 255);
						outputStream.u(((((sbyte[])ac)[3] << 4) | (((sbyte[])ac)[4] >> 1)) & 255);
						outputStream.u(((((sbyte[])ac)[4] << 7) | (((sbyte[])ac)[5] << 2) | (((sbyte[])ac)[6] >> 3)) & 255);
						break;
					case 8:
						outputStream.u(((((sbyte[])ac)[0] << 3) | (((sbyte[])ac)[1] >> 2)) & 255);
						outputStream.u(((((sbyte[])ac)[1] << 6) | (((sbyte[])ac)[2] << 1) | (((sbyte[])ac)[3] >> 4)) & 255);
						outputStream.u(((((sbyte[])ac)[3] << 4) | (((sbyte[])ac)[4] >> 1)) & 255);
						outputStream.u(((((sbyte[])ac)[4] << 7) | (((sbyte[])ac)[5] << 2) | (((sbyte[])ac)[6] >> 3)) & 255);
						outputStream.u(((((sbyte[])ac)[6] << 5) | ((byte)((sbyte[])ac)[7])) & 255);
						break;
				}
			}
		}

		public String GetUrlUnreservedChars() {
			return settings.l;
		}

		public void SetUrlUnreservedChars(String ac) {
			this.settings.l = ac;
		}

		/// <summary>
		/// Codes outside 32–127 are ignored, matching the table's index range.
		/// </summary>
		internal void SetSafeChar(char ac, bool ad) {
			if (ac >= 32 && ac < 128)
				safeCharTable[ac - 32] = ad;
		}

		/// <summary>
		/// Replaces the table reference. EncodeQuotedPrintable indexes it by code − 32 for codes
		/// 32–127, so the array needs 96 entries.
		/// </summary>
		internal void SetSafeChars(bool[] ac) {
			safeCharTable = ac;
		}

		/// <summary>
		/// Operation 3, action 2: percent-encoding. A new table filled from safeCharTable via
		/// Clock.c receives the URL unreserved characters, so adding them never alters
		/// safeCharTable itself. Safe bytes pass through. Every other byte, including all bytes of
		/// 128 or more, becomes '%' plus two hex digits; for example, a space not marked safe
		/// becomes "%20".
		/// </summary>
		internal void EncodeQuotedPrintable() {
			object ac = new bool[safeCharTable.Length];
			Clock.c(safeCharTable, 0, ac as bool[], 0, ((bool[])ac).Length);
			int ad = 0;
			while (ad < this.settings.l.Length) {
				char af = this.settings.l[ad];

				if (af >= 32 && af < 128) {
					((bool[])ac)[af - 32] = true;
				}

				ad++;
			}
			char[] aj = IsLoggedIn ? upperHexDigits : lowerHexDigits;
			Object an = new byte[4096];

			Object ap = new byte[3];
			((byte[])ap)[0] = (byte)'%';
			int @as;
			// Reads 4096-byte blocks and updates progress once per block.
			while ((@as = inputStream.n((byte[])an, 0, ((byte[])an).Length)) > 0) {
				ad = 0;
				while (ad < @as) {
					byte at = ((byte[])an)[ad];
					if (at >= 32 && at < 128 && ((bool[])ac)[at - 32]) {
						outputStream.u(at);
					}
					else {
						((byte[])ap)[1] = (byte)aj[at >> 4 & 15];
						((byte[])ap)[2] = (byte)aj[at & 15];
						outputStream.Write((byte[])ap, 0, 3);
					}

					ad++;
				}

				UpdateProgress();
			}
		}

		/// <summary>
		/// Operation 3, action 1 reads all input, then turns "%XX" into byte XX and '+' into a
		/// space. For example, "a%2Fb+c" becomes "a/b c".
		/// </summary>
		internal void DecodeQuotedPrintable() {
			ByteBuffer6 ac = new ByteBuffer6();
			object ad = new byte[1000];
			int af;
			while ((af = inputStream.j((byte[])ad)) != -1) {
				UpdateProgress();
				ac.AppendRange((byte[])ad, 0, af);
			}
			object aj = PemEncodingHelper.DecodeAsciiText(ac.ToArray());

			int an;
			for (int @as = 0; @as < ((string)aj).Length; @as++) {
				char at = ((string)aj)[@as];
				an = at;
				if (at == '%') {
					try {
						// A '%' without two parseable hex digits after it, including one near the
						// end where Substring throws, lands in the catch and is written as-is.
						an = int.Parse(((string)aj).Substring(@as + 1, 2), NumberStyles.HexNumber);
						@as += 2;
					}
					catch (Exception) {
					}
				}
				else if (at == '+') {
					an = ' ';
				}

				outputStream.u(an);
			}
		}

		/// <summary>
		/// Operation 4, action 2 reads everything, decodes it with the default encoding, and writes
		/// it re-encoded as ISO-2022-JP.
		/// </summary>
		internal void DecodeIso2022Jp() {
			ByteBuffer6 ac = new ByteBuffer6();
			object ad = new byte[1000];

			int af;
			while ((af = inputStream.j((byte[])ad)) != -1) {
				UpdateProgress();
				ac.AppendRange((byte[])ad, 0, af);
			}

			outputStream.u(PemEncodingHelper.EncodeWithCharset(PemEncodingHelper.DecodeDefault(ac.ToArray()), "ISO-2022-JP"));
		}

		/// <summary>
		/// Operation 4, action 1 decodes the whole input as ISO-2022-JP through the strict helper
		/// and writes it in the default encoding.
		/// </summary>
		internal void DecodeIso2022JpText() {
			ByteBuffer6 ac = new ByteBuffer6();
			Object ad = new byte[1000];

			int af;
			while ((af = inputStream.j((byte[])ad)) != -1) {
				UpdateProgress();
				ac.AppendRange((byte[])ad, 0, af);
			}

			outputStream.u(PemEncodingHelper.EncodeDefault(PemEncodingHelper.DecodeWithCharsetStrict(ac.ToArray(), "ISO-2022-JP")));
		}

		/// <summary>
		/// Operation 0, action 2 writes "begin &lt;HostName&gt; &lt;fileName&gt;", then one line
		/// per block of up to 45 bytes. Each line has a length character (count + 32, so 45 gives
		/// 'M'), four characters per 3 bytes where a 6-bit value v is written as v + 32 or '`' for
		/// 0, and CR LF. A "`" line and "end" close the output.
		/// </summary>
		internal void EncodeUUStream() {
			outputStream.u(PemEncodingHelper.EncodeDefault("begin " + this.HostName + " " + fileName + "\r\n"));
			int ac;
			while ((ac = inputStream.n(lineBuffer, 0, 45)) != -1) {
				UpdateProgress();
				// Zeroing the two bytes after the block makes a final 1- or 2-byte group read
				// zeros instead of leftover data.
				lineBuffer[ac + 0] = 0;
				lineBuffer[ac + 1] = 0;
				outputBuffer[0] = (byte)(ac + 32);
				lineIndex = 0;
				outputCount = 1;

				while (lineIndex < ac) {
					int ad = lineBuffer[lineIndex] >> 2;
					outputBuffer[outputCount++] = (byte)(ad == 0 ? '`' : ad + 32);
					ad = ((lineBuffer[lineIndex] & 3) << 4) | ((lineBuffer[lineIndex + 1] & 0xff) >> 4);
					outputBuffer[outputCount++] = (byte)(ad == 0 ? '`' : ad + 32);
					ad = ((lineBuffer[lineIndex + 1] & 15) << 2) | ((lineBuffer[lineIndex + 2] & 0xff) >> 6);
					outputBuffer[outputCount++] = (byte)(ad == 0 ? '`' : ad + 32);
					ad = lineBuffer[lineIndex + 2] & 63;
					outputBuffer[outputCount++] = (byte)(ad == 0 ? '`' : ad + 32);
					lineIndex += 3;
				}

				outputBuffer[outputCount++] = (byte)'\r';
				outputBuffer[outputCount++] = LineFeedCode;
				outputStream.Write(outputBuffer, 0, outputCount);
			}

			// The "`" line is a zero-length line that ends the body before "end".
			outputStream.u(PemEncodingHelper.EncodeDefault("`\r\nend\r\n"));
		}

		/// <summary>
		/// Operation 0, action 1 starts from the first body line that ReadMultiline left at the
		/// front of lineBuffer. Each line's first character minus 32 gives its byte count, and four
		/// characters decode to 3 bytes with '`' as 0. For example, "#86)C" has count 3 and values
		/// 24, 22, 9, 35, which give 97, 98, 99 ("abc"). Any exception becomes a protocol error.
		/// </summary>
		internal void DecodeUUStream() {
			int @as = 32767;
			bool at = false;
			try {
				while (lineBuffer[0] != '`') {
					int ac = lineBuffer[0] - 32;
					// The first line's length is remembered. A later, shorter line marks the last
					// data line, so the next end of input stops decoding.
					if (ac < @as) {
						if (@as == 32767)
							@as = ac;
						else
							at = true;
					}
					lineIndex = 1;
					outputCount = 0;

					while (outputCount < ac) {
						int ad = lineBuffer[lineIndex++];
						ad = ad == 96 ? 0 : (ad - 32);

						int af = lineBuffer[lineIndex++];
						af = af == 96 ? 0 : (af - 32);
						outputBuffer[outputCount++] = (byte)((ad << 2) + (af >> 4));

						int aj = lineBuffer[lineIndex++];
						aj = aj == 96 ? 0 : (aj - 32);
						outputBuffer[outputCount++] = (byte)((af << 4) + (aj >> 2));

						int an = lineBuffer[lineIndex++];
						an = an == 96 ? 0 : (an - 32);
						outputBuffer[outputCount++] = (byte)((aj << 6) + an);
					}
					outputStream.Write(outputBuffer, 0, ac);

					// Skips either line ending, LF or CR LF, so lineIndex points at the next line.
					if (lineBuffer[lineIndex] == LineFeedCode) {
						lineIndex++;
					}
					else if (lineBuffer[lineIndex] == '\r' && lineBuffer[lineIndex + 1] == LineFeedCode) {
						lineIndex += 2;
					}

					// Clock.c receives the unread tail starting at lineIndex; the read below then
					// fills the last lineIndex bytes of the 63-byte window.
					if (lineIndex < 63) {
						Clock.c(lineBuffer, lineIndex, lineBuffer, 0, 63 - lineIndex);
					}

					int av = inputStream.n(lineBuffer, 63 - lineIndex, lineIndex);
					UpdateProgress();

					// The first time input runs out, one more pass is allowed because the window
					// may still hold whole lines. The second time, or after a short line was seen,
					// the loop ends.
					if (av <= 0) {
						if (at) {
							break;
						}
						else {
							at = true;
						}
					}
				}
			}
			catch (Exception) {
				throw new MimeCodecException(1, "Protocol error.");
			}
		}

		/// <summary>
		/// Bytes EncodeXXStream writes literally: tab and 32–126 except 61 ('='), which always
		/// becomes an escape because the decoder reads '=' as an escape start.
		/// </summary>
		static private bool IsPrintableQp(int ac) {
			return (ac >= 32 && ac <= 60) || (ac >= 62 && ac <= 126) || (ac == 9);
		}

		/// <summary>
		/// Ends the current output line and switches outputBuffer to the other buffer in `buffers`,
		/// carrying over any text that did not fit.
		/// </summary>
		private void FlushQpLine() {
			int ac = 75;
			bufferSwitch = 1 - bufferSwitch;
			Object ad = buffers[bufferSwitch];

			// Over 76 characters: the line is cut at the first '=' found from index 73 on, so no
			// "=XX" is split, or at 75 when there is none. The tail from the cut goes to the spare
			// buffer via Clock.c, and an '=' at the cut marks a soft break.
			if (outputCount > 76) {
				int af;
				for (af = 73; af < outputCount - 2; af++) {
					if (outputBuffer[af] == '=') {
						ac = af;
						break;
					}
				}

				// outputCount now counts the carried tail, which begins the next line.
				outputCount -= ac;

				Clock.c(outputBuffer, ac, ad as byte[], 0, outputCount);
				outputBuffer[ac++] = (byte)'=';
			}
			else if (outputCount > 0) {
				ac = outputCount;
				outputCount = 0;

				// A space or tab at the end of a hard line is rewritten as "=20" or "=09", so no
				// line ends in whitespace.
				byte aj = outputBuffer[ac - 1];
				if (aj == ' ' || aj == '\t') {
					outputBuffer[ac - 1] = (byte)'=';
					outputBuffer[ac++] = (byte)upperHexDigits[(aj >> 4) & 15];
					outputBuffer[ac++] = (byte)upperHexDigits[aj & 15];
				}
			}
			else {
				ac = 0;
			}

			outputBuffer[ac++] = (byte)'\r';
			outputBuffer[ac++] = LineFeedCode;
			outputStream.Write(outputBuffer, 0, ac);
			// The spare buffer, already holding the carried tail, becomes the buffer being filled.
			outputBuffer = ad as byte[];
		}

		/// <summary>
		/// Operation 2, action 2 copies bytes accepted by IsPrintableQp and writes all others as
		/// '=' plus two uppercase hex digits; for example, "a=b" becomes "a=3Db". A CR LF pair ends
		/// a line through FlushQpLine, a lone CR or LF is escaped, lines over 76 characters get
		/// soft breaks, and the last line is written without CR LF.
		/// </summary>
		internal void EncodeXXStream() {
			int ac = inputStream.u();
			int ad = LineFeedCode;
			outputCount = 0;

			while (ac != -1) {
				if (ac == 13) {
					if ((ad = inputStream.u()) == LineFeedCode) {
						UpdateProgress();
						FlushQpLine();
						ac = inputStream.u();
						UpdateProgress();
						continue;
					}
				}

				if (IsPrintableQp(ac)) {
					outputBuffer[outputCount++] = (byte)ac;
				}
				else {
					outputBuffer[outputCount++] = (byte)'=';
					outputBuffer[outputCount++] = (byte)upperHexDigits[(ac >> 4) & 15];
					outputBuffer[outputCount++] = (byte)upperHexDigits[ac & 15];
				}

				if (outputCount > 76) {
					FlushQpLine();
				}

				// ad holds the byte peeked after a CR. If it was not LF, it becomes the next byte
				// processed instead of being lost.
				if (ad == LineFeedCode) {
					ac = inputStream.u();
				}
				else {
					ac = ad;
				}

				UpdateProgress();
				ad = LineFeedCode;
			}

			if (outputCount > 0) {
				outputStream.Write(outputBuffer, 0, outputCount);
			}
		}

		/// <summary>
		/// Strict mode: any malformed escape is a protocol error.
		/// </summary>
		internal void DecodeXXStream() {
			DecodeBinHexBody(false);
		}

		/// <summary>
		/// Reverses EncodeXXStream: "=XX" in either hex case becomes one byte, '=' followed by CR
		/// LF is a soft break and is dropped, and other bytes pass through. With ac false, a
		/// malformed escape is a protocol error; with ac true, the raw characters are written
		/// instead.
		/// </summary>
		internal void DecodeBinHexBody(bool ac) {
			int ad;
			Object af = new byte[2];
			while ((ad = inputStream.u()) != -1) {
				UpdateProgress();
				if (ad != '=') {
					outputStream.u(ad);
					continue;
				}

				int aj = 0;
				if ((aj = inputStream.u()) == -1) {
					break;
				}

				UpdateProgress();

				// "==" followed by CR LF is an escape whose '=' was followed by a soft break. The
				// character after the CR LF becomes the escape's first hex digit.
				if (aj == '=') {
					int an = inputStream.j((byte[])af);
					UpdateProgress();
					try {
						if (an != 2) {
							throw new MimeCodecException(1, "Protocol error.");
						}

						if (((byte[])af)[0] == '\r' && ((byte[])af)[1] == LineFeedCode) {
							if ((aj = inputStream.u()) == -1) {
								throw new MimeCodecException(1, "Protocol error.");
							}
							UpdateProgress();
						}
						else {
							throw new MimeCodecException(1, "Protocol error.");
						}
					}
					catch (MimeCodecException ap) {
						// Only protocol errors (code 1) are tolerated. The bytes read for this
						// escape are written literally and decoding continues.
						if (ac && ap.GetErrorCode() == 1) {
							outputStream.u(ad);
							outputStream.u(aj);
							outputStream.Write((byte[])af, 0, an);
							continue;
						}
						else {
							throw ap;
						}
					}
				}

				((byte[])af)[0] = (byte)aj;
				if ((aj = inputStream.u()) == -1) {
					throw new MimeCodecException(1, "Protocol error.");
				}

				((byte[])af)[1] = (byte)aj;
				UpdateProgress();

				// '=' followed by CR LF is a soft line break and produces no output.
				if (((byte[])af)[0] == '\r' && ((byte[])af)[1] == LineFeedCode) {
					continue;
				}
				else if (((((byte[])af)[0] >= '0' && ((byte[])af)[0] <= '9') || (((byte[])af)[0] >= 'A' && ((byte[])af)[0] <= 'F') || (((byte[])af)[0] >= 'a' && ((byte[])af)[0] <= 'f'))
					&& ((((byte[])af)[1] >= '0' && ((byte[])af)[1] <= '9') || (((byte[])af)[1] >= 'A' && ((byte[])af)[1] <= 'F') || (((byte[])af)[1] >= 'a' && ((byte[])af)[1] <= 'f'))) {
					// Hex digit value: above '`' subtract 87, above '@' subtract 55, otherwise
					// subtract '0'. For example, "3D" gives 3 << 4 | 13 = 0x3D.
					int at = (byte)((((((byte[])af)[0] > '`' ? ((byte[])af)[0] - 87 : (((byte[])af)[0] > '@' ? ((byte[])af)[0] - 55 : ((byte[])af)[0] - '0'))) << 4) & 240);
					at |= (byte)((((byte[])af)[1] > '`' ? ((byte[])af)[1] - 87 : (((byte[])af)[1] > '@' ? ((byte[])af)[1] - 55 : ((byte[])af)[1] - '0')) & 15);

					outputStream.u(at);
				}
				else if (ac) {
					// Tolerant mode keeps an invalid escape as '=' plus its two characters.
					outputStream.u(PemEncodingHelper.EncodeAsciiOrLatin("="));
					outputStream.u((byte[])af);
				}
				else {
					throw new MimeCodecException(1, "Protocol error.");
				}
			}
		}

		/// <summary>
		/// Operations 6, 7 and 15 digest the whole input with the named algorithm. When encodeHash
		/// is set, the result is written as hex text (EncodeBase64Bytes emits two hex digits per
		/// byte, in the case chosen by IsLoggedIn), so a 16-byte MD5 digest becomes 32 characters;
		/// otherwise the raw digest is written.
		/// </summary>
		internal void ComputeHash(string ac) {
			try {
				Object ad = ThisQuarterRange.CreateHashAlgorithm(ac, '\u0311', '\u036E');
				Object af = WhoisQuery.ComputeDigest<HashAlgorithm, Stream>(ad as HashAlgorithm, inputStream.o, '\u0114', 293);
				if (encodeHash)
					outputStream.u(EncodeBase64Bytes((byte[])af, IsLoggedIn));
				else
					outputStream.u(af as byte[]);
			}
			catch (Exception aj) {
				throw new MimeCodecException(aj);
			}
		}

		/// <summary>
		/// IsLoggedIn selects uppercase hex digits for percent, hex, digest and yEnc CRC output.
		/// </summary>
		public void SetMimeMode(bool ac) {
			IsLoggedIn = ac;
		}

		/// <summary>
		/// Operation 8, action 2 encodes 4096 input bytes at a time into an 8192-byte buffer, so
		/// EncodeHexRange never clamps and each block writes exactly twice its length.
		/// </summary>
		private void EncodeHexStream() {
			try {
				Object ac = new byte[4096];
				Object ad = new byte[((byte[])(ac)).Length * 2];

				int af;
				while ((af = inputStream.n((byte[])ac, 0, ((byte[])ac).Length)) > 0) {
					UpdateProgress();
					af = EncodeHexRange((byte[])ac, 0, (byte[])ad, 0, af, IsLoggedIn);
					outputStream.Write((byte[])ad, 0, af);
				}
			}
			catch (Exception aj) {
				throw new MimeCodecException(aj);
			}
		}

		/// <summary>
		/// Returns hex text via EncodeHexRange, two digits per byte, in upper case when ad is true.
		/// For example, { 0xAB, 0x01 } with ad true gives "AB01".
		/// </summary>
		public static byte[] EncodeBase64Bytes(byte[] ac, bool ad) {
			return EncodeBase64Range(ac, 0, ac.Length, ad);
		}

		/// <summary>
		/// A count that runs past the end of the array is clamped to what remains, and the result
		/// is exactly twice the clamped count.
		/// </summary>
		public static byte[] EncodeBase64Range(byte[] ac, int ad, int af, bool aj) {
			if (ad + af > ac.Length)
				af = ac.Length - ad;
			Object an = new byte[af * 2];
			EncodeHexRange(ac, ad, an as byte[], 0, af, aj);

			return (an as byte[]);
		}

		/// <summary>
		/// Writes two hex digits per source byte, high nibble first, into af starting at aj. The
		/// count is clamped first to the source and then to the room left in af, and the return
		/// value is the number of characters written.
		/// </summary>
		public static int EncodeHexRange(byte[] ac, int ad, byte[] af, int aj, int an, bool ap) {
			if (ad + an > ac.Length)
				an = ac.Length - ad;
			if (aj + an * 2 > af.Length)
				an = (af.Length - aj) / 2;
			char[] @as = ap ? upperHexDigits : lowerHexDigits;
			int at = ad + an;
			while (ad < at) {
				byte av = ac[ad];

				af[aj++] = (byte)(@as[(av >> 4) & 15]);
				af[aj++] = (byte)(@as[av & 15]);
				ad++;
			}
			return an * 2;
		}

		/// <summary>
		/// Operation 8, action 1, with progress reported through this instance.
		/// </summary>
		private void DecodeHexInput() {
			DecodeHexStream(inputStream, outputStream, this);
		}

		public static byte[] DecodeHexBytes(byte[] ac) {
			return DecodeHexRange(ac, 0, ac.Length);
		}

		/// <summary>
		/// Hex-decodes a byte range into a new array through DecodeHexStream. A null codec argument
		/// skips progress updates.
		/// </summary>
		public static byte[] DecodeHexRange(byte[] ac, int ad, int af) {
			OutputStream aj = new ContextState();
			OutputStream an = new ByteArrayStream(ac, ad, af);

			try {
				DecodeHexStream(an as ByteArrayStream, aj as ContextState, null);

				return ((ContextState)aj).O();
			}
			finally {
				try {
					(aj as ContextState).Close();
				}
				catch (IOException) {
					// ignore
				}
			}
		}

		//Reads a byte array from a Hex string.
		public static void DecodeHexStream(OutputStream ac, OutputStream ad, TextCodec2 af) {
			// Reads up to 4096 hex characters per call and writes half as many bytes. Each read
			// must return an even count, because a pair is never carried to the next read; an odd
			// count throws. Every failure is rethrown wrapped in MimeCodecException.
			try {
				int aj = 0;
				Object an = new byte[4096];
				Object ap = new byte[((byte[])(an)).Length / 2];

				while ((aj = ac.j(an as byte[])) > 0) {
					if (aj % 2 != 0) {
						throw new MimeCodecException(1, "Invalid HEX-encoded data.");
					}

					if (af != null) {
						af.UpdateProgress();
					}

					int @as = HexToBytes((byte[])an, 0, ap as byte[], 0, aj);

					ad.Write((byte[])ap, 0, @as);
				}
			}
			catch (Exception at) {
				throw new MimeCodecException(at);
			}
		}

		/// <summary>
		/// Combines character pairs into bytes using the same digit ranges as DecodeBinHexBody. For
		/// example, "7f" gives (7 &lt;&lt; 4) | 15 = 0x7F. Returns the number of bytes written,
		/// which is an / 2.
		/// </summary>
		private static int HexToBytes(byte[] ac, int ad, byte[] af, int aj, int an) {
			int ap = 0;
			int @as = 0;
			for (int at = 0; at < an; at += 2) {
				@as = ac[ad + at];
				af[aj + ap] = (byte)(((@as - (@as > '`' ? 87 : @as > '@' ? 55 : 48)) << 4) & 240);
				@as = ac[ad + at + 1];
				af[aj + ap] |= (byte)((@as - (@as > '`' ? 87 : @as > '@' ? 55 : 48)) & 15);
				ap++;
			}
			return ap;
		}

		/// <summary>
		/// Decodes the two characters at ad into one byte; for example, "4a" gives 0x4A.
		/// </summary>
		public static byte ParseHexByte(byte[] ac, int ad) {
			Object af = new byte[1];
			HexToBytes(ac, ad, af as byte[], 0, 2);
			return ((byte[])af)[0];
		}

		/// <summary>
		/// Operation 9, action 1 reads all input as ASCII and replaces references. "&amp;#n;" takes
		/// a decimal n; lt, gt, apos, quot and amp match ignoring case; any other "&amp;name;" is
		/// kept as written. For example, "a&amp;lt;b&amp;#65;" becomes "a&lt;bA".
		/// </summary>
		private void DecodeHtml() {
			ByteBuffer6 ac = new ByteBuffer6();
			Object ad = new byte[1000];
			int af;
			while ((af = inputStream.j((byte[])ad)) != -1) {
				UpdateProgress();
				ac.AppendRange((byte[])ad, 0, af);
			}
			Object aj = PemEncodingHelper.DecodeAsciiText(ac.ToArray());
			Object an = new TextBuilder();
			Object ap = new TextBuilder();
			bool @as = false;

			for (int at = 0; at < ((string)aj).Length; at++) {
				char av = ((string)aj)[at];

				if (@as) {
					if (av == ';') {
						Object aw = (ap as TextBuilder).ToString();

						if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>((string)aw, "#", 885, 861)) {
							int ax = int.Parse(((String)aw).Substring(1));

							(an as TextBuilder).Append(CodePointText(ax));
						}
						else if (ByteConverter.EqualsOrdinalIgnoreCase((string)aw, "lt")) {
							(an as TextBuilder).Append('<');
						}
						else if (ByteConverter.EqualsOrdinalIgnoreCase((string)aw, "gt")) {
							(an as TextBuilder).Append('>');
						}
						else if (ByteConverter.EqualsOrdinalIgnoreCase((string)aw, "apos")) {
							(an as TextBuilder).Append('\'');
						}
						else if (ByteConverter.EqualsOrdinalIgnoreCase((string)aw, "quot")) {
							(an as TextBuilder).Append('"');
						}
						else if (ByteConverter.EqualsOrdinalIgnoreCase((string)aw, "amp")) {
							(an as TextBuilder).Append('&');
						}
						else {
							(an as TextBuilder).Append('&');
							(an as TextBuilder).Append((string)aw);
							(an as TextBuilder).Append(';');
						}

						@as = false;
						(ap as TextBuilder).SetLength(0);
					}
					else if (av == '&') {
						(an as TextBuilder).Append('&');
						(an as TextBuilder).Append((ap as TextBuilder).ToString());
						(ap as TextBuilder).SetLength(0);
					}
					else {
						(ap as TextBuilder).Append(av);
					}
				}
				else {
					// An '&' inside a pending reference writes the pending text literally and
					// starts a new reference. A reference still open at the end is written
					// literally as well.
					if (av == '&') {
						@as = true;
					}
					else {
						(an as TextBuilder).Append(av);
					}
				}
			}

			if (@as) {
				(an as TextBuilder).Append('&');
				(an as TextBuilder).Append((ap as TextBuilder).ToString());
			}

			outputStream.u(TextEncoder.x((an as TextBuilder).ToString()));
		}

		/// <summary>
		/// Operation 9, action 2 takes its text from TextEncoder.P; null ends without output.
		/// Characters above 127 become "&amp;#n;" with decimal n, so 'é' becomes "&amp;#233;".
		/// &lt;, &gt;, ', " and &amp; become named references, and everything else, including tab,
		/// CR and LF, passes through.
		/// </summary>
		private void EncodeHtml() {
			ByteBuffer6 ac = new ByteBuffer6();
			Object ad = new byte[1000];
			int af;
			while ((af = inputStream.j((byte[])ad)) != -1) {
				UpdateProgress();
				ac.AppendRange((byte[])ad, 0, af);
			}

			Object aj = TextEncoder.P(ac.ToArray());
			if ((aj as string) == null) {
				return;
			}

			Object an = new TextBuilder((aj as string).Length);

			for (int ap = 0; ap < (aj as string).Length; ap++) {
				char @as = (aj as string)[ap];

				if (@as > 127) {
					// Below 256, or as the last character, no surrogate pair can follow, so the
					// value is written directly. Otherwise a high/low pair goes through
					// ToCodePoint and is written as one reference.
					if (@as < 256 || ap >= ((aj as string).Length) - 1) {
						(an as TextBuilder).Append("&#" + (int)@as + ";");
					}
					else {
						if (ap < ((aj as string).Length) - 1) {
							char at = (aj as string)[ap + 1];

							if (char.IsSurrogatePair(@as, at)) {
								(an as TextBuilder).Append("&#" + ToCodePoint(@as, at) + ";");
								ap++;
							}
							else {
								(an as TextBuilder).Append("&#" + (int)@as + ";");
							}
						}
					}
				}
				else if (@as == '\t' || @as == '\n' || @as == '\r') {
					(an as TextBuilder).Append(@as);
				}
				else {
					switch (@as) {
						case '<':
							(an as TextBuilder).Append("&lt;");
							break;
						case '>':
							(an as TextBuilder).Append("&gt;");
							break;
						case '\'':
							(an as TextBuilder).Append("&apos;");
							break;
						case '"':
							(an as TextBuilder).Append("&quot;");
							break;
						case '&':
							(an as TextBuilder).Append("&amp;");
							break;
						case '=':
							(an as TextBuilder).Append('=');
							break;
						default:
							(an as TextBuilder).Append(@as);
							break;
					}
				}
			}

			outputStream.u(PemEncodingHelper.EncodeDefault((an as TextBuilder).ToString()));
		}

		private static int ToCodePoint(char ac, char ad) {
			return ResultSetBase.MixBytes(ac, ad, 645, 755);
		}

		private static String CodePointText(int ac) {
			return DataEntryForm.CodePointToString(ac, 530, 612);
		}

		/// <summary>
		/// Operation 11, action 1 converts each 2048-byte block from the encoding SelectEncoding
		/// returns to the default encoding.
		/// </summary>
		private void DecodeCharset() {
			Object ac = new byte[2048];
			int ad;

			while ((ad = inputStream.n((byte[])ac, 0, ((byte[])ac).Length)) > 0) {
				UpdateProgress();
				Object af = System.Text.Encoding.Convert(CryptoHelper2.SelectEncoding('\u00C0', '\u00B9'), PemEncodingHelper.GetDefaultEncoding(), (byte[])ac, 0, ad);

				outputStream.Write((byte[])(af), 0, ((byte[])(af)).Length);
			}
		}

		/// <summary>
		/// Operation 11, action 2 performs the reverse conversion, from the default encoding to the
		/// one SelectEncoding returns, block by block.
		/// </summary>
		private void EncodeCharset() {
			Object ac = new byte[2048];
			int ad;

			while ((ad = inputStream.n((byte[])ac, 0, ((byte[])ac).Length)) > 0) {
				UpdateProgress();
				Object af = System.Text.Encoding.Convert(PemEncodingHelper.GetDefaultEncoding(), CryptoHelper2.SelectEncoding('\u024B', '\u0232'), (byte[])ac, 0, ad);

				outputStream.Write((byte[])(af), 0, ((byte[])(af)).Length);
			}
		}

		/// <summary>
		/// Operation 12, action 1, or a direct string call, decodes UTF-7. The shift character is
		/// '+', or '&amp;' when UseModifiedUTF7 is on, and '-' closes a run. Bytes are masked to 7
		/// bits. With ac null it reads inputStream and writes outputStream; with a string it works
		/// on that string and returns the result instead.
		/// </summary>
		internal string EncodeModifiedUTF7(string ac) {
			Object ad = new byte[2];
			((byte[])ad)[0] = (byte)'+';
			((byte[])ad)[1] = (byte)'-';

			if (IsAuthenticated) {
				((byte[])ad)[0] = (byte)'&';
			}

			Object af = new TextBuilder();
			Object aj = new ByteBuffer6();
			bool ap = false;
			Object @as = new ContextState();
			OutputStream at = inputStream;
			bool av = true;

			if (ac != null) {
				av = false;
				at = new ByteArrayStream(PemEncodingHelper.EncodeDefault(ac));
			}

			while (true) {
				if (av) {
					UpdateProgress();
				}

				int an = at.u();

				if (an < 0) {
					break;
				}

				byte aw = (byte)(an & 127);

				// The shift character opens a Base64 run, and the run buffer is cleared for it.
				if (!ap && aw == ((byte[])ad)[0]) {
					ap = true;
					(aj as ByteBuffer6).Clear();
					continue;
				}
				else if (ap && aw == ((byte[])ad)[1]) {
					ap = false;

					// An empty run ("+-" or "&-") stands for the shift character itself.
					if ((aj as ByteBuffer6).GetLength() == 0) {
						if (av) {
							outputStream.u((int)(((byte[])ad)[0]));
						}
						else {
							(af as TextBuilder).Append((char)(((byte[])ad)[0] & 255));
						}
					}
					else {
						// The run is padded to whole 4-character groups so DecodeBase64Core sees
						// complete groups, and the bytes are read as UTF-16 big-endian. For
						// example, "+AGE-" becomes "AGE=", then 0x00 0x61, then 'a'.
						while ((aj as ByteBuffer6).GetLength() % 4 != 0) {
							(aj as ByteBuffer6).AppendInt('=');
						}

						Object ax = new ByteArrayStream((aj as ByteBuffer6).ToArray());
						(@as as ContextState).i();

						this.DecodeBase64Core(ax as ByteArrayStream, @as as ContextState, false);
						Object az = (@as as ContextState).O();
						Object bc = new TextBuilder();

						for (int bd = 0; bd < ((byte[])az).Length; bd += 2) {
							(bc as TextBuilder).Append((char)(((((byte[])az)[bd] & 255) << 8) | (((byte[])az)[bd + 1] & 255)));
						}

						if (av) {
							outputStream.u(PemEncodingHelper.EncodeDefault((bc as TextBuilder).ToString()));
						}
						else {
							(af as TextBuilder).Append((bc as TextBuilder).ToString());
						}
					}
				}
				else {
					if (!ap) {
						if (av) {
							outputStream.u(aw);
						}
						else {
							(af as TextBuilder).Append((char)(aw & 255));
						}
					}
					else {
						// In modified mode, ',' stands for '/' in the Base64 alphabet.
						if (IsAuthenticated && aw == ',') {
							aw = (byte)'/';
						}

						(aj as ByteBuffer6).AppendInt(aw);
					}
				}
			}

			return (af as TextBuilder).ToString();
		}

		/// <summary>
		/// Operation 12, action 2, or a direct string call, encodes text as UTF-7. Characters that
		/// cannot be written directly collect as UTF-16 big-endian bytes in aw. Before any direct
		/// character, FlushUtf7Run emits that run as shift character, unpadded Base64 and '-'. The
		/// shift character itself is written as "+-" or "&amp;-".
		/// </summary>
		internal string DecodeModifiedUTF7(string ac) {
			Object ad = new ByteBuffer6();
			Object af = new ByteBuffer6();
			Object aj;
			bool an;

			if (ac != null) {
				aj = ac;
				an = false;
			}
			else {
				Object ap = new byte[1000];
				int @as;
				while ((@as = inputStream.j((byte[])ap)) != -1) {
					UpdateProgress();

					((ByteBuffer6)ad).AppendRange(ap as byte[], 0, @as);
				}

				// Decodes the whole input at once. A null result returns af's text without writing
				// anything.
				aj = TextEncoder.P(((ByteBuffer6)ad).ToArray());
				an = true;
			}

			if ((aj as string) == null) {
				return (af as ByteBuffer6).ToText();
			}

			Object at = new byte[2];
			((byte[])at)[0] = (byte)'+';
			((byte[])at)[1] = (byte)'-';

			if (IsAuthenticated) {
				((byte[])at)[0] = (byte)'&';
			}

			Object av = new byte[2];
			Object aw = new ByteBuffer6();

			for (int ax = 0; ax < (aj as string).Length; ax++) {
				((byte[])av)[0] = (byte)((aj as string)[ax] >> 8);
				((byte[])av)[1] = (byte)((aj as string)[ax] & 255);

				// A non-zero high byte means the character is above 255, so it always goes into
				// the run.
				if (((byte[])av)[0] != 0) {
					(aw as ByteBuffer6).AppendBytes(av as byte[]);
				}
				else if (((byte[])av)[1] == ((byte[])at)[0]) {
					if (an) {
						outputStream.u(FlushUtf7Run(aw as ByteBuffer6, at as byte[]));
						outputStream.u((byte[])at);
					}
					else {
						(af as ByteBuffer6).AppendBytes(FlushUtf7Run(aw as ByteBuffer6, at as byte[]));
						(af as ByteBuffer6).AppendBytes(at as byte[]);
					}
				}
				else if (IsAuthenticated) {
					// Modified mode writes every printable ASCII character directly and puts only
					// other characters into the run.
					if (((byte[])av)[1] >= 32 && ((byte[])av)[1] <= 126) {
						if (an) {
							outputStream.u(FlushUtf7Run(aw as ByteBuffer6, at as byte[]));
							outputStream.u((int)(((byte[])av)[1]));
						}
						else {
							(af as ByteBuffer6).AppendBytes(FlushUtf7Run(aw as ByteBuffer6, at as byte[]));
							(af as ByteBuffer6).AppendInt((int)((byte)(((byte[])av)[1] & 255)));
						}
					}
					else {
						(aw as ByteBuffer6).AppendBytes(av as byte[]);
					}
				}
				else if ((((byte[])av)[1] >= 39 && ((byte[])av)[1] <= 41) || (((byte[])av)[1] >= 44 && ((byte[])av)[1] <= 58) || ((byte[])av)[1] == 63 || (((byte[])av)[1] >= 65 && ((byte[])av)[1] <= 90) || (((byte[])av)[1] >= 97 && ((byte[])av)[1] <= 122)) {
					// Standard mode's direct set: apostrophe and parentheses (39–41), comma
					// through colon (44–58), '?', A–Z and a–z. Whitespace is handled in the next
					// branch.
					if (an) {
						outputStream.u(FlushUtf7Run(aw as ByteBuffer6, at as byte[]));
						outputStream.u((int)(((byte[])av)[1]));
					}
					else {
						(af as ByteBuffer6).AppendBytes(FlushUtf7Run(aw as ByteBuffer6, at as byte[]));
						(af as ByteBuffer6).AppendInt((int)((byte)(((byte[])av)[1] & 255)));
					}
				}
				else if (((byte[])av)[1] == ' ' || ((byte[])av)[1] == '\t' || ((byte[])av)[1] == '\r' || ((byte[])av)[1] == '\n') {
					if (an) {
						outputStream.u(FlushUtf7Run(aw as ByteBuffer6, at as byte[]));
						outputStream.u((int)(((byte[])av)[1]));
					}
					else {
						(af as ByteBuffer6).AppendBytes(FlushUtf7Run(aw as ByteBuffer6, at as byte[]));
						(af as ByteBuffer6).AppendInt((int)((byte)(((byte[])av)[1] & 255)));
					}
				}
				else {
					(aw as ByteBuffer6).AppendBytes(av as byte[]);
				}
			}

			if (an) {
				outputStream.u(FlushUtf7Run(aw as ByteBuffer6, at as byte[]));
			}
			else {
				(af as ByteBuffer6).AppendBytes(FlushUtf7Run(aw as ByteBuffer6, at as byte[]));
			}

			return (af as ByteBuffer6).ToText();
		}

		/// <summary>
		/// Returns the pending run as shift character, then Base64 without padding or line breaks,
		/// then '-', and clears the run. For example, 'é' is bytes 0x00 0xE9, which encode to
		/// "AOk", giving "+AOk-".
		/// </summary>
		private byte[] FlushUtf7Run(ByteBuffer6 ac, byte[] ad) {
			OutputStream af;
			Object aj, an;
			int ap;

			if (ac == null || ac.GetLength() <= 0) {
				return EmptyByteArrays.bcg;
			}

			af = new ByteArrayStream(ac.ToArray());
			aj = new ContextState();
			((ContextState)aj).u(((int)ad[0]));

			EncodeBase64Core(af as ByteArrayStream, aj as ContextState, false, false, false);

			((ContextState)aj).u(((int)ad[1]));
			an = (aj as ContextState).O();
			// Modified mode replaces '/' with ',' throughout, after Base64 encoding.
			if (IsAuthenticated) {
				for (ap = 0; ap < ((byte[])an).Length; ap++) {
					if (((byte[])an)[ap] == '/')
						((byte[])an)[ap] = (byte)',';
				}
			}

			ac.Clear();

			return (an as byte[]);
		}

		/// <summary>
		/// Operation 10 splits the algorithm spec at '-'. SHA1, MD5 and RIPEMD160 take their name
		/// from the first part, while "SHA" needs a size part of 224, 256, 384 or 512. The HMAC of
		/// the whole input is written, truncated when a bit count follows the name.
		/// </summary>
		private void ComputeHmacDigest() {
			try {
				Object ac = null;
				Object ad = PemEncodingHelper.SplitWithOptions(hmacAlgorithm, "-", true);
				int af = 1;

				if (PemEncodingHelper.EqualsIgnoreCase("SHA1", ((string[])ad)[0])) {
					ac = new HmacSha12(hmacKey);
				}
				else if (PemEncodingHelper.EqualsIgnoreCase("MD5", ((string[])ad)[0])) {
					ac = new HmacMd54(hmacKey);
				}
				else if (PemEncodingHelper.EqualsIgnoreCase("RIPEMD160", ((string[])ad)[0])) {
					ac = new HmacRipemd160(hmacKey);
				}
				else if (PemEncodingHelper.EqualsIgnoreCase("SHA", ((string[])ad)[0]) && ((string[])ad).Length == 2) {
					// The SHA-2 branch requires exactly two parts, so af marks the position of a
					// truncation suffix that this branch never has.
					af = 2;
					if (PemEncodingHelper.EqualsIgnoreCase("224", ((string[])ad)[1])) {
						ac = new HmacSha2242(hmacKey);
					}
					else if (PemEncodingHelper.EqualsIgnoreCase("256", ((string[])ad)[1])) {
						ac = new HmacSha2562(hmacKey);
					}
					else if (PemEncodingHelper.EqualsIgnoreCase("384", ((string[])ad)[1])) {
						ac = new HmacSha3842(hmacKey);
					}
					else if (PemEncodingHelper.EqualsIgnoreCase("512", ((string[])ad)[1])) {
						ac = new HmacSha5122(hmacKey);
					}
				}

				if (ac == null) {
					throw new MimeCodecException(ErrorCodeBase, "HMAC algorithm \"" + ((string[])ad)[0] + "\" is not supported.");
				}

				Object an = WhoisQuery.ComputeDigest<HashAlgorithm, Stream>((HashAlgorithm)ac, (Stream)(object)inputStream, ':', 11);

				int ap = (an as byte[]).Length;

				// Truncation example: "SHA1-96" splits into "SHA1" and "96", and a 20-byte digest
				// is cut to 96 / 8 = 12 bytes. A larger request never lengthens the output.
				if (((string[])ad).Length > af) {
					ap = Math.Min(ap, int.Parse(((string[])ad)[af]) / 8);
				}

				outputStream.Write((byte[])an, 0, ap);
			}
			catch (Exception aj) {
				// Every failure, including an unsupported name, is rethrown with code 19 and the
				// inner exception's text.
				throw new MimeCodecException(ErrorCodeBase, MimeCodecException.GetExceptionText(aj));
			}
		}

		/// <summary>
		/// Builds "=ybegin [part=N] line=L size=S [name=F]". The part field is omitted when ac is
		/// 0, and the name field when the name is empty.
		/// </summary>
		private String BuildYBeginLine(int ac, int ad, long af, String aj) {
			Object an = new TextBuilder("=ybegin");
			Object ap;

			if (ac > 0) {
				(an as TextBuilder).Append(" part=" + ac);
			}

			(an as TextBuilder).Append(" line=" + ad);
			((TextBuilder)an).Append(" size=" + af);

			if (aj.Length > 0) {
				((TextBuilder)an).Append(" name=" + aj);
			}

			ap = ((TextBuilder)an).ToString();

			return (string)(ap);
		}

		/// <summary>
		/// crc32 is appended only when a checksum is kept. Its text comes from LongToTextFlag,
		/// which receives IsLoggedIn.
		/// </summary>
		private String BuildYEndLine(long ac, Crc32Algorithm ad) {
			Object af = "=yend size=" + ac;

			if (ad != null) {
				af = (string)af + " crc32=" + PemEncodingHelper.LongToTextFlag(ad.GetCurrentHash(), 4, IsLoggedIn);
			}

			return (String)(af);
		}

		/// <summary>
		/// Uses a 1-based inclusive range: offset 1000 and length 500 give "=ypart begin=1001
		/// end=1500".
		/// </summary>
		private String BuildYPartLine(long ac, long ad) {
			return "=ypart begin=" + (ac + 1) + " end=" + (ac + ad);
		}

		/// <summary>
		/// pcrc32 is the part's own checksum. The whole-input crc32 is added only when aj is given,
		/// which EncodeYEncStream does for the last part.
		/// </summary>
		private String BuildYPartEndLine(long ac, long ad, Crc32Algorithm af, Crc32Algorithm aj) {
			Object @as = "=yend size=" + ad + " part=" + ac + " pcrc32=" + PemEncodingHelper.LongToTextFlag(af.GetCurrentHash(), 4, IsLoggedIn);

			if (aj != null) {
				@as = (string)@as + " crc32=" + PemEncodingHelper.LongToTextFlag(aj.GetCurrentHash(), 4, IsLoggedIn);
			}

			return (@as as String);
		}

		/// <summary>
		/// Encodes exactly ac bytes. Each byte is increased by 42, wrapping at 256, and NUL, LF, CR
		/// and '=' are written as '=' followed by the value plus 64; for example, 0xD6 + 42 wraps
		/// to 0 and is written as "=@". Both CRCs see the raw byte. Running out of input before ac
		/// bytes throws.
		/// </summary>
		private void EncodeYEncData(long ac, Crc32Algorithm ad, Crc32Algorithm af) {
			Object aj = new byte[this.PortNumber + 1];
			int an = 0;
			while (ac > 0) {
				int ap = inputStream.u();
				UpdateProgress();
				if (ap == -1) {
					throw new Exception();
				}

				if (ad != null) {
					ad.UpdateByte(ap);
				}

				if (af != null) {
					af.UpdateByte(ap);
				}

				byte @as = (byte)(ap + 42);

				if (@as == '\0' || @as == '\n' || @as == '\r' || @as == '=') {
					((byte[])aj)[an++] = (byte)'=';
					((byte[])aj)[an++] = (byte)(@as + 64);
				}
				else {
					((byte[])aj)[an++] = @as;
				}

				// A line is flushed once it reaches PortNumber characters. The buffer has one
				// extra slot because an escape pair can cross that limit by one, and
				// EmptyByteArrays.bci follows every flushed line.
				if (an >= this.PortNumber) {
					outputStream.Write(aj as byte[], 0, an);
					outputStream.u(EmptyByteArrays.bci);
					an = 0;
				}

				ac--;
			}
			if (an > 0) {
				outputStream.Write((byte[])aj, 0, an);
				outputStream.u(EmptyByteArrays.bci);
			}
		}

		/// <summary>
		/// Operation 5, action 2 takes inputStream.j() as the total size before reading. When that
		/// size exceeds a positive TotalBytes, output is split into parts of that size, each with
		/// begin, part and end lines. Otherwise a single begin line, the data and an end line are
		/// written.
		/// </summary>
		internal void EncodeYEncStream() {
			try {
				long ac = inputStream.j();
				Checksum ad = settings.R == 0 ? null : new Crc32Algorithm();

				if (ac > TotalBytes && TotalBytes > 0) {
					long af = 0;

					for (int aj = 1; af < ac; aj++) {
						Object an = new Crc32Algorithm();

						outputStream.u(TextEncoder.x(this.BuildYBeginLine(aj, this.PortNumber, ac, fileName) + "\r\n"));

						// The last part takes only what remains. For example, 2500 bytes at 1000
						// per part give parts of 1000, 1000 and 500, and only the third end line
						// carries the whole-input crc32.
						long ap = af + TotalBytes > ac ? ac - af : TotalBytes;

						outputStream.u(TextEncoder.x(this.BuildYPartLine(af, ap) + "\r\n"));

						EncodeYEncData(ap, (Crc32Algorithm)an, (Crc32Algorithm)ad);

						outputStream.u(TextEncoder.x(BuildYPartEndLine(aj, ap, (Crc32Algorithm)an, (af + ap == ac ? (Crc32Algorithm)ad : null)) + "\r\n"));

						af += ap;
					}
				}
				else {
					outputStream.u(TextEncoder.x(this.BuildYBeginLine(0, this.PortNumber, ac, fileName) + "\r\n"));
					EncodeYEncData(ac, null, (Crc32Algorithm)ad);
					outputStream.u(TextEncoder.x(this.BuildYEndLine(ac, (Crc32Algorithm)ad)));
				}
			}
			catch (Exception av) {
				throw new MimeCodecException(av);
			}
		}

		/// <summary>
		/// Throws a protocol error naming the marker when HasPrefix rejects line ac for prefix ad.
		/// </summary>
		private void RequireMarker(string ac, string ad) {
			if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(ac, ad, 665, 689)) {
				throw new MimeCodecException(1, "Protocol error. " + ad + " not found.");
			}
		}

		/// <summary>
		/// Finds key ad in line ac and parses the text after it, up to the next space, else tab,
		/// else line end, with ParseHexLongAlt. A missing key and an unparsable value are both
		/// protocol errors, and CRC mode 1 relies on the first to detect an absent crc32.
		/// </summary>
		private int ParseTrailerValue(string ac, string ad) {
			int af = ac.IndexOf(ad);
			int aj;
			if (af != -1) {
				try {
					aj = ac.IndexOf(" ", af + ad.Length);

					if (aj == -1) {
						aj = ac.IndexOf("\t", af + ad.Length);
					}

					if (aj == -1) {
						aj = ac.Length;
					}

					aj = (int)PemEncodingHelper.ParseHexLongAlt(ac.Substring(af + ad.Length, (aj) - (af + ad.Length)));
				}
				catch (Exception) {
					throw new MimeCodecException(1, "Protocol error. Trailer line contains" + " an invalid " + ad + " value.");
				}
			}
			else {
				throw new MimeCodecException(1, "Protocol error. Trailer line" + " does not contain a " + ad + " value.");
			}

			return aj;
		}

		/// <summary>
		/// Compares the parsed value with the checksum's current value as int. A mismatch is a
		/// protocol error.
		/// </summary>
		private void VerifyCrc(string ac, string ad, Crc32Algorithm af) {
			if (ParseTrailerValue(ac, ad) != (int)af.GetCurrentHash()) {
				throw new MimeCodecException(1, "Protocol error. Failed CRC32 verification.");
			}
		}

		/// <summary>
		/// Reverses EncodeYEncData for ad bytes of one line: '=' means the next byte minus 64, then
		/// 42 is subtracted, and the result goes to the output and to both checksums. For example,
		/// 'k' (107) gives 65.
		/// </summary>
		private void DecodeYEncLine(byte[] ac, int ad, Crc32Algorithm af, Crc32Algorithm aj) {
			int an = 0;
			while (true) {
				if (an >= ad)
					break;

				int ap;
				ap = (int)(ac[an] == 61 ? ac[++an] - 64u : ac[an]);
				try {
					ap -= 42;

					outputStream.u(ap);
					af.UpdateByte(ap);

					if (aj != null) {
						aj.UpdateByte(ap);
					}
				}
				catch (Exception az) {
					throw new MimeCodecException(az);
				}
				an++;
			}
		}

		/// <summary>
		/// Operation 5, action 1 splits input into lines at CR or LF, skipping empty ones. State 1
		/// expects "=ybegin " and reads the name, state 2 expects "=ypart " for multipart input,
		/// and state 3 decodes data lines until "=yend ". Each part's pcrc32 is checked against
		/// that part's checksum, which is then reset. The last "=yend" line, or an unterminated
		/// final line, is kept as the trailer for the whole-input check.
		/// </summary>
		internal void DecodeYEncStream() {
			int ac;

			int ad = 1;
			Object af = new byte[4096];

			int aj = 0;

			String an = null;
			String ap = "";

			Object @as = new Crc32Algorithm();
			// The whole-input checksum is kept only when the CRC mode is not 0.
			Object at = settings.R == 0 ? null : new Crc32Algorithm();

			while (true) {
				try {
					ac = inputStream.u();
					UpdateProgress();
				}
				catch (IOException av) {
					throw new MimeCodecException(av);
				}

				if (ac == -1) {
					if (aj > 0) {
						ap = PemEncodingHelper.DecodeAsciiRange(af as byte[], 0, aj);
					}
					break;
				}

				if (ac == '\r' || ac == '\n') {
					if (aj == 0) {
						continue;
					}

					an = PemEncodingHelper.DecodeAsciiRange(af as byte[], 0, aj);

					int aw;
					switch (ad) {
						case 1:
							RequireMarker(an, "=ybegin ");

							aw = an.IndexOf(" name=");

							// The name runs to the end of the line, so it may contain spaces.
							fileName = aw == -1 ? "" : an.Substring(aw + 6);

							// A begin line carrying " part=" must be followed by a "=ypart " line;
							// otherwise data follows directly.
							ad = (an.IndexOf(" part=") != -1) ? 2 : 3;
							break;
						case 2:
							RequireMarker(an, "=ypart ");
							ad = 3;
							break;
						case 3:
							if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(an, "=yend ", 542, 566)) {
								if (an.IndexOf(" part=") != -1) {
									VerifyCrc(an, " pcrc32=", @as as Crc32Algorithm);
								}
								@as = new Crc32Algorithm();
								ap = an;
								ad = 1;
							}
							else {
								this.DecodeYEncLine(af as byte[], aj, @as as Crc32Algorithm, at as Crc32Algorithm);
							}
							break;
					}
					aj = 0;
				}
				else {
					(af as byte[])[aj] = (byte)ac;
					++aj;
				}
			}

			// Mode 0 skips the final check. Mode 1 checks only when the trailer holds crc32, since
			// ParseTrailerValue throws otherwise. Mode 2, the default, always checks and fails
			// when crc32 is missing.
			switch (this.settings.R) {
				case 0:
					return;
				case 1:
					try {
						ParseTrailerValue(ap, " crc32=");
					}
					catch (Exception) {
						return;
					}
					break;
			}
			VerifyCrc(ap, " crc32=", at as Crc32Algorithm);
		}

		/// <summary>
		/// Passes the percentage to Transport.M when a transport was supplied at construction;
		/// otherwise the value is dropped.
		/// </summary>
		public void ReportProgress(int ac) {
			if (Transport != null) {
				Transport.M(ac);
			}
		}
	}
}
