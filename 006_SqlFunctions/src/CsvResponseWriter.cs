/*
 * Writes records as CSV or tab-separated text straight to the response stream. PrepareResponse
 * must run first: it picks the separator from the response format, sets a Content-Disposition file
 * name and may fix the column list. Each ApplySchema call then adds one row, with the header line
 * written before the first row. SendResponse sends and resets the buffer at once. ReportError
 * writes an error as a two-cell row in the same stream.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Microsoft.SqlServer.Server;

namespace SqlFunctions
{
	internal sealed class CsvResponseWriter : AtomFeedWriter, FeedWriterBase, ISchemaApplier
	{
		/// <summary>
		/// Default only; PrepareResponse sets a comma for the csv format and a tab for any other
		/// format.
		/// </summary>
		private char separator = ',';

		private TextBuilder buffer = new TextBuilder();

		/// <summary>
		/// Set when the response carries the ex_non_rss trace; columns whose parsed key is rss are
		/// then dropped.
		/// </summary>
		private bool skipRssColumns = false;

		private string headerLine = "";

		/// <summary>
		/// Stays null until the first row, which fixes the columns and the header for every later
		/// row.
		/// </summary>
		private ObjectList columns = null;

		private string lineBreak = "\r\n";

		/// <summary>
		/// Counts data rows written; a line break goes before every row but the first.
		/// </summary>
		private int batchCount = 0;

		/// <summary>
		/// Either the lowercased names from PrepareResponse, kept in the given order, or, if none
		/// were given, the attribute names of the first record, sorted.
		/// </summary>
		private ObjectList columnFilter;

		/// <summary>
		/// Rows after the first reuse these columns, so names first seen in a later record are not
		/// written.
		/// </summary>
		private void WriteRow(AttributeItem record)
		{
			bool first = true;
			bool flag = columns == null;
			if (flag)
			{
				columns = new ObjectList();
				flag = columnFilter == null;
				if (flag)
				{
					columnFilter = record.ResolveAttrValues(null, false);
					flag = columnFilter.GetCount() > 0;
					if (flag)
					{
						columnFilter.Sort();
					}
				}
				int index = 0;
				while (index < columnFilter.GetCount())
				{
					string column = (string)columnFilter.GetAt(index);
					ParseState state = StringHelpers2.ParseUri(column);
					// A column is kept only if ParseUri parses it; an rss-keyed column is kept
					// unless skipRssColumns is set.
					flag = state != null && (state.Key == null || !state.Key.Equals("rss") || !skipRssColumns);
					if (flag)
					{
						// first tracks kept columns, not the filter index, so separators fall only
						// between kept columns.
						flag = first;
						if (!flag)
						{
							headerLine = headerLine + separator;
						}
						else
						{
							first = false;
						}
						columns.Add(column);
						string header = GetPropertyName(state.ParentName);
						// Only a header at filter position 0 that is ID or starts with ID_ is
						// lowercased, so ID_Order becomes id_order; if that entry was dropped, no
						// header is lowercased.
						flag = index != 0 || (!header.Equals("ID") && !header.StartsWith("ID_"));
						if (!flag)
						{
							header = header.ToLower();
						}
						headerLine += QuoteValue(header);
					}
					index++;
				}
				buffer.Append(headerLine);
				buffer.Append(lineBreak);
			}
			int position = 0;
			while (position < columns.GetCount())
			{
				flag = position == 0;
				if (!flag)
				{
					buffer.Append(separator);
				}
				string column = (string)columns.GetAt(position);
				string field = FormatField(record, column);
				buffer.Append(field);
				position++;
			}
		}

		/// <summary>
		/// Joins the column's values, then formats them as a literal of the column's type; with no
		/// type name or an empty value the text is only quoted.
		/// </summary>
		private string FormatField(AttributeItem record, string column)
		{
			string typeName = GetEdmTypeName(column);
			string value = JoinValues(record.FindValues(column, true));
			bool empty = StringHelpers2.IsNullOrEmpty(typeName) || StringHelpers2.IsNullOrEmpty(value);
			if (!empty)
			{
				value = FormatLiteral(value, typeName, ProtocolVersion);
			}
			string result = QuoteValue(value);
			return result;
		}

		/// <summary>
		/// Quotes the value only when it holds the separator or a quote, and doubles each quote.
		/// Every CR and LF is dropped, quoted or not. With a comma separator, a"b,c becomes
		/// "a""b,c".
		/// </summary>
		private string QuoteValue(string value)
		{
			string result = "";
			bool hasSeparator = false;
			bool hasQuote = false;
			bool flag = value.IndexOf(separator) == -1;
			if (!flag)
			{
				hasSeparator = true;
			}
			flag = value.IndexOf('"') == -1;
			if (!flag)
			{
				hasQuote = true;
			}
			flag = hasSeparator || hasQuote;
			if (flag)
			{
				result += "\"";
			}
			int index = 0;
			while (index < value.Length)
			{
				char ch = value[index];
				flag = ch != '"';
				if (!flag)
				{
					result += "\"\"";
				}
				else if (ch != '\r' && ch != '\n')
				{
					result = string.Concat(result, ch);
				}
				index++;
			}
			flag = hasSeparator || hasQuote;
			if (flag)
			{
				result += "\"";
			}
			string quoted = result;
			return quoted;
		}

		public void ApplySchema(RequestContext context, AttributeItem record)
		{
			bool nb = batchCount != 0;
			if (nb)
			{
				buffer.Append(lineBreak);
			}
			WriteRow(record);
			batchCount++;
			SendResponse(context);
		}

		/// <summary>
		/// Nothing is left to send here, because each row and error is sent as soon as it is
		/// written.
		/// </summary>
		public void FinishResponse(RequestContext context)
		{
		}

		protected internal void SendResponse(RequestContext context)
		{
			try
			{
				byte[] data = ByteConverter.GetBytes(buffer.ToString());
				bool nb = context.outputStream == null;
				if (!nb)
				{
					context.outputStream.Write(data);
					context.outputStream.Flush();
				}
				// The buffer is replaced even when there is no output stream, so the text is
				// dropped rather than kept.
				buffer = new TextBuilder();
			}
			catch (Exception e)
			{
				// Any failure while encoding or writing is rethrown as a NamedException with the
				// formatted cause.
				throw new NamedException("mirorel:console_repsonse", "Unable to write csv/tsv to the response.The write failed because of the following error." + ErrorFormatter.Format(e));
			}
		}

		/// <summary>
		/// Returns an empty string for null or an empty list and the sole value for one item;
		/// otherwise it joins the values with single spaces, so a and b become "a b".
		/// </summary>
		private string JoinValues(ObjectList values)
		{
			string temp_string = "";
			bool nb = values != null;
			if (nb)
			{
				nb = values.GetCount() == 1;
				if (nb)
				{
					temp_string = (string)values.GetAt(0);
				}
				else
				{
					int index = 0;
					while (index < values.GetCount())
					{
						nb = index == 0;
						if (!nb)
						{
							temp_string += " ";
						}
						temp_string += (string)values.GetAt(index);
						index++;
					}
				}
			}
			string joined = temp_string;
			return joined;
		}

		public void ReportError(RequestContext context, NamedException error)
		{
			bool nb = batchCount != 0;
			if (nb)
			{
				buffer.Append(lineBreak);
			}
			// Error rows leave batchCount unchanged, so if no data row came before, the next data
			// row follows the error text with no line break.
			buffer.Append(QuoteValue("mirorel:ecode:: " + error.GetCategory()));
			buffer.Append(separator);
			buffer.Append(QuoteValue("mirorel:emessage:: " + error.GetMessage()));
			SendResponse(context);
		}

		public override void PrepareResponse(RequestContext context)
		{
			base.PrepareResponse(context);
			string format = context.response.Format;
			bool nb = !StringHelpers2.ContainsTrace("ex_non_rss", context.response);
			if (!nb)
			{
				skipRssColumns = true;
			}
			string fileName = null;
			string title = null;
			nb = !StringHelpers2.ContainsTrace("filename", context.response);
			if (!nb)
			{
				string arguments = context.response.Arguments;
				// Skips the word filename and the one character after it, then takes text up to
				// the next tab or the end; filename=out.csv\tx gives out.csv.
				int start = arguments.IndexOf("filename") + 9;
				int end = arguments.IndexOf('\t', start);
				nb = end > start;
				if (nb)
				{
					fileName = StringUtil.Substring(arguments, start, end);
				}
				else
				{
					fileName = StringUtil.Substring(arguments, start);
				}
			}
			else
			{
				AttributeItem input = context.GetInputAt();
				title = input.GetAttrValue("rss:title");
			}
			nb = !format.Equals("csv");
			if (!nb)
			{
				string attachment = "melmetro.csv";
				nb = fileName != null;
				if (nb)
				{
					attachment = fileName;
				}
				else
				{
					nb = title != null;
					if (nb)
					{
						attachment = title + ".csv";
					}
				}
				// The header is set on the item stored under the empty key and skipped if there is
				// none.
				nb = context.GetItem("") != null;
				if (nb)
				{
					context.GetItem("").SetAttr("Content-Disposition", "attachment; filename=" + attachment);
				}
				separator = ',';
			}
			else
			{
				string attachment = "melmetro.tsv";
				nb = fileName != null;
				if (nb)
				{
					attachment = fileName;
				}
				else
				{
					nb = title != null;
					if (nb)
					{
						attachment = title + ".tsv";
					}
				}
				nb = context.GetItem("") != null;
				if (nb)
				{
					context.GetItem("").SetAttr("Content-Disposition", "attachment; filename=" + attachment);
				}
				separator = '\t';
			}
			string columnNames = context.PeekItem().GetAttrValue("prov:columnnames");
			// Arguments are read only when the current item has no prov:columnnames value and the
			// response has the columnnames trace.
			nb = !Utilities.IsNullOrEmpty(columnNames) || !StringHelpers2.ContainsTrace("columnnames", context.response);
			if (!nb)
			{
				string arguments = context.response.Arguments;
				int start = arguments.IndexOf("columnnames") + "columnnames".Length + 1;
				int end = arguments.IndexOf('\t', start);
				nb = end > start;
				if (nb)
				{
					columnNames = StringUtil.Substring(arguments, start, end);
				}
				else
				{
					columnNames = StringUtil.Substring(arguments, start);
				}
			}
			nb = Utilities.IsNullOrEmpty(columnNames);
			if (!nb)
			{
				columnFilter = new ObjectList();
				// Names are lowercased here; WriteRow keeps this order and does not sort it.
				string[] names = Utilities.SplitChar(columnNames, true, ',');
				int index = 0;
				while (index < names.Length)
				{
					string name = names[index];
					columnFilter.Add(name.ToLower());
					index++;
				}
			}
		}
	}
}
