/*
 * Takes XML input from a string, a file or a supplied reader stream and feeds it to an XmlParser.
 * It also writes XML output through an IndentingXmlWriter and forwards parser events to an
 * optional IXmlListener. The parser (Owner), the writer (Context), the file paths, the streams and
 * the flags all live in one state struct that Reset clears between runs. LoadInput pushes input
 * into the parser in chunks. The Write* methods set up the output on first use through
 * EnsureOutputStarted, and Finish ends that output so the next write sets it up again.
 * ApplyConfigProperty maps named config properties onto the parser, the writer or local flags.
 */
using System.IO;
using System.Text;

namespace Asn1Codec
{
	internal sealed partial class OutputWriter : SessionBase, IPathSink, IOutputOptions
	{
		/// <summary>
		/// Text that LoadInput feeds straight to the parser when neither a reader stream nor an
		/// input file name is set; SetContent replaces it and Reset empties it.
		/// </summary>
		private string inputText;

		private StringBuilder outputBuffer;

		/// <summary>
		/// Set to false in the constructor and in Reset.
		/// </summary>
		private bool processed;

		/// <summary>
		/// Starts true and is changed by the CloseStream or CloseOutputStreamAfterProcess config
		/// property; EnsureOutputStarted passes it to the writer's SetIndenting.
		/// </summary>
		private bool closeOutputStream;

		/// <summary>
		/// Lets EnsureOutputStarted run its one-time output setup only before the first write;
		/// Finish and Reset clear it so the setup runs again.
		/// </summary>
		private bool outputStarted;

		/// <summary>
		/// Shared run state: Name is the input file, Label the output file, FirstKey and SecondKey
		/// the reader and writer streams, Owner the parser, Context the writer and Target the
		/// optional listener.
		/// </summary>
		private EvdeFen.Functions.SMALLDATETIMEFROMPARTS.DateParseState state;

		/// <summary>
		/// IsActive starts true, so a reader stream given through SetReader is closed after
		/// LoadInput unless config turns that off.
		/// </summary>
		public OutputWriter(object listener, object settings) : base(settings)
		{
			this.ActiveMatcher = new XmlDeclaration();
			inputText = "";
			outputBuffer = new StringBuilder();
			state.Name = "";
			state.Label = "";
			state.IsClosed = false;
			processed = false;
			state.FirstKey = null;
			state.SecondKey = null;
			state.IsActive = true;
			closeOutputStream = true;
			outputStarted = false;
			state.Target = null;

			// Any other listener type leaves Target null, and every event forwarder below then
			// does nothing.
			if (listener is IXmlListener)
			{
				state.Target = (IXmlListener)listener;
			}

			// The parser and the writer both take this object, so their callbacks reach the
			// forwarding methods at the end of this class.
			state.Owner = new XmlParser(this, settings);
			state.Context = new IndentingXmlWriter(this, settings);

			// An OpmlException from the first Reset is swallowed, so construction still succeeds.
			try
			{
				Reset();
			}
			catch (OpmlException)
			{
			}
		}

		/// <summary>
		/// Disposes the parser and releases the writer before the base class releases its own
		/// resources.
		/// </summary>
		public override void ReleaseResources(bool disposing)
		{
			state.Owner.Dispose();
			state.Context.ReleaseResources(disposing);

			base.ReleaseResources(disposing);
		}

		public bool HasFlag()
		{
			return state.Owner.GetBuildDomFlag();
		}
		
		public void SetFlag(bool value)
		{
			state.Owner.SetBuildDomFlag(value);
		}
		
		public string GetContent()
		{
			return inputText;
		}
		
		public void SetContent(string value)
		{
			inputText = value;
		}
		
		public string IsWindowsPlatform()
		{
			return BufferHelper.UI(state.Context.GetBytes());
		}
		
		/// <summary>
		/// Replaces the buffer with a new one that holds only value, so earlier content is dropped.
		/// </summary>
		public void AppendContent(string value)
		{
			outputBuffer = new StringBuilder();
			outputBuffer.Append(value);
		}
		
