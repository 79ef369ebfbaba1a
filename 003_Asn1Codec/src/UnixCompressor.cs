/*
 * Compresses one source, a file named by entryName or a stream, into a gzip archive, and extracts
 * gzip members from an archive given as a stream, a file name or a byte array; setting
 * compressionMethod to 1 sends both directions to LzwDecoder instead. Gzip extraction shares the
 * lazily opened fileSource: OpenSource creates it, PrepareEntry reads a member header and sets
 * isStreaming, and ExtractEntry writes that member and clears isStreaming so the next header can
 * be read. ExtractAll repeats this for concatenated members, with state.J counting them and
 * feeding default output names. State is 2 during gzip compression and 3 during gzip extraction,
 * and finally blocks put it back.
 */
namespace Asn1Codec
{
	using System;
	using System.IO;

	internal sealed class UnixCompressor : ArchiveBase, IByteSink
	{
		internal const int StateNone = 0;

		internal const int StateActive = 1;

		/// <summary>
		/// Prefix for extraction targets; SetDirectory appends ArchiveBase.AltSeparatorChar when
		/// the given value lacks a trailing slash or backslash.
		/// </summary>
		protected internal string directoryPath;

		/// <summary>
		/// 0 selects gzip and 1 selects the LZW path; SetMode3 ignores any other value, so it
		/// cannot leave this field outside that range.
		/// </summary>
		private int compressionMethod;

		/// <summary>
		/// In-memory archive, used by OpenSource and ExtractUnix only when neither dws nor fileName
		/// is set; SetFileName clears it.
		/// </summary>
		private byte[] archiveData;

		private byte[] inputData;

		/// <summary>
		/// When true, PrepareEntry falls back to GetCompressedName if the header name fails
		/// PemEncodingHelper.IsNullOrShort.
		/// </summary>
		private bool suggestCompressedName;

		/// <summary>
		/// Written into the header when compressing and replaced by the header comment when
		/// PrepareEntry reads a member.
		/// </summary>
		private string fileComment;

		/// <summary>
		/// When compressing, the path of the source file; when extracting, the output name that
		/// gets joined to directoryPath.
		/// </summary>
		private string entryName;

		private long lastModifiedTime;

		/// <summary>
		/// J counts extracted members, X is the optional compression input stream, and F is the
		/// name passed to writer.SetFileName or read from the member header.
		/// </summary>
		private ImapSession.ActionState state;

		internal sealed class CodeTable
		{
			internal ushort[] Codes;

			internal CodeTable()
			{
			}
		}

		/// <summary>
		/// listener is set only when listenerObject is a CompressionOptions; any other object
		/// leaves the base value in place.
		/// </summary>
		public UnixCompressor(object listenerObject, object owner) : base(owner)
		{
			state = new ImapSession.ActionState();
			state.J = 0;
			isStreaming = false;
			fileSource = null;
			directoryPath = "";
			compressionMethod = 0;
			state.X = null;
			archiveData = null;
			inputData = SessionBase.v;
			suggestCompressedName = false;
			fileComment = "";
			state.F = "";
			entryName = "";
			lastModifiedTime = 0L;
			if (listenerObject is CompressionOptions)
			{
				listener = (CompressionOptions)listenerObject;
			}
		}

		/// <summary>
		/// IByteSink callback: GetAlgorithm and Append hand this object to GzipOutputStream when
		/// Streaming is set, and each write is forwarded to ReportProgress with the current
		/// fileName and lastOffset.
		/// </summary>
		public void WriteSafely(byte[] buffer, int offset, int count)
		{
			ReportProgress(buffer, count, fileName, lastOffset);
		}

		public string ThrowUnspecifiedError()
		{
			return state.F;
		}

		/// <summary>
		/// GetFileNameOnly strips any directory part, so only the bare name can reach the header.
		/// </summary>
		public void SetWorkFileName(string value)
		{
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			state.F = GetFileNameOnly(value);
		}

