/*
 * Describes one MIME body part: its content type, disposition, transfer encoding, names, headers
 * and payload, which comes from a byte array, a file path, an input stream or a deferred loader.
 * Setters split header values into a main value and parameters, and keep the pieces in separate
 * fields. The Build methods join those fields back into header text. GetHeaders builds its list
 * only when the list is empty, so headers given through SetHeaders are returned as given. Reading
 * data or the file path runs the loader once, then drops it, which also changes later file-name
 * and boundary handling.
 */
using System;
using System.Collections;
using MelmeTro;

namespace kwo170n
{
	internal class MimeSource : RdE
	{
		/// <summary>
		/// Positions in this table are the values stored in EncodingIndex: 1 is quoted-printable
		/// and 2 is base64, as used by SetData, SetFile and SetInputStream.
		/// </summary>
		private static string[] TransferEncodings = {"7bit", "quoted-printable", "base64", "8bit", "binary", "uuencode"};
		/// <summary>
		/// Each of these characters, plus codes 0 to 31, is replaced with '_' by SanitizeFileName.
		/// </summary>
		private static char[] InvalidFileNameChars = {'\\', '/', '\"', ':', '?', '*', '<', '>', '|'};
		
		/// <summary>
		/// Filled once by the static constructor and read by ApplyFileName with the text after the
		/// file name's dot, giving a {content type, transfer encoding} pair.
		/// </summary>
		private static Hashtable ExtensionTypes = new Hashtable();
		
		/// <summary>
		/// Emitted header list: either stored as given by SetHeaders or rebuilt by BuildHeaders
		/// when empty.
		/// </summary>
		protected internal ObjectVector headers = new ObjectVector();
		/// <summary>
		/// Appended after the generated headers by BuildHeaders.
		/// </summary>
		protected internal ObjectVector extraHeaders = new ObjectVector();
		protected internal string contentType = "";
		/// <summary>
		/// Content-type parameters other than name and boundary, joined with "; ".
		/// </summary>
		protected internal string contentTypeParams = "";
		protected internal string contentId = "";
		protected internal string disposition = "";
		/// <summary>
		/// Disposition parameters other than filename and name, joined with "; ".
		/// </summary>
		protected internal string dispositionParams = "";
		protected internal string transferEncoding = "";
		protected internal string fileName = "";
		protected internal string name = "";
		protected internal string filePath = "";
		protected internal string boundary = "";
		protected internal string charset = "";
		protected internal StreamWrapperBase inputStream = null;
		protected internal StreamWrapperBase outputStream = null;
		public byte[] Data = Rdn.ZeroLengthBytes;
		/// <summary>
		/// Index into TransferEncodings, or -1 when the encoding text matched no entry.
		/// </summary>
		public int EncodingIndex = -1;
		/// <summary>
		/// False means Data and filePath are still to be supplied by loader on the first GetData or
		/// GetFile call.
		/// </summary>
		protected internal bool loaded = true;
		private RpB loader = null;
		/// <summary>
		/// Both stay -1 until EnsureLoaded sets Offset to 0 and Size to the loaded data length.
		/// </summary>
		public long Offset = -1L;
		public long Size = -1L;
		private CH.w settings = new CH.w();
		
