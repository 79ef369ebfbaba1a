/*
 * Writes feed entries to a response as CSV or TSV text, sending one flushed chunk per entry.
 * WriteHeaders reads the output options to pick the delimiter and a download filename, and can
 * preset the column list. The first WriteEntry fixes the columns and writes the header row, and
 * every later row follows those columns. Rows and error rows are buffered in the shared
 * ResponseState and sent by FlushResponse2, so the delimiter and columns set by WriteHeaders
 * belong before the first entry.
 */
using MelmeTro;
using System;
using System.Collections;

namespace Ciphers
{
	internal sealed partial class CsvWriter : FeedWriter, IFeedHandler, IMetadataHandler
	{
		public const string ExcelContentType = "application/vnd.ms-excel";

		public const string TsvContentType = "text/tsv";

		/// <summary>
		/// Set by the ex_non_rss output option; when true, columns whose parsed route has source
		/// rss are left out.
		/// </summary>
		private bool excludeNonRss;

		/// <summary>
		/// Header row text, built once on the first row by joining quoted column prefixes with the
		/// delimiter.
		/// </summary>
		private string header;

		/// <summary>
		/// Column names in output order; null until the first row, which is how WriteRow knows to
		/// build the header.
		/// </summary>
		private ObjectList columns;

		private ResponseState state;

		/// <summary>
		/// Writes one data row, and before the first row also the header row plus Suffix; the first
		/// call fixes the columns for all later rows.
		/// </summary>
		private void WriteRow(AnnotationSource m)
		{
			if (this.columns == null)
			{
				this.columns = new ObjectList();
				// Column names come from WriteHeaders when it set them; otherwise they are taken
				// from this first entry and sorted when there are any.
				if (this.PendingEntries == null)
				{
					this.PendingEntries = m.fB(null, false);
					if (this.PendingEntries.GetCount() > 0)
					{
						UnsetElement.SortList<ArrayList>(this.PendingEntries, 'Ɍ', 596);
					}
				}
				// flag stays true until a column is kept, so the delimiter goes only between kept
				// columns.
				bool flag = true;
				for (int i = 0; i < this.PendingEntries.GetCount(); i++)
				{
					string item = (string)this.PendingEntries.ItemAt(i);
					ParseState ye = StringUtil.ParseRoute(item);
					// An entry is kept when its route parses, unless its Source is rss while
					// excludeNonRss is on; e.g. with ex_non_rss set, an entry whose Source is rss
					// is dropped.
					if (ye != null && (ye.Source == null || !ObjectStack.AreStringsEqual<string, string>(ye.Source, "rss", 1019, 901) || !this.excludeNonRss))
					{
						if (!flag)
						{
							this.header += this.Delimiter;
						}
						else
						{
							flag = false;
						}
						this.columns.Add(item);
						string text = this.GetNamespacePrefix(ye.Owner);
						// i counts pending entries, not kept columns, so lower-casing applies only
						// when the very first listed entry is kept and its prefix matches the ID
						// checks.
						if (i == 0 && (ObjectStack.AreStringsEqual<string, string>(text, "ID", 639, 513) || ZipEntryMetadata.EvaluateStringCondition<string, string>(text, "ID_", 50, 67)))
						{
							text = text.ToLower();
						}
						this.header += this.Quote(text);
					}
				}
				this.state.Data.AppendString(this.header);
				this.state.Data.AppendString(this.Suffix);
			}
			// Values follow the column order fixed above; a null value list becomes an empty
			// field, so fields stay aligned with the header.
			for (int j = 0; j < this.columns.GetCount(); j++)
			{
				if (j != 0)
				{
					this.state.Data.AppendChar(this.Delimiter);
				}
				string text2 = (string)this.columns.ItemAt(j);
				string obj = this.FormatColumn(m, text2);
				this.state.Data.AppendString(obj);
			}
		}

		/// <summary>
		/// Joins the entry's values for the column, applies FormatValue2 only when the column has
		/// an EDM type and the value is non-empty, then quotes the result.
		/// </summary>
		private string FormatColumn(AnnotationSource m, string name)
		{
			string text = this.GetEdmType(name);
			string text2 = this.JoinValues(m.fW(name, true));
			if (!StringUtil.IsNullOrEmpty(text) && !StringUtil.IsNullOrEmpty(text2))
			{
				text2 = FeedWriter.FormatValue2(text2, text, this.ServiceVersion);
			}
			return this.Quote(text2);
		}

