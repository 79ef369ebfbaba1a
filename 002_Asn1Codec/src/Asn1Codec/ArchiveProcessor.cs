/*
 * Compresses one source into a gzip archive, appends a further gzip member to an existing archive
 * file, or unpacks every member of an archive into a folder; mode 1 sends both compression and
 * extraction through the LzwCodec coder instead. Settings (source path, target folder, file name,
 * comment, streams, in-memory data) are stored in fields first, then GetError, AppendEntry,
 * ExtractEntry or ExtractAll runs the job. Extraction shares one lazily opened gzipInput across
 * calls. PrepareSource reads each member's header into fileName, fileComment, sourcePath and
 * entryState, and ExtractEntry clears headerRead so the next call reads the next member.
 */
using System;
using System.IO;

namespace Asn1Codec
{
	internal sealed partial class ArchiveProcessor : ArchiveEngine, IArchive, IArchiveCallback
	{
		/// <summary>
		/// Receives compressed bytes from a GzipWriter that was given this object as its callback,
		/// which happens only while IsStreaming is set, and passes them on to the progress output.
		/// </summary>
		void IArchiveCallback.TryWrite(byte[] data, int offset, int count) { WriteSafely(data, offset, count); }

		/// <summary>
		/// Values accepted by SetMode; mode 1 makes GetError, ExtractEntry and ExtractAll use the
		/// LzwCodec paths.
		/// </summary>
		internal const int ModeDefault = 0;

		internal const int ModeCompress = 1;

		/// <summary>
		/// True once the current member's header has been read, so PrepareSource does not read it
		/// again; cleared after each extracted member and whenever a new input stream is opened.
		/// </summary>
		private bool headerRead;

		/// <summary>
		/// Decoder over the archive source; null until OpenInputStream runs, and set back to null
		/// whenever a path change, release or header failure closes it, so the next read reopens
		/// from the current source.
		/// </summary>
		private GZipInputStream gzipInput;

		/// <summary>
		/// Ends in a separator whenever it is non-empty, because extraction builds output paths by
		/// plain concatenation with sourcePath.
		/// </summary>
		protected internal string targetFolder;

		private int mode;

		private byte[] archiveData;

		private string fileComment;

		private string fileName;

		/// <summary>
		/// Source file to compress; during extraction it is overwritten with the output name
		/// derived from the member header or the archive name.
		/// </summary>
		private string sourcePath;

		/// <summary>
		/// Mode counts members already extracted and gives the index for prompts and default names;
		/// Stream is a caller-supplied compression input; Length holds the header's modified time;
		/// IsFinal is the SuggestCompressedName setting.
		/// </summary>
		private JwsSigner.SignatureState entryState;

		public ArchiveProcessor(object owner, object context) : base(context)
		{
			entryState.Mode = 0;
			headerRead = false;
			gzipInput = null;
			targetFolder = "";
			mode = 0;
			entryState.Stream = null;
			archiveData = null;
			entryState.Buffer = SessionBase.EmptyBytes;
			entryState.IsFinal = false;
			fileComment = "";
			fileName = "";
			sourcePath = "";
			entryState.Length = 0L;
			// Progress is set only for a ZipFileOptions owner, and the LzwCodec paths pass a
			// progress adapter only when it is set.
			if (owner is ZipFileOptions)
			{
				Progress = (ZipFileOptions)owner;
			}
		}

		public void WriteSafely(byte[] data, int offset, int count)
		{
			// Progress receives the archive path and the running CurrentBytes count along with the
			// data.
			WriteBuffer(data, count, ArchivePath, CurrentBytes);
		}

		public string AcquireMasterThread()
		{
			return fileName;
		}

		public void ParseInteger(string value)
		{
			// The job fails with code 125 whenever IsWindowsPlatform reports true; the same guard
			// opens most setters and operations below.
			if (IsWindowsPlatform())
			{
				FailWithCode(125, "Component is busy.");
			}
			fileName = GetEntryName(value);
		}

		public string GetSourcePath()
		{
			return sourcePath;
		}

		public void ToCharSequence(string value)
		{
			if (State == 2)
			{
				FailWithCode(125, "Component is busy.");
			}
			sourcePath = ToNativeSeparators(value);
		}

