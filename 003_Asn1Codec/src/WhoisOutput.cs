/*
 * Ties a markup parser and an XML text writer to one set of input and output settings. Reading
 * takes an input file, a supplied stream or the InputText string and feeds the text to the parser.
 * Every writing method goes through PrepareOutput, which starts the document on the first write
 * and stays idle until Finish or Initialize clears DocumentStarted. Parser and status events are
 * relayed to the owner when it implements IReportWriter. ApplySetting maps named configuration
 * keys onto parser options, writer options and the stream-closing flags.
 */
using System.IO;
using System.Text;

namespace Asn1Codec
{
	internal sealed class WhoisOutput : BufferDefaults, IPathHandler, IAddressSink
	{
		internal MarkupParser parser;
		private TextXmlWriter writer;
		private StringBuilder textBuffer;

		private string inputFile;

		private bool overwrite;

		private BufferedStreamBase outputStream;
		private IReportWriter reportWriter;

		private OutputSettings settings;

		/// <summary>
		/// Both stream-closing flags start true. A PgpException from Initialize is swallowed, so
		/// construction still completes with the values set here.
		/// </summary>
		public WhoisOutput(object owner, object context) : base(context)
		{
			settings = new OutputSettings();
			settings.Declaration = new XmlDeclaration();
			settings.InputText = "";
			textBuffer = new StringBuilder();
			inputFile = "";
			settings.OutputFile = "";
			settings.CloseInput = false;
			settings.Modified = false;
			settings.InputStream = null;
			outputStream = null;
			settings.CloseInputStream = true;
			settings.CloseOutputStream = true;
			DocumentStarted = false;

			reportWriter = null;
			if (owner is IReportWriter)
			{
				reportWriter = (IReportWriter) owner;
			}

			parser = new MarkupParser(this, context);
			writer = new TextXmlWriter(this, context);

			try
			{
				Initialize();
			}
			catch (PgpException)
			{
				return;
			}
		}

		/// <summary>
		/// Passes the open state to the parser and the writer before the base class handles it.
		/// </summary>
		public override void OnOpenChanged(bool value)
		{
			parser.OnOpenChanged(value);
			writer.OnOpenChanged(value);
			base.OnOpenChanged(value);
		}

		public bool IsComplete()
		{
			return parser.IsBuildingDom();
		}

		/// <summary>
		/// This toggles parser DOM building; the output overwrite flag is set through
		/// SetOverwrite8.
		/// </summary>
		public void SetOverwrite(bool value)
		{
			parser.SetBuildDom(value);
		}

		public string IsFlagSet()
		{
			return settings.InputText;
		}

		public void SetInputText(string value)
		{
			settings.InputText = value;
		}

		public string GetOutputText()
		{
			return TextCodec3.TrimNulTerminator(writer.GetCompressionId());
		}

		public void SetTextBuffer(string value)
		{
			textBuffer = new StringBuilder();
			textBuffer.Append(value);
		}

		public string GetInputFileName()
		{
			return inputFile;
		}

		public void WriteString(string value)
		{
			inputFile = value;
		}

		public string GetOutputFileName()
		{
			return settings.OutputFile;
		}

		public void SetFileHashAlgorithm(string value)
		{
			settings.OutputFile = value;
		}

		public bool GetOverwrite()
		{
			return overwrite;
		}

		public void SetOverwrite8(bool value)
		{
			overwrite = value;
		}

		public bool GetFlushOnEol()
		{
			return parser.IsUnbalancedAllowed();
		}

		public void SetFlushOnEol(bool value)
		{
			parser.SetUnbalancedAllowed(value);
		}

		/// <summary>
		/// Returns null when the parser's child nodes are not a NamespaceList, because it uses as.
		/// GetAttributeList and GetElementTree use casts instead, which throw.
		/// </summary>
		public NamespaceList GetCompressionId()
		{
			return parser.GetChildNodes() as NamespaceList;
		}

		public NamespaceList CreateElementList()
		{
			return new NamespaceList();
		}

		public string GetSignerCertificate()
		{
			return (string) parser.GetNodePrefix();
		}

		public void SetDtdFile(string value)
		{
			if (!TextCodec3.IsNullOrShort(value))
			{
				throw new PgpException(BufferDefaults.UnsupportedErrorCode, "Not yet implemented.");
			}
		}

		public string GetCharacterSet()
		{
			return (string) parser.GetNodeContent();
		}