		public string GetInputFile()
		{
			return state.Name;
		}
		
		public void SetInputFile(string value)
		{
			state.Name = value;
		}
		
		public string IsRunningOnMono()
		{
			return state.Label;
		}
		
		public void SetOutputFile(string value)
		{
			state.Label = value;
		}
		
		/// <summary>
		/// EnsureOutputStarted reads this flag: when it is false, an existing output file stops the
		/// first write with an exception.
		/// </summary>
		public bool IsOverwrite()
		{
			return state.IsReady;
		}
		
		public void SetOverwrite(bool value)
		{
			state.IsReady = value;
		}
		
		public bool GetError()
		{
			return state.Owner.GetDocumentFlag();
		}
		
		public void SetTrimming(bool value)
		{
			state.Owner.SetDocumentFlag(value);
		}
		
		public ObjectStack2 GetTimeout2()
		{
			return state.Owner.GetChildNodes();
		}
		
		public EntryList CreateEntries()
		{
			return new EntryList();
		}
		
		public string GetLineEnding()
		{
			return state.Owner.GetNodeValueText();
		}
		
		/// <summary>
		/// Null or empty is accepted and ignored; any other value throws OpmlException 702.
		/// ValidateEncoding, ValidateMode and ValidateOption follow the same rule.
		/// </summary>
		public void ValidateUnsupported(string value)
		{
			if (!BufferHelper.IsNullOrEmpty(value))
			{
				throw new OpmlException(702, "Not yet implemented.");
			}
		}
		
		public string GetPrefix()
		{
			return state.Owner.GetNodeLabel();
		}
		
		public string GetDelimiter()
		{
			return state.Owner.GetCurrentName();
		}
		
		public void SetDelimiter(string value)
		{
			state.Owner.CheckXPath(value);
		}
		
		public string GetSeparator()
		{
			return state.Owner.GetNodeQName();
		}
		
		public string GetEncoding()
		{
			return state.Owner.GetNodeNamespace();
		}
		
		public void ValidateEncoding(string value)
		{
			if (!BufferHelper.IsNullOrEmpty(value))
			{
				throw new OpmlException(702, "Not yet implemented.");
			}
		}
		
		public string GetComment()
		{
			return state.Owner.GetNodeData();
		}
		
		public void ValidateMode(string value)
		{
			if (!BufferHelper.IsNullOrEmpty(value))
			{
				throw new OpmlException(702, "Not yet implemented.");
			}
		}
		
		public string GetHeader()
		{
			return state.Owner.GetNodeInfo();
		}
		
		public void ValidateOption(string value)
		{
			if (!BufferHelper.IsNullOrEmpty(value))
			{
				throw new OpmlException(702, "Not yet implemented.");
			}
		}
		
		public ObjectStack2 GetAttributes()
		{
			return state.Owner.GetNamespaceList();
		}
		
		public ObjectStack2 GetChildren()
		{
			return state.Owner.GetCurrentNodes();
		}

		public XmlDeclaration GetPolicy()
		{
			return this.ActiveMatcher;
		}

		public void SetPolicy(XmlDeclaration value)
		{
			this.ActiveMatcher = value;
		}

		/// <summary>
		/// Returns to the state after construction but keeps the listener, the policy object, both
		/// streams and the close and overwrite-related config flags; IsReady (Overwrite) is
		/// cleared.
		/// </summary>
		public void Reset()
		{
			inputText = "";
			outputBuffer = new StringBuilder();
			state.Name = "";
			state.Label = "";

			// The policy object is reset along with the session, so a policy set through SetPolicy
			// is kept but its state starts over.
			this.ActiveMatcher.Reset();

			state.IsReady = false;
			state.IsClosed = false;
			processed = false;
			outputStarted = false;

			// The parser document is reset and GetRecordFile is called on the writer, so no output
			// from the last run carries into the next.
			state.Owner.ResetDocument();
			state.Context.GetRecordFile();
		}

