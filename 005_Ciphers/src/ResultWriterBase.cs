using System;
using System.IO;
using System.Text;
using MelmeTro;
using OperationInfo = Asn1Codec.OperationInfo;
using IFeedHandler = Asn1Codec.FeedStage;
using IMetadataHandler = Asn1Codec.DateBound;
using AnnotationSource = Asn1Codec.FeedElement;
using FeedContext = Asn1Codec.RequestContext;

namespace Ciphers
{
	/// <summary>
	/// Writes the response as JSON: {"items":[ one object a row, each attribute a string or an
	/// array of strings ]}, or wrapped in parentheses where the output options ask for addparen.
	/// The JSONP writer builds on it.
	/// </summary>
	internal class ResultWriterBase : IFeedHandler, IMetadataHandler
	{
		public const string JsonContentType = "application/json;charset=utf-8";

		/// <summary>The text not yet written to the response.</summary>
		protected internal StringWriter Writer = new StringWriter();

		protected internal bool IsFirstRow = true;

		/// <summary>The operation whose output columns the response lists.</summary>
		internal OperationInfo Operation;

		/// <summary>The column types by column name.</summary>
		internal ArgumentTable ColumnTypes = new ArgumentTable();

		/// <summary>Attributes of the rss namespace are left out where ex_non_rss is set.</summary>
		private bool skipRss = false;

		public virtual void WriteBegin(FeedContext context)
		{
			if (StringUtil.HasEntry("ex_non_rss", context.OutputOptions))
				skipRss = true;
			string fileName = "melmetro.json";
			AnnotationSource item = context.GetCurrentItem();
			string title = item == null ? null : item.GetAttributeValue("rss:title");
			if (title != null)
				fileName = title + ".json";
			AnnotationSource headers = context.GetItemByName("");
			if (headers != null)
				headers.SetAttribute("Content-Disposition", "attachment; filename=" + fileName);
			Writer.Write(StringUtil.HasEntry("addparen", context.OutputOptions) ? "({\"items\":[" : "{\"items\":[");
		}

		public virtual void WriteRowData(FeedContext context, AnnotationSource row)
		{
			if (!IsFirstRow)
				Writer.Write(",\n");
			Writer.Write("{");
			WriteProperties(row);
			Writer.Write("}");
			IsFirstRow = false;
			Flush(context);
		}

		public virtual void WriteFooter(FeedContext context)
		{
			Writer.Write(StringUtil.HasEntry("addparen", context.OutputOptions) ? "]})" : "]}");
			Flush(context);
		}

		public virtual void WriteError(FeedContext context, MIRORELException error)
		{
			if (!IsFirstRow)
				Writer.Write(",\n");
			Writer.Write("{\"" + Escape("mirorel:ecode") + "\":\"" + Escape(error.GetCode()) + "\",");
			Writer.Write("\"" + Escape("mirorel:emessage") + "\":\"" + Escape(error.GetMessage()) + "\"}");
			IsFirstRow = false;
			Flush(context);
		}

		private void WriteProperties(AnnotationSource row)
		{
			ObjectList names = row.FindMatching(null, false);
			bool first = true;
			for (int index = 0; index < names.GetCount(); index++)
			{
				string name = (string)names.Get(index);
				if (skipRss && name.StartsWith("rss:"))
					continue;
				if (!first)
					Writer.Write(",");
				first = false;
				Writer.Write("\"" + Escape(name) + "\":");
				ObjectList values = row.ResolveValues(name, true);
				if (values.GetCount() == 1)
				{
					Writer.Write("\"" + Escape((string)values.Get(0)) + "\"");
					continue;
				}
				Writer.Write("[");
				for (int valueIndex = 0; valueIndex < values.GetCount(); valueIndex++)
				{
					if (valueIndex != 0)
						Writer.Write(",");
					Writer.Write("\"" + Escape((string)values.Get(valueIndex)) + "\"");
				}
				Writer.Write("]");
			}
		}

		/// <summary>Writes the text so far to the response stream and empties it.</summary>
		protected internal void Flush(FeedContext context)
		{
			try
			{
				StreamWrapper stream = context.GetBaseStream();
				if (stream != null)
				{
					stream.Write(Encoding.UTF8.GetBytes(Writer.ToString()));
					stream.Flush();
				}
				Writer.GetStringBuilder().Length = 0;
			}
			catch (Exception ex)
			{
				throw new MIRORELException("mirorel:json_repsonse", "Unable to write JSON to the response.The write failed because of the following error." + ex.Message);
			}
		}

		/// <summary>The text as the inside of a JSON string; "&lt;/" is written as "&lt;\/".</summary>
		protected internal string Escape(string text)
		{
			if (string.IsNullOrEmpty(text))
				return "";
			StringBuilder builder = new StringBuilder();
			char current = '\0';
			for (int index = 0; index < text.Length; index++)
			{
				char previous = current;
				current = text[index];
				switch (current)
				{
					case '"':
					case '\\':
						builder.Append('\\').Append(current);
						break;
					case '/':
						if (previous == '<')
							builder.Append('\\');
						builder.Append(current);
						break;
					case '\b': builder.Append("\\b"); break;
					case '\f': builder.Append("\\f"); break;
					case '\n': builder.Append("\\n"); break;
					case '\r': builder.Append("\\r"); break;
					case '\t': builder.Append("\\t"); break;
					default:
						if (current < ' ' || (current >= '\u0080' && current < '\u00a0') || (current >= '\u2000' && current < '\u2100'))
							builder.Append("\\u").Append(((int)current).ToString("x4"));
						else
							builder.Append(current);
						break;
				}
			}
			return builder.ToString();
		}

		void IFeedHandler.SetResponseHeaders(FeedContext context)
		{
			WriteBegin(context);
		}

		void IFeedHandler.WriteError(FeedContext context, MIRORELException exception)
		{
			WriteError(context, exception);
		}

		void IFeedHandler.CompleteWriting(FeedContext context)
		{
			WriteFooter(context);
		}

		void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
		{
			WriteRowData(context, item);
		}
	}
}
