/*
 * Wraps a JsonTreeReader as a client that loads text from a string, a file or a request, feeds it
 * to the reader and answers lookups on the result. It also forwards the base class's status and
 * data callbacks to the owner when the owner implements ILogSink. File and request loading decode
 * bytes to text and pass it to ParseContent with reset on, so reader.IsAbsoluteTimeout is called
 * before the text is appended; ParseString skips that call. After every parse, a non-empty
 * pendingName that exists as a path turns that node's text into an OpmlException. Named settings
 * are read or applied through ApplyConfigProperty, and most of them pass straight through to the
 * reader.
 */
using System;
using System.IO;

namespace Asn1Codec
{
	internal sealed class ContentParser : ClientBase, ITextSink
	{
		/// <summary>
		/// Null unless the owner implements ILogSink. Every forwarding method checks it, so with no
		/// sink all callbacks are dropped.
		/// </summary>
		private ILogSink logSink;

		/// <summary>
		/// Path checked after each parse; an empty value turns the check off. ResetState clears it.
		/// </summary>
		private string pendingName;

		private bool requireJson = false;

		private JsonTreeReader reader;

		/// <summary>
		/// The reader must exist before ResetState runs, because ResetState calls into it. An
		/// OpmlException from ResetState is swallowed so that construction still succeeds.
		/// </summary>
		public ContentParser(object owner, object context) : base(owner, context)
		{
			if (owner is ILogSink)
			{
				logSink = (ILogSink)owner;
			}
			reader = new JsonTreeReader(this, SyncRoot);
			try
			{
				this.ResetState();
			}
			catch (OpmlException)
			{
			}
		}

		/// <summary>
		/// Disposes the reader before the base class releases its own resources.
		/// </summary>
		public override void ReleaseResources(bool disposing)
		{
			if (reader != null)
			{
				reader.Dispose();
			}
			base.ReleaseResources(disposing);
		}

		public bool GetRequireJson()
		{
			return requireJson;
		}

		public void SetRequireJson(bool value)
		{
			requireJson = value;
		}