		public string GetPasswordString()
		{
			return entryName;
		}

		public void SetFileName2(string value)
		{
			// Only State 2 (gzip compression running) blocks this, unlike the IsBusy checks used
			// by the other setters.
			if (State == 2)
			{
				ThrowError(125, "Component is busy.");
			}
			entryName = GetRelativePath(value);
		}

		/// <summary>
		/// After a header has been read this returns fileSource.GetTrailerCrc(); otherwise it
		/// returns file.A for the file at entryName, or -1 when file.b() is false.
		/// </summary>
		public long GetBuffer()
		{
			if (isStreaming)
			{
				return fileSource.GetTrailerCrc();
			}
			FileNode file = new FileNode(GetPasswordString());
			if (file.b())
			{
				return file.A;
			}
			return -1L;
		}

		public int GetCompressionId()
		{
			return compressionMethod;
		}

		public void SetMode3(int value)
		{
			if (value == 0 || value == 1)
			{
				compressionMethod = value;
			}
		}

		/// <summary>
		/// The bytes become the compression input through SetStream, so GetAlgorithm reads from
		/// memory instead of opening entryName.
		/// </summary>
		public void SetBuffer3(byte[] data)
		{
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			base.GetCompressionId();
			StreamAdapter stream = new ByteStream2(data);
			inputData = data;
			SetStream(stream);
		}

		/// <summary>
		/// Never returns null; a null inputData is replaced by SessionBase.v.
		/// </summary>
		public byte[] GetSyncFlag()
		{
			if (inputData == null)
			{
				return SessionBase.v;
			}
			return inputData;
		}

		/// <summary>
		/// Source priority is dws, then fileName, then archiveData; when none is set fileSource
		/// stays null. An open source is reused, so a new one is only created after SetFileName,
		/// ProcessPending or a failed PrepareEntry nulls it.
		/// </summary>
		private void OpenSource()
		{
			if (fileSource != null)
			{
				return;
			}
			try
			{
				if (dws != null)
				{
					fileSource = new GzipInputStream(dws);
					fileSource.SetCloseUnderlying(CloseStreamAfterExtract);
				}
				else if (fileName.Length > 0)
				{
					fileSource = new GzipInputStream(new FileStreamReader(fileName));
				}
				else if (archiveData != null && archiveData.Length > 0)
				{
					fileSource = new GzipInputStream(new ByteStream2(archiveData));
				}
			}
			catch (IOException ex)
			{
				// A half-built source is closed before the IOException is rethrown as
				// OpmlException, and errors from that close are ignored.
				try
				{
					if (fileSource != null)
					{
						fileSource.Close();
					}
				}
				catch (IOException)
				{
				}
				throw new OpmlException(ex);
			}
			// Resets the member counter and header flag only when a new source was opened, since
			// an open source returns early above.
			state.J = 0;
			isStreaming = false;
		}

		/// <summary>
		/// OpmlException is swallowed so that a failed open reads as "no more members", which ends
		/// the loop in ExtractAll.
		/// </summary>
		public bool GetHeaders()
		{
			try
			{
				OpenSource();
			}
			catch (OpmlException)
			{
			}
			return fileSource != null && !((InflaterStream)fileSource).Closed && fileSource.CanReadMore();
		}

		/// <summary>
		/// For each handled key, setting.t() selects reading, which returns the current value as
		/// text; otherwise the value is stored and "" is returned. FileDecompressedSize is
		/// read-only: a write falls through to base.ApplySetting.
		/// </summary>
		protected internal override string ApplySetting(IConfigReader setting)
		{
			if (setting.X("writetoprogressevent"))
			{
				if (setting.t())
				{
					return IsFlagSet().ToString();
				}
				SetStreaming(setting.u());
			}
			else if (setting.X("FileComment"))
			{
				if (setting.t())
				{
					return fileComment;
				}
				fileComment = setting.b();
			}
			else if (setting.X("FileDecompressedSize") && setting.t())
			{
				return GetBuffer().ToString();
			}
			else if (setting.X("SuggestCompressedName"))
			{
				if (setting.t())
				{
					return suggestCompressedName.ToString();
				}
				suggestCompressedName = setting.u();
			}
			else
			{
				return base.ApplySetting(setting);
			}
			return "";
		}

