/*
 * Holds one MIME body part: its header fields (type, disposition, transfer encoding, content ID,
 * names, boundary, charset) and a content source that is a byte array, a file path or a stream.
 * The Set methods split raw header values into these fields, and ProcessParts applies a parsed
 * header list. BuildHeaders reassembles the fields into a header list when none is stored. SetData
 * and SetSourceFile each clear the other's state, then infer a type and encoding from byte content
 * or from the file extension. When built with storeFully false and a codec, the content stays
 * pending until GetData or GetDnTag hands the entity to the codec once. The static tables are
 * shared by all instances, and numeric encoding indices refer to positions in EncodingNames.
 */
using System;
using System.Collections;
using System.IO;

namespace Asn1Codec {
	internal class MimeEntity : ConnectionBase {
		/// <summary>
		/// Order matters: index 1 is quoted-printable and index 2 is base64, which SetData,
		/// SetSourceFile and SetInputStream pick by number.
		/// </summary>
		private static string[] EncodingNames;
		/// <summary>
		/// Each of these characters, like any control character, is replaced by '_' in
		/// SanitizeFileName.
		/// </summary>
		private static char[] InvalidFileNameChars;
		/// <summary>
		/// Maps a lowercase file extension to a two-element array: content type first, then
		/// transfer encoding name.
		/// </summary>
		private static Hashtable ExtensionTypes;
		/// <summary>
		/// Filled either by ProcessParts from parsed headers or by BuildHeaders from the fields;
		/// GetHeaders rebuilds it only while it is empty.
		/// </summary>
		protected internal EntryList HeaderList;
		/// <summary>
		/// BuildHeaders appends these after the standard Content-* headers.
		/// </summary>
		protected internal EntryList ExtraHeaders;			// Holds the other headers present in the message
		protected internal string ContentType;					// The content type, e.g. 'application/octet-stream'
		protected internal string ExtraParameters;				// Extra stuff after the ';' in the content-type, e.g. "charset=iso-8859-1"
		protected internal string ContentId;					// The ID of the content
		protected internal string ContentDisposition;			// The disposition type before the ';', e.g. 'form-data'
		protected internal string DispositionParameters;		// Extra stuff after the ';' in the content-disposition besides name and filename
		protected internal string TransferEncoding;				// The content-transfer-encoding, e.g. 'base64'
		protected internal string FileName;					// The content's filename (from the content-disposition header)
		protected internal string Name;							// The name of the input element, e.g. "file1"
		protected internal string SourcePath;					// The path of the file holding the content
		protected internal string Boundary;					// The boundary delimiter (only valid if ContentType = multipart/*)
		protected internal string Charset;						// The charset from the content-type header
		protected internal StreamAdapter InputStream;		// A stream referencing the 'contents'
		protected internal StreamAdapter OutputStream;		// The stream that we save the message to
		public byte[] Data;									// The message contents
		public int EncodingIndex;								// Index into the encoding names, or -1
		/// <summary>
		/// False means Data is not filled yet and the content is still held by bodyCodec, to be
		/// pulled in by EnsureDecoded.
		/// </summary>
		protected internal bool IsDecoded;
		/// <summary>
		/// Set only by the storeFully constructor; it also steers file-name sanitizing and boundary
		/// quoting, and is dropped after decoding.
		/// </summary>
		private IBodyCodec bodyCodec;
		/// <summary>
		/// Starts at -1 and is set to 0 once EnsureDecoded has run.
		/// </summary>
		public long DecodedSize;
		/// <summary>
		/// Returned by GetDataSize while content is pending; after decoding it holds Data.Length.
		/// </summary>
		public long DataLength;
		/// <summary>
		/// Holds the flag behind Get/SetOptionFlag, which lets Describe detect a charset from the
		/// data when none is known.
		/// </summary>
		private ProxySettings.ProxyHolder optionHolder = new ProxySettings.ProxyHolder();