		/// <summary>
		/// Uses the size stored in the gzip header once a member header has been read; before that
		/// it falls back to the on-disk size of the source file, and gives -1 if that file cannot
		/// be accessed.
		/// </summary>
		public long GetUncompressedSize()
		{
			long size;
			if (headerRead)
			{
				size = gzipInput.Reader.GetUncompressedSize();
			}
			else
			{
				FileNode file = new FileNode(GetSourcePath());
				if (file.IsAccessible())
				{
					size = file.Size;
				}
				else
				{
					size = -1L;
				}
			}
			return size;
		}

		public int IsAbsoluteTimeout()
		{
			return mode;
		}

		public void SetMode(int value)
		{
			// Any value other than 0 or 1 is ignored and the current mode kept.
			if (value == 0 || value == 1)
			{
				mode = value;
			}
		}

		public void SetInMemoryData(byte[] data)
		{
			if (IsWindowsPlatform())
			{
				FailWithCode(125, "Component is busy.");
			}
			// The base check runs before the new data replaces the compression input.
			base.AreEventsSynchronized();
			ByteStream2 stream = new ByteStream2(data);
			entryState.Buffer = data;
			// The bytes become the compression input, so GetError reads them instead of opening
			// sourcePath.
			SetCurrentStream(stream);
		}

		public byte[] AreEventsSynchronized()
		{
			// Never returns null, so callers can read Length without a check.
			if (entryState.Buffer == null)
			{
				return SessionBase.EmptyBytes;
			}
			return entryState.Buffer;
		}

		private void OpenInputStream()
		{
			// Runs only when no decoder is open, so repeated calls during a multi-member
			// extraction keep the same stream and position.
			if (gzipInput == null)
			{
				try
				{
					// Source order is a caller input stream, then a non-empty ArchivePath, then
					// non-empty in-memory data; if none is set gzipInput stays null.
					if (InputSource2 != null)
					{
						gzipInput = new GZipInputStream(InputSource2);
						gzipInput.Reader.SetCloseUnderlying(CloseStreamAfterExtract);
					}
					else if (ValueHelper.MeasureStringLength(ArchivePath, 161, 180) > 0)
					{
						gzipInput = new GZipInputStream(new FileStreamReader(ArchivePath));
					}
					else if (archiveData != null && archiveData.Length > 0)
					{
						gzipInput = new GZipInputStream(new ByteStream2(archiveData));
					}
				}
				catch (IOException ex)
				{
					// A half-built decoder is closed before the error leaves as an OpmlException;
					// errors from that close are dropped.
					try
					{
						if (gzipInput != null)
						{
							gzipInput.Close();
						}
					}
					catch (IOException)
					{
					}
					throw new OpmlException(ex);
				}
				// A newly opened stream starts again at member 0 with no header read.
				entryState.Mode = 0;
				headerRead = false;
			}
		}

		/// <summary>
		/// Reports whether another member can be read: an open failure is swallowed and gives
		/// false, as does a closed reader or one with no input left.
		/// </summary>
		public bool UpdateDeadline()
		{
			try
			{
				OpenInputStream();
			}
			catch (OpmlException)
			{
			}
			return gzipInput != null && !gzipInput.Reader.Closed && gzipInput.Reader.HasAvailableInput();
		}

		/// <summary>
		/// Query form returns the current value as text; the set form stores it and returns an
		/// empty string; unknown keys go to the base class.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader config)
		{
			if (config.MatchesKey("writetoprogressevent"))
			{
				if (config.IsQuery())
				{
					return ColumnVisitor.ConcatToString<object, object>("", IsMasterThreadEnabled(), 90, 22);
				}
				SetStreaming(config.ParseBool());
			}
			else if (config.MatchesKey("FileComment"))
			{
				if (config.IsQuery())
				{
					return fileComment;
				}
				fileComment = config.GetString();
			}
			else if (config.MatchesKey("FileDecompressedSize") && config.IsQuery())
			{
				return ColumnVisitor.ConcatToString<object, object>(GetUncompressedSize(), "", 929, 1005);
			}
			else if (config.MatchesKey("SuggestCompressedName"))
			{
				if (config.IsQuery())
				{
					return ColumnVisitor.ConcatToString<object, object>("", entryState.IsFinal, 155, 215);
				}
				entryState.IsFinal = config.ParseBool();
			}
			else
			{
				return base.ApplyConfigProperty(config);
			}
			return "";
		}