		static MimeSource()
		{
			// Text types get quoted-printable (TransferEncodings[1]) and all other rows get base64
			// (TransferEncodings[2]).
			string[][] types =
			{
				new string[] {"avi", "video/avi", TransferEncodings[2]},
				new string[] {"bmp", "image/bmp", TransferEncodings[2]},
				new string[] {"com", "application/octet-stream", TransferEncodings[2]},
				new string[] {"css", "text/css", TransferEncodings[1]},
				new string[] {"doc", "application/msword", TransferEncodings[2]},
				new string[] {"exe", "application/octet-stream", TransferEncodings[2]},
				new string[] {"gif", "image/gif", TransferEncodings[2]},
				new string[] {"htm", "text/html", TransferEncodings[1]},
				new string[] {"html", "text/html", TransferEncodings[1]},
				new string[] {"jpg", "image/jpeg", TransferEncodings[2]},
				new string[] {"jpeg", "image/jpeg", TransferEncodings[2]},
				new string[] {"mid", "audio/midi", TransferEncodings[2]},
				new string[] {"midi", "audio/midi", TransferEncodings[2]},
				new string[] {"mjpg", "video/x-motion-jpeg", TransferEncodings[2]},
				new string[] {"mov", "video/quicktime", TransferEncodings[2]},
				new string[] {"mp2", "audio/mpeg", TransferEncodings[2]},
				new string[] {"mp3", "audio/mpeg", TransferEncodings[2]},
				new string[] {"mpeg", "video/mpeg", TransferEncodings[2]},
				new string[] {"mpg", "video/mpeg", TransferEncodings[2]},
				new string[] {"pdf", "application/pdf", TransferEncodings[2]},
				new string[] {"png", "image/png", TransferEncodings[2]},
				new string[] {"ppt", "application/mspowerpoint", TransferEncodings[2]},
				new string[] {"sgm", "text/sgml", TransferEncodings[1]},
				new string[] {"sgml", "text/sgml", TransferEncodings[1]},
				new string[] {"swf", "application/x-shockwave-flash", TransferEncodings[2]},
				new string[] {"tar", "application/x-tar", TransferEncodings[2]},
				new string[] {"tif", "image/tiff", TransferEncodings[2]},
				new string[] {"tiff", "image/tiff", TransferEncodings[2]},
				new string[] {"txt", "text/plain", TransferEncodings[1]},
				new string[] {"wav", "audio/wav", TransferEncodings[2]},
				new string[] {"wma", "audio/x-ms-wma", TransferEncodings[2]},
				new string[] {"wmv", "video/x-ms-wmv", TransferEncodings[2]},
				new string[] {"xml", "text/xml", TransferEncodings[1]},
				new string[] {"zip", "application/x-compressed", TransferEncodings[2]}
			};
			
			foreach (string[] row in types)
			{
				HashtableProxy.w(ExtensionTypes, row[0], new string[] {row[1], row[2]});
			}
		}
		
		public MimeSource(string path)
		{
			settings.o = false;
			this.SetFile(path);
		}
		
		public MimeSource(StreamWrapperBase stream)
		{
			settings.o = false;
			SetInputStream(stream);
		}
		
		public MimeSource(StreamWrapperBase stream, string encoding)
		{
			settings.o = false;
			// The encoding is applied before the stream because SetInputStream defaults to base64
			// when transferEncoding fails the aR.h check.
			if (aR.h<string>(encoding, 'µ', 'Ð') > 0)
			{
				this.SetTransferEncoding(encoding);
			}
			SetInputStream(stream);
		}
		
		public MimeSource(byte[] data) : this("", -1, data)
		{
		}
		
		public MimeSource(string headerText, byte[] data) : this(headerText, -1, data)
		{
		}
		
		public MimeSource(string headerText, int encodingIndex, byte[] data)
		{
			settings.o = false;
			// text/plain is set first so that header text passed in can still replace it, and an
			// explicit encoding index then takes precedence over header text.
			this.SetContentType("text/plain");
			this.SetHeaderText(headerText);
			if (encodingIndex >= 0)
			{
				SetEncodingIndex(encodingIndex);
			}
			this.SetData(data);
		}
		
		public MimeSource() : this(true, null)
		{
		}
		
		/// <summary>
		/// With isLoaded false, data arrives later through sourceLoader; the loader also supplies
		/// the auto-charset flag and the starting charset.
		/// </summary>
		public MimeSource(bool isLoaded, RpB sourceLoader)
		{
			settings.o = false;
			loaded = isLoaded;
			loader = sourceLoader;
			if (sourceLoader != null)
			{
				this.SetAutoCharset(sourceLoader.r());
				charset = sourceLoader.bl();
			}
		}
		
		public bool GetAutoCharset()
		{
			bool value = this.settings.o;
			return value;
		}
		
		public void SetAutoCharset(bool value)
		{
			bool flag = value;
			this.settings.o = flag;
		}
		
		public string GetBoundary()
		{
			string value = this.boundary;
			return value;
		}
		
		public void SetBoundary(string value)
		{
			boundary = (value != null) ? value : "";
		}
		
		/// <summary>
		/// The value is cut at the index returned for ";". Only a positive index splits it, with
		/// the text after the separator going to SetDispositionParameters; otherwise the whole
		/// value becomes the disposition.
		/// </summary>
		public void SetDisposition(string value)
		{
			int index = OdataOps.DeleteTable.t<string, string>(value, ";", 373, 319);
			if (index > 0)
			{
				disposition = TextByteUtil.Sk(value, 0, index);
				SetDispositionParameters(TextByteUtil.BI(value, (index + 1)));
			}
			else
			{
				disposition = value;
			}
		}
		