		// Create from a file
		public MimeEntity(string contentFile) {
			// Every constructor starts from these defaults; the setters test string Length, so
			// empty strings rather than nulls are required.
			HeaderList = new EntryList();
			ExtraHeaders = new EntryList();
			ContentType = "";
			ExtraParameters = "";
			ContentId = "";
			ContentDisposition = "";
			DispositionParameters = "";
			TransferEncoding = "";
			FileName = "";
			Name = "";
			SourcePath = "";
			Boundary = "";
			Charset = "";
			InputStream = null;
			OutputStream = null;
			Data = Defaults.EmptyBytes;
			EncodingIndex = -1;
			IsDecoded = true;
			bodyCodec = null;
			DecodedSize = -1;
			DataLength = -1;
			optionHolder.s = false;
			// With type and encoding still empty, SetSourceFile derives name, base64 encoding, an
			// attachment disposition and a type from the extension.
			LoadFromFile(contentFile);
		}

		// Create from a content stream
		public MimeEntity(StreamAdapter contentStream) {
			HeaderList = new EntryList();
			ExtraHeaders = new EntryList();
			ContentType = "";
			ExtraParameters = "";
			ContentId = "";
			ContentDisposition = "";
			DispositionParameters = "";
			TransferEncoding = "";
			FileName = "";
			Name = "";
			SourcePath = "";
			Boundary = "";
			Charset = "";
			InputStream = null;
			OutputStream = null;
			Data = Defaults.EmptyBytes;
			EncodingIndex = -1;
			IsDecoded = true;
			bodyCodec = null;
			DecodedSize = -1;
			DataLength = -1;
			optionHolder.s = false;
			// TransferEncoding is empty here, so SetInputStream picks base64.
			SetInputStream(contentStream);
		}

		// Create from a content stream and transfer encoding
		public MimeEntity(StreamAdapter contentStream, string transferEncoding) {
			HeaderList = new EntryList();
			ExtraHeaders = new EntryList();
			ContentType = "";
			ExtraParameters = "";
			ContentId = "";
			ContentDisposition = "";
			DispositionParameters = "";
			TransferEncoding = "";
			FileName = "";
			Name = "";
			SourcePath = "";
			Boundary = "";
			Charset = "";
			InputStream = null;
			OutputStream = null;
			Data = Defaults.EmptyBytes;
			EncodingIndex = -1;
			IsDecoded = true;
			bodyCodec = null;
			DecodedSize = -1;
			DataLength = -1;
			optionHolder.s = false;
			// Applied before SetInputStream so that a given encoding is kept instead of the base64
			// default.
			if (transferEncoding.Length > 0) SetTransferEncoding(transferEncoding);

			SetInputStream(contentStream);
		}

		// Create from a byte array (use default content-type)
		public MimeEntity(byte[] contentBytes) : this("", -1, contentBytes) {
		}

		// Create from header text and byte array
		public MimeEntity(string headers, byte[] contentBytes) : this(headers, -1, contentBytes) {
		}

		// Create from header text, encoding and byte array
		public MimeEntity(string headers, int encoding, byte[] contentBytes) {
			HeaderList = new EntryList();
			ExtraHeaders = new EntryList();
			ContentType = "";
			ExtraParameters = "";
			ContentId = "";
			ContentDisposition = "";
			DispositionParameters = "";
			TransferEncoding = "";
			FileName = "";
			Name = "";
			SourcePath = "";
			Boundary = "";
			Charset = "";
			InputStream = null;
			OutputStream = null;
			Data = Defaults.EmptyBytes;
			EncodingIndex = -1;
			IsDecoded = true;
			bodyCodec = null;
			DecodedSize = -1;
			DataLength = -1;
			optionHolder.s = false;
			// The text/plain default comes first so header text can replace it; while ContentType
			// stays non-empty, SetData skips its byte sniffing.
			SetContentType("text/plain");
			SetHeaderText(headers);
			// A negative index keeps the transfer encoding the header text gave.
			if (encoding >= 0)
				SetEncodingIndex(encoding);
			SetData(contentBytes);
		}

		// Create from no filename or byte array
		public MimeEntity() : this(true, (IBodyCodec)null) {
		}

