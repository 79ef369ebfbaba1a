/*
 * Parses WebDAV multistatus XML into per-resource results, and builds and runs form-style HTTP
 * requests. DavResponseParser tracks how deep it is with the state in pendingStart and a depth
 * counter in pendingEnd, fills text builders while elements open and close, and reports results to
 * the DavSession held in context.keyInfo. When keyInfo.J is set it collects the standard DAV
 * properties for each propstat. Otherwise it records each property element as a DavProperty with
 * its namespace, name, attributes and inner markup. MultipartFormRequest2 holds a list of
 * name/value fields, encodes them by the chosen encoding, allows one request at a time, and
 * forwards field callbacks to an optional IRecordEditor.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;

namespace Asn1Codec {
	internal sealed class DavResponseParser : MarkupParser {
		/// <summary>
		/// Nesting states stored in pendingStart: multistatus, then response, then propstat, then
		/// prop, each entered only from the state before it.
		/// </summary>
		private const int StateNone = 0;
		private const int StateMultistatus = 1;
		private const int StateResponse = 2;
		private const int StatePropstat = 3;
		private const int StateProp = 4;
		/// <summary>
		/// Each builder below is swapped for a new instance rather than cleared, because a builder
		/// captured through context.encryptor is kept as a property value.
		/// </summary>
		TextBuilder2 hrefText;
		TextBuilder2 statusText;
		TextBuilder2 displayName;
		TextBuilder2 contentLanguage;
		TextBuilder2 contentLength;
		TextBuilder2 contentTypeText;
		TextBuilder2 lastModified;
		bool isCollection;
		/// <summary>
		/// Property count when the current propstat opened, or -1 outside a propstat; it marks
		/// which DavProperty records that propstat's status applies to.
		/// </summary>
		int propertyStart;
		ByteBuffer3 responseText;
		/// <summary>
		/// Namespace URIs, kept parallel to pendingAttributes: index i of each list holds the
		/// prefix and URI of one declaration in scope.
		/// </summary>
		EntryList attributeValues;
		/// <summary>
		/// encryptor is the builder that receives character data (see OnEntity), decryptor captures
		/// the raw markup of one property, and keyInfo is the session that receives results.
		/// </summary>
		XmlEncryptor.ContextState context;

		internal DavResponseParser(DavSession session, object config) : base(null, config) {
			context = new XmlEncryptor.ContextState();
			hrefText = new TextBuilder2();
			statusText = new TextBuilder2();
			pendingEntity = new TextBuilder2();
			displayName = new TextBuilder2();
			contentLanguage = new TextBuilder2();
			contentLength = new TextBuilder2();
			contentTypeText = new TextBuilder2();
			lastModified = new TextBuilder2();
			isCollection = false;
			pendingStart = 0;
			propertyStart = -1;
			pendingAttributes = new EntryList();
			attributeValues = new EntryList();
			pendingNamespaces = new EntryList();
			object owner = session;
			context.keyInfo = (DavSession)owner;
			SetBuildDom(false);
			SetUnbalancedAllowed(true);
		}

		public override void OnWriteName(string text) {
			if (text == null || text.Length == 0) {
				return;
			}
			// Text is passed on one character at a time: to the open property capture, to the
			// response buffer, and to the base handler.
			for (int i = 0; i < text.Length; i++) {
				char c = text[i];

				if (context.decryptor != null) {
					context.decryptor.Append(c);
				}

				if (responseText != null) {
					responseText.j((int)c);
				}
				base.OnWriteName(text.Substring(i, (i + 1) - i));
			}
		}

		/// <summary>
		/// Builds tag attribute text: a leading-space prefix="uri" pair for each namespace in
		/// scope, then name="value" for each entry of attributeList. It also copies attributeList
		/// into pendingNamespaces so the element's end handler can rebuild its attributes.
		/// </summary>
		string BuildAttributeText() {
			TextBuilder2 builder = new TextBuilder2();

			for (int i = 0; i < pendingAttributes.ItemCount(); i++) {
				try {
					// Any failure on one declaration is swallowed, so that pair is left out and
					// the loop goes on.
					builder.Append(" ").Append((string)pendingAttributes.GetItem(i)).Append("=\"").Append((string)attributeValues.GetItem(i)).Append("\"");
				} catch (Exception) {
				}
			}

			for (int i = 0; i < attributeList.ItemCount(); i++) {
				QualifiedName name = (QualifiedName)attributeList.GetItem(i);

				try {
					builder.Append(name.GetLocalName()).Append("=\"").Append(name.GetValue()).Append("\"");
				}
				catch (OpmlException ex) {
					Y(ex);
				}
			}
			pendingNamespaces = (EntryList)ArrayListCloner.CloneArrayList<ArrayList>(attributeList, 334, 294);
			return builder.ToText() as string;
		}

		/// <summary>
		/// Handles an element opening. Elements that do not move the state forward only raise
		/// pendingEnd, and the matching end handler lowers it again, so unknown subtrees of any
		/// depth are skipped. Inside prop the counter is also used, to tell direct children of prop
		/// from deeper ones.
		/// </summary>
		public override void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			// Character data goes only to the element that most recently chose a sink, so text is
			// never carried across an element start.
			context.encryptor = null;

			// While inside a skipped subtree outside prop, only the depth is counted, so DAV
			// element names nested there cannot change the state.
			if (pendingEnd > 0 && pendingStart != StateProp) {
				pendingEnd++;
				return;
			}

			string key = namespaceUri + localName;
			switch (pendingStart) {
				case StateNone:
					if (key == "DAV:multistatus") {
						pendingStart = StateMultistatus;
					} else {
						pendingEnd++;
					}
					return;
				case StateMultistatus:
					if (key == "DAV:response") {
						pendingStart = StateResponse;
						// A new response clears the session's property list and gets a fresh
						// buffer and href builder, so nothing from the previous response leaks in.
						context.keyInfo.ClearProperties();
						responseText = new ByteBuffer3();
						hrefText = new TextBuilder2();
						responseText.O("<").O(qualifiedName).O(BuildAttributeText()).O(">");
					} else {
						pendingEnd++;
					}
					return;
				case StateResponse:
					if (key == "DAV:href") {
						// href is not a state change: its text is routed to hrefText, and
						// pendingEnd++ below makes its end tag only lower the counter.
						context.encryptor = hrefText;
					} else if (key == "DAV:propstat") {
						pendingStart = StatePropstat;
						// Remembers where this propstat's properties begin in the session's list.
						propertyStart = context.keyInfo.GetPropertyCount();
						statusText = new TextBuilder2();
						return;
					}
					pendingEnd++;
					return;
				case StatePropstat:
					if (key == "DAV:status") {
						context.encryptor = statusText;
					} else if (key == "DAV:prop") {
						pendingStart = StateProp;
						return;
					} else if (key == "DAV:responsedescription") {
						// responsedescription text is gathered in pendingEntity and later added to
						// the reason phrase of a non-200 status.
						context.encryptor = pendingEntity;
					}
					pendingEnd++;
					return;
				case StateProp:
					break;
				default:
					return;
			}

			// pendingEnd of zero here means a direct child of prop. In J mode the five known
			// properties each get a new sink. In the other mode the child's opening tag starts a
			// raw markup capture that OnWriteName keeps filling.
			if (pendingEnd == 0) {
				if (context.keyInfo.J) {
					if (key == "DAV:displayname") {
						context.encryptor = new TextBuilder2();
					} else if (key == "DAV:getcontentlanguage") {
						context.encryptor = new TextBuilder2();
					} else if (key == "DAV:getcontentlength") {
						context.encryptor = new TextBuilder2();
					} else if (key == "DAV:getcontenttype") {
						context.encryptor = new TextBuilder2();
					} else if (key == "DAV:getlastmodified") {
						context.encryptor = new TextBuilder2();
					}
				} else {
					context.decryptor = new TextBuilder2();
					context.decryptor.Append("<").Append(qualifiedName).Append(BuildAttributeText()).Append(isEmpty ? "/>" : ">");
				}
			}
			pendingEnd++;
		}

		/// <summary>
		/// Acts as the end-of-element handler: it lowers pendingEnd for skipped elements or steps
		/// pendingStart back one level and hands the gathered data on.
		/// </summary>
		public override void OnStartElementRaw(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			if (pendingEnd > 0 && pendingStart != StateProp) {
				pendingEnd--;
				return;
			}

			switch (pendingStart) {
				case StateMultistatus:
					pendingStart = StateNone;
					return;
				case StateResponse:
					pendingStart = StateMultistatus;
					if (!context.keyInfo.J) {
						// Outside J mode, each finished response hands its href and buffered
						// markup to the session.
						context.keyInfo.OnResourceName(hrefText.ToText(), responseText.u());
					}
					hrefText = null;
					responseText = null;
					return;
				case StatePropstat:
					pendingStart = StateResponse;
					if (context.keyInfo.J) {
						context.keyInfo.AddResourceEntry(hrefText.ToText(), displayName.ToText(), contentLanguage.ToText(), contentLength.ToText(), contentTypeText.ToText(), lastModified.ToText(), isCollection);
					} else {
						try {
							// The status code and reason come from the same status text. For
							// "HTTP/1.1 404 Not Found", if the code comes back as "404", the
							// reason becomes "Not Found" and, with a responsedescription of
							// "gone", "Not Found: gone".
							string code = ParseStatusCode(statusText.ToText());
							string reason = ParseReasonPhrase(statusText.ToText());

							if (code != "200" && pendingEntity.Length > 0) {
								reason += ": " + pendingEntity.ToText();
							}

							// The reason is stamped onto every property added since this propstat
							// opened, and only when a status was read.
							if (propertyStart > -1 && statusText.Length > 0) {
								for (int i = propertyStart; i < context.keyInfo.GetPropertyCount(); i++) {
									context.keyInfo.GetProperty(i).SetHref(reason);
								}
							}
						} catch (OpmlException) {
						}
					}

					// Fresh builders and flags for the next propstat in the same response.
					displayName = new TextBuilder2();
					contentLanguage = new TextBuilder2();
					contentLength = new TextBuilder2();
					contentTypeText = new TextBuilder2();
					lastModified = new TextBuilder2();
					isCollection = false;
					propertyStart = -1;
					statusText = new TextBuilder2();
					return;
				case StateProp:
					break;
				default:
					return;
			}

			// pendingEnd of zero means prop itself is closing, so the state goes back to propstat.
			if (pendingEnd == 0) {
				pendingStart = StatePropstat;
			} else {
				pendingEnd--;
				// The counter back at zero means a direct child of prop just closed. Its sink is
				// stored under the matching field, or its capture becomes a new DavProperty.
				if (pendingEnd == 0) {
					string key = namespaceUri + localName;
					try {
						if (context.keyInfo.J) {
							if (key == "DAV:displayname") {
								displayName = context.encryptor;
							} else if (key == "DAV:getcontentlanguage") {
								contentLanguage = context.encryptor;
							} else if (key == "DAV:getcontentlength") {
								contentLength = context.encryptor;
							} else if (key == "DAV:getcontenttype") {
								contentTypeText = context.encryptor;
							} else if (key == "DAV:getlastmodified") {
								lastModified = context.encryptor;
							}
						} else {
							int index;
							DavProperty property;

							index = context.keyInfo.GetPropertyCount();
							// Grows the session's property list by one and fills the new last
							// slot.
							context.keyInfo.ResizeProperties(index + 1);
							property = (DavProperty)context.keyInfo.GetProperty(index);

							string attributes = "";
							for (int n = 0; n < pendingNamespaces.ItemCount(); n++) {
								if (n > 0) {
									attributes += " ";
								}
								QualifiedName name = (QualifiedName)pendingNamespaces.GetItemAt(n);
								attributes += name.GetPrefix() + ":" + name.GetLocalName() + "=\"" + name.GetValue() + "\"";
							}
							pendingNamespaces.Clear();

							// The element's prefix is whatever comes before the first colon, or
							// empty if there is none; it is then looked up among the declared
							// namespaces.
							string prefix = qualifiedName.IndexOf(":") >= 0 ? qualifiedName.Substring(0, qualifiedName.IndexOf(":")) : "";
							property.SetPrimaryValue(attributes);
							property.SetSecondaryValue(localName);
							property.SetUri(LookupNamespaceUri(prefix));

							string text = context.decryptor.ToText();
							// Inner content is the text between the first '>' and the last '<'.
							// For "<d:x>abc</d:x>", start is 5 and end is 8, giving "abc". An
							// empty element such as "<d:x/>" gives no etag.
							int start = text.IndexOf(">") + 1;
							int end = text.LastIndexOf("<");
							if (start > 0 && end > start) {
								property.SetEtag(text.Substring(start, end - start));
							}

							context.decryptor = null;
						}
					}
					catch (OpmlException) {
					}
				} else if (pendingEnd == 1) {
					if (context.keyInfo.J) {
						string key = namespaceUri + localName;
						if (key.Equals("DAV:collection")) {
							isCollection = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Replaces output with the resolved entity: the five predefined XML entities directly, and
		/// '#' forms through KeyStoreEntry.LookupTableIndex. If nothing resolves, for example
		/// "nbsp" or a failed lookup, the literal "&amp;name;" is written back.
		/// </summary>
		public override void OnCharacterEntity(string name, TextBuilder2 output) {
			output.SetLength(0);

			if (name == "lt") {
				output.Append("<");
			} else if (name == "gt") {
				output.Append(">");
			} else if (name == "amp") {
				output.Append("&");
			} else if (name == "apos") {
				output.Append("'");
			} else if (name == "quot") {
				output.Append("\"");
			} else if (name.StartsWith("#")) {
				try {
					char c = (char)KeyStoreEntry.LookupTableIndex<string>(name.Substring(1), '\u0273', 518);
					output.Append(c);
				} catch (Exception) {
				}
			}

			if (output.Length == 0) {
				output.Append("&" + name + ";");
			}
		}

		/// <summary>
		/// Linear search of the session's namespace list for the entry whose tag equals the prefix;
		/// returns its URI, or "" when none matches.
		/// </summary>
		string LookupNamespaceUri(string prefix) {
			for (int i = 0; i < context.keyInfo.GetResources().ItemCount(); i++) {
				XmlAttribute attribute = (XmlAttribute)(context.keyInfo.GetResources().GetItemAt(i));
				if (attribute.GetTag() == prefix) {
					return attribute.GetOsMajor() as string;
				}
			}
			return "";
		}

		/// <summary>
		/// Throws away the first value read from the status text and returns the second. Any
		/// exception yields "200", so a missing or odd status counts as success.
		/// </summary>
		protected internal string ParseStatusCode(string status) {
			LineReader2 reader = new LineReader2(status);
			try {
				reader.P();
				return reader.P() as string;
			} catch (Exception) {
			}
			return "200";
		}

		protected internal string ParseReasonPhrase(string status) {
			LineReader2 reader = new LineReader2(status);
			try {
				reader.P();
				string code = reader.P();
				// The reason is everything after the first occurrence of the code plus one
				// separator character; any failure falls back to "OK".
				int start = status.IndexOf(code) + code.Length + 1;
				return status.Substring(start);
			} catch (Exception) {
			}
			return "OK";
		}

		/// <summary>
		/// Records a namespace declaration twice: in the session's list, once per distinct URI, and
		/// in the in-scope prefix lists, where a repeated prefix replaces its URI.
		/// </summary>
		public override void OnDirective(string prefix, string uri) {
			EntryList resources = context.keyInfo.GetResources();
			bool found = false;
			for (int k = 0; k < resources.ItemCount(); k++) {
				if (((XmlAttribute)resources.GetItemAt(k)).GetOsMajor() == uri) {
					found = true;
				}
			}
			if (!found) {
				context.keyInfo.GetResources().Add(new XmlAttribute(uri, prefix));
			}

			int index = pendingAttributes.IndexOf(prefix);
			if (index < 0) {
				pendingAttributes.AddItem(prefix);
				attributeValues.AddItem(uri);
			} else {
				attributeValues.SetItem(uri, index);
			}
		}

		/// <summary>
		/// Ends the scope of a prefix by removing it from both parallel lists; unknown prefixes are
		/// ignored.
		/// </summary>
		public override void OnCloseTag(string prefix) {
			int index = pendingAttributes.IndexOf(prefix);
			if (index > -1) {
				pendingAttributes.RemoveAtIndex(index);
				attributeValues.RemoveAtIndex(index);
			}
		}

		public override void OnEntity(string text) {
			if (context.encryptor != null) {
				context.encryptor.Append(text);
			}
		}

		/// <summary>
		/// Only text of kind "EVDEFEN" reaches the current sink; other kinds are dropped.
		/// </summary>
		public override void OnEvdeFen(string kind, string text) {
			if (context.encryptor != null) {
				if (kind == "EVDEFEN") {
					context.encryptor.Append(text);
				}
			}
		}

	} // end of class DavResponseParser

	/// <summary>
	/// Form request whose fields are encoded as URL-encoded body, multipart body or query string,
	/// selected by state.S.
	/// </summary>
	internal sealed class MultipartFormRequest2 : AtomFeedBase {
		protected const int ModeInit = 0;
		protected internal const int ModeSend = 1;
		protected const int ModeFinish = 2;
		internal const int FormUrlEncoded = 0;
		internal const int Multipart = 1;
		internal const int PlainText = 2;
		EntryList fields;
		PreferredHashPacket.RequestState state;

		/// <summary>
		/// state.r of zero means idle and state.S of zero means URL-encoded. state.U is set only
		/// when the owner implements IRecordEditor. The body codec is always created, with no
		/// owner.
		/// </summary>
		public MultipartFormRequest2(object owner, object config) : base(owner, config) {
			int busy = 0;
			state.r = busy;

			int encoding = 0;
			state.S = encoding;

			fields = new EntryList();

			state.V = null;

			state.U = null;

			if (owner is IRecordEditor) {
				var editor = (IRecordEditor)owner;
				state.U = editor as IRecordEditor;
			}

			object codec = new IBodyCodec(null, config);
			state.V = codec as IBodyCodec;

			state.V.W(-1);
		}

		/// <summary>
		/// The codec is disposed before the base class releases its own resources.
		/// </summary>
		public override void Release(bool disposing) {
			if (state.V != null) {
				state.V.Dispose();
			}
			base.Release(disposing);
		}

		public void AddField(string name, string value) {
			fields.Add(new TextPart(name, value));
		}

		/// <summary>
		/// Process is called with 0 by Begin, 2 by Send, and 1 by Finish and SendRaw; RunRequest
		/// branches on these values.
		/// </summary>
		public void Begin() {
			Process(0);
		}

		public override void Send() {
			Process(2);
		}

		public void Finish() {
			Process(1);
		}

		public void SendRaw(string url) {
			Wh(url);
			Process(1);
		}

		/// <summary>
		/// Joins the fields as name=value pairs separated by '&amp;', each part first passed
		/// through PemEncodingHelper.O. The value part comes from GetContentType. The separator is
		/// skipped after the last index, so two fields give "a=1&amp;b=2" with no trailing '&amp;'.
		/// </summary>
		string BuildQueryString() {
			var builder = new TextBuilder2();
			for (int o = 0; o < GetFieldCount(); o++) {
				TextPart field;
				field = GetField(o);
				builder.Append(PemEncodingHelper.O(3, field.GetName()));
				builder.Append('=');
				builder.Append(PemEncodingHelper.O(3, field.GetContentType()));
				if (!(o >= GetFieldCount() - 1)) {
					builder.Append('&');
				}
			}
			var text = builder.ToText();
			return text as string;
		}

		public void Process(int mode) {
			RunRequest(mode);
		}

		/// <summary>
		/// With usePlatformURLEncoder the setting returns "false" when setting.t() is true and ""
		/// otherwise; every other setting goes to the base class.
		/// </summary>
		protected internal override string Dp(IConfigReader setting) {
			if (setting.X("usePlatformURLEncoder")) {
				if (setting.t()) {
					return "false";
				}
			} else {
				return base.Dp(setting);
			}

			return "";
		}

		public override void SendWithBody(string url) {
			Wh(url);
			WL(1);
		}

		public override void SendPatch(string url) {
			Wh(url);
			WL(3);
		}

		public override void SendPut(string url) {
			Wh(url);
			WL(2);
		}

		public override void SendDelete(string url) {
			Wh(url);
			WL(6);
		}

		/// <summary>
		/// Mode 0 calls DJ and returns at once without the busy check. Other modes claim the
		/// request under the aqf lock, throw error 143 if one is already running, and always reset
		/// state.r to zero in the finally block, even when encoding throws.
		/// </summary>
		void RunRequest(int mode) {
			if (mode == 0) {
				DJ();
				return;
			}

			object sync;
			Monitor.Enter(sync = aqf);
			try {
				if (state.r != 0) {
					throw new OpmlException(143, "Busy performing other action.");
				}

				xo();

				state.r = mode;

			} finally {
				Monitor.Exit(sync);
			}

			try {
				// Mode 2 clears every field, passes 4 to WL and returns the encoding to
				// URL-encoded through SetEncoding(0).
				if (mode == 2) {
					fields.Clear();
					state.V.qK(5);
					WL(4);
					SetEncoding(0);
					return;
				}

				EntryList parts;
				TextPart part;

				switch (state.S) {
				case 0:
					WK(PemEncodingHelper.EncodeDefault(BuildQueryString()));
					WL(2);
					break;
				case 1:
					// Multipart: each field's value is encoded and added to the codec's part list
					// with a form-data Content-Disposition header naming the field. The header
					// value passed to Wy carries the boundary from state.V.aJ.
					state.V.qK(5);
					parts = (EntryList)state.V.aq();
					for (int p = 0; p < GetFieldCount(); p++) {
						part = GetField(p);
						part.SetData(PemEncodingHelper.EncodeDefault(part.GetContentType()));
						part.SetEncodingIndex(0);
						part.SetHeaderText("Content-Disposition: form-data; name=\"" + part.GetName() + "\"\r\n");
						parts.Add(part);
					}
					state.V.qK(4);
					Wy("multipart/form-data; boundary=\"" + state.V.aJ() + "\"");
					WK(state.V.aU());
					WL(2);
					break;
				case 2:
					// Plain text: the query string is appended to the value from xI after a '?',
					// and no body is set.
					Wh(xI() + "?" + BuildQueryString());
					WL(1);
					break;
				} // end switch
			} finally {
				lock (aqf) {
					state.r = 0;
				} // end lock
			}
		}

		public int GetBusyState() {
			int busy = state.r;
			return busy;
		}

		/// <summary>
		/// Stores the encoding and passes the matching content type to Wy; encoding 2 passes an
		/// empty string, and values outside 0 to 2 are stored with no Wy call.
		/// </summary>
		public void SetEncoding(int encoding) {
			state.S = encoding;

			switch (state.S) {
			case 0:
				Wy("application/x-www-form-urlencoded");
				break;
			case 1:
				Wy("multipart/form-data");
				break;
			case 2:
				Wy("");
				break;
			}
		}

		public int GetEncoding() {
			int encoding = state.S;
			return encoding;
		}

		public TextPart GetField(int index) {
			EnsureField(index);
			TextPart field = (TextPart)fields.GetItem(index);
			return field;
		}

		/// <summary>
		/// Throws error 202 for an index outside 0 to count-1, and puts an empty TextPart in a null
		/// slot so GetField never returns null.
		/// </summary>
		internal void EnsureField(int index) {
			if (!(index >= 0 && index < fields.ItemCount())) {
				throw new OpmlException(202, "Invalid FormVarIndex.");
			}

			if (fields.GetItem(index) == null) {
				fields.SetItem(new TextPart(), index);
			}
		}

		public EntryList GetFields() {
			var list = fields;
			return list as EntryList;
		}

		public int GetFieldCount() {
			int count = fields.ItemCount();
			return count;
		}

		/// <summary>
		/// Negative counts throw error 202; other counts go to fields.TruncateTo.
		/// </summary>
		public void SetFieldCount(int count) {
			if (!(count >= 0)) {
				throw new OpmlException(202, "Invalid FormVarCount.");
			}
			fields.TruncateTo(count);
		}

		/// <summary>
		/// Each callback below is forwarded to the record editor only when one was supplied at
		/// construction; without one it is dropped.
		/// </summary>
		public override void OnFileField(int index, string value) {
			if (state.U != null) {
				state.U.Y(index, value);
			}
		}

		public override void OnFileInfo(string name, int size, string type, string extra) {
			if (state.U != null) {
				state.U.M(name, size, type);
			}
		}

		public override void OnFlagField(string name, bool[] flags) {
			if (state.U != null) {
				state.U.V(name, flags);
			}
		}

		public override void OnArrayField(int index, string value) {
			base.OnArrayField(index, value);

			if (state.U != null) {
				state.U.S(index, value);
			}
		}

		public override void OnTextField(string name, string value) {
			// Text and file-data callbacks are also dropped while aqc is set.
			if (state.U != null && aqc == null) {
				state.U.N(name, value);
			}
		}

		public override void OnFileData(string first, string second, string third, string fourth, string fifth, bool flag) {
			if (state.U != null && aqc == null) {
				state.U.m(first, second, third, fourth, fifth, flag);
			}
		}

		public override void OnIntField(int value) {
			if (state.U != null) {
				state.U.T(value);
			}
		}

		public override void OnBinaryField(int index, long position, byte[] data) {
			if (state.U != null) {
				// The value from aud[index].Q(position) is passed along with the index, position
				// and data.
				state.U.X(index, position, aud[index].Q(position), data);
			}
		}

		public override void OnNullField(int index) {
			if (state.U != null) {
				state.U.s(index);
			}
		}

		public override void OnStringField(int index, string value) {
			if (state.U != null) {
				state.U.t(index, value);
			}
		}

		public override void OnNamedField(int index, string name, string value) {
			if (state.U != null) {
				state.U.y(index, name, value);
			}
		}

		public override void OnTypedField(string name, int type, string value) {
			if (state.U != null) {
				state.U.x(name, type, value);
			}
		}

		/// <summary>
		/// Holds an options table, an X509Store and a certificate name together in one object.
		/// </summary>
		internal sealed class SslConfig {
			internal TableInfo2 options;
			internal X509Store certStore;
			internal string certName;
		}

	} // end of class MultipartFormRequest2

} // end of namespace Asn1Codec
