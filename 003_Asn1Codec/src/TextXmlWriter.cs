/*
 * Writes an XML document piece by piece. The output goes to a file opened from the output path or
 * to a supplied stream; with neither, it goes into an in-memory buffer. Every public write passes
 * through PrepareWrite, which opens the output on first use and checks the call against the
 * previous write kind. PrepareWrite also closes a pending start tag and handles indentation before
 * recording the new kind. A stack of open elements holds each element's namespace bindings; these
 * are collected while its start tag is open and emitted by CloseStartTag. FindNamespace consults
 * that stack so bindings are neither repeated nor allowed to conflict.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
namespace Asn1Codec
{
	internal sealed class TextXmlWriter : ScriptSession
	{
		public TextXmlWriter(object aa, object ac) : base(ac)
		{
			this.outputPath = "";
			this.baseStream = null;
			this.activeStream = null;
			this.outputBuffer = new ByteBuffer3();
			this.openElements = new ValueStack();
			this.ari = true;
			this.settings.j = true;
			// The state starts at 0, so an XML declaration is still allowed as the first write.
			this.indentLevel = 0;
			this.settings.D = 0;
			this.settings.a = "\t";
			this.settings.N = "\r\n";
			this.settings.R = '"';
			this.hasOutput = false;
			// Only an IAddressSink is kept, and ReportMessage forwards messages to it.
			if (aa is IAddressSink)
			{
				this.settings.k = (IAddressSink)aa;
			}
			base.SetStoreName("utf-8");
		}

		public void SetInnerWriter(object aa)
		{
			if (aa is IAddressSink)
			{
				this.settings.k = (IAddressSink)aa;
			}
		}

		public string GetOutputPath()
		{
			return this.outputPath;
		}

		public void SetOutputPath(string aa)
		{
			this.outputPath = ((aa == null) ? "" : aa);
			// A non-empty path clears any base stream, and SetBaseStream clears the path, so only
			// one output target stays set.
			if (this.outputPath.Length > 0)
			{
				this.baseStream = null;
			}
		}

		public string GetIndentChars()
		{
			return this.settings.a;
		}

		public void SetIndentChars(string aa)
		{
			this.settings.a = ((aa == null) ? "" : aa);
		}

		public string IsFlagSet()
		{
			return this.settings.N;
		}

		public void SetNewLineChars(string aa)
		{
			this.settings.N = ((aa == null) ? "" : aa);
		}

		public bool IsIndenting()
		{
			return this.settings.j;
		}

		public void SetOverwrite(bool aa)
		{
			this.settings.j = aa;
		}

		public char GetQuoteChar()
		{
			return this.settings.R;
		}

		public void SetQuoteChar(char aa)
		{
			this.settings.R = aa;
		}

		public byte[] GetCompressionId()
		{
			return this.outputBuffer.r();
		}

		public int GetElementCount()
		{
			return this.openElements.GetCount();
		}

		protected internal override string ApplySetting(IConfigReader setting)
		{
			// The names "CloseStream" and "QuoteChar" are handled here, either by returning the
			// current value as text or by applying the supplied value; all other names go to the
			// base class.
			if (setting.X("CloseStream"))
			{
				if (setting.t())
				{
					return "" + this.IsIndenting();
				}
				this.SetOverwrite(setting.u());
			}
			else if (setting.X("QuoteChar"))
			{
				if (setting.t())
				{
					return "" + this.GetQuoteChar();
				}
				// Only the first character of the supplied value becomes the quote.
				this.SetQuoteChar(setting.W()[0]);
			}
			else
			{
				return base.ApplySetting(setting);
			}
			return "";
		}

		public void CloseOutput()
		{
			try
			{
				// OpmlException from closing is ignored, so the state reset below still runs.
				this.CloseStreams();
			}
			catch (OpmlException)
			{
			}
			this.outputBuffer.O();
			this.openElements.Clear();
			this.settings.D = 0;
			this.indentLevel = 0;
			this.hasOutput = false;
		}

		public void EndAllElements()
		{
			// The first failure while ending elements is held until the streams are closed and the
			// state is reset, and then it is rethrown.
			Exception ex = null;
			try
			{
				while (this.openElements.GetCount() > 0)
				{
					this.WriteEndElement();
				}
			}
			catch (OpmlException ex2)
			{
				ex = ex2;
			}
			this.CloseStreams();
			this.openElements.Clear();
			this.settings.D = 0;
			this.indentLevel = 0;
			if (ex != null)
			{
				throw ex;
			}
		}

		public void SetBaseStream(StreamAdapter aa)
		{
			this.baseStream = aa;
			if (this.baseStream != null)
			{
				this.outputPath = "";
			}
		}

		public void FlushBaseStream()
		{
			if (this.baseStream != null)
			{
				try
				{
					this.baseStream.Flush();
				}
				catch (IOException ex)
				{
					throw new OpmlException(ex);
				}
			}
		}

		public void WriteStartElement(string name, string namespaceUri)
		{
			string[] localName = new string[1];
			string[] prefix = new string[1];
			this.SplitName(name, prefix, localName);
			// PrepareWrite runs before the push, so closing the parent's pending start tag and
			// indenting both use the parent element.
			this.PrepareWrite(1);
			QualifiedHost entry = new QualifiedHost(prefix[0], localName[0], namespaceUri);
			if (this.openElements.IsEmpty())
			{
				// The root gets an already-declared binding of the empty prefix to the empty
				// namespace, so an unprefixed, namespace-free root never writes xmlns="".
				entry.AddField("", "").SetIsDeclaration(true);
			}
			this.openElements.Push(entry);
			// The new element is already on the stack, so any binding it needs is recorded on it.
			// The lenient lookup (true) turns a conflicting outer binding into a new local
			// declaration instead of an error.
			if (this.FindNamespace(prefix[0], namespaceUri, true) == null)
			{
				entry.AddField(prefix[0], namespaceUri);
			}
			// Only "<name" is written here; attributes and namespace declarations follow until a
			// later write closes the tag.
			this.WriteText("<" + name);
		}

		public void WriteEndElement()
		{
			// The element is popped after PrepareWrite, because PrepareWrite still needs it on top
			// to write the end tag.
			this.PrepareWrite(2);
			this.openElements.Pop();
		}

		public void WriteElementString(string name, string namespaceUri, string text)
		{
			this.WriteStartElement(name, namespaceUri);
			this.WriteString(text);
			this.WriteEndElement();
		}

		public void WriteAttributeString(string name, string namespaceUri, string value)
		{
			string[] localName = new string[1];
			string[] prefix = new string[1];
			this.SplitName(name, prefix, localName);
			this.PrepareWrite(3);
			// Attributes with the xml prefix are written as given and never create namespace
			// bindings.
			if (this.IsReservedPrefix(prefix[0], localName[0]))
			{
				this.WriteText(" " + name + "=");
				this.WriteQuoted(value);
			}
			else if (this.IsNamespaceDeclaration(prefix, localName))
			{
				if (this.FindNamespace(localName[0], value, true) == null)
				{
					((QualifiedHost)this.openElements.Peek()).AddField(localName[0], value);
				}
			}
			else
			{
				this.WriteText(" " + name + "=");
				this.WriteQuoted(value);
				// A namespaced attribute with no prefix borrows its element's prefix. The strict
				// lookup (false) throws if that prefix is bound to another URI at stack position
				// 0.
				if (!this.IsEmpty(prefix[0]) || !this.IsEmpty(namespaceUri))
				{
					if (this.IsEmpty(prefix[0]))
					{
						prefix[0] = ((QualifiedHost)this.openElements.Peek()).Prefix;
					}
					if (this.FindNamespace(prefix[0], namespaceUri, false) == null)
					{
						((QualifiedHost)this.openElements.Peek()).AddField(prefix[0], namespaceUri);
					}
				}
			}
		}

		public void WriteString(string aa)
		{
			if (aa != null && aa.Length > 0)
			{
				this.PrepareWrite(4);
				// Passing true escapes the text before encoding; WriteRaw passes false, so its
				// markup goes out unchanged.
				this.WriteEncoded(aa, true);
			}
		}

		public void WriteRaw(string aa)
		{
			if (aa != null && aa.Length > 0)
			{
				this.PrepareWrite(8);
				this.WriteEncoded(aa, false);
			}
		}

		public void WriteComment(string aa)
		{
			if (aa != null && aa.Length > 0)
			{
				this.PrepareWrite(5);
				this.WriteText("<!-- ");
				this.WriteEncoded(aa, true);
				this.WriteText(" -->");
			}
		}

		public void WriteEvdeFen(string aa)
		{
			if (aa != null && aa.Length > 0)
			{
				this.PrepareWrite(6);
				// The whole construct, content included, is written without escaping.
				this.WriteEncoded("<![EVDEFEN[" + aa + "]]>", false);
			}
		}

		public void WriteXmlDeclaration(string version, bool writeEncoding, bool standalone)
		{
			// This is allowed only before any other write or right after an end element; otherwise
			// PrepareWrite throws.
			this.PrepareWrite(7);
			this.WriteText("<?xml version=");
			this.WriteQuoted(version);
			if (writeEncoding)
			{
				this.WriteText(" encoding=");
				this.WriteQuoted(base.M.V());
			}
			if (standalone)
			{
				this.WriteText(" standalone=");
				this.WriteQuoted("yes");
			}
			this.WriteText("?>");
		}

		private bool IsEmpty(string aa)
		{
			return aa == null || aa.Length == 0;
		}

		private void SplitName(string aa, string[] ac, string[] ad)
		{
			ac[0] = "";
			ad[0] = aa;
			bool flag = false;
			// For example, "a:b" gives prefix "a" and local name "b". A leading colon (index 0)
			// leaves flag false, so the name is rejected.
			int num = aa.IndexOf(':');
			if (num > 0)
			{
				ac[0] = aa.Substring(0, num);
				ad[0] = aa.Substring(num + 1);
				flag = (this.IsValidName(ac[0]) && this.IsValidName(ad[0]));
			}
			else if (num < 0)
			{
				flag = this.IsValidName(ad[0]);
			}
			if (!flag)
			{
				throw new OpmlException(402, "Invalid XML name: \"" + aa + "\".");
			}
		}

		private bool IsValidName(string aa)
		{
			if (aa.Length == 0)
			{
				return false;
			}
			// A name must start with an ASCII letter or an underscore. Later characters may also
			// be '-', '.', digits, '·', or anything DigestAlgorithmIdentifier.IsAsciiNameChar
			// accepts.
			if (!this.IsNameStartChar(aa[0]))
			{
				return false;
			}
			for (int i = 1; i < aa.Length; i++)
			{
				char c = aa[i];
				if (!this.IsNameStartChar(c))
				{
					if (c != '-' && c != '.')
					{
						if (c < '0' || c > '9')
						{
							if (c != '·')
							{
								if (!DigestAlgorithmIdentifier.IsAsciiNameChar(c, 353, '\u0145'))
								{
									return false;
								}
							}
						}
					}
				}
			}
			return true;
		}

		private bool IsNameStartChar(char aa)
		{
			return (aa >= 'A' && aa <= 'Z') || (aa >= 'a' && aa <= 'z') || aa == '_';
		}

		private bool IsNamespaceDeclaration(string[] aa, string[] ac)
		{
			if (XmlName.AreEqual<string, string>(aa[0], "xmlns", 2, 117))
			{
				return true;
			}
			if (aa[0].Length == 0 && XmlName.AreEqual<string, string>(ac[0], "xmlns", 37, 82))
			{
				ac[0] = "";
				return true;
			}
			return false;
		}

		private bool IsReservedPrefix(string aa, string ac)
		{
			return XmlName.AreEqual<string, string>(aa, "xml", 234, 157);
		}

		private void PrepareWrite(int aa)
		{
			// The output opens lazily. A path opens a new file, which CloseStreams will close. A
			// base stream is used as given and is closed only if settings.j was true when it was
			// taken. With neither, WriteBytes appends to outputBuffer.
			if (this.activeStream == null)
			{
				if (this.outputPath.Length > 0)
				{
					try
					{
						this.activeStream = new OutputStreamAdapter(new FileOutputStream(this.outputPath));
						this.ari = true;
						this.hasOutput = false;
					}
					catch (IOException)
					{
						throw new OpmlException(306, "Cannot open file \"" + this.outputPath + "\".");
					}
				}
				else if (this.baseStream != null)
				{
					this.activeStream = this.baseStream;
					this.ari = this.settings.j;
					this.hasOutput = false;
				}
			}
			// entry is the innermost open element, or null when no element is open.
			QualifiedHost entry = (this.openElements.IsEmpty() ? null : ((QualifiedHost)this.openElements.Peek()));
			// States 1 and 3 mean a start tag is still open, so most write kinds first close it
			// with ">".
			switch (aa)
			{
			case 1:
				if (this.settings.D == 1 || this.settings.D == 3)
				{
					this.CloseStartTag(false);
				}
				this.WriteIndent();
				this.indentLevel++;
				break;
			case 2:
				if (this.openElements.IsEmpty())
				{
					throw new OpmlException(401, "No elements are currently open.");
				}
				if (this.settings.D == 1 || this.settings.D == 3)
				{
					// An element with no content is closed as self-closing, for example "<a />",
					// and no indent is written.
					this.CloseStartTag(true);
					this.indentLevel--;
				}
				else
				{
					this.indentLevel--;
					this.WriteIndent();
					this.WriteText("</" + entry.GetQualifiedName() + ">");
				}
				break;
			case 3:
				if (this.settings.D != 1 && this.settings.D != 3)
				{
					throw new OpmlException(401, "Attributes cannot be written at this time.");
				}
				break;
			case 4:
				if (this.openElements.IsEmpty())
				{
					throw new OpmlException(401, "Can't write content text here.");
				}
				if (this.settings.D == 1 || this.settings.D == 3)
				{
					this.CloseStartTag(false);
				}
				// A flagged element holds text, so WriteIndent adds no newlines or indentation
				// inside it, which keeps mixed content exact.
				entry.IsFlagged = true;
				break;
			case 5:
				if (this.settings.D == 1 || this.settings.D == 3)
				{
					this.CloseStartTag(false);
				}
				this.WriteIndent();
				break;
			case 6:
				if (this.settings.D == 1 || this.settings.D == 3)
				{
					this.CloseStartTag(false);
				}
				entry.IsFlagged = true;
				break;
			case 7:
				if (this.settings.D != 0 && this.settings.D != 2)
				{
					throw new OpmlException(401, "Cannot write an XML declaration at this time.");
				}
				break;
			case 8:
				if (this.settings.D == 1 || this.settings.D == 3)
				{
					this.CloseStartTag(false);
				}
				if (entry != null)
				{
					entry.IsFlagged = true;
				}
				break;
			}
			// The kind is recorded last so that the next call can check what is allowed after it.
			this.settings.D = aa;
		}

		private void CloseStartTag(bool aa)
		{
			QualifiedHost entry = (QualifiedHost)this.openElements.Peek();
			// Each binding not yet written is emitted as xmlns or xmlns:prefix and marked
			// declared, so later lookups reuse it without writing it again.
			for (int i = 0; i < entry.Fields.Q(); i++)
			{
				XmlAttribute attribute = (XmlAttribute)entry.Fields.G(i);
				if (!attribute.IsDeclared())
				{
					attribute.SetIsDeclaration(true);
					this.WriteText(" xmlns");
					if (attribute.GetTag().Length > 0)
					{
						this.WriteText(":" + attribute.GetTag());
					}
					this.WriteText("=");
					this.WriteQuoted(attribute.GetOsMajor());
				}
			}
			this.WriteText(aa ? " />" : ">");
		}

		private XmlAttribute FindNamespace(string aa, string ac, bool ad)
		{
			// The search stops at the first open element that binds the prefix. A matching URI
			// returns that binding; a different URI returns null, or throws when found at position
			// 0 while ad is false.
			for (int i = 0; i < this.openElements.GetCount(); i++)
			{
				QualifiedHost entry = (QualifiedHost)this.openElements.PeekAt(i);
				object obj = entry.FindField(aa);
				if (obj is XmlAttribute)
				{
					if ((obj as XmlAttribute).MatchesValue(ac))
					{
						return (XmlAttribute)obj;
					}
					if (i == 0 && !ad)
					{
						throw new OpmlException(401, "The prefix \"" + aa + "\" cannot be mapped to namespace \"" + ac + "\" because it has already been mapped to \"" + (obj as XmlAttribute).GetOsMajor() + "\".");
					}
					return null;
				}
			}
			return null;
		}

		private void WriteIndent()
		{
			// Nothing is indented before the first output, so the document does not start with a
			// newline. For example, level 2 with the default settings writes "\r\n\t\t".
			if (this.hasOutput)
			{
				if (!this.openElements.IsEmpty())
				{
					QualifiedHost entry = (QualifiedHost)this.openElements.Peek();
					if (entry.IsFlagged)
					{
						return;
					}
				}
				if (this.settings.N.Length > 0)
				{
					this.WriteText(this.settings.N);
				}
				if (this.settings.a.Length > 0)
				{
					for (int i = 0; i < this.indentLevel; i++)
					{
						this.WriteText(this.settings.a);
					}
				}
			}
		}

		private void WriteQuoted(string aa)
		{
			// The value is escaped for both quote characters, so the text stays valid whichever
			// quote character is chosen.
			this.WriteText("" + this.settings.R + this.Escape(aa) + this.settings.R);
		}

		private void WriteText(string aa)
		{
			this.WriteEncoded(aa, false);
		}

		private void WriteEncoded(string aa, bool ac)
		{
			if (aa != null && aa.Length > 0)
			{
				this.WriteBytes(base.M.i(ac ? this.Escape(aa) : aa));
			}
		}

		private void WriteBytes(byte[] aa)
		{
			// hasOutput is set even when the bytes go to the buffer, so indentation behaves the
			// same for buffered output.
			this.hasOutput = true;
			if (this.activeStream != null)
			{
				try
				{
					this.activeStream.WriteRange(aa, 0, aa.Length);
					return;
				}
				catch (IOException ex)
				{
					throw new OpmlException(ex);
				}
			}
			this.outputBuffer.K(aa);
		}

		private void CloseStreams()
		{
			// A base stream taken without the close flag is left open, but both references are
			// cleared either way.
			if (this.ari && this.activeStream != null)
			{
				try
				{
					this.activeStream.Close();
				}
				catch (IOException)
				{
				}
			}
			this.baseStream = null;
			this.activeStream = null;
			this.hasOutput = false;
		}

		private string Escape(string aa)
		{
			// Ampersands are replaced first, so the entities added below are not escaped a second
			// time.
			aa = aa.Replace("&", "&amp;");
			aa = aa.Replace("<", "&lt;");
			aa = aa.Replace(">", "&gt;");
			aa = aa.Replace("\"", "&quot;");
			aa = aa.Replace("'", "&apos;");
			return aa;
		}

		public override void ReportMessage(int aa, string ac)
		{
			// Messages are dropped unless an IAddressSink was supplied.
			if (this.settings.k != null)
			{
				this.settings.k.ReportMessage(aa, ac);
			}
		}

		internal static int EvaluateClientTrust(byte[][] aa, char ac, int ad)
		{
			return nsoftware.Sys.Internal.Public.CFLib.ClientTrustEvaluate(aa);
		}

		internal static byte[] ExportCertificate<T0>(T0 aa, X509ContentType ac, char ad, int ae) where T0 : X509Certificate
		{
			return aa.Export(ac);
		}

		public const int GenericError = 400;

		public const int InvalidState = 401;

		public const int InvalidName = 402;

		private const int StateNone = 0;

		private const int StateStartElement = 1;

		private const int StateEndElement = 2;

		private const int StateAttribute = 3;

		private const int StateText = 4;

		private const int StateComment = 5;

		private const int StateEvdeFen = 6;

		private const int StateDeclaration = 7;

		private const int StateRaw = 8;

		private string outputPath;

		private StreamAdapter baseStream;

		private StreamAdapter activeStream;

		private ByteBuffer3 outputBuffer;

		private ValueStack openElements;

		private int indentLevel;

		private bool hasOutput;

		private ReadUtil.WriterSettings settings;
	}
}