		// Create from no filename or byte array
		public MimeEntity(bool storeFully, IBodyCodec storageController) {
			HeaderList = new EntryList();
			ExtraHeaders = new EntryList();
			ContentType = "";
			ExtraParameters = "";
			ContentId = "";
			ContentDisposition = "";
			DispositionParameters = "";
			TransferEncoding = "";
			FileName = "";
			Name = "";
			SourcePath = "";
			Boundary = "";
			Charset = "";
			InputStream = null;
			OutputStream = null;
			Data = Defaults.EmptyBytes;
			EncodingIndex = -1;
			IsDecoded = true;
			bodyCodec = null;
			DecodedSize = -1;
			DataLength = -1;
			optionHolder.s = false;
			// With storeFully false the content is deferred until GetData; the controller supplies
			// the option flag and an initial charset.
			IsDecoded = storeFully;
			bodyCodec = storageController;
			if (storageController != null) {
				SetOptionFlag(storageController.e());
				Charset = storageController.Dc();
			}
		}

		public bool GetOptionFlag() {
			return optionHolder.s;
		}

		public void SetOptionFlag(bool value) {
			optionHolder.s = value;
		}

		public string GetBoundary() {
			return Boundary;
		}

		public void SetBoundary(string boundary) {
			Boundary = boundary != null ? boundary : "";
		}

		/// <summary>
		/// Splits at the first ';' only when it is past position 0; otherwise the whole string
		/// becomes the type and the earlier parameters stay. Example: "attachment; filename=a.txt"
		/// gives type "attachment" and the rest goes to SetDispositionParameters.
		/// </summary>
		public void SetContentDisposition(string dispo) {
			int v;
			v = dispo.IndexOf(';');
			if (v > 0) {
				ContentDisposition = PemEncodingHelper.SubstringRange(dispo, 0, v);
				SetDispositionParameters(PemEncodingHelper.SubstringFrom(dispo, v + 1));
			}
			else
				ContentDisposition = dispo;
		}

		public string GetContentDisposition() {
			return ContentDisposition;
		}

		/// <summary>
		/// Pulls filename and name into their own fields and rejoins every other parameter, in its
		/// ToString form, with "; ". Example: "filename=x.txt; size=10" sets FileName to x.txt and
		/// leaves only the size parameter here.
		/// </summary>
		public void SetDispositionParameters(string cd) {
			DispositionParameters = "";
			EntryList v = (EntryList)Cookie2.ParseCookieHeader(cd);

			for (int i = 0; i < v.ItemCount(); i++) {
				Cookie2 param = (Cookie2)v.GetItem(i);
				if (param.MatchesName("filename")) {
					// Folded lines are unfolded first, then the name is sanitized only if the
					// codec asks for it.
					FileName = HeaderCollection.UnfoldLines(param.GetValue());
					FileName = NormalizeFileName(FileName);
				}
				else if (param.MatchesName("name")) {
					Name = HeaderCollection.UnfoldLines(param.GetValue());
				}
				else {
					if (DispositionParameters.Length > 0)
						DispositionParameters = DispositionParameters + "; ";
					DispositionParameters = DispositionParameters + param.ToString();
				}
			}
		}

		/// <summary>
		/// Sanitizes only when a codec is attached and its b() returns true; otherwise the name
		/// passes through unchanged.
		/// </summary>
		private string NormalizeFileName(string fileName) {
			return bodyCodec != null && bodyCodec.b() ? SanitizeFileName(fileName) : fileName;
		}

		/// <summary>
		/// Replaces each character with code 0–31 or found in InvalidFileNameChars by '_', so the
		/// length is unchanged. Example: "a/b:c.txt" becomes "a_b_c.txt".
		/// </summary>
		public static string SanitizeFileName(string fileName) {
			TextBuilder2 sb = new TextBuilder2(fileName);
			for (int i = 0; i < sb.Length; i++) {
				char ch = sb[i];
				bool invalid = false;
				if (ch <= 31)
					invalid = true;
				if (!invalid) {
					for (int j = 0; j < InvalidFileNameChars.Length; j++) {
						if (InvalidFileNameChars[j] == ch) {
							invalid = true;
							break;
						}
					}
				}
				if (invalid)
					sb.SetCharAt(i, '_');
			}
			return sb.ToText();
		}