		public string GetNewLineChars()
		{
			return parser.GetCurrentXPath();
		}

		public void SetIndentChars(string value)
		{
			parser.ValidateXPath(value);
		}

		public string GetIndentChars()
		{
			return (string) parser.GetNodeText();
		}

		public string GetPrefixChars()
		{
			return parser.GetNodeAttributes();
		}

		public void SetStoreName(string value)
		{
			if (!TextCodec3.IsNullOrShort(value))
			{
				throw new PgpException(BufferDefaults.UnsupportedErrorCode, "Not yet implemented.");
			}
		}

		public string GetNamespaceUri()
		{
			return (string) parser.GetNodeUri();
		}

		public void SetInputString(string value)
		{
			if (!TextCodec3.IsNullOrShort(value))
			{
				throw new PgpException(BufferDefaults.UnsupportedErrorCode, "Not yet implemented.");
			}
		}

		public string GetCurrentPath()
		{
			return parser.GetNodeKey();
		}

		public void SetStylesheet(string value)
		{
			if (!TextCodec3.IsNullOrShort(value))
			{
				throw new PgpException(BufferDefaults.UnsupportedErrorCode, "Not yet implemented.");
			}
		}

		public NamespaceList GetAttributeList()
		{
			return (NamespaceList) parser.GetNamespaceList();
		}

		public NamespaceList GetElementTree()
		{
			return (NamespaceList) parser.GetNodeList();
		}

		public XmlDeclaration GetFormatSettings()
		{
			return settings.Declaration;
		}

		public void SetFormatSettings(XmlDeclaration value)
		{
			settings.Declaration = value;
		}

		/// <summary>
		/// Clears the input text, the file names, the declaration and the overwrite flag, and
		/// resets the parser and writer. Both stream-closing flags and any supplied input or output
		/// stream are kept.
		/// </summary>
		public void Initialize()
		{
			settings.InputText = "";
			textBuffer = new StringBuilder();
			inputFile = "";
			settings.OutputFile = "";
			settings.Declaration.Reset();
			overwrite = false;
			settings.CloseInput = false;
			settings.Modified = false;
			DocumentStarted = false;
			parser.FinishNode();
			writer.CloseOutput();
		}

		public void ReadInputFile()
		{
			// The stream path is taken when a stream was supplied or base.SetInputString returns a
			// positive value for the file name. Otherwise the whole InputText string goes to the
			// parser at once.
			if (settings.InputStream != null || base.SetInputString(inputFile) > 0)
			{
				try
				{
					parser.FinishNode();
					// A named file wins over a supplied stream: it replaces InputStream and is
					// always closed afterwards. A supplied stream is closed only when
					// CloseInputStream is set.
					if (base.SetInputString(inputFile) > 0)
					{
						settings.InputStream = new FileBackedStream(inputFile);
						settings.CloseInput = true;
					}
					else
					{
						settings.CloseInput = settings.CloseInputStream;
					}

					TextReader reader = HashtableUtil.CreateReader(settings.InputStream, base.Mapper.GetCharset());
					// Each read returns up to 131072 characters, and each block goes to the parser
					// as it arrives, so a 300000-character input needs at least three parser
					// calls.
					char[] buffer = new char[131072];
					int totalChars;
					while ((totalChars = reader.Read(buffer, 0, buffer.Length)) > 0)
					{
						string s = new string(buffer, 0, totalChars);
						parser.WriteName(s);
					}
				}
				catch (IOException ee1)
				{
					// IO failures are reported as PgpException code 305, with the input file's
					// name in the message.
					PgpException ee = new PgpException(305, "Can't read file \"" + inputFile + "\": " + PgpException.Describe(ee1));
					throw ee;
				}
				finally
				{
					// InputStream is cleared after closing, so the next read cannot pick up a
					// closed stream.
					if (settings.CloseInput && (settings.InputStream != null))
					{
						try
						{
							settings.InputStream.Close();
						}
						catch (IOException)
						{
						}

						settings.InputStream = null;
					}
				}
			}
			else
			{
				parser.WriteName(settings.InputText);
			}
		}

		/// <summary>
		/// Ends every open element and clears DocumentStarted, so the next writing method starts a
		/// new document through PrepareOutput.
		/// </summary>
		public void Finish()
		{
			writer.EndAllElements();
			DocumentStarted = false;
		}

