/*
 * Converts data between raw bytes and a range of text encodings, digests and HMACs, with the
 * routine chosen by format and started through Process. Run claims the session, then picks an
 * input: a caller stream, a file path or the in-memory encodedData/decodedData. It picks an output
 * the same way: a caller stream, a file or an in-memory ExecBuffer. It then calls one encode or
 * decode routine, which reads the input field and writes the output field. The action field is a
 * busy flag, so only one Run proceeds at a time. Reset restores defaults and rebuilds the lookup
 * tables, and progress goes to an optional sink as percentages.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Security.Cryptography;

namespace Ciphers {
	internal sealed class Transcoder : ScriptSession {
		/// <summary>
		/// Format codes kept in format. Run switches on the bare numbers, so changing a value here
		/// does not move its case in Run.
		/// </summary>
		internal const int FormatUUEncode = 0;
		internal const int FormatBase64 = 1;
		internal const int FormatQuotedPrintable = 2;
		internal const int FormatUrl = 3;
		internal const int FormatJis = 4;
		internal const int FormatYEnc = 5;
		internal const int FormatMd5 = 6;
		internal const int FormatSha1 = 7;
		internal const int FormatHex = 8;
		public const int FormatHtml = 9;
		internal const int FormatHmac = 10;
		internal const int FormatCharset = 11;
		internal const int FormatUtf7 = 12;
		internal const int FormatBase32 = 13;
		internal const int FormatBase64Url = 14;
		internal const int FormatSha256 = 15;
		internal const int FormatReserved = 16;
		/// <summary>
		/// Values of action. Run claims the session by writing the requested value and always puts
		/// ActionNone back in its finally block.
		/// </summary>
		internal const int ActionNone = 0;
		internal const int ActionDecode = 1;
		internal const int ActionEncode = 2;
		/// <summary>
		/// Codes passed to CodecException: for example 9 when Run finds another action in progress,
		/// and 8 when an output file exists while overwrite is false.
		/// </summary>
		public const int ErrorProtocol = 1;
		public const int ErrorCreateFile = 3;
		public const int ErrorOpenFile = 4;
		public const int ErrorRead = 5;
		public const int ErrorWrite = 6;
		public const int ErrorNoFileName = 7;
		public const int ErrorFileExists = 8;
		public const int ErrorBusy = 9;
		public const int LineFeedCode = 10;
		public const int UnsupportedErrorCode = 19;
		public const int ProtocolErrorCode = 20;
		public const int InvalidCharErrorCode = 26;
		/// <summary>
		/// States of ReadHeaderLines: searching for "begin ", reading the mode up to a space, then
		/// reading the name up to the line end.
		/// </summary>
		private const int StageBegin = 1;
		private const int StageMode = 2;
		private const int StageName = 3;
		private const string HashMd5 = "MD5";
		private const string HashSha1 = "SHA1";
		private const string HashSha256 = "SHA-256";
		private const string HashShaPrefix = "SHA";
		private const string HashRipemd160 = "RIPEMD160";
		/// <summary>
		/// Values of retryLimit as DecodeMultipart and EncodeMultipart read it. CrcNone leaves out
		/// the whole-file CRC32, CrcLenient checks it only when the trailer carries one, and any
		/// other value always checks it.
		/// </summary>
		private const int CrcNone = 0;
		private const int CrcLenient = 1;
		private const int CrcStrict = 2;
		/// <summary>
		/// States of DecodeMultipart: expecting a =ybegin line, a =ypart line, or data lines up to
		/// =yend.
		/// </summary>
		private const int YencBegin = 1;
		private const int YencPart = 2;
		private const int YencData = 3;
		/// <summary>
		/// Written under the syncRoot lock in Run and read by IsIdle and GetAction.
		/// </summary>
		private int action;
		/// <summary>
		/// Run sets these at its start and CloseStreams clears them, so they are null between runs.
		/// </summary>
		internal StreamWrapper input;
		internal StreamWrapper output;
		/// <summary>
		/// When false, CreateOutputFile refuses an existing file; the value is also handed to
		/// SplitFileWriter.
		/// </summary>
		private bool overwrite;
		protected internal int format;
		private string fileName;
		/// <summary>
		/// Decode input when no caller stream or file path is set, and the result of an encode
		/// whose output went to an ExecBuffer.
		/// </summary>
		private byte[] encodedData;
		/// <summary>
		/// Encode input when no caller stream or existing file is given, and the result of a decode
		/// into an ExecBuffer.
		/// </summary>
		private byte[] decodedData;
		/// <summary>
		/// A caller stream set here takes precedence over file paths and in-memory data; options.q
		/// plays the same role for output.
		/// </summary>
		private StreamWrapper inputStream;
		/// <summary>
		/// True while Run writes to a file it opened itself; the format 0 encoder uses it to pick a
		/// default name for the begin line.
		/// </summary>
		private bool createdOutputFile;
		/// <summary>
		/// Characters per line for standard Base64 when breakLines is set. EncodeBase64 breaks only
		/// when its count equals this value exactly, so it has to be a multiple of 4 to have any
		/// effect.
		/// </summary>
		private int base64LineLength;
		/// <summary>
		/// Handed to SplitFileWriter when an encode writes to a file path.
		/// </summary>
		private long maxFileSize;
		/// <summary>
		/// lineBufferIndex, readIndex and writeIndex are cursors shared by the uuencode and
		/// quoted-printable routines. lineBuffers holds the two buffers FlushQuotedLine alternates
		/// between, lineBuffer is the current one, and chunk is the 63-byte input window used by
		/// ReadHeaderLines, EncodeYenc and DecodeYenc.
		/// </summary>
		internal int lineBufferIndex;
		internal int readIndex;
		internal int writeIndex;
		internal byte[][] lineBuffers;
		internal byte[] chunk;
		internal byte[] lineBuffer;
		/// <summary>
		/// Output bytes per yEnc data line before WriteYencData adds CRLF; it is also written into
		/// the =ybegin line.
		/// </summary>
		private int yencLineLength;
		/// <summary>
		/// Selects the second half of base32Alphabet and of base32Values.
		/// </summary>
		private bool useExtendedHex;
		/// <summary>
		/// Extra characters merged into the pass-through set on each EncodeQuotedPrintable call;
		/// Reset sets it to "*".
		/// </summary>
		private string unreservedChars;
		/// <summary>
		/// Set only by the constructor, when its sink argument implements IProgressSink.
		/// </summary>
		private IProgressSink progressSink;
		/// <summary>
		/// Line breaking for standard Base64 output; the URL-safe variant never breaks lines.
		/// </summary>
		private bool breakLines;
		/// <summary>
		/// Indexed by character code minus 32. A true entry lets EncodeQuotedPrintable write that
		/// byte unescaped.
		/// </summary>
		internal bool[] escapeTable;
		/// <summary>
		/// This class reads options.b to switch progress on, options.O for the uuencode mode text,
		/// options.t and options.q for the path and stream roles in Run, options.Y for modified
		/// UTF-7, options.N for hex digest output and options.w for uppercase hex.
		/// </summary>
		private DisposalHelper.s options;

		/// <summary>
		/// Sets the same defaults as Reset, plus the settings Reset leaves alone (options.N,
		/// breakLines, escapeTable, options.w and the sink). The final Reset call allocates the
		/// working buffers and fills the lookup tables.
		/// </summary>
		public Transcoder(object sink, object owner) : base(owner) {
			pendingBytes = Asn1Codec.SessionBase.EmptyBytes;
			outputFileName = "SHA1";
			action = ActionNone;
			input = null;
			output = null;
			bufferSize = 1;
			bufferOffset = 1;
			bufferLength = 0;
			options.b = true;
			overwrite = false;
			format = 0;
			fileName = "";
			options.O = "755";
			encodedData = Asn1Codec.SessionBase.EmptyBytes;
			decodedData = Asn1Codec.SessionBase.EmptyBytes;
			options.t = "";
			commandText = "";
			inputStream = null;
			options.q = null;
			echoEnabled = false;
			isSending = false;
			createdOutputFile = false;
			base64LineLength = 76;
			isFinished2 = false;
			maxFileSize = 0L;
			lineBufferIndex = 0;
			readIndex = -1;
			writeIndex = -1;
			lineBuffers = null;
			chunk = null;
			lineBuffer = null;
			totalTicks = 0L;
			yencLineLength = 128;
			retryLimit = 2;
			lineLength = 0;
			options.Y = false;
			useExtendedHex = false;
			isQuiet = true;
			options.N = true;
			unreservedChars = "";
			progressSink = null;
			breakLines = true;
			escapeTable = new bool[]{false, false, false, false, false, false, false, false, false, false, false, false, false, true, true, false, true, true, true, true, true, true, true, true, true, true, false, false, false, false, false, false, false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, false, false, false, false, true, false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, false, false, false, true, false};
			options.w = false;
			if (sink is IProgressSink) {
				progressSink = (IProgressSink)sink;
			}
			this.Reset();
		}

		/// <summary>
		/// Returns every per-run setting to its default and allocates lineBuffers and chunk, which
		/// the uuencode and quoted-printable routines index without checks. options.N, breakLines,
		/// escapeTable, options.w and progressSink keep their values across it.
		/// </summary>
		public void Reset() {
			pendingBytes = Asn1Codec.SessionBase.EmptyBytes;
			outputFileName = "SHA1";
			action = ActionNone;
			input = null;
			output = null;
			bufferSize = 1;
			bufferOffset = 1;
			bufferLength = 0;
			options.b = true;
			overwrite = false;
			format = 0;
			fileName = "";
			options.O = "755";
			encodedData = Asn1Codec.SessionBase.EmptyBytes;
			decodedData = Asn1Codec.SessionBase.EmptyBytes;
			options.t = "";
			commandText = "";
			inputStream = null;
			options.q = null;
			echoEnabled = false;
			isSending = false;
			createdOutputFile = false;
			base64LineLength = 76;
			isFinished2 = false;
			maxFileSize = 0L;
			lineBufferIndex = 0;
			readIndex = -1;
			writeIndex = -1;
			lineBuffers = null;
			chunk = null;
			lineBuffer = null;
			totalTicks = 0L;
			yencLineLength = 128;
			retryLimit = 2;
			lineLength = 0;
			options.Y = false;
			useExtendedHex = false;
			isQuiet = true;
			unreservedChars = "";
			lineBuffers = new byte[2][];
			lineBuffers[0] = new byte[100];
			lineBuffers[1] = new byte[100];
			// 63 bytes hold one full uuencoded line: a length character, 60 data characters and
			// CRLF.
			chunk = new byte[63];
			lineBuffer = lineBuffers[lineBufferIndex];
			this.InitTables();
			// By default '*' joins the pass-through set of the %XX encoder.
			SetPlainText("*");
		}

		/// <summary>
		/// Same effect as Reset.
		/// </summary>
		public void GetAbsoluteTimeout() {
			this.Reset();
		}

		/// <summary>
		/// Handles the named settings. For each one, when entry.n() holds, the branch returns the
		/// current value built into a string. Otherwise it passes the value read from entry to the
		/// matching setter, and the method returns an empty string. Unlisted names go to the base
		/// class.
		/// </summary>
		protected internal override string ResolveConfigValue(ConfigEntry entry) {
			if (entry.x("MaxFileSize")) {
				if (entry.n()) {
					return Sha256Hash.ConcatPair<object, object>("", this.IsMonoRuntime(), 'Ϲ', 'Ύ');
				}
				SetMaxFileSize(entry.V());
			} else if (entry.x("HMACKey")) {
				if (entry.n()) {
					return this.UpdateStartTicks();
				}
				// Goes through SetHmacKey, so a value starting with 0x is taken as hex.
				this.SetHmacKey(entry.x());
			} else if (entry.x("HMACAlgorithm")) {
				if (entry.n()) {
					return GetHmacAlgorithm();
				}
				SetStringProperty(entry.x());
			} else if (entry.x("Base64LineLength")) {
				if (entry.n()) {
					return Sha256Hash.ConcatPair<object, object>("", GetSynchronizeEvents(), 'ͷ', '̀');
				}
				this.SetBase64LineLength(entry.K());
			} else if (entry.x("Base64LineBreak")) {
				if (entry.n()) {
					return Sha256Hash.ConcatPair<object, object>("", GetBreakAfterLine(), 'Ψ', 'ϟ');
				}
				SetBreakAfterLine(entry.b());
			} else if (entry.x("UseModifiedUTF7")) {
				if (entry.n()) {
					return Sha256Hash.ConcatPair<object, object>("", GetUseModifiedUtf7(), '˭', 'ʚ');
				}
				SetUseModifiedUtf7(entry.b());
			} else if (entry.x("UseExtendedHexBase32")) {
				if (entry.n()) {
					return Sha256Hash.ConcatPair<object, object>("", GetUseExtendedHexBase32(), 'π', 'η');
				}
				SetUseExtendedHexBase32(entry.b());
			} else if (entry.x("RequireBase64Chars")) {
				if (entry.n()) {
					return Sha256Hash.ConcatPair<object, object>("", this.GetRequireBase64Chars(), '̡', '͖');
				}
				SetRequireBase64Chars(entry.b());
			} else if (entry.x("HandleProgress")) {
				if (entry.n()) {
					return Sha256Hash.ConcatPair<object, object>("", options.b, 'ù', '\u008E');
				}
				options.b = entry.b();
			} else if (entry.x("URLUnreservedChars")) {
				if (entry.n()) {
					return GetPlainText();
				}
				SetPlainText(entry.x());
			} else if (entry.x("EncodeHash")) {
				if (entry.n()) {
					return Sha256Hash.ConcatPair<object, object>("", options.N, 'Ơ', 'Ǘ');
				}
				options.N = entry.b();
			} else {
				return base.ResolveConfigValue(entry);
			}
			return "";
		}

		// members under the names the encoding helpers call them by
		public void Q(int value) { SetFormat(value); }

		public void i(byte[] data, int offset, int count) { SetDecodedDataRange(data, offset, count); }

		public void o(byte[] data, int offset, int count) { SetEncodedDataRange(data, offset, count); }

		public void M(byte[] data) { SetDecodedData(data); }

		public void x(int value) { SetBase64LineLength(value); }

		public void pg(bool value) { SetBreakAfterLine(value); }

		public byte[] L() { return GetEncodedData(); }

		public static byte[] e(byte[] data, bool upperCase) { return EncodeHex(data, upperCase); }

		/// <summary>
		/// Drops caller streams, file paths and both in-memory buffers, so a following Run starts
		/// from empty data. Format and other settings stay as they are.
		/// </summary>
		public void ClearBuffers() {
			inputStream = null;
			options.q = null;
			decodedData = Asn1Codec.SessionBase.EmptyBytes;
			encodedData = Asn1Codec.SessionBase.EmptyBytes;
			commandText = "";
			options.t = "";
		}

		/// <summary>
		/// Starts a decode of the current format; this blocks until Run finishes.
		/// </summary>
		public void GetStringProperty() {
			Process(ActionDecode);
		}

		/// <summary>
		/// Starts an encode of the current format.
		/// </summary>
		public void DecodeMode() {
			Process(ActionEncode);
		}

		public int GetProgressInterval() {
			return bufferSize;
		}

		/// <summary>
		/// Negative values become 0, and 0 turns progress off in Run and UpdateProgress. The value
		/// is a step in percent: with 10 the sink sees 0, 10, 20 and so on.
		/// </summary>
		public void SetProgressInterval(int value) {
			bufferSize = value > -1 ? value : 0;
		}

		public bool GetSyncRoot() {
			return options.b;
		}

		public void SetDisposeRequested(bool value) {
			options.b = value;
		}

		public string ThrowPendingErrors() {
			return fileName;
		}

		public void SetThreadCulture(string value) {
			// Besides naming the format 0 begin line, the decode path uses this value as the
			// folder that a header-supplied name has to stay inside.
			fileName = value != null ? value : "";
		}

		/// <summary>
		/// A null array becomes empty before the whole range is taken.
		/// </summary>
		public void SetDecodedData(byte[] data) {
			data = Asn1Codec.PemEncodingHelper.NullToEmptyBytes(data);
			this.SetDecodedDataRange(data, 0, data.Length);
		}

		public void SetDecodedDataRange(byte[] data, int offset, int count) {
			decodedData = Asn1Codec.PemEncodingHelper.CopyRange(data, offset, count);
		}

		/// <summary>
		/// A decode into memory replaces this with its result.
		/// </summary>
		public byte[] UpdateEndTicks() {
			return decodedData;
		}

		public void SetEncodedData(byte[] data) {
			data = Asn1Codec.PemEncodingHelper.NullToEmptyBytes(data);
			SetEncodedDataRange(data, 0, data.Length);
		}

		public void SetEncodedDataRange(byte[] data, int offset, int count) {
			encodedData = Asn1Codec.PemEncodingHelper.CopyRange(data, offset, count);
		}

		public byte[] GetEncodedData() {
			return encodedData;
		}

		/// <summary>
		/// commandText is the input path for an encode and the output path for a decode.
		/// </summary>
		public void SetInputFile(string value) {
			commandText = value;
		}

		public string GetUseCustomAwtQueue() {
			return commandText;
		}

		/// <summary>
		/// options.t is the input path for a decode and the output path for an encode.
		/// </summary>
		public void MeasureLength(string value) {
			options.t = value;
		}

		public string RaiseInterrupted() {
			return options.t;
		}

		/// <summary>
		/// Stays set across runs until ClearBuffers or Reset, and Run never closes it.
		/// </summary>
		public void SetInputStream(StreamWrapper stream) {
			inputStream = stream;
		}

		public void SetOutputStream(StreamWrapper stream) {
			options.q = stream;
		}

		public bool ShouldSkipPlatformApi() {
			return overwrite;
		}

		public void SetSynchronizeEvents(bool value) {
			overwrite = value;
		}

		public bool GetFinished() {
			return isFinished2;
		}

		public void SetFinished(bool value) {
			isFinished2 = value;
		}

		public int GetIntProperty() {
			return format;
		}

		public void SetFormat(int value) {
			format = value;
		}

		public int GetSynchronizeEvents() {
			return base64LineLength;
		}

		public void SetBase64LineLength(int value) {
			base64LineLength = value;
		}

		public long IsMonoRuntime() {
			return maxFileSize;
		}

		public void SetMaxFileSize(long value) {
			maxFileSize = value;
		}

		/// <summary>
		/// Returns the key bytes as text through DecodeDefault. A key set with 0x comes back as its
		/// decoded bytes, not as the hex text.
		/// </summary>
		public string UpdateStartTicks() {
			return Asn1Codec.PemEncodingHelper.DecodeDefault(pendingBytes);
		}

		/// <summary>
		/// A null or empty value gives an empty key. Otherwise the text becomes UTF-8 bytes, and
		/// when those start with "0x" or "0X" the rest is hex-decoded through ConvertBytes, so
		/// "0x0a0b" yields the bytes 0x0A and 0x0B. An odd number of hex characters raises a
		/// CodecException from ConvertStream.
		/// </summary>
		public void SetHmacKey(string value) {
			if (value == null || AtomFeedWriter3.GetStringLength<string>(value, 'Ý', 161) == 0) {
				pendingBytes = Asn1Codec.SessionBase.EmptyBytes;
			} else {
				pendingBytes = EncodingUtilities.EncodeUtf8(value);
				if (pendingBytes.Length > 2 && pendingBytes[0] == 48 && (pendingBytes[1] == 120 || pendingBytes[1] == 88)) {
					pendingBytes = ConvertBytes(pendingBytes, 2, pendingBytes.Length - 2);
				}
			}
		}

		public string GetHmacAlgorithm() {
			return outputFileName;
		}

		/// <summary>
		/// outputFileName holds the HMAC algorithm text that ComputeHmac splits on '-'; the default
		/// is "SHA1".
		/// </summary>
		public void SetStringProperty(string value) {
			outputFileName = value;
		}

		public string GetFileMode() {
			return options.O;
		}

		public void SetFileMode(string value) {
			options.O = value != null ? value : "";
		}

		public int GetCrcMode() {
			return retryLimit;
		}

		/// <summary>
		/// retryLimit takes CrcNone, CrcLenient or CrcStrict; DecodeMultipart treats any other
		/// value like CrcStrict.
		/// </summary>
		public void SetCrcMode(int value) {
			retryLimit = value;
		}

		public long GetMaxPartSize() {
			return totalTicks;
		}

		/// <summary>
		/// Negative sizes become 0, which EncodeMultipart takes as no splitting.
		/// </summary>
		public void SetMaxPartSize(long value) {
			totalTicks = value < 0L ? 0L : value;
		}

		public int GetYencLineLength() {
			return yencLineLength;
		}

		/// <summary>
		/// Zero or negative falls back to 128.
		/// </summary>
		public void SetYencLineLength(int value) {
			yencLineLength = value <= 0 ? 128 : value;
		}

		public bool GetUseModifiedUtf7() {
			return options.Y;
		}

		public void SetUseModifiedUtf7(bool value) {
			options.Y = value;
		}

		public bool GetUseExtendedHexBase32() {
			return useExtendedHex;
		}

		public void SetUseExtendedHexBase32(bool value) {
			useExtendedHex = value;
		}

		public bool GetRequireBase64Chars() {
			return isQuiet;
		}

		public void SetRequireBase64Chars(bool value) {
			isQuiet = value;
		}

		public bool GetEncodeHash() {
			return options.N;
		}

		public void SetEncodeHash(bool value) {
			options.N = value;
		}

		/// <summary>
		/// Moves count bytes from start to the front of chunk, fills the rest of the 63 bytes from
		/// input, and returns the text of everything now in chunk. A read of -1 counts as 0, so at
		/// end of input the result holds only the kept bytes; callers detect that from its length.
		/// </summary>
		private string RefillChunk(int start, int count) {
			ArrayUtil.m(chunk, start, chunk, 0, count);
			int read = input.ReadBlock(chunk, count, 63 - count);
			if (read == -1) {
				read = 0;
			}
			return Asn1Codec.PemEncodingHelper.DecodeAsciiRange(chunk, 0, read + count);
		}

		/// <summary>
		/// Scans the input for a "begin &lt;mode&gt; &lt;name&gt;" line, stores the mode in
		/// options.O and returns the name. On return, chunk starts with the bytes after the header
		/// line, which is where DecodeYenc expects the first data line. Input that ends before the
		/// header is complete raises code 1.
		/// </summary>
		internal string ReadHeaderLines() {
			TextBuilder name = null;
			int stage = StageBegin;
			string text = RefillChunk(0, 0);
			while (true) {
				int index, remaining;
				switch (stage) {
					case StageBegin:
						index = CatchKeyword.CompareText<string, string>(text, "begin ", 460, 504);
						if (index != -1) {
							stage = StageMode;
							remaining = AtomFeedWriter3.GetStringLength<string>(text, 'ɓ', 559) - (index + 6);
							text = RefillChunk(index + 6, remaining);
						} else {
							// No match: the last 5 characters are kept, so a "begin " cut by the
							// 63-byte window is still found after the refill. If the refill adds
							// nothing, the input ended without a header.
							text = RefillChunk(AtomFeedWriter3.GetStringLength<string>(text, 'ȓ', 623) - 5, 5);
							if (AtomFeedWriter3.GetStringLength<string>(text, 'ƙ', 485) == 5) {
								throw new CodecException(1, "Protocol error.");
							}
						}
						break;
					case StageMode:
						// Without a space, the search for "begin " restarts on the same text.
						index = CatchKeyword.CompareText<string, string>(text, " ", 190, 138);
						if (index != -1) {
							options.O = ByteConverter.Substring(text, 0, index);
							stage = StageName;
							remaining = AtomFeedWriter3.GetStringLength<string>(text, 'Ȗ', 618) - (index + 1);
							name = new TextBuilder();
							text = RefillChunk(index + 1, remaining);
						} else {
							stage = StageBegin;
						}
						break;
					case StageName:
						index = CatchKeyword.CompareText<string, string>(text, "\n", 742, 722);
						if (index != -1) {
							remaining = AtomFeedWriter3.GetStringLength<string>(text, 'Į', 338) - (index + 1);
							// Slides the bytes after the newline to the front of chunk for the
							// decoder. The returned text is not needed, because text still holds
							// the header line.
							RefillChunk(index + 1, remaining);
							// Drops a CR just before the LF, so "name\r\n" yields "name".
							if (CatchKeyword.CompareText<string, string>(text, "\r\n", 573, 521) + 1 == index) {
								index--;
							}
							text = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(name, 761, 742), ByteConverter.Substring(text, 0, index), 358, 285);
							// A fileName that TransformHost.h accepts with the backslash constant
							// gets the header name appended; otherwise the header name replaces
							// it.
							if (TransformHost.h<string, string>(fileName, Asn1Codec.SessionBase.Backslash, 472, 447)) {
								fileName = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(fileName, text, 367, 276);
							} else {
								fileName = text;
							}
							return fileName;
						}
						// No newline yet: everything but the last character goes into name, and
						// that character is carried into the refill, so a CR and an LF split
						// between reads stay together. A refill that returns only that one
						// character means the input ended.
						int length = AtomFeedWriter3.GetStringLength<string>(text, 'Ǚ', 421);
						name.AppendString(ByteConverter.Substring(text, 0, length - 1));
						text = RefillChunk(length - 1, 1);
						if (text.Length == 1) {
							throw new CodecException(1, "Protocol error.");
						}
						break;
				}
			}
		}

		/// <summary>
		/// Opens path as output. An existing file with overwrite false gives code 8, and a missing
		/// file is passed to TryRegister first. If opening fails, the code is 4 when the file
		/// exists and 3 when it does not.
		/// </summary>
		private void CreateOutputFile(string path) {
			Asn1Codec.FileItem file = new Asn1Codec.FileItem(path);
			if (!overwrite && file.IsAccessible()) {
				throw new CodecException(8, Pbkdf2.JoinStrings<string, string, string>("File \"", path, "\" exists and Overwrite is set to false.", 'M', 'E'));
			}
			if (!file.IsAccessible()) {
				file.TryRegister();
			}
			try {
				output = new FileStreamWrapper(path);
			} catch (IOException) {
				if (file.IsAccessible()) {
					throw new CodecException(4, Pbkdf2.JoinStrings<string, string, string>("Cannot open file \"", path, "\".", '\u0381', 'Ή'));
				}
				throw new CodecException(3, "Cannot create file \"" + path + "\".");
			}
		}

		/// <summary>
		/// Rejects a path whose full form does not start with the root folder. The root is prefix
		/// when TransformHost.h accepts it with the backslash constant, otherwise the current
		/// directory. With root "C:\out\", the name "..\x" resolves to "C:\x" and fails with code
		/// 3. Any exception while resolving also counts as outside.
		/// </summary>
		private static void EnsureInsideFolder(string prefix, string path) {
			bool inside;
			try {
				string folder = prefix != null && TransformHost.h<string, string>(prefix, Asn1Codec.SessionBase.Backslash, 472, 447) ? prefix : "";
				string root = Path.GetFullPath(folder.Length > 0 ? folder : ".");
				// The trailing separator keeps a root "C:\out" from matching "C:\outside".
				if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString())) {
					root += Path.DirectorySeparatorChar;
				}
				string target = Path.GetFullPath(path);
				inside = target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
			} catch (Exception) {
				inside = false;
			}
			if (!inside) {
				throw new CodecException(3, "Cannot create file \"" + path + "\".");
			}
		}

		/// <summary>
		/// Its GetRenameCount result is stored in lineLength after the encode.
		/// </summary>
		private void CreateSplitOutput(string path) {
			output = new SplitFileWriter(path, maxFileSize, overwrite);
		}

		/// <summary>
		/// Flushes only the streams Run created itself (echoEnabled for input, isSending for
		/// output) and ignores IOExceptions there. Both fields are always cleared, and caller
		/// streams are left to the caller.
		/// </summary>
		private void CloseStreams() {
			try {
				if (echoEnabled && input != null) {
					input.Flush();
				}
			} catch (IOException) {
			}
			try {
				if (isSending && output != null) {
					output.Flush();
				}
			} catch (IOException) {
			}
			input = null;
			output = null;
		}

		public int GetLineLength() {
			return lineLength;
		}

		public bool IsIdle() {
			return action == ActionNone;
		}

		public int GetAction() {
			return action;
		}

		public void Process(int requested) {
			Run(requested);
		}

		/// <summary>
		/// Claims the session, selects input and output, runs the routine for format and the
		/// requested action, and copies an in-memory result into decodedData or encodedData. The
		/// finally block clears the streams and action even on error, so a failed run leaves the
		/// object usable.
		/// </summary>
		private void Run(int requested) {
			object lockObject;
			CodecBase.EnterLock<object>(lockObject = syncRoot, '˽', 754);
			try {
				// A second call while one is running fails with code 9 instead of sharing input
				// and output.
				if (action != ActionNone) {
					throw new CodecException(9, "Control is busy.");
				}
				action = requested;
			} finally {
				DefaultCodeBuilder.ReleaseAndSignal<object>(lockObject, 497, 493);
			}
			// The 0 percent report comes before any input is read; bufferOffset 1 makes the next
			// threshold one full step.
			if (bufferSize != 0) {
				NotifyProgress(0);
			}
			bufferOffset = 1;
			try {
				try {
					input = inputStream;
					output = options.q;
					// These record whether Run created the input and output, which CloseStreams
					// uses to decide what to flush.
					echoEnabled = isSending = false;
					switch (requested) {
						case ActionDecode:
							// Decode input order: caller stream, then the file in options.t, then
							// encodedData.
							if (input == null) {
								if (AtomFeedWriter3.GetStringLength<string>(options.t, 'ͺ', 774) > 0) {
									input = new FileReader(options.t);
								} else {
									input = new ByteArrayReadStream(encodedData);
								}
								echoEnabled = true;
							}
							// fileName is saved before ReadHeaderLines changes it, because the
							// saved value is the folder the header name must resolve into.
							string headerFolder = fileName;
							if (format == FormatUUEncode) {
								fileName = this.ReadHeaderLines();
							}
							// Decode output order: caller stream, the file in commandText, the
							// name from the format 0 header (checked by EnsureInsideFolder), then
							// memory.
							if (output == null) {
								if (AtomFeedWriter3.GetStringLength<string>(commandText, 'σ', 959) > 0) {
									CreateOutputFile(commandText);
									createdOutputFile = true;
								} else if (format == FormatUUEncode && AtomFeedWriter3.GetStringLength<string>(fileName, 'Ũ', 276) > 0) {
									EnsureInsideFolder(headerFolder, fileName);
									CreateOutputFile(fileName);
									createdOutputFile = true;
								} else {
									output = new ExecBuffer();
								}
								isSending = true;
							}
							// The starting Available() count is the 100 percent mark for
							// UpdateProgress. A stream that cannot report it gets a
							// ProtocolErrorCode notice and leaves progress off.
							if (bufferSize != 0) {
								try {
									bufferLength = input.Available();
								} catch (Exception) {
									this.OnResult(ProtocolErrorCode, "The specified stream does not support Available().");
									bufferLength = 0;
								}
							}
							// Decoders by code: 0 uuencoded lines after the begin header, 1
							// Base64, 2 quoted-printable, 3 %XX and '+' text, 4 ISO-2022-JP to
							// UTF-8, 5 yEnc, 8 hex, 9 HTML entities, 11 charset conversion, 12
							// UTF-7, 13 Base32, 14 URL-safe Base64. Codes 6, 7, 10 and 15 are
							// digests and have no decoder.
							switch (format) {
								case 0:
									DecodeYenc();
									break;
								case 1:
									DecodeBase64Mode();
									break;
								case 2:
									DecodeHexLines();
									break;
								case 3:
									this.DecodeUuencode();
									break;
								case 4:
									this.DecodeUtf7Legacy();
									break;
								case 5:
									DecodeMultipart();
									break;
								case 8:
									DecodeHexData();
									break;
								case 9:
									DecodeHtml();
									break;
								case 11:
									ConvertFromCharset();
									break;
								case 12:
									EncodeBase64Text(null);
									break;
								case 13:
									DecodeBase32();
									break;
								case 14:
									EncodeBase64Mode();
									break;
								default:
									throw new CodecException(UnsupportedErrorCode, "The current format does not support decoding.");
							}
							if (input is FileReader) {
								lineLength = ((FileReader)input).GetRetryCount();
							}
							if (output is ExecBuffer) {
								decodedData = ((ExecBuffer)output).p();
							}
							break;
						case ActionEncode:
							// Encode input order: caller stream, then the file in commandText when
							// FileItem finds it accessible, then decodedData.
							if (input == null) {
								if (new Asn1Codec.FileItem(commandText).IsAccessible()) {
									try {
										input = new ByteStreamReader(commandText);
									} catch (FileNotFoundException) {
										throw new CodecException(4, Pbkdf2.JoinStrings<string, string, string>("Cannot open file \"", commandText, "\".", 'ȣ', 'ȫ'));
									}
								} else {
									input = new ByteArrayReadStream(decodedData);
								}
								echoEnabled = true;
							}
							// Encode output order: caller stream, then a SplitFileWriter on
							// options.t, then memory.
							if (output == null) {
								if (AtomFeedWriter3.GetStringLength<string>(options.t, 'Ϳ', 771) > 0) {
									lineLength = 0;
									CreateSplitOutput(options.t);
									createdOutputFile = true;
								} else {
									output = new ExecBuffer();
								}
								isSending = true;
							}
							if (bufferSize != 0) {
								try {
									bufferLength = input.Available();
								} catch (Exception) {
									this.OnResult(ProtocolErrorCode, "The specified stream does not support Available().");
									bufferLength = 0;
								}
							}
							// Encoders by code: 0 uuencode, 1 Base64, 2 quoted-printable, 3 %XX
							// escaping, 4 text to ISO-2022-JP, 5 yEnc, 6/7/15 MD5/SHA1/SHA-256
							// digests, 8 hex, 9 HTML entities, 10 HMAC, 11 charset conversion, 12
							// UTF-7, 13 Base32, 14 URL-safe Base64.
							switch (format) {
								case 0:
									// The begin line needs a name. With file output, an empty
									// fileName defaults to the output path; with a stream or
									// memory output, it is code 7.
									if (createdOutputFile && AtomFeedWriter3.GetStringLength<string>(fileName, 'ʛ', 743) == 0) {
										fileName = options.t;
									} else if (!createdOutputFile && AtomFeedWriter3.GetStringLength<string>(fileName, 'Ě', 358) == 0) {
										throw new CodecException(7, "No FileName is provided.");
									}
									EncodeYenc();
									break;
								case 1:
									EncodeBase64Plain();
									break;
								case 2:
									DecodeBase64Lines();
									break;
								case 3:
									EncodeQuotedPrintable();
									break;
								case 4:
									DecodeUtf7();
									break;
								case 6:
									ComputeHash(HashMd5);
									break;
								case 7:
									ComputeHash(HashSha1);
									break;
								case 15:
									ComputeHash(HashSha256);
									break;
								case 5:
									EncodeMultipart();
									break;
								case 8:
									EncodeHexData();
									break;
								case 9:
									EncodeHtml();
									break;
								case 10:
									ComputeHmac();
									break;
								case 11:
									ConvertToCharset();
									break;
								case 12:
									EncodeQuotedText(null);
									break;
								case 13:
									this.EncodeBase32();
									break;
								case 14:
									this.EncodeBase64Lines();
									break;
							}
							if (output is SplitFileWriter) {
								lineLength = ((SplitFileWriter)output).GetRenameCount();
							}
							if (output is ExecBuffer) {
								encodedData = ((ExecBuffer)output).p();
							}
							break;
					}
				} catch (IOException ex) {
					throw new CodecException(ex);
				}
			} finally {
				this.CloseStreams();
				action = ActionNone;
				createdOutputFile = false;
			}
		}

		/// <summary>
		/// Reports each progress step passed since the last call; it does nothing when options.b is
		/// false, the step is 0 or the starting size was 0.
		/// </summary>
		private void UpdateProgress() {
			if (!options.b || bufferSize == 0 || bufferLength == 0) {
				return;
			}
			try {
				// With a starting size of 1000, 400 bytes left and a step of 25, percent is 60.
				// That reports 25 and 50 and leaves bufferOffset at 3, so 75 is the next
				// threshold.
				int percent = (bufferLength - input.Available()) * 100 / bufferLength;
				while (percent >= bufferSize * bufferOffset) {
					NotifyProgress(bufferSize * bufferOffset);
					bufferOffset++;
				}
			} catch (IOException) {
				throw new CodecException(5, "Cannot read from input stream.");
			}
		}

		/// <summary>
		/// Fills the static alphabets and reverse tables for the Base64 and Base32 routines. In the
		/// reverse tables, -1 marks a character with no value and 99 marks '=' padding.
		/// </summary>
		internal void InitTables() {
			"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/".CopyTo(0, base64Alphabet, 0, 64);
			for (int i = 0; i <= 'z'; i++) {
				base64Values[i] = -1;
			}
			for (int i = 0; i < 64; i++) {
				base64Values[base64Alphabet[i]] = (sbyte)i;
			}
			base64Values['='] = 99;

			"ABCDEFGHIJKLMNOPQRSTUVWXYZ2345670123456789ABCDEFGHIJKLMNOPQRSTUV".CopyTo(0, base32Alphabet, 0, 64);
			// base32Alphabet holds the standard set in its first 32 entries and the extended hex
			// set in the next 32. Reverse values for the standard set sit at the character code
			// and those for the extended set at code plus 128, so one 256-entry table serves both
			// and useExtendedHex only picks an offset.
			for (int i = 0; i < base32Values.Length; i++) {
				base32Values[i] = -1;
			}
			for (int i = 0; i < 32; i++) {
				base32Values[base32Alphabet[i]] = (sbyte)i;
				base32Values[128 + base32Alphabet[32 + i]] = (sbyte)i;
			}
			base32Values['='] = 99;
			base32Values[128 + '='] = 99;
		}

		public bool GetBreakAfterLine() {
			return breakLines;
		}

		public void SetBreakAfterLine(bool value) {
			breakLines = value;
		}

		/// <summary>
		/// URL-safe form: no padding and no line breaks.
		/// </summary>
		internal void EncodeBase64Lines() {
			this.EncodeBase64(input, output, breakLines, false, true);
		}

		/// <summary>
		/// Standard alphabet with '=' padding, breaking lines when breakLines is set.
		/// </summary>
		internal void EncodeBase64Plain() {
			this.EncodeBase64(input, output, breakLines, true, false);
		}

		/// <summary>
		/// The URL-safe alphabet differs only at 62 and 63.
		/// </summary>
		private static char Base64Char(int value, bool urlSafe) {
			if (urlSafe) {
				if (value == 62) {
					return '-';
				}
				if (value == 63) {
					return '_';
				}
			}
			return base64Alphabet[value];
		}

		/// <summary>
		/// Reads 3-byte blocks and writes 4 characters per full block, or 2 or 3 for a short final
		/// block plus '=' padding when pad holds and the alphabet is standard. Example: "Ma" (0x4D
		/// 0x61) gives T, W, E and one '=', so "TWE=". Progress moves only on the session's own
		/// streams, so helper calls such as FlushBase64 leave it alone.
		/// </summary>
		private void EncodeBase64(StreamWrapper source, StreamWrapper target, bool wrapLines, bool pad, bool urlSafe) {
			byte[] block = new byte[3];
			int column = 0;
			while (true) {
				int count = source.Read(block);
				if (source == input && target == output) {
					UpdateProgress();
				}
				switch (count) {
					case -1:
						return;
					case 1:
						target.Write(Base64Char(block[0] >> 2 & 63, urlSafe));
						target.Write(Base64Char(block[0] << 4 & 48, urlSafe));
						if (pad && !urlSafe) {
							target.Write('=');
							target.Write('=');
						}
						break;
					case 2:
						target.Write(Base64Char(block[0] >> 2 & 63, urlSafe));
						target.Write(Base64Char((block[0] << 4 & 48) + (block[1] >> 4 & 15), urlSafe));
						target.Write(Base64Char(block[1] << 2 & 60, urlSafe));
						if (pad && !urlSafe) {
							target.Write('=');
						}
						break;
					case 3:
						target.Write(Base64Char(block[0] >> 2 & 63, urlSafe));
						target.Write(Base64Char((block[0] << 4 & 48) + (block[1] >> 4 & 15), urlSafe));
						target.Write(Base64Char((block[1] << 2 & 60) + (block[2] >> 6 & 3), urlSafe));
						target.Write(Base64Char(block[2] & 63, urlSafe));
						break;
				}
				// column grows by 4 per block, including a short last block, and a CRLF goes out
				// when it equals base64LineLength; with 76, every 19 blocks end a line.
				if (wrapLines && !urlSafe) {
					column += 4;
					if (column == base64LineLength) {
						target.Write(Asn1Codec.SessionBase.CarriageReturnBytes);
						target.Write(Asn1Codec.SessionBase.LineFeedBytes);
						column = 0;
					}
				}
			}
		}

		internal void EncodeBase64Mode() {
			this.DecodeBase64Stream(input, output, true);
		}

		internal void DecodeBase64Mode() {
			this.DecodeBase64Stream(input, output, false);
		}

		/// <summary>
		/// Gathers four valid symbols, then writes 1 to 3 bytes depending on padding. CR, LF, space
		/// and tab are always skipped, and other unknown bytes are skipped too unless
		/// GetRequireBase64Chars is true, which raises code 26. Example: "TWE=" gives the values
		/// 19, 22, 4 and 99, so two bytes: 0x4D and 0x61.
		/// </summary>
		private void DecodeBase64Stream(StreamWrapper source, StreamWrapper target, bool urlSafe) {
			sbyte[] quad = new sbyte[4];
			byte[] buffer = new byte[Asn1Codec.SessionBase.ChunkSize];
			int position = 0;
			int available = 0;
			while (true) {
				int count = 0;
				while (count < 4) {
					if (position >= available) {
						position = 0;
						available = source.Read(buffer);
					}
					if (source == input && target == output) {
						UpdateProgress();
					}
					// At end of input, the standard decode drops an incomplete group. The URL-safe
					// decode fills the missing symbols with the padding value, so the unpadded
					// "TWE" still yields "Ma".
					if (available <= 0) {
						if (!urlSafe || count <= 0) {
							return;
						}
						while (count < 4) {
							quad[count++] = 99;
						}
						break;
					}
					int c = buffer[position++];
					if (c < base64ValuesLength && base64Values[c] >= 0) {
						quad[count++] = base64Values[c];
					} else if (urlSafe && (c == 45 || c == 95)) {
						if (c == 45) {
							quad[count++] = 62;
						} else {
							quad[count++] = 63;
						}
					} else if (this.GetRequireBase64Chars() && c != 13 && c != 10 && c != 32 && c != 9) {
						throw new CodecException(InvalidCharErrorCode, "Invalid character in base64 data.");
					}
				}
				// 99 in both of the last two places gives one byte, in the last place only gives
				// two bytes, and none gives three.
				int kind = quad[3] == 99 ? (quad[2] == 99 ? 1 : 2) : 3;
				switch (kind) {
					case 1:
						target.Write((quad[0] << 2 | quad[1] >> 4) & 255);
						break;
					case 2:
						target.Write((quad[0] << 2 | quad[1] >> 4) & 255);
						target.Write((quad[1] << 4 | quad[2] >> 2) & 255);
						break;
					case 3:
						target.Write((quad[0] << 2 | quad[1] >> 4) & 255);
						target.Write((quad[1] << 4 | quad[2] >> 2) & 255);
						target.Write((quad[2] << 6 | quad[3]) & 255);
						break;
				}
				if (available < 0) {
					return;
				}
			}
		}

		/// <summary>
		/// Encodes 5-byte blocks as 8 characters, padding a short final block with '=' to 8;
		/// useExtendedHex moves every index into the second half of base32Alphabet. Example: the
		/// single byte 0x66 gives the indices 12 and 24, so "MY" plus six '='.
		/// </summary>
		internal void EncodeBase32() {
			byte[] block = new byte[5];
			int offset = GetUseExtendedHexBase32() ? 32 : 0;
			while (true) {
				int count = input.Read(block);
				UpdateProgress();
				switch (count) {
					case -1:
						return;
					case 1:
						output.Write(base32Alphabet[(block[0] >> 3 & 31) + offset]);
						output.Write(base32Alphabet[(block[0] << 2 & 28) + offset]);
						output.Write('=');
						output.Write('=');
						output.Write('=');
						output.Write('=');
						output.Write('=');
						output.Write('=');
						break;
					case 2:
						output.Write(base32Alphabet[(block[0] >> 3 & 31) + offset]);
						output.Write(base32Alphabet[(block[0] << 2 & 28) + (block[1] >> 6 & 3) + offset]);
						output.Write(base32Alphabet[(block[1] >> 1 & 31) + offset]);
						output.Write(base32Alphabet[(block[1] << 4 & 16) + offset]);
						output.Write('=');
						output.Write('=');
						output.Write('=');
						output.Write('=');
						break;
					case 3:
						output.Write(base32Alphabet[(block[0] >> 3 & 31) + offset]);
						output.Write(base32Alphabet[(block[0] << 2 & 28) + (block[1] >> 6 & 3) + offset]);
						output.Write(base32Alphabet[(block[1] >> 1 & 31) + offset]);
						output.Write(base32Alphabet[(block[1] << 4 & 16) + (block[2] >> 4 & 15) + offset]);
						output.Write(base32Alphabet[(block[2] << 1 & 30) + offset]);
						output.Write('=');
						output.Write('=');
						output.Write('=');
						break;
					case 4:
						output.Write(base32Alphabet[(block[0] >> 3 & 31) + offset]);
						output.Write(base32Alphabet[(block[0] << 2 & 28) + (block[1] >> 6 & 3) + offset]);
						output.Write(base32Alphabet[(block[1] >> 1 & 31) + offset]);
						output.Write(base32Alphabet[(block[1] << 4 & 16) + (block[2] >> 4 & 15) + offset]);
						output.Write(base32Alphabet[(block[2] << 1 & 30) + (block[3] >> 7 & 1) + offset]);
						output.Write(base32Alphabet[(block[3] >> 2 & 31) + offset]);
						output.Write(base32Alphabet[(block[3] << 3 & 24) + offset]);
						output.Write('=');
						break;
					case 5:
						output.Write(base32Alphabet[(block[0] >> 3 & 31) + offset]);
						output.Write(base32Alphabet[(block[0] << 2 & 28) + (block[1] >> 6 & 3) + offset]);
						output.Write(base32Alphabet[(block[1] >> 1 & 31) + offset]);
						output.Write(base32Alphabet[(block[1] << 4 & 16) + (block[2] >> 4 & 15) + offset]);
						output.Write(base32Alphabet[(block[2] << 1 & 30) + (block[3] >> 7 & 1) + offset]);
						output.Write(base32Alphabet[(block[3] >> 2 & 31) + offset]);
						output.Write(base32Alphabet[(block[3] << 3 & 24) + (block[4] >> 5 & 7) + offset]);
						output.Write(base32Alphabet[(block[4] & 31) + offset]);
						break;
				}
			}
		}

		/// <summary>
		/// Gathers eight symbols that have a value in the chosen half of base32Values and skips
		/// every other byte without error. The count of non-padding symbols then gives the bytes
		/// written: 2→1, 4→2, 5→3, 7→4, 8→5. A group cut off by the end of input is dropped.
		/// </summary>
		internal void DecodeBase32() {
			sbyte[] group = new sbyte[8];
			int offset = GetUseExtendedHexBase32() ? 128 : 0;
			byte[] buffer = new byte[Asn1Codec.SessionBase.ChunkSize];
			int position = 0;
			int available = 0;
			while (true) {
				int count = 0;
				while (count < 8) {
					if (position >= available) {
						position = 0;
						available = input.Read(buffer);
					}
					UpdateProgress();
					if (available <= 0) {
						return;
					}
					int c = buffer[position++];
					// Only bytes below 128 can match; offset 128 reads the extended-hex half.
					if (c < base32ValuesLength / 2 && base32Values[c + offset] >= 0) {
						group[count++] = base32Values[offset + c];
					}
				}
				int length = 8;
				while (group[length - 1] == 99) {
					length--;
				}
				switch (length) {
					case 2:
						output.Write((group[0] << 3 | group[1] >> 2) & 255);
						break;
					case 4:
						output.Write((group[0] << 3 | group[1] >> 2) & 255);
						output.Write((group[1] << 6 | group[2] << 1 | group[3] >> 4) & 255);
						break;
					case 5:
						output.Write((group[0] << 3 | group[1] >> 2) & 255);
						output.Write((group[1] << 6 | group[2] << 1 | group[3] >> 4) & 255);
						output.Write((group[3] << 4 | group[4] >> 1) & 255);
						break;
					case 7:
						output.Write((group[0] << 3 | group[1] >> 2) & 255);
						output.Write((group[1] << 6 | group[2] << 1 | group[3] >> 4) & 255);
						output.Write((group[3] << 4 | group[4] >> 1) & 255);
						output.Write((group[4] << 7 | group[5] << 2 | group[6] >> 3) & 255);
						break;
					case 8:
						output.Write((group[0] << 3 | group[1] >> 2) & 255);
						output.Write((group[1] << 6 | group[2] << 1 | group[3] >> 4) & 255);
						output.Write((group[3] << 4 | group[4] >> 1) & 255);
						output.Write((group[4] << 7 | group[5] << 2 | group[6] >> 3) & 255);
						output.Write((group[6] << 5 | group[7]) & 255);
						break;
				}
			}
		}

		public string GetPlainText() {
			return unreservedChars;
		}

		public void SetPlainText(string value) {
			unreservedChars = value;
		}

		/// <summary>
		/// Codes outside 32 to 127 are ignored.
		/// </summary>
		internal void SetEscape(char c, bool allowed) {
			if (c >= ' ' && c < 128) {
				escapeTable[c - 32] = allowed;
			}
		}

		internal void SetEscapeTable(bool[] table) {
			escapeTable = table;
		}

		/// <summary>
		/// Writes each byte unchanged when escapeTable or unreservedChars allows it, and as %XX
		/// otherwise, with the hex case taken from options.w. A working copy of the table takes the
		/// unreservedChars additions, so escapeTable itself does not change. Example: with space
		/// not allowed, "a b" becomes "a%20b".
		/// </summary>
		internal void EncodeQuotedPrintable() {
			bool[] allowed = new bool[escapeTable.Length];
			ArrayUtil.m(escapeTable, 0, allowed, 0, allowed.Length);
			for (int i = 0; i < AtomFeedWriter3.GetStringLength<string>(unreservedChars, '\0', 124); i++) {
				char c = KeyParser.GetCharAt<string>(unreservedChars, i, 205, 'Ë');
				if (c >= ' ' && c < 128) {
					allowed[c - 32] = true;
				}
			}
			char[] digits = options.w ? upperHexDigits : lowerHexDigits;
			byte[] buffer = new byte[4096];
			byte[] escape = new byte[3];
			escape[0] = 37;
			int count;
			while ((count = input.ReadBlock(buffer, 0, buffer.Length)) > 0) {
				for (int i = 0; i < count; i++) {
					byte b = buffer[i];
					// Bytes of 128 and above are always escaped.
					if (b >= 32 && b < 128 && allowed[b - 32]) {
						output.Write((int)b);
					} else {
						escape[1] = (byte)digits[b >> 4 & 15];
						escape[2] = (byte)digits[b & 15];
						output.WriteRange(escape, 0, 3);
					}
				}
				UpdateProgress();
			}
		}

		/// <summary>
		/// Reads the whole input, then turns "%XX" into the byte 0xXX and '+' into a space, copying
		/// every other character; "a%2Bb+c" becomes "a+b c". A '%' whose next two characters do not
		/// parse as hex stays a literal '%'.
		/// </summary>
		internal void DecodeUuencode() {
			ByteBuffer collected = new ByteBuffer();
			byte[] buffer = new byte[1000];
			int count;
			while ((count = input.Read(buffer)) != -1) {
				UpdateProgress();
				collected.n(buffer, 0, count);
			}
			string text = Asn1Codec.PemEncodingHelper.DecodeAsciiText(collected.B());
			for (int i = 0; i < text.Length; i++) {
				char c = KeyParser.GetCharAt<string>(text, i, 857, '͟');
				int value = c;
				if (c == '%') {
					try {
						value = ExpandedKeyModeTransform.ParseInt<string>(Encoder.ExtractSubstring<string>(text, i + 1, 2, 653, 'ˉ'), NumberStyles.HexNumber, 733, 763);
						i += 2;
					} catch (Exception) {
					}
				} else if (c == '+') {
					value = 32;
				}
				output.Write(value);
			}
		}

		/// <summary>
		/// Reads the whole input, turns it into text through DecodeDefault, and writes that text
		/// encoded as ISO-2022-JP.
		/// </summary>
		internal void DecodeUtf7() {
			ByteBuffer collected = new ByteBuffer();
			byte[] buffer = new byte[1000];
			int count;
			while ((count = input.Read(buffer)) != -1) {
				UpdateProgress();
				collected.n(buffer, 0, count);
			}
			output.Write(Asn1Codec.PemEncodingHelper.EncodeWithCharset(Asn1Codec.PemEncodingHelper.DecodeDefault(collected.B()), "ISO-2022-JP"));
		}

		/// <summary>
		/// Reverses the format 4 encode: the whole input is decoded from ISO-2022-JP by
		/// DecodeWithCharsetStrict and written as UTF-8.
		/// </summary>
		internal void DecodeUtf7Legacy() {
			ByteBuffer collected = new ByteBuffer();
			byte[] buffer = new byte[1000];
			int count;
			while ((count = input.Read(buffer)) != -1) {
				UpdateProgress();
				collected.n(buffer, 0, count);
			}
			output.Write(EncodingUtilities.EncodeUtf8(Asn1Codec.PemEncodingHelper.DecodeWithCharsetStrict(collected.B(), "ISO-2022-JP")));
		}

		/// <summary>
		/// Writes uuencoded output: a "begin &lt;mode&gt; &lt;name&gt;" line, lines of up to 45
		/// input bytes, then a line holding only '`', then "end". Each line starts with its byte
		/// count plus 32 and carries four characters per 3 bytes. Each character is a 6-bit value
		/// plus 32, with 0 written as '`' (96). Example: "Cat" gives the line "#0V%T".
		/// </summary>
		internal void EncodeYenc() {
			StreamWrapper target = output;
			string[] header = new string[5];
			header[0] = "begin ";
			header[1] = options.O;
			header[2] = " ";
			header[3] = fileName;
			header[4] = "\r\n";
			target.Write(EncodingUtilities.EncodeUtf8(CommandBase.JoinParts(header, 892, '͍')));
			int count;
			while ((count = input.ReadBlock(chunk, 0, 45)) != -1) {
				UpdateProgress();
				// The loop always takes three bytes, so zeroing the two bytes past the data makes
				// a final 1- or 2-byte group encode with zero bits.
				chunk[count + 1] = 0;
				chunk[count] = 0;
				lineBuffer[0] = (byte)(count + 32);
				readIndex = 0;
				writeIndex = 1;
				while (readIndex < count) {
					int value = chunk[readIndex] >> 2;
					lineBuffer[writeIndex++] = (byte)(value == 0 ? 96 : value + 32);
					value = (chunk[readIndex] & 3) << 4 | (chunk[readIndex + 1] & 255) >> 4;
					lineBuffer[writeIndex++] = (byte)(value == 0 ? 96 : value + 32);
					value = (chunk[readIndex + 1] & 15) << 2 | (chunk[readIndex + 2] & 255) >> 6;
					lineBuffer[writeIndex++] = (byte)(value == 0 ? 96 : value + 32);
					value = chunk[readIndex + 2] & 63;
					lineBuffer[writeIndex++] = (byte)(value == 0 ? 96 : value + 32);
					readIndex += 3;
				}
				lineBuffer[writeIndex++] = 13;
				lineBuffer[writeIndex++] = LineFeedCode;
				output.WriteRange(lineBuffer, 0, writeIndex);
			}
			output.Write(EncodingUtilities.EncodeUtf8("`\r\nend\r\n"));
		}

		/// <summary>
		/// Decodes uuencoded lines from chunk, which ReadHeaderLines left starting at the first
		/// data line, and stops at a line whose length character is '`'. The first character gives
		/// the byte count plus 32, and every four characters give three bytes. Only the counted
		/// bytes are written, so filler is dropped. Example: "#0V%T" gives 3 bytes, "Cat".
		/// </summary>
		internal void DecodeYenc() {
			int firstLength = 32767;
			bool shortLineSeen = false;
			try {
				while (chunk[0] != 96) {
					int lineBytes = chunk[0] - 32;
					// firstLength records the first line's count; any later, shorter line sets
					// shortLineSeen, marking the last data line.
					if (lineBytes < firstLength) {
						if (firstLength == 32767) {
							firstLength = lineBytes;
						} else {
							shortLineSeen = true;
						}
					}
					readIndex = 1;
					writeIndex = 0;
					while (writeIndex < lineBytes) {
						int first = chunk[readIndex++];
						first = first == 96 ? 0 : first - 32;
						int second = chunk[readIndex++];
						second = second == 96 ? 0 : second - 32;
						lineBuffer[writeIndex++] = (byte)((first << 2) + (second >> 4));
						int third = chunk[readIndex++];
						third = third == 96 ? 0 : third - 32;
						lineBuffer[writeIndex++] = (byte)((second << 4) + (third >> 2));
						int fourth = chunk[readIndex++];
						fourth = fourth == 96 ? 0 : fourth - 32;
						lineBuffer[writeIndex++] = (byte)((third << 6) + fourth);
					}
					output.WriteRange(lineBuffer, 0, lineBytes);
					// Skips LF or CRLF, then slides what is left to the front of chunk and refills
					// the freed bytes, so the next line starts at chunk[0].
					if (chunk[readIndex] == LineFeedCode) {
						readIndex++;
					} else if (chunk[readIndex] == 13 && chunk[readIndex + 1] == LineFeedCode) {
						readIndex += 2;
					}
					if (readIndex < 63) {
						ArrayUtil.m(chunk, readIndex, chunk, 0, 63 - readIndex);
					}
					int read = input.ReadBlock(chunk, 63 - readIndex, readIndex);
					UpdateProgress();
					// When input gives nothing, one more pass is still allowed over bytes already
					// in chunk unless a short line was seen; the second empty read ends the loop.
					if (read <= 0) {
						if (shortLineSeen) {
							break;
						}
						shortLineSeen = true;
					}
				}
			} catch (Exception) {
				throw new CodecException(1, "Protocol error.");
			}
		}

		/// <summary>
		/// Printable ASCII except '=', plus tab, passes unescaped; every other byte becomes =XX.
		/// </summary>
		private static bool IsQuotedPrintableSafe(int value) {
			return value >= 32 && value <= 60 || value >= 62 && value <= 126 || value == 9;
		}

		/// <summary>
		/// Ends the current output line and switches lineBuffer to the other buffer. Over 76 bytes
		/// it makes a soft break: the split falls at 75, or earlier at an '=' found from index 73,
		/// so an =XX escape is never cut. The rest moves to the other buffer and the line ends with
		/// '='. Example: 77 bytes with "=3D" at 74 split at 74. Otherwise it makes a hard break,
		/// and a trailing space or tab is rewritten as =20 or =09.
		/// </summary>
		private void FlushQuotedLine() {
			int length = 75;
			lineBufferIndex = 1 - lineBufferIndex;
			byte[] next = lineBuffers[lineBufferIndex];
			if (writeIndex > 76) {
				for (int i = 73; i < writeIndex - 2; i++) {
					if (lineBuffer[i] == 61) {
						length = i;
						break;
					}
				}
				writeIndex -= length;
				ArrayUtil.m(lineBuffer, length, next, 0, writeIndex);
				lineBuffer[length++] = 61;
			} else if (writeIndex > 0) {
				length = writeIndex;
				writeIndex = 0;
				byte last = lineBuffer[length - 1];
				if (last == 32 || last == 9) {
					lineBuffer[length - 1] = 61;
					lineBuffer[length++] = (byte)upperHexDigits[last >> 4 & 15];
					lineBuffer[length++] = (byte)upperHexDigits[last & 15];
				}
			} else {
				length = 0;
			}
			lineBuffer[length++] = 13;
			lineBuffer[length++] = LineFeedCode;
			output.WriteRange(lineBuffer, 0, length);
			lineBuffer = next;
		}

		/// <summary>
		/// Quoted-printable encoder. Input CRLF pairs become hard line breaks through
		/// FlushQuotedLine, other bytes are copied or written as =XX with uppercase digits, and
		/// lines over 76 bytes get soft breaks. Bytes left at the end are written without a CRLF.
		/// </summary>
		internal void DecodeBase64Lines() {
			int current = input.ReadByte();
			int next = LineFeedCode;
			writeIndex = 0;
			while (current != -1) {
				// A CR is a line break only when an LF follows. The byte read to check this stays
				// in next and becomes current on the next pass, while the CR itself is written as
				// =0D.
				if (current == 13 && (next = input.ReadByte()) == LineFeedCode) {
					UpdateProgress();
					FlushQuotedLine();
					current = input.ReadByte();
					UpdateProgress();
					continue;
				}
				if (IsQuotedPrintableSafe(current)) {
					lineBuffer[writeIndex++] = (byte)current;
				} else {
					lineBuffer[writeIndex++] = 61;
					lineBuffer[writeIndex++] = (byte)upperHexDigits[current >> 4 & 15];
					lineBuffer[writeIndex++] = (byte)upperHexDigits[current & 15];
				}
				if (writeIndex > 76) {
					FlushQuotedLine();
				}
				if (next == LineFeedCode) {
					current = input.ReadByte();
				} else {
					current = next;
				}
				UpdateProgress();
				// LF in next means no look-ahead byte is pending.
				next = LineFeedCode;
			}
			if (writeIndex > 0) {
				output.WriteRange(lineBuffer, 0, writeIndex);
			}
		}

		internal void DecodeHexLines() {
			DecodeHexCore(false);
		}

		/// <summary>
		/// Quoted-printable decoder. Bytes other than '=' are copied, "=XX" with hex digits in
		/// either case becomes one byte, and "=" followed by CRLF is a soft break that writes
		/// nothing. When lenient, malformed sequences are written as they came; otherwise they
		/// raise code 1.
		/// </summary>
		internal void DecodeHexCore(bool lenient) {
			byte[] pair = new byte[2];
			int current;
			while ((current = input.ReadByte()) != -1) {
				UpdateProgress();
				if (current != 61) {
					output.Write(current);
					continue;
				}
				int next = input.ReadByte();
				if (next == -1) {
					return;
				}
				UpdateProgress();
				// A doubled '=' must be followed by CRLF; the byte after that CRLF is then taken
				// as the first of the escape pair below.
				if (next == 61) {
					int count = input.Read(pair);
					UpdateProgress();
					try {
						if (count != 2) {
							throw new CodecException(1, "Protocol error.");
						}
						if (pair[0] == 13 && pair[1] == LineFeedCode) {
							if ((next = input.ReadByte()) == -1) {
								throw new CodecException(1, "Protocol error.");
							}
							UpdateProgress();
						} else {
							throw new CodecException(1, "Protocol error.");
						}
					} catch (CodecException ex) {
						if (lenient && ex.GetCode() == 1) {
							output.Write(current);
							output.Write(next);
							output.WriteRange(pair, 0, count);
							continue;
						}
						throw;
					}
				}
				pair[0] = (byte)next;
				if ((next = input.ReadByte()) == -1) {
					throw new CodecException(1, "Protocol error.");
				}
				pair[1] = (byte)next;
				UpdateProgress();
				if (pair[0] == 13 && pair[1] == LineFeedCode) {
					continue;
				}
				bool firstHex = pair[0] >= 48 && pair[0] <= 57 || pair[0] >= 65 && pair[0] <= 70 || pair[0] >= 97 && pair[0] <= 102;
				bool secondHex = pair[1] >= 48 && pair[1] <= 57 || pair[1] >= 65 && pair[1] <= 70 || pair[1] >= 97 && pair[1] <= 102;
				if (firstHex && secondHex) {
					// Subtracting 87, 55 or 48 maps 'a'–'f', 'A'–'F' and '0'–'9' to their values,
					// so '3' and 'D' give 0x3D.
					int value = (byte)(((pair[0] - (pair[0] > 96 ? 87 : pair[0] > 64 ? 55 : 48)) << 4) & 240);
					value |= (byte)((pair[1] - (pair[1] > 96 ? 87 : pair[1] > 64 ? 55 : 48)) & 15);
					output.Write(value);
				} else if (lenient) {
					output.Write(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("="));
					output.Write(pair);
				} else {
					throw new CodecException(1, "Protocol error.");
				}
			}
		}

		/// <summary>
		/// Creates the named algorithm through TeaCipher.CreateHashAlgorithm and gets the digest
		/// from ByteBuffer.N over input.BaseStream. The digest is written as hex text in the case
		/// set by options.w when options.N is true (the default), or as raw bytes otherwise. Any
		/// failure becomes a CodecException.
		/// </summary>
		internal void ComputeHash(string algorithm) {
			try {
				HashAlgorithm hash = TeaCipher.CreateHashAlgorithm<string>(algorithm, 492, 479) as HashAlgorithm;
				byte[] digest = ByteBuffer.N<Stream, HashAlgorithm>(hash, input.BaseStream, '<', 1);
				if (options.N) {
					output.Write(EncodeHex(digest, options.w));
				} else {
					output.Write(digest);
				}
			} catch (Exception ex) {
				throw new CodecException(ex);
			}
		}

		/// <summary>
		/// options.w picks uppercase hex digits for digests, hex output and %XX escapes, and is
		/// passed to LongToTextFlag for yEnc CRC text.
		/// </summary>
		public void SetComputeCrc(bool value) {
			options.w = value;
		}

		/// <summary>
		/// The hex buffer is twice the block size, so each 4096-byte block is encoded whole.
		/// </summary>
		private void EncodeHexData() {
			try {
				byte[] buffer = new byte[4096];
				byte[] hex = new byte[buffer.Length * 2];
				int count;
				while ((count = input.ReadBlock(buffer, 0, buffer.Length)) > 0) {
					UpdateProgress();
					count = EncodeHexInto(buffer, 0, hex, 0, count, options.w);
					output.WriteRange(hex, 0, count);
				}
			} catch (Exception ex) {
				throw new CodecException(ex);
			}
		}

		public static byte[] EncodeHex(byte[] data, bool upperCase) {
			return EncodeHexRange(data, 0, data.Length, upperCase);
		}

		/// <summary>
		/// A count past the end of data is cut to what is there.
		/// </summary>
		public static byte[] EncodeHexRange(byte[] data, int offset, int count, bool upperCase) {
			if (offset + count > data.Length) {
				count = data.Length - offset;
			}
			byte[] result = new byte[count * 2];
			EncodeHexInto(data, offset, result, 0, count, upperCase);
			return result;
		}

		/// <summary>
		/// Clamps count to both the source and the room left in target, then returns the characters
		/// written, twice the bytes used. Example: 0xAB with upperCase writes 'A' and 'B' and
		/// returns 2.
		/// </summary>
		public static int EncodeHexInto(byte[] data, int offset, byte[] target, int targetOffset, int count, bool upperCase) {
			if (offset + count > data.Length) {
				count = data.Length - offset;
			}
			if (targetOffset + count * 2 > target.Length) {
				count = (target.Length - targetOffset) / 2;
			}
			char[] digits = upperCase ? upperHexDigits : lowerHexDigits;
			int end = offset + count;
			for (; offset < end; offset++) {
				byte value = data[offset];
				target[targetOffset++] = (byte)digits[value >> 4 & 15];
				target[targetOffset++] = (byte)digits[value & 15];
			}
			return count * 2;
		}

		private void DecodeHexData() {
			ConvertStream(input, output, this);
		}

		/// <summary>
		/// Decodes a whole array of hex characters into bytes, two characters per byte.
		/// </summary>
		public static byte[] DecodeBytes(byte[] data) {
			return ConvertBytes(data, 0, data.Length);
		}

		public static byte[] ConvertBytes(byte[] data, int offset, int count) {
			ExecBuffer target = new ExecBuffer();
			ByteArrayReadStream source = new ByteArrayReadStream(data, offset, count);
			byte[] result;
			try {
				ConvertStream(source, target, null);
				result = target.p();
			} finally {
				try {
					target.Flush();
				} catch (IOException) {
				}
			}
			return result;
		}

		/// <summary>
		/// Hex decoder shared by the format 8 decode, where owner is set so progress moves, and
		/// ConvertBytes, where owner is null. Every read must have an even length because two
		/// characters make one byte. Any failure, including that check, comes out as a
		/// CodecException.
		/// </summary>
		public static void ConvertStream(StreamWrapper source, StreamWrapper target, Transcoder owner) {
			try {
				byte[] buffer = new byte[4096];
				byte[] decoded = new byte[buffer.Length / 2];
				int count;
				while ((count = source.Read(buffer)) > 0) {
					if (count % 2 != 0) {
						throw new CodecException(1, "Invalid HEX-encoded data.");
					}
					if (owner != null) {
						owner.UpdateProgress();
					}
					int length = DecodeHex(buffer, 0, decoded, 0, count);
					target.WriteRange(decoded, 0, length);
				}
			} catch (Exception ex) {
				throw new CodecException(ex);
			}
		}

		/// <summary>
		/// Converts count characters, two per byte with the high digit first, by the same
		/// subtract-87/55/48 rule as DecodeHexCore, and returns the number of bytes written.
		/// </summary>
		private static int DecodeHex(byte[] data, int offset, byte[] target, int targetOffset, int count) {
			int written = 0;
			for (int i = 0; i < count; i += 2) {
				int value = data[offset + i];
				target[targetOffset + written] = (byte)(((value - (value > 96 ? 87 : value > 64 ? 55 : 48)) << 4) & 240);
				value = data[offset + i + 1];
				target[targetOffset + written] |= (byte)((value - (value > 96 ? 87 : value > 64 ? 55 : 48)) & 15);
				written++;
			}
			return written;
		}

		/// <summary>
		/// Example: "ff" at offset gives 255.
		/// </summary>
		public static byte HexByteAt(byte[] data, int offset) {
			byte[] result = new byte[1];
			DecodeHex(data, offset, result, 0, 2);
			return result[0];
		}

		/// <summary>
		/// Reads the whole input and replaces references between '&amp;' and ';'. lt, gt, apos,
		/// quot and amp match in any case, and names starting with '#' go through CodePointText.
		/// Unknown names stay as written. A '&amp;' inside a reference emits the text so far
		/// literally and starts over, and a reference cut off by the end of input is kept
		/// literally. Example: "a &amp;lt; b &amp;foo;" becomes "a &lt; b &amp;foo;".
		/// </summary>
		private void DecodeHtml() {
			ByteBuffer collected = new ByteBuffer();
			byte[] buffer = new byte[1000];
			int count;
			while ((count = input.Read(buffer)) != -1) {
				UpdateProgress();
				collected.n(buffer, 0, count);
			}
			string text = Asn1Codec.PemEncodingHelper.DecodeAsciiText(collected.B());
			TextBuilder result = new TextBuilder();
			TextBuilder entity = new TextBuilder();
			bool inEntity = false;
			for (int i = 0; i < AtomFeedWriter3.GetStringLength<string>(text, '8', 68); i++) {
				char c = KeyParser.GetCharAt<string>(text, i, 648, 'ʎ');
				if (inEntity) {
					if (c == ';') {
						string name = MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(entity, 860, 835);
						if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "#", 23, 102)) {
							int code = GcmState.w<string>(ByteConverter.SubstringFromIndex(name, 1), 999, 971);
							result.AppendString(CodePointText(code));
						} else if (ByteConverter.EqualsIgnoreCase(name, "lt")) {
							result.AppendChar('<');
						} else if (ByteConverter.EqualsIgnoreCase(name, "gt")) {
							result.AppendChar('>');
						} else if (ByteConverter.EqualsIgnoreCase(name, "apos")) {
							result.AppendChar('\'');
						} else if (ByteConverter.EqualsIgnoreCase(name, "quot")) {
							result.AppendChar('"');
						} else if (ByteConverter.EqualsIgnoreCase(name, "amp")) {
							result.AppendChar('&');
						} else {
							result.AppendChar('&');
							result.AppendString(name);
							result.AppendChar(';');
						}
						inEntity = false;
						entity.SetLength(0);
					} else if (c == '&') {
						result.AppendChar('&');
						result.AppendString(entity.ToString());
						entity.SetLength(0);
					} else {
						entity.AppendChar(c);
					}
				} else if (c == '&') {
					inEntity = true;
				} else {
					result.AppendChar(c);
				}
			}
			if (inEntity) {
				result.AppendChar('&');
				result.AppendString(entity.ToString());
			}
			output.Write(stateLock.g(result.ToString()));
		}

		/// <summary>
		/// Turns the input into text through stateLock.j, and writes nothing when that gives null.
		/// It then writes &lt; &gt; ' " &amp; as named entities and every character above 127 as a
		/// numeric reference. A valid surrogate pair becomes one reference to its combined code
		/// point. All other characters pass unchanged, and the result is written as UTF-8.
		/// </summary>
		private void EncodeHtml() {
			ByteBuffer collected = new ByteBuffer();
			byte[] buffer = new byte[1000];
			int count;
			while ((count = input.Read(buffer)) != -1) {
				UpdateProgress();
				collected.n(buffer, 0, count);
			}
			string text = stateLock.j(collected.B());
			if (text == null) {
				return;
			}
			TextBuilder result = new TextBuilder(AtomFeedWriter3.GetStringLength<string>(text, 'Ⱥ', 582));
			for (int i = 0; i < text.Length; i++) {
				char c = KeyParser.GetCharAt<string>(text, i, 118, 'p');
				if (c > 127) {
					// A character below 256, or one at the very end, never looks for a following
					// low surrogate.
					if (c < 256 || i >= AtomFeedWriter3.GetStringLength<string>(text, 'Ū', 278) - 1) {
						result.AppendString(FeedSource.ConcatParts<object, object, object>("&#", (int)c, ";", ')', 123));
					} else {
						char low = KeyParser.GetCharAt<string>(text, i + 1, 842, '͌');
						if (BlockCipher64.IsSurrogatePairs(c, low, '̦', '̺')) {
							result.AppendString(FeedSource.ConcatParts<object, object, object>("&#", CombineSurrogates(c, low), ";", '«', 249));
							i++;
						} else {
							result.AppendString(FeedSource.ConcatParts<object, object, object>("&#", (int)c, ";", 'Ĥ', 374));
						}
					}
				} else if (c < ' ' && (c == '\t' || c == '\n' || c == '\r')) {
					result.AppendChar(c);
				} else {
					switch (c) {
						case '<':
							result.AppendString("&lt;");
							break;
						case '>':
							result.AppendString("&gt;");
							break;
						case '\'':
							result.AppendString("&apos;");
							break;
						case '"':
							result.AppendString("&quot;");
							break;
						case '&':
							result.AppendString("&amp;");
							break;
						default:
							result.AppendChar(c);
							break;
					}
				}
			}
			output.Write(EncodingUtilities.EncodeUtf8(result.ToString()));
		}

		private static int CombineSurrogates(char high, char low) {
			return SplitFileWriter.ToCodePoint(high, low, 687, 736);
		}

		private static string CodePointText(int code) {
			return BlockCipherEncryptor.CodePointToText(code, 374, 258) as string;
		}

		/// <summary>
		/// Converts each block of up to 2048 bytes from the Encoding given by BlockSizeReader.I to
		/// the one from EncodingUtilities.GetDotNetVersionString; ConvertToCharset uses the same
		/// pair the other way round.
		/// </summary>
		private void ConvertFromCharset() {
			byte[] buffer = new byte[2048];
			int count;
			while ((count = input.ReadBlock(buffer, 0, buffer.Length)) > 0) {
				UpdateProgress();
				byte[] converted = DsaKeyReader.ConvertBytes<Encoding, Encoding>(BlockSizeReader.I('2', 102), EncodingUtilities.GetDotNetVersionString(), buffer, 0, count, 797, 865);
				output.WriteRange(converted, 0, converted.Length);
			}
		}

		private void ConvertToCharset() {
			byte[] buffer = new byte[2048];
			int count;
			while ((count = input.ReadBlock(buffer, 0, buffer.Length)) > 0) {
				UpdateProgress();
				byte[] converted = DsaKeyReader.ConvertBytes<Encoding, Encoding>(EncodingUtilities.GetDotNetVersionString(), BlockSizeReader.I('ɰ', 548), buffer, 0, count, 530, 622);
				output.WriteRange(converted, 0, converted.Length);
			}
		}

		/// <summary>
		/// UTF-7 decoder. Text outside a shift run is copied. Bytes between the start marker ('+',
		/// or '&amp;' when options.Y is set) and '-' are Base64 for UTF-16 characters. Output goes
		/// to the stream, or, when text is given, into the returned string; the streaming form
		/// returns an empty string. Example: "Hi+AKM-" gives "Hi£".
		/// </summary>
		internal string EncodeBase64Text(string text) {
			byte[] markers = new byte[2];
			markers[0] = 43;
			markers[1] = 45;
			if (options.Y) {
				markers[0] = 38;
			}
			TextBuilder result = new TextBuilder();
			ByteBuffer pending = new ByteBuffer();
			bool inBase64 = false;
			ExecBuffer decoded = new ExecBuffer();
			StreamWrapper source = input;
			bool streaming = true;
			if (text != null) {
				streaming = false;
				source = new ByteArrayReadStream(EncodingUtilities.EncodeUtf8(text));
			}
			while (true) {
				if (streaming) {
					UpdateProgress();
				}
				int value = source.ReadByte();
				if (value < 0) {
					return MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(result, 390, 409);
				}
				// Input is read as 7-bit: the top bit of each byte is dropped.
				byte b = (byte)(value & 127);
				if (!inBase64 && b == markers[0]) {
					inBase64 = true;
					pending.O();
				} else if (inBase64 && b == markers[1]) {
					inBase64 = false;
					// A marker followed directly by '-' stands for the marker character itself.
					if (pending.U() == 0) {
						if (streaming) {
							output.Write((int)markers[0]);
						} else {
							result.AppendChar((char)(markers[0] & 255));
						}
					} else {
						// The run is padded with '=' to a multiple of 4 so DecodeBase64Stream
						// keeps its last partial group. Every two decoded bytes then form one
						// UTF-16 character, high byte first.
						while (pending.U() % 4 != 0) {
							pending.D(61);
						}
						ByteArrayReadStream encodedSource = new ByteArrayReadStream(pending.B());
						decoded.H();
						this.DecodeBase64Stream(encodedSource, decoded, false);
						byte[] bytes = decoded.p();
						TextBuilder chars = new TextBuilder();
						for (int i = 0; i < bytes.Length; i += 2) {
							chars.AppendChar((char)((bytes[i] & 255) << 8 | bytes[i + 1] & 255));
						}
						if (streaming) {
							output.Write(EncodingUtilities.EncodeUtf8(MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(chars, 491, 500)));
						} else {
							result.AppendString(MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(chars, 620, 627));
						}
					}
				} else if (!inBase64) {
					if (streaming) {
						output.Write((int)b);
					} else {
						result.AppendChar((char)(b & 255));
					}
				} else {
					// Modified UTF-7 uses ',' where Base64 has '/'.
					if (options.Y && b == 44) {
						b = 47;
					}
					pending.D(b);
				}
			}
		}

		/// <summary>
		/// UTF-7 encoder. Characters in the direct set are written as they are. All others gather
		/// as UTF-16 byte pairs, which FlushBase64 writes as one shift run before the next direct
		/// character or at the end. The source is text when given, else the whole input through
		/// stateLock.j, in which case output goes to the stream.
		/// </summary>
		internal string EncodeQuotedText(string text) {
			ByteBuffer collected = new ByteBuffer();
			ByteBuffer result = new ByteBuffer();
			string source;
			bool streaming;
			if (text != null) {
				source = text;
				streaming = false;
			} else {
				byte[] buffer = new byte[1000];
				int count;
				while ((count = input.Read(buffer)) != -1) {
					UpdateProgress();
					collected.n(buffer, 0, count);
				}
				source = stateLock.j(collected.B());
				streaming = true;
			}
			if (source == null) {
				return result.S();
			}
			byte[] markers = new byte[2];
			markers[0] = 43;
			markers[1] = 45;
			if (options.Y) {
				markers[0] = 38;
			}
			byte[] pair = new byte[2];
			ByteBuffer pending = new ByteBuffer();
			for (int i = 0; i < AtomFeedWriter3.GetStringLength<string>(source, 'F', 58); i++) {
				pair[0] = (byte)(KeyParser.GetCharAt<string>(source, i, 152, '\u009E') >> 8);
				pair[1] = (byte)KeyParser.GetCharAt<string>(source, i, 875, 'ͭ');
				// A character with a non-zero high byte always joins the pending run as its two
				// bytes.
				if (pair[0] != 0) {
					pending.I(pair);
					continue;
				}
				// The marker character itself is written as the marker pair, "+-" or "&-".
				if (pair[1] == markers[0]) {
					if (streaming) {
						output.Write(this.FlushBase64(pending, markers));
						output.Write(markers);
					} else {
						result.I(this.FlushBase64(pending, markers));
						result.I(markers);
					}
					continue;
				}
				bool direct;
				// Modified UTF-7 writes all printable ASCII directly. Standard UTF-7 writes only
				// letters, digits, ' ( ) , - . / : ?, space, tab, CR and LF directly.
				if (options.Y) {
					direct = pair[1] >= 32 && pair[1] <= 126;
				} else {
					direct = pair[1] >= 39 && pair[1] <= 41 || pair[1] >= 44 && pair[1] <= 58 || pair[1] == 63 || pair[1] >= 65 && pair[1] <= 90 || pair[1] >= 97 && pair[1] <= 122;
					if (!direct) {
						direct = pair[1] == 32 || pair[1] == 9 || pair[1] == 13 || pair[1] == LineFeedCode;
					}
				}
				if (direct) {
					if (streaming) {
						output.Write(this.FlushBase64(pending, markers));
						output.Write((int)pair[1]);
					} else {
						result.I(this.FlushBase64(pending, markers));
						result.D((ushort)(pair[1] & 255));
					}
					continue;
				}
				pending.I(pair);
			}
			if (streaming) {
				output.Write(this.FlushBase64(pending, markers));
			} else {
				result.I(this.FlushBase64(pending, markers));
			}
			return result.S();
		}

		/// <summary>
		/// Wraps pending UTF-16 bytes as the start marker, unpadded Base64 and '-', so one '£' (00
		/// A3) gives "+AKM-". In modified mode '/' in the result becomes ','. pending.O() is called
		/// only after pending.B() has been encoded.
		/// </summary>
		private byte[] FlushBase64(ByteBuffer pending, byte[] markers) {
			if (pending == null || pending.U() <= 0) {
				return Asn1Codec.SessionBase.EmptyBytes;
			}
			ByteArrayReadStream source = new ByteArrayReadStream(pending.B());
			ExecBuffer target = new ExecBuffer();
			target.Write((int)markers[0]);
			this.EncodeBase64(source, target, false, false, false);
			target.Write((int)markers[1]);
			byte[] encoded = target.p();
			if (options.Y) {
				for (int i = 0; i < encoded.Length; i++) {
					if (encoded[i] == 47) {
						encoded[i] = 44;
					}
				}
			}
			pending.O();
			return encoded;
		}

		/// <summary>
		/// Splits outputFileName on '-', builds the matching keyed algorithm with pendingBytes as
		/// key, and writes the raw digest of the input. An unknown name, or any other failure,
		/// comes out as code 19 with the underlying message.
		/// </summary>
		private void ComputeHmac() {
			try {
				object hmac = null;
				string[] parts = Asn1Codec.PemEncodingHelper.SplitWithOptions(outputFileName, "-", true);
				int sizeIndex = 1;
				if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(HashSha1, parts[0])) {
					hmac = new Sha1Hash(pendingBytes);
				} else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(HashMd5, parts[0])) {
					hmac = new HmacMd5(pendingBytes);
				} else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(HashRipemd160, parts[0])) {
					hmac = new RipemdAlgorithm(pendingBytes);
				} else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(HashShaPrefix, parts[0]) && parts.Length == 2) {
					sizeIndex = 2;
					if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase("224", parts[1])) {
						hmac = new Sha224Hash(pendingBytes);
					} else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase("256", parts[1])) {
						hmac = new Sha256Hash(pendingBytes);
					} else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase("384", parts[1])) {
						hmac = new Sha384Hash(pendingBytes);
					} else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase("512", parts[1])) {
						hmac = new Sha512Hash(pendingBytes);
					}
				}
				if (hmac as KeyedHashAlgorithm == null) {
					throw new CodecException(UnsupportedErrorCode, Pbkdf2.JoinStrings<string, string, string>("HMAC algorithm \"", parts[0], "\" is not supported.", 'ú', 'ò'));
				}
				byte[] digest = ByteBuffer.N<Stream, HashAlgorithm>(hmac as KeyedHashAlgorithm, (Stream)input, 'ɴ', 585);
				int length = digest.Length;
				// A trailing part gives an output size in bits: "SHA1-96" keeps min(20, 96/8) = 12
				// bytes of the digest.
				if (parts.Length > sizeIndex) {
					length = SpecialFolderEntry.Minimum(length, GcmState.w<string>(parts[sizeIndex], 515, 559) / 8, 418, 437);
				}
				output.WriteRange(digest, 0, length);
			} catch (Exception ex) {
				throw new CodecException(UnsupportedErrorCode, CodecException.GetMessage(ex));
			}
		}

		/// <summary>
		/// Builds the =ybegin line; part 0 leaves out the part field, as used for single-part
		/// output.
		/// </summary>
		private string BuildYencBegin(int part, int line, long size, string name) {
			TextBuilder header = new TextBuilder("=ybegin");
			if (part > 0) {
				header.AppendString(Sha256Hash.ConcatPair<object, object>(" part=", part, 'Ħ', 'ő'));
			}
			header.AppendString(Sha256Hash.ConcatPair<object, object>(" line=", line, 'ş', 'Ĩ'));
			header.AppendString(Sha256Hash.ConcatPair<object, object>(" size=", size, 'i', '\u001E'));
			if (AtomFeedWriter3.GetStringLength<string>(name, 'Ĳ', 334) > 0) {
				header.AppendString(" name=" + name);
			}
			return header.ToString();
		}

		/// <summary>
		/// The crc32 field appears only when crc is given.
		/// </summary>
		private string BuildYencEnd(long size, Crc32Checksum crc) {
			string line = Sha256Hash.ConcatPair<object, object>("=yend size=", size, 'ʪ', '˝');
			if (crc != null) {
				line = Pbkdf2.JoinStrings<string, string, string>(line, " crc32=", Asn1Codec.PemEncodingHelper.LongToTextFlag(crc.W(), 4, options.w), 'Ϧ', 'Ϯ');
			}
			return line;
		}

		/// <summary>
		/// begin is 1-based and end is inclusive: offset 0 with length 1000 gives "begin=1
		/// end=1000".
		/// </summary>
		private string BuildYencPart(long begin, long length) {
			object[] parts = new object[4];
			parts[0] = "=ypart begin=";
			parts[1] = begin + 1L;
			parts[2] = " end=";
			parts[3] = begin + length;
			return BreakException2.JoinParts(parts, 196, '\u0090');
		}

		/// <summary>
		/// Every part trailer carries pcrc32; crc32 is added only when totalCrc is passed, which
		/// EncodeMultipart does for the last part.
		/// </summary>
		private string BuildYencPartEnd(long part, long size, Crc32Checksum partCrc, Crc32Checksum totalCrc) {
			object[] parts = new object[6];
			parts[0] = "=yend size=";
			parts[1] = size;
			parts[2] = " part=";
			parts[3] = part;
			parts[4] = " pcrc32=";
			parts[5] = Asn1Codec.PemEncodingHelper.LongToTextFlag(partCrc.W(), 4, options.w);
			string line = BreakException2.JoinParts(parts, 400, 'Ǆ');
			if (totalCrc != null) {
				line = Pbkdf2.JoinStrings<string, string, string>(line, " crc32=", Asn1Codec.PemEncodingHelper.LongToTextFlag(totalCrc.W(), 4, options.w), 'Ï', 'Ç');
			}
			return line;
		}

		/// <summary>
		/// Reads exactly count bytes, passes each one through l to the given CRC objects, and
		/// writes it shifted by 42 modulo 256. Input that ends early throws, and EncodeMultipart
		/// wraps that as a CodecException.
		/// </summary>
		private void WriteYencData(long count, Crc32Checksum partCrc, Crc32Checksum totalCrc) {
			byte[] line = new byte[yencLineLength + 1];
			int length = 0;
			while (count > 0L) {
				int value = input.ReadByte();
				UpdateProgress();
				if (value == -1) {
					throw new Exception();
				}
				if (partCrc != null) {
					partCrc.l(value);
				}
				if (totalCrc != null) {
					totalCrc.l(value);
				}
				byte encoded = (byte)(value + 42);
				// 0, LF, CR and '=' after the shift are written as '=' followed by the value plus
				// 64; byte 214 shifts to 0 and goes out as "=@".
				if (encoded == 0 || encoded == 10 || encoded == 13 || encoded == 61) {
					line[length++] = 61;
					line[length++] = (byte)(encoded + 64);
				} else {
					line[length++] = encoded;
				}
				// A line ends once it reaches yencLineLength. An escape in the last position makes
				// that line one byte longer, which the extra byte in line allows for.
				if (length >= yencLineLength) {
					output.WriteRange(line, 0, length);
					output.Write(Asn1Codec.SessionBase.CrLfBytes);
					length = 0;
				}
				count--;
			}
			if (length > 0) {
				output.WriteRange(line, 0, length);
				output.Write(Asn1Codec.SessionBase.CrLfBytes);
			}
		}

		/// <summary>
		/// Writes yEnc output. With 2500 input bytes and a part size (totalTicks) of 1000, it
		/// writes three parts of 1000, 1000 and 500 bytes, with =ypart ranges 1–1000, 1001–2000 and
		/// 2001–2500, and only the last =yend carries crc32. When the size does not exceed
		/// totalTicks, or totalTicks is 0, it writes a single =ybegin/=yend pair without part
		/// fields.
		/// </summary>
		internal void EncodeMultipart() {
			try {
				// The input has to report its full size through Available(), since that size sets
				// the part boundaries and the size fields.
				long size = input.Available();
				Crc32Checksum totalCrc = retryLimit == CrcNone ? null : new Crc32Checksum();
				if (size > totalTicks && totalTicks > 0L) {
					long offset = 0L;
					int part = 1;
					while (offset < size) {
						Crc32Checksum partCrc = new Crc32Checksum();
						output.Write(stateLock.g(MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(BuildYencBegin(part, yencLineLength, size, fileName), "\r\n", 724, 687)));
						long length = offset + totalTicks > size ? size - offset : totalTicks;
						output.Write(stateLock.g(MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(BuildYencPart(offset, length), "\r\n", 299, 336)));
						WriteYencData(length, partCrc, totalCrc);
						string end = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(this.BuildYencPartEnd(part, length, partCrc, offset + length == size ? totalCrc : null), "\r\n", 185, 194);
						output.Write(stateLock.g(end));
						offset += length;
						part++;
					}
				} else {
					output.Write(stateLock.g(MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(BuildYencBegin(0, yencLineLength, size, fileName), "\r\n", 693, 718)));
					WriteYencData(size, null, totalCrc);
					string end = BuildYencEnd(size, totalCrc);
					output.Write(stateLock.g(end));
				}
			} catch (Exception ex) {
				throw new CodecException(ex);
			}
		}

		/// <summary>
		/// Throws code 1 naming the prefix when the check of line against prefix fails.
		/// </summary>
		private void RequirePrefix(string line, string prefix) {
			if (!ZipEntryMetadata.EvaluateStringCondition<string, string>(line, prefix, 237, 156)) {
				throw new CodecException(1, Pbkdf2.JoinStrings<string, string, string>("Protocol error. ", prefix, " not found.", 'ȝ', 'ȕ'));
			}
		}

		/// <summary>
		/// Reads the text after key up to the next space, else the next tab, else the end of line,
		/// and parses it with ParseHexLongAlt before casting to int. A missing key or a bad value
		/// raises code 1.
		/// </summary>
		private int ReadTrailerValue(string line, string key) {
			int index = CatchKeyword.CompareText<string, string>(line, key, 347, 367);
			if (index == -1) {
				throw new CodecException(1, "Protocol error. Trailer line does not contain a " + key + " value.");
			}
			int value;
			try {
				int end = SignedDataSequence.FindIndex<string, string>(line, " ", index + AtomFeedWriter3.GetStringLength<string>(key, '\u009D', 225), '˽', 731);
				if (end == -1) {
					end = SignedDataSequence.FindIndex<string, string>(line, "\t", index + AtomFeedWriter3.GetStringLength<string>(key, '\u001B', 103), 'ǩ', 463);
				}
				if (end == -1) {
					end = AtomFeedWriter3.GetStringLength<string>(line, 'ʍ', 753);
				}
				value = (int)Asn1Codec.PemEncodingHelper.ParseHexLongAlt(ByteConverter.Substring(line, index + AtomFeedWriter3.GetStringLength<string>(key, 'Đ', 364), end));
			} catch (Exception) {
				throw new CodecException(1, "Protocol error. Trailer line contains an invalid " + key + " value.");
			}
			return value;
		}

		/// <summary>
		/// Compares the trailer value with the low 32 bits of crc.W(); a mismatch raises code 1.
		/// </summary>
		private void VerifyCrc(string line, string key, Crc32Checksum crc) {
			if (this.ReadTrailerValue(line, key) != (int)crc.W()) {
				throw new CodecException(1, "Protocol error. Failed CRC32 verification.");
			}
		}

		/// <summary>
		/// Reverses WriteYencData for one line: an '=' takes the next byte minus 64, then 42 is
		/// subtracted, so "=}" gives 125 − 64 − 42 = 19. Each value goes to output and through l to
		/// partCrc and, when present, totalCrc.
		/// </summary>
		private void DecodeYencLine(byte[] line, int length, Crc32Checksum partCrc, Crc32Checksum totalCrc) {
			for (int i = 0; i < length; i++) {
				int value = line[i] == 61 ? line[++i] - 64 : line[i];
				try {
					value -= 42;
					output.Write(value);
					partCrc.l(value);
					if (totalCrc != null) {
						totalCrc.l(value);
					}
				} catch (Exception ex) {
					throw new CodecException(ex);
				}
			}
		}

		/// <summary>
		/// Reads yEnc input line by line. A =ybegin line starts each part, a =ypart line follows
		/// when the begin line has part=, and data lines run until =yend. Part trailers are checked
		/// against partCrc, and after the input ends the last trailer is checked against totalCrc
		/// according to retryLimit.
		/// </summary>
		internal void DecodeMultipart() {
			int stage = YencBegin;
			byte[] line = new byte[4096];
			int length = 0;
			string trailer = null;
			Crc32Checksum partCrc = new Crc32Checksum();
			Crc32Checksum totalCrc = retryLimit == CrcNone ? null : new Crc32Checksum();
			while (true) {
				int value;
				try {
					value = input.ReadByte();
					UpdateProgress();
				} catch (IOException ex) {
					throw new CodecException(ex);
				}
				if (value == -1) {
					if (length > 0) {
						trailer = Asn1Codec.PemEncodingHelper.DecodeAsciiRange(line, 0, length);
					}
					break;
				}
				// CR and LF both end a line and empty lines are skipped, so CRLF, LF and CR
				// endings all work.
				if (value != 13 && value != LineFeedCode) {
					line[length++] = (byte)value;
					continue;
				}
				if (length == 0) {
					continue;
				}
				string text = Asn1Codec.PemEncodingHelper.DecodeAsciiRange(line, 0, length);
				switch (stage) {
					case YencBegin:
						RequirePrefix(text, "=ybegin ");
						// The name is everything after " name=" to the end of the line, so it may
						// contain spaces.
						int nameIndex = CatchKeyword.CompareText<string, string>(text, " name=", 262, Asn1Codec.SessionBase.WriteFailureCode);
						fileName = nameIndex == -1 ? "" : ByteConverter.SubstringFromIndex(text, nameIndex + 6);
						stage = CatchKeyword.CompareText<string, string>(text, " part=", 147, 167) != -1 ? YencPart : YencData;
						break;
					case YencPart:
						RequirePrefix(text, "=ypart ");
						stage = YencData;
						break;
					case YencData:
						// A =yend line closes a part. With part= its pcrc32 is checked, a new
						// partCrc starts for the next part, and the line is kept as the trailer
						// for the whole-file check.
						if (ZipEntryMetadata.EvaluateStringCondition<string, string>(text, "=yend ", 536, 617)) {
							if (CatchKeyword.CompareText<string, string>(text, " part=", 289, 277) != -1) {
								this.VerifyCrc(text, " pcrc32=", partCrc);
							}
							partCrc = new Crc32Checksum();
							trailer = text;
							stage = YencBegin;
						} else {
							this.DecodeYencLine(line, length, partCrc, totalCrc);
						}
						break;
				}
				length = 0;
			}
			// CrcNone skips the final check, CrcLenient checks only when the last trailer holds a
			// readable crc32 value, and any other mode requires the check.
			switch (retryLimit) {
				case CrcNone:
					return;
				case CrcLenient:
					try {
						this.ReadTrailerValue(trailer, " crc32=");
					} catch (Exception) {
						return;
					}
					break;
			}
			this.VerifyCrc(trailer, " crc32=", totalCrc);
		}

		/// <summary>
		/// Does nothing when the constructor got no IProgressSink.
		/// </summary>
		public void NotifyProgress(int percent) {
			if (progressSink != null) {
				progressSink.OnProgress(percent);
			}
		}

		/// <summary>
		/// Shared by all instances and refilled by InitTables on every Reset.
		/// </summary>
		private static char[] base64Alphabet = new char[64];
		private static char[] base32Alphabet = new char[64];
		private static sbyte[] base64Values = new sbyte[128];
		private static sbyte[] base32Values = new sbyte[256];
		private static int base64ValuesLength = base64Values.Length;
		private static int base32ValuesLength = base32Values.Length;
		/// <summary>
		/// Digit sets picked by options.w or by the upperCase argument; quoted-printable escapes
		/// always use the uppercase set.
		/// </summary>
		private static char[] lowerHexDigits = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'};
		private static char[] upperHexDigits = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
	}
}