		/// <summary>
		/// Wraps the value in double quotes when it holds the delimiter or a quote, doubles inner
		/// quotes and drops CR and LF; e.g. with a comma delimiter a"b,c becomes "a""b,c", while a
		/// value with only a line break is not quoted, just stripped.
		/// </summary>
		private string Quote(string value)
		{
			string text = "";
			bool flag = false;
			bool flag2 = false;
			if (value.IndexOf(this.Delimiter) != -1)
			{
				flag = true;
			}
			if (value.IndexOf('"') != -1)
			{
				flag2 = true;
			}
			if (flag || flag2)
			{
				text += "\"";
			}
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				if (c == '"')
				{
					text += "\"\"";
				}
				else if (c == '\r' || c == '\n')
				{
					continue;
				}
				else
				{
					text += c;
				}
			}
			if (flag || flag2)
			{
				text += "\"";
			}
			return text;
		}

		/// <summary>
		/// Suffix goes before every row except the first, because the header pass already ended its
		/// line; Count tracks rows written, and each entry is flushed at once.
		/// </summary>
		public void WriteEntry(FeedContext tedDataReadQuery, AnnotationSource m)
		{
			if (this.state.Count != 0)
			{
				this.state.Data.AppendString(this.Suffix);
			}
			this.WriteRow(m);
			this.state.Count++;
			this.FlushResponse2(tedDataReadQuery);
		}

		/// <summary>
		/// Nothing is left to send here, since every entry and error row is flushed as it is
		/// written.
		/// </summary>
		public void EndResponse(FeedContext tedDataReadQuery)
		{
		}

		/// <summary>
		/// Encodes the buffer with EncodeWithSpecialCharset, writes and finishes it on Content when
		/// present, then starts a new buffer; when Content is null the buffered text is discarded.
		/// Any failure is rethrown as a MIRORELException with the cause's message.
		/// </summary>
		protected internal void FlushResponse2(FeedContext tedDataReadQuery)
		{
			try
			{
				byte[] array = Asn1Codec.PemEncodingHelper.EncodeWithSpecialCharset(this.state.Data.ToString());
				if (tedDataReadQuery.Content != null)
				{
					tedDataReadQuery.Content.Write(array);
					tedDataReadQuery.Content.Finish();
				}
				this.state.Data = new TextBuilder();
			}
			catch (Exception ex)
			{
				throw new MIRORELException("mirorel:console_repsonse", "Unable to write csv/tsv to the response.The write failed because of the following error." + CodecException.GetMessage(ex));
			}
		}

		/// <summary>
		/// Returns empty for a null list, the item itself for a single value, and otherwise the
		/// values joined by single spaces, e.g. a and b give a b.
		/// </summary>
		private string JoinValues(ObjectList ysa)
		{
			string text = "";
			if (ysa != null)
			{
				if (ysa.GetCount() == 1)
				{
					text = (string)ysa.ItemAt(0);
				}
				else
				{
					for (int i = 0; i < ysa.GetCount(); i++)
					{
						if (i != 0)
						{
							text += " ";
						}
						text += (string)ysa.ItemAt(i);
					}
				}
			}
			return text;
		}

		/// <summary>
		/// Writes an error as one row of two quoted fields, code then message, each with its
		/// mirorel prefix, starting a new line first if rows came before.
		/// </summary>
		public void HandleError(FeedContext tedDataReadQuery, MIRORELException rsde)
		{
			if (this.state.Count != 0)
			{
				this.state.Data.AppendString(this.Suffix);
			}
			this.state.Data.AppendString(this.Quote("mirorel:ecode:: " + LibraryResolver.ImportEntry.GetErrorText<MIRORELException>(rsde, 'Ϩ', 923)));
			this.state.Data.AppendChar(this.Delimiter);
			this.state.Data.AppendString(this.Quote("mirorel:emessage:: " + UshortKeyEncryptor.ReadErrorMessage<MIRORELException>(rsde, 476, 461)));
			this.FlushResponse2(tedDataReadQuery);
		}

		/// <summary>
		/// Defaults give comma-separated rows ending in CR LF; WriteHeaders may switch the
		/// delimiter to tab.
		/// </summary>
		public CsvWriter()
		{
			this.state = new ResponseState();
			this.Delimiter = ',';
			this.state.Data = new TextBuilder();
			this.excludeNonRss = false;
			this.header = "";
			this.columns = null;
			this.Suffix = "\r\n";
			this.state.Count = 0;
		}

