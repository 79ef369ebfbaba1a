/*
 * Turns a CRLF-separated block of "name: value" lines into an ordered list of TokenBuilder
 * entries, and turns such a list back into text. Lines beginning with a space or tab are folded
 * onto the line before. A colon inside double quotes does not split name from value. A line whose
 * name is empty extends the previous entry. The instance form keeps its own text and list: set the
 * text with SetHeaderText, then call ParseText, which the string constructor does for you. The
 * static helpers search, read and write any list passed to them.
 */
using System;

namespace Asn1Codec {
	internal sealed class HeaderParser {

		private string s="";
		private NamespaceList headers=new NamespaceList();

		internal HeaderParser ()
		{
		}

		internal HeaderParser (string str)
		{
			SetHeaderText(str);
			ParseText(); 
		}

		public void SetHeaderText(string str) {
			s = str; 
		}

		public int EntryCount()
		{
			int count = headers.ItemCount();
			return count;
		}
		
		/// <summary>
		/// The entry name is read through GetOsMajor and cast, so the index must be within
		/// 0..EntryCount()-1.
		/// </summary>
		public string GetNameAt(int index)
		{
			IConvertible header = ((TokenBuilder) headers.GetItem(index)).GetOsMajor();
			return (string) header;
		}

		public string GetValueAt(int index)
		{
			object value = ((TokenBuilder) headers.GetItem(index)).GetValue();
			return value as string;
		}
		
		public void ParseText() 
		{
			Parse(headers, s);
		}

		internal static string ExtractName(string s)
		{
			object name;

			// A leading space or tab marks a continuation line, which has no name of its own.
			// Otherwise the name is everything before the first colon, or the whole string if
			// there is no colon: "Host:x" gives "Host".
			if(s == null || s.Length<1 || IsWhiteSpace(s[0]))
			{
				name = "";
			}
			else
			{
				int indexOfColon = s.IndexOf(":");
				if(indexOfColon < 0)
				{
					indexOfColon = s.Length;
				}
				name = s.Substring(0, indexOfColon);
			}

			return (string) name;
		}

		internal static string ExtractValue(string s)
		{			
			object valueObj;

			// A continuation line is returned whole, with its leading whitespace kept.
			if(s == null || s.Length<1 || IsWhiteSpace(s[0]))
				valueObj = (s == null) ? "" : s.Substring(0);
			else
			{
				// A space after the first colon is dropped so "a: b" gives "b"; a bare ":" falls
				// back to everything after it, and no colon gives "".
				int colonIndex = s.IndexOf(":");
				if(colonIndex != -1 && colonIndex + 1 < s.Length && s[colonIndex + 1] == ' ')
				{
					valueObj = s.Substring(colonIndex+2);
				}
				else
				{
					colonIndex = s.IndexOf(":");
					valueObj = (colonIndex==-1)?"":s.Substring(colonIndex+1);

				}
			}

			return (string) valueObj;
		}

		public static void Parse(NamespaceList headers, string buffer)
		{
			ParseLines(headers, buffer, null);
		}