		/// <summary>
		/// fileSource becomes null even when Close throws, so the next OpenSource reopens from the
		/// new name.
		/// </summary>
		public override void SetFileName(string value)
		{
			base.SetFileName(value);
			archiveData = null;
			if (fileSource != null)
			{
				try
				{
					fileSource.Close();
				}
				catch (IOException ex)
				{
					throw new OpmlException(ex);
				}
				finally
				{
					fileSource = null;
				}
			}
		}

		/// <summary>
		/// Clearing fileName lets OpenSource fall through to archiveData, though a set dws still
		/// takes priority.
		/// </summary>
		public void SetArchiveData(byte[] data)
		{
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			base.GetCompressionId();
			archiveData = data;
			fileName = "";
		}

		/// <summary>
		/// Example: "out" becomes GetRelativePath("out") plus AltSeparatorChar, while "out/" and ""
		/// gain nothing.
		/// </summary>
		public void SetDirectory(string value)
		{
			directoryPath = GetRelativePath(value);
			if (value != "" && !HasTrailingSeparator(value))
			{
				directoryPath = directoryPath + ArchiveBase.AltSeparatorChar;
			}
		}

		public string GetDirectory()
		{
			return directoryPath;
		}

		protected internal bool HasTrailingSeparator(string value)
		{
			if (value.Length == 0)
			{
				return false;
			}
			char last = value[value.Length - 1];
			return last == '/' || last == '\\';
		}

		public long GetFileTime()
		{
			return TimeConverter.e(lastModifiedTime);
		}

		/// <summary>
		/// A non-null stream here replaces entryName as the compression input and skips setting the
		/// header modified time.
		/// </summary>
		public void SetStream(StreamAdapter stream)
		{
			state.X = stream;
		}

		/// <summary>
		/// Archive stream for extraction; it outranks fileName and archiveData in OpenSource and
		/// ExtractUnix.
		/// </summary>
		public void SetInputStream(StreamAdapter stream)
		{
			dws = stream;
		}

		/// <summary>
		/// Compression target; GetAlgorithm closes it only when CloseStreamAfterCompress is set,
		/// but CompressUnix always closes it.
		/// </summary>
		public void SetOutputStream(StreamAdapter stream)
		{
			base.U = stream;
		}

