/*
 * Runs XML text through the PipeBase parser and writes the resulting nodes out as UTF-8 text.
 * FlushPending picks the input source, tried in this order: sourceStream when its length is
 * positive, progress events from the IScalarStore returned by a(), a file named by frame.Head or
 * bufferPath, or the literal text in frame.Tail. The chosen input is fed in chunks to
 * WriteCharacters, which hands them to Z; the final call, with qqo true, runs FinishDocument. Node
 * callbacks become WriteNode calls carrying a kind code and by default reach WriteOutput.
 * WriteToBufferFile can keep a copy of the incoming text.
 */
using System;
using System.IO;

namespace Asn1Codec
{
	internal class XmlDocumentWriter : PipeBase
	{
		private ByteBuffer2 bufferPath = null;

		private ByteBuffer2 fileName = null;

		private ByteBuffer2 lastText = null;

		private bool overwrite;

		private bool closed;

		/// <summary>
		/// Told about each written piece by WriteOutput and about the end by FinishDocument, both
		/// with frame.Length; Reset clears it.
		/// </summary>
		private IIntStore listener;

		protected internal BufferedStreamBase sourceStream;

		protected internal BufferedStreamBase outputStream;

		/// <summary>
		/// Opened on the first WriteOutput to fileName and kept open until CloseFile.
		/// </summary>
		private BufferedStreamBase outputFile;

		private BufferedStreamBase bufferFile;

		/// <summary>
		/// Head names the file tried first for input and for the copy, Tail holds literal input
		/// text, Length is passed to the listener, IsOpen gates lastText in WriteOutput, and
		/// IsClosed enables copying when Head is empty.
		/// </summary>
		private RecordBuffer.Frame frame = null;

		internal NamespaceList nodes = null;

		public XmlDocumentWriter(object w, object ac) : base(w, ac)
		{
			frame = new RecordBuffer.Frame();
			frame.Head = new ByteBuffer2();
			bufferPath = new ByteBuffer2();
			fileName = new ByteBuffer2();
			frame.Tail = new ByteBuffer2();
			lastText = new ByteBuffer2();
			sourceStream = null;
			outputStream = null;
			outputFile = null;
			bufferFile = null;
			try
			{
				Reset();
			}
			catch (PgpException ee)
			{
			}
		}

		public void SetSourceStream(BufferedStreamBase qru)
		{
			sourceStream = qru;
		}

		public void SetOutputStream(BufferedStreamBase diw)
		{
			outputStream = diw;
		}

		/// <summary>
		/// Reads 4096-char chunks, copying each to the buffer file before parsing it; the closing
		/// empty calls with qqo true close that file and finish the document. IOException becomes
		/// PgpException 305.
		/// </summary>
		private void ParseStream(BufferedStreamBase qru)
		{
			int num = 0;
			try
			{
				StreamReader streamReader = new StreamReader(qru, EncodingLookup.F<string>(GetEncoding(), 474, 389));
				char[] array = new char[4096];
				while ((num = KeyDerivationBase.O<TextReader>(streamReader, array, 0, array.Length, 721, '\u02CD')) > 0)
				{
					WriteToBufferFile(new string(array, 0, num), false);
					WriteCharacters(array, num, false);
				}
				WriteToBufferFile("", true);
				WriteCharacters(array, 0, true);
			}
			catch (IOException ex)
			{
				throw new PgpException(ex, 305, PgpException.Y(ex));
			}
		}

		public string GetBufferText()
		{
			return (string)bufferPath.Q();
		}

		public string GetFileName()
		{
			return fileName.Q();
		}

		public string GetValueText()
		{
			return (string)frame.Tail.Q();
		}

		public string GetLastText()
		{
			return (string)lastText.Q();
		}

		public string GetStateName()
		{
			return (string)frame.Head.Q();
		}

		public int GetIndent()
		{
			int o = frame.Length;
			return o;
		}

		public bool GetOverwrite()
		{
			bool o = overwrite;
			return o;
		}

		public bool IsRootStarted()
		{
			bool o = frame.IsOpen;
			return o;
		}

		public bool IsAlwaysWrite()
		{
			bool o = frame.IsClosed;
			return o;
		}

