/*
 * Keeps a set of filter strings (name, title, author, key) and checks incoming binary items
 * against them, while also collecting written text lines. WriteBaseBinary stores each item's bytes
 * and strings, then sets the handled flag only if every non-empty filter matches. The flag is an
 * array element, so the caller sees the result. WriteBase appends lines to the session builder in
 * state, GetText reads it back, and ResetContent swaps in a new, empty builder.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Asn1Codec
{
	internal sealed class ReportRecord : IBaseSink
	{
		private string name;

		private string title;

		private string author;

		private string summary;

		private string category;

		private string contentText;

		private string owner;

		/// <summary>
		/// Holds the key (Tag), the last payload bytes and the text session. The constructor
		/// creates it, so GetKey, GetData and GetText rely on that having run.
		/// </summary>
		private MelmeTro.help.odata.pg_RSBmatch_rst.MatchPageState state;

		public void ResetContent()
		{
			ReportRecord self = this;
			object session = new TextBuilder2();
			self.state.Session = (TextBuilder2)session;
		}

		public string GetName()
		{
			return name;
		}

		public void SetName(string value)
		{
			name = value;
		}

		public string GetTitle()
		{
			return title;
		}

		public void SetTitle(string value)
		{
			title = value;
		}

		public string GetAuthor()
		{
			return author;
		}

		public void SetAuthor(string value)
		{
			author = value;
		}

		public string GetKey()
		{
			return state.Tag;
		}

		public void SetKey(string value)
		{
			ReportRecord self = this;
			System.IComparable<string> key = value;
			self.state.Tag = key as string;
		}

		public byte[] GetData()
		{
			return state.Payload;
		}

		public string GetSummary()
		{
			return summary;
		}

		public string GetCategory()
		{
			return category;
		}

		public string GetContentText()
		{
			return this.contentText;
		}

		public string GetOwner()
		{
			return owner;
		}

		public string GetText()
		{
			return state.Session.ToText();
		}

		public void WriteBaseBinary(byte[] data, string text, string summaryText, string categoryText, bool[] handled)
		{
			ReportRecord self = this;
			System.Array bytes = data;
			self.state.Payload = bytes as byte[];
			this.contentText = text;
			summary = summaryText;
			category = categoryText;
			if (handled[0])
			{
				return;
			}
			// Stops without marking when all four filters measure zero, so a record with no
			// filters never claims an item.
			if (ValueHelper.MeasureStringLength<string>(name, 243, 230) == 0 && ValueHelper.MeasureStringLength<string>(title, 121, 108) == 0 && ValueHelper.MeasureStringLength<string>(author, 628, 609) == 0 && ValueHelper.MeasureStringLength<string>(state.Tag, 482, 503) == 0)
			{
				return;
			}
			// Each filter below is checked only when it is set. Note the pairing: author is
			// compared with text, name with summaryText, and title with categoryText.
			if (ValueHelper.MeasureStringLength<string>(author, 191, 170) != 0 && !MelmeTro.unauth_rst.StringsEqual<string, string>(author, text, 433, 460))
			{
				return;
			}
			if (ValueHelper.MeasureStringLength<string>(name, 90, 79) != 0 && !MelmeTro.unauth_rst.StringsEqual<string, string>(name, summaryText, 379, 262))
			{
				return;
			}
			if (ValueHelper.MeasureStringLength<string>(title, 247, 226) != 0 && !MelmeTro.unauth_rst.StringsEqual<string, string>(title, categoryText, 727, 682))
			{
				return;
			}
			// The key filter parses data as a certificate and requires its TE() value to equal the
			// key. A parse failure raised as OpmlException leaves the item unclaimed.
			if (ValueHelper.MeasureStringLength<string>(state.Tag, 849, 836) != 0)
			{
				try
				{
					CertificateHolder certificate = new CertificateHolder(data);
					if (!state.Tag.Equals(certificate.TE()))
					{
						return;
					}
				}
				catch (OpmlException)
				{
					return;
				}
			}
			// Reached only when every set filter matched.
			handled[0] = true;
		}

		public void WriteBase(string line)
		{
			state.Session.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(line, "\r\n", 971, 'ϲ'));
		}

		public ReportRecord()
		{
			state = new MelmeTro.help.odata.pg_RSBmatch_rst.MatchPageState();
			object session = new TextBuilder2();
			state.Session = session as TextBuilder2;
			name = "";
			title = "";
			author = "";
			object tag = "";
			state.Tag = tag as string;
			summary = "";
			category = "";
			this.contentText = "";
			owner = "";
		}

		internal static void ApplySocketOption<T0>(T0 socket, SocketOptionLevel level, SocketOptionName optionName, byte[] value, int key, short salt) where T0 : Socket
		{
			if ((key ^ salt) - 23 == 0)
			{
				socket.SetSocketOption(level, optionName, value);
			}
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct NamePair
		{
			internal BigNumber leftCell;

			internal INodeTriple rightCell;
		}
	}
}