		/// <summary>
		/// Uses inputText unless a reader stream or an input file name is present. A file is opened
		/// by name and always closed afterward, while a supplied stream is closed only when
		/// IsActive (CloseInputStreamAfterProcess) is true. In both cases the stream reference is
		/// cleared.
		/// </summary>
		public void LoadInput()
		{
			char[] buffer;

			int count;
			TextReader reader;

			// With no stream and no file name, the whole of inputText goes to the parser in one
			// call, and the parser document is not reset first.
			if (state.FirstKey == null && !(this.GetLength(state.Name) > 0))
			{
				state.Owner.WriteTextString(inputText);

				return;
			}

			try
			{
				try
				{
					state.Owner.ResetDocument();

					// A file name takes precedence over a stream set through SetReader; the file
					// reader replaces FirstKey.
					if (this.GetLength(state.Name) > 0)
					{
						state.FirstKey = new FileStreamReader(state.Name);
						state.IsClosed = true;
					}
					else
					{
						// A caller-supplied stream is closed afterward only if
						// CloseInputStreamAfterProcess is true.
						state.IsClosed = state.IsActive;
					}

					reader = SocketHelper.a(state.FirstKey, base.Settings.P());

					// Reads in 131072-character chunks; each chunk becomes its own string, so the
					// parser may see text split at any point, including inside a tag.
					buffer = new char[131072];

					// Read returns 0 at end of input, which ends the loop.
					while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
					{
						string text = new string(buffer, 0, count);

						state.Owner.WriteTextString(text);
					}
				}
				catch (IOException ex)
				{
					// Read failures come back as OpmlException 305 with the file name and the I/O
					// error text.
					throw new OpmlException(305, "Can't read file \"" + state.Name + "\": " + OpmlException.GetErrorText(ex));
				}
			}
			finally
			{
				// Runs on success and on failure. Errors from closing are ignored, and FirstKey is
				// cleared so the next LoadInput does not reuse a closed stream.
				if (state.IsClosed && state.FirstKey != null)
				{
					try
					{
						state.FirstKey.Close();
					}
					catch (IOException)
					{
					}
					state.FirstKey = null;
				}
			}
		}

		/// <summary>
		/// Ends the writer's output through GetSyncRoot and clears outputStarted, so the next write
		/// call sets up output again with the current file, stream and policy.
		/// </summary>
		public void Finish()
		{
			state.Context.GetSyncRoot();
			
			outputStarted = false;
		}

		/// <summary>
		/// Each write method below first makes sure output is set up and then hands its arguments
		/// to one writer method; the writer method named in each body is the one that actually
		/// runs.
		/// </summary>
		public void WriteAttribute(string name, string value)
		{
			EnsureOutputStarted();
			
			state.Context.WriteStartAttribute(name, value);
		}

		public void WriteStartDocument()
		{
			EnsureOutputStarted();
			
			state.Context.WriteEndAttribute();
		}

		public void WriteQualifiedElement(string prefix, string name, string value)
		{
			EnsureOutputStarted();
			
			state.Context.WriteOrReplaceAttribute(prefix, name, value);
		}

		public void WriteText2(string text)
		{
			EnsureOutputStarted();
			
			state.Context.SetCharset(text);
		}

		public void WriteComment(string text)
		{
			EnsureOutputStarted();
			
			state.Context.WriteComment(text);
		}
		
		public void WriteAttributeNs(string prefix, string name, string value)
		{
			EnsureOutputStarted();
			
			state.Context.WriteAttributeString(prefix, name, value);
		}

		public void WriteDocType(string text)
		{
			EnsureOutputStarted();
			
			state.Context.ParseNumber(text);
		}
		
		public void WriteEntityRef(string text)
		{
			EnsureOutputStarted();
			
			state.Context.WriteString(text);
		}
		
		/// <summary>
		/// WriteEvdeFen, WriteEndAttribute and WriteEntity always throw OpmlException 702 and write
		/// nothing.
		/// </summary>
		public void WriteEvdeFen(string text)
		{
			throw new OpmlException(702, "Not yet implemented.");
		}

		public void WriteEndAttribute()
		{
			throw new OpmlException(702, "Not yet implemented.");
		}