		public bool IsClosed()
		{
			bool o = closed;
			return o;
		}

		public long GetCharCount()
		{
			long o = T;
			return o;
		}

		public void AppendBufferText(string ms)
		{
			bufferPath.i(ms);
		}

		public void AppendValueText(string fv)
		{
			fileName.i(fv);
		}

		public void AppendLastValue(string fv)
		{
			frame.Tail.i(fv);
		}

		public void AppendLastText(string ms)
		{
			lastText.i(ms);
		}

		public void AppendStateName(string ms)
		{
			frame.Head.i(ms);
		}

		public void SetIndent(int ew)
		{
			XmlDocumentWriter qca = this;
			int w = ew;
			qca.frame.Length = w;
		}

		public void SetOverwrite(bool ew)
		{
			overwrite = ew;
		}

		public void SetRootStarted(bool ew)
		{
			XmlDocumentWriter qca = this;
			bool w = ew;
			qca.frame.IsOpen = w;
		}

		public void SetAlwaysWrite(bool ew)
		{
			XmlDocumentWriter qca = this;
			bool w = ew;
			qca.frame.IsClosed = w;
		}

		public void SetClosed(bool ew)
		{
			closed = ew;
		}

		public void SetListener(IIntStore qbj)
		{
			listener = qbj;
		}

		/// <summary>
		/// Copies text to the buffer file, then parses it; pass qvn true on the last piece so both
		/// the copy and the document are closed.
		/// </summary>
		public void WriteWithFlush(string fv, bool qvn)
		{
			WriteToBufferFile(fv, qvn);
			WriteText(fv, SetInputString(fv), qvn);
		}

		public void FlushPending()
		{
			if (sourceStream != null)
			{
				// If GetLength throws, num stays -1 and, like an empty stream, falls through to
				// the remaining sources; with none set nothing is parsed.
				int num = -1;
				try
				{
					num = sourceStream.GetLength();
				}
				catch (IOException _)
				{
				}
				if (num > 0)
				{
					ParseStream(sourceStream);
					return;
				}
			}
			object obj = base.a();
			// Progress events are used only while GetShowErrors is false.
			if (obj is IScalarStore && (obj as IScalarStore).GetReadFromProgressEvent() && !((IScalarStore)obj).GetShowErrors())
			{
				ReadFromProgressEvents();
			}
			else if (frame.Head.S() > 0)
			{
				ParseFile(frame.Head.Q());
			}
			else if (bufferPath.S() > 0)
			{
				ParseFile(bufferPath.Q());
			}
			else if (frame.Tail.S() > 0)
			{
				WriteText(frame.Tail.Q(), frame.Tail.S(), true);
			}
		}

		/// <summary>
		/// Copies only input settings (source stream, Head, bufferPath and Tail) through the Append
		/// methods; output settings are left alone.
		/// </summary>
		public void CopyStateFrom(XmlDocumentWriter qca)
		{
			SetSourceStream(qca.sourceStream);
			AppendStateName(qca.GetStateName());
			AppendBufferText(qca.GetBufferText());
			AppendLastValue(qca.GetValueText());
		}

		/// <summary>
		/// Length starts at -1, output is enabled through overwrite, and the char count T and
		/// listener are cleared.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			C(true);
			Q(true);
			XmlDocumentWriter qca = this;
			int w = -1;
			qca.frame.Length = w;
			overwrite = true;
			XmlDocumentWriter qca2 = this;
			bool w2 = false;
			qca2.frame.IsOpen = w2;
			T = 0L;
			listener = null;
			dqm = null;
		}

		private void WriteText(string fv, int qvn, bool qqo)
		{
			WriteCharacters(ReadWriteBuffer.ToCharBuffer<string>(fv, 376, '\u0160'), qvn, qqo);
		}