		/// <summary>
		/// The filename value starts one separator character after the word filename (position plus
		/// 9) and runs to the next tab or the end of the options string.
		/// </summary>
		public void WriteHeaders(FeedContext tedDataReadQuery)
		{
			base.WriteHeaders(tedDataReadQuery);
			string text = tedDataReadQuery.OutputOptions.OutputFormat;
			if (StringUtil.HasEntry("ex_non_rss", tedDataReadQuery.OutputOptions))
			{
				this.excludeNonRss = true;
			}
			string obj = null;
			string s2 = null;
			if (StringUtil.HasEntry("filename", tedDataReadQuery.OutputOptions))
			{
				string m = tedDataReadQuery.OutputOptions.m;
				int num = CatchKeyword.CompareText<string, string>(m, "filename", 111, 91) + 9;
				int num2 = m.IndexOf('\t', num);
				if (num2 > num)
				{
					obj = ByteConverter.Substring(m, num, num2);
				}
				else
				{
					obj = ByteConverter.SubstringFromIndex(m, num);
				}
			}
			else
			{
				// Without a filename option, the first item's rss:title names the file, with the
				// format's extension added.
				s2 = ((AnnotationSource)tedDataReadQuery.PeekItem()).H("rss:title");
			}
			string stringType = "";
			// Any output format other than csv is written as TSV with a tab delimiter.
			if (ObjectStack.AreStringsEqual<string, string>(text, "csv", 308, 330))
			{
				stringType = "melmetro.csv";
				if (obj != null)
				{
					stringType = obj;
				}
				else if (s2 != null)
				{
					stringType = s2 + ".csv";
				}
				// Content-Disposition is set only when an item named by the empty string exists.
				if (tedDataReadQuery.GetItemByName("") != null)
				{
					tedDataReadQuery.GetItemByName("").kT("Content-Disposition", "attachment; filename=" + stringType);
				}
				this.Delimiter = ',';
			}
			else
			{
				stringType = "melmetro.tsv";
				if (obj != null)
				{
					stringType = obj;
				}
				else if (s2 != null)
				{
					stringType = s2 + ".tsv";
				}
				if (tedDataReadQuery.GetItemByName("") != null)
				{
					tedDataReadQuery.GetItemByName("").kT("Content-Disposition", "attachment; filename=" + stringType);
				}
				this.Delimiter = '\t';
			}
			// The item's prov:columnnames wins; the columnnames option is read like filename, from
			// one character after the name to the next tab.
			string text2 = tedDataReadQuery.GetCurrentItem().H("prov:columnnames");
			if (string.IsNullOrEmpty(text2) && StringUtil.HasEntry("columnnames", tedDataReadQuery.OutputOptions))
			{
				string m2 = tedDataReadQuery.OutputOptions.m;
				int i = CatchKeyword.CompareText<string, string>(m2, "columnnames", 482, 470) + "columnnames".Length + 1;
				int num3 = m2.IndexOf('\t', i);
				if (num3 > i)
				{
					text2 = ByteConverter.Substring(m2, i, num3);
				}
				else
				{
					text2 = ByteConverter.SubstringFromIndex(m2, i);
				}
			}
			// Preset names are split on commas, trimmed and lower-cased; WriteRow then uses them
			// without sorting.
			if (!string.IsNullOrEmpty(text2))
			{
				this.PendingEntries = new ObjectList();
				string[] array = text2.Split(',');
				for (int num = 0; num < array.Length; num++)
				{
					string text3 = array[num];
					this.PendingEntries.Add(text3.Trim().ToLower());
				}
			}
		}
		void IFeedHandler.SetResponseHeaders(FeedContext context)
		{
			WriteHeaders(context);
		}

		void IFeedHandler.WriteError(FeedContext context, MelmeTro.MIRORELException exception)
		{
			HandleError(context, exception);
		}

		void IFeedHandler.CompleteWriting(FeedContext context)
		{
			EndResponse(context);
		}

		/// <summary>The text written so far and how many rows it holds.</summary>
		private sealed class ResponseState
		{
			internal TextBuilder Data;
			internal int Count;
		}
	}
}