		/// <summary>
		/// Switching to a file path drops any in-memory archive and closes the open decoder, so the
		/// next extraction reopens from the new path; gzipInput is nulled even if the close throws.
		/// </summary>
		public override void SetArchivePath(string path)
		{
			base.SetArchivePath(path);
			archiveData = null;
			if (gzipInput != null)
			{
				try
				{
					gzipInput.Close();
				}
				catch (IOException ex)
				{
					throw new OpmlException(ex);
				}
				finally
				{
					gzipInput = null;
				}
			}
		}

		/// <summary>
		/// Choosing in-memory data clears ArchivePath, which makes OpenInputStream fall through to
		/// archiveData.
		/// </summary>
		public void SetInMemoryArchive(byte[] data)
		{
			if (IsWindowsPlatform())
			{
				FailWithCode(125, "Component is busy.");
			}
			base.AreEventsSynchronized();
			archiveData = data;
			ArchivePath = "";
		}

		/// <summary>
		/// For example "out" becomes "out" plus the native separator, while an empty string or a
		/// value already ending in '/' or '\\' is stored without one.
		/// </summary>
		public void GetLength(string folder)
		{
			targetFolder = ToNativeSeparators(folder);
			if (!(MelmeTro.unauth_rst.StringsEqual(folder, "", 372, 265) || IsDirectoryPath(folder)))
			{
				targetFolder = string.Concat(targetFolder, ArchiveEngine.NativeSeparator);
			}
		}

		public string GetRecordFile()
		{
			return targetFolder;
		}

		/// <summary>
		/// Returns false for an empty string; otherwise true only when the last character is '/' or
		/// '\\'.
		/// </summary>
		protected internal bool IsDirectoryPath(string path)
		{
			if (ValueHelper.MeasureStringLength(path, 212, 193) == 0)
			{
				return false;
			}
			char last = ColumnVisitor.ReadCharAt(path, ValueHelper.MeasureStringLength(path, 308, 289) - 1, '˙', 'ʶ');
			return last == '/' || last == '\\';
		}

		public long GetFileTime()
		{
			// entryState.Length holds the modified time read by PrepareSource from the member
			// header.
			return PathUtil.TimeToTicks(entryState.Length);
		}

		public void SetCurrentStream(StreamAdapter stream)
		{
			entryState.Stream = stream;
		}

		public void SetInputStream(StreamAdapter stream)
		{
			InputSource2 = stream;
		}

		public void SetOutputStream(StreamAdapter stream)
		{
			base.OutputStream = stream;
		}