		/// <summary>
		/// Each branch matches one setting name with config.r. When config.i() is true, the current
		/// value is returned as a string; otherwise the new value taken from config is applied and
		/// the method falls through to return an empty string. Names not listed here go to the base
		/// class, and its result is returned.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader config)
		{
			object result = "";
			if (config.r("CacheContent"))
			{
				if (config.i())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", reader.IsNormalizing(), 730, 662);
					return result as string;
				}
				reader.SetNormalizeText(config.a());
			}
			else if (config.r("RequireJSONContentType"))
			{
				if (config.i())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", GetRequireJson(), 613, 553);
					return result as string;
				}
				this.SetRequireJson(config.a());
			}
			else if (config.r("ReturnRawString"))
			{
				if (config.i())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", !reader.IsArrayMode(), 453, 393);
					return result as string;
				}
				// ReturnRawString is stored inverted: a true value is passed to
				// reader.SetSynchronizeEvents as false, and reading it negates reader.IsArrayMode.
				reader.SetSynchronizeEvents(!config.a());
			}
			else if (config.r("AttachedFile"))
			{
				// AttachedFile bypasses the reader. It is read back through GetSyncRoot and
				// written through SetTls12SignatureAlgorithms with config.K().
				if (config.i())
				{
					result = GetSyncRoot();
					return result as string;
				}
				base.SetTls12SignatureAlgorithms(config.K());
			}
			else if (config.r("IgnoreExtraChars"))
			{
				if (config.i())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", reader.GetThreadCulture(), 380, SessionBase.RecordWriteErrorCode);
					return result as string;
				}
				reader.SetStrictMode(config.a());
			}
			else if (config.r("FireEventsOnBrackets"))
			{
				if (config.i())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", reader.IsSkipMode(), 341, 281);
					return result as string;
				}
				reader.SetSkipMode(config.a());
			}
			else if (config.r("XPathZeroBased"))
			{
				if (config.i())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", reader.IsCommentAllowed(), 287, 339);
					return result as string;
				}
				reader.SetCommentAllowed(config.a());
			}
			else if (config.r("TrackNameStackIndexes"))
			{
				if (config.i())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", reader.UpdateDeadline(), 615, 555);
					return result as string;
				}
				reader.SetEscaped(config.a());
			}
			else if (config.r("FireEndElementBeforeStackUpdate"))
			{
				if (config.i())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", reader.IsEmitting(), 307, 383);
					return result as string;
				}
				reader.SetEmitting(config.a());
			}
			else if (config.r("StringProcessingOptions"))
			{
				if (config.i())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", reader.GetThreadUICulture(), 433, 509);
					return result as string;
				}
				reader.SetMode(config.c());
			}
			else if (config.r("XpathNotation"))
			{
				// XpathNotation is reported as reader.GetPollInterval in decimal and is written
				// through reader.SetDepth.
				if (config.i())
				{
					result = "" + reader.GetPollInterval();
					return result as string;
				}
				reader.SetDepth(config.c());
			}
			else
			{
				result = base.ApplyConfigProperty(config);
			}
			return result as string;
		}

		/// <summary>
		/// Clears pendingName and ends with reader.IsAbsoluteTimeout, the same call that
		/// ParseContent makes before a reset parse. Before that it passes fixed starting values,
		/// including "text/xml", to base members.
		/// </summary>
		public override void ResetState()
		{
			this.iT(-1L);
			pendingName = "";
			hd(SessionBase.EmptyBytes);
			hU(4);
			hs("text/xml");
			reader.IsAbsoluteTimeout();
		}

		/// <summary>
		/// Parses without reset, so reader.IsAbsoluteTimeout is not called before the text is
		/// appended.
		/// </summary>
		public void ParseString(string text)
		{
			this.ParseContent(text, false);
		}

		/// <summary>
		/// Reads the whole file in 16384-byte blocks before parsing, so the file is already closed
		/// when any parse error is thrown.
		/// </summary>
		public void LoadFromFile(string path)
		{
			ByteBuilder content = new ByteBuilder();
			FileStreamReader stream = null;
			try
			{
				stream = new FileStreamReader(path);
				byte[] buffer = new byte[16384];
				int count;
				while ((count = stream.ReadBlock(buffer, 0, buffer.Length)) > 0)
				{
					content.AppendSegment(buffer, 0, count);
				}
			}
			catch (IOException)
			{
				// Any IOException while opening or reading becomes OpmlException 305, with the
				// path in the message.
				throw new OpmlException(305, MessageFormatter.FormatMessage<string, string, string>("Can't read file \"", path, "\".", '\u0347', 875) as string);
			}
			finally
			{
				if (stream != null)
				{
					// A failure on close is ignored. That way it cannot replace an exception
					// already in flight or fail a read that has finished.
					try
					{
						stream.Close();
					}
					catch (IOException)
					{
					}
				}
			}
			byte[] data = content.ToArray();
			// Leading ByteOrderMark bytes are skipped before decoding with GetCharset; data
			// without them is decoded whole.
			if (ByteBuilder.StartsWith(data, ByteOrderMark))
			{
				this.ParseContent(BufferHelper.DecodeRange(data, ByteOrderMark.Length, data.Length - ByteOrderMark.Length, this.GetCharset()), true);
			}
			else
			{
				this.ParseContent(BufferHelper.Decode(data, this.GetCharset()), true);
			}
		}

		/// <summary>
		/// Ok, OE and Ot differ only in the method code they pass to SendRequest: 1, 2 and 5.
		/// </summary>
		public override void Ok(string url)
		{
			this.SendRequest(1, url);
		}

		public override void OE(string url)
		{
			this.SendRequest(2, url);
		}

		public override void Ot(string url)
		{
			this.SendRequest(5, url);
		}

		public bool HasSetting(string path)
		{
			return reader.CheckPathExists(path);
		}

		public bool IsSettingOn(string path)
		{
			return reader.TryMoveTo(path);
		}

		/// <summary>
		/// ReadInt, ReadStringAt and ReadCount all read the reader's current frame as it stands at
		/// call time.
		/// </summary>
		public int ReadInt(int index)
		{
			return reader.GetCurrentFrame().GetValueAt(index);
		}

		public string ReadStringAt(int index)
		{
			return reader.GetCurrentFrame().GetAt(index);
		}

		public int ReadCount()
		{
			return reader.GetCurrentFrame().Count();
		}

		/// <summary>
		/// Hands the url and method code to the base first. With requireJson on, a value from fa()
		/// that lacks "json" raises OpmlException 10232, and the response text is parsed only when
		/// that check passes.
		/// </summary>
		private void SendRequest(int method, string url)
		{
			this.hR(url);
			this.hU(method);
			if (this.GetRequireJson())
			{
				if (StringIndexer.IndexOf<string, string>(fa(), "json", 352, 272) < 0)
				{
					string message = MessageFormatter.FormatMessage<string, string, string>("Server returned unexpected content type \"", fa(), "\".", '\u00C1', 237);
					throw new OpmlException(10232, message);
				}
			}
			this.ParseContent(((SessionBase)this).Settings.x(Qo()), true);
		}

		/// <summary>
		/// Example: if pendingName names a path that the parsed text contains, the reader moves to
		/// it and OpmlException is thrown with code 0 and that node's text. If the path is absent,
		/// the parse ends normally and the tree stays queryable.
		/// </summary>
		private void ParseContent(string text, bool reset)
		{
			if (reset)
			{
				reader.IsAbsoluteTimeout();
			}
			reader.AppendText(text);
			if (ValueHelper.MeasureStringLength<string>(pendingName, 261, 272) > 0)
			{
				if (reader.CheckPathExists(pendingName))
				{
					reader.ValidatePath(pendingName);
					throw new OpmlException(0, reader.GetNodeValueText());
				}
			}
		}

		public bool HasMoreContent()
		{
			return reader.IsRunningOnMono();
		}

		public void ApplyOption(bool value)
		{
			reader.SetBuildTree(value);
		}

		public EntryList GetNodeList()
		{
			return reader.GetCurrentNodeValue();
		}

		public string ReadText()
		{
			return reader.GetCurrentNodeText();
		}

		public int ReadDepth()
		{
			return reader.GetNodeIndex();
		}

		public string ReadName()
		{
			return reader.GetCurrentNodeTextValue();
		}

		public string ReadValue()
		{
			return reader.GetStoredText();
		}

		public void SetLocator(string path)
		{
			reader.ValidatePath(path);
		}

		public string ReadNextText()
		{
			return reader.GetCurrentNodeRaw();
		}

		public string GetErrorMessage()
		{
			return reader.GetNodeValueText();
		}

		public string GetPendingName()
		{
			return pendingName;
		}

		public void SetPendingName(string value)
		{
			pendingName = value;
		}

		/// <summary>
		/// This callback and the ones after it forward to the matching ILogSink method when a sink
		/// is present and do nothing otherwise.
		/// </summary>
		public override void RaiseConnectionError(int level, string text)
		{
			if (logSink != null)
			{
				logSink.WriteLogLine(level, text);
			}
		}

		/// <summary>
		/// Forwards prefix, level and uri; extra is not passed on.
		/// </summary>
		public override void RaiseStatus(string prefix, int level, string uri, string extra)
		{
			if (logSink != null)
			{
				logSink.WriteLogNamed(prefix, level, uri);
			}
		}

		public override void RaiseClosed(int level, string text)
		{
			if (logSink != null)
			{
				logSink.WriteLogKey(level, text);
			}
		}

		public override void OnFinished(int level)
		{
			if (logSink != null)
			{
				logSink.WriteLogSlot(level);
			}
		}

		public override void OnDataWritten(int kind, long offset, byte[] data)
		{
			if (logSink != null)
			{
				logSink.WriteLogBlock(kind, offset, Segments[kind].S(offset), data);
			}
		}

		public override void OnProgress(int level)
		{
			if (logSink != null)
			{
				logSink.WriteLogCount(level);
			}
		}

		public override void OnErrorReported(int code, string message)
		{
			if (logSink != null)
			{
				logSink.WriteLogValue(code, message);
			}
		}

		/// <summary>
		/// Pairs are also dropped while PendingError is set, and ReportRecord follows the same
		/// rule.
		/// </summary>
		public override void ReportPair(string key, string value)
		{
			if (logSink != null && PendingError == null)
			{
				logSink.WriteLogPair(key, value);
			}
		}

		public override void ReportFlags(string key, bool[] values)
		{
			if (logSink != null)
			{
				logSink.WriteLogFlags(key, values);
			}
		}

		public override void ReportRecord(string first, string second, string third, string fourth, string fifth, bool flag)
		{
			if (logSink != null && PendingError == null)
			{
				logSink.WriteLogRecord(first, second, third, fourth, fifth, flag);
			}
		}

		public override void ReportStatus(string text, int level, string extra)
		{
			if (logSink != null)
			{
				logSink.WriteLogEntry(text, level, extra);
			}
		}

		public void WriteText(string text)
		{
			if (logSink != null)
			{
				logSink.WriteLogText(text);
			}
		}

		public void WriteLine(string text)
		{
			if (logSink != null)
			{
				logSink.WriteLogRaw(text);
			}
		}

		public void WriteRaw(string text)
		{
			if (logSink != null)
			{
				logSink.WriteLogQuoted(text);
			}
		}

		public void WriteQuoted(string text)
		{
			if (logSink != null)
			{
				logSink.WriteLogMarked(text);
			}
		}

		/// <summary>
		/// Compared with the start of the file data in LoadFromFile. The field is static, so all
		/// instances share it.
		/// </summary>
		private static byte[] ByteOrderMark = new byte[]
		{
			239,
			187,
			191
		};
	}
}
