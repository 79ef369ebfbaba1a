using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Asn1Codec
{
	internal abstract class ArchiveEngine : ScriptSession
	{
		/// <summary>
		/// The idle state.
		/// </summary>
		protected internal const int StateIdle = 0;

		/// <summary>
		/// The preparing state.
		/// </summary>
		protected internal const int StatePreparing = 1;

		/// <summary>
		/// The processing state.
		/// </summary>
		protected internal const int StateProcessing = 2;

		/// <summary>
		/// The finishing state.
		/// </summary>
		protected internal const int StateFinishing = 3;

		/// <summary>
		/// The archive path separator character.
		/// </summary>
		protected internal const char ForwardSlash = '/';

		internal bool IsStopped;

		internal string Label3;

		/// <summary>
		/// Releases the resources held by the open archive.
		/// </summary>
		protected internal abstract void ReleaseResources();

		/// <summary>
		/// This methods returns true if this object is busy.
		/// </summary>
		protected internal bool IsWindowsPlatform()
		{
			// Only the processing and finishing states count as busy; preparing (1) does not block
			// changes.
			bool returnValue = (State == 2 || State == 3);
			return returnValue;
		}

		/// <summary>
		/// A byte counter for this object.
		/// </summary>
		protected internal long ByteCount = 0;

		/// <summary>
		/// The current state of this object.
		/// </summary>
		protected internal int State = 0;

		/// <summary>
		/// Holds the name of the character encoding in which the file name entry is stored.
		/// </summary>
		protected internal string Encoding = "";

		/// <summary>
		/// A flag that indicates that the extraction should be aborted.
		/// </summary>
		protected internal bool IsAborted = false;

		/// <summary>
		/// A flag that specifies whether any files being extracted should be deleted on abort.
		/// </summary>
		protected internal bool DeleteOnAbort = true;

		/// <summary>
		/// A flag that indicates whether the output stream should be closed after compression.
		/// </summary>
		protected internal bool CloseStreamAfterCompress = true;

		/// <summary>
		/// A flag that indicates whether the input stream should be closed after decompression.
		/// </summary>
		protected internal bool CloseStreamAfterExtract = true;

		/// <summary>
		/// A flag that specifies whether each and every file should be written when extracting
		/// an archive, set to true by default.
		/// </summary>
		protected internal bool WriteToFile = true;

		/// <summary>
		/// A flag that specifies whether the file date should be set to the modified time of
		/// the input file.
		/// </summary>
		protected internal bool PreserveModifiedTime = true;

		/// <summary>
		/// An output stream to write the archive to if this object is archiving or appending.
		/// </summary>
		protected internal StreamAdapter OutputStream = null;

		/// <summary>
		/// An input stream to read the archive from if this object is open for reading.
		/// </summary>
		protected internal StreamAdapter InputSource2 = null;

		/// <summary>
		/// A flag that indicates whether the input stream has a specified length.
		/// </summary>
		protected internal bool HasKnownSize = false;

		/// <summary>
		/// The algorithm to use for calculating file hashes.
		/// </summary>
		protected internal string FileHashAlgorithm = "";

		/// <summary>
		/// The archival event handler.
		/// </summary>
		internal ZipFileOptions Progress = null;

		/// <summary>
		/// The default answer when asked whether an existing file may be overwritten.
		/// </summary>
		protected internal bool AllowOverwrite = true;

		/// <summary>
		/// A flag that specifies whether file errors are reported without throwing.
		/// </summary>
		protected internal bool Quiet = false;

		/// <summary>
		/// A flag that specifies whether to overwrite readonly files.
		/// </summary>
		protected internal bool OverwriteReadonlyFiles = false;

		/// <summary>
		/// Represents the level of compression of this object.
		/// </summary>
		protected internal int CompressionLevel = 4;

		/// <summary>
		/// A flag that indicates that data should be sent through the archival event.
		/// </summary>
		protected internal bool IsStreaming = false;

		/// <summary>
		/// The number of bytes of input data processed so far.
		/// </summary>
		protected internal long CurrentBytes = 0;

		/// <summary>
		/// The total bytes to process of the input data in this object.
		/// </summary>
		protected internal long TotalSize = 0;

		protected internal string ArchivePath = "";

		/// <summary>
		/// The constructor for this object.
		/// </summary>
		/// <param name="container">The IComponent container for this object.</param>
		public ArchiveEngine(object container) : base(container)
		{
			// A zero timeout is set at construction; its meaning is defined by the base session.
			SetTimeoutValue(0);
		}

		/// <summary>
		/// Returns the attributes of the specified file.
		/// </summary>
		/// <param name="diskfile">The file concerned.</param>
		/// <param name="isDirectory">Whether the file is a directory.</param>
		protected internal int GetFileFlags(FileNode diskfile, bool isDirectory)
		{
			return (ComputeFileFlags(diskfile, isDirectory, true));
		}

		/// <summary>
		/// Returns the attributes of the specified file.
		/// </summary>
		/// <param name="diskfile">The file concerned.</param>
		protected internal int ReadFileFlags(FileNode diskfile)
		{
			return (ComputeFileFlags(diskfile, false, false));
		}

		/// <summary>
		/// Returns the attributes of the specified file.
		/// </summary>
		/// <param name="diskfile">The file concerned.</param>
		/// <param name="isDirectory">Whether the file is a directory; used only when stat is true.</param>
		/// <param name="stat">When false, the directory flag is read from the file.</param>
		protected internal int ComputeFileFlags(FileNode diskfile, bool isDirectory, bool stat)
		{
			int returnValue = 0;
			if (!stat)
			{
				// When stat is false the directory flag comes from the file node rather than from
				// the caller.
				isDirectory = diskfile.IsPathValid();
			}

			if (isDirectory)
			{
				// The flag values 1, 2, 4, 16 and 32 match the FileAttributes bits ReadOnly,
				// Hidden, System, Directory and Archive, so the result can be cast back by
				// SetFileFlags.
				returnValue |= 16;
			}

			FileAttributes a = ((new FileInfo(diskfile.GetPath())).Attributes);
			if ((a & FileAttributes.Hidden) == FileAttributes.Hidden)
			{
				returnValue |= 2;
			}

			if ((a & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				returnValue |= 1;
			}

			if ((a & FileAttributes.Archive) == FileAttributes.Archive)
			{
				returnValue |= 32;
			}

			if ((a & FileAttributes.System) == FileAttributes.System)
			{
				returnValue |= 4;
			}

			return returnValue;
		}

		/// <summary>
		/// The setAttributes method sets the attributes of the specified file.
		/// </summary>
		/// <param name="diskfile">The file concerned.</param>
		/// <param name="attributes">The attributes to set on the file.</param>
		protected internal void SetFileFlags(FileNode diskfile, int attributes)
		{
			// A zip entry's external attributes hold the DOS attributes in the low 16 bits (a Unix-made entry keeps its file
			// mode in the high ones, which no FileAttributes value takes).
			(new FileInfo(diskfile.GetPath())).Attributes = (FileAttributes)(attributes & 0xffff);
		}

		/// <summary>
		/// This method returns the value of the WriteToFile flag, true by default.
		/// </summary>
		public bool IsSecurityBypassed()
		{
			return this.WriteToFile;
		}

		/// <summary>
		/// This method sets the value of the WriteToFile flag.
		/// </summary>
		/// <param name="writeToFile">A flag that specifies whether each entry in the archive should
		/// be extracted or not.</param>
		public void SetPlatformSecurityApi(bool writeToFile)
		{
			this.WriteToFile = writeToFile;
		}

        /// <summary>
        /// Returns the algorithm currently used to calculate file and stream hashes.
        /// </summary>
        public string GetFileHashAlgorithm()
        {
            return this.FileHashAlgorithm;
        }

		/// <summary>
		/// Sets the algorithm to calculate file and stream hashes.
		/// </summary>
		/// <param name="value">The algorithm name.</param>
		public void SetRecordFile(string value)
		{
			FileHashAlgorithm = value;
		}

		/// <summary>
		/// The setError method sets an error code and throws an exception.
		/// </summary>
		/// <param name="errCode">The error code.</param>
		/// <param name="message">The error message.</param>
		protected internal void FailWithCode(int errCode, String message)
		{
			BeforeFail();
			throw new OpmlException(errCode, message);
		}

		/// <summary>
		/// The setUnspecifiedError method throws an unspecified exception.
		/// </summary>
		protected internal void GetThreadCulture()
		{
			BeforeFail();
			throw new OpmlException(0, "Unspecified error.");
		}

		/// <summary>
		/// The setUnspecifiedError method throws an unspecified exception.
		/// </summary>
		/// <param name="ex">The original exception.</param>
		protected internal void FailWrapped(Exception ex)
		{
			BeforeFail();
			if (ex is OpmlException)
			{
				throw (OpmlException)ex;
			}
			else
			{
				throw new OpmlException(ex);
			}
		}

		/// <summary>
		/// The setFileError method sets an error code and throws an exception based on a file system error.
		/// </summary>
		/// <param name="fileSysMessage">The file system error message.</param>
		/// <param name="fileSysErrCode">The error code corresponding to the file system error.</param>
		/// <param name="header">The current header ID. Used to give an indication of where the issue occurred.</param>
		/// <param name="fileName">The file on which the error occurred.</param>
		protected internal void ReportError(String fileSysMessage, int fileSysErrCode, int header, String fileName)
		{
			this.ReportErrorChecked(fileSysMessage, fileSysErrCode, header, fileName, false);
		}

        protected internal void ReportErrorChecked(String fileSysMessage, int fileSysErrCode, int header, String fileName, bool useCustomError)
        {
            // A one-element array lets the listener change the answer in place; it starts true
            // when the caller asks for a custom error or Quiet is set, and false otherwise.
            bool[] go = new bool[] { useCustomError || Quiet };
            NotifyError(fileSysMessage, fileSysErrCode, header, fileName, go);
            // The exception is thrown only if the listener leaves or sets go[0] to false.
            if (!go[0])
                throw new OpmlException(fileSysErrCode, fileSysMessage);
        }

		private void BeforeFail()
		{
		}

		/// <summary>
		/// The setInputFileStream methods sets the object to process an input archive file.
		/// Should only be used internally.
		/// </summary>
		/// <param name="value">The input archive data.</param>
		protected internal void SetInput(byte[] value)
		{
			if (IsWindowsPlatform())
			{
				FailWithCode(125, "Component is busy.");
			}

			// Any open archive is released first so the new byte input does not mix with a
			// previous source.
			AreEventsSynchronized();
			InputSource2 = new ByteStream2(value);
			// Clearing the path makes later operations use the in-memory input rather than a file
			// on disk.
			ArchivePath = "";
		}

		/// <summary>
		/// This method closes an archive.
		/// </summary>
		protected internal void AreEventsSynchronized()
		{
			// Resources are released only when an operation has moved the state past idle; I/O
			// errors while closing are ignored so the state is always reset to idle.
			if (State != 0)
			{
				try
				{
					ReleaseResources();
				}
				catch (IOException)
				{
					// Ignore exceptions
				}
			}

			State = 0;
		}

		/// <summary>
		/// This method should only be called by the garbage collector, and never manually.
		/// </summary>
		/// <param name="disposing">The indication of whether the method was invoked by the runtime
		/// from the finalizer.</param>
		public override void ReleaseResources(bool disposing)
		{
			// Managed cleanup runs only on explicit disposal and only once; any error is swallowed
			// so the base disposal still runs.
			if (disposing && !IsDisposed)
			{
				try
				{
					ReleaseResources();
				}
				catch (Exception)
				{
					// Ignore exceptions
				}
			}

			base.ReleaseResources(disposing);
		}

		/// <summary>
		/// This method returns the level of compression used by this object, 4 by default.
		/// </summary>
		/// <returns>The level of compression used by this object.</returns>
		public int GetTimeout2()
		{
			return (this.CompressionLevel);
		}

		/// <summary>
		/// This method sets the level of compression used by this object.
		/// </summary>
		/// <param name="level">The level of compression.</param>
		public virtual void SetCompressionLevel(int level)
		{
			CompressionLevel = level;
			// The level is clamped to the range 0 to 6, so a request of 9 becomes 6 and -1 becomes
			// 0.
			if (CompressionLevel < 0)
			{
				CompressionLevel = 0;
			}

			if (CompressionLevel > 6)
			{
				CompressionLevel = 6;
			}
		}

		/// <summary>
		/// This method returns the Quiet flag, used to indicate whether
		/// file errors are reported without throwing.
		/// </summary>
		public bool GetQuiet()
		{
			return (Quiet);
		}

		/// <summary>
		/// This method sets the Quiet flag.
		/// </summary>
		/// <param name="value">whether file errors are reported without throwing.</param>
		public void SetQuiet(bool value)
		{
			Quiet = value;
		}

		/// <summary>
		/// This method sets the sendDataToEvent flag.
		/// </summary>
		/// <param name="value">The flag for whether to send data through the Notification event.</param>
		public void SetStreaming(bool value)
		{
			if (IsWindowsPlatform())
			{
				FailWithCode(125, "Component is busy.");
			}

			IsStreaming = value;
		}

		/// <summary>
		/// This method gets the sendDataToEvent flag.
		/// </summary>
		public bool IsMasterThreadEnabled()
		{
			return (IsStreaming);
		}

		/// <summary>
		/// The setEncoding method sets the character encoding used in the archive file.
		/// </summary>
		/// <param name="text">The character encoding used in the archive file.</param>
		protected internal void SetEncoding(String text)
		{
			Encoding = text;
		}

		/// <summary>
		/// Sets the archive file path.
		/// </summary>
		/// <param name="value">The name of the input archive file.</param>
		public virtual void SetArchivePath(string value)
		{
			if (IsWindowsPlatform())
			{
				FailWithCode(125, "Component is busy.");
			}

			ArchivePath = value;
		}

        /// <summary>
        /// Gets the archive file path.
        /// </summary>
        public string GetArchivePath()
        {
            return this.ArchivePath;
        }

        /// <summary>
        /// This method aborts the process.
        /// </summary>
        public virtual void Abort()
		{
			IsAborted = true;
		}

		/// <summary>
		/// Checks whether the specified file can be written.
		/// </summary>
		///
		/// <param name="fileNames">An array of filenames to consider.</param>
		/// <param name="fileIndex">The file index.</param>
		/// <param name="skipWriteCheck">When true, the write access check is skipped.</param>
		internal bool ProcessFile(String[] fileNames, int fileIndex, bool skipWriteCheck)
		{
			bool ok = false;
			String filePath = fileNames[0];
			FileNode file = new FileNode(fileNames[0]);
			bool[] cont = new bool[] { AllowOverwrite };
			if (!file.IsAccessible())
			{
				ok = true;
			}
			else
			{
				NotifyOverwrite(fileNames, cont);
				// The listener may replace fileNames[0] with another path; a changed path counts
				// as consent to write there, otherwise cont[0] (seeded from AllowOverwrite)
				// decides.
				ok = !(filePath == fileNames[0]) || cont[0];
			}
			
			// Re-created because the listener may have redirected the write to a different path,
			// whose existence and read-only state must be checked afresh.
			file = new FileNode(fileNames[0]);
			if (file.IsAccessible() && ok)
			{
				System.IO.FileInfo f = new System.IO.FileInfo(fileNames[0]);
				if ((f.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				{
					if (OverwriteReadonlyFiles)
					{
						// Remove readonly attribute
						f.Attributes &= ~FileAttributes.ReadOnly;
						// Unless appending, the existing read-only file is removed so the later
						// write creates a new file rather than opening the old one.
						if (!skipWriteCheck)
							file.TryRemove();
					}
					else
					{
						ok = false;
						// With Quiet off and no listener setting go, this throws; with Quiet on it
						// only reports, and ok stays false so the file is skipped.
						ReportError("File " + fileNames[0] + " exists and is readonly.", 112, fileIndex, fileNames[0]);
					}
				}
			}

            // Opening the target once for writing surfaces permission or lock errors before any
            // data is copied. Appending callers pass skipWriteCheck, because this open would
            // truncate the existing file.
            if (ok && !skipWriteCheck)
                try
                {
                    FileOutputStream o = new FileOutputStream(fileNames[0]);
                    o.Close();
                }
                catch (System.IO.IOException e)
                {
                    // we were unable to open for write access to the file...
                    ReportError("Unable to write file: " + OpmlException.GetErrorText(e), 112, fileIndex, fileNames[0]);
                    return false;
                }

			return ok;
		}

		/// <summary>
		/// The execute method checks for problems, then prepares the specified archive.
		/// </summary>
		protected internal virtual bool RunOperation()
		{
			if (IsWindowsPlatform())
			{
				FailWithCode(125, "Component is busy.");
			}

			// Reset the progress
			CurrentBytes = 0;
			IsAborted = false;
			// With no archive path the result goes to an output stream or through the listener;
			// with neither, nothing would be produced, so it fails with code 119.
			if (ArchivePath == "")
			{
				if (OutputStream == null)
				{
					if (!IsStreaming)
					{
						FailWithCode(119, "No output would be produced. Specify an archive or enable streaming.");
					}
				}

				return true;
			}

			try
			{
				String[] fileName = new String[] { ArchivePath };
				// Parent directories are created first, so the trial open in ProcessFile finds
				// them; those of a path the overwrite listener replaces are created below.
				SetCharset(ArchivePath);
				bool ok = ProcessFile(fileName, 0, false);
				// The path is taken back because the overwrite listener may have replaced it.
				ArchivePath = fileName[0];
				if (ok)
				{
					SetCharset(ArchivePath);
				}

				return ok;
			}
			catch (IOException ioe)
			{
				FailWrapped(ioe);
				return false;
			}
		}

		/// <summary>
		/// Creates the directory if does not exist already.
		/// </summary>
		/// <param name="filename">The file to check.</param>
		protected internal void SetCharset(string filename)
		{
			string s = GetDirectory(filename);
			// A bare file name has an empty directory part, so no directory is created.
			if (s != null && s.Length != 0)
			{
				// don't bother calling mkdir if the directory already exists.
				if ((new FileNode(s)).IsAccessible() == false)
				{
					if (TryCreateDirectory(s) == false)
						FailWithCode(113, "Failed to create necessary directories.");
				}
			}
		}

		/// <summary>
		/// Creates the directory and any parent directories if any and if the
		/// ones do not exist already.
		/// </summary>
		/// <param name="canonSourcePath">The directory path.</param>
		private bool TryCreateDirectory(String canonSourcePath)
		{
			try
			{
				string s = new FileNode(canonSourcePath).GetPath();
				Directory.CreateDirectory(s);
			}
			catch (Exception)
			{
				return false; // failure to create dir (permissions etc...)
			}

			return true;
		}

        /// <summary>
        /// Extracts an individual file from the archive.
        /// </summary>
        /// <param name="diskfile">The file to extract to.</param>
        /// <param name="fileName">The name reported with the progress notifications.</param>
        /// <param name="fileStream">The stream holding the data to extract.</param>
        /// <param name="modifiedTime">The time to set on the extracted file.</param>
        /// <param name="diskfilearr">The index of the file in the archive.</param>
        /// <param name="append">Whether the output file is opened for appending.</param>
        internal bool ExtractEntry(string diskfile, string fileName, StreamAdapter fileStream, long modifiedTime, int diskfilearr, bool append)
		{
			bool ok;
			StreamAdapter outStream = null;
			// With no target file and streaming off, the data has nowhere to go and the entry is
			// skipped.
			if (diskfile == "" && !IsStreaming)
			{
				ok = false;
			}
			else
			{
				if (!(diskfile == "") && this.WriteToFile)
				{
					if (!(ArchivePath == ""))
					{
						// Both paths are normalised through FileNode before comparing, so that the
						// archive being read is never truncated by its own extraction.
						if ((new FileNode(diskfile)).GetPath().Equals((new FileNode(ArchivePath)).GetPath()))
						{
							throw new IOException("Archive may not be overwritten when decompressing.");
						}
					}
					String[] paths = new String[] { diskfile };
					// The append flag doubles as skipWriteCheck, so an appended file is not
					// truncated by the trial open.
					ok = ProcessFile(paths, diskfilearr, append);
					if (!ok)
					{
						ok = false;
						return false;
					}
					else
					{
						// The listener may have redirected the output, so the possibly changed
						// path is opened.
						diskfile = paths[0];
						outStream = new ByteTable(new FileOutputStream(diskfile, append));
					}
				}

				try
				{
					byte[] data = new byte[BufferSize];
					int read = 0;
					long processed = 0;
					long totalRead = 0;
					if (HasKnownSize)
					{
						totalRead = fileStream.ReadLength();
					}

					while ((read = fileStream.ReadBlock(data, 0, data.Length)) > 0)
					{
						// After an abort the loop keeps reading to drain the stream but stops
						// reporting and writing.
						if (!IsAborted)
						{
							// For an inflater the compressed bytes consumed are used, matching a
							// total measured on the compressed archive; otherwise the decoded byte
							// count is added.
							if (fileStream is IInflaterStream && !this.SkipChecksum())
							{
								CurrentBytes = ((IInflaterStream)fileStream).GetTotalIn();
							}
							else
							{
								CurrentBytes = CurrentBytes + read;
							}

							if (IsStreaming)
							{
								// Data is handed to the listener only when streaming; otherwise a
								// null buffer carries the progress alone.
								WriteBuffer(data, read, fileName, CurrentBytes);
							}
							else
							{
								WriteBuffer(null, 0, fileName, CurrentBytes);
							}

							processed = processed + read;
							if (outStream != null)
							{
								outStream.WriteRange(data, 0, read);
							}

							// A zero-length wait between blocks gives the session a chance to
							// react, for example to an abort.
							WaitForMilliseconds(0);
						}
					}

					// With an unknown total no percentage can be computed, so a single 100 percent
					// notice is sent at the end.
					if (TotalSize == 0)
					{
						NotifyProgress(SessionBase.EmptyBytes, fileName, 0, 100);
					}

					// A length mismatch with a known size means the entry was cut short; the
					// listener may set go to continue instead of failing.
					if (HasKnownSize && (processed != totalRead) && !IsAborted)
					{
						bool[] go = new bool[] { false };
						String message = "Unexpected EOF in archive.";
						NotifyError(message, 156, diskfilearr, diskfile, go);
						if (!go[0])
						{
							FailWithCode(156, message);
						}
					}
				}
				catch (Exception ex)
				{
					try
					{
						if (outStream != null)
						{
							outStream.Close();
						}
					}
					catch (Exception)
					{
						// may get an exception when closing, but we don't care.
					}

					// FailWrapped always throws, so after an error control never reaches the
					// closing steps below.
					FailWrapped(ex);
				}

				try
				{
					// Closing these stream types is left to their owner, since the underlying
					// archive stream is still needed.
					if (!(fileStream is GZipInputStream || fileStream is Bzip2InputStream)) // we can't close these streams
					{
						fileStream.Close();
					}
				}
				catch (OpmlException e)
				{
					try
					{
						if (outStream != null)
						{
							outStream.Close();
						}
					}
					catch (Exception)
					{
						// may get an exception when closing, but we don't care.
					}

					// A CRC mismatch (code 127) raised on close is only reported, and is not
					// reported at all after an abort; other codes are rethrown.
					if ((e as OpmlException).GetCode() == 127)
					{
						if (!IsAborted)
						{
							ReportError("The CRC checksum is incorrect.", 127, diskfilearr, diskfile);
						}
					}
					else
					{
						throw (OpmlException)e;
					}
				}

				if (!(diskfile == "") && this.WriteToFile)
				{
					// outStream is set whenever this condition holds, because ProcessFile
					// returning false returned early above.
					outStream.Close();
					// An aborted partial file is deleted when DeleteOnAbort is set; otherwise the
					// file date is restored.
					if (IsAborted && DeleteOnAbort)
					{
						try
						{
							(new FileNode(diskfile)).TryRemove();
						}
						catch (Exception)
						{
							// may throw exception here, but we don't care.
						}
					}
					else
					{
						if (PreserveModifiedTime)
						{
							try
							{
								// A false result and an exception are both reported as error 128,
								// which throws unless Quiet or the listener allows continuing.
								bool mtimeSet = (new FileNode(diskfile)).TrySetCreated(modifiedTime);
								if (!mtimeSet)
								{
									ReportError("Unable to set file date.", 128, diskfilearr, diskfile);
								}
							}
							catch (Exception)
							{
								ReportError("Unable to set file date.", 128, diskfilearr, diskfile);
							}
						}
					}
				}

				ok = true;
			}

			return ok;
		}

		protected internal override String ApplyConfigProperty(IConfigReader atts)
		{
			// Each setting is read when the reader is in query mode and written otherwise; a write
			// always returns an empty string.
			if (atts.r("encoding"))
			{
				if (atts.i())
				{
					return Encoding;
				}
				else
				{
					SetEncoding(atts.K());
					return "";
				}
			}
			else if (atts.r("overwritereadonlyfiles"))
			{
				if (atts.i())
				{
					return "" + OverwriteReadonlyFiles;
				}
				else
				{
					OverwriteReadonlyFiles = atts.a();
					return "";
				}
			}
			else if (atts.r("DeleteOnAbort"))
			{
				if (atts.i())
				{
					return "" + DeleteOnAbort;
				}
				else
				{
					DeleteOnAbort = atts.a();
					return "";
				}
			}
			else if (atts.r("CloseStreamAfterCompress"))
			{
				if (atts.i())
				{
					return "" + CloseStreamAfterCompress;
				}
				else
				{
					CloseStreamAfterCompress = atts.a();
					return "";
				}
			}
			else if (atts.r("CloseStreamAfterExtract"))
			{
				if (atts.i())
				{
					return "" + CloseStreamAfterExtract;
				}
				else
				{
					CloseStreamAfterExtract = atts.a();
					return "";
				}
			}
			else if (atts.r("WriteToFile"))
			{
				if (atts.i())
				{
					return "" + this.WriteToFile;
				}
				else
				{
					this.WriteToFile = atts.a();
					return "";
				}
			}
			else if (atts.r("PreserveModifiedTime"))
			{
				if (atts.i())
				{
					return "" + PreserveModifiedTime;
				}
				else
				{
					PreserveModifiedTime = atts.a();
					return "";
				}
			}
			else if (atts.r("fileHashAlgorithm"))
			{
				if (atts.i())
				{
					return "" + FileHashAlgorithm;
				}
				else
				{
					FileHashAlgorithm = atts.B();
					return "";
				}
			}
			else
			{
				// Unknown names go to the base session.
				return base.ApplyConfigProperty(atts);
			}
		}

		/// <summary>
		/// Sends the progress made on a percentage basis.(alt.)
		/// </summary>
		/// <param name="data">Uncompressed data.</param>
		/// <param name="count">The length of the input buffer to send.</param>
		/// <param name="fileName">The name of the file being written on disk.</param>
		/// <param name="crc">The number of bytes processed up to this point.</param>
		public void WriteBuffer(byte[] data, int count, string fileName, long crc)
		{
			long percentCompleted = 0;

			if (TotalSize != 0)
			{
				// Percent is bytes so far times 100 over the total, so 2048 of 8192 gives 25; it
				// stays 0 when the total is unknown.
				percentCompleted = (100 * crc) / TotalSize;
			}

			// A partial last block is copied out so the listener gets exactly count bytes; a null
			// buffer has count 0 and goes straight through.
			if (count != 0 && count < data.Length)
			{
				byte[] newdata = new byte[count];
				Array.Copy(data, 0, newdata, 0, count);
				NotifyProgress(newdata, fileName, crc, (int)percentCompleted);
			}
			else
			{
				NotifyProgress(data, fileName, crc, (int)percentCompleted);
			}
		}

		/// <summary>
		/// The archive method called by the Gzip and Zip routines to report progress.
		/// </summary>
		/// <param name="buffer">A buffer containing partially processed data from the input stream.</param>
		/// <param name="fileName">The name of the file being written on disk.</param>
		/// <param name="crc">The number of bytes processed up to this point.</param>
		/// <param name="percentComplete">The approximate percentage of the archive process completed so far.</param>
		protected internal virtual void NotifyProgress(byte[] buffer, string fileName, long crc, int percentComplete) // alt
		{
			if (this.Progress != null)
			{
				this.Progress.OnDataWritten(buffer, fileName, crc, percentComplete);
			}
		}

		/// <summary>
		/// The extract method sends progress messages for overwriting existing files.
		/// </summary>
		/// <param name="paths">The paths being handled.</param>
		/// <param name="cont">Whether to continue with the file write.</param>
		public void NotifyOverwrite(string[] paths, bool[] cont)
		{
			if (this.Progress != null)
			{
				this.Progress.OnNamesRead(paths, cont);
			}
		}

		/// <summary>
		/// The extract method sends progress messages if a file-system error occurred.
		/// </summary>
		/// <param name="message">The file-system error message.</param>
		/// <param name="code">The file-system error code.</param>
		/// <param name="fileIndex">The file index in the archive.</param>
		/// <param name="fileName">The file on which the error occurred.</param>
		/// <param name="go">Whether to continue if the error occurs.</param>
		public void NotifyError(String message, int code, int fileIndex, string fileName, bool[] go)
		{
			if (this.Progress != null)
			{
				this.Progress.OnEntryStarted(message, code, fileIndex, fileName, go);
			}
		}

		/// <summary>
		/// Sends a message indicating that an input file has been archived.(alt.)
		/// </summary>
		/// <param name="fileIndex">The index pointing to the name of the file being worked with.</param>
		/// <param name="cont">Whether to continue to archive the specfied file or not.</param>
		public void NotifyPrompt(int fileIndex, bool[] cont) // alt
		{
			if (this.Progress != null)
			{
				this.Progress.OnFlagsRead(fileIndex, cont);
			}
		}

		/// <summary>
		/// Sends a message indicating that an input file has been processed.(alt.)
		/// </summary>
		/// <param name="fileIndex">The index pointing to the name of the file.</param>
		public void NotifyPercent(int fileIndex) // alt
		{
			if (this.Progress != null)
			{
				this.Progress.OnCountRead(fileIndex);
			}
		}

		/// <summary>
		/// Gets the path to the specified file before its extracted from the archive.
		/// </summary>
		/// <param name="file">the file to get the path of.</param>
		/// <returns>The extracted file's path of the specified file.</returns>
		protected internal string ToNativeSeparators(String file)
		{
			return ByteTransforms.DecodeString<String>(file, ForwardSlash, NativeSeparator, 17, '\u0017');
		}

		/// <summary>
		/// Gets the path to the specified file in the archive, complete with separators.
		/// </summary>
		/// <param name="file">the file to get the path of.</param>
		/// <returns>The extracted file's path of the specified file.</returns>
		protected internal string GetEntryName(String file)
		{
			int a = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<String>(file, ':', 413, 417);
			// Text up to the last colon is dropped, removing a drive letter or a URL scheme before
			// native separators become forward slashes.
			if (a != -1)
				file = BufferHelper.Substring2(file, a + 1); // support ftp:// paths

			return ByteTransforms.DecodeString<String>(file, NativeSeparator, ForwardSlash, 717, '\u02CB');
		}

		/// <summary>
		/// Gets the directory part of the specified file path.
		/// </summary>
		/// <param name="file">the file to get the path of.</param>
		/// <returns>The directory of the specified file.</returns>
		protected internal string GetDirectory(String file)
		{
			int slash = FindLastSeparator(file);
			IConvertible returnValue;
			// A separator at index 0 keeps the root itself, so "/a" yields "/".
			if (slash == 0)
				returnValue = BufferHelper.o(file, 0, 1);
			else if (slash == -1)
				returnValue = "";
			else if (slash > 1 && file[slash - 1] == ':')
				returnValue = BufferHelper.o(file, 0, slash + 1); // handle drive without / after it
			else
				returnValue = BufferHelper.o(file, 0, slash);

			return (String)returnValue;
		}

		/// <summary>
		/// Returns the file itself without the path.
		/// </summary>
		/// <param name="file">The fully qualified file.</param>
		/// <returns>The file, without the path.</returns>
		protected internal string GetFileName(String file)
		{
			int slash = FindLastSeparator(file);
			IConvertible returnValue;
			if (slash == -1)
				returnValue = file;
			else
				returnValue = BufferHelper.Substring2(file, slash + 1); // skip the / char

			return (String)returnValue;
		}

		/// <summary>
		/// This method returns the location of the separator character.
		/// </summary>
		/// <param name="file">the file to get the separator index of.</param>
		/// <returns>The index of the separator character in the file.</returns>
		protected internal int FindLastSeparator(String file)
		{
			int colon = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<String>(file, '\\', 254, 194);
			int slash = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<String>(file, '/', 56, 4);

			// Both separator kinds are accepted, so the later of the two wins regardless of
			// platform.
			if (colon > slash)
				slash = colon;

			return slash;
		}

        /// <summary>
        /// Subclasses may return true to count progress by decoded bytes even for an inflater
        /// stream.
        /// </summary>
        protected internal virtual bool SkipChecksum()
        {
            return false;
        }

		/// <summary>
		/// The buffer size to use during input/output stream dumping.
		/// </summary>
		protected internal static int BufferSize = 4096;

		/// <summary>
		/// The default directory separator character.
		/// </summary>
		protected internal static char NativeSeparator = FileNode.SeparatorChar;

		/// <summary>
		/// Defines whether the applications default separator is slash or backslash.
		/// </summary>
		protected internal static bool IsSlashNative = (ForwardSlash == NativeSeparator);
	}
}