		public string GetDisposition()
		{
			string value = disposition;
			return value;
		}
		
		/// <summary>
		/// filename and name are taken out into their own fields, and every other parameter is
		/// re-serialized into dispositionParams. Because name is also set by
		/// SetContentTypeParameters, whichever setter runs last decides it.
		/// </summary>
		public void SetDispositionParameters(string value)
		{
			dispositionParams = "";
			object parameters = RLw.E(value);
			int i = 0;
			
			while (i < ((ObjectVector)parameters).v())
			{
				object parameter = (RLw) ((ObjectVector)parameters).i(i);
				
				if ((parameter as RLw).r("filename") == true)
				{
					fileName = RjM.Q((parameter as RLw).N());
					fileName = CleanFileName(fileName);
				}
				else
				{
					if ((parameter as RLw).r("name") == true)
					{
						name = RjM.Q(((RLw) parameter).N());
					}
					else
					{
						if (aR.h<string>(this.dispositionParams, 'ż', 'ę') > 0)
						{
							dispositionParams = TwoPartConcatProxy.B<string, string>(this.dispositionParams, "; ", 'Ǔ', 451);
						}
						dispositionParams = TwoPartConcatProxy.B<string, string>(this.dispositionParams, nXk.Y<object>(parameter as RLw, 459, 'Ɔ'), 'ώ', 990);
					}
				}
				i++;
			}
		}
		
		/// <summary>
		/// File names are sanitized only while a loader is attached and its Q returns true; after
		/// EnsureLoaded clears loader, values pass through unchanged.
		/// </summary>
		private string CleanFileName(string value)
		{
			IComparable result;
			
			bool sanitize = (this.loader != null && this.loader.Q());
			
			if (!sanitize)
			{
				result = value;
			}
			else
			{
				result = SanitizeFileName(value);
			}
			return (string)result;
		}
		
		/// <summary>
		/// Walks every character of a Riw copy of str; characters with code 0 to 31 or listed in
		/// InvalidFileNameChars are passed to Q together with '_', and B gives the resulting
		/// string.
		/// </summary>
		public static string SanitizeFileName(string str)
		{
			Riw filename = new Riw(str);
			int i = 0;
			
			while (i < filename.k_)
			{
				char ch = filename[i];
				
				if (ch <= 31 || Array.IndexOf(InvalidFileNameChars, ch) >= 0)
				{
					filename.Q(i, '_');
				}
				i++;
			}
			object result = filename.B();
			return (string)result;
		}
		
		public string GetDispositionParameters()
		{
			string value = BuildDispositionParameters();
			return value;
		}
		
		public void SetContentId(string value)
		{
			this.contentId = value;
		}
		
		public string GetContentId()
		{
			string value = this.contentId;
			return value;
		}
		
		/// <summary>
		/// Splits like SetDisposition. The parameter part goes to SetContentTypeParameters, which
		/// also resets charset and may overwrite name and boundary.
		/// </summary>
		public virtual void SetContentType(string value)
		{
			int index = OdataOps.DeleteTable.t<string, string>(value, ";", 741, 687);
			
			if (index > 0)
			{
				contentType = TextByteUtil.Sk(value, 0, index);
				this.SetContentTypeParameters(TextByteUtil.BI(value, (index + 1)));
			}
			else
			{
				contentType = value;
			}
		}
		
		public string GetContentType()
		{
			string value = contentType;
			return value;
		}
		
		public string GetContentTypeParameters()
		{
			string value = BuildContentTypeParameters();
			return value;
		}
		
