/*
 * Turns record streams into OData responses: AtomFeedWriter writes Atom XML, and JsonFeedWriter
 * reuses its setup and status handling but writes JSON. PrepareResponse runs first. It reads the
 * request options, resolves the entity set and fills the property, select and key-name maps, which
 * every later step reads. ApplySchema is then called once per record: it writes the feed header
 * the first time and then one entry. FinishResponse writes the header if no record came, then the
 * footer. FlushResponse applies the status code once, before the first flush, so the Location and
 * status values reflect the state at that moment.
 */
using System;

namespace SqlFunctions
{
	/// <summary>
	/// Writes OData responses as Atom feeds.
	/// </summary>
	internal class AtomFeedWriter : ResponseWriterBase
	{
		/// <summary>
		/// Set the entity-level information.
		/// </summary>
		/// <param name="context">The current context.</param>
		public override void FinishResponse(RequestContext context)
		{
			// The header is normally written by the first ApplySchema call; when no record arrived
			// and the writer is not in single-entry mode, it is written here so an empty result is
			// still a complete feed.
			bool flag = (HasWritten || IsEntryFormat);

			if (!flag)
			{
				BeginFeed(context, null);
			}

			WriteFeedFooter(context);
		}

		/// <summary>
		/// Set the literal properties of the request.
		/// </summary>
		/// <param name="context">The current context.</param>
		public override void PrepareResponse(RequestContext context)
		{
			base.PrepareResponse(context);

			// The "FormatAsEntry" trace switches to single-entry mode, where one entry document is
			// produced instead of a feed.
			if (StringHelpers2.ContainsTrace("FormatAsEntry", context.response))
			{
				IsEntryFormat = true;
			}
			// QueryOptions is taken from the context's input only when it was not set beforehand;
			// the rest of this method dereferences it without checking for null.
			if (this.QueryOptions == null)
			{
				this.QueryOptions = context.GetInputAt();
			}

			// The value stored under the empty attribute name is kept as the request method, which
			// ApplyStatusCode compares with post, put, patch, merge and delete.
			this.requestMethod = this.QueryOptions.GetAttrValue("");

			// When context.response.axn.g() is positive, the entity set comes from the script
			// element returned by axn.n(); otherwise it is looked up by the "_opname" value, and
			// stays unchanged when that value is absent.
			if (context.response.axn.g() > 0)
			{
				ScriptElement script = (ScriptElement)context.response.axn.n();

				if (script != null)
				{
					EntitySet = script.GetInfo();
				}
			}

			else
			{
				string s = QueryOptions.FindFirstValue("_opname", false);
				if (s != null)
				{
					EntitySet = (ServiceOperation)context.response.L.l(s);
				}
			}

			// A title marks a collection request; the base URI is cut just after ".rsc" and given
			// a trailing slash, so "a/api.rsc/Orders" becomes "a/api.rsc/", and "@key/" is
			// appended when a path key exists.
			if (this.QueryOptions != null && this.QueryOptions.GetAttrValue("odata:title") != null)
			{
				this.CollectionTitle = this.QueryOptions.GetAttrValue("odata:title");
				this.BaseUri = this.QueryOptions.GetAttrValue("odata:link");
				if (this.BaseUri == null) { this.BaseUri = ""; }

				int index = this.BaseUri.IndexOf(".rsc");
				if (index > -1) { this.BaseUri = BaseUri.Substring(0, index + 4) + "/"; }

				string pathKey = RestrictKeyword.ExtractPathKey(NullContextFactory.CreateEmptyContext());
				if (!Utilities.IsNullOrEmpty(pathKey)) this.BaseUri += ("@" + pathKey + "/");
			}

			// These attributes are collected once here because BuildEntry appends them to the root
			// entry tag in single-entry mode.
			if (IsEntryFormat && entryAttributes != null)
			{
				entryAttributes.TO("").TO(GetDataNamespace()).TO("\"");
				entryAttributes.TO("").TO("http://www.w3.org/2005/Atom").TO("\"");
				entryAttributes.TO("").TO(this.GetMetadataNamespace()).TO("\"");
				entryAttributes.TO("").TO("http://www.melmetro.com/ns?BeldeVio/v2/").TO("\"");
				entryAttributes.TO("").TO(StringHelpers2.EncodeXml(BaseUri)).TO("\"");
			}

			// Each $select name is stored under its lowercased service name, falling back to the
			// requested text when GetPropertyName finds no mapping; the value keeps the name as
			// requested.
			string select = this.QueryOptions.FindFirstValue("odata:select", true);
			if (!StringHelpers2.IsNullOrEmpty(select))
			{
				string[] parts = Utilities.SplitCsv(select, true);
				for (int i = 0; i < parts.Length; i++)
				{
					string str = GetPropertyName(parts[i].ToLower());
					if (StringHelpers2.IsNullOrEmpty(str)) { str = parts[i]; }
					SelectMap.a(str.ToLower(), parts[i]);
				}
			}


			// All properties of each record are written only when there is no $select and
			// HasWildcardAccess allows it; in that case PropertyMap is not filled from the entity
			// set below.
			UseAllProperties = ((SelectMap.W() <= 0) && HasWildcardAccess(EntitySet));

			// Each attribute is mapped by lowercased alias to its service name (Top, or the alias
			// when Top is empty) and its type (Where); attributes with ShowHidden set become key
			// names.
			if ((EntitySet != null) && !UseAllProperties)
			{
				for (int i = 0; i < EntitySet.Attributes.C(); i++)
				{
					QueryOptions option = (QueryOptions)EntitySet.Attributes.D(i);
					string name = option.Alias;
					string serviceName = option.Top;
					if (Utilities.IsNullOrEmpty(serviceName)) { serviceName = name; }
					string kind = option.Where;
					PropertyMap.a(name.ToLower(), new MappedProperty(serviceName, kind));
					if (option.ShowHidden)
					{
						keyNames.Add(name);
					}
				}
			}
			else
			{
				// Without a mapped entity set, key names come from the odata:key attributes, read
				// at positions 1 through the count.
				if (QueryOptions.GetAttrCount("odata:key") > 0)
				{
					int count = QueryOptions.GetAttrCount("odata:key");
					for (int i = 1; i <= count; i++)
					{
						keyNames.Add(QueryOptions.GetAttrAt("odata:key", i));
					}
				}
			}

			// Every key name containing a colon is overwritten in place with StringUtil.u applied
			// from the position just after its first colon.
			for (int i = 0; i < keyNames.GetCount(); i++)
			{
				string s = keyNames.PeekAt(i);
				if (s != null && s.IndexOf(':') > -1)
				{
					keyNames.Overwrite(StringUtil.u(s, (s.IndexOf(':') + 1)), i);
				}
			}

			// TopLimit stays -1 when odata:top is missing or not a number; a value of 0 suppresses
			// every entry in ApplySchema.
			TopLimit = Utilities.ParseInt(QueryOptions.GetAttrValue("odata:top"), -1);
		}