		public void GetError()
		{
			// Mode 1 hands the whole job to CompressUnix, which skips the busy check, the prompt
			// and the self-compression test below.
			if (mode == 1)
			{
				CompressUnix();
				return;
			}
			if (IsWindowsPlatform())
			{
				FailWithCode(125, "Component is busy.");
			}
			StreamAdapter output = base.OutputStream;
			GzipWriter gzipOutput = null;
			StreamAdapter input = entryState.Stream;
			try
			{
				try
				{
					// A false result from RunOperation ends the call quietly; the finally block
					// still sets State to 1.
					if (!RunOperation())
					{
						return;
					}
					if (!MelmeTro.unauth_rst.StringsEqual(ArchivePath, "", 684, 721))
					{
						string archiveFull = new FileNode(ArchivePath).GetPath();
						string sourceFull;
						// input is declared as StreamAdapter, so this test is true whenever a
						// stream was supplied and only a file source is compared with the archive
						// path.
						if (input is StreamAdapter)
						{
							sourceFull = "";
						}
						else
						{
							sourceFull = new FileNode(sourcePath).GetPath();
						}
						if (MelmeTro.unauth_rst.StringsEqual(archiveFull, sourceFull, 84, 41))
						{
							FailWithCode(112, "File cannot be compressed to itself.");
						}
					}
					bool[] skip = new bool[1];
					// The handler may set skip[0] to cancel before any file is opened.
					NotifyPrompt(0, skip);
					if (skip[0])
					{
						return;
					}
					if (input == null)
					{
						TotalSize = new FileNode(sourcePath).Size;
					}
					else
					{
						try
						{
							// Streams whose length cannot be read give TotalSize 0 rather than
							// failing.
							TotalSize = input.ReadLength();
						}
						catch (Exception)
						{
							TotalSize = 0L;
						}
					}
					State = 2;
					if (output == null)
					{
						if (!MelmeTro.unauth_rst.StringsEqual(ArchivePath, "", 337, 300))
						{
							output = new FileOutputStream(ArchivePath);
						}
						else
						{
							output = null;
						}
					}
					// With IsStreaming set, this object becomes the writer's callback, so
					// compressed bytes arrive through TryWrite; without it, the loop below reports
					// progress with null data.
					gzipOutput = new GzipWriter(output, base.Encoding, IsStreaming ? this : null);
					if (input == null)
					{
						input = new FileStreamReader(sourcePath);
					}
					// An empty file name is filled from SuggestCompressedName before it is written
					// into the header.
					if (MelmeTro.unauth_rst.StringsEqual(fileName, "", 608, 541))
					{
						fileName = SuggestCompressedName();
					}
					gzipOutput.SetComment(fileComment);
					gzipOutput.SetFileName(fileName);
					// The modified time is written only when compressing a file; stream and
					// in-memory sources leave the writer's default.
					if (entryState.Stream == null)
					{
						gzipOutput.SetModifiedTime(new FileNode(sourcePath).GetCreatedTicks());
					}
					gzipOutput.SetParameter(CompressionLevel);
					byte[] buffer = new byte[ArchiveEngine.BufferSize];
					int read;
					// The loop ends at end of input or when IsAborted is set, and yields with
					// WaitForMilliseconds(0) after each block.
					while ((read = input.ReadBlock(buffer, 0, ArchiveEngine.BufferSize)) > 0 && !IsAborted)
					{
						CurrentBytes = CurrentBytes + read;
						if (!IsStreaming)
						{
							WriteBuffer(null, 0, ArchivePath, CurrentBytes);
						}
						gzipOutput.Write(buffer, 0, read);
						WaitForMilliseconds(0);
					}
					input.Close();
					gzipOutput.Close();
					// The output is closed only when this method opened it or the caller asked for
					// CloseStreamAfterCompress.
					if (base.OutputStream == null || CloseStreamAfterCompress)
					{
						output.Close();
					}
					// An aborted job with DeleteOnAbort removes the partial archive and clears the
					// abort flag.
					if (IsAborted && DeleteOnAbort)
					{
						new FileNode(ArchivePath).TryRemove();
						IsAborted = false;
					}
					State = 1;
					NotifyPercent(0);
					WaitForMilliseconds(0);
				}
				catch (Exception ex)
				{
					// All streams, including the extraction decoder, are closed before the error
					// is raised; close errors are dropped so the first failure is the one
					// reported.
					try
					{
						if (input != null)
						{
							input.Close();
						}
						if (gzipOutput != null)
						{
							gzipOutput.Close();
						}
						if (output != null)
						{
							output.Close();
						}
						if (gzipInput != null)
						{
							gzipInput.Close();
						}
					}
					catch (Exception)
					{
					}
					FailWrapped(ex);
				}
			}
			finally
			{
				State = 1;
			}
		}