		public void WriteEntity(string text)
		{
			throw new OpmlException(702, "Not yet implemented.");
		}

		/// <summary>
		/// Configure and Flush pass text to the parser's DOM-building calls and do not touch the
		/// output writer.
		/// </summary>
		public void Configure(string text)
		{
			state.Owner.BuildDomFromString(text);
		}

		public void Flush(string text)
		{
			state.Owner.BuildDomNode(text);
		}

		/// <summary>
		/// The stream is read by the next LoadInput unless an input file name is also set, because
		/// the file takes precedence.
		/// </summary>
		public void SetReader(StreamAdapter stream)
		{
			state.FirstKey = stream;
		}

		/// <summary>
		/// Takes effect only when output is next set up, because EnsureOutputStarted passes
		/// SecondKey to the writer only once per output run.
		/// </summary>
		public void SetWriter(StreamAdapter stream)
		{
			state.SecondKey = stream;
		}

		public bool HasAttribute(string xpath)
		{
			return state.Owner.HasXPathNode(xpath);
		}

		public bool IsAllowed(string xpath)
		{
			return state.Owner.IsValidXPath(xpath);
		}

		public string GetLocalName(string name)
		{
			return state.Owner.GetAttributeText(name);
		}

		public void Clear()
		{
			state.Owner.EndElementNow();
		}