		private void ParseFile(string ms)
		{
			// Reads 10000-char chunks without copying them to the buffer file, and closes the
			// reader in finally even after a failure.
			char[] array = new char[10000];
			int num = 0;
			TextReader textReader = null;
			try
			{
				textReader = HashtableUtil.u(new InputStreamAdapter(new FileBackedStream(ms)), GetEncoding());
				while ((num = KeyDerivationBase.O<TextReader>(textReader, array, 0, array.Length, 842, '\u0356')) > 0)
				{
					WriteCharacters(array, num, false);
					IsFlagSet();
				}
				WriteCharacters(array, 0, true);
			}
			catch (IOException ex)
			{
				throw new PgpException(ex, BufferDefaults.t, AtomFeed.ConcatValues<string, string>("Could not parse XML file: ", PgpException.Y(ex), 631, 590));
			}
			finally
			{
				if (textReader != null)
				{
					try
					{
						OtherPrimeInfosEncoder.CloseReader<TextReader>(textReader, 541, 620);
					}
					catch (IOException _)
					{
					}
				}
			}
		}

		private void ReadFromProgressEvents()
		{
			object obj = base.a();
			if (obj is IScalarStore)
			{
				bool[] array = new bool[2] { false, false };
				// Loops until array[0] turns true, and only UpdateValue receives the array; each
				// round's input text is copied and parsed, then empty final calls close the copy
				// and the document.
				while (!array[0])
				{
					((IScalarStore)obj).WriteStatus("");
					((IScalarStore)obj).UpdateValue(-1, 1, array);
					string text = ((IScalarStore)obj).GetInputText();
					WriteToBufferFile(text, false);
					WriteText(text, SetInputString(text), false);
				}
				(obj as IScalarStore).SetShowErrors(true);
				WriteToBufferFile("", true);
				WriteText("", 0, true);
			}
		}

		private void WriteToBufferFile(string fv, bool qqo)
		{
			// Copying runs only when IsClosed is set or Head holds a name; Head takes precedence
			// over bufferPath as the target.
			if (!frame.IsClosed && !(frame.Head.S() > 0))
			{
				return;
			}
			string text = ((frame.Head.S() <= 0) ? bufferPath.Q() : frame.Head.Q());
			// When SetInputString returns zero or less for the target, the text is collected in
			// frame.Tail instead of a file.
			if (SetInputString(text) <= 0)
			{
				frame.Tail.O(fv);
				return;
			}
			try
			{
				if (bufferFile == null)
				{
					bufferFile = new FileDataSink(text);
				}
				bufferFile.Write(TextCodec3.EncodeUtf8Bytes(fv));
				bufferFile.Flush();
				// The sink stays open across chunks and is closed and cleared only on the final
				// one, so the next document opens a new one.
				if (qqo && bufferFile != null)
				{
					try
					{
						bufferFile.Close();
					}
					catch (Exception) { }
					bufferFile = null;
				}
			}
			catch (Exception ex)
			{
				try
				{
					bufferFile.Close();
				}
				catch (Exception) { }
				bufferFile = null;
				throw new PgpException(607, P("Failed to write XML to file \"{0}\": {1}.", text, PgpException.Y(ex)));
			}
		}

		public override void WriteComment(string fv)
		{
			WriteNode(0, base.Q(), fv, null, null);
		}

		public override void WriteEntityReference(string fv, string ms)
		{
		}

		public override void WriteWhitespaceText(string fv)
		{
		}

		public override void WriteEvdeFen(string fv)
		{
			WriteNode(4, base.Q(), fv, null, null);
		}

		public override void WriteDocType(string fv, TextBuilder qsf)
		{
		}

		public override void WriteStartElement(string fv, string fv2, string fv3, bool qvn)
		{
			WriteNode(1, base.Q(), fv, fv2, fv3);
		}

		public override void WriteEndElement(string fv, string fv2, string fv3, bool qvn)
		{
			WriteNode(2, base.Q(), fv, fv2, fv3);
		}

		public override void WriteProcessingText(string fv)
		{
			WriteNode(5, base.Q(), fv, null, null);
		}

		public override void WriteProcessingInstruction(string fv)
		{
			WriteNode(3, base.Q(), fv, null, null);
		}

		public override void WriteAttribute(string fv, string ms)
		{
			WriteNode(6, base.Q(), fv, ms, null);
		}

		public override void WriteEntity(string fv)
		{
			WriteNode(7, base.Q(), fv, null, null);
		}

		public override void WriteSurrogateChar(int ew, string fv)
		{
		}