		/// <summary>
		/// charset is cleared first, so a parameter list without charset leaves it empty. A charset
		/// parameter is both kept in contentTypeParams and copied to charset.
		/// </summary>
		public void SetContentTypeParameters(string value)
		{
			contentTypeParams = "";
			charset = "";
			System.Collections.ArrayList parameters = RLw.E(value);
			int i = 0;
			
			while (i < ((ObjectVector)((object)parameters)).v())
			{
				object parameter = (RLw) ((ObjectVector)((object)parameters)).i(i);
				
				if ((parameter as RLw).r("name") == true)
				{
					name = RjM.Q(((RLw) parameter).N());
				}
				else
				{
					if (((RLw) parameter).r("boundary") == true)
					{
						boundary = ((RLw) parameter).N();
					}
					else
					{
						if (aR.h<string>(this.contentTypeParams, 'Ɓ', 'Ǥ') > 0)
						{
							contentTypeParams = TwoPartConcatProxy.B<string, string>(this.contentTypeParams, "; ", '\u001C', 12);
						}
						contentTypeParams = TwoPartConcatProxy.B<string, string>(this.contentTypeParams, nXk.Y<object>(parameter as RLw, 876, '̡'), 'ʆ', 662);
						
						if ((parameter as RLw).r("charset") == true)
						{
							charset = (parameter as RLw).N();
						}
					}
				}
				i++;
			}
		}
		
		/// <summary>
		/// Out-of-range indexes are stored as given, but transferEncoding becomes empty; for
		/// example, 7 leaves EncodingIndex at 7 with no encoding text.
		/// </summary>
		public void SetEncodingIndex(int index)
		{
			EncodingIndex = index;
			this.transferEncoding = (index >= 0 && index < MimeSource.TransferEncodings.Length) ? MimeSource.TransferEncodings[index] : "";
		}
		
		public int GetEncodingIndex()
		{
			int value = EncodingIndex;
			return value;
		}
		
		/// <summary>
		/// transferEncoding keeps the exact text given. EncodingIndex becomes the first table
		/// position for which TextByteUtil.Be returns true, or stays -1.
		/// </summary>
		public void SetTransferEncoding(string value)
		{
			this.transferEncoding = value;
			EncodingIndex = -1;
			int i = 0;
			
			while (i < MimeSource.TransferEncodings.Length)
			{
				if (TextByteUtil.Be(MimeSource.TransferEncodings[i], value) == true)
				{
					EncodingIndex = i;
					break;
				}
				i++;
			}
		}
		
		public string GetTransferEncoding()
		{
			string value = this.transferEncoding;
			return value;
		}
		
		public virtual void SetFileName(string value)
		{
			ApplyFileName(value);
		}
		
		/// <summary>
		/// Content type is derived from the extension only when contentType fails the aR.h check
		/// and a dot was found. A known extension sets both type and encoding, and an unknown one
		/// gives application/octet-stream. Any exception from the lookup is swallowed and leaves
		/// the type as it was.
		/// </summary>
		private void ApplyFileName(string value)
		{
			fileName = value;
			int dot = CharIndexOfProxy.o<string>(value, '.', 284, 297);
			
			if (aR.h<string>(this.contentType, 'ͳ', '̖') == 0 && dot > -1)
			{
				try
				{
					IConvertible extension = Http2ConnectionState.T<string>(TextByteUtil.BI(value, (dot + 1)), 482, 'ǅ');

					string[] types = (string[])HashtableProxy.i(MimeSource.ExtensionTypes, (extension as string));
					
					if (types != null)
					{
						SetContentType(types[0]);
						SetTransferEncoding(types[1]);
					}
					else
					{
						SetContentType("application/octet-stream");
					}
				}
				catch (Exception)
				{
				}
			}
			// Disposition parameters are reset on every call, so extra parameters parsed earlier
			// are lost after a file name change.
			dispositionParams = "";
		}
		
		public virtual string GetFileName()
		{
			object value = fileName;
			return value as string;
		}
		
		public virtual void SetName(string value)
		{
			name = value;
		}
		
		public string GetName()
		{
			string value = name;
			return value;
		}
		
		public void SetHeaders(ObjectVector list)
		{
			this.SetHeaders(list, true);
		}
		
		public void SetHeaders(ObjectVector list, bool parse)
		{
			SetHeaders(list, parse, false);
		}
		