		public void GetAlgorithm()
		{
			// The LZW path runs before the busy check and ExecuteOperation.
			if (compressionMethod == 1)
			{
				CompressUnix();
				return;
			}
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			StreamAdapter output = base.U;
			GzipOutputStream writer = null;
			StreamAdapter input = state.X;
			try
			{
				if (!ExecuteOperation())
				{
					return;
				}
				if (fileName != "")
				{
					// With an input stream sourcePath is "", so this check only trips for a file
					// source whose xy() equals the archive's.
					string archivePath = new FileNode(fileName).xy();
					string sourcePath = input != null ? "" : new FileNode(entryName).xy();
					if (archivePath == sourcePath)
					{
						ThrowError(112, "File cannot be compressed to itself.");
					}
				}
				// The handler sets cancel[0] through the array; a cancel here returns before any
				// stream is opened.
				bool[] cancel = new bool[1];
				NotifyPassword(0, cancel);
				if (cancel[0])
				{
					return;
				}
				if (input == null)
				{
					totalSize = new FileNode(entryName).A;
				}
				else
				{
					try
					{
						totalSize = input.GetLength();
					}
					catch (Exception)
					{
						// Streams that cannot report a length give 0 as the progress total.
						totalSize = 0L;
					}
				}
				State = 2;
				if (output == null)
				{
					output = fileName != "" ? new FileOutputStream(fileName) : null;
				}
				// Passing this as the sink routes written data through WriteSafely when Streaming
				// is on.
				writer = new GzipOutputStream(output, Encoding, Streaming ? (IByteSink)this : null);
				if (input == null)
				{
					input = new FileStreamReader(entryName);
				}
				if (state.F == "")
				{
					state.F = GetCompressedName();
				}
				writer.SetComment(fileComment);
				writer.SetFileName(state.F);
				if (state.X == null)
				{
					writer.SetModifiedTime(new FileNode(entryName).j());
				}
				writer.SetBlockSize(CompressionLevel);
				byte[] buffer = new byte[ArchiveBase.BufferSize];
				int count;
				// The loop stops at end of input or once Cancelled is set; lastOffset adds
				// uncompressed bytes read, for example two 100-byte reads add 200.
				while ((count = input.ReadRange(buffer, 0, ArchiveBase.BufferSize)) > 0 && !Cancelled)
				{
					lastOffset = lastOffset + count;
					if (!Streaming)
					{
						ReportProgress(null, 0, fileName, lastOffset);
					}
					writer.WriteRange(buffer, 0, count);
					WaitForData(0);
				}
				input.Close();
				writer.Close();
				// An output opened here is always closed; a caller-supplied one is closed only if
				// CloseStreamAfterCompress is set.
				if (base.U == null || CloseStreamAfterCompress)
				{
					output.Close();
				}
				// On a cancel with DeleteOnAbort, V() is called on the archive file and Cancelled
				// is cleared.
				if (Cancelled && DeleteOnAbort)
				{
					new FileNode(fileName).V();
					Cancelled = false;
				}
				State = 1;
				NotifyPercentDone(0);
				WaitForData(0);
			}
			catch (Exception ex)
			{
				// Cleanup errors are discarded so that ThrowWrapped reports the original
				// exception.
				try
				{
					if (input != null)
					{
						input.Close();
					}
					if (writer != null)
					{
						writer.Close();
					}
					if (output != null)
					{
						output.Close();
					}
					if (fileSource != null)
					{
						fileSource.Close();
					}
				}
				catch (Exception)
				{
				}
				ThrowWrapped(ex);
			}
			finally
			{
				State = 1;
			}
		}