		/// <summary>
		/// Kind codes: 0 comment, 1 start element, 2 end element, 3 processing instruction, 4
		/// WriteEvdeFen, 5 processing text, 6 attribute, 7 entity; entity reference, whitespace,
		/// doctype and surrogate callbacks write nothing.
		/// </summary>
		protected internal virtual void WriteNode(int ew, string fv, string fv2, string fv3, string fv4)
		{
			DispatchNode(ew, fv, fv2, fv3, fv4);
		}

		protected internal virtual void DispatchNode(int ew, string fv, string fv2, string fv3, string fv4)
		{
			WriteRawText(ew, fv);
		}

		protected internal virtual void WriteCharacters(char[] diw, int qru, bool qqo)
		{
			int num = 0;
			if (T == 0L && qru > 0 && diw[0] == '\ufeff')
			{
				num++;
				qru--;
			}
			T += qru;
			Z(diw, num, qru);
			if (qqo)
			{
				FinishDocument();
			}
		}

		protected internal virtual void WriteRawText(int ew, string fv)
		{
			WriteOutput(fv);
		}

		/// <summary>
		/// The output file is closed before the final progress event and listener call.
		/// </summary>
		protected internal virtual void FinishDocument()
		{
			xU();
			CloseFile();
			object obj = base.a();
			if (obj is IScalarStore && (obj as IScalarStore).GetWriteToProgressEvent() && (obj as IScalarStore).GetTrackProgress())
			{
				bool[] array = new bool[2] { true, false };
				(obj as IScalarStore).ProcessText("");
				(obj as IScalarStore).UpdateValue(-1, 2, array);
				(obj as IScalarStore).SetTrackProgress(false);
			}
			if (listener != null)
			{
				listener.FinishStep(frame.Length);
			}
		}

		protected internal void CloseFile()
		{
			if (outputFile != null)
			{
				try
				{
					outputFile.Close();
				}
				catch (Exception _)
				{
				}
				outputFile = null;
			}
			T = 0L;
		}

		protected internal void WriteOutput(string fv)
		{
			// With overwrite false nothing is written, yet the listener still receives the step.
			if (overwrite)
			{
				// When outputStream is set it is the only target, and progress events and fileName
				// are skipped.
				if (outputStream != null)
				{
					try
					{
						outputStream.Write(TextCodec3.EncodeUtf8Bytes(fv));
						outputStream.Flush();
					}
					catch (Exception ex)
					{
						throw new PgpException(607, jH("Failed to write XML to output stream \"{0}\".", PgpException.Y(ex)));
					}
					if (frame.IsOpen)
					{
						lastText.O(fv);
					}
					return;
				}
				else
				{
					object obj = base.a();
					if (obj is IScalarStore && (obj as IScalarStore).GetWriteToProgressEvent() && ((IScalarStore)obj).GetTrackProgress())
					{
						bool[] array = new bool[2] { false, false };
						(obj as IScalarStore).ProcessText(fv);
						((IScalarStore)obj).UpdateValue(-1, 2, array);
					}
					if (fileName.S() > 0)
					{
						// The existence check runs only before the file is first opened and only
						// while closed is false, so SetClosed(true) skips it.
						if (outputFile == null && !IsClosed() && new ByteEncoder(fileName.Q()).b())
						{
							throw new PgpException(111, "OutputFile already exists and Overwrite is False.");
						}
						try
						{
							if (outputFile == null)
							{
								outputFile = new FileDataSink(fileName.Q());
							}
							outputFile.Write(TextCodec3.EncodeUtf8Bytes(fv));
							outputFile.Flush();
						}
						catch (Exception ex2)
						{
							CloseFile();
							throw new PgpException(607, P("Failed to write XML to file \"{0}\": {1}.", fileName.Q(), PgpException.Y(ex2)));
						}
						if (frame.IsOpen)
						{
							lastText.O(fv);
						}
					}
					else
					{
						// With no output file name the text always goes into lastText, whatever
						// frame.IsOpen holds.
						lastText.O(fv);
					}
				}
			}
			if (listener != null)
			{
				listener.ProcessStep(frame.Length, fv);
			}
		}
	}
}