		/// <summary>
		/// Returns only the parameter part; the disposition type itself comes from
		/// GetContentDisposition.
		/// </summary>
		public string GetDispositionValue() {
			return BuildDispositionParameters();
		}

		public void SetContentId(string s) {
			ContentId = s;
		}

		public string GetContentId() {
			return ContentId;
		}

		/// <summary>
		/// Same split rule as SetContentDisposition; without a ';' past position 0, the previous
		/// parameters, boundary and charset are left as they were.
		/// </summary>
		public virtual void SetContentType(string contentType) {
			int nIndex = 0;
			if ((nIndex = contentType.IndexOf(';')) > 0) {
				ContentType = PemEncodingHelper.SubstringRange(contentType, 0, nIndex);
				ParseHeaderParameters(PemEncodingHelper.SubstringFrom(contentType, nIndex + 1));
			}
			else
				ContentType = contentType;
		}

		public string GetContentType() {
			return ContentType;
		}

		public string GetContentTypeParameters() {
			return BuildContentTypeParameters();
		}

		/// <summary>
		/// Resets ExtraParameters and Charset but not Name or Boundary, so those keep old values
		/// when absent. Example: "charset=utf-8; boundary=xyz" sets Boundary to xyz, Charset to
		/// utf-8, and ExtraParameters to the charset parameter alone.
		/// </summary>
		public void ParseHeaderParameters(string parameters) {
			ExtraParameters = "";
			Charset = "";

			EntryList v = (EntryList)Cookie2.ParseCookieHeader(parameters);

			for (int i = 0; i < v.ItemCount(); i++) {
				Cookie2 param = (Cookie2)v.GetItem(i);
				if (param.MatchesName("name")) {
					Name = HeaderCollection.UnfoldLines(param.GetValue());
				}
				else if (param.MatchesName("boundary")) {
					Boundary = param.GetValue();
				}
				else {
					if (ExtraParameters.Length > 0)
						ExtraParameters = ExtraParameters + "; ";
					ExtraParameters = ExtraParameters + param.ToString();
					// Charset stays in ExtraParameters as well, so BuildContentTypeParameters
					// writes it back out.
					if (param.MatchesName("charset"))
						Charset = param.GetValue();
				}
			}
		}

		/// <summary>
		/// An out-of-range index is still stored, but the name becomes empty. Example: 2 gives
		/// "base64", 9 gives "".
		/// </summary>
		public void SetEncodingIndex(int encoding) {
			EncodingIndex = encoding;
			TransferEncoding = encoding >= 0 && encoding < EncodingNames.Length ? EncodingNames[encoding] : "";
		}

		public int GetEncodingIndex() {
			return EncodingIndex;
		}

		/// <summary>
		/// Matches case-insensitively but keeps the caller's spelling; unknown names keep their
		/// text with index -1. Example: "BASE64" gives index 2 and the text stays "BASE64".
		/// </summary>
		public void SetTransferEncoding(string encoding) {
			TransferEncoding = encoding;
			EncodingIndex = -1;
			for (int i = 0; i < EncodingNames.Length; i++) {
				if (PemEncodingHelper.EqualsIgnoreCase(EncodingNames[i], encoding)) {
					EncodingIndex = i;
					break;
				}
			}
		}

		public string GetTransferEncoding() {
			return TransferEncoding;
		}

		/// <summary>
		/// Overridable entry point; SetSourceFile calls ApplyFileName directly, so overrides of
		/// this method are bypassed there.
		/// </summary>
		public virtual void SetFileName(string fileName) {
			ApplyFileName(fileName);
		}