		/// <summary>
		/// Each writing method below first calls PrepareOutput, so whichever runs first creates the
		/// output and writes any declaration. This one starts an element named name in namespace
		/// ns.
		/// </summary>
		public void WriteAttribute(string name, string ns)
		{
			PrepareOutput();
			writer.WriteStartElement(name, ns);
		}

		public void CloseElement()
		{
			PrepareOutput();
			writer.WriteEndElement();
		}

		/// <summary>
		/// Adds the attribute name in ns with the given value through WriteAttributeString.
		/// </summary>
		public void WriteElement(string name, string ns, string value)
		{
			PrepareOutput();
			writer.WriteAttributeString(name, ns, value);
		}

		public void WriteText(string value)
		{
			PrepareOutput();
			writer.WriteEvdeFen(value);
		}

		public void WriteComment2(string elem)
		{
			PrepareOutput();
			writer.WriteComment(elem);
		}

		/// <summary>
		/// Writes a complete element with text content through WriteElementString.
		/// </summary>
		public void WriteDocType(string attr, string ns, string value)
		{
			PrepareOutput();
			writer.WriteElementString(attr, ns, value);
		}

		public void WriteEvdeFen2(string value)
		{
			PrepareOutput();
			writer.WriteRaw(value);
		}

		public void WriteRaw(string elem)
		{
			PrepareOutput();
			writer.WriteString(elem);
		}

		public void WriteBinary(string value)
		{
			throw new PgpException(BufferDefaults.UnsupportedErrorCode, "Not yet implemented.");
		}

		public void WriteEntityReference()
		{
			throw new PgpException(BufferDefaults.UnsupportedErrorCode, "Not yet implemented.");
		}

		public void WriteTimestamp(string value)
		{
			throw new PgpException(BufferDefaults.UnsupportedErrorCode, "Not yet implemented.");
		}

		public void AddPrefix(string value)
		{
			parser.LoadText(value);
		}

		public void AddNamespace(string value)
		{
			parser.CaptureNode(value);
		}

		/// <summary>
		/// A stream set here is read when ReadInputFile finds no input file, and it is closed
		/// afterwards only if CloseInputStream is true.
		/// </summary>
		public void SetSourceStream(BufferedStreamBase value)
		{
			settings.InputStream = value;
		}

		/// <summary>
		/// Handed to the writer only when PrepareOutput starts a document, so later changes apply
		/// after Finish.
		/// </summary>
		public void SetCurrentStream(BufferedStreamBase value)
		{
			outputStream = value;
		}

		/// <exception cref="PgpException"></exception>
		public bool IsValidName(string value)
		{
			return parser.HasXPathNode(value);
		}

		/// <exception cref="PgpException"></exception>
		public bool IsValidChar(string value)
		{
			return parser.HasXPathTarget(value);
		}

		public string ResolveNamespace(string value)
		{
			return (string) parser.GetAttributeOrEmpty(value);
		}

		public void ResetReader()
		{
			parser.EndDocument();
		}