		public static void ParseLines(NamespaceList headers, string buffer, string[] error)
		{
			// The list is cleared first, so a null or empty buffer leaves it empty rather than
			// unchanged.
			headers.Clear();
			if(buffer == null || buffer.Length == 0)
				return;

			int i = 0;
			while(i < buffer.Length)
			{
				string bufHeader="";
				// Gathers one logical line. The CRLF between folded lines is kept, so "A: 1\r\n
				// 2\r\nB: 3" first yields "A: 1\r\n 2", then "B: 3".
				while(i < buffer.Length)
				{
					int cr = buffer.IndexOf("\r\n", i);
					if(cr==-1)
					{
						bufHeader += buffer.Substring(i);
						i = buffer.Length;
						break;
					}
					bufHeader += buffer.Substring(i, (cr-i));
					i=cr+2; //skip \r\n
					if(i<buffer.Length && IsWhiteSpace((char)buffer[i]))
					{
						bufHeader += "\r\n";
						continue; //collect the next line w/ the previous
					}
					break;
				}
				
				// A blank line, such as the gap in "\r\n\r\n", adds no entry.
				if(bufHeader=="")
					continue; //invalid header: empty string
				
				int colonPos;
				bool inQuote = false;
				// Each quote toggles inQuote, so in "\"a:b\": c" the first colon is skipped and
				// the key is "\"a:b\"".
				for(colonPos=0; colonPos<bufHeader.Length; colonPos++)
				{
					char c = (char)bufHeader[colonPos];
					if(c=='"')
						inQuote = !inQuote;
					if(c==':' && !inQuote)
						break;
				}

				// A line with no colon outside quotes is dropped. Only error[0] is written, so a
				// later bad line replaces the message from an earlier one.
				if(colonPos>=bufHeader.Length) //no ':' found
				{
					if(error!=null)
					{
						error[0] = "Invalid header line '" + bufHeader + "'.";
					}
				}
				else
				{
					// Name and value are trimmed only at their ends, so CRLFs inside a folded
					// value stay.
					object key = (bufHeader.Substring(0, colonPos++)).Trim(); //move past ':'
					while(colonPos < bufHeader.Length && IsWhiteSpace(bufHeader[colonPos])) //skip whitespace
						colonPos++;
					object value = (bufHeader.Substring(colonPos)).Trim();
					// An empty name before the colon extends the previous entry rather than
					// starting a new one; with no previous entry it is added as its own entry.
					if(((string)key).Length == 0 && headers.ItemCount() > 0)
					{
						((TokenBuilder)headers.GetLast()).AppendToken((string)value);
					}
					else 
					{
						headers.AddItem(new TokenBuilder((string)key, (string)value));
					}
				}
			}

		}

		/// <summary>
		/// Each entry becomes "name: value\r\n", or " value\r\n" when the name is empty.
		/// TokenBuilder("A","1") gives "A: 1\r\n".
		/// </summary>
		public static string ToHeaderText(NamespaceList headers)
		{
			object value = "";

			for(int i=0; i<headers.ItemCount(); i++)
			{
				TokenBuilder header = (TokenBuilder) headers.GetItem(i);
				if(header.GetOsMajor().Length > 0)
					value = value + header.GetOsMajor() + ":";
				value = value + " " + header.GetValue() + "\r\n";
			}

			return (string)value;
		}

		/// <summary>
		/// Returns true at the first entry TokenBuilder.Matches accepts. Unlike FindEntry, it has
		/// no null check on the list.
		/// </summary>
		public static bool ContainsEntry(NamespaceList headers, string header)
		{
			for(int i=0; i<headers.ItemCount(); i++)
			{
				TokenBuilder mh = (TokenBuilder) headers.GetItem(i);
				
				if(mh.Matches(header))
					return true;
			}
			return false;
		}

		public static TokenBuilder FindEntry(NamespaceList headers, string name)
		{
			if(headers == null)
				return null;

			int count = headers.ItemCount();
			for(int i=0; i < count; i++)
			{
				TokenBuilder mh = (TokenBuilder) headers.GetItem(i);
				
				if(mh.Matches(name))
					return mh;
			}
			return null;
		}

		/// <summary>
		/// Yields "" both when no entry matches and when the list is null.
		/// </summary>
		public static string GetHeaderValue(NamespaceList headers, string name)
		{
			TokenBuilder header = FindEntry(headers, name);
			string value = header != null ? header.GetValue() : "";

			return (object)value as string;
		}

		/// <summary>
		/// Drops each CRLF that is followed by a space or tab and keeps the whitespace itself, so
		/// "A: 1\r\n 2\r\nB" becomes "A: 1 2\r\nB". A CRLF at the very end is also dropped, since
		/// nothing follows it.
		/// </summary>
		public static string UnfoldLines(string buffer)
		{
			object s = "";
			int i = 0;
			while(i < buffer.Length)
			{
				int foundIndex = buffer.IndexOf("\r\n", i);
				if(foundIndex < 0)
				{
					s = s + buffer.Substring(i);
					i = buffer.Length;
				}
				else
				{
					s = s + buffer.Substring(i, foundIndex - i);
					i=foundIndex+2;
					if(i<buffer.Length && !IsWhiteSpace((char)buffer[i]))
						s = s + "\r\n";
				}
			}

			return (object)s as string;
		}
		
		/// <summary>
		/// Only space and tab count, so a line starting with another whitespace character is not
		/// treated as a continuation.
		/// </summary>
		private static bool IsWhiteSpace(char c) 
		{
			return (c==' ' || c=='\t');
		}

	}
}
