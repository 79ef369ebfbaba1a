using MelmeTro;
using System;
using System.Collections;
using System.Threading;

namespace Asn1Codec
{
	internal sealed partial class MultiStatusHandler : XmlParser
	{
		private const int StateInitial = 0;

		private const int StateMultiStatus = 1;

		private const int StateResponse = 2;

		private const int StatePropStat = 3;

		private const int StateProp = 4;

		private TextBuilder2 displayName;

		private TextBuilder2 contentType;

		private TextBuilder2 lastModified;

		private bool isCollection;

		private int depth;

		private int propertyStart;

		private EntryList namespaceUris;

		private EntryList currentAttributes;

		private StringStack.TableState state;

		private TextBuilder2 scratchBuffer;

		private TextBuilder2 valueBuffer;

		private TextBuilder2 textValueBuffer;

		private TextBuilder2 nameBuffer;

		private EntryList pendingNodes;

		internal MultiStatusHandler(WebDavResource ac, object ad)
			: base(null, ad)
		{
			state = new StringStack.TableState();
			state.first = new TextBuilder2();
			scratchBuffer = new TextBuilder2();
			state.second = new TextBuilder2();
			displayName = new TextBuilder2();
			valueBuffer = new TextBuilder2();
			state.third = new TextBuilder2();
			contentType = new TextBuilder2();
			lastModified = new TextBuilder2();
			isCollection = false;
			state.rowCount = 0;
			propertyStart = -1;
			pendingNodes = new EntryList();
			namespaceUris = new EntryList();
			currentAttributes = new EntryList();
			state.fourth = ac;
			SetBuildDomFlag(false);
			SetDocumentFlag(true);
		}

		public void WriteRaw(string ac)
		{
			if (ac != null && ValueHelper.MeasureStringLength<string>(ac, 826, 815) != 0)
			{
				for (int i = 0; i < ac.Length; i++)
				{
					char c = ColumnVisitor.ReadCharAt<string>(ac, i, 'ɳ', 'Ȝ');
					if (textValueBuffer != null)
					{
						textValueBuffer.Append(c);
					}
					if (state.last != null)
					{
						state.last.AppendInt(c);
					}
					AppendName(BufferHelper.o(ac, i, i + 1));
				}
			}
		}

		private string BuildAttributeString()
		{
			TextBuilder2 obj = new TextBuilder2();
			for (int i = 0; i < pendingNodes.GetCount(); i++)
			{
				try
				{
					obj.Append("" + (string)pendingNodes.GetItem(i) + "=\"" + (string)namespaceUris.GetItem(i) + "\"");
				}
				catch (Exception)
				{
				}
			}
			ObjectStack2 attributes = GetCurrentNodes();
			currentAttributes = new EntryList();
			for (int j = 0; j < attributes.GetCount(); j++)
			{
				SettingEntry attribute = (SettingEntry)attributes.ReadAt(j);
				obj.Append(" ").Append(QualifiedName(attribute)).Append("=\"").Append(attribute.GetValue())
					.Append("\"");
				currentAttributes.AddItem(attribute);
			}
			return obj.ToText();
		}

		private static string QualifiedName(SettingEntry attribute)
		{
			return attribute.GetOperatingSystemMajor().Length > 0 ? attribute.GetOperatingSystemMajor() + ":" + attribute.GetKey() : attribute.GetKey();
		}