		/// <summary>
		/// Both lists are handled by RXH.a first. Each header is then appended to headers. When
		/// parse is true, the Content-Type, Content-ID, Content-Disposition and
		/// Content-Transfer-Encoding values are also fed to their setters, so fields and stored
		/// headers agree.
		/// </summary>
		public void SetHeaders(ObjectVector list, bool parse, bool keepMimeVersion)
		{
			RXH.a<System.Collections.ArrayList>(this.extraHeaders, 467, 431);
			RXH.a<System.Collections.ArrayList>(this.headers, 137, 245);
			int i = 0;
			
			while (i < list.v())
			{
				object header = (RLj) list.i(i);
				bool addToHeaders = true;
				
				if ((header as RLj).w("Content-Type") == true)
				{
					if (parse == true)
					{
						SetContentType(((RLj) header).v());
					}
				}
				else
				{
					if (((RLj) header).w("Content-ID") == true)
					{
						if (parse == true)
						{
							SetContentId((header as RLj).v());
						}
					}
					else
					{
						if ((header as RLj).w("Content-Disposition") == true)
						{
							if (parse == true)
							{
								SetDisposition((header as RLj).v());
							}
						}
						else
						{
							if (((RLj) header).w("Content-Transfer-Encoding") == true)
							{
								if (parse == true)
								{
									SetTransferEncoding(((RLj) header).v());
								}
							}
							else
							{
								if (!((header as RLj).w("MIME-Version") == true && keepMimeVersion == false))
								{
									addToHeaders = true;
								}
							}
						}
					}
				}
				
				if (addToHeaders == true)
				{
					ListAddProxy.R<object, System.Collections.ArrayList>(headers, ((RLj) header), 175, 204);
				}
				else
				{
					extraHeaders.u((header as RLj));
				}
				i++;
			}
		}
		
		/// <summary>
		/// Because headers are built only when the list is empty, setter changes made after
		/// SetHeaders do not show here until the list is emptied.
		/// </summary>
		public ObjectVector GetHeaders()
		{
			System.Collections.ArrayList list;

			bool isEmpty = (headers.v() == 0);
			if (isEmpty == true)
			{
				BuildHeaders();
			}
			list = headers;
			return (ObjectVector)((object)list);
		}
		
		public void SetHeaderText(string text)
		{
			object list = new ObjectVector();
			RjM.w((ObjectVector)list, text);
			SetHeaders((ObjectVector)list);
		}
		
		public string GetHeaderText()
		{
			object text = RjM.w(GetHeaders());
			return (string)text;
		}
		
		public void SetFile(string path)
		{
			SetFile(path, false);
		}
		
		/// <summary>
		/// Setting a path discards in-memory Data and clears its type and encoding, so the
		/// derivation block then runs. Base64 is set before ApplyFileName, so a table hit such as a
		/// quoted-printable text extension overrides it. With force and an existing content type,
		/// only name, base64, disposition and file name change.
		/// </summary>
		public void SetFile(string path, bool force)
		{
			IComparable file;
			bool isNull = (path == null);
			
			if (isNull == true)
			{
				this.filePath = "";
			}
			else
			{
				this.filePath = path;
				
				if (this.Data.Length != 0)
				{
					Data = Rdn.ZeroLengthBytes;
					transferEncoding = "";
					contentType = "";
				}
				
				if (force == true || (aR.h<string>(transferEncoding, '˧', 'ʂ') == 0 && aR.h<string>(contentType, '\u0004', 'a') == 0))
				{
					file = new RMM(path).r();
					SetEncodingIndex(2);
					SetName((string)file);
					this.SetDisposition("attachment");
					ApplyFileName((string)file);
				}
			}
		}
		
		public string GetFile()
		{
			EnsureLoaded(true);
			object value = filePath;
			return (string)value;
		}
		
		public void SetData(byte[] data, int offset, int length)
		{
			SetData(TextByteUtil.S(data, offset, length));
		}
		
		/// <summary>
		/// Switching to in-memory data drops all file-derived fields, through the virtual
		/// SetFileName, so subclass overrides run here too.
		/// </summary>
		public void SetData(byte[] data)
		{
			Data = (data != null) ? data : Rdn.ZeroLengthBytes;
			
			if (aR.h<string>(filePath, 'έ', 'ψ') != 0)
			{
				SetName("");
				SetDisposition("");
				SetFileName("");
				transferEncoding = "";
				contentType = "";
				filePath = "";
			}
			
			// The byte scan runs from the end. Any byte below 32 other than CR, LF or TAB stops it
			// as binary, which gives base64 and application/octet-stream. Otherwise any byte above
			// 126 gives quoted-printable, else base64, both with text/plain. For example, bytes
			// 0x41 0xE9 give quoted-printable, and 0x00 0x41 gives base64.
			if (aR.h<string>(transferEncoding, 'ŧ', 'Ă') == 0 && aR.h<string>(contentType, '˔', 'ʱ') == 0)
			{
				bool highChars = false;
				bool binary = false;
				int i = Data.Length - 1;
				
				while (i >= 0)
				{
					char ch = (char) Data[i];
					
					if (!(ch >= (char)32 || ch == (char)13 || ch == (char)10 || ch == (char)9))
					{
						// Once binary is found, the high-character result is discarded so binary
						// data always ends up with index 2.
						highChars = false;
						binary = true;
						break;
					}

					if (ch > (char)126)
					{
						highChars = true;
					}
					i--;
				}
				SetEncodingIndex((highChars == true) ? 1 : 2);
				contentType = (binary == true) ? "application/octet-stream" : "text/plain";
			}
			// Explicit data counts as loaded, so a pending loader is never called afterwards.
			loaded = true;
		}
		
