/*
 * Parses a list of entries separated by commas or semicolons, where an entry may be a quoted
 * display text followed by a value in angle brackets. E reads one entry per call and keeps its
 * place in position. O gives the display part of that entry and g gives the value. i replaces
 * every list entry of one kind with the parsed entries, and f joins the y() text of one kind back
 * together with ", ".
 */
using MelmeTro;
using MelmeTro.AppOps;

namespace kwo170n
{
	internal sealed class RYY
	{
		private const int StateSeparator = 0;
		private const int StateText = 1;
		private const int StateAddress = 2;
		/// <summary>
		/// Kept between calls to E, and every entry E returns from inside the loop sets it back to
		/// StateSeparator.
		/// </summary>
		private int parseState;
		private int position;
		private int length;
		private string currentValue;
		private REE.R buffer;
		public static void i(ObjectVector list, string text, int kind)
		{
			// Walks backwards so that removing an entry does not shift the indices still to be
			// visited.
			for (int index = list.v() - 1; index >= 0; index--)
			{
				if (((RpQ)list.r(index)).L() == kind)
				{
					list.je(index);
				}
			}
			RYY parser = new RYY(text);
			while (parser.E())
			{
				ListAddProxy.R<object, System.Collections.ArrayList>(list, new RpQ(parser.O(), parser.g(), "", kind), 732, 703);
			}
		}
		public static string f(ObjectVector list, int kind)
		{
			Riw builder = new Riw();
			for (int index = 0; index < list.v(); index++)
			{
				RpQ entry = (RpQ)list.i(index);
				if (entry.L() == kind)
				{
					if (builder.k_ != 0)
					{
						builder.Fz(", ");
					}
					builder.Fz(entry.y());
				}
			}
			return builder.B();
		}
		internal RYY(string text)
		{
			this.parseState = StateSeparator;
			this.position = 0;
			this.length = 0;
			this.buffer.w = null;
			this.currentValue = "";
			this.buffer.F = "";
			this.buffer.w = MelmeTro.AppOps.WebEnd.j<string>(text, 275, 322);
			this.length = this.buffer.w.Length;
		}
		public bool E()
		{
			if (this.position == this.length)
			{
				return false;
			}
			// Both parts are cleared for each entry, so an entry without a '<' part has an empty
			// display text.
			this.currentValue = this.buffer.F = "";
			int start = this.position;
			int end = this.position;
			bool quoted = false;
			while (this.position < this.length)
			{
				char ch = this.buffer.w[this.position++];
				if (nYQ.k(ch, 459, 416))
				{
					continue;
				}
				if (this.parseState == StateSeparator)
				{
					if (ch == ',' || ch == ';')
					{
						continue;
					}
					start = this.position - 1;
					this.parseState = StateText;
				}
				if (this.parseState == StateText)
				{
					// Because of end > start, a '<' that opens an entry does not split it.
					// Example, with nYQ.k false for every character: for "AB"<xy>,zz the '<' at
					// index 4 trims the quotes so O gives AB. The ',' ends the entry with the
					// brackets trimmed so g gives xy. The next call to E returns zz through the
					// end-of-input branch.
					if (ch == '<' && end > start && !quoted)
					{
						if (this.buffer.w[start] == '"')
						{
							start++;
						}
						if (this.buffer.w[end - 1] == '"')
						{
							end--;
						}
						this.buffer.F = new string(this.buffer.w, start, end - start);
						start = this.position - 1;
						this.parseState = StateAddress;
					}
					else if (!nYQ.k(ch, 203, 160))
					{
						if (ch == '"')
						{
							quoted = !quoted;
						}
						// A semicolon ends the entry even inside quotes, while a comma ends it
						// only outside them.
						if ((!quoted && ch == ',') || ch == ';')
						{
							if (this.buffer.w[start] == '<')
							{
								start++;
							}
							if (this.buffer.w[end - 1] == '>')
							{
								end--;
							}
							this.currentValue = new string(this.buffer.w, start, end - start);
							this.parseState = StateSeparator;
							return true;
						}
						// Inside quotes a backslash skips the next character, so an escaped quote
						// does not toggle quoted.
						if (ch == '\\' && quoted && this.position < this.length)
						{
							this.position++;
						}
					}
					end = this.position;
					continue;
				}
				if (this.parseState == StateAddress)
				{
					if (!nYQ.k(ch, 119, 28))
					{
						if (ch == ',' || ch == ';')
						{
							if (this.buffer.w[start] == '<')
							{
								start++;
							}
							if (this.buffer.w[end - 1] == '>')
							{
								end--;
							}
							this.currentValue = new string(this.buffer.w, start, end - start);
							this.parseState = StateSeparator;
							return true;
						}
					}
					end = this.position;
				}
			}
			// The input ended without a separator, so the remaining characters form the last
			// entry, with brackets trimmed as above.
			if (start != end)
			{
				if (this.buffer.w[start] == '<')
				{
					start++;
				}
				if (this.buffer.w[end - 1] == '>')
				{
					end--;
				}
				this.currentValue = new string(this.buffer.w, start, end - start);
			}
			return start != end;
		}
		public string g()
		{
			return this.currentValue;
		}
		public string O()
		{
			return this.buffer.F;
		}
	}
}