		/// <summary>
		/// Guesses a type only when none is set and the name has a dot. The extension is lowercased
		/// for lookup. Example: "Photo.JPG" gives "jpg", so image/jpeg with base64. An unknown or
		/// empty extension gives application/octet-stream and leaves the encoding unchanged.
		/// Disposition parameters are cleared in every case.
		/// </summary>
		private void ApplyFileName(string fileName) {
			FileName = fileName;
			int dotLoc = fileName.LastIndexOf('.');
			if (ContentType.Length == 0 && dotLoc > -1) {
				try {
					string[] types = (string[])ExtensionTypes[PemEncodingHelper.SubstringFrom(fileName, dotLoc + 1).ToLower()];
					if (types != null) {
						SetContentType(types[0]);
						SetTransferEncoding(types[1]);
					}
					else {
						SetContentType("application/octet-stream");
					}
				}
				catch (Exception) {
				}
			}
			DispositionParameters = "";
		}

		public virtual string GetFileName() {
			return FileName;
		}

		public virtual void SetName(string s) {
			Name = s;
		}

		public string GetName() {
			return Name;
		}

		public void SetParts(EntryList parts) {
			SetPartsAndHeaders(parts, true);
		}

		public void SetPartsAndHeaders(EntryList parts, bool applyHeaders) {
			ProcessParts(parts, applyHeaders, false);
		}

		/// <summary>
		/// Both lists are cleared, but the fields are not reset, so fields whose header is absent
		/// keep earlier values. Each header is stored in HeaderList whether or not it was applied.
		/// </summary>
		public virtual void ProcessParts(EntryList parts, bool applyHeaders, bool includeMimeVersion) {
			ExtraHeaders.Clear();
			HeaderList.Clear();
			for (int i = 0; i < parts.ItemCount(); i++) {
				TokenBuilder header = (TokenBuilder)parts.GetItem(i);
				if (header.Matches("Content-Type")) {
					// With applyHeaders false the headers are only recorded, and the parsed fields
					// are left untouched.
					if (applyHeaders)
						SetContentType(header.GetValue());
				}
				else if (header.Matches("Content-ID")) {
					if (applyHeaders)
						SetContentId(header.GetValue());
				}
				else if (header.Matches("Content-Disposition")) {
					if (applyHeaders)
						SetContentDisposition(header.GetValue());
				}
				else if (header.Matches("Content-Transfer-Encoding")) {
					if (applyHeaders)
						SetTransferEncoding(header.GetValue());
				}
				HeaderList.Add(header);
			}
		}

		/// <summary>
		/// Once ProcessParts has filled the list, later setter calls are not reflected here until
		/// the list is emptied.
		/// </summary>
		public EntryList GetHeaders() {
			if (HeaderList.ItemCount() == 0)
				BuildHeaders();
			return HeaderList;
		}

		/// <summary>
		/// Parses into a fresh list, then applies it with applyHeaders true.
		/// </summary>
		public void SetHeaderText(string text) {
			EntryList v = new EntryList();
			HeaderCollection.Parse(v, text);
			SetParts(v);
		}

		public string GetHeaderText() {
			return HeaderCollection.ToHeaderText(GetHeaders());
		}

		public void LoadFromFile(string filePath) {
			SetSourceFile(filePath, false);
		}

		/// <summary>
		/// A null path clears only SourcePath. Existing bytes are dropped along with their type and
		/// encoding, so the file-based derivation below always runs for them; force makes it run
		/// even when a type or encoding is already set.
		/// </summary>
		public void SetSourceFile(string filePath, bool force) {
			if (filePath == null)
				SourcePath = "";
			else {
				SourcePath = filePath;
				if (Data.Length > 0) {
					Data = Defaults.EmptyBytes;
					TransferEncoding = "";
					ContentType = "";
				}
				if (force || (TransferEncoding.Length == 0 && ContentType.Length == 0)) {
					// The value from FileNode.d() is used both as Name and as the file name for
					// the extension lookup.
					string fileName = new FileNode(filePath).d();
					// Base64 is set first, and ApplyFileName may replace it with the extension
					// table's encoding.
					SetEncodingIndex(2);
					SetName(fileName);
					SetContentDisposition("attachment");
					ApplyFileName(fileName);
				}
			}
		}