		/// <summary>
		/// Set the result-level information.
		/// </summary>
		/// <param name="context">The current context.</param>
		/// <param name="record">The record to set the result-level information on.</param>
		public override void ApplySchema(RequestContext context, AttributeItem record)
		{
			bool flag;
			bool flag2;

			// BeginFeed sets HasWritten, so only the first record of a response triggers the
			// header.
			flag = HasWritten || IsEntryFormat;
			if (!flag)
			{
				BeginFeed(context, record);
			}

			// Entries are written unless TopLimit is exactly 0; both -1 (no $top) and positive
			// values pass, and the count itself is not enforced here.
			flag2 = true;
			{
				flag = TopLimit != 0;
				if (!flag) { flag2 = false; }
			}

			flag = !flag2;
			if (!flag)
			{
				this.WriteEntry(context, record);
			}
		}

		/// <summary>
		/// Write a key value as the .metadata("id") value.
		/// </summary>
		protected internal void WriteKeyPredicate(AttributeItem record)
		{
			// KeySuffix and KeyValues are shared state rebuilt for each record and read afterwards
			// by BuildEntry, the JSON writer and the Location header. For an int key OrderId=7 and
			// a string key Code="x", the suffix becomes "(7,Code='x')" and KeyValues "7,x".
			KeySuffix.h(0);
			KeySuffix.TO("(");
			KeyValues = "";
			int num = 0;

			for (int i = 0; i < keyNames.GetCount(); i++)
			{
				if (keyNames.PeekAt(i) != null)
				{
					num++;
				}
			}

			bool flag2;

			flag2 = (num > 0);
			if (flag2)
			{
				for (int i = 0; i < keyNames.GetCount(); i++)
				{
					string keyName = keyNames.PeekAt(i);
					if (keyName != null)
					{
						string s = record.GetAttrValue(keyName);

						// A record that lacks a key value uses its 1-based position instead, so
						// the predicate is never empty.
						bool flag = (s == null);
						if (flag) { s = "" + ItemIndex; }

						flag = (!StringHelpers2.IsNullOrEmpty(KeyValues));
						if (flag)
						{
							KeyValues += ",";
							KeySuffix.TO(",");
						}

						KeyValues += s;

						string str;

						// String or untyped keys are quoted and XML-encoded, and are prefixed with
						// "name=" only when more than one key exists; other types are written
						// bare.
						str = GetPropertyType(keyName.ToLower());
						flag = ((StringHelpers2.IsNullOrEmpty(str)) || (str.ToLower().Equals("string")));
						if (flag)
						{
							flag = (num > 1);
							if (flag)
							{
								KeySuffix.TO(keyName).TO("=");
							}

							KeySuffix.TO("'" + StringHelpers2.EncodeXml(s) + "'");
						}
						else
						{
							KeySuffix.TO(s);
						}
					}
				}
			}
			else
			{
				// Without key names the predicate is the record's position; WriteEntry increments
				// ItemIndex first, so the third record gets "(3)".
				KeyValues = "" + ItemIndex;
				KeySuffix.TO(KeyValues);
			}

			KeySuffix.TO(")");
		}