		public override void HandleStartElement(string ac, string ad, string af, bool aj)
		{
			nameBuffer = null;
			if (depth > 0 && state.rowCount != 4)
			{
				depth++;
				return;
			}
			string name = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ac, ad, 837, 'ͼ');
			switch (state.rowCount)
			{
			case 0:
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "DAV:multistatus", 996, 921))
				{
					state.rowCount = 1;
				}
				else
				{
					depth++;
				}
				return;
			case 1:
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "DAV:response", 935, 986))
				{
					state.rowCount = 2;
					state.fourth.GetAttendeeList();
					state.last = new ByteBuilder();
					state.first = new TextBuilder2();
					state.last.AppendText("<" + af + BuildAttributeString() + ">");
				}
				else
				{
					depth++;
				}
				return;
			case 2:
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "DAV:href", 725, 680))
				{
					nameBuffer = state.first;
					depth++;
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "DAV:propstat", 84, 41))
				{
					state.rowCount = 3;
					propertyStart = state.fourth.GetProductIdentifier();
					scratchBuffer = new TextBuilder2();
				}
				else
				{
					depth++;
				}
				return;
			case 3:
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "DAV:status", 327, 314))
				{
					nameBuffer = scratchBuffer;
					depth++;
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "DAV:prop", 940, 977))
				{
					state.rowCount = 4;
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "DAV:responsedescription", 1003, 918))
				{
					nameBuffer = state.second;
					depth++;
				}
				else
				{
					depth++;
				}
				return;
			case 4:
				break;
			default:
				return;
			}
			if (depth == 0)
			{
				if (state.fourth.ListingMode)
				{
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "DAV:displayname", 928, 989))
					{
						nameBuffer = new TextBuilder2();
					}
					else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "DAV:getcontentlanguage", 413, 480))
					{
						nameBuffer = new TextBuilder2();
					}
					else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "DAV:getcontentlength", 963, 958))
					{
						nameBuffer = new TextBuilder2();
					}
					else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "DAV:getcontenttype", 85, 40))
					{
						nameBuffer = new TextBuilder2();
					}
					else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "DAV:getlastmodified", 465, 428))
					{
						nameBuffer = new TextBuilder2();
					}
				}
				else
				{
					textValueBuffer = new TextBuilder2();
					textValueBuffer.Append("<" + af + BuildAttributeString() + (aj ? "/>" : ">"));
				}
			}
			depth++;
		}

		public override void HandleEndElement(string ac, string ad, string af, bool aj)
		{
			if (depth > 0 && state.rowCount != 4)
			{
				depth--;
				return;
			}
			switch (state.rowCount)
			{
			case 1:
				state.rowCount = 0;
				break;
			case 2:
				state.rowCount = 1;
				if (!state.fourth.ListingMode)
				{
					state.fourth.NotifyStatus(state.first.ToText(), state.last.ToRawString());
				}
				state.first = null;
				state.last = null;
				break;
			case 3:
				{
					state.rowCount = 2;
					if (state.fourth.ListingMode)
					{
						state.fourth.AddResource(state.first.ToText(), displayName.ToText(), valueBuffer.ToText(), state.third.ToText(), contentType.ToText(), lastModified.ToText(), isCollection);
					}
					else
					{
						try
						{
							string code = ParseStatusCode(scratchBuffer.ToText());
							string reason = ParseStatusReason(scratchBuffer.ToText());
							if (!MelmeTro.unauth_rst.StringsEqual<string, string>(code, "200", 912, 1005) && state.second.Length > 0)
							{
								reason = reason + ": " + state.second.ToText();
							}
							if (propertyStart > -1 && scratchBuffer.Length > 0)
							{
								for (int i = propertyStart; i < state.fourth.GetProductIdentifier(); i++)
								{
									state.fourth.GetProperty(i).SetName(reason);
								}
							}
						}
						catch (OpmlException)
						{
						}
					}
					displayName = new TextBuilder2();
					valueBuffer = new TextBuilder2();
					state.third = new TextBuilder2();
					contentType = new TextBuilder2();
					lastModified = new TextBuilder2();
					isCollection = false;
					propertyStart = -1;
					scratchBuffer = new TextBuilder2();
					break;
				}
			case 4:
				if (depth == 0)
				{
					state.rowCount = 3;
				}
				else
				{
					depth--;
					if (depth == 0)
					{
						string elementName = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ac, ad, 133, '¼');
						try
						{
							if (!state.fourth.ListingMode)
							{
								int index = state.fourth.GetProductIdentifier();
								state.fourth.ResizeProperties(index + 1);
								DavProperty property = state.fourth.GetProperty(index);
								string attributes = "";
								for (int j = 0; j < currentAttributes.GetCount(); j++)
								{
									if (j > 0)
									{
										attributes = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(attributes, " ", 356, 'ŝ');
									}
									SettingEntry attribute = (SettingEntry)currentAttributes.PeekItem(j);
									attributes = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] { attributes, attribute.GetCategory(), ":", attribute.GetKey(), "=\"", attribute.GetValue(), "\"" }, 401, 396);
								}
								TableInfoCollection.ClearList<ArrayList>(currentAttributes, 856, 895);
								string prefix = (StringIndexer.N<string, string>(af, ":", 382, 270) >= 0) ? BufferHelper.o(af, 0, StringIndexer.N<string, string>(af, ":", 562, 578)) : "";
								property.SetSourceText(attributes);
								property.SetHref(ad);
								property.SetNameValue(LookupNamespaceUri(prefix));
								string text = textValueBuffer.ToText();
								int num2 = StringIndexer.N<string, string>(text, ">", 317, 333) + 1;
								int num3 = IndexFinder.o<string, string>(text, "<", 1020, 'Ϛ');
								if (num2 > 0 && num3 > num2)
								{
									property.SetOwner(BufferHelper.o(text, num2, num3));
								}
								textValueBuffer = null;
							}
							else if (MelmeTro.unauth_rst.StringsEqual<string, string>(elementName, "DAV:displayname", 192, 189))
							{
								displayName = nameBuffer;
							}
							else if (MelmeTro.unauth_rst.StringsEqual<string, string>(elementName, "DAV:getcontentlanguage", 684, 721))
							{
								valueBuffer = nameBuffer;
							}
							else if (MelmeTro.unauth_rst.StringsEqual<string, string>(elementName, "DAV:getcontentlength", 203, 182))
							{
								state.third = nameBuffer;
							}
							else if (MelmeTro.unauth_rst.StringsEqual<string, string>(elementName, "DAV:getcontenttype", 931, 990))
							{
								contentType = nameBuffer;
							}
							else if (MelmeTro.unauth_rst.StringsEqual<string, string>(elementName, "DAV:getlastmodified", 244, 137))
							{
								lastModified = nameBuffer;
							}
						}
						catch (OpmlException)
						{
						}
					}
					else if (depth == 1 && state.fourth.ListingMode)
					{
						string name = ac + ad;
						if (name.Equals("DAV:collection"))
						{
							isCollection = true;
						}
					}
				}
				break;
			}
		}

		public override void HandleEntity(string ac, TextBuilder ad)
		{
			ad.SetLength(0);
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(ac, "lt", 141, 240))
			{
				ad.Append("<");
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(ac, "gt", 684, 721))
			{
				ad.Append(">");
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(ac, "amp", 215, 170))
			{
				ad.Append("&");
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(ac, "apos", 783, 882))
			{
				ad.Append("'");
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(ac, "quot", 416, 477))
			{
				ad.Append("\"");
			}
			else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(ac, "#", 37, 13))
			{
				try
				{
					char c = (char)IntParser.A<string>(BufferHelper.Substring2(ac, 1), 'ċ', 308);
					ad.Append(c);
				}
				catch (Exception)
				{
				}
			}
			if (ad.Length == 0)
			{
				ad.Append("&" + ac + ";");
			}
		}

		private string LookupNamespaceUri(string ac)
		{
			for (int i = 0; i < state.fourth.Properties.GetCount(); i++)
			{
				NamespaceDeclaration declaration = (NamespaceDeclaration)state.fourth.Properties.PeekItem(i);
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(declaration.GetPrefixName(), ac, 396, 497))
				{
					return declaration.GetNamespaceUri();
				}
			}
			return "";
		}

		protected internal string ParseStatusCode(string ac)
		{
			StringTokenizer tokenizer = new StringTokenizer(ac);
			try
			{
				tokenizer.NextToken();
				return tokenizer.NextToken();
			}
			catch (Exception)
			{
				return "200";
			}
		}

		protected internal string ParseStatusReason(string ac)
		{
			StringTokenizer tokenizer = new StringTokenizer(ac);
			try
			{
				tokenizer.NextToken();
				string code = tokenizer.NextToken();
				return BufferHelper.Substring2(ac, StringIndexer.N<string, string>(ac, code, 559, 607) + ValueHelper.MeasureStringLength<string>(code, 358, 371) + 1);
			}
			catch (Exception)
			{
				return "OK";
			}
		}

		public override void HandleNamespace(string ac, string ad)
		{
			EntryList declarations = state.fourth.Properties;
			bool flag = false;
			for (int i = 0; i < declarations.GetCount(); i++)
			{
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(((NamespaceDeclaration)declarations.PeekItem(i)).GetNamespaceUri(), ad, 670, 739))
				{
					flag = true;
				}
			}
			if (!flag)
			{
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(state.fourth.Properties, new NamespaceDeclaration(ad, ac), 181, '£');
			}
			int num = Frame.IndexOfItem<object, ArrayList>(pendingNodes, ac, '̶', 852);
			if (num < 0)
			{
				pendingNodes.AddItem(ac);
				namespaceUris.AddItem(ad);
			}
			else
			{
				namespaceUris.InsertAtIndex(ad, num);
			}
		}

		public override void HandleNamespaceText(string ac)
		{
			int num = Frame.IndexOfItem<object, ArrayList>(pendingNodes, ac, 'ɖ', 564);
			if (num > -1)
			{
				pendingNodes.RemoveAtIndex(num);
				namespaceUris.RemoveAtIndex(num);
			}
		}

		public override void HandleRawText(string ac)
		{
			if (nameBuffer != null)
			{
				nameBuffer.Append(ac);
			}
		}

		public override void HandleDeclarationText(string ac, string ad)
		{
			if (nameBuffer != null && MelmeTro.unauth_rst.StringsEqual<string, string>(ac, "EVDEFEN", 695, 714))
			{
				nameBuffer.Append(ad);
			}
		}
	}
	internal sealed class MultipartFormRequest : ClientBase
	{
		protected const int ActionReset = 0;

		protected internal const int ActionPrepare = 1;

		protected const int ActionFinish = 2;

		internal const int ModeUrlEncoded = 0;

		internal const int ModeMultipart = 1;

		internal const int ModeRaw = 2;

		private EntryList formVars;

		private ReportSink sink;

		internal sealed class UnsetState
		{
		    internal int start;
		    internal int length;
		    internal MimeMultipartWriter source;
		}

		private UnsetState state;

		public MultipartFormRequest(object ac, object ad)
			: base(ac, ad)
		{
			state = new UnsetState();
			state.start = 0;
			state.length = 0;
			formVars = new EntryList();
			state.source = null;
			sink = null;
			if (ac is ReportSink)
			{
				sink = (ReportSink)ac;
			}
			state.source = new MimeMultipartWriter(null, ad);
			state.source.SetMaxParts(-1);
		}

		public override void ReleaseResources(bool ac)
		{
			if (state.source != null)
			{
				state.source.Dispose();
			}
			base.ReleaseResources(ac);
		}

		public void AddFormVar(string ac, string ad)
		{
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(formVars, new TextAttachment(ac, ad), 1018, 'Ϭ');
		}

		public void ResetAction()
		{
			Perform(0);
		}

		public override void ResetState()
		{
			Perform(2);
		}

		public void BuildRequest()
		{
			Perform(1);
		}

		public void WriteRaw(string ac)
		{
			hR(ac);
			Perform(1);
		}

		private string BuildUrlEncodedData()
		{
			TextBuilder2 obj = new TextBuilder2();
			for (int i = 0; i < GetFormVarCount(); i++)
			{
				TextAttachment formVar = GetFormVar(i);
				obj.Append(BufferHelper.r(3, formVar.GetName()));
				obj.Append('=');
				obj.Append(BufferHelper.r(3, formVar.GetBoundary()));
				if (i < GetFormVarCount() - 1)
				{
					obj.Append('&');
				}
			}
			return obj.ToText();
		}

		public void Perform(int ac)
		{
			RunAction(ac);
		}

		protected internal override string ApplyConfigProperty(IConfigReader ac)
		{
			if (ac.r("usePlatformURLEncoder"))
			{
				if (ac.i())
				{
					return "false";
				}
			}
			else
			{
				return base.ApplyConfigProperty(ac);
			}
			return "";
		}

		public override void Ok(string ac)
		{
			hR(ac);
			hU(1);
		}

		public override void Os(string ac)
		{
			hR(ac);
			hU(3);
		}

		public override void OE(string ac)
		{
			hR(ac);
			hU(2);
		}

		public override void OH(string ac)
		{
			hR(ac);
			hU(6);
		}

		private void RunAction(int ac)
		{
			if (ac == 0)
			{
				hU(4);
				return;
			}
			object syncRoot = SyncRoot;
			ItemForwarder.EnterLock<object>(syncRoot, '˭', 645);
			try
			{
				if (state.start != 0)
				{
					throw new OpmlException(143, "Busy performing other action.");
				}
				state.start = ac;
			}
			finally
			{
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncRoot, 287, 279);
			}
			try
			{
				if (ac == 2)
				{
					TableInfoCollection.ClearList<ArrayList>(formVars, 185, 158);
					state.source.RunAction(5);
					hU(4);
					SetEncodingMode(0);
					return;
				}
				switch (state.length)
				{
				case 0:
					hd(BufferHelper.Ux(BuildUrlEncodedData()));
					hU(2);
					break;
				case 1:
				{
					state.source.RunAction(5);
					EntryList parts = state.source.GetPartsList();
					for (int i = 0; i < GetFormVarCount(); i++)
					{
						TextAttachment formVar = GetFormVar(i);
						formVar.SetBody(BufferHelper.Ux(formVar.GetBoundary()));
						formVar.SetTransferEncodingIndex(0);
						formVar.LoadHeaderText("Content-Disposition: form-data; name=\"" + formVar.GetName() + "\"\r\n");
						EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(parts, formVar, 772, '̒');
					}
					state.source.RunAction(4);
					hs("multipart/form-data; boundary=\"" + state.source.GetCurrentBoundary() + "\"");
					hd(state.source.GetCurrentPartBytes());
					hU(2);
					break;
				}
				case 2:
					hR(fQ() + "?" + BuildUrlEncodedData());
					hU(1);
					break;
				}
			}
			finally
			{
				syncRoot = SyncRoot;
				ItemForwarder.EnterLock<object>(syncRoot, 'ϒ', 954);
				try
				{
					state.start = 0;
				}
				finally
				{
					Monitor.Exit(syncRoot);
				}
			}
		}

		public int GetBusyState()
		{
			return state.start;
		}

		public void SetEncodingMode(int ac)
		{
			state.length = ac;
			switch (state.length)
			{
			case 0:
				hs("application/x-www-form-urlencoded");
				break;
			case 1:
				hs("multipart/form-data");
				break;
			case 2:
				hs("");
				break;
			}
		}

		public int GetEncodingMode()
		{
			return state.length;
		}

		public TextAttachment GetFormVar(int ac)
		{
			EnsureFormVar(ac);
			return (TextAttachment)formVars.GetItem(ac);
		}

		internal void EnsureFormVar(int ac)
		{
			if (ac < 0 || ac >= formVars.GetCount())
			{
				throw new OpmlException(202, "Invalid FormVarIndex.");
			}
			if (formVars.GetItem(ac) == null)
			{
				formVars.InsertAtIndex(new TextAttachment(), ac);
			}
		}

		public EntryList GetFormVars()
		{
			return formVars;
		}

		public int GetFormVarCount()
		{
			return formVars.GetCount();
		}

		public void SetFormVarCount(int ac)
		{
			if (ac < 0)
			{
				throw new OpmlException(202, "Invalid FormVarCount.");
			}
			formVars.TruncateTo(ac);
		}

		public override void RaiseConnectionError(int ac, string ad)
		{
			if (sink != null)
			{
				sink.OnProgressChanged(ac, ad);
			}
		}

		public override void RaiseStatus(string ac, int ad, string af, string aj)
		{
			if (sink != null)
			{
				sink.OnHeaderReceived(ac, ad, af);
			}
		}

		public override void ReportFlags(string ac, bool[] ad)
		{
			if (sink != null)
			{
				sink.OnFlagsReceived(ac, ad);
			}
		}

		public override void RaiseClosed(int ac, string ad)
		{
			base.RaiseClosed(ac, ad);
			if (sink != null)
			{
				sink.OnItemChanged(ac, ad);
			}
		}

		public override void ReportPair(string ac, string ad)
		{
			if (sink != null && PendingError == null)
			{
				sink.OnPairReceived(ac, ad);
			}
		}

		public override void ReportRecord(string ac, string ad, string af, string aj, string an, bool ap)
		{
			if (sink != null && PendingError == null)
			{
				sink.OnCertificateReceived(ac, ad, af, aj, an, ap);
			}
		}

		public override void OnProgress(int ac)
		{
			if (sink != null)
			{
				sink.OnCodeReceived(ac);
			}
		}

		public override void OnDataWritten(int ac, long ad, byte[] af)
		{
			if (sink != null)
			{
				sink.OnDataReceived(ac, ad, ((FileTransferClient)this).Segments[ac].S(ad), af);
			}
		}

		public override void OnFinished(int ac)
		{
			if (sink != null)
			{
				sink.OnStatusChanged(ac);
			}
		}

		public override void OnErrorReported(int ac, string ad)
		{
			if (sink != null)
			{
				sink.OnItemAdded(ac, ad);
			}
		}

		public override void ReportTriple(int ac, string ad, string af)
		{
			if (sink != null)
			{
				sink.OnTripleReceived(ac, ad, af);
			}
		}

		public override void ReportStatus(string ac, int ad, string af)
		{
			if (sink != null)
			{
				sink.OnErrorReceived(ac, ad, af);
			}
		}
	}
}