		/// <summary>
		/// Each key follows one pattern: without a value it returns the current setting as text,
		/// and with a value it stores the setting and returns the empty string. Results are built
		/// by concatenating with "", so a bool reads back as "True" or "False". HTMLComments,
		/// ErrorOnEmptyAttr and CheckPendingException go to the parser's own ApplySetting, and
		/// unknown keys go to the base class.
		/// </summary>
		protected internal override string ApplySetting(ConfigEntry2 cmds)
		{
			if (cmds.Is("IgnoreBadAttributePrefixes"))
			{
				if (!cmds.HasValue())
				{
					return "" + parser.GetSignerCertificate();
				}
				else
				{
					parser.SetIgnoreBadAttributePrefixes(cmds.GetBool());
				}
			}
			else if (cmds.Is("IgnoreBadElementPrefixes"))
			{
				if (!cmds.HasValue())
				{
					return "" + parser.IsFlagSet();
				}
				else
				{
					parser.SetIgnoreBadElementPrefixes(cmds.GetBool());
				}
			}
			else if (cmds.Is("CacheContent"))
			{
				if (!cmds.HasValue())
				{
					return "" + parser.IsCachingContent();
				}
				else
				{
					parser.SetCachingContent(cmds.GetBool());
				}
			}
			else if (cmds.Is("HTMLComments"))
			{
				return parser.ApplySetting(cmds);
			}
			else if (cmds.Is("ResolveXPathOnSet"))
			{
				if (!cmds.HasValue())
				{
					return "" + parser.IsResolveXPathOnSet();
				}
				else
				{
					parser.SetResolveXPathOnSet(cmds.GetBool());
				}
			}

			else if (cmds.Is("CustomNamespace"))
			{
				if (!cmds.HasValue())
				{
					return "";
				}
				else
				{
					parser.SetPassword(cmds.GetValue());
				}
			}

			else if (cmds.Is("PreserveWhitespace"))
			{
				if (!cmds.HasValue())
				{
					return "" + parser.IsPreservingWhitespace();
				}
				else
				{
					parser.SetPreserveWhitespace(cmds.GetBool());
				}
			}

			else if (cmds.Is("ErrorOnEmptyAttr"))
			{
				return parser.ApplySetting(cmds);
			}

			else if (cmds.Is("HasXPath") && cmds.HasValue())
			{
				// Reached only when HasXPath comes with a value. HasXPath, XContents and RawText
				// without a value fall through the remaining keys to the base class.
				return "" + parser.HasXPathNode(cmds.GetValue());
			}

			else if (cmds.Is("CheckPendingException"))
			{
				return parser.ApplySetting(cmds);
			}

			else if (cmds.Is("AllowLeadingDigit"))
			{
				if (!cmds.HasValue())
				{
					return "" + parser.IsLeadingDigitAllowed();
				}
				else
				{
					parser.SetLeadingDigitAllowed(cmds.GetBool());
				}
			}

			else if (cmds.Is("FlushOnEOL"))
			{
				if (!cmds.HasValue())
				{
					return "" + parser.IsBufferMode();
				}
				else
				{
					parser.SetBufferMode(cmds.GetBool());
				}
			}

			else if (cmds.Is("XContents") && cmds.HasValue())
			{
				return parser.GetNodeValue();
			}

			else if (cmds.Is("CloseInputStreamAfterProcess"))
			{
				// Consulted only when ReadInputFile reads a supplied stream; a named file's stream
				// is always closed.
				if (!cmds.HasValue())
				{
					return "" + settings.CloseInputStream;
				}
				else
				{
					settings.CloseInputStream = cmds.GetBool();
				}
			}
			else if (cmds.Is("CloseStream") || cmds.Is("CloseOutputStreamAfterProcess"))
			{
				// Both key names control one flag, which PrepareOutput passes to
				// writer.SetOverwrite when a document starts.
				if (!cmds.HasValue())
				{
					return "" + settings.CloseOutputStream;
				}
				else
				{
					settings.CloseOutputStream = cmds.GetBool();
				}
			}

			else if (cmds.Is("QuoteChar"))
			{
				if (!cmds.HasValue())
				{
					return "" + writer.GetQuoteChar();
				}
				else
				{
					// Only the first character of the value is used.
					writer.SetQuoteChar(cmds.GetValue()[0]);
				}
			}

			else if (cmds.Is("EOL"))
			{
				if (!cmds.HasValue())
				{
					return "" + writer.IsFlagSet();
				}
				else
				{
					writer.SetNewLineChars(cmds.GetValue());
				}
			}

			else if (cmds.Is("Indent"))
			{
				if (!cmds.HasValue())
				{
					return "" + writer.GetIndentChars();
				}
				else
				{
					writer.SetIndentChars(cmds.GetValue());
				}
			}

			else if (cmds.Is("ExtraSpaceChars"))
			{
				if (!cmds.HasValue())
				{
					return "" + parser.GetExtraNameChars();
				}
				else
				{
					// ExtraSpaceChars maps to the parser's extra-name characters, while
					// ExtraNameChars below maps to its source URI.
					parser.SetExtraNameChars(cmds.GetValue());
				}
			}
			else if (cmds.Is("ExtraNameChars"))
			{
				if (!cmds.HasValue())
				{
					return "" + parser.GetSourceUri();
				}
				else
				{
					parser.SetSourceUri(cmds.GetValue());
				}
			}
			else if (cmds.Is("Offset"))
			{
				// Offset is read-only: a supplied value is ignored and the empty string is
				// returned.
				if (!cmds.HasValue())
				{
					return "" + parser.GetElementDepth();
				}
			}
			else if (cmds.Is("IncludeElementPrefix"))
			{
				if (!cmds.HasValue())
				{
					return "" + parser.IsCaseSensitive();
				}
				else
				{
					// IncludeElementPrefix reads IsCaseSensitive but writes through SetVerifying.
					parser.SetVerifying(cmds.GetBool());
				}
			}

			else if (cmds.Is("DisableEvalEntityEvent"))
			{
				if (!cmds.HasValue())
				{
					return "" + parser.IsEntityDecodingDisabled();
				}
				else
				{
					parser.SetEntityDecodingDisabled(cmds.GetBool());
				}
			}

			else if (cmds.Is("FireAttributeEvent"))
			{
				if (!cmds.HasValue())
				{
					return "" + parser.IsFragmentMode();
				}
				else
				{
					parser.SetFragmentMode(cmds.GetBool());
				}
			}

			else if (cmds.Is("StringProcessingOptions"))
			{
				if (!cmds.HasValue())
				{
					return "" + parser.GetCompressionId();
				}
				else
				{
					parser.SetCurrentPosition(cmds.GetInt());
				}
			}

			else if (cmds.Is("RawText") && cmds.HasValue())
			{
				return parser.GetCurrentText();
			}
			else
			{
				return base.ApplySetting(cmds);
			}

			return "";
		}