		/// <summary>
		/// An output is opened here only when base.U is null. If opening the input file then fails,
		/// only an output created here is closed before error 111 is thrown. Both streams are
		/// closed in the finally block.
		/// </summary>
		private void CompressUnix()
		{
			StreamAdapter output = base.U;
			if (output == null)
			{
				try
				{
					output = new FileOutputStream(fileName);
				}
				catch (IOException)
				{
					throw new OpmlException(112, "Unable to write to specified archive file.");
				}
			}
			StreamAdapter input = state.X;
			if (input == null)
			{
				try
				{
					input = new FileStreamReader(entryName);
				}
				catch (IOException)
				{
					// The archive opened above is closed before the error goes out.
					if (output != base.U)
					{
						try
						{
							output.Close();
						}
						catch (IOException)
						{
						}
					}
					throw new OpmlException(111, "File " + entryName + " not found.");
				}
			}
			try
			{
				try
				{
					totalSize = input.GetLength();
				}
				catch (Exception)
				{
					totalSize = 0L;
				}
				LzwDecoder.Decompress(input, output, listener, totalSize);
			}
			catch (IOException ex)
			{
				// IOException from LzwDecoder becomes error 150 carrying its message.
				throw new OpmlException(150, ex.Message);
			}
			finally
			{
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
			((SessionBase)this).IsFlagSet();
			// The LZW path extracts a single entry and skips the member loop.
			if (compressionMethod == 1)
			{
				ExtractUnix();
				return;
			}
			OpenSource();
			((SessionBase)this).IsFlagSet();
			try
			{
				// ExtractEntry calls PrepareEntry again, which returns at once because isStreaming
				// is set, and clears isStreaming at its end so the next pass reads a new header.
				while (GetHeaders())
				{
					PrepareEntry();
					ExtractEntry();
				}
			}
			catch (OpmlException ex)
			{
				// Error 102 after at least one member is reported through ConfirmAction as
				// trailing data (154) rather than thrown; on the first member it propagates.
				if (state.J > 0 && ex.GetCode() == 102)
				{
					ConfirmAction("Trailing garbage data detected.", 154, state.J, "");
				}
				else
				{
					throw;
				}
			}
			try
			{
				if (fileSource != null)
				{
					fileSource.Close();
				}
			}
			catch (IOException)
			{
			}
		}

		public void ExtractEntry()
		{
			Cancelled = false;
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			// Checks the three archive sources in OpenSource's order.
			if (dws == null && fileName == "" && (archiveData == null || archiveData.Length == 0))
			{
				ThrowError(119, "A valid archive stream or filename must be specified.");
			}
			if (compressionMethod == 1)
			{
				ExtractUnix();
				return;
			}
			try
			{
				lastOffset = 0L;
				// The progress total is taken from the archive file even when dws or archiveData
				// supplies the data.
				totalSize = new FileNode(fileName).A;
				OpenSource();
				PrepareEntry();
				State = 3;
				bool[] skip = new bool[1];
				// The handler may set skip[0], in which case the member is read and discarded
				// without writing output.
				NotifyPassword(state.J, skip);
				if (skip[0])
				{
					SkipEntry(fileSource, 0);
				}
				else
				{
					if (directoryPath != "")
					{
						new FileNode(directoryPath).xf();
					}
					string target = directoryPath.Length > 0 ? directoryPath + entryName : entryName;
					// A false result from the writing overload also drains the member, so the
					// stream ends up past this member's data either way.
					if (!ExtractEntry(target, state.F, fileSource, fileSource.GetLastModifiedMillis(), 0, false))
					{
						SkipEntry(fileSource, 0);
					}
				}
				if (!Cancelled)
				{
					// The checksum is verified and PushBackRemaining is called before the counter
					// moves on. NotifyPercentDone gets the pre-increment index, so the first
					// member reports 0.
					fileSource.VerifyChecksum();
					fileSource.PushBackRemaining();
					int index = state.J;
					state.J = index + 1;
					NotifyPercentDone(index);
					WaitForData(0);
				}
				State = 1;
				isStreaming = false;
			}
			catch (Exception ex)
			{
				try
				{
					if (fileSource != null)
					{
						fileSource.Close();
					}
				}
				catch (Exception)
				{
				}
				ThrowWrapped(ex);
			}
			finally
			{
				// Overrides the State = 1 set above, so a finished extraction leaves State at 0.
				State = 0;
			}
		}

		private void SkipEntry(StreamAdapter source, int reserved)
		{
			byte[] buffer = new byte[ArchiveBase.BufferSize];
			// lastOffset tracks compressed bytes consumed (GetTotalIn), not bytes produced.
			while (source.ReadRange(buffer, 0, buffer.Length) > 0 && !Cancelled)
			{
				lastOffset = ((GzipInputStream)source).GetTotalIn();
				WaitForData(0);
			}
		}

		public void PrepareEntry()
		{
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			if (dws == null && fileName == "" && (archiveData == null || archiveData.Length == 0))
			{
				ThrowError(119, "A valid archive filename must be specified.");
			}
			try
			{
				// Repeat calls do nothing until ExtractEntry or OpenSource clears isStreaming.
				if (isStreaming)
				{
					return;
				}
				if (compressionMethod == 1)
				{
					string name;
					if (fileName == "")
					{
						if (archiveData == null || archiveData.Length == 0)
						{
							return;
						}
						name = "temp.uncompressed";
					}
					else
					{
						// Example: "data.Z" gives "data" and "data.bin" gives
						// "data.bin.uncompressed"; the ".Z" match is case-sensitive.
						name = GetFileNameFromPath(fileName);
						if (name.EndsWith(".Z"))
						{
							name = name.Substring(0, name.LastIndexOf(".Z"));
						}
						else
						{
							name = name + ".uncompressed";
						}
					}
					state.F = name;
					entryName = name;
					isStreaming = true;
					return;
				}
				OpenSource();
				// If no member remains, isStreaming is still set and the previous names stay.
				if (GetHeaders())
				{
					fileSource.ReadHeader(Encoding);
					fileSource.ToArray();
					fileComment = fileSource.FillBuffer();
					state.F = fileSource.GetFileName();
					if (PemEncodingHelper.IsNullOrShort(state.F) && suggestCompressedName)
					{
						state.F = GetCompressedName();
					}
					entryName = GetDecompressedName();
					lastModifiedTime = fileSource.GetLastModifiedMillis();
				}
				isStreaming = true;
			}
			catch (IOException ex)
			{
				try
				{
					if (fileSource != null)
					{
						fileSource.Close();
					}
				}
				catch (IOException)
				{
				}
				// Nulling fileSource makes the next OpenSource reopen the archive from its start.
				fileSource = null;
				throw new OpmlException(ex);
			}
		}

		public void Reset()
		{
			SetFileName("");
			SetSuppressPrompts(false);
			SetStreaming(false);
			SetDirectory("");
			SetInputString("");
			Cancelled = false;
			compressionMethod = 0;
			state.X = null;
			archiveData = null;
			inputData = SessionBase.v;
			fileComment = "";
			entryName = "";
			state.F = "";
			lastModifiedTime = 0L;
		}

		/// <summary>
		/// Priority: entryName, then fileName without ".gz", then fileName plus ".zipped", reduced
		/// to the file name. Example: entryName "" and fileName "/a/log.gz" give "/a/log", then
		/// "log".
		/// </summary>
		private string GetCompressedName()
		{
			string name = fileName + ".zipped";
			if (entryName != "")
			{
				name = entryName;
			}
			else if (fileName.Length > 4 && fileName.ToLower().EndsWith(".gz"))
			{
				name = fileName.Substring(0, fileName.Length - 3);
			}
			return GetFileNameFromPath(name);
		}

		/// <summary>
		/// Priority: header name, then fileName without ".gz" plus ".J" when J is above 0, then
		/// fileName + "." + J + ".unzipped". Example: "/d/a.gz" with J 2 gives "a.2", but "x.gz" is
		/// only 4 long and gives "x.gz.0.unzipped".
		/// </summary>
		private string GetDecompressedName()
		{
			string name = fileName + "." + state.J + ".unzipped";
			if (state.F != "")
			{
				name = state.F;
			}
			else if (fileName.Length > 4 && fileName.ToLower().EndsWith(".gz"))
			{
				name = fileName.Substring(0, fileName.Length - 3) + (state.J > 0 ? "." + state.J : "");
			}
			return GetFileNameFromPath(name);
		}

		private void ExtractUnix()
		{
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			if (fileName == "" && (archiveData == null || archiveData.Length == 0))
			{
				ThrowError(119, "A valid archive filename must be specified.");
			}
			// Names come from PrepareEntry unless State is already 1.
			if (State != 1)
			{
				PrepareEntry();
			}
			StreamAdapter source = null;
			StreamAdapter target = null;
			bool closeSource = true;
			try
			{
				if (dws != null)
				{
					source = dws;
					// A caller-supplied stream is closed only when CloseStreamAfterExtract is set;
					// streams opened here are always closed.
					closeSource = CloseStreamAfterExtract;
				}
				else if (fileName != "")
				{
					source = new FileStreamReader(fileName);
				}
				else
				{
					source = new ByteStream2(archiveData);
				}
				target = new FileOutputStream(directoryPath + entryName);
			}
			catch (IOException)
			{
				// An IOException opening either the source or the target file is reported as code
				// 119.
				throw new OpmlException(119, "Archive file " + fileName + " was not found.");
			}
			try
			{
				try
				{
					totalSize = source.GetLength();
				}
				catch (Exception)
				{
					totalSize = 0L;
				}
				LzwDecoder.DecodeStream(source, target, listener, totalSize);
			}
			catch (IOException ex)
			{
				throw new OpmlException(ex);
			}
			finally
			{
				try
				{
					if (closeSource && source != null)
					{
						source.Close();
					}
					if (target != null)
					{
						target.Close();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		public void Append()
		{
			if (compressionMethod == 1)
			{
				throw new OpmlException(SessionBase.r, "Append is not supported by the UnixCompress compression method.");
			}
			if (archiveData != null && archiveData.Length != 0)
			{
				ThrowError(121, "Append not supported for in-memory archives.");
			}
			if (fileName.Length == 0)
			{
				ThrowError(119, "A valid archive filename must be specified.");
			}
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			bool[] cancel = new bool[1];
			NotifyPassword(0, cancel);
			if (cancel[0])
			{
				return;
			}
			StreamAdapter output = null;
			GzipOutputStream writer = null;
			StreamAdapter input = state.X;
			try
			{
				lastOffset = 0L;
				if (fileName != "")
				{
					string archivePath = new FileNode(fileName).xy();
					string sourcePath = input != null ? "" : new FileNode(entryName).xy();
					if (archivePath == sourcePath)
					{
						ThrowError(112, "File cannot be compressed to itself.");
					}
				}
				if (input == null)
				{
					totalSize = new FileNode(entryName).A;
				}
				else
				{
					try
					{
						totalSize = input.GetLength();
					}
					catch (Exception)
					{
						totalSize = 0L;
					}
				}
				State = 2;
				// The second argument opens the file for appending, so a new gzip member is added
				// after the existing ones.
				output = fileName != "" ? new FileOutputStream(fileName, true) : null;
				writer = new GzipOutputStream(output, Encoding, Streaming ? (IByteSink)this : null);
				if (input == null)
				{
					input = new FileStreamReader(entryName);
				}
				if (state.F == "")
				{
					state.F = GetCompressedName();
				}
				writer.SetComment(fileComment);
				writer.SetFileName(state.F);
				if (state.X == null)
				{
					writer.SetModifiedTime(new FileNode(entryName).j());
				}
				writer.SetBlockSize(CompressionLevel);
				byte[] buffer = new byte[ArchiveBase.BufferSize];
				int count;
				while ((count = input.ReadRange(buffer, 0, ArchiveBase.BufferSize)) > 0 && !Cancelled)
				{
					lastOffset = lastOffset + count;
					if (!Streaming)
					{
						ReportProgress(null, 0, fileName, lastOffset);
					}
					writer.WriteRange(buffer, 0, count);
					WaitForData(0);
				}
				input.Close();
				writer.Close();
				// Unlike GetAlgorithm, the output is always opened from fileName and always closed
				// here.
				output.Close();
				if (Cancelled && DeleteOnAbort)
				{
					new FileNode(fileName).V();
					Cancelled = false;
				}
				State = 1;
				NotifyPercentDone(0);
			}
			catch (Exception ex)
			{
				try
				{
					if (input != null)
					{
						input.Close();
					}
					if (writer != null)
					{
						writer.Close();
					}
					if (output != null)
					{
						output.Close();
					}
					if (fileSource != null)
					{
						fileSource.Close();
					}
				}
				catch (Exception)
				{
				}
				ThrowWrapped(ex);
			}
			finally
			{
				State = 1;
			}
		}

		/// <summary>
		/// fileSource is nulled even when Close throws, so a later OpenSource starts fresh.
		/// </summary>
		protected internal override void ProcessPending()
		{
			if (fileSource == null)
			{
				return;
			}
			try
			{
				fileSource.Close();
			}
			catch (Exception ex)
			{
				throw new OpmlException(ex);
			}
			finally
			{
				fileSource = null;
			}
		}
	}
}
