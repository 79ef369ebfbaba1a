using System;

namespace SqlFunctions
{
	/// <summary>
	/// Writes the AtomPub service document.
	/// </summary>
	internal class ServiceDocumentWriter : ResponseWriterBase
	{
		/// <summary>
		/// Set the entity-level information.
		/// </summary>
		/// <param name="context">The current context.</param>
		public override void FinishResponse(RequestContext context)
		{
			bool flag = HasWritten;
			if (!flag)
			{
				InitializeService(context);
			}

			WriteWorkspaceEnd();

			FlushResponse(context);
		}

		/// <summary>
		/// Set the result-level information.
		/// </summary>
		/// <param name="context">The current context.</param>
		/// <param name="record">The record to set the result-level information on.</param>
		public override void ApplySchema(RequestContext context, AttributeItem record)
		{
			bool flag = HasWritten;
			if (!flag)
			{
				InitializeService(context);
			}

			if ((record != null) && (!Utilities.IsNullOrEmpty(record.GetAttrValue("odata:kind"))) && (!Utilities.IsNullOrEmpty(record.GetAttrValue("odata:name"))) && (record.GetAttrValue("odata:kind").ToLower().Equals("entityset")))
			{
				WriteCollection(record.GetAttrValue("odata:name"));
			}
			else if ((record != null) && (!Utilities.IsNullOrEmpty(record.GetAttrValue("odata:kind"))) && (!Utilities.IsNullOrEmpty(record.GetAttrValue("odata:name"))) && (record.GetAttrValue("odata:kind").ToLower().Equals("singleton")) && (ProtocolVersion >= ResponseWriterBase.Version4))
			{
				WriteElementWithTitle("metadata:singleton", record.GetAttrValue("odata:name"));
			}

			FlushResponse(context);
		}

		/// <summary>
		/// Write the header of the AtomPub service document.
		/// </summary>
		/// <param name="schema">The name of the table collections being defined in the service.</param>
		protected internal virtual void WriteServiceHeader(string schema)
		{
			this.Output.TO("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n");
			this.Output.TO("<service xml:base=\"");
			if (schema == null)
			{
				schema = "Default";
			}

			this.Output.TO(StringHelpers2.EncodeXml(this.ServiceBaseUri));
			this.Output.TO("\" ");

			this.Output.TO("xmlns:atom=\"http://www.w3.org/2005/Atom\" ");
			this.Output.TO("xmlns:app=\"http://www.w3.org/2007/app\" ");

			if (ProtocolVersion >= ResponseWriterBase.Version4)
			{
				this.Output.TO("xmlns:metadata=\"").TO("http://docs.oasis-open.org/odata/ns/metadata").TO("\" ");
				this.Output.TO("metadata:context=\"$metadata\" ");
			}

			this.Output.TO("xmlns=\"http://www.w3.org/2007/app\">\r\n");

			/*
			 * Write "workspace" element to indicate the group of collections for the service.
			 */
			this.Output.TO(ResponseWriterBase.Indent + "<workspace>\r\n");

			/*
			 * Write "atom:title" as the name of the workspace.
			 */
			this.Output.TO(ResponseWriterBase.DoubleIndent + "<atom:title>" + schema + "</atom:title>\r\n");
		}

		protected internal virtual void WriteCollection(string name)
		{
			WriteElementWithTitle("collection", name);
		}

		protected internal virtual void WriteElementWithTitle(string type, string name)
		{
			this.Output.TO(ResponseWriterBase.DoubleIndent + "<" + type + " href=\"");
			this.Output.TO(StringHelpers2.EncodeXml(name));
			this.Output.TO("\">\r\n");

			/*
			 * Write "atom:title" as the name of the collection.
			 */
			this.Output.TO(ResponseWriterBase.TripleIndent + "<atom:title>");
			this.Output.TO(StringHelpers2.EncodeXml(name));
			this.Output.TO("</atom:title>\r\n");
			this.Output.TO(ResponseWriterBase.DoubleIndent + "</" + type + ">\r\n");
		}

		/// <summary>
		/// Write the closing tag of the service.
		/// </summary>
		protected internal virtual void WriteWorkspaceEnd()
		{
			this.Output.TO(ResponseWriterBase.Indent + "</workspace>\r\n</service>\r\n");
		}

		protected internal void InitializeService(RequestContext context)
		{
			this.HasWritten = true;

			AttributeItem request = context.GetInputAt();
			this.ServiceBaseUri = request.GetAttrValue("rss:link");

			if (request != null && request.GetAttrValue("odata:link") != null)
			{
				this.ServiceBaseUri = request.GetAttrValue("odata:link");
				if (this.ServiceBaseUri == null) { this.ServiceBaseUri = ""; }

				int index = this.ServiceBaseUri.IndexOf(".rsc");
				if (index > -1) { this.ServiceBaseUri = this.ServiceBaseUri.Substring(0, index + 4) + "/"; }

				string pathKey = RestrictKeyword.ExtractPathKey(NullContextFactory.CreateEmptyContext());
				if (!Utilities.IsNullOrEmpty(pathKey)) this.ServiceBaseUri += ("@" + pathKey + "/");
			}

			WriteServiceHeader(TitleName);

			FlushResponse(context);
		}

		/// <summary>
		/// Find the export format.
		/// </summary>
		/// <param name="context">Context of the request.</param>
		/// <returns>Data format for our response.</returns>
		protected internal override string GetContentType(RequestContext context)
		{
			AttributeItem input = context.GetInputAt();

			string s = input.GetAttrValue("odata:format");
			if (StringHelpers2.IsNullOrEmpty(s))
			{
				AttributeItem r = context.GetItem("");
				s = r.GetAttrValue("Accept");
				if (!StringHelpers2.IsNullOrEmpty(s))
				{
					if (s.IndexOf("application/xml") > -1 ||
						s.IndexOf("application/atom+xml") > -1)
					{
						return ("application/xml;charset=utf-8");
					}
					else
					{
						return ("application/atomsvc+xml;charset=utf-8");
					}
				}
				else
				{
					return ("application/atomsvc+xml;charset=utf-8");
				}
			}
			else
			{
				if (StringUtil.n(s, "xml") ||
					StringUtil.n(s, "application/atom+xml"))
				{
					return ("application/xml;charset=utf-8");
				}
				else
				{
					return ("application/atomsvc+xml;charset=utf-8");
				}
			}
		}

		protected internal string ServiceBaseUri = "";
	}
}