		private void PrepareOutput()
		{
			// The body runs once per document, because DocumentStarted is set at its end.
			if (!DocumentStarted)
			{
				// Refuses to start with code 304 when the named output file exists and overwrite
				// is false, before anything is written.
				if (base.SetInputString(settings.OutputFile) > 0)
				{
					ByteEncoder output = new ByteEncoder(settings.OutputFile);
					if (!overwrite && output.Exists())
					{
						throw new PgpException(304, "OutputFile already exists and Overwrite is False.");
					}
				}

				writer.SetOutputPath(settings.OutputFile);
				writer.SetBaseStream(outputStream);
				writer.SetOverwrite(settings.CloseOutputStream);
				// The declaration is written only when a version is set. Its encoding flag is true
				// when TextCodec3.IsNullOrShort rejects the encoding.
				if (!settings.Declaration.IsVersionEmpty())
				{
					writer.WriteXmlDeclaration(settings.Declaration.GetVersion(), !TextCodec3.IsNullOrShort(settings.Declaration.GetEncoding()), settings.Declaration.IsStandalone());
				}

				DocumentStarted = true;
			}
		}

		/// <summary>
		/// The methods from here on relay events to the owner when it implements IReportWriter and
		/// drop them otherwise.
		/// </summary>
		public void ForwardEntity(string value)
		{
			if (reportWriter != null)
			{
				reportWriter.OnEntity(value);
			}
		}

		public void WriteAttributeValue(string name, string value)
		{
			if (reportWriter != null)
			{
				reportWriter.OnAttributeValue(name, value);
			}
		}

		public void WriteEvdeFen(string value)
		{
			if (reportWriter != null)
			{
				reportWriter.OnEvdeFen(value);
			}
		}

		public void ForwardComment(string value)
		{
			if (reportWriter != null)
			{
				reportWriter.OnForwardedComment(value);
			}
		}

		public void WriteArray(string name, string[] attrNames)
		{
			if (reportWriter != null)
			{
				reportWriter.OnArray(name, attrNames);
			}
		}

		public void WriteEntity(string name, string localName, string prefix, bool flag)
		{
			if (reportWriter != null)
			{
				reportWriter.OnEntityDeclaration(name, localName, prefix, flag);
			}
		}

		public void WriteStartElement(string name, string localName, string prefix, bool flag)
		{
			if (reportWriter != null)
			{
				reportWriter.OnStartElement(name, localName, prefix, flag);
			}
		}

		public void AddProcessingInstruction(string value)
		{
			if (reportWriter != null)
			{
				reportWriter.OnProcessingInstruction(value);
			}
		}

		public void WriteAttribute(string value)
		{
			if (reportWriter != null)
			{
				reportWriter.OnAttribute(value);
			}
		}

		public void WriteDeclaration(string name, string value)
		{
			if (reportWriter != null)
			{
				reportWriter.OnDeclaration(name, value);
			}
		}

		public void WriteComment(string text)
		{
			if (reportWriter != null)
			{
				reportWriter.OnComment(text);
			}
		}

		public override void ReportMessage(int code, string text)
		{
			if (reportWriter != null)
			{
				reportWriter.OnMessage(code, text);
			}
		}

		public void OnWhitespace(string value)
		{
			if (reportWriter != null)
			{
				reportWriter.OnWhitespace(value);
			}
		}
	}
}
