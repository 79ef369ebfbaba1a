/*
 * Writes a JSONP response: a callback name taken from the request, followed by
 * ({"data":[...],"columnnames":[...],"columntypes":[...]}), where each row is an array of values
 * in column order. SetResponseHeaders finds the operation description and calls LoadColumns to set
 * the column list and types before it writes the opening. WriteEntry then appends rows, and
 * CompleteWriting emits the names and types. When the field list contains "*", the column list
 * also grows from each record's property names as rows arrive.
 */
using MelmeTro;

namespace Asn1Codec
{
	internal sealed class JsonpResponseWriter : JsonResponseWriter, ResponseBase, IResponseWriter
	{
		public const string JavascriptContentType = "application/javascript";

		/// <summary>
		/// Record whose first child supplies column types; SetResponseHeaders takes it from the
		/// request when it has not been set beforehand.
		/// </summary>
		public FeedElement dataSource;

		/// <summary>
		/// Items is the ordered column list; Done is set when the field list contains "*", which
		/// lets WriteEntry add columns taken from records.
		/// </summary>
		private SshCertificateStore.ScanState columns;

		/// <summary>
		/// A record's value is written for every known column, in list order. A column first seen
		/// in a later record is absent from earlier rows, so rows can differ in length.
		/// </summary>
		public override void WriteEntry(RequestContext request, FeedElement record)
		{
			if (this.isFirst == false)
			{
				base.output.Append(",");
			}
			base.output.Append("[");
			// Only names not yet in the list are appended, so column order follows first
			// appearance.
			if (columns.Done)
			{
				var names = record.nH(null, false);
				for (var index = 0; index < names.GetCount(); index++)
				{
					if (ResultSetAdapter.ProbeState<System.Collections.ArrayList, object>(columns.Items, names.ReadAt(index), 115, 86))
					{
						continue;
					}
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(columns.Items, names.ReadAt(index), 967, 'ϑ');
				}
			}
			for (var index = 0; index < columns.Items.GetCount(); index++)
			{
				if (index > 0)
				{
					base.output.Append(",");
				}
				base.output.Append("\"");
				base.output.Append(this.Escape(record.Y((string)columns.Items.ReadAt(index))));
				base.output.Append("\"");
			}
			base.output.Append("]");
			this.isFirst = false;
			this.Flush(request);
		}

		/// <summary>
		/// The field list is the metadata's attributes when that list is non-empty, else its
		/// outputs, else empty; nothing happens when there is no metadata.
		/// </summary>
		private void LoadColumns()
		{
			if (this.metadata != null)
			{
				var fields = new ObjectStack2();
				if (this.metadata.attributes != null && this.metadata.attributes.GetCount() > 0)
				{
					fields = this.metadata.attributes;
				}
				else
				{
					if (this.metadata.outputs != null)
					{
						fields = this.metadata.outputs;
					}
				}
				for (var index = 0; index < fields.GetCount(); index++)
				{
					var field = (CompileOptions)fields.ReadAt(index);
					var name = MelmeTro.includes.infoModal_rst.GetPathPart<string>(field.Separator, 560, 519);
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "*", 872, 789))
					{
						this.columns.Done = true;
						continue;
					}
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(columns.Items, name, 271, 'ę');
					// A non-empty Filter is recorded as the column's type.
					if (field.Filter != null && ValueHelper.MeasureStringLength<string>(field.Filter, 365, 376) > 0)
					{
						typeMap.Put(name, field.Filter);
					}
				}

				if (this.dataSource.yp().GetCount() > 0)
				{
					var node = (FeedElement)this.dataSource.yp().GetAt(0);
					var types = node.P("prov:*@type");
					// When the first child carries prov:*@type keys, the names derived from them
					// replace the whole column list, including columns taken from the field list.
					if (types.GetCount() > 0)
					{
						TableInfoCollection.ClearList<System.Collections.ArrayList>(columns.Items, 242, 213);
						for (var index = 0; index < types.GetCount(); index++)
						{
							var typeKey = (string)types.GetAt(index);
							// The column name is the key from index 5 onward.
							var column = ByteConverter.Substring(typeKey, 5, ValueHelper.MeasureStringLength<string>(typeKey, 891, 878) - 5);
							EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(columns.Items, column, 94, 'H');
							// A type already recorded from a field's Filter is kept.
							if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(typeMap, column, 530, 557))
							{
								continue;
							}
							typeMap.Put(column, node.Y(typeKey));
						}
					}
				}
			}
		}

		/// <summary>
		/// Replaces the base logic, so no Content-Disposition header is set and the ex_non_rss
		/// option is not read. Metadata comes from the first output format when there is one,
		/// otherwise from the operation named by "_opname".
		/// </summary>
		public override void SetResponseHeaders(RequestContext request)
		{
			if (this.dataSource == null)
			{
				this.dataSource = request.GetCurrentItem();
			}
			if (request.output.Formats.GetCount() > 0)
			{
				var model = request.output.Formats.ReadAt(0) as KeywordBase;
				if (model != null)
				{
					this.metadata = model.x();
				}
			}
			else
			{
				string operationName = this.dataSource.nt("_opname", false);
				if (operationName != null)
				{
					this.metadata = (OperationInfo)request.output.Operations.Get(operationName);
				}
			}
			this.LoadColumns();
			// The callback name comes before the opening parenthesis.
			base.output.Append(request.output.c);
			base.output.Append("({\"data\":[");
		}

		/// <summary>
		/// Names and types are written in the same order, one type per name; a column with no
		/// recorded type gets "string".
		/// </summary>
		public override void CompleteWriting(RequestContext request)
		{
			base.output.Append("],");
			base.output.Append("\"columnnames\":[");
			for (var index = 0; index < this.columns.Items.GetCount(); index++)
			{
				if (index > 0)
				{
					base.output.Append(",");
				}
				base.output.Append("\"");
				base.output.Append(base.Escape(ValueHelper2.ConvertToString<object>(this.columns.Items.ReadAt(index), '\u038B', 936)));
				base.output.Append("\"");
			}
			base.output.Append("],\"columntypes\":[");
			for (var index = 0; index < this.columns.Items.GetCount(); index++)
			{
				if (index > 0)
				{
					base.output.Append(",");
				}
				var columnType = "string";
				var column = (string)this.columns.Items.ReadAt(index);
				if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(this.typeMap, column, 328, 375))
				{
					columnType = (string)this.typeMap.Get(column);
				}
				base.output.Append("\"");
				base.output.Append(base.Escape(columnType));
				base.output.Append("\"");
			}
			base.output.Append("]})");
			this.Flush(request);
		}

		/// <summary>
		/// The base call flushes the callback name, "(" and the error object together, and ")" is
		/// then flushed separately. The base prefix is still empty here because this class's
		/// WriteEntry never sets it, so the error object has no leading separator.
		/// </summary>
		public override void WriteError(RequestContext request, MIRORELException error)
		{
			base.output.Append(request.output.c);
			base.output.Append("(");
			base.WriteError(request, error);
			base.output.Append(")");
			this.Flush(request);
		}

		/// <summary>
		/// Starts with no wildcard, no columns and no types; isFirst marks that the next row needs
		/// no leading comma.
		/// </summary>
		public JsonpResponseWriter()
		{
			columns = new SshCertificateStore.ScanState();
			this.dataSource = null;
			this.metadata = null;
			var includeAll = false;
			columns.Done = includeAll;
			var names = new ObjectStack2();
			this.columns.Items = names;
			this.typeMap = new ObjectHashtable();
			this.isFirst = true;
		}
	}
}