		public string GetDnTag() {
			// Forces any pending content through the codec, with refreshSize true, before
			// returning the path.
			EnsureDecoded(true);
			return SourcePath;
		}

		public void SetDataRange(byte[] contents, int offset, int length) {
			// Stores a copy of the given segment, so the caller's array is not kept.
			SetData(PemEncodingHelper.CopySegment(contents, offset, length));
		}

		public void SetData(byte[] value) {
			Data = value != null ? value : Defaults.EmptyBytes;

			// Bytes replace a file source, so the file-derived name, disposition, file name, type,
			// encoding and the source path itself are reset here. That lets the content sniffing
			// below run.
			if (SourcePath.Length != 0) {
				SetName("");
				SetContentDisposition("");
				SetFileName("");
				TransferEncoding = "";
				ContentType = "";
				SourcePath = "";
			}

			// Sniffing runs only when neither type nor encoding is known. It scans from the end;
			// any control character other than CR, LF or TAB marks binary and stops the scan. Any
			// byte above '~' marks high-bit text. Example: "hi\n" gives base64 with text/plain;
			// "caf" plus 0xE9 gives quoted-printable with text/plain; a 0x00 byte gives base64
			// with application/octet-stream; empty data gives base64 with text/plain.
			if (TransferEncoding.Length == 0 && ContentType.Length == 0) {
				bool highBit = false;
				bool binary = false;
				for (int i = Data.Length - 1; i >= 0; i--) {
					char ch = (char)Data[i];
					if (ch < ' ' && ch != '\r' && ch != '\n' && ch != '\t') {
						highBit = false;
						binary = true;
						break;
					}
					if (ch > '~')
						highBit = true;
				}
				SetEncodingIndex(highBit ? 1 : 2);
				ContentType = (binary ? "application/octet-stream" : "text/plain");
			}

			// Explicit bytes take precedence over deferred content, so GetData no longer calls the
			// codec.
			IsDecoded = true;
		}

		public byte[] GetData() {
			EnsureDecoded(false);
			return Data;
		}

		/// <summary>
		/// Runs at most once: the codec is dropped afterwards, so later calls do nothing. The
		/// codec's charset fills in only when Charset is missing, and DataLength records whatever
		/// Data holds after the call.
		/// </summary>
		private void EnsureDecoded(bool refreshSize) {
			if (!IsDecoded && bodyCodec != null) {
				bodyCodec.f(this, refreshSize);
				IsDecoded = true;
				if (PemEncodingHelper.IsNullOrShort(Charset))
					Charset = bodyCodec.Dc();
				bodyCodec = null;
				DecodedSize = 0;
				DataLength = Data.Length;
			}
		}

		/// <summary>
		/// Checks sources in priority order: pending content reports DataLength, then a stream
		/// reports its length (0 if that throws), then a file path uses FileNode, then bytes, then
		/// a positive DataLength, and otherwise 0.
		/// </summary>
		public int GetDataSize() {
			if (IsDecoded == false)
				return (int)DataLength;
			else if (InputStream != null) {
				try {
					return InputStream.GetLength();
				}
				catch (Exception) {
					return 0;
				}
			}
			else if (SourcePath.Length > 0) {
				return (int)new FileNode(SourcePath).A;
			}
			else if (Data != null && Data.Length > 0)
				return Data.Length;
			else if (DataLength > 0)
				return (int)DataLength;
			else
				return 0;
		}

		public void SetInputStream(StreamAdapter stream) {
			// Base64 becomes the default only when no encoding was chosen before.
			InputStream = stream;
			if (TransferEncoding.Length == 0)
				SetEncodingIndex(2);
		}