		/// <summary>
		/// Property names are tested in a fixed order through config.r, and the first one that
		/// holds picks the branch. Within most branches config.i() chooses between putting the
		/// current setting into og as a string and applying a value from config. A name that no
		/// branch takes is handed to the base class.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader config)
		{
			string og = "";

			if (config.r("IgnoreBadAttributePrefixes"))
			{
				if (config.i())
				{
					og = "" + state.Owner.GetCharset();
				}
				else
				{
					state.Owner.SetIgnoreAttributePrefixes(config.a());
				}
			}
			else
			{
				if (config.r("IgnoreBadElementPrefixes"))
				{
					if (config.i())
					{
						og = "" + state.Owner.GetBufferSize();
					}
					else
					{
						state.Owner.SetKeepText(config.a());
					}
				}
				else
				{
					if (config.r("CacheContent"))
					{
						if (config.i())
						{
							og = "" + state.Owner.HasContentCapture();
						}
						else
						{
							state.Owner.SetContentCapture(config.a());
						}
					}
					else
					{
						if (config.r("HTMLComments"))
						{
							og = state.Owner.ApplySetting(config);
						}
						else
						{
							if (config.r("ResolveXPathOnSet"))
							{
								if (config.i())
								{
									og = "" + state.Owner.GetResolveXPathOnSet();
								}
								else
								{
									state.Owner.SetResolveXPathOnSet(config.a());
								}
							}
							else
							{
								if (config.r("CustomNamespace"))
								{
									if (config.i())
									{
										og = "";
									}
									else
									{
										state.Owner.AddCustomNamespaces(config.K());
									}
								}
								else
								{
									if (config.r("PreserveWhitespace"))
									{
										if (config.i())
										{
											og = "" + state.Owner.IsShiftJis();
										}
										else
										{
											state.Owner.SetPreserveWhitespace(config.a());
										}
									}
									else
									{
										if (config.r("ErrorOnEmptyAttr"))
										{
											og = state.Owner.ApplySetting(config);
										}
										else
										{
											// HasXPath has only a form where config.i() is false;
											// if config.i() is true, the test fails and the later
											// names are tried, so the call may reach the base
											// class.
											if (config.r("HasXPath") && !config.i())
											{
												og = "" + state.Owner.HasXPathNode(config.K());
											}
											else
											{
												if (config.r("CheckPendingException"))
												{
													og = state.Owner.ApplySetting(config);
												}
												else
												{
													if (config.r("AllowLeadingDigit"))
													{
														if (config.i())
														{
															og = "" + state.Owner.GetAllowLeadingDigit();
														}
														else
														{
															state.Owner.SetAllowLeadingDigit(config.a());
														}
													}
													else
													{
														if (config.r("FlushOnEOL"))
														{
															if (config.i())
															{
																og = "" + state.Owner.GetPreserveFlag();
															}
															else
															{
																state.Owner.SetPreserveFlag(config.a());
															}
														}
														else
														{
															// XContents and RawText are handled only when
															// config.i() is true; otherwise the later tests run.
															if (config.r("XContents") && config.i())
															{
																og = state.Owner.GetNodeBaseName();
															}
															else
															{
																if (config.r("CloseInputStreamAfterProcess"))
																{
																	if (config.i())
																	{
																		og = "" + state.IsActive;
																	}
																	else
																	{
																		state.IsActive = config.a();
																	}
																}
																else
																{
																	// Both property names refer to the same
																	// closeOutputStream flag.
																	if (config.r("CloseStream") || config.r("CloseOutputStreamAfterProcess"))
																	{
																		if (config.i())
																		{
																			og = "" + closeOutputStream;
																		}
																		else
																		{
																			closeOutputStream = config.a();
																		}
																	}
																	else
																	{
																		if (config.r("QuoteChar"))
																		{
																			if (config.i())
																			{
																				og = "" + state.Context.IsWindowsPlatform();
																			}
																			else
																			{
																				// Only element 0 of config.K() is passed on as the
																				// quote character.
																				state.Context.SetQuoteChar(config.K()[0]);
																			}
																		}
																		else
																		{
																			if (config.r("EOL"))
																			{
																				if (config.i())
																				{
																					og = "" + state.Context.GetError();
																				}
																				else
																				{
																					state.Context.ParseInteger(config.K());
																				}
																			}
																			else
																			{
																				if (config.r("Indent"))
																				{
																					if (config.i())
																					{
																						og = "" + state.Context.GetIndentChars();
																					}
																					else
																					{
																						state.Context.ToCharSequence(config.K());
																					}
																				}
																				else
																				{
																					if (config.r("ExtraSpaceChars"))
																					{
																						if (config.i())
																						{
																							og = state.Owner.GetEmptyText();
																						}
																						else
																						{
																							state.Owner.AppendEmptyText(config.K());
																						}
																					}
																					else
																					{
																						if (config.r("ExtraNameChars"))
																						{
																							if (config.i())
																							{
																								og = state.Owner.GetDefaultNamespaceText();
																							}
																							else
																							{
																								state.Owner.AppendDefaultNamespace(config.K());
																							}
																						}
																						else
																						{
																							// Offset can only be read; the other form matches
																							// here, changes nothing and returns an empty og.
																							if (config.r("Offset"))
																							{
																								if (config.i())
																								{
																									og = "" + state.Owner.GetPosition();
																								}
																							}
																							else
																							{
																								if (config.r("IncludeElementPrefix"))
																								{
																									if (config.i())
																									{
																										og = "" + state.Owner.GetKeepPrefixes();
																									}
																									else
																									{
																										state.Owner.SetKeepPrefixes(config.a());
																									}
																								}
																								else
																								{
																									if (config.r("DisableEvalEntityEvent"))
																									{
																										if (config.i())
																										{
																											og = "" + state.Owner.GetDisableEntityEvent();
																										}
																										else
																										{
																											state.Owner.SetDisableEntityEvent(config.a());
																										}
																									}
																									else
																									{
																										if (config.r("FireAttributeEvent"))
																										{
																											if (config.i())
																											{
																												og = "" + state.Owner.GetFireAttributeEvent();
																											}
																											else
																											{
																												state.Owner.SetFireAttributeEvent(config.a());
																											}
																										}
																										else
																										{
																											if (config.r("StringProcessingOptions"))
																											{
																												if (config.i())
																												{
																													og = "" + state.Owner.GetStringProcessingOptions();
																												}
																												else
																												{
																													state.Owner.SetStringProcessingOptions(config.c());
																												}
																											}
																											else
																											{
																												if (config.r("RawText") && config.i())
																												{
																													og = state.Owner.IsSecurityBypassed();
																												}
																												else
																												{
																													// Properties this class does not know are resolved
																													// by the base session class.
																													og = base.ApplyConfigProperty(config);
																												}
																											}
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			return og;
		}

		/// <summary>
		/// Runs its body once per output run. It checks the output file against the overwrite flag,
		/// hands the file name, the writer stream and the close flag to the writer, and may write
		/// the XML declaration.
		/// </summary>
		private void EnsureOutputStarted()
		{
			if (!outputStarted)
			{
				// The file-exists check runs only when an output file name is set, so output to a
				// stream alone never throws here.
				if (this.GetLength(state.Label) > 0)
				{
					FileNode file = new FileNode(state.Label);

					// Example: Label points to an existing file and Overwrite is false, so the
					// first write throws and outputStarted stays false; every later write repeats
					// the check.
					if (!state.IsReady && file.IsAccessible())
					{
						throw new OpmlException(RecordWriteErrorCode, "OutputFile already exists and Overwrite is False.");
					}
				}

				// These setup calls run in order before any content reaches the writer, so the
				// file, the stream and the close flag are all set when the first node is written.
				state.Context.SetRecordFile(state.Label);

				state.Context.SetBaseStream(state.SecondKey);

				state.Context.SetIndenting(closeOutputStream);

				// The start of the document is written only when the policy's IsValidVersion
				// returns false; it then uses the policy's ContributorUri, whether GetPassword is
				// non-empty, and GetStandalone.
				if (!this.ActiveMatcher.IsValidVersion())
				{
					state.Context.WriteStartDocument(this.ActiveMatcher.ContributorUri(), !BufferHelper.IsNullOrEmpty(this.ActiveMatcher.GetPassword()), this.ActiveMatcher.GetStandalone());
				}

				// Set only after all setup calls have succeeded, so a failed setup is tried again
				// on the next write.
				outputStarted = true;
			}
		}
		
		/// <summary>
		/// Each forwarder from here down passes one event to the listener when the constructor was
		/// given an IXmlListener, and drops the event otherwise.
		/// </summary>
		public void WriteText(string text)
		{
			if (state.Target != null)
			{
				state.Target.OnCharacters(text);
			}
		}

		public void WritePathText(string name, string value)
		{
			if (state.Target != null)
			{
				state.Target.OnStartPrefixMapping(name, value);
			}
		}

		public void WritePathRoot(string text)
		{
			if (state.Target != null)
			{
				state.Target.OnEndPrefixMapping(text);
			}
		}

		public void WriteRaw(string text)
		{
			if (state.Target != null)
			{
				state.Target.OnIgnorableWhitespace(text);
			}
		}

		public void WritePathList(string name, string[] values)
		{
			if (state.Target != null)
			{
				state.Target.OnEntity(name, values);
			}
		}

		public void WritePathTriple(string prefix, string name, string value, bool flag)
		{
			if (state.Target != null)
			{
				state.Target.OnStartElement(prefix, name, value, flag);
			}
		}

		public void WritePathFlagged(string prefix, string name, string value, bool flag)
		{
			if (state.Target != null)
			{
				state.Target.OnEndElement(prefix, name, value, flag);
			}
		}

		public void WritePathMarked(string text)
		{
			if (state.Target != null)
			{
				state.Target.OnMeta(text);
			}
		}

		public void WritePathPart(string text)
		{
			if (state.Target != null)
			{
				state.Target.OnComment(text);
			}
		}

		public void WritePathPair(string name, string value)
		{
			if (state.Target != null)
			{
				state.Target.OnProcessingInstruction(name, value);
			}
		}

		public void WritePathQuoted(string text)
		{
			if (state.Target != null)
			{
				state.Target.OnJson(text);
			}
		}

		/// <summary>
		/// Overrides the base error hook so that errors reach the same listener as the other
		/// events, again only when one is present.
		/// </summary>
		public override void OnErrorReported(int code, string description)
		{
			if (state.Target != null)
			{
				state.Target.OnError(code, description);
			}
		}

		public void NotifyName(string name)
		{
			if (state.Target != null)
			{
				state.Target.OnXPath(name);
			}
		}
	}
}