		public byte[] GetData()
		{
			EnsureLoaded(false);
			object value = Data;
			return (byte[]) value;
		}
		
		/// <summary>
		/// Runs the loader at most once: loader is set to null afterwards. Charset is taken from
		/// the loader only when TextByteUtil.ca accepts the current charset. Size then reflects the
		/// loaded bytes.
		/// </summary>
		private void EnsureLoaded(bool fileOnly)
		{
			if (loaded == false && this.loader != null)
			{
				this.loader.T(this, fileOnly);
				loaded = true;
				
				if (TextByteUtil.ca(charset) == true)
				{
					charset = loader.bl();
				}
				loader = null;
				Offset = 0L;
				Size = (long)Data.Length;
			}
		}

		/// <summary>
		/// The order of sources is: the announced Size while unloaded, then the stream's bh (0 if
		/// it throws), then the file's Y truncated to int, then Data's length, then a positive
		/// Size, else 0.
		/// </summary>
		public int GetSize()
		{
			int size;
			
			if (loaded == false)
			{
				size = (int)Size;
			}
			else
			{
				if (this.inputStream != null)
				{
					try
					{
						size = this.inputStream.bh();
					}
					catch (Exception)
					{
						size = 0;
					}
				}
				else
				{
					if (aR.h<string>(filePath, 'ʄ', 'ˡ') > 0)
					{
						size = (int) new RMM(filePath).Y;
					}
					else
					{
						if (this.Data != null && this.Data.Length > 0)
						{
							size = this.Data.Length;
						}
						else
						{
							if (Size > 0L)
							{
								size = (int) Size;
							}
							else
							{
								size = 0;
							}
						}
					}
				}
			}
			return size;
		}
		
		/// <summary>
		/// Base64 is chosen only when transferEncoding fails the aR.h check, so an encoding set
		/// earlier is kept.
		/// </summary>
		public void SetInputStream(StreamWrapperBase stream)
		{
			this.inputStream = stream;
			
			if (aR.h<string>(transferEncoding, '˶', 'ʓ') == 0)
			{
				SetEncodingIndex(2);
			}
		}
		
		/// <summary>
		/// GetData may trigger the deferred load first. IOExceptions are rethrown as CodedException
		/// 304 with the message prefixed.
		/// </summary>
		public void WriteTo(StreamWrapperBase stream)
		{
			outputStream = stream;
			
			try
			{
				stream.jY(this.GetData());
			}
			catch (System.IO.IOException ex)
			{
				throw new CodedException(304, TwoPartConcatProxy.B<string, string>("Cannot write to file: ", CodedException.P(ex), 'ċ', 283));
			}
		}
		
		/// <summary>
		/// Order is boundary, name, then the remaining parameters, separated by "; ". The boundary
		/// is left unquoted only while a loader is attached and its uF returns true.
		/// </summary>
		protected internal virtual string BuildContentTypeParameters()
		{
			Riw text = new Riw();
			
			if (aR.h<string>(boundary, 'ƌ', 'ǩ') > 0)
			{
				if (this.loader != null && this.loader.uF() == true)
				{
					text.Fz(TwoPartConcatProxy.B<string, string>("boundary=", boundary, '̱', 801));
				}
				else
				{
					text.Fz(RvB.J<string, string, string>("boundary=\"", boundary, "\"", '̲', 772));
				}
			}
			
			if (aR.h<string>(name, 'O', '*') > 0)
			{
				if (text.k_ > 0)
				{
					text.Fz("; ");
				}
				text.Fz(RvB.J<string, string, string>("name=\"", name, "\"", 'Ĕ', 290));
			}
			
			if (aR.h<string>(contentTypeParams, 'Ñ', '´') > 0)
			{
				if (text.k_ > 0)
				{
					text.Fz("; ");
				}
				text.Fz(contentTypeParams);
			}
			
			object result = text.B();
			return (string)result;
		}
		