		/// <summary>
		/// Remembers the target in OutputStream and writes the decoded bytes, which may first
		/// trigger the codec. Only IOException is wrapped, as OpmlException 304; other exceptions
		/// pass through.
		/// </summary>
		public void WriteTo(StreamAdapter stream) {
			OutputStream = stream;
			try {
				stream.Write(GetData());
			}
			catch (IOException e) {
				throw new OpmlException(304, "Cannot write to file: " + OpmlException.GetErrorText(e));
			}
		}

		protected internal virtual string BuildContentTypeParameters() {
			TextBuilder2 sb = new TextBuilder2();
			if (Boundary.Length > 0) {
				if (bodyCodec != null && bodyCodec.@as()) {
					sb.Append("boundary=" + Boundary);
				}
				else {
					sb.Append("boundary=\"" + Boundary + "\"");
				}
			}
			if (Name.Length > 0) {
				if (sb.Length > 0)
					sb.Append("; ");
				sb.Append("name=\"" + Name + "\"");
			}
			if (ExtraParameters.Length > 0) {
				if (sb.Length > 0)
					sb.Append("; ");
				sb.Append(ExtraParameters);
			}
			return sb.ToText();
		}

		/// <summary>
		/// Order is name, filename, then the remaining parameters, each empty part skipped.
		/// Example: name f and filename a.txt give name="f"; filename="a.txt".
		/// </summary>
		protected internal virtual string BuildDispositionParameters() {
			var name = Name;
			var filename = FileName;
			TextBuilder2 sb = new TextBuilder2();

			if (name.Length > 0) {
				sb.Append("name=\"" + name + "\"");
			}
			if (filename.Length > 0) {
				if (sb.Length > 0)
					sb.Append("; ");
				sb.Append("filename=\"" + filename + "\"");
			}
			if (DispositionParameters.Length > 0) {
				if (sb.Length > 0)
					sb.Append("; ");
				sb.Append(DispositionParameters);
			}
			return sb.ToText();
		}

		/// <summary>
		/// Emits Content-Id, Content-Disposition, Content-Type and Content-Transfer-Encoding in
		/// that order, skipping empty fields, then appends ExtraHeaders. Parameters are attached
		/// only when their header's main value is non-empty.
		/// </summary>
		protected internal virtual void BuildHeaders() {
			HeaderList.Clear();
			var contentId = GetContentId();
			if (contentId.Length > 0) {
				HeaderList.AddItem(new TokenBuilder("Content-Id", contentId));
			}

			var disp = GetContentDisposition();
			if (disp.Length > 0) {
				var dispParams = GetDispositionValue();
				if (dispParams.Length > 0)
					disp = disp + "; " + dispParams;
				HeaderList.AddItem(new TokenBuilder("Content-Disposition", disp));
			}
			var contentType = GetContentType();
			if (contentType.Length > 0) {
				var typeParams = GetContentTypeParameters();
				if (typeParams.Length > 0)
					contentType = contentType + "; " + typeParams;
				HeaderList.AddItem(new TokenBuilder("Content-Type", contentType));
			}
			var encoding = GetTransferEncoding();
			if (encoding.Length > 0) {
				HeaderList.AddItem(new TokenBuilder("Content-Transfer-Encoding", encoding));
			}

			for (int i = 0; i < ExtraHeaders.ItemCount(); i++)
				HeaderList.AddItem((TokenBuilder)ExtraHeaders.GetItem(i));
		}

		public StreamAdapter GetInputStream() {
			return InputStream;
		}

		public StreamAdapter GetOutputStream() {
			return OutputStream;
		}

		/// <summary>
		/// MemberwiseClone is shallow: the clone shares the header lists, the Data array, the
		/// streams and optionHolder with this instance.
		/// </summary>
		public override object Clone() {
			return MemberwiseClone();
		}

		/// <summary>
		/// Returns Charset unless PemEncodingHelper.IsNullOrShort reports it and the option flag is
		/// set. In that case non-empty data is fetched, which may decode it, and passed to
		/// DecodeFirstSupported.
		/// </summary>
		public override string Describe() {
			if (PemEncodingHelper.IsNullOrShort(Charset) && GetOptionFlag()) {
				byte[] data = GetData();
				if (data != null && data.Length > 0)
					return PemEncodingHelper.DecodeFirstSupported(data);
			}
			return Charset;
		}