		/// <summary>
		/// Get an odata type from a Core type.
		/// </summary>
		/// <param name="key">The kind.</param>
		/// <returns>An odata:type value.</returns>
		protected internal string GetEdmTypeName(string key)
		{
			// An unmapped name yields "" rather than null, which falls through every comparison to
			// the string type at the end. Under version 4, "date" maps to the date type name;
			// under earlier versions it shares the date-time type with "datetime".
			string kind = GetPropertyType(key);

			if ((kind == null) || kind.ToLower().Equals("string"))
			{
				return (this.ProtocolVersion < ResponseWriterBase.Version4) ? ResponseWriterBase.EdmStringType : ResponseWriterBase.StringTypeName;
			}

			kind = kind.ToLower();

			if (this.ProtocolVersion >= ResponseWriterBase.Version4 && kind.Equals("date"))
			{
				return ResponseWriterBase.DateTypeName;
			}
			else if (kind.Equals("datetime") || kind.Equals("date"))
			{
				return (this.ProtocolVersion < ResponseWriterBase.Version4) ? ResponseWriterBase.EdmDateTimeType : ResponseWriterBase.DateTimeOffsetTypeName;
			}
			else if (kind.Equals("int") || kind.Equals("integer"))
			{
				return (this.ProtocolVersion < ResponseWriterBase.Version4) ? ResponseWriterBase.EdmInt32Type : ResponseWriterBase.Int32TypeName;
			}
			else if (kind.Equals("bool") || kind.Equals("boolean"))
			{
				return (this.ProtocolVersion < ResponseWriterBase.Version4) ? ResponseWriterBase.EdmBooleanType : ResponseWriterBase.BooleanTypeName;
			}
			else if (kind.Equals("double")) { return (this.ProtocolVersion < ResponseWriterBase.Version4) ? ResponseWriterBase.EdmDoubleType : ResponseWriterBase.DoubleTypeName; }
			else if (kind.Equals("decimal")) { return (this.ProtocolVersion < ResponseWriterBase.Version4) ? ResponseWriterBase.EdmDecimalType : ResponseWriterBase.DecimalTypeName; }
			else if (kind.Equals("binary") || kind.Equals("base64binary") || kind.Equals("hexbinary")) { return (this.ProtocolVersion < ResponseWriterBase.Version4) ? ResponseWriterBase.EdmBinaryType : ResponseWriterBase.BinaryTypeName; }
			else if (kind.Equals("guid")) { return (this.ProtocolVersion < ResponseWriterBase.Version4) ? ResponseWriterBase.EdmGuidType : ResponseWriterBase.GuidTypeName; }

			return (this.ProtocolVersion < ResponseWriterBase.Version4) ? ResponseWriterBase.EdmStringType : ResponseWriterBase.StringTypeName;
		}

		/// <summary>
		/// Set the status code before the first flush.
		/// </summary>
		/// <param name="context">The current context.</param>
		protected internal override void FlushResponse(RequestContext context)
		{
			bool flag;

			// HeaderWritten makes SetStatusCode run at most once, before the first base flush;
			// WriteErrorBody checks the same flag, so an error status is applied only when nothing
			// has been flushed yet.
			flag = HeaderWritten;
			if (!flag)
			{
				SetStatusCode(context);
				HeaderWritten = true;
			}

			base.FlushResponse(context);
		}

		protected internal void SetStatusCode(RequestContext context)
		{
			this.ApplyStatusCode(context, false);
		}

		protected internal virtual void ApplyStatusCode(RequestContext context, bool error)
		{
			bool flag;

			// Errors set 400 unless the object returned by NullContextFactory.CreateEmptyContext()
			// already reports H().G() of 400 or more.
			if (error)
			{
				CacheManager errors = NullContextFactory.CreateEmptyContext();

				flag = (errors != null && errors.H().G() >= 400);
				if (!flag)
				{
					context.GetItem("_response").SetAttr("statuscode", "400");
				}
			}
			else if (Utilities.EqualsIgnoreCase2(this.requestMethod, "post"))
			{
				if (context.GetItem("") != null)
				{
					// KeySuffix holds the predicate of the most recent entry, so a POST that wrote
					// one record gets a Location such as base + "Orders" + "(7)".
					flag = (KeySuffix != null) && (KeySuffix.W() > 0);
					if (flag)
					{
						context.GetItem("").SetAttr("Location", (this.BaseUri + this.CollectionTitle + KeySuffix));
					}

					context.GetItem("_response").SetAttr("statuscode", "201");
				}
			}
			else if (Utilities.EqualsIgnoreCase2(this.requestMethod, "put") || Utilities.EqualsIgnoreCase2(this.requestMethod, "patch") || Utilities.EqualsIgnoreCase2(this.requestMethod, "merge"))
			{
				if (context.GetItem("") != null)
				{
					// Only exactly version 4 sets a status for put, patch and merge: 200 when
					// Output.W() is positive and 204 otherwise; other versions leave the status
					// unchanged.
					flag = (this.ProtocolVersion == ResponseWriterBase.Version4);
					if (flag)
					{
						if ((this.Output != null) && (this.Output.W() > 0))
						{
							context.GetItem("_response").SetAttr("statuscode", "200");
						}
						else
						{
							context.GetItem("_response").SetAttr("statuscode", "204");
						}
					}
				}
			}
			else if (Utilities.EqualsIgnoreCase2(this.requestMethod, "delete"))
			{
				if (context.GetItem("") != null)
				{
					context.GetItem("_response").SetAttr("statuscode", "204");
				}
			}
		}

		/// <summary>
		/// Set the error status code and write the error.
		/// </summary>
		///<param name="context">Context of the request.</param>
		protected internal override void WriteErrorBody(RequestContext context, NamedException ex)
		{
			// Failures while setting the error status are swallowed so the error body is still
			// written; setting IsEntryFormat afterwards stops FinishResponse from writing a feed
			// header or closing tag.
			try
			{
				bool flag = HeaderWritten;
				if (!flag)
				{
					this.ApplyStatusCode(context, true);
					HeaderWritten = true;
				}
			}
			catch (System.Exception)
			{
			}

			base.WriteErrorBody(context, ex);
			IsEntryFormat = true;
		}

