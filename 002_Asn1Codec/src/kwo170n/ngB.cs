/*
 * Reads and writes one item as element markup. ke reads the whole stream in 1024-character blocks
 * and passes the text to a vY parser that calls back into this object. Callback x counts each
 * element name in G and stores the parser's attributes in the context. lk gathers text into j, and
 * l stores that text, unescaped, under "name#count". kc takes an item from the context, picks its
 * columns, builds one element per value in a separate buffer, and writes them inside a root
 * element named by kx. Errors raised inside callback l are kept in parseError and rethrown by ke
 * once parsing ends.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
namespace kwo170n
{
	internal class ngB : ngQ, vM
	{
		/// <summary>
		/// Resets per-run state so a reused instance starts with no parser, no pending error and
		/// empty name counts. ngQ.f calls it before every hand-out.
		/// </summary>
		public override void kA()
		{
			this.j = new EF();
			this.parseError.T = null;
			this.cyt = null;
			this.G = new nk();
		}

		public override void ke(StreamReader b)
		{
			// Fails early when ngQ.P has not supplied a context, because the callbacks write into
			// that context.
			this.m();
			this.cyt = new vY(this, new object());
			this.cyt.@as(false);
			this.cyt.ae(false);
			int block_size = 1024;
			char[] chars = new char[block_size];
			EF sb = new EF();
			int total_read;
			try
			{
				// The loop ends when Read returns 0 at end of stream. Any read failure becomes a
				// ua with the "mirorel:read" code.
				while ((total_read = b.Read(chars, 0, 1024)) > 0)
				{
					sb.A(chars, 0, total_read);
				}
			}
			catch (Exception)
			{
				throw new ua("mirorel:read", "Unable to read from the file.");
			}
			// The parse runs the callbacks synchronously. Exceptions caught in l are stored rather
			// than thrown, so they are checked only after this call.
			this.cyt.aa(nXk.Y<object>(sb, 519, 'Ɋ'));
			if (this.parseError.T != null)
			{
				throw new ua("mirorel:read", EYR.T<Exception>(this.parseError.T, 694, '˖'));
			}
			this.K().IF();
		}

		public override void kc(StreamWriter b)
		{
			this.m();
			IScriptItem result = (IScriptItem)this.K().Ib();
			try
			{
				// A non-empty prefix restricts output to matching columns. A prefix without ':' is
				// widened, for example "app" becomes "app:*", before it is passed to Yt.
				string prefix = (string)result.YY("prefix");
				object columns = new string[0];
				if (prefix != null && !StringEqualsProxy.Q<string, string>(prefix, "", 649, 691))
				{
					if (StringIndexOfProxy.V<string>(prefix, ':', 'Ʃ', 484) == -1)
					{
						prefix = TwoPartConcatProxy.B<string, string>(prefix, ":*", '̞', 782);
					}
					columns = result.Yt(prefix);
				}
				else
				{
					columns = result.YY();
				}
				EF sb = new EF();
				this.j.l("<table>");
				int k = 0;
				while (k < ((string[])columns).Length)
				{
					string text = (string)((Array)columns).GetValue(k);
					string value = "";
					this.j.l("<tr>");
					// Yk gives how many values the column holds. When it holds more than one, each
					// value is read as "name#1" to "name#n", matching the keys that l and x write
					// while reading.
					int block = result.Yk(text);
					if (block > 1)
					{
						for (int j = 0; j < block; j++)
						{
							string cname = (string)StringConcatProxy.K<object, object, object>(text, "#", j + 1, 'Ű', 288);
							value = (string)result.YY(cname);
							this.i(sb, cname, value);
						}
					}
					else
					{
						value = (string)result.YY(text);
						this.i(sb, text, value);
					}
					this.j.l("");
					k++;
				}
				this.j.l("</table>");
				nRv.G<string, TextWriter>(b, "<" + this.kx() + ">", 's', '\u0014');
				this.kI(b);
				b.Write(nXk.Y<object>(sb, 729, 'ʔ'));
				b.Write("</" + this.kx() + ">");
			}
			catch (Exception)
			{
				// Any failure while building or writing, including a cast failure on the column
				// list, is reported only as this generic write error.
				throw new ua("mirorel:write", "Unable to write to file.");
			}
		}

		/// <summary>
		/// A hook for subclasses to write extra content right after the opening root tag. By
		/// default it writes nothing.
		/// </summary>
		protected internal virtual void kI(StreamWriter b)
		{
		}

		/// <summary>
		/// When this returns true for a name, i still adds the table cells but writes no element.
		/// The default rejects no names, so every column is written.
		/// </summary>
		protected internal virtual bool kR(string b)
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Gives the namespace prefix that i strips from element names. The default empty string
		/// makes i test names against a bare ":".
		/// </summary>
		protected internal virtual string kl()
		{
			string result = "";
			return result;
		}

		/// <summary>
		/// Adds two cells to j and then writes the value to b as an element. The name first passes
		/// through nLF.n with '@' and '_', then loses any "#n" suffix, then loses the kl() prefix
		/// and its colon when Fwa.K matches.
		/// </summary>
		protected internal virtual void i(EF b, string c, string h)
		{
			this.j.l("<td>" + c + "</td>");
			this.j.l("<td>" + h + "</td>");
			if (!this.kR(c))
			{
				c = nLF.n<string>(c, '@', '_', 'ʙ', '˃');
				int index = StringIndexOfProxy.V<string>(c, '#', 'ļ', 369);
				if (index > -1)
				{
					c = Ek.M(c, 0, index);
				}
				if (Fwa.K<string, string>(c, TwoPartConcatProxy.B<string, string>(this.kl(), ":", '̩', 825), 'ϯ', 940))
				{
					c = Ek.n(c, aR.h<string>(this.kl(), '͞', '̻') + 1);
				}
				b.l("<" + c + ">");
				b.l(ngB.kY(h));
				b.l("</" + c + ">");
			}
		}

		/// <summary>
		/// Escapes markup characters, copying unchanged runs between them. For example "a&lt;b"
		/// becomes "a&amp;lt;b". Returns null for null input, and returns the same string without
		/// allocating when no special character occurs.
		/// </summary>
		protected internal static string kY(string b)
		{
			if (b == null)
			{
				return null;
			}
			EF eF = null;
			int length = aR.h<string>(b, 'Ę', 'Ž');
			int start = 0;
			while (true)
			{
				// Searches from start for the next character in specialChars. A result of -1 means
				// the rest of the string is copied as one run.
				int num = nYC.d<string>(b, ngB.specialChars, start, 362, 347);
				if (num == -1)
				{
					if (eF == null)
					{
						return b;
					}
					eF.A(MelmeTro.AppOps.WebEnd.j<string>(b, 814, 895), start, length - start);
					return nXk.Y<object>(eF, 35, 'n');
				}
				if (eF == null)
				{
					eF = new EF();
				}
				eF.A(MelmeTro.AppOps.WebEnd.j<string>(b, 649, 728), start, num - start);
				eF.l(ngB.EscapeCharacter(b[num]));
				start = num + 1;
			}
		}

		/// <summary>
		/// The reverse of kY. Each '&amp;' is handed to ReadEntity, so "x&amp;amp;y" becomes
		/// "x&amp;y". An '&amp;' that starts no known entity is kept, so "a&amp;b" is returned
		/// unchanged.
		/// </summary>
		protected internal static string kk(string b)
		{
			if (b == null)
			{
				return null;
			}
			EF eF = null;
			int length = aR.h<string>(b, '7', 'R');
			int start = 0;
			while (true)
			{
				int num = SY.n<string>(b, '&', start, 960, 911);
				if (num == -1)
				{
					if (eF == null)
					{
						return b;
					}
					eF.A(MelmeTro.AppOps.WebEnd.j<string>(b, 78, 31), start, length - start);
					return nXk.Y<object>(eF, 152, 'Õ');
				}
				if (eF == null)
				{
					eF = new EF();
				}
				eF.A(MelmeTro.AppOps.WebEnd.j<string>(b, 167, 246), start, num - start);
				// ReadEntity sets start past the consumed text, one character for an unknown '&',
				// so the loop always moves forward.
				eF.l(ngB.ReadEntity(b, num, out start));
			}
		}

		/// <summary>
		/// Walks entities in pairs of character and entity text. A character without an entry is
		/// returned as itself.
		/// </summary>
		private static string EscapeCharacter(char b)
		{
			int length = ngB.entities.Length;
			for (int index = 0; index < length; index += 2)
			{
				string at = ngB.entities[index];
				string value = ngB.entities[index + 1];
				if (RBg.m<string>(at, 0, 'i', 'e') == b)
				{
					return value;
				}
			}
			return b.ToString();
		}

		/// <summary>
		/// Name of the root element written by kc. Subclasses may override it.
		/// </summary>
		protected internal virtual string kx()
		{
			string result = "mirorel:item";
			return result;
		}

		/// <summary>
		/// Matches an entity only when its full text fits in the remaining characters, so the
		/// ordinal compare never runs past the end. On a match it returns the paired character and
		/// sets h just after the entity.
		/// </summary>
		private static string ReadEntity(string b, int c, out int h)
		{
			int remaining = aR.h<string>(b, 'ä', '\u0081') - c;
			int length = ngB.entities.Length;
			for (int s = 0; s < length; s += 2)
			{
				string text = ngB.entities[s];
				string text2 = ngB.entities[s + 1];
				int num = aR.h<string>(text2, ';', '̛');
				if (num <= remaining && FFX.v<string, string>(text2, 0, b, c, num, System.StringComparison.Ordinal, 886, 825) == 0)
				{
					h = c + aR.h<string>(text2, 'ʩ', 'ˌ');
					return text;
				}
			}
			h = c + 1;
			char b2 = b[c];
			return b2.ToString();
		}

		/// <summary>
		/// Text that arrives while j is null, meaning after an element closed and before the next
		/// opened, is dropped.
		/// </summary>
		public void lk(string b)
		{
			if (this.j != null)
			{
				this.j.l(b);
			}
		}

		public void lt(string b)
		{
		}

		public void l(string b, string c, string h, bool n)
		{
			IOperationContext context = this.K();
			try
			{
				// The count that x stored for this name makes the key match the attribute keys,
				// for example the second "title" is stored as "title#2".
				int num = (int)this.G.K(c);
				if (this.j != null)
				{
					context.lV((string)StringConcatProxy.K<object, object, object>(c, "#", num, 'Ŀ', 367), ngB.kk(nXk.Y<object>(this.j, 142, 'Ã')));
				}
				// Clearing j makes lk ignore text until x opens another element.
				this.j = null;
			}
			catch (Exception ex)
			{
				// Kept so ke can rethrow after parsing instead of ending the parse from inside the
				// callback.
				this.parseError.T = ex;
			}
		}

		public void lU(string b)
		{
		}

		public void R(int b, string c)
		{
		}

		public void Y(string b, string[] c)
		{
		}

		public void lW(string b)
		{
		}

		public void lp(string b)
		{
		}

		public void ln(string b)
		{
		}

		public void k(string b, string c)
		{
		}

		/// <summary>
		/// Starts a fresh text buffer for every name. The name "StartTag", after transformation by
		/// Http2ConnectionState.T, sends "*" to context.Is().YU and is not counted.
		/// </summary>
		public void x(string b, string c, string h, bool n)
		{
			IOperationContext context = this.K();
			this.j = new EF();
			try
			{
				if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(c, 214, 'ñ'), "StartTag", 982, 1004))
				{
					context.Is().YU("*");
				}
				else
				{
					int num = 1;
					// G holds how many times each name has been seen. The first occurrence stores
					// 1, and later ones remove and re-add the name with the count plus one.
					if (!OrdinalKeyList.b<object, Hashtable>(this.G, c, 541, 'ș'))
					{
						this.G.R(c, 1);
					}
					else
					{
						num = (int)this.G.K(c) + 1;
						this.G.H(c);
						this.G.R(c, num);
					}
					ArrayList attributes = this.cyt.fP();
					if (((p)(object)attributes).R() > 0)
					{
						for (int index = 0; index < ((p)(object)attributes).R(); index++)
						{
							vH attribute = (vH)((p)(object)attributes).c(index);
							// Each attribute is stored as "element_attribute#count". For example,
							// attribute id on the second row is stored as "row_id#2".
							string name = SystemCertificateStore.B(new object[] { c, "_", attribute.K(), "#", num }, '̮', 778);
							context.lV(name, attribute.C());
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public void t(string b, string c)
		{
		}

		static ngB()
		{
			// Pairs a character with its entity text at even and odd positions. Both kY and
			// ReadEntity depend on this layout.
			ngB.entities = new string[] { "<", "&lt;", ">", "&gt;", "\"", "&quot;", "'", "&apos;", "&", "&amp;" };
			// Must hold exactly the characters that have entries in entities, or kY would find
			// characters it cannot escape.
			ngB.specialChars = new char[] { '<', '>', '"', '\'', '&' };
		}

		/// <summary>
		/// Holds text during reading and cells during writing. Null between elements.
		/// </summary>
		protected internal EF j;

		internal vY cyt;

		/// <summary>
		/// The first exception from callback l, which ke reports after parsing.
		/// </summary>
		private RkT.D parseError = new RkT.D();

		private static string[] entities;

		private static char[] specialChars;
	}
}