		/// <summary>
		/// Parameters are emitted in the order name, filename, then the remaining disposition
		/// parameters, with name and filename quoted.
		/// </summary>
		protected internal virtual string BuildDispositionParameters()
		{
			string partName = name;
			string partFileName = fileName;
			Riw text = new Riw();
			
			if (aR.h<string>(partName, 'Τ', 'ρ') > 0)
			{
				text.Fz(RvB.J<string, string, string>("name=\"", partName, "\"", 'ˁ', 759));
			}
			
			if (aR.h<string>(partFileName, '̳', '͖') > 0)
			{
				if (text.k_ > 0)
				{
					text.Fz("; ");
				}
				text.Fz(RvB.J<string, string, string>("filename=\"", partFileName, "\"", 'Ò', 228));
			}
			
			if (aR.h<string>(dispositionParams, 'ŏ', 'Ī') > 0)
			{
				if (text.k_ > 0)
				{
					text.Fz("; ");
				}
				text.Fz(dispositionParams);
			}
			
			object result = text.B();
			return (string)result;
		}
		
		/// <summary>
		/// Headers are emitted in the order Content-Id, Content-Disposition, Content-Type and
		/// Content-Transfer-Encoding, each only when its value passes the aR.h check, followed by
		/// every entry of extraHeaders.
		/// </summary>
		protected internal virtual void BuildHeaders()
		{
			RXH.a<System.Collections.ArrayList>(this.headers, 888, 772);
			string id = this.GetContentId();
			
			if (aR.h<string>(id, 'ɩ', 'Ȍ') > 0)
			{
				headers.u(new RLj("Content-Id", id));
			}
			
			string partDisposition = this.GetDisposition();
			
			if (aR.h<string>(partDisposition, 'l', '\t') > 0)
			{
				string parameters = GetDispositionParameters();
				
				if (aR.h<string>(parameters, 'ɂ', 'ȧ') > 0)
				{
					partDisposition = RvB.J<string, string, string>(partDisposition, "; ", parameters, 'υ', 1011);
				}
				headers.u(new RLj("Content-Disposition", partDisposition));
			}
			
			string type = this.GetContentType();
			
			if (aR.h<string>(type, '^', ';') > 0)
			{
				string parameters = this.GetContentTypeParameters();
				
				if (aR.h<string>(parameters, '̭', '͈') > 0)
				{
					type = RvB.J<string, string, string>(type, "; ", parameters, '̽', 779);
				}
				headers.u(new RLj("Content-Type", type));
			}
			
			string encoding = this.GetTransferEncoding();

			if (aR.h<string>(encoding, 'ɞ', 'Ȼ') > 0)
			{
				headers.u(new RLj("Content-Transfer-Encoding", encoding));
			}
			
			int i = 0;
			
			while (i < extraHeaders.v())
			{
				object header = (RLj) extraHeaders.i(i);
				headers.u((RLj)header);
				i++;
			}
		}
		
		public StreamWrapperBase GetInputStream()
		{
			object value = inputStream;
			return value as StreamWrapperBase;
		}
		
		public StreamWrapperBase GetOutputStream()
		{
			object value = outputStream;
			return value as StreamWrapperBase;
		}
		
		/// <summary>
		/// MemberwiseClone is shallow, so the copy shares the header lists, the Data array, the
		/// streams and the loader.
		/// </summary>
		public override object Clone()
		{
			object copy = MemberwiseClone();
			return copy;
		}
		
		/// <summary>
		/// When TextByteUtil.ca accepts charset and auto charset is on, the result comes from
		/// TextByteUtil.K over non-empty data, which may trigger the deferred load. Otherwise the
		/// stored charset is returned.
		/// </summary>
		public override string jV()
		{
			if (TextByteUtil.ca(charset) == true && GetAutoCharset() == true)
			{
				byte[] content = GetData();

				if (content != null && content.Length > 0)
				{
					return TextByteUtil.K(content);
				}
			}
			return charset;
		}
	}
}