		/// <summary>
		/// Add additional frames for a feed.
		/// </summary>
		protected internal virtual void WriteFeedHeader(RequestContext context, AttributeItem record)
		{
			this.Output.TO("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
			this.Output.TO("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
			this.Output.TO("xml:base=\"" + StringHelpers2.EncodeXml(this.BaseUri) + "\" ");
			this.Output.TO("xmlns:m=\"" + GetMetadataNamespace() + "\" ");
			this.Output.TO("xmlns:info=\"http://www.melmetro.com/ns?BeldeVio/v2/\" ");
			this.Output.TO("").TO(this.GetDataNamespace()).TO("\"");
			this.Output.TO(">\r\n");

			this.Output.TO(ResponseWriterBase.Indent + "<title type=\"text\">");
			this.Output.TO(this.CollectionTitle);
			this.Output.TO("</title>\r\n");

			// The feed id is the encoded base URI plus the title and a trailing slash; <updated>
			// uses atom:updated when present, otherwise the current timestamp.
			this.Output.TO(ResponseWriterBase.Indent + "<id>" + StringHelpers2.EncodeXml(this.BaseUri) + CollectionTitle + "/</id>\r\n");
			this.Output.TO(ResponseWriterBase.Indent + "<updated>");
			if (this.QueryOptions.FindFirstValue("atom:updated", true) == null)
			{
				this.Output.TO(StringHelpers2.GetTimestamp());
			}
			else
			{
				this.Output.TO(this.QueryOptions.FindFirstValue("atom:updated", true));
			}

			this.Output.TO("</updated>\r\n");

			if (this.EntitySet != null)
			{
				this.Output.TO(this.EntitySet.BuildInfoXml());
			}

			this.Output.TO(ResponseWriterBase.Indent + "<link rel=\"self\" title=\"" + this.CollectionTitle + "\" href=\"" + this.CollectionTitle + "\" />\r\n");

			// Before version 4 the count is written only for $inlinecount=allpages, and from
			// version 4 only when odata:count parses as true; the value comes from
			// odata:return_count, or "0" when missing.
			string count = "";
			string value2 = QueryOptions.FindFirstValue("odata:return_count", true);
			if (ProtocolVersion < ResponseWriterBase.Version4)
			{
				string o = QueryOptions.FindFirstValue("odata:inlinecount", true);
				if (Utilities.EqualsIgnoreCase2(o, "allpages"))
				{
					count = "<m:count>" + (value2 == null ? "0" : value2) + "</m:count>";
				}
			}
			else
			{
				bool value = Utilities.ParseBool(QueryOptions.FindFirstValue("odata:count", true), false);
				if (value)
				{
					count = "<m:count>" + (value2 == null ? "0" : value2) + "</m:count>";
				}
			}

			if (!Utilities.IsNullOrEmpty(count))
			{
				this.Output.TO(ResponseWriterBase.Indent + count);
			}
		}

		/// <summary>
		/// Add a single entry when $top=1 (eg: Get-by-Key)
		/// results in result nesting by default.  This function bypasses result nesting.
		/// </summary>
		protected internal virtual void WriteEntry(RequestContext context, AttributeItem record)
		{
			// In single-entry mode exactly one entry is buffered for the footer, and a second
			// record raises a server error. In feed mode entries go straight to Output, with a
			// flush after every 151 entries because the counter must exceed 150.
			ItemIndex++;
			if (IsEntryFormat)
			{
				if (this.hasSingleEntry)
				{
					ReturnServerError = true;
					throw new NamedException("mirorel:dataservices", "Multiple entries found for key-based query.");

				}
				else
				{
					this.singleEntry = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>";
					this.singleEntry += BuildEntry(context, record);
					this.hasSingleEntry = true;
				}
			}
			else
			{
				this.Output.TO(BuildEntry(context, record));
				ItemsWritten++;
				if (ItemsWritten > 150)
				{
					FlushResponse(context);
					ItemsWritten = 0;
				}
			}
		}

		/// <summary>
		/// Add additional frames to a feed.
		/// </summary>
		protected internal virtual void WriteFeedFooter(RequestContext context)
		{
			bool flag;

			// Feed mode adds the next-page link with "&" escaped for XML, closes the feed and
			// flushes; single-entry mode writes the buffered entry only if one was built, and
			// otherwise writes nothing.
			flag = IsEntryFormat;
			if (!flag)
			{
				string next = GetNextPageUrl(context);
				if (next != null)
				{
					Output.TO("<link rel=\"next\" href=\"").
					TO(next.Replace("&", "&amp;")).
					TO("\" />\r\n");

				}

				this.Output.TO("</feed>\r\n");

				FlushResponse(context);
			}
			else
			{
				if (this.hasSingleEntry)
				{
					this.Output.TO(singleEntry);
					FlushResponse(context);
				}
			}
		}

		/// <summary>
		/// Get the link to the next page of results.
		/// </summary>
		/// <returns>The link, or null when there is no next page.</returns>
		protected internal string GetNextPageUrl(RequestContext context)
		{
			// A next link exists only with a positive server paging size and a record count of at
			// least that size: with size 50, skip 100 and count 50 the link carries $skip=150.
			int pgLimit = Utilities.ParseInt(context.GetInputAt().FindFirstValue("odata:serverpagingsize", true), 0);
			if (pgLimit > 0)
			{
				int skip = Utilities.ParseInt(context.GetInputAt().FindFirstValue("odata:skip", true), 0);
				int count = Utilities.ParseInt(context.GetInputAt().FindFirstValue("prov:count", true), 0);
				if (count >= pgLimit)
				{
					return BuildLinkWithParameter("$skip", "" + (skip + count));
				}
			}

			return null;
		}

		protected internal string GetPropertyName(string name)
		{
			// Lookups use lowercased names; an empty or unmapped name returns "" rather than null,
			// so callers can call ToLower on the result.
			if ((StringHelpers2.IsNullOrEmpty(name)) || (!PropertyMap.ContainsKey(name))) return "";
			MappedProperty val = (MappedProperty)PropertyMap.l(name);
			return val.ServiceName;
		}

		protected internal string GetPropertyType(string name)
		{
			if ((StringHelpers2.IsNullOrEmpty(name)) || (!PropertyMap.ContainsKey(name))) return "";
			MappedProperty val = (MappedProperty)PropertyMap.l(name);
			return val.EdmType;
		}

		/// <summary>
		/// Write the feed header once and report errors raised while doing so.
		/// </summary>
		/// <param name="context">The current context.</param>
		/// <param name="record">The current record.</param>
		private void BeginFeed(RequestContext context, AttributeItem record)
		{
			// HasWritten is set before the header is attempted, so a failure is not retried on
			// later records; a NamedException is reported through ReportError, while other
			// exceptions propagate.
			HasWritten = true;
			try
			{
				WriteFeedHeader(context, record);
			}
			catch (NamedException ex)
			{
				ReportError(context, ex);
			}

			return;
		}

		/// <summary>
		/// Get an XML-encoded link with a parameter and value appened.
		/// </summary>
		/// <param name="parameter">The parameter name.</param>
		/// <param name="value">The paramter value.</param>
		/// <returns></returns>
		private string BuildLinkWithParameter(string parameter, string value)
		{
			TextBuilder link = new TextBuilder();
			string url = StringHelpers2.EncodeXml(this.BaseUri) + StringHelpers2.EncodeXml(this.CollectionTitle);
			// When the parameter name already occurs in the link, the text before it is kept along
			// with any tail from the next "&;"; then "?" or "&;" is chosen by whether the link
			// already has a query.
			int index = url.IndexOf(parameter);
			if (index > 0)
			{
				int endIndex = url.IndexOf("&;", (index + 1));
				link.TO(url.Substring(0, (index - 1)));
				if (endIndex > index)
				{
					link.TO(url.Substring(endIndex));
				}
			}
			else
			{
				link.TO(url);
			}

			if (link.ToString().IndexOf('?') > -1)
			{
				link.TO("&;");
			}
			else
			{
				link.TO("?");
			}

			link.TO(parameter).TO("=").TO(value);

			return link.ToString();
		}

		/// <summary>
		/// Write an entry for an OData feed.
		/// </summary>
		/// <param name="context">The current context.</param>
		/// <param name="record">The record to write as an XML entry.</param>
		private string BuildEntry(RequestContext context, AttributeItem record)
		{
			// The shared entryBuilder is reset on every call, so the returned string must be used
			// before the next call; the key predicate is computed first because the title, id and
			// edit link use it.
			entryBuilder.h(0);
			WriteKeyPredicate(record);

			if (IsEntryFormat)
			{
				entryBuilder.TO("<entry");
				entryBuilder.TO(entryAttributes.ToString());
				entryBuilder.TO(">\n");
			}
			else
			{
				entryBuilder.TO("<entry>\n");
			}

			entryBuilder.TO("<title>").TO(KeyValues).TO("</title>");
			entryBuilder.TO("<id>").TO(StringHelpers2.EncodeXml(this.BaseUri) + StringHelpers2.EncodeXml(this.CollectionTitle) + KeySuffix.ToString()).TO("</id>");

			// The category is written only when ContainerName is non-empty, with the term formed
			// as container plus "." plus the collection title.
			if (ContainerName != null && ContainerName.Length > 0)
			{
				entryBuilder.TO("<category term=\"" + ContainerName + "." + this.CollectionTitle + "\" scheme=\"" + this.GetSchemeNamespace() + "\" />");
			}

			{
				// An edit link is written only when at least one key name has a non-empty value in
				// this record, since otherwise the predicate falls back to a position.
				bool value = false;
				for (int i = 0; i < keyNames.GetCount() && !value; i++)
				{
					value = ((!StringHelpers2.IsNullOrEmpty(keyNames.PeekAt(i))) && (!StringHelpers2.IsNullOrEmpty(record.GetAttrValue(keyNames.PeekAt(i)))));
				}

				if (value)
				{
					entryBuilder.TO("<link rel=\"edit\" title=\"" + this.CollectionTitle + "\" href=\"" + this.CollectionTitle + KeySuffix.ToString() + "\"/>");
				}
			}

			entryBuilder.TO("<content type=\"application/xml\">\n").TO("\t\t<m:properties>\n");

			// Names come from the record's own attributes when all properties are used, otherwise
			// from PropertyMap; with a $select, a name is written when "*" is selected or its
			// lowercased service name was selected.
			ListEnumerator valuesEnum;
			if (UseAllProperties) valuesEnum = record.GetAttrValues(null).S();
			else valuesEnum = PropertyMap.q();

			while (valuesEnum.HasMore())
			{
				string name = (string)valuesEnum.NextItem();
				if (SelectMap.W() > 0)
				{
					string n2 = GetPropertyName(name).ToLower();

					if (SelectMap.ContainsKey("*")) WritePropertyElement(record, name);
					else if (SelectMap.ContainsKey(n2)) WritePropertyElement(record, name);
				}
				else
				{
					WritePropertyElement(record, name);
				}
			}

			entryBuilder.TO("\t\t</m:properties>\n");

			entryBuilder.TO("</content>\n");

			entryBuilder.TO("</entry>");

			return entryBuilder.ToString();
		}

		private void WritePropertyElement(AttributeItem record, string name)
		{
			// The value is looked up by name and then by mapped service name. An empty value of a
			// non-string type becomes null and is written as a self-closing element with
			// m:null="true".
			string value = record.GetAttrValue(name);
			if (value == null) value = record.GetAttrValue(GetPropertyName(name));
			string kind = GetEdmTypeName(name);
			if (!UseAllProperties) name = GetPropertyName(name);
			entryBuilder.TO("<d:").TO(name);
			if (!StringHelpers2.IsNullOrEmpty(kind))
			{
				if ("".Equals(value) && (!kind.Equals(this.ProtocolVersion < ResponseWriterBase.Version4 ? ResponseWriterBase.EdmStringType : ResponseWriterBase.StringTypeName)))
				{
					value = null;
				}
				entryBuilder.TO(" m:type=\"").TO(kind).TO("\"");

				if (value == null)
				{
					entryBuilder.TO(" m:null=\"true\"");
				}
				else
				{
					value = FormatLiteral(value, kind, this.ProtocolVersion);
				}
			}

			if (value == null)
			{
				entryBuilder.TO("/>");
			}
			else
			{
				entryBuilder.TO(">").TO(StringHelpers2.EncodeXml(value)).TO("</d:").TO(name).TO(">");
			}
		}

		/// <summary>
		/// Format a core-type value into an OData value.
		/// </summary>
		/// <param name="val">The value to convert.</param>
		/// <param name="kind">The core-type kind.</param>
		/// <param name="v">The version of OData to write.</param>
		/// <returns>A formatted value.</returns>
		public static string FormatLiteral(string val, string kind, double v)
		{
			// Date and date-time values are reparsed with the invariant culture; the date type is
			// written as "yyyy-MM-dd" and the others with time, fraction and offset. Booleans
			// become "true" or "false", with unparseable text treated as false; other kinds pass
			// through unchanged.
			if (kind.Equals((v < ResponseWriterBase.Version4) ? ResponseWriterBase.EdmDateTimeType : ResponseWriterBase.DateTimeOffsetTypeName) || kind.Equals(ResponseWriterBase.DateTypeName))
			{
				DateValue date = DateValue.ParseWithCulture(val, false, System.Globalization.CultureInfo.InvariantCulture);
				val = date.Format(kind.Equals(ResponseWriterBase.DateTypeName) ? "yyyy-MM-dd" : "yyyy-MM-dd'T'HH:mm:ss.ffffzzz");
			}
			else if (kind.Equals((v < ResponseWriterBase.Version4) ? ResponseWriterBase.EdmBooleanType : ResponseWriterBase.BooleanTypeName))
			{
				val = Utilities.ParseBool(val, false) ? "true" : "false";
			}

			return (val);
		}

		/// <summary>
		/// Set once the single entry is buffered in singleEntry; a second entry in single-entry
		/// mode then fails.
		/// </summary>
		private bool hasSingleEntry = false;
		protected internal AttributeItem QueryOptions = null;
		private string singleEntry = "";
		protected internal string BaseUri = "";
		protected internal string CollectionTitle = "";
		protected internal bool IsEntryFormat = false;
		private string requestMethod = null;
		protected internal ExtraInfoMap SelectMap = new ExtraInfoMap();
		private TextBuilder entryBuilder = new TextBuilder();
		private TextBuilder entryAttributes = new TextBuilder();
		protected internal TextBuilder KeySuffix = new TextBuilder();
		/// <summary>
		/// The .metadata("id") value.
		/// </summary>
		internal string KeyValues = "";

		protected internal ExtraInfoMap PropertyMap = new ExtraInfoMap();
		private TypedList<string> keyNames = new TypedList<string>();

		protected internal int ItemsWritten = 0;
		protected internal int ItemIndex = 0;

		/// <summary>
		/// -1 means no $top was given; 0 suppresses entries.
		/// </summary>
		protected internal int TopLimit = -1;

		/// <summary>
		/// Separate from HasWritten: this one tracks whether the status code was already applied
		/// before the first flush.
		/// </summary>
		protected internal bool HeaderWritten = false;

		protected internal bool UseAllProperties = false;

		/// <summary>
		/// The service-side name and type of one mapped property, stored in PropertyMap under the
		/// lowercased alias.
		/// </summary>
		protected internal sealed class MappedProperty
		{
			public MappedProperty(string fromName, string kind)
			{
				this.ServiceName = fromName;
				this.EdmType = kind;
			}

			public string ServiceName;
			public string EdmType;
		}
	}

	/// <summary>
	/// Writes OData responses as JSON.
	/// </summary>
	internal class JsonFeedWriter : AtomFeedWriter
	{
		/// <summary>
		/// Keys of the "__metadata" object written for each entry below version 3.
		/// </summary>
		public static String MetadataKey = "__metadata";
		public static String UriKey = "uri";
		public static String TypeKey = "type";

		/// <summary>
		/// Set the namespace and metadata-links.
		/// </summary>
		/// <param name="context">The current context.</param>
		public override void PrepareResponse(RequestContext context)
		{
			base.PrepareResponse(context);
			// These use CollectionTitle and BaseUri, so they are built only after the base
			// PrepareResponse has set them.
			this.typeName = ContainerName + "." + TitleName;
			this.entryUri = this.BaseUri + this.CollectionTitle;
		}

		/// <summary>
		/// Return true if the $select supports the "wildcard=*" to specify all.
		/// </summary>
		/// <returns>True if the excluse list works.</returns>
		protected internal override bool UsesJson()
		{
			bool wildcard = true;
			return wildcard;
		}

		/// <summary>
		/// Write the error and suppress the closing frames.
		/// </summary>
		/// <param name="context">The current context.</param>
		/// <param name="ex">Reason for the error</param>
		protected internal override void WriteErrorBody(RequestContext context, NamedException ex)
		{
			base.WriteErrorBody(context, ex);
			// This flag makes WriteFeedFooter return at once, so no closing brackets, callback
			// close or flush follow the error body.
			this.errorWritten = true;
		}

		/// <summary>
		/// Add additional frames for a feed.
		/// </summary>
		protected internal override void WriteFeedHeader(RequestContext context, AttributeItem record)
		{
			// The JSONP callback wraps the whole feed and is closed with ");" in WriteFeedFooter.
			String callback = GetCallbackName();
			if (!StringHelpers2.IsNullOrEmpty(callback))
			{
				Output.TO(callback).TO("(");
			}

			/*
			 * OData version restrictions.
			 * newer versions have a context or metadata element.
			 * older versions use __ naming standard.
			 */
			if (base.ProtocolVersion >= ResponseWriterBase.Version3)
			{
				if (base.ProtocolVersion >= ResponseWriterBase.Version4)
					this.Output.TO("{\"@odata.context\":\"");
				else
					this.Output.TO("{\"odata.metadata\":\"");

				Output.TO(this.BaseUri).TO("$metadata#").TO(CollectionTitle).TO("\",");

				String count = "";
				String countValue = QueryOptions.FindFirstValue("odata:return_count", true);
				if (base.ProtocolVersion < ResponseWriterBase.Version4)
				{
					String o = QueryOptions.FindFirstValue("odata:inlinecount", true);
					if (Utilities.EqualsIgnoreCase2(o, "allpages"))
					{
						count = "\"odata.count\":" + (countValue == null ? "0" : countValue) + ",";
					}
				}
				else
				{
					bool value = Utilities.ParseBool(QueryOptions.FindFirstValue("odata:count", true), false);
					if (value)
					{
						count = "\"@odata.count\":" + (countValue == null ? "0" : countValue) + ",";
					}
				}

				if (!Utilities.IsNullOrEmpty(count))
				{
					Output.TO(count);
				}

				Output.TO("\"value\":");
			}
			else
			{
				this.Output.TO("{\r\n");
				this.Output.TO("");
				if (base.ProtocolVersion != ResponseWriterBase.Version1)
				{
					this.Output.TO("\"results\": ");
				}
			}

			this.Output.TO("[");
		}

		/// <summary>
		/// Add a single entry when $top=1 (eg: Get-by-Key)
		/// results in result nesting by default.  This function bypasses result nesting.
		/// </summary>
		protected internal override void WriteEntry(RequestContext context, AttributeItem record)
		{
			// ItemIndex is increased before the key predicate is built so position-based keys
			// start at 1; entryCount puts a comma before every entry except the first.
			ItemIndex++;
			WriteKeyPredicate(record);
			if (IsEntryFormat)
			{
				String s = GetCallbackName();
				if (!StringHelpers2.IsNullOrEmpty(s))
				{
					Output.TO(s).TO("(");
				}
			}

			if (entryCount > 0)
			{
				Output.TO(", ");
			}

			Output.TO("{");

			if (IsEntryFormat)
			{
				/*
				 * OData version restrictions.
				 * newer versions have a context or metadata element.
				 * older versions use __ naming standard.
				 */
				if (base.ProtocolVersion >= ResponseWriterBase.Version3)
				{
					if (base.ProtocolVersion >= ResponseWriterBase.Version4)
						Output.TO("\"@odata.context\":\"").TO(this.BaseUri).TO("$metadata#").TO(CollectionTitle).TO("/$entity\"");
					else
						Output.TO("\"odata.metadata\":\"").TO(this.BaseUri).TO("$metadata#").TO(CollectionTitle).TO("/@Element\"");

					WriteSeparator();
				}
				else
				{
					Output.TO("");
				}
			}

			{
				// Versions below 3 start each entry with a "__metadata" object, which is why a
				// separator precedes every property at those versions.
				if (base.ProtocolVersion < ResponseWriterBase.Version3)
				{
					this.WriteMetadataObject(entryUri, this.typeName);
				}
			}

			// From version 3 a separator is written only between properties, so more turns true
			// after the first one is written.
			bool more = false;

			ListEnumerator valuesEnum;
			if (UseAllProperties) valuesEnum = record.ResolveAttrValues(null, false).S();
			else valuesEnum = PropertyMap.q();

			while (valuesEnum.HasMore())
			{
				String name = (String)valuesEnum.NextItem();

				String n2 = GetPropertyName(name).ToLower();
				if ((SelectMap.W() <= 0) || SelectMap.ContainsKey("*") || SelectMap.ContainsKey(n2))
				{
					// A missing value is retried under the lowercased service name.
					String value = record.GetAttrValue(name);
					if (value == null)
					{
						value = record.GetAttrValue(n2);
					}

					if (base.ProtocolVersion < ResponseWriterBase.Version3 || more)
					{
						WriteSeparator();
					}

					String kind = GetPropertyType(name);
					if (!UseAllProperties) name = GetPropertyName(name);
					WriteProperty(name, kind, value);
					more = true;
				}
			}

			if (IsEntryFormat && base.ProtocolVersion <= ResponseWriterBase.Version2)
			{
				Output.TO("}");
			}

			Output.TO("}");

			ItemsWritten++;
			// As in the Atom writer, output is flushed after every 151 entries.
			if (ItemsWritten > 150)
			{
				FlushResponse(context);
				ItemsWritten = 0;
			}

			entryCount++;
		}

		/// <summary>
		/// Add any closing frames.
		/// </summary>
		protected internal override void WriteFeedFooter(RequestContext context)
		{
			bool flag = this.errorWritten;
			if (flag)
			{
				return;
			}

			flag = IsEntryFormat;
			if (!flag)
			{
				// From version 3 the array and object close together, and a next-page link, when
				// there is one, is added as a nextLink property between them.
				if (base.ProtocolVersion >= ResponseWriterBase.Version3)
				{
					String next = GetNextPageUrl(context);
					if (StringHelpers2.IsNullOrEmpty(next))
					{
						Output.TO("]}");
					}
					else
					{
						Output.TO("],\r\n");

						if (base.ProtocolVersion >= ResponseWriterBase.Version4)
						{
							Output.TO("\"@odata.nextLink\":\"");
						}
						else
						{
							Output.TO("\"odata.nextLink\":\"");
						}

						Output.TO(next).TO("\"\r\n}");
					}
				}
				else
				{
					this.Output.TO("\r\n]");

					if (base.ProtocolVersion == ResponseWriterBase.Version1)
					{
						Output.TO("}");
					}
					else
					{
						// Version 2 prefers an explicit odata:nexturl over a computed link and
						// reports __count from odata:count, falling back to odata:return_count.
						String next = context.GetInputAt().GetAttrValue("odata:nexturl");

						if (StringHelpers2.IsNullOrEmpty(next))
						{
							next = GetNextPageUrl(context);
						}

						if (!StringHelpers2.IsNullOrEmpty(next))
						{
							Output.TO(",\r\n\"__next\": \"" + next + "\"");
						}

						String count = QueryOptions.FindFirstValue("odata:count", true);
						if (StringHelpers2.IsNullOrEmpty(count))
						{
							count = QueryOptions.FindFirstValue("odata:return_count", true);
						}

						if (!StringHelpers2.IsNullOrEmpty(count))
						{
							Output.TO(",\r\n\"__count\": \"" + count + "\"");
						}

						Output.TO("\r\n}\r\n");

						Output.TO("}");
					}
				}
			}

			String callback = GetCallbackName();
			if (!StringHelpers2.IsNullOrEmpty(callback))
			{
				Output.TO(");");
			}

			FlushResponse(context);
		}

		/// <summary>
		/// Get the JSONP callback name when it is a JavaScript identifier path.
		/// </summary>
		/// <returns>The callback name, or null when none is usable.</returns>
		private string GetCallbackName()
		{
			// Only letters, digits, "_", "$" and "." are accepted: "app.cb" is kept, while "cb();"
			// yields null and the output is not wrapped.
			string callback = QueryOptions.FindFirstValue("odata:callback", true);
			if (StringHelpers2.IsNullOrEmpty(callback))
			{
				return null;
			}

			foreach (char c in callback)
			{
				if (!(char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '.'))
				{
					return null;
				}
			}

			return callback;
		}

		private void WriteMetadataObject(string id, string type)
		{
			// Writes "__metadata" with the entry URI plus the current key suffix and the type
			// name, inserting a separator only when both are present.
			Output.TO("\r\n\"").TO(MetadataKey).TO("\": {\r\n");
			if (id != null)
			{
				Output.TO("\"").TO(UriKey).TO("\": \"").TO(id).TO(KeySuffix.ToString()).TO("\"");
			}

			if (type != null)
			{
				if (id != null)
				{
					WriteSeparator();
				}

				Output.TO("\"").TO(TypeKey).TO("\": \"").TO(type).TO("\"\r\n");
			}

			Output.TO("}");
		}

		/// <summary>
		/// Counts entries written so far, so that a comma goes before each one after the first.
		/// </summary>
		private int entryCount = 0;
		private string typeName = null;
		private string entryUri = null;

		private bool errorWritten = false;
	}
}
