/*
 * Models one MIME body part: header fields such as media type, disposition, transfer encoding,
 * content id, file name, name, boundary and charset, plus a body taken from a byte array, a source
 * path, an input stream, or a deferred load through a MimeMultipartWriter. Parsed header entries
 * pass through ProcessHeaders into the setters, which split "value; params" strings and keep
 * recognised parameters in their own fields. BuildHeaders later rebuilds Headers from those
 * fields. SetBody, ApplySource and ApplyFileName infer a media type and transfer encoding when
 * none is set, partly from a static extension table. A part built incomplete with a writer loads
 * its body on the first GetBody or GetSourceText, after which the writer is released.
 */
using System;
using System.Collections;
using System.IO;

namespace Asn1Codec
{
	internal class MimePart : KeyBase
	{
		/// <summary>
		/// The position of a name in this array is the value stored in TransferEncodingIndex, so
		/// reordering it changes every index used below (1 is quoted-printable, 2 is base64).
		/// </summary>
		private static string[] TransferEncodings;

		/// <summary>
		/// SanitizeFileName replaces these characters with '_', along with control characters 0 to
		/// 31.
		/// </summary>
		private static char[] InvalidFileNameChars;

		/// <summary>
		/// Maps a file extension to a two-element array: media type first, transfer encoding name
		/// second, as ApplyFileName reads it.
		/// </summary>
		private static Hashtable MimeTypes;

		/// <summary>
		/// Filled from parsed input by ProcessHeaders; GetDivFlag regenerates it through
		/// BuildHeaders only while it is empty.
		/// </summary>
		protected internal EntryList Headers;

		/// <summary>
		/// Entries that ProcessHeaders sets aside (MIME-Version unless kept); BuildHeaders appends
		/// them after the generated headers.
		/// </summary>
		protected internal EntryList ExtraHeaders;

		protected internal string MediaType;

		/// <summary>
		/// Content-Type parameters other than name and boundary, joined with "; ".
		/// </summary>
		protected internal string ContentTypeParams;

		protected internal string ContentId;

		protected internal string Disposition;

		/// <summary>
		/// Content-Disposition parameters other than filename and name, joined with "; ".
		/// </summary>
		protected internal string DispositionParams;

		protected internal string TransferEncodingName;

		protected internal string FileName;

		protected internal string Name;

		protected internal string SourceText;

		protected internal string Boundary;

		protected internal string Charset;

		protected internal StreamAdapter InputSource;

		protected internal StreamAdapter OutputTarget;

		public byte[] Body;

		/// <summary>
		/// Stays -1 when TransferEncodingName is not one of TransferEncodings.
		/// </summary>
		public int TransferEncodingIndex;

		/// <summary>
		/// False together with a non-null Writer means the body is still unloaded; EnsureLoaded
		/// completes it.
		/// </summary>
		protected internal bool IsComplete;

		private MimeMultipartWriter Writer;

		public long Position;

		/// <summary>
		/// GetBodyLength returns this while the part is incomplete; EnsureLoaded sets it to
		/// Body.Length.
		/// </summary>
		public long BodyLength;

		internal string Description;

		internal bool HasChanged;