		private void CompressUnix()
		{
			// A caller-supplied OutputStream is used as is; otherwise the archive file is created,
			// and a failure to create it becomes code 112.
			StreamAdapter output = base.OutputStream;
			if (output == null)
			{
				try
				{
					output = new FileOutputStream(ArchivePath);
				}
				catch (IOException)
				{
					throw new OpmlException(112, "Unable to write to specified archive file.");
				}
			}
			StreamAdapter input = entryState.Stream;
			if (input == null)
			{
				try
				{
					input = new FileStreamReader(sourcePath);
				}
				catch (IOException)
				{
					// The archive opened above is closed before the error goes out.
					if (output != base.OutputStream)
					{
						try
						{
							output.Close();
						}
						catch (IOException)
						{
						}
					}
					throw new OpmlException(111, MessageFormatter.FormatMessage("File ", sourcePath, " not found.", 'Ϙ', 1012));
				}
			}
			try
			{
				try
				{
					try
					{
						TotalSize = input.ReadLength();
					}
					catch (Exception)
					{
						TotalSize = 0L;
					}
					// The adapter is passed only when Progress is set; TotalSize is handed over
					// alongside it.
					kwo170n.LzwCodec.T((Stream)input, (Stream)output, Progress == null ? null : new UnixProgress(Progress), TotalSize);
				}
				catch (IOException ex)
				{
					throw new OpmlException(150, OperationDispatcher.GetExceptionMessage(ex, 'ʹ', 662));
				}
			}
			finally
			{
				// Both streams are closed whether or not coding succeeded; close errors are
				// dropped.
				try
				{
					if (output != null)
					{
						output.Close();
					}
					if (input != null)
					{
						input.Close();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		public void ExtractAll()
		{
			((SessionBase)this).ThrowPendingErrors();
			if (mode == 1)
			{
				DecompressUnix();
				return;
			}
			OpenInputStream();
			((SessionBase)this).ThrowPendingErrors();
			try
			{
				// Each pass reads the next member header and extracts that member, until no input
				// remains.
				while (UpdateDeadline())
				{
					PrepareSource();
					ExtractEntry();
				}
			}
			catch (OpmlException ex)
			{
				// A format error with code 102 after at least one member has been extracted is
				// reported as trailing garbage instead of failing; any other error, or one on the
				// first member, is rethrown.
				if (entryState.Mode > 0 && ex.GetCode() == 102)
				{
					ReportError("Trailing garbage data detected.", 154, entryState.Mode, "");
				}
				else
				{
					throw;
				}
			}
			try
			{
				if (gzipInput != null)
				{
					gzipInput.Close();
				}
			}
			catch (IOException)
			{
			}
		}

		public void ExtractEntry()
		{
			IsAborted = false;
			if (IsWindowsPlatform())
			{
				FailWithCode(125, "Component is busy.");
			}
			// Fails with code 119 unless some source exists: an input stream, a non-empty
			// ArchivePath or non-empty in-memory data.
			if (!(InputSource2 != null || !MelmeTro.unauth_rst.StringsEqual(ArchivePath, "", 409, 484) || archiveData != null && archiveData.Length > 0))
			{
				FailWithCode(119, "A valid archive stream or filename must be specified.");
			}
			if (mode == 1)
			{
				DecompressUnix();
				return;
			}
			try
			{
				try
				{
					CurrentBytes = 0L;
					// TotalSize is the archive file size, so progress tracks compressed input.
					TotalSize = new FileNode(ArchivePath).Size;
					OpenInputStream();
					PrepareSource();
					State = 3;
					bool[] skip = new bool[1];
					// The handler gets the index of the member, counted from 0, and may set
					// skip[0] to skip it.
					NotifyPrompt(entryState.Mode, skip);
					if (skip[0])
					{
						// A skipped member is still read through to its end so the stream lands on
						// the next member's header.
						SkipEntry(gzipInput, 0);
					}
					else
					{
						if (!MelmeTro.unauth_rst.StringsEqual(targetFolder, "", 21, 104))
						{
							new FileNode(targetFolder).EnsureDirectory();
						}
						string target;
						if (ValueHelper.MeasureStringLength(targetFolder, 81, 68) > 0)
						{
							// Output path is targetFolder plus sourcePath, the name derived in
							// PrepareSource.
							target = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(targetFolder, sourcePath, 333, 'Ŵ');
						}
						else
						{
							target = sourcePath;
						}
						// A false result from the base overload means the member was not written,
						// so its data is drained instead.
						if (!ExtractEntry(target, fileName, gzipInput, gzipInput.Reader.GetModifiedTime(), 0, false))
						{
							SkipEntry(gzipInput, 0);
						}
					}
					if (!IsAborted)
					{
						// The trailer is checked only when the member was read to its end; an
						// aborted read leaves it unchecked.
						gzipInput.Reader.VerifyTrailer();
						gzipInput.Reader.FlushPending();
						int index = entryState.Mode;
						// The index is bumped before NotifyPercent gets the old value; e.g. after
						// the first member NotifyPercent(0) fires and Mode becomes 1.
						entryState.Mode = index + 1;
						NotifyPercent(index);
						WaitForMilliseconds(0);
					}
					State = 1;
					// Forces PrepareSource to read the next member's header on the next pass.
					headerRead = false;
				}
				catch (Exception ex)
				{
					try
					{
						if (gzipInput != null)
						{
							gzipInput.Close();
						}
					}
					catch (Exception)
					{
					}
					FailWrapped(ex);
				}
			}
			finally
			{
				State = 0;
			}
		}

		/// <summary>
		/// Reads and discards until the member ends or the job is aborted, updating CurrentBytes
		/// from the reader's position in the compressed input.
		/// </summary>
		private void SkipEntry(StreamAdapter stream, int index)
		{
			byte[] buffer = new byte[ArchiveEngine.BufferSize];
			while (stream.ReadBlock(buffer, 0, buffer.Length) > 0 && !IsAborted)
			{
				CurrentBytes = ((GZipInputStream)stream).Reader.GetInputPosition();
				WaitForMilliseconds(0);
			}
		}

		public void PrepareSource()
		{
			if (IsWindowsPlatform())
			{
				FailWithCode(125, "Component is busy.");
			}
			if (!(InputSource2 != null || !MelmeTro.unauth_rst.StringsEqual(ArchivePath, "", 242, 143) || archiveData != null && archiveData.Length > 0))
			{
				FailWithCode(119, "A valid archive filename must be specified.");
			}
			try
			{
				// Does nothing when the current header has already been read.
				if (!headerRead)
				{
					if (mode == 1)
					{
						// For mode 1 no header exists, so the output name comes from the archive
						// name: "data.Z" becomes "data", "data.bin" becomes
						// "data.bin.uncompressed", and an in-memory source becomes
						// "temp.uncompressed".
						string name = "";
						if (MelmeTro.unauth_rst.StringsEqual(ArchivePath, "", 535, 618))
						{
							if (!(archiveData != null && archiveData.Length > 0))
							{
								// With no path and no data the method returns with headerRead
								// still false.
								return;
							}
							name = "temp.uncompressed";
						}
						else
						{
							name = GetFileName(ArchivePath);
							if (AuthenticatedAesStream.CheckSuffix(name, ".Z", 844, 883))
							{
								// The name is cut at the first ".Z" found in it.
								name = BufferHelper.Substring(name, 0, StringIndexer.IndexOf(name, ".Z", 548, 'Ȃ'));
							}
							else
							{
								name = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(name, ".uncompressed", 732, '˥');
							}
						}
						fileName = name;
						sourcePath = name;
						headerRead = true;
						return;
					}
					OpenInputStream();
					if (UpdateDeadline())
					{
						gzipInput.Reader.ReadHeader(base.Encoding);
						gzipInput.Reader.ReadUncompressedSize();
						fileComment = gzipInput.Reader.GetComment();
						fileName = gzipInput.Reader.GetFileName();
						// A header without a name gets a suggested one only when
						// SuggestCompressedName is enabled.
						if (BufferHelper.IsNullOrEmpty(fileName) && entryState.IsFinal)
						{
							fileName = SuggestCompressedName();
						}
						sourcePath = GetDefaultOutputName();
						entryState.Length = gzipInput.Reader.GetModifiedTime();
					}
					// Set even when no input was available, so a later call does not try again on
					// the same stream.
					headerRead = true;
				}
			}
			catch (IOException ex)
			{
				try
				{
					if (gzipInput != null)
					{
						gzipInput.Close();
					}
				}
				catch (IOException)
				{
				}
				// Clearing the decoder makes the next OpenInputStream start again from the current
				// source.
				gzipInput = null;
				throw new OpmlException(ex);
			}
		}

		public void Reset()
		{
			// SetArchivePath also closes the decoder and drops in-memory data; GetLength("")
			// clears the target folder.
			SetArchivePath("");
			SetQuiet(false);
			SetStreaming(false);
			GetLength("");
			SetEncoding("");
			IsAborted = false;
			mode = 0;
			entryState.Stream = null;
			archiveData = null;
			entryState.Buffer = SessionBase.EmptyBytes;
			fileComment = "";
			sourcePath = "";
			fileName = "";
			entryState.Length = 0L;
		}

		/// <summary>
		/// Prefers sourcePath; otherwise an ArchivePath longer than 4 characters ending in ".gz"
		/// loses that suffix, e.g. "notes.txt.gz" gives "notes.txt"; any other path gets ".zipped"
		/// appended. Only the file-name part of the result is returned.
		/// </summary>
		private string SuggestCompressedName()
		{
			string name = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ArchivePath, ".zipped", 594, 'ɫ');
			if (!MelmeTro.unauth_rst.StringsEqual(sourcePath, "", 741, 664))
			{
				name = sourcePath;
			}
			else if (ValueHelper.MeasureStringLength(ArchivePath, 959, 938) > 4)
			{
				if (AuthenticatedAesStream.CheckSuffix(MelmeTro.includes.infoModal_rst.GetPathPart(ArchivePath, 864, 855), ".gz", 526, 561))
				{
					name = BufferHelper.Substring(ArchivePath, 0, ArchivePath.Length - 3);
				}
			}
			return GetFileName(name);
		}

		/// <summary>
		/// Prefers the name from the header; otherwise "logs.gz" gives "logs" for member 0 and
		/// "logs.1" for member 1, and other paths give path, dot, member index and ".unzipped",
		/// e.g. "a.bin.0.unzipped". Only the file-name part is returned.
		/// </summary>
		private string GetDefaultOutputName()
		{
			string name = ColumnLookup.ConcatAll(new object[] { ArchivePath, ".", entryState.Mode, ".unzipped" }, 'Ç', 206);
			if (!MelmeTro.unauth_rst.StringsEqual(fileName, "", 204, 177))
			{
				name = fileName;
			}
			else if (ValueHelper.MeasureStringLength(ArchivePath, 52, 33) > 4)
			{
				if (AuthenticatedAesStream.CheckSuffix(MelmeTro.includes.infoModal_rst.GetPathPart(ArchivePath, 177, 134), ".gz", 378, 325))
				{
					string suffix;
					if (entryState.Mode > 0)
					{
						suffix = string.Concat(".", entryState.Mode);
					}
					else
					{
						suffix = "";
					}
					name = BufferHelper.Substring(ArchivePath, 0, ValueHelper.MeasureStringLength(ArchivePath, 414, 395) - 3) + suffix;
				}
			}
			return GetFileName(name);
		}

		private void DecompressUnix()
		{
			if (IsWindowsPlatform())
			{
				FailWithCode(125, "Component is busy.");
			}
			// Requires a non-empty ArchivePath or in-memory data; an input stream alone does not
			// pass this check.
			if (!(!MelmeTro.unauth_rst.StringsEqual(ArchivePath, "", 54, 75) || archiveData != null && archiveData.Length > 0))
			{
				FailWithCode(119, "A valid archive filename must be specified.");
			}
			// Any State other than 1 runs PrepareSource first, which sets sourcePath to the
			// derived output name.
			if (State != 1)
			{
				PrepareSource();
			}
			StreamAdapter input = null;
			StreamAdapter output = null;
			bool closeInput = true;
			try
			{
				// A caller's input stream is closed afterwards only when CloseStreamAfterExtract
				// is set; streams opened here are always closed.
				if (InputSource2 != null)
				{
					input = InputSource2;
					closeInput = CloseStreamAfterExtract;
				}
				else if (!MelmeTro.unauth_rst.StringsEqual(ArchivePath, "", 963, 958))
				{
					input = new FileStreamReader(ArchivePath);
				}
				else
				{
					input = new ByteStream2(archiveData);
				}
				output = new FileOutputStream(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(targetFolder, sourcePath, 90, 'c'));
			}
			catch (IOException)
			{
				// A failure opening either the input or the output file is reported as the archive
				// not being found.
				throw new OpmlException(119, MessageFormatter.FormatMessage("Archive file ", ArchivePath, " was not found.", '³', 159));
			}
			try
			{
				try
				{
					try
					{
						TotalSize = input.ReadLength();
					}
					catch (Exception)
					{
						TotalSize = 0L;
					}
					// As in CompressUnix, the adapter is passed only when Progress is set,
					// together with TotalSize.
					kwo170n.LzwCodec.B((Stream)input, (Stream)output, Progress == null ? null : new UnixProgress(Progress), TotalSize);
				}
				catch (IOException ex)
				{
					throw new OpmlException(ex);
				}
			}
			finally
			{
				try
				{
					if (closeInput && input != null)
					{
						input.Close();
					}
					if (output != null)
					{
						output.Close();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		public void AppendEntry()
		{
			// Append is refused for mode 1 (702), for in-memory archives (121) and when
			// ArchivePath is empty (119), before the busy check.
			if (mode == 1)
			{
				throw new OpmlException(702, "Append is not supported by the UnixCompress compression method.");
			}
			if (archiveData != null && archiveData.Length != 0)
			{
				FailWithCode(121, "Append not supported for in-memory archives.");
			}
			if (ValueHelper.MeasureStringLength(ArchivePath, 10, 31) == 0)
			{
				FailWithCode(119, "A valid archive filename must be specified.");
			}
			if (IsWindowsPlatform())
			{
				FailWithCode(125, "Component is busy.");
			}
			bool[] skip = new bool[1];
			NotifyPrompt(0, skip);
			if (skip[0])
			{
				return;
			}
			StreamAdapter output = null;
			GzipWriter gzipOutput = null;
			StreamAdapter input = entryState.Stream;
			try
			{
				try
				{
					CurrentBytes = 0L;
					if (!MelmeTro.unauth_rst.StringsEqual(ArchivePath, "", 593, 556))
					{
						string archiveFull = new FileNode(ArchivePath).GetPath();
						string sourceFull;
						if (input is StreamAdapter)
						{
							sourceFull = "";
						}
						else
						{
							sourceFull = new FileNode(sourcePath).GetPath();
						}
						if (MelmeTro.unauth_rst.StringsEqual(archiveFull, sourceFull, 374, 267))
						{
							FailWithCode(112, "File cannot be compressed to itself.");
						}
					}
					if (input == null)
					{
						TotalSize = new FileNode(sourcePath).Size;
					}
					else
					{
						try
						{
							TotalSize = input.ReadLength();
						}
						catch (Exception)
						{
							TotalSize = 0L;
						}
					}
					State = 2;
					if (!MelmeTro.unauth_rst.StringsEqual(ArchivePath, "", 513, 636))
					{
						// The file is opened for appending, so the new gzip member is written
						// after the existing ones.
						output = new FileOutputStream(ArchivePath, true);
					}
					else
					{
						output = null;
					}
					gzipOutput = new GzipWriter(output, base.Encoding, IsStreaming ? this : null);
					if (input == null)
					{
						input = new FileStreamReader(sourcePath);
					}
					if (MelmeTro.unauth_rst.StringsEqual(fileName, "", 886, 779))
					{
						fileName = SuggestCompressedName();
					}
					gzipOutput.SetComment(fileComment);
					gzipOutput.SetFileName(fileName);
					if (entryState.Stream == null)
					{
						gzipOutput.SetModifiedTime(new FileNode(sourcePath).GetCreatedTicks());
					}
					gzipOutput.SetParameter(CompressionLevel);
					byte[] buffer = new byte[ArchiveEngine.BufferSize];
					int read;
					while ((read = input.ReadBlock(buffer, 0, ArchiveEngine.BufferSize)) > 0 && !IsAborted)
					{
						CurrentBytes = CurrentBytes + read;
						if (!IsStreaming)
						{
							WriteBuffer(null, 0, ArchivePath, CurrentBytes);
						}
						gzipOutput.Write(buffer, 0, read);
						WaitForMilliseconds(0);
					}
					input.Close();
					gzipOutput.Close();
					// This output is always one opened here, so it is always closed, unlike in
					// GetError.
					output.Close();
					if (IsAborted && DeleteOnAbort)
					{
						new FileNode(ArchivePath).TryRemove();
						IsAborted = false;
					}
					State = 1;
					NotifyPercent(0);
				}
				catch (Exception ex)
				{
					try
					{
						if (input != null)
						{
							input.Close();
						}
						if (gzipOutput != null)
						{
							gzipOutput.Close();
						}
						if (output != null)
						{
							output.Close();
						}
						if (gzipInput != null)
						{
							gzipInput.Close();
						}
					}
					catch (Exception)
					{
					}
					FailWrapped(ex);
				}
			}
			finally
			{
				State = 1;
			}
		}

		/// <summary>
		/// The decoder is nulled even if closing throws, and the close error is raised as an
		/// OpmlException.
		/// </summary>
		protected internal override void ReleaseResources()
		{
			if (gzipInput != null)
			{
				try
				{
					gzipInput.Close();
				}
				catch (Exception ex)
				{
					throw new OpmlException(ex);
				}
				finally
				{
					gzipInput = null;
				}
			}
		}

		/// <summary>The progress events of the UnixCompress coder, handed on to the owner.</summary>
		private sealed class UnixProgress : kwo170n.IArchiveEvents
		{
			private readonly ZipFileOptions owner;

			internal UnixProgress(ZipFileOptions owner) { this.owner = owner; }

			public void xz(byte[] data, string name, long size, int percent) { owner.OnDataWritten(data, name, size, percent); }

			public void nn(string[] names, bool[] flags) { owner.OnNamesRead(names, flags); }

			public void lM(string name, int index, int count, string path, bool[] skip) { owner.OnEntryStarted(name, index, count, path, skip); }

			public void no(int count, bool[] flags) { owner.OnFlagsRead(count, flags); }

			public void zU(int count) { owner.OnCountRead(count); }
		}
	}
}
