/*
 * Writes a JSON service document listing named schema items, with the envelope and entry shape
 * chosen by protocol version. ApplySchema initializes the service while HasWritten is false,
 * appends one entry per qualifying item, and flushes after every call. WriteServiceHeader opens
 * the envelope and WriteWorkspaceEnd writes the closing brackets.
 */
using System.Data.Common;
using System.Data.SqlTypes;

namespace SqlFunctions
{
	internal sealed class ServiceDocumentJsonWriter : ServiceDocumentWriter
	{
		public override void ApplySchema(RequestContext c, AttributeItem g)
		{
			bool flag = !this.HasWritten;
			if (flag)
			{
				base.InitializeService(c);
			}
			// Null items, unnamed items and those whose kind matches "FunctionImport" are skipped;
			// they still reach the flush but do not advance itemCount.
			flag = g == null || Utilities.IsNullOrEmpty(g.GetAttrValue("odata:name")) || StringHelpers2.MatchesPattern(g.GetAttrValue("odata:kind"), "FunctionImport");
			if (!flag)
			{
				// A comma precedes every entry but the first, so skipped items leave no stray
				// separators.
				flag = this.itemCount > 0;
				if (flag)
				{
					this.Output.TO(",");
				}
				// Above Version3 entries carry name, kind and url; above Version2 only name and
				// url; otherwise a bare quoted name. The url is the name itself.
				flag = this.ProtocolVersion > ResponseWriterBase.Version3;
				if (flag)
				{
					this.Output.TO("{\"name\":\"").TO(StringEscaper.Escape(g.GetAttrValue("odata:name"))).TO("\",\"kind\":\"").TO(StringEscaper.Escape(g.GetAttrValue("odata:kind"))).TO("\",\"url\":\"").TO(StringEscaper.Escape(g.GetAttrValue("odata:name"))).TO("\"}");
				}
				else
				{
					flag = this.ProtocolVersion > ResponseWriterBase.Version2;
					if (flag)
					{
						this.Output.TO("{\"name\":\"").TO(StringEscaper.Escape(g.GetAttrValue("odata:name"))).TO("\",\"url\":\"").TO(StringEscaper.Escape(g.GetAttrValue("odata:name"))).TO("\"}");
					}
					else
					{
						this.Output.TO("\"").TO(StringEscaper.Escape(g.GetAttrValue("odata:name"))).TO("\"");
					}
				}
				this.itemCount++;
			}
			base.FlushResponse(c);
		}

		protected internal override bool UsesJson()
		{
			bool result = true;
			return result;
		}

		protected internal override string GetContentType(RequestContext c)
		{
			string result = "application/json;charset=utf-8";
			return result;
		}

		protected internal override void WriteServiceHeader(string c)
		{
			// Version4 and above use "@odata.context", Version3 uses "odata.metadata", older
			// versions an "EntitySets" array.
			bool flag = this.ProtocolVersion >= ResponseWriterBase.Version4;
			if (flag)
			{
				this.Output.TO("{\"@odata.context\":\"" + this.ServiceBaseUri + "$metadata\",\"value\":[");
			}
			else
			{
				flag = this.ProtocolVersion > ResponseWriterBase.Version2;
				if (flag)
				{
					this.Output.TO("{\"odata.metadata\":\"" + this.ServiceBaseUri + "$metadata\",\"value\":[");
				}
				else
				{
					this.Output.TO("{\r\n");
					this.Output.TO("");
					this.Output.TO("\"EntitySets\" : [\r\n");
				}
			}
		}

		protected internal override void WriteWorkspaceEnd()
		{
			bool flag = this.ProtocolVersion > ResponseWriterBase.Version2;
			if (flag)
			{
				this.Output.TO("]}");
			}
			else
			{
				this.Output.TO("\r\n]");
				this.Output.TO("\r\n}");
				this.Output.TO("\r\n}");
			}
		}

		/// <summary>
		/// Counts entries written so far; only used to decide comma placement.
		/// </summary>
		private int itemCount = 0;
	}
}