		static MimePart()
		{
			TransferEncodings = new string[6] { "7bit", "quoted-printable", "base64", "8bit", "binary", "uuencode" };
			InvalidFileNameChars = new char[9] { '\\', '/', '"', ':', '?', '*', '<', '>', '|' };
			MimeTypes = new Hashtable();
			SocketHelper.Put(MimeTypes, "avi", new string[2] { "video/avi", TransferEncodings[2] });
			SocketHelper.Put(MimeTypes, "bmp", new string[2]
			{
				"image/bmp",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "com", new string[2] { "application/octet-stream", TransferEncodings[2] });
			SocketHelper.Put(MimeTypes, "css", new string[2]
			{
				"text/css",
				TransferEncodings[1]
			});
			SocketHelper.Put(MimeTypes, "doc", new string[2]
			{
				"application/msword",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "exe", new string[2]
			{
				"application/octet-stream",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "gif", new string[2]
			{
				"image/gif",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "htm", new string[2]
			{
				"text/html",
				TransferEncodings[1]
			});
			SocketHelper.Put(MimeTypes, "html", new string[2]
			{
				"text/html",
				TransferEncodings[1]
			});
			SocketHelper.Put(MimeTypes, "jpg", new string[2]
			{
				"image/jpeg",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "jpeg", new string[2] { "image/jpeg", TransferEncodings[2] });
			SocketHelper.Put(MimeTypes, "mid", new string[2]
			{
				"audio/midi",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "midi", new string[2]
			{
				"audio/midi",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "mjpg", new string[2] { "video/x-motion-jpeg", TransferEncodings[2] });
			SocketHelper.Put(MimeTypes, "mov", new string[2]
			{
				"video/quicktime",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "mp2", new string[2]
			{
				"audio/mpeg",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "mp3", new string[2]
			{
				"audio/mpeg",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "mpeg", new string[2]
			{
				"video/mpeg",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "mpg", new string[2]
			{
				"video/mpeg",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "pdf", new string[2]
			{
				"application/pdf",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "png", new string[2]
			{
				"image/png",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "ppt", new string[2]
			{
				"application/mspowerpoint",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "sgm", new string[2]
			{
				"text/sgml",
				TransferEncodings[1]
			});
			SocketHelper.Put(MimeTypes, "sgml", new string[2]
			{
				"text/sgml",
				TransferEncodings[1]
			});
			SocketHelper.Put(MimeTypes, "swf", new string[2]
			{
				"application/x-shockwave-flash",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "tar", new string[2]
			{
				"application/x-tar",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "tif", new string[2]
			{
				"image/tiff",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "tiff", new string[2]
			{
				"image/tiff",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "txt", new string[2]
			{
				"text/plain",
				TransferEncodings[1]
			});
			SocketHelper.Put(MimeTypes, "wav", new string[2]
			{
				"audio/wav",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "wma", new string[2]
			{
				"audio/x-ms-wma",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "wmv", new string[2]
			{
				"video/x-ms-wmv",
				TransferEncodings[2]
			});
			SocketHelper.Put(MimeTypes, "xml", new string[2]
			{
				"text/xml",
				TransferEncodings[1]
			});
			SocketHelper.Put(MimeTypes, "zip", new string[2]
			{
				"application/x-compressed",
				TransferEncodings[2]
			});
		}

		public MimePart(string source)
		{
			Headers = new EntryList();
			ExtraHeaders = new EntryList();
			MediaType = "";
			ContentTypeParams = "";
			ContentId = "";
			Disposition = "";
			DispositionParams = "";
			TransferEncodingName = "";
			FileName = "";
			Name = "";
			SourceText = "";
			Boundary = "";
			Charset = "";
			InputSource = null;
			OutputTarget = null;
			Body = Defaults.EmptyBytes;
			TransferEncodingIndex = -1;
			IsComplete = true;
			Writer = null;
			Position = -1L;
			BodyLength = -1L;
			base.isReady = false;
			// The source is assigned last because ApplySource infers name, disposition and type
			// only while TransferEncodingName and MediaType are still empty, which the resets
			// above ensure.
			SetSource(source);
		}

		public MimePart(StreamAdapter input)
		{
			Headers = new EntryList();
			ExtraHeaders = new EntryList();
			MediaType = "";
			ContentTypeParams = "";
			ContentId = "";
			Disposition = "";
			DispositionParams = "";
			TransferEncodingName = "";
			FileName = "";
			Name = "";
			SourceText = "";
			Boundary = "";
			Charset = "";
			InputSource = null;
			OutputTarget = null;
			Body = Defaults.EmptyBytes;
			TransferEncodingIndex = -1;
			IsComplete = true;
			Writer = null;
			Position = -1L;
			BodyLength = -1L;
			base.isReady = false;
			SetInputSource(input);
		}

		public MimePart(StreamAdapter input, string transferEncoding)
		{
			Headers = new EntryList();
			ExtraHeaders = new EntryList();
			MediaType = "";
			ContentTypeParams = "";
			ContentId = "";
			Disposition = "";
			DispositionParams = "";
			TransferEncodingName = "";
			FileName = "";
			Name = "";
			SourceText = "";
			Boundary = "";
			Charset = "";
			InputSource = null;
			OutputTarget = null;
			Body = Defaults.EmptyBytes;
			TransferEncodingIndex = -1;
			IsComplete = true;
			Writer = null;
			Position = -1L;
			BodyLength = -1L;
			base.isReady = false;
			// A null or empty encoding argument leaves the choice to SetInputSource, which then
			// picks base64.
			if (ValueHelper.MeasureStringLength(transferEncoding, 840, 861) > 0)
			{
				SetTransferEncodingName(transferEncoding);
			}
			SetInputSource(input);
		}

		public MimePart(byte[] body)
			: this("", -1, body)
		{
		}

		public MimePart(string headerText, byte[] body)
			: this(headerText, -1, body)
		{
		}

		public MimePart(string headerText, int transferEncodingIndex, byte[] body)
		{
			Headers = new EntryList();
			ExtraHeaders = new EntryList();
			MediaType = "";
			ContentTypeParams = "";
			ContentId = "";
			Disposition = "";
			DispositionParams = "";
			TransferEncodingName = "";
			FileName = "";
			Name = "";
			SourceText = "";
			Boundary = "";
			Charset = "";
			InputSource = null;
			OutputTarget = null;
			Body = Defaults.EmptyBytes;
			TransferEncodingIndex = -1;
			IsComplete = true;
			Writer = null;
			Position = -1L;
			BodyLength = -1L;
			base.isReady = false;
			// This default is set before the header text, so a Content-Type in headerText replaces
			// it. While MediaType stays non-empty, SetBody below skips its byte scan.
			SetMediaType("text/plain");
			LoadHeaderText(headerText);
			// A negative index keeps the transfer encoding the header text gave.
			if (transferEncodingIndex >= 0)
			{
				SetTransferEncodingIndex(transferEncodingIndex);
			}
			SetBody(body);
		}

		public MimePart()
			: this(true, null)
		{
		}

		public MimePart(bool complete, MimeMultipartWriter writer)
		{
			Headers = new EntryList();
			ExtraHeaders = new EntryList();
			MediaType = "";
			ContentTypeParams = "";
			ContentId = "";
			Disposition = "";
			DispositionParams = "";
			TransferEncodingName = "";
			FileName = "";
			Name = "";
			SourceText = "";
			Boundary = "";
			Charset = "";
			InputSource = null;
			OutputTarget = null;
			Body = Defaults.EmptyBytes;
			TransferEncodingIndex = -1;
			IsComplete = true;
			Writer = null;
			Position = -1L;
			BodyLength = -1L;
			base.isReady = false;
			// complete=false together with a writer makes GetBody and GetSourceText load the body
			// through that writer later.
			IsComplete = complete;
			Writer = writer;
			if (writer != null)
			{
				// GetText reads this ready flag, and the charset from the writer becomes the
				// initial Charset.
				SetReady(writer.IsAutoJapaneseCharset());
				Charset = writer.GetCharset();
			}
		}

		public bool IsReady()
		{
			return base.isReady;
		}

		public void SetReady(bool ready)
		{
			base.isReady = ready;
		}

		public string GetBoundary()
		{
			return Boundary;
		}

		public void SetBoundary(string boundary)
		{
			Boundary = ((boundary == null) ? "" : boundary);
		}

		public void SetDisposition(string disposition)
		{
			// The string splits at the first ';' only when it sits past position 0. For example,
			// "attachment; filename=a.txt" gives Disposition "attachment" and parses "
			// filename=a.txt" as parameters, while text starting with ';' is stored whole.
			int num = StringIndexer.IndexOfText(disposition, ";", 358, 278);
			if (num > 0)
			{
				Disposition = BufferHelper.Substring(disposition, 0, num);
				ParseDispositionParameters(BufferHelper.Substring2(disposition, num + 1));
			}
			else
			{
				Disposition = disposition;
			}
		}

		public string GetDisposition()
		{
			return Disposition;
		}

		public void ParseDispositionParameters(string parameters)
		{
			// Only the collected leftover parameters are reset; FileName and Name change only when
			// the new parameters carry them.
			DispositionParams = "";
			EntryList items = ParameterItem.ParseAttributes(parameters);
			for (int num = 0; num < items.GetCount(); num++)
			{
				ParameterItem item = (ParameterItem)items.GetItem(num);
				if (item.NameMatches("filename"))
				{
					string fileName = HeaderCollection.Unfold(item.GetValue());
					FileName = CleanFileName(fileName);
				}
				else if (item.NameMatches("name"))
				{
					Name = HeaderCollection.Unfold(item.GetValue());
				}
				else
				{
					// Unrecognised parameters are rejoined with "; " in the order they appear.
					if (ValueHelper.MeasureStringLength(DispositionParams, 415, 394) > 0)
					{
						DispositionParams = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(DispositionParams, "; ", 421, 'Ɯ');
					}
					DispositionParams = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(DispositionParams, ValueHelper2.ConvertToString(item, 'ϒ', 1009), 443, 'Ƃ');
				}
			}
		}

		private string CleanFileName(string fileName)
		{
			string result;
			// Sanitising runs only when a writer is attached and its AcquireMasterThread returns
			// true; otherwise the name is kept exactly as given.
			if (Writer == null || !Writer.AcquireMasterThread())
			{
				result = fileName;
			}
			else
			{
				result = SanitizeFileName(fileName);
			}
			return result;
		}

		public static string SanitizeFileName(string fileName)
		{
			// Characters are replaced in place, so the length never changes; for example,
			// "a/b:c.txt" becomes "a_b_c.txt".
			TextBuilder2 text = new TextBuilder2(fileName);
			for (int num = 0; num < text.Length; num++)
			{
				char c = text[num];
				bool flag = false;
				if (c >= '\0' && c <= '\u001f')
				{
					flag = true;
				}
				if (!flag)
				{
					int index = 0;
					while (index < InvalidFileNameChars.Length)
					{
						if (InvalidFileNameChars[index] == c)
						{
							flag = true;
							break;
						}
						index++;
					}
				}
				if (flag)
				{
					text.SetCharAt(num, '_');
				}
			}
			return text.ToText();
		}

		public string GetContentText()
		{
			// The result is rebuilt from Name, FileName and DispositionParams on each call, not
			// stored.
			return BuildDispositionParams();
		}

		public void SetContentId(string contentId)
		{
			ContentId = contentId;
		}

		public string GetContentId()
		{
			return ContentId;
		}

		public virtual void SetMediaType(string mediaType)
		{
			// Same split rule as SetDisposition: a ';' at position 0 or absent leaves the whole
			// string as the media type.
			int num = StringIndexer.IndexOfText(mediaType, ";", 56, 72);
			if (num > 0)
			{
				MediaType = BufferHelper.Substring(mediaType, 0, num);
				ParseContentTypeParams(BufferHelper.Substring2(mediaType, num + 1));
			}
			else
			{
				MediaType = mediaType;
			}
		}

		public string GetRoot()
		{
			return MediaType;
		}

		public string GetTypeParams()
		{
			return BuildTypeParams();
		}

		public void ParseContentTypeParams(string parameters)
		{
			// Charset is cleared with the other parameters. Unlike name and boundary, a charset
			// parameter is also kept in ContentTypeParams, so BuildTypeParams writes it back out.
			ContentTypeParams = "";
			Charset = "";
			EntryList items = ParameterItem.ParseAttributes(parameters);
			for (int num = 0; num < items.GetCount(); num++)
			{
				ParameterItem item = (ParameterItem)items.GetItem(num);
				if (item.NameMatches("name"))
				{
					Name = HeaderCollection.Unfold(item.GetValue());
					continue;
				}
				if (item.NameMatches("boundary"))
				{
					Boundary = item.GetValue();
					continue;
				}
				if (ValueHelper.MeasureStringLength(ContentTypeParams, 336, 325) > 0)
				{
					ContentTypeParams = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ContentTypeParams, "; ", 644, 'ʽ');
				}
				ContentTypeParams = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ContentTypeParams, ValueHelper2.ConvertToString(item, 'Ο', 956), 913, 'Ψ');
				if (item.NameMatches("charset"))
				{
					Charset = item.GetValue();
				}
			}
		}

		public void SetTransferEncodingIndex(int index)
		{
			TransferEncodingIndex = index;
			// An out-of-range index is still stored, but the name becomes empty.
			TransferEncodingName = ((index >= 0 && index < TransferEncodings.Length) ? TransferEncodings[index] : "");
		}

		public int GetTransferEncodingIndex()
		{
			return TransferEncodingIndex;
		}

		public void SetTransferEncodingName(string encoding)
		{
			// An unknown name is still kept as TransferEncodingName; only the index records that
			// it is not in the table.
			TransferEncodingName = encoding;
			TransferEncodingIndex = -1;
			for (int num = 0; num < TransferEncodings.Length; num++)
			{
				if (BufferHelper.EqualsOrdinal(TransferEncodings[num], encoding))
				{
					TransferEncodingIndex = num;
					break;
				}
			}
		}

		public string GetTransferEncodingName()
		{
			return TransferEncodingName;
		}

		public virtual void SetFileName(string fileName)
		{
			ApplyFileName(fileName);
		}

		private void ApplyFileName(string fileName)
		{
			FileName = fileName;
			// Type inference runs only when MediaType is empty and the name has a dot. The text
			// after the last dot, through GetPathPart, is the lookup key. For example,
			// "report.pdf" yields application/pdf with base64. An unknown extension yields
			// application/octet-stream and leaves the encoding untouched.
			int num = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(fileName, '.', 776, 820);
			if (ValueHelper.MeasureStringLength(MediaType, 678, 691) == 0 && num > -1)
			{
				// Any exception during the lookup is swallowed, leaving MediaType and the encoding
				// as they were.
				try
				{
					object extension = MelmeTro.includes.infoModal_rst.GetPathPart(BufferHelper.Substring2(fileName, num + 1), 68, 115);
					string[] entry = (string[])SocketHelper.Get(MimeTypes, extension);
					if (entry != null)
					{
						SetMediaType(entry[0]);
						SetTransferEncodingName(entry[1]);
					}
					else
					{
						SetMediaType("application/octet-stream");
					}
				}
				catch (Exception)
				{
				}
			}
			// Every file name change drops the collected disposition parameters.
			DispositionParams = "";
		}

		public virtual string GetFileName()
		{
			return FileName;
		}

		public virtual void SetName(string name)
		{
			Name = name;
		}

		public string GetName()
		{
			return Name;
		}

		public void LoadHeaders(EntryList headers)
		{
			LoadHeadersOverwrite(headers, true);
		}

		public void LoadHeadersOverwrite(EntryList headers, bool overwrite)
		{
			ProcessHeaders(headers, overwrite, false);
		}

		public void ProcessHeaders(EntryList headers, bool overwrite, bool keepMimeVersion)
		{
			// Both lists are cleared first, so each call replaces the previous header set rather
			// than merging into it.
			TableInfoCollection.ClearList(ExtraHeaders, 485, 450);
			TableInfoCollection.ClearList(Headers, 863, 888);
			for (int num = 0; num < headers.GetCount(); num++)
			{
				TextAccumulator header = (TextAccumulator)headers.GetItem(num);
				bool flag = true;
				if (header.MatchesName("Content-Type"))
				{
					// The four content headers update fields only when overwrite is true, but they
					// are kept in Headers either way.
					if (overwrite)
					{
						SetMediaType(header.GetValue());
					}
				}
				else if (header.MatchesName("Content-ID"))
				{
					if (overwrite)
					{
						SetContentId(header.GetValue());
					}
				}
				else if (header.MatchesName("Content-Disposition"))
				{
					if (overwrite)
					{
						SetDisposition(header.GetValue());
					}
				}
				else if (header.MatchesName("Content-Transfer-Encoding"))
				{
					if (overwrite)
					{
						SetTransferEncodingName(header.GetValue());
					}
				}
				else if (header.MatchesName("MIME-Version") && !keepMimeVersion)
				{
					flag = false;
				}
				if (flag)
				{
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(Headers, header, 823, '̡');
				}
				else
				{
					ExtraHeaders.AddItem(header);
				}
			}
		}

		public EntryList GetDivFlag()
		{
			// Headers are generated from fields only while the list is empty. After ProcessHeaders
			// has loaded entries, later setter changes do not show here.
			if (Headers.GetCount() == 0)
			{
				BuildHeaders();
			}
			return Headers;
		}

		public void LoadHeaderText(string headerText)
		{
			EntryList list = new EntryList();
			// LoadHeaders then applies the entries with overwrite enabled.
			HeaderCollection.ParseInto(list, headerText);
			LoadHeaders(list);
		}

		public string GetHeaderText()
		{
			return HeaderCollection.Serialize(GetDivFlag());
		}

		public void SetSource(string source)
		{
			ApplySource(source, false);
		}

		public void ApplySource(string source, bool force)
		{
			// A null source clears only SourceText; body, type and encoding stay as they were.
			if (source == null)
			{
				SourceText = "";
				return;
			}
			SourceText = source;
			// Switching from a byte body to a source drops the body and its inferred encoding and
			// type, so the inference below can run.
			if (Body.Length != 0)
			{
				Body = Defaults.EmptyBytes;
				TransferEncodingName = "";
				MediaType = "";
			}
			// Without force, an existing encoding or media type stops the re-derivation. With
			// force, name, disposition and encoding are always reset from the source's file name.
			if (!force && (ValueHelper.MeasureStringLength(TransferEncodingName, 150, 131) != 0 || ValueHelper.MeasureStringLength(MediaType, 686, 699) != 0))
			{
				return;
			}
			object fileName = new FileNode(source).GetFileName();
			// Base64 is set first; ApplyFileName may then replace it from the extension table if
			// MediaType is empty. For example, a ".txt" source ends as text/plain with
			// quoted-printable.
			SetTransferEncodingIndex(2);
			SetName(fileName as string);
			SetDisposition("attachment");
			ApplyFileName(fileName as string);
		}

		public string GetSourceText()
		{
			// The lazy load runs with sourceOnly true here and false in GetBody.
			EnsureLoaded(true);
			return SourceText;
		}

		public void SetBodyRange(byte[] data, int offset, int count)
		{
			// The given range is taken through BufferHelper.CopyRange, and the result goes through
			// the same rules as SetBody.
			SetBody(BufferHelper.CopyRange(data, offset, count));
		}

		public void SetBody(byte[] body)
		{
			Body = ((body == null) ? Defaults.EmptyBytes : body);
			// A byte body replaces a source-path body, so every field derived from the source is
			// cleared, including through the virtual SetFileName.
			if (ValueHelper.MeasureStringLength(SourceText, 57, 44) != 0)
			{
				SetName("");
				SetDisposition("");
				SetFileName("");
				TransferEncodingName = "";
				MediaType = "";
				SourceText = "";
			}
			if (ValueHelper.MeasureStringLength(TransferEncodingName, 827, 814) == 0 && ValueHelper.MeasureStringLength(MediaType, 851, 838) == 0)
			{
				bool flag = false;
				bool flag2 = false;
				// Bytes are scanned from last to first. A byte below 32 other than CR, LF or tab
				// stops the scan and marks binary, discarding any high-byte mark. A byte above '~'
				// (126) sets the high-byte mark.
				for (int num = Body.Length - 1; num >= 0; num--)
				{
					char c = (char)Body[num];
					if (c < ' ' && c != '\r' && c != '\n' && c != '\t')
					{
						flag = false;
						flag2 = true;
						break;
					}
					if (c > '~')
					{
						flag = true;
					}
				}
				// Binary gives base64 and application/octet-stream. High bytes without control
				// bytes give quoted-printable and text/plain. All-printable or empty bodies give
				// base64 and text/plain. For example, {0x41, 0x00, 0xE9} sees 0xE9, then 0x00, so
				// the result is base64 and octet-stream.
				SetTransferEncodingIndex(flag ? 1 : 2);
				MediaType = (flag2 ? "application/octet-stream" : "text/plain");
			}
			// Marking the part complete here also stops any pending writer load from running in
			// GetBody.
			IsComplete = true;
		}

		public byte[] GetBody()
		{
			EnsureLoaded(false);
			return Body;
		}

		private void EnsureLoaded(bool sourceOnly)
		{
			// The load runs at most once, because Writer is set to null afterwards. Charset is
			// taken from the writer only if it is still empty.
			if (!IsComplete && Writer != null)
			{
				Writer.WritePart(this, sourceOnly);
				IsComplete = true;
				if (BufferHelper.IsNullOrEmpty(Charset))
				{
					Charset = Writer.GetCharset();
				}
				Writer = null;
				Position = 0L;
				BodyLength = Body.Length;
			}
		}

		public int GetBodyLength()
		{
			// Length sources are tried in order: the stored BodyLength while incomplete (-1 if
			// never set), the input stream length (0 if it throws), the source file size, the body
			// array, then a positive BodyLength, and finally 0.
			if (!IsComplete)
			{
				return (int)BodyLength;
			}
			if (InputSource != null)
			{
				try
				{
					return InputSource.ReadLength();
				}
				catch (Exception)
				{
					return 0;
				}
			}
			if (ValueHelper.MeasureStringLength(SourceText, 384, 405) > 0)
			{
				return (int)new FileNode(SourceText).Size;
			}
			if (Body != null && Body.Length > 0)
			{
				return Body.Length;
			}
			if (BodyLength > 0)
			{
				return (int)BodyLength;
			}
			return 0;
		}

		public void SetInputSource(StreamAdapter input)
		{
			InputSource = input;
			// Base64 is chosen only when no transfer encoding is already set.
			if (ValueHelper.MeasureStringLength(TransferEncodingName, 717, 728) == 0)
			{
				SetTransferEncodingIndex(2);
			}
		}

		public void WriteTo(StreamAdapter output)
		{
			// The target is recorded before writing so GetOutputTarget returns it even if the
			// write fails. GetBody may first trigger the deferred load.
			OutputTarget = output;
			try
			{
				output.WriteBytes(GetBody());
			}
			catch (IOException ex)
			{
				// An IOException is replaced by an OpmlException with code 304 and a message built
				// from the IOException's error text.
				throw new OpmlException(304, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Cannot write to file: ", OpmlException.GetErrorText(ex), 335, 'Ŷ'));
			}
		}

		protected internal virtual string BuildTypeParams()
		{
			TextBuilder2 text = new TextBuilder2();
			if (ValueHelper.MeasureStringLength(Boundary, 814, 827) > 0)
			{
				// The boundary is left unquoted when the writer reports a blank line before
				// headers, and quoted otherwise. For example, Boundary "b1", Name "a.txt" and
				// ContentTypeParams "charset=utf-8" give boundary="b1"; name="a.txt";
				// charset=utf-8.
				if (Writer != null && Writer.IsBlankLineBeforeHeaders())
				{
					text.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("boundary=", Boundary, 213, 'ì'));
				}
				else
				{
					text.Append(MessageFormatter.Concat3("boundary=\"", Boundary, "\"", 'u', 89));
				}
			}
			if (ValueHelper.MeasureStringLength(Name, 587, 606) > 0)
			{
				if (text.Length > 0)
				{
					text.Append("; ");
				}
				text.Append(MessageFormatter.Concat3("name=\"", Name, "\"", 'Ų', 350));
			}
			if (ValueHelper.MeasureStringLength(ContentTypeParams, 839, 850) > 0)
			{
				if (text.Length > 0)
				{
					text.Append("; ");
				}
				text.Append(ContentTypeParams);
			}
			return text.ToText();
		}

		protected internal virtual string BuildDispositionParams()
		{
			// Name appears here as well as in BuildTypeParams, so a named part carries it in both
			// Content-Disposition and Content-Type.
			string name = Name;
			string fileName = FileName;
			TextBuilder2 text = new TextBuilder2();
			if (ValueHelper.MeasureStringLength(name, 778, 799) > 0)
			{
				text.Append(MessageFormatter.Concat3("name=\"", name, "\"", 's', 95));
			}
			if (ValueHelper.MeasureStringLength(fileName, 685, 696) > 0)
			{
				if (text.Length > 0)
				{
					text.Append("; ");
				}
				text.Append(MessageFormatter.Concat3("filename=\"", fileName, "\"", 'ȣ', 527));
			}
			if (ValueHelper.MeasureStringLength(DispositionParams, 133, 144) > 0)
			{
				if (text.Length > 0)
				{
					text.Append("; ");
				}
				text.Append(DispositionParams);
			}
			return text.ToText();
		}

		protected internal virtual void BuildHeaders()
		{
			// The order is Content-Id, Content-Disposition, Content-Type,
			// Content-Transfer-Encoding, then ExtraHeaders; each generated header is added only
			// when its value is non-empty.
			TableInfoCollection.ClearList(Headers, 287, 312);
			string contentId = GetContentId();
			if (ValueHelper.MeasureStringLength(contentId, 455, 466) > 0)
			{
				Headers.AddItem(new TextAccumulator("Content-Id", contentId));
			}
			string disposition = GetDisposition();
			if (ValueHelper.MeasureStringLength(disposition, 765, 744) > 0)
			{
				string dispositionParams = GetContentText();
				if (ValueHelper.MeasureStringLength(dispositionParams, 447, 426) > 0)
				{
					disposition = MessageFormatter.Concat3(disposition, "; ", dispositionParams, '˲', 734);
				}
				Headers.AddItem(new TextAccumulator("Content-Disposition", disposition));
			}
			string mediaType = GetRoot();
			if (ValueHelper.MeasureStringLength(mediaType, 802, 823) > 0)
			{
				string typeParams = GetTypeParams();
				if (ValueHelper.MeasureStringLength(typeParams, 846, 859) > 0)
				{
					mediaType = MessageFormatter.Concat3(mediaType, "; ", typeParams, 'û', 215);
				}
				Headers.AddItem(new TextAccumulator("Content-Type", mediaType));
			}
			string encoding = GetTransferEncodingName();
			if (ValueHelper.MeasureStringLength(encoding, 276, 257) > 0)
			{
				Headers.AddItem(new TextAccumulator("Content-Transfer-Encoding", encoding));
			}
			for (int num = 0; num < ExtraHeaders.GetCount(); num++)
			{
				Headers.AddItem((TextAccumulator)ExtraHeaders.GetItem(num));
			}
		}

		public StreamAdapter GetInputSource()
		{
			return InputSource;
		}

		public StreamAdapter GetOutputTarget()
		{
			return OutputTarget;
		}

		public override object Clone()
		{
			// MemberwiseClone is shallow, so the clone shares Headers, ExtraHeaders, Body and the
			// stream references with this part.
			return MemberwiseClone();
		}

		public override string GetText()
		{
			// When Charset is empty and the ready flag is set, the (possibly lazily loaded) body
			// is returned as text through BufferHelper.BytesToString. Otherwise Charset itself is
			// returned.
			if (BufferHelper.IsNullOrEmpty(Charset) && IsReady())
			{
				byte[] body = GetBody();
				if (body != null && body.Length > 0)
				{
					return BufferHelper.BytesToString(body);
				}
			}
			return Charset;
		}
	}
}