		static MimeEntity() {
			EncodingNames = new string[] { "7bit", "quoted-printable", "base64", "8bit", "binary", "uuencode" };
			InvalidFileNameChars = new char[] { '\\', '/', '"', ':', '?', '*', '<', '>', '|' };
			ExtensionTypes = new Hashtable();
			// Keys are lowercase to match the ToLower lookup in ApplyFileName; text types pair
			// with quoted-printable and all others with base64.
			ExtensionTypes.Add("avi", new string[] { "video/avi", EncodingNames[2] });
			ExtensionTypes.Add("bmp", new string[] { "image/bmp", EncodingNames[2] });
			ExtensionTypes.Add("com", new string[] { "application/octet-stream", EncodingNames[2] });
			ExtensionTypes.Add("css", new string[] { "text/css", EncodingNames[1] });
			ExtensionTypes.Add("doc", new string[] { "application/msword", EncodingNames[2] });
			ExtensionTypes.Add("exe", new string[] { "application/octet-stream", EncodingNames[2] });
			ExtensionTypes.Add("gif", new string[] { "image/gif", EncodingNames[2] });
			ExtensionTypes.Add("htm", new string[] { "text/html", EncodingNames[1] });
			ExtensionTypes.Add("html", new string[] { "text/html", EncodingNames[1] });
			ExtensionTypes.Add("jpg", new string[] { "image/jpeg", EncodingNames[2] });
			ExtensionTypes.Add("jpeg", new string[] { "image/jpeg", EncodingNames[2] });
			ExtensionTypes.Add("mid", new string[] { "audio/midi", EncodingNames[2] });
			ExtensionTypes.Add("midi", new string[] { "audio/midi", EncodingNames[2] });
			ExtensionTypes.Add("mjpg", new string[] { "video/x-motion-jpeg", EncodingNames[2] });
			ExtensionTypes.Add("mov", new string[] { "video/quicktime", EncodingNames[2] });
			ExtensionTypes.Add("mp2", new string[] { "audio/mpeg", EncodingNames[2] });
			ExtensionTypes.Add("mp3", new string[] { "audio/mpeg", EncodingNames[2] });
			ExtensionTypes.Add("mpeg", new string[] { "video/mpeg", EncodingNames[2] });
			ExtensionTypes.Add("mpg", new string[] { "video/mpeg", EncodingNames[2] });
			ExtensionTypes.Add("pdf", new string[] { "application/pdf", EncodingNames[2] });
			ExtensionTypes.Add("png", new string[] { "image/png", EncodingNames[2] });
			ExtensionTypes.Add("ppt", new string[] { "application/mspowerpoint", EncodingNames[2] });
			ExtensionTypes.Add("sgm", new string[] { "text/sgml", EncodingNames[1] });
			ExtensionTypes.Add("sgml", new string[] { "text/sgml", EncodingNames[1] });
			ExtensionTypes.Add("swf", new string[] { "application/x-shockwave-flash", EncodingNames[2] });
			ExtensionTypes.Add("tar", new string[] { "application/x-tar", EncodingNames[2] });
			ExtensionTypes.Add("tif", new string[] { "image/tiff", EncodingNames[2] });
			ExtensionTypes.Add("tiff", new string[] { "image/tiff", EncodingNames[2] });
			ExtensionTypes.Add("txt", new string[] { "text/plain", EncodingNames[1] });
			ExtensionTypes.Add("wav", new string[] { "audio/wav", EncodingNames[2] });
			ExtensionTypes.Add("wma", new string[] { "audio/x-ms-wma", EncodingNames[2] });
			ExtensionTypes.Add("wmv", new string[] { "video/x-ms-wmv", EncodingNames[2] });
			ExtensionTypes.Add("xml", new string[] { "text/xml", EncodingNames[1] });
			ExtensionTypes.Add("zip", new string[] { "application/x-compressed", EncodingNames[2] });
		}

	}
}
