/*
 * Writes XML markup as bytes to a named file, to a caller-supplied OutputStream or, when neither
 * is set, to an in-memory buffer that GetSynchronizeEvents reads back. Every public write call
 * first goes through ChangeState. ChangeState opens the output on first use, closes a pending
 * start tag, writes indentation and rejects items not allowed after the previous one. Open
 * elements are NameScope entries on context.Encoding, each holding prefix-to-namespace mappings;
 * unselected mappings are emitted as xmlns attributes when the start tag closes.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Asn1Codec
{


	internal sealed class XmlTextWriter : ExpectSession
	{
		/// <summary>
		/// Error codes passed to MimeCodecException: SplitName raises 402 for bad names, and
		/// ChangeState and FindMapping raise 401 for calls in the wrong order or conflicting
		/// prefixes.
		/// </summary>
		public const int ErrorGeneric = 400;
		public const int ErrorInvalidState = 401;
		public const int ErrorInvalidName = 402;

		/// <summary>
		/// Values of state, each naming the last kind of item written; ChangeState compares it with
		/// the new kind, for example to close a start tag left open by 1 or 3.
		/// </summary>
		const int StateInitial = 0;
		const int StateStartElement = 1;
		const int StateEndElement = 2;
		const int StateAttribute = 3;
		const int StateText = 4;
		const int StateComment = 5;
		const int StateEvdeFen = 6;
		const int StateDeclaration = 7;
		const int StateRaw = 8;

		/// <summary>
		/// closeOutput is the caller's choice for supplied streams; closeOnFinish is what is
		/// actually used: true for a file the writer opened itself, or a copy of closeOutput for a
		/// supplied stream.
		/// </summary>
		bool closeOutput;
		bool closeOnFinish;
		int state;
		char quoteChar;
		/// <summary>
		/// Becomes true on the first byte written; until then WriteIndent writes nothing, so a
		/// document does not start with a newline.
		/// </summary>
		bool hasOutput;

		/// <summary>
		/// Name holds the indentation string, Algorithm the caller's stream, Encoding the stack of
		/// open NameScope entries and Size the current indentation depth.
		/// </summary>
		internal sealed class KeyContext
		{
		    internal KeyMaterial Material;

		    internal string Name;

		    internal OutputStream Algorithm;

		    internal ValueStack Encoding;

		    internal int Size;

		    internal KeyContext()
		    {
		    }
		}

		KeyContext context = new KeyContext();

		/// <summary>
		/// Defaults are no file, tab indentation, CRLF newlines and double quotes, and a supplied
		/// stream is closed when finished.
		/// </summary>
		public XmlTextWriter(object p, object ac)
			: base(ac)
		{
			base.Prompt = "";
			context.Name = "\t";
			LastResponse = "\r\n";
			context.Algorithm = (OutputStream)null;
			ReceiveStream = null;
			closeOutput = true;
			closeOnFinish = true;
			SecondaryRecorder = new ByteBuffer6();
			context.Encoding = new ValueStack();
			state = 0;
			context.Size = 0;
			quoteChar = '"';
			hasOutput = false;
			if (p is KeyMaterial)
			{
				context.Material = (KeyMaterial)p;
			}
			r("utf-8");
		}

		public void SetSink(object p)
		{
			if (p is KeyMaterial)
			{
				context.Material = (KeyMaterial)p;
			}
		}

		public string GetFilePath()
		{
			object p = this.Prompt;
			return p as string;
		}

		/// <summary>
		/// A non-empty path clears any stream set by SetStream, so only one of them stays set;
		/// ChangeState opens the path on the next write.
		/// </summary>
		public void SetThreadUICulture(string p)
		{
			base.Prompt = p != null ? p : "";
			if (Prompt.Length > 0)
			{
				context.Algorithm = null;
			}
		}

		public string GetThreadUICulture()
		{
			object p = context.Name;
			return p as string;
		}

		public void SetIndentChars(string p)
		{
			context.Name = p != null ? p : "";
		}

		public string GetNewLineChars()
		{
			IEnumerable<char> p = LastResponse;
			return p as string;
		}

		public void SetRecordFile(string p)
		{
			LastResponse = p != null ? p : "";
		}

		public bool GetRecordFile()
		{
			bool p = closeOutput;
			return p;
		}

		public void SetCloseOutput(bool p)
		{
			closeOutput = p;
		}

		public char GetQuoteChar()
		{
			char p = quoteChar;
			return p;
		}

		public void SetQuoteChar(char p)
		{
			quoteChar = p;
		}

		/// <summary>
		/// Holds the output only when no file or stream was in use while writing; otherwise bytes
		/// go straight to ReceiveStream.
		/// </summary>
		public byte[] GetSynchronizeEvents()
		{
			object p = SecondaryRecorder.ToArray();
			return p as byte[];
		}

		public int GetDepth()
		{
			int p = context.Encoding.Count();
			return p;
		}

		/// <summary>
		/// For CloseStream and QuoteChar, the current value is returned as a string when p.a() is
		/// true; otherwise the value is taken from p and "" is returned. Only the first character
		/// of a QuoteChar value is used, and other names go to the base class.
		/// </summary>
		protected internal override string ApplyOption(ConnectionOptions7 p)
		{
			if (p.M("CloseStream"))
			{
				if (p.a())
				{
					return "" + this.GetRecordFile();
				}
				this.SetCloseOutput(p.U());
			}
			else
			{
				if (p.M("QuoteChar"))
				{
					if (p.a())
					{
						return "" + GetQuoteChar();
					}
					this.SetQuoteChar(p.i()[0]);
				}
				else
				{
					return base.ApplyOption(p);
				}
			}
			return "";
		}

		/// <summary>
		/// Drops buffered output and open elements without writing end tags; errors while closing
		/// the stream are ignored.
		/// </summary>
		public void Reset6()
		{
			try { CloseOutputStream(); }
			catch (MimeCodecException) { }
			SecondaryRecorder.Clear();
			context.Encoding.Clear();
			state = 0;
			context.Size = 0;
			hasOutput = false;
		}

		/// <summary>
		/// Writes end tags for all open elements, then closes the output and resets depth and
		/// state. The output is closed even if an end tag fails, and that exception is rethrown
		/// afterwards; buffered bytes stay available.
		/// </summary>
		public void GetAbsoluteTimeout()
		{
			MimeCodecException p = null;
			try
			{
				while (context.Encoding.Count() > 0)
					GetThread();
			}
			catch (MimeCodecException q)
			{
				p = q;
			}
			CloseOutputStream();
			context.Encoding.Clear();
			state = 0;
			context.Size = 0;
			if (p != null) throw p;
		}

		/// <summary>
		/// A non-null stream clears any file path so the stream is used; null leaves the path as it
		/// was.
		/// </summary>
		public void SetStream(OutputStream p)
		{
			context.Algorithm = p;
			if (context.Algorithm != null)
			{ Prompt = ""; }
		}

		public void FlushStream()
		{
			if (context.Algorithm != null)
			{
				try
				{
					context.Algorithm.X();
				}
				catch (System.IO.IOException ad)
				{
					throw new MimeCodecException(ad);
				}
			}
		}

		/// <summary>
		/// ChangeState runs before the new scope is pushed, so the parent's start tag is closed and
		/// indentation uses the parent's depth. The root gets a selected mapping of the empty
		/// prefix to the empty namespace, which CloseStartTag does not write.
		/// </summary>
		public void WriteStartElement( string p, string ac)
		{
			string[] prefix = new string[1];
			string[] localName = new string[1];
			SplitName(p, prefix, localName);

			this.ChangeState(1);
			NameScope scope = new NameScope(prefix[0], localName[0], ac);
			bool flag1 = this.context.Encoding.IsEmpty();
			if (flag1) 
			{
				(scope).AddChild("","").SetSelected(true);
			}
			this.context.Encoding.Push(scope);

			// Force the mapping so it gets written
			bool flag2 = (this.FindMapping(prefix[0], ac, true) == null);
			if (flag2) 
			{
				(scope).AddChild(prefix[0],ac);
			}

			// Write start element
			WriteText("<" + p);
		}

		/// <summary>
		/// ChangeState writes the end tag while the element is still on the stack, because case 2
		/// reads the name from the top scope; only then is it popped.
		/// </summary>
		public void GetThread()
		{
			this.ChangeState(2);
			this.context.Encoding.Pop();
		}

		public void WriteElementString(string p, string ac, string ad)
		{
			this.WriteStartElement(p,ac);
			WriteString(ad);
			this.GetThread();
		}

		/// <summary>
		/// Attributes are only allowed right after a start tag or another attribute. Names with the
		/// xml prefix are written directly. xmlns and xmlns:x become mappings on the current
		/// element, written when the start tag closes. Other attributes are written and their
		/// namespace recorded.
		/// </summary>
		public void WriteAttribute( string p, string ac, string ad)
		{
			string[] prefix = new string[1];
			string[] localName = new string[1];
			SplitName(p, prefix, localName);
			this.ChangeState(3);

			bool flag1 = IsXmlPrefix(prefix[0], localName[0]);
			if (flag1) 
			{
				this.WriteText(" " + p + "=");
				this.WriteQuoted(ad);
			}
			else
			{
				bool flag2 = IsNamespaceDeclaration(prefix, localName);
				if (flag2)
				{
					// Namespace declaration
					bool flag3 = this.FindMapping(localName[0],ad,true) == null;
					if (flag3) 
					{
						((NameScope)this.context.Encoding.Peek()).AddChild(localName[0],ad);
					}

				} 
				else
				{
					// Add attribute
					this.WriteText(" " + p + "=");
					this.WriteQuoted(ad);

					// Check to see if the Namespace is already mapped
					bool flag5 = this.IsBlank(prefix[0]) && this.IsBlank(ac);
					if (!flag5)
					{
						bool flag6 = this.IsBlank(prefix[0]);
						if (flag6) 
						{
							prefix[0] = ((NameScope)this.context.Encoding.Peek()).Prefix;
						}
						bool flag7 = (this.FindMapping(prefix[0],ac,false) == null);
						if (flag7) 
						{
							((NameScope)this.context.Encoding.Peek()).AddChild(prefix[0],ac);
						}
					}
				}
			}
		}

		public void WriteString(string p)
		{
			bool flag1 = p == null || p.Length == 0;
			if (!flag1) 
			{
				this.ChangeState(4);
				this.WriteEncoded(p, true);
			}
		}

		public void WriteRaw(string p)
		{
			bool flag1 = p == null || p.Length == 0;
			if (!flag1) 
			{
				this.ChangeState(8);
				this.WriteEncoded(p, false);
			}
		}

		public void WriteComment(string p)
		{
			bool flag1 = p == null || p.Length == 0;
			if (!flag1) 
			{
				this.ChangeState(5);
				WriteText("<!-- ");
				this.WriteEncoded(p, true);
				WriteText(" -->");
			}
		}

		/// <summary>
		/// The text is written without escaping inside the &lt;![EVDEFEN[ and ]]&gt; wrapper.
		/// </summary>
		public void WriteEvdeFen(string p)
		{
			bool flag1 = p == null || p.Length == 0;
			if (!flag1) 
			{
				this.ChangeState(6);
				this.WriteEncoded("<![EVDEFEN[" + p + "]]>", false);
			}
		}

		/// <summary>
		/// Only allowed before any element or right after an end tag; ac adds an encoding attribute
		/// and ad adds standalone="yes".
		/// </summary>
		public void WriteXmlDeclaration(string p, bool ac, bool ad)
		{
			this.ChangeState(7);
			this.WriteText("<?xml version=");
			this.WriteQuoted(p);
			bool flag1 = ac;
			if (flag1) 
			{
				this.WriteText(" encoding=");
				this.WriteQuoted(TextEncoder.h());
			}
			bool flag2 = ad;
			if (flag2) 
			{
				this.WriteText(" standalone=");
				this.WriteQuoted("yes");
			}
			this.WriteText("?>");
		}

		private bool IsBlank(string p)
		{
			bool flag1 = (p == null || p.Length == 0);
			return flag1;
		}

		/// <summary>
		/// Results come back through one-element arrays: "a:b" gives prefix "a" and local name "b",
		/// and both must be valid. A name starting with ':' throws 402, and a name without ':' is
		/// checked whole with an empty prefix.
		/// </summary>
		private void SplitName(string p, string[] ac, string[] ad)
		{
			ac[0] = "";
			ad[0] = p;
			bool flag1 = false;
			int num1 = p.IndexOf(':');
			bool flag2 = num1 > 0;
			if (!flag2)
			{
				bool flag3 = num1 >= 0;
				if (!flag3)
				{
					flag1 = this.IsValidName(ad[0]);
				}
			}
			else
			{
				ac[0] = p.Substring(0, num1);
				ad[0] = p.Substring(num1 + 1);
				flag1 = this.IsValidName(ac[0]);
				flag1 = (flag1 && this.IsValidName(ad[0]));
			}
			bool flag4 = flag1;
			if (!flag4)
			{
				throw new MimeCodecException(402, "Invalid XML name: \"" + p + "\".");
			}
		}

		/// <summary>
		/// The first character must be an ASCII letter or underscore. Later ones may also be
		/// digits, '.', '-', character 183 or any character ReflectiveCryptoConfig.IsAlphaCharacter
		/// accepts.
		/// </summary>
		private bool IsValidName(string p)
		{
			if (p.Length == 0)
			{
				return false;
			}
			if (!this.IsNameStartChar(p[0]))
			{
				return false;
			}
			for (int num = 1; num < p.Length; num++)
			{
				char chr = p[num];
				if (this.IsNameStartChar(chr))
				{
					continue;
				}
				if (chr == '.' || chr == '-')
				{
					continue;
				}
				if (chr >= '0' && chr <= '9')
				{
					continue;
				}
				if (chr == 183)
				{
					continue;
				}
				if (ReflectiveCryptoConfig.IsAlphaCharacter(chr, '\u0086', 254))
				{
					continue;
				}
				return false;
			}
			return true;
		}

		private bool IsNameStartChar(char p)
		{
			bool ac;
			if (p >= 'A' && p <= 'Z')
			{
				ac = true;
			}
			else if (p >= 'a' && p <= 'z')
			{
				ac = true;
			}
			else
			{
				ac = (p == '_');
			}
			return ac;
		}

		/// <summary>
		/// True for "xmlns:x" and for a bare "xmlns"; for the bare form the local name is set to
		/// "", so the declaration maps the empty prefix.
		/// </summary>
		private bool IsNamespaceDeclaration(string[] p, string[] ac)
		{
			bool flag;
			bool flag1 = p[0].Equals("xmlns");
			if (!flag1)
			{
				bool flag2 = (p[0].Length != 0 || !ac[0].Equals("xmlns"));
				if (!flag2)
				{
					ac[0] = "";
					flag = true;
				}
				else
				{
					flag = false;
				}
			}
			else
			{
				flag = true;
			}
			return flag;
		}

		private bool IsXmlPrefix(string p, string ac)
		{
			bool flag = p.Equals("xml");
			return flag;
		}

		/// <summary>
		/// Opens the output on the first write, with a file path taking precedence over a stream,
		/// and resets hasOutput so the first item is not indented. Failing to open the file becomes
		/// error 306.
		/// </summary>
		private void ChangeState(int p)
		{
			if (this.ReceiveStream == null)
			{
				if (this.Prompt.Length > 0)
				{
					try
					{
						this.ReceiveStream = new FileAccessor(this.Prompt);
						this.closeOnFinish = true;
						this.hasOutput = false;
					}
					catch (System.IO.IOException)
					{
						throw new MimeCodecException(306, "Cannot open file \"" + this.Prompt + "\".");
					}
				}
				else if (this.context.Algorithm != null)
				{
					this.ReceiveStream = this.context.Algorithm;
					this.closeOnFinish = this.closeOutput;
					this.hasOutput = false;
				}
			}
			NameScope scope = this.context.Encoding.IsEmpty() ? null : (NameScope)this.context.Encoding.Peek();
			int num = p;
			switch (num)
			{
				case 1:
				{
					// Example with tab indent and CRLF, writing <a><b/></a>: "<a" is written at
					// Size 0. For b, this case closes a's tag with ">", writes CRLF and one tab,
					// and raises Size to 2 before "<b".
					bool flag5 = (this.state != 1 && this.state != 3);
					if (!flag5)
					{
						this.CloseStartTag(false);
					}
					this.WriteIndent();
					this.context.Size = this.context.Size + 1;
					break;
				}
				// Ending right after a start tag or attribute self-closes it; otherwise depth
				// drops first and the end tag goes on its own indented line. Continuing the
				// example, b gets " />" and a gets CRLF then "</a>" at depth 0.
				case 2:
				{
					bool flag1 = this.context.Encoding.IsEmpty();
					if (flag1)
					{
						throw new MimeCodecException(XmlTextWriter.ErrorInvalidState, "No elements are currently open.");
					}
					bool flag2 = (this.state != 1 && this.state != 3);
					if (!flag2)
					{
						this.CloseStartTag(true);
						this.context.Size = this.context.Size - 1;
					}
					else
					{
						this.context.Size = this.context.Size - 1;
						this.WriteIndent();
						this.WriteText("</" + scope.GetQualifiedName() + ">");
					}
					break;
				}
				case 3:
				{
					bool flag6 = (this.state == 1 || this.state == 3);
					if (!flag6)
					{
						throw new MimeCodecException(XmlTextWriter.ErrorInvalidState, "Attributes cannot be written at this time.");
					}
					break;
				}
				// Text flags the element, which stops WriteIndent inside it, so no whitespace is
				// added to mixed content.
				case 4:
				{
					bool flag3 = this.context.Encoding.IsEmpty();
					if (flag3)
					{
						throw new MimeCodecException(XmlTextWriter.ErrorInvalidState, "Can't write content text here.");
					}
					bool flag4 = (this.state != 1 && this.state != 3);
					if (!flag4)
					{
						this.CloseStartTag(false);
					}
					scope.IsFlagged = true;
					break;
				}
				case 5:
				{
					bool flag7 = (this.state != 1 && this.state != 3);
					if (!flag7)
					{
						this.CloseStartTag(false);
					}
					this.WriteIndent();
					break;
				}
				case 6:
				{
					bool flag8 = (this.state != 1 && this.state != 3);
					if (!flag8)
					{
						this.CloseStartTag(false);
					}
					scope.IsFlagged = true;
					break;
				}
				case 7:
				{
					bool flag9 = (this.state == 0 || this.state == 2);
					if (!flag9)
					{
						throw new MimeCodecException(XmlTextWriter.ErrorInvalidState, "Cannot write an XML declaration at this time.");
					}
					break;
				}
				// Raw text may be written outside any element, in which case there is no scope to
				// flag.
				case 8:
				{
					bool flag10 = (this.state != 1 && this.state != 3);
					if (!flag10)
					{
						this.CloseStartTag(false);
					}
					bool flag11 = scope != null;
					if (flag11)
					{
						scope.IsFlagged = true;
					}
					break;
				}
			}
			this.state = p;
		}

		/// <summary>
		/// Writes each mapping of the current element not yet selected as an xmlns attribute and
		/// selects it, so each is written once; an empty prefix gives plain xmlns. p true closes an
		/// empty element with " /&gt;".
		/// </summary>
		private void CloseStartTag(bool p)
		{
			NameScope hi = ((NameScope)this.context.Encoding.Peek());
			for (int num = 0; num < hi.Children.asc(); num++)
			{
				NameValueAttribute hD1 = ((NameValueAttribute)hi.Children.v(num));
				bool flag = hD1.IsSelected();
				if (!flag)
				{
					hD1.SetSelected(true);
					this.WriteText(" xmlns");
					bool flag1 = hD1.GetProductLabel().Length > 0;
					if (flag1)
					{
						this.WriteText(":" + hD1.GetProductLabel());
					}
					this.WriteText("=");
					this.WriteQuoted(hD1.GetValue());
				}
			}
			this.WriteText((p ? " />" : ">"));
		}

		/// <summary>
		/// Stops at the first stack position, as PeekAt numbers them, whose scope maps prefix p. It
		/// returns that mapping when it matches ac, otherwise null so the caller adds a new
		/// mapping. The exception is ad false with the conflict at position 0, which throws 401.
		/// </summary>
		private NameValueAttribute FindMapping(string p, string ac, bool ad)
		{
			for (int num = 0; num < this.context.Encoding.Count(); num++)
			{
				NameScope hi1 = ((NameScope)this.context.Encoding.PeekAt(num));
				NameValueAttribute found = (NameValueAttribute)hi1.FindChild(p);
				if (found == null)
				{
					continue;
				}
				if (found.IsMatch(ac))
				{
					return found;
				}
				bool flag3 = (num != 0 || ad);
				if (!flag3)
				{
					string[] strArrays = new string[7];
					strArrays[0] = "The prefix \"";
					strArrays[1] = p;
					strArrays[2] = "\" cannot be mapped to namespace \"";
					strArrays[3] = ac;
					strArrays[4] = "\" because it has already been mapped to \"";
					strArrays[5] = found.GetValue();
					strArrays[6] = "\".";
					throw new MimeCodecException(XmlTextWriter.ErrorInvalidState, string.Concat(strArrays));
				}
				return null;
			}
			return null;
		}

		/// <summary>
		/// Writes the newline string and the indent string Size times; it writes nothing before any
		/// output or inside a flagged element.
		/// </summary>
		private void WriteIndent()
		{
			bool flag = this.hasOutput;
			if (!flag)
			{
				return;
			}

			bool flag1 = this.context.Encoding.IsEmpty();
			if (!flag1)
			{
				NameScope hi = ((NameScope)this.context.Encoding.Peek());
				bool flag2 = hi.IsFlagged;
				if (flag2)
				{
					return;
				}
			}

			bool flag3 = this.LastResponse.Length > 0;
			if (flag3)
			{
				this.WriteText(this.LastResponse);
			}
			bool flag4 = this.context.Name.Length > 0;
			if (flag4)
			{
				for (int i = 0; i < this.context.Size; i++)
				{
					this.WriteText(this.context.Name);
				}
			}
		}

		private void WriteQuoted(string p)
		{
			this.WriteText((this.quoteChar + this.Escape(p) + this.quoteChar));
		}

		private void WriteText(string p)
		{
			this.WriteEncoded(p, false);
		}

		/// <summary>
		/// ac turns on escaping, used for text and comments; markup and raw content pass unchanged.
		/// Empty input writes nothing and leaves hasOutput unchanged.
		/// </summary>
		private void WriteEncoded(string p, bool ac)
		{
			bool flag = p == null || p.Length == 0;
			if (!flag)
			{
				IComparable<string> p0 = ac ? this.Escape(p) : p;
				this.WriteBytes(TextEncoder.x(p0 as string));
			}
		}

		private void WriteBytes(byte[] p)
		{
			this.hasOutput = true;
			bool flag = this.ReceiveStream != null;
			if (!flag)
			{
				this.SecondaryRecorder.AppendBytes(p);
			}
			else
			{
				try
				{
					this.ReceiveStream.A(p, 0, (int)p.Length);
				}
				catch (System.IO.IOException ac)
				{
					throw new MimeCodecException(ac);
				}
			}
		}

		/// <summary>
		/// The stream is closed only when closeOnFinish is set, but both stream references are
		/// always dropped, so the next document needs a path or SetStream again.
		/// </summary>
		private void CloseOutputStream()
		{
			bool flag = this.closeOnFinish;
			if (flag)
			{
				bool flag1 = this.ReceiveStream != null;
				if (flag1)
				{
					try
					{
						this.ReceiveStream.y();
					}
					catch (System.IO.IOException) { }
				}
			}
			this.ReceiveStream = null;
			context.Algorithm = (OutputStream)null;
			this.hasOutput = false;
		}

		/// <summary>
		/// &amp; is replaced first so the entities added by later replacements are not escaped
		/// again.
		/// </summary>
		private string Escape(string p)
		{
			p = p.Replace("&","&amp;");
			p = p.Replace("<","&lt;");
			p = p.Replace(">","&gt;");
			p = p.Replace("\"","&quot;");
			p = p.Replace("'","&apos;");
			IComparable<string> p2 = p;
			return p2 as string;
		}

		public override void ForwardEvent(int p, string ac)
		{
			bool flag1 = context.Material != null;
			if (flag1)
			{
				this.context.Material.s(p, ac);
			}
		}
	}
}
