/*
 * Builds, extends, trims and extracts zip archives on top of ArchiveExtractor. Settings live in
 * private fields, in the shared settings object and in base-class properties, and ApplyOption maps
 * option names onto the same accessors. Reset picks an entry writer from the output stream, the
 * streaming flag and the archive file, then feeds each selected entry through CompressEntry into
 * WriteEntry, which fills a ZipEntryMetadata record and copies the source bytes into the writer.
 * PrepareExtraction opens a ZipArchive2 reader over the input stream, the in-memory buffer or the
 * named file, in that order of preference, and LoadEntries copies its records into Entries. Append
 * and the two delete methods re-read the archive through that reader before and after rewriting
 * the file, so entry indices always line up with the reader's records.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using CryptoBridge = Asn1Codec.CryptoHelper3;

namespace Ciphers
{
	/// <summary>
	/// Reset passes this instance as the IArchiveCallback to ZipOutputStream whenever streaming is
	/// enabled, so writer callbacks come back through it.
	/// </summary>
	internal class ZipArchive : ArchiveExtractor, Asn1Codec.IArchiveCallback
	{
		/// <summary>
		/// WriteEntry and CreateCompressionStrategy compare compressionMethod against the literals
		/// 0, 1 and 2, not these constants. Any other value falls back to deflate in
		/// CreateCompressionStrategy and leaves the record's method untouched in WriteEntry.
		/// </summary>
		public const int MethodStore = 0;
		public const int MethodDeflate = 1;
		public const int MethodBzip2 = 2;
		public const int MethodPpmd = 3;

		/// <summary>
		/// WriteStateOpen keeps entryWriter alive after Reset returns, so the next Reset adds
		/// entries to the same writer instead of creating a new one.
		/// </summary>
		private static int WriteStateIdle = 0;
		private static int WriteStateOpen = 1;

		// Variables.
		protected internal ZipArchive2 archiveWriter;
		/// <summary>
		/// When non-null and non-empty, PrepareExtraction reads from this buffer, and Append and
		/// both delete methods refuse to run; SetArchiveName clears it.
		/// </summary>
		private Byte[] memoryArchive; // Holds an in-memory archive (as a buffer).
		protected internal String comment;
		internal bool markAsText;
		internal bool streamingEncryption;
		internal bool aesUniqueKeys;
		private bool useFileModifiedByte;
		/// <summary>
		/// Never null after ExtractFiltered. When non-empty it overrides each entry's own password,
		/// encryption strength and unique-key flag in WriteEntry.
		/// </summary>
		private String password; // Password to add to all newly created records
		/// <summary>
		/// Chooses both the zip method number written in WriteEntry and the codec built by
		/// CreateCompressionStrategy, so the two must agree.
		/// </summary>
		private int compressionMethod;
		/// <summary>
		/// Holds WriteStateIdle or WriteStateOpen. It is reset to idle on every exception in Reset
		/// and by ResetState.
		/// </summary>
		private int writeState;
		/// <summary>
		/// When true, every record written by WriteEntry and the writer in Reset get the zip64 flag
		/// regardless of size or entry count.
		/// </summary>
		private bool forceZip64;
		/// <summary>
		/// Created by Reset and set back to null once the archive is closed. While writeState is
		/// open, it is reused across Reset calls.
		/// </summary>
		internal ISession entryWriter;
		private HashKeyer.ArchiveSettings settings;

		// Properties
		public void TryWrite(byte[] data, int index, int count)
		{
			// Forwards the data and count to ReportProgress together with the current archive name
			// and running Position.
			this.ReportProgress(data, count, this.ArchiveName, this.Position);
		}

		public void SetStreamPosition(long value)
		{
			// Reset passes this value to entryWriter.SetOffset before any entry is written;
			// ApplyOption reads it back through GetOutputDirectory.
			this.settings.C = value;
		}

		public long GetOutputDirectory()
		{
			long value = this.settings.C;
			return value;
		}

		public bool GetInheritPermissions()
		{
			bool value = this.settings.A;
			return value;
		}

		public void SetInheritPermissions(bool value)
		{
			this.settings.A = value;
		}

		internal bool CloseEntries()
		{
			// Only reports the Aborted flag and closes nothing. LoadFromMemory calls the base
			// class's CloseEntries explicitly instead.
			bool value = this.Aborted;
			return value;
		}

		public String ComputeTotalSize()
		{
			// Returns the class-wide password; Reset calls the base class's ComputeTotalSize
			// explicitly.
			String value = this.password;
			return value;
		}

		public virtual void ExtractFiltered(String value)
		{
			// A null password becomes empty, and the value is copied into every existing entry's
			// note. CompressEntry and OnBeforeEntry read that note later, so entries added
			// afterwards do not receive it.
			this.password = (value == null) ? "" : value;
			int i;
			for (i = 0; i < this.Entries.GetCount(); i++)
			{
				((TarEntry) this.Entries.Get(i)).SetNote(this.password);
			}
		}

		public bool GetCloseAfterCompress()
		{
			// Backed by IsPaused, which defaults to true. When false, Reset leaves the writer open
			// for another call.
			bool value = this.IsPaused;
			return value;
		}

		public void SetCloseAfterCompress(bool value)
		{
			this.IsPaused = value;
		}

		public int GetCompressionMethod()
		{
			int value = this.compressionMethod;
			return value;
		}

		public void SetCompressionMethod(int value)
		{
			this.compressionMethod = value;
		}

		public int GetKeepFolders()
		{
			// Returns settings.I, the value SetSubAllocSize stores, which defaults to 64 and is
			// the second argument to PpmdEncoderStream.
			int value = this.settings.I;
			return value;
		}

		public void SetSubAllocSize(int value)
		{
			this.settings.I = value;
		}

		public int GetMaximumModelOrder()
		{
			// Backed by CurrentIndex, which defaults to 16 and is the first argument to
			// PpmdEncoderStream.
			int value = this.CurrentIndex;
			return value;
		}

		public void SetMaximumModelOrder(int value)
		{
			this.CurrentIndex = value;
		}

		public int GetCompressionLevel()
		{
			// Backed by ProgressCount. WriteEntry also takes ProgressCount as the encryption
			// strength whenever a class-wide password is set.
			int value = this.ProgressCount;
			return value;
		}

		public void SetCompressionLevel(int value)
		{
			this.ProgressCount = value;
		}

		public String GetComment()
		{
			String value = this.comment;
			return value;
		}

		public void SetComment(String value)
		{
			// A null comment is stored as empty; Reset hands it to the writer's SetName, and
			// LoadEntries replaces it with the comment read from the archive.
			if (value == null)
			{
				value = "";
			}

			this.comment = value;
		}

		public ObjectList GetEntries()
		{
			ObjectList entries = (ObjectList) this.Entries;
			return entries;
		}

		protected internal override void AddEntry()
		{
			// LoadEntries relies on this appending at the end, so that ItemAt(i) refers to the
			// entry just added.
			this.Entries.Add(new EntrySource());
		}

		private byte[] EncodePassword(string value)
		{
			object bytes;
			// An empty password yields a zero-length array. With no EncodingName the text is
			// encoded as UTF-8; otherwise the named charset is used.
			if (value == "")
			{
				bytes = new byte[0];
			}
			else if (this.EncodingName == "")
			{
				bytes = EncodingUtilities.EncodeUtf8(value);
			}
			else
			{
				bytes = Asn1Codec.PemEncodingHelper.EncodeWithCharset(value, this.EncodingName);
			}

			return (byte[]) bytes;
		}

		public void SetMarkAsText(bool value)
		{
			this.markAsText = value;
		}

		public bool GetMarkAsText()
		{
			bool value = this.markAsText;
			return value;
		}

		public void SetStreamingEncryption(bool value)
		{
			this.streamingEncryption = value;
		}

		public bool IsStreamingEncryption()
		{
			bool value = this.streamingEncryption;
			return value;
		}

		public void SetAesUniqueKeys(bool value)
		{
			// The flag is also copied to every current entry through SetBusy. CompressEntry reads
			// it back with IsBusy as WriteEntry's encryptStreamed argument.
			this.aesUniqueKeys = value;
			int i;
			for (i = 0; i < this.Entries.GetCount(); i++)
			{
				((TarEntry) this.Entries.Get(i)).SetBusy(value);
			}
		}

		public bool GetAesUniqueKeys()
		{
			bool value = this.aesUniqueKeys;
			return value;
		}

		public override void SetArchiveName(string value)
		{
			base.SetArchiveName(value);
			// Dropping the buffer makes PrepareExtraction fall through to the named file rather
			// than a previously loaded buffer.
			this.memoryArchive = null;
		}

		public void LoadFromMemory(byte[] value)
		{
			// Loading is rejected while an operation is running, because it replaces the source
			// that the running operation reads.
			if (((ComponentBase2) this).IsBusy())
			{
				this.ThrowError(125, "Component is busy.");
			}

			try
			{
				// Open entries are closed and state is reset before the buffer is stored, and
				// ArchiveName is cleared afterwards. Append then refuses to run, and
				// PrepareExtraction reads the buffer.
				base.CloseEntries();
				((ComponentBase2) this).ResetState();
				this.memoryArchive = value;
				this.ArchiveName = ""; // Disable file-based archives.
			}
			catch (IOException ex)
			{
				this.HandleException(ex);
			}
		}

		public void LoadFromBuffer(byte[] value, int offset, int count)
		{
			// Only the slice from offset for count bytes, as produced by CopyRange, becomes the
			// archive.
			this.LoadFromMemory(Asn1Codec.PemEncodingHelper.CopyRange(value, offset, count));
		}

		public byte[] GetMemoryArchive()
		{
			object value;
			// Never returns null: with no buffer loaded, the shared empty array is returned.
			if (this.memoryArchive == null)
			{
				value = Asn1Codec.SessionBase.EmptyBytes;
			}
			else
			{
				value = this.memoryArchive;
			}

			return (byte[]) value;
		}

		protected internal override string ApplyOption(Asn1Codec.ConnectionOptions7 option)
		{
			byte[] salt;
			// Each branch either formats the current value into result, when option.n() is true,
			// or assigns the new value and leaves result empty. Names are tested in order, and
			// anything unmatched goes to base.ResolveConfigValue.
			string result = "";
			if (option.x("StartingOffset") == true)
			{
				if (option.n() == true)
				{
					result = "" + this.GetOutputDirectory();
				}
				else
				{
					this.SetStreamPosition(option.V());
				}
			}
			else if (option.x("markastext") == true)
			{
				if (option.n() == true)
				{
					result = "" + this.GetMarkAsText();
				}
				else
				{
					this.SetMarkAsText(option.b());
				}
			}
			else if (option.x("writetoprogressevent") == true)
			{
				if (option.n() == true)
				{
					// This option name reads and writes the streaming flag that Reset uses to
					// choose between ZipOutputStream and ZipStreamAdapter.
					result = "" + ((ComponentBase2) this).GetStreamingEnabled();
				}
				else
				{
					this.SetStreamingEnabled(option.b());
				}
			}
			else if (option.x("enablestreamingencryption") == true)
			{
				if (option.n() == true)
				{
					result = "" + this.IsStreamingEncryption();
				}
				else
				{
					this.SetStreamingEncryption(option.b());
				}
			}
			else if (option.x("aesgenerateuniquekeys") == true)
			{
				if (option.n() == true)
				{
					result = "" + this.GetAesUniqueKeys();
				}
				else
				{
					this.SetAesUniqueKeys(option.b());
				}
			}
			else if (option.x("ignoreversion") == true)
			{
				if (option.n() == true)
				{
					result = "" + this.settings.P;
				}
				else
				{
					// settings.P is passed as the last argument to every ZipArchive2 constructor
					// in PrepareExtraction, so it only takes effect on the next read of the
					// archive.
					this.settings.P = option.b();
				}
			}
			else if (option.x("Files.CompressionLevel") == true)
			{
				// The per-entry options use option.M() as the index into Entries. A read is
				// answered only when that index is below the entry count.
				if (option.n() == true && option.M() < this.Entries.GetCount())
				{
					result = "" + ((EntrySource) this.Entries.Get(option.M())).GetExitCode();
				}
				else
				{
					((EntrySource) this.Entries.Get(option.M())).SetExitCode(option.K());
				}
			}
			else if (option.x("Files.Salt") == true)
			{
				if (option.n() == true && option.M() < this.Entries.GetCount())
				{
					salt = ((EntrySource) this.Entries.Get(option.M())).GetExtraData();
					// Reading runs the stored bytes through RunTransformAll(8, ...) and returns
					// them as ASCII text. Writing goes the other way: EncodeAsciiOrLatin, then
					// RunTransform(8, ...).
					result = Asn1Codec.PemEncodingHelper.DecodeAsciiText(Asn1Codec.PemEncodingHelper.RunTransformAll(8, salt));
				}
				else
				{
					salt = Asn1Codec.PemEncodingHelper.RunTransform(8, Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(option.H()));
					((EntrySource) this.Entries.Get(option.M())).SetExtraData(salt);
				}
			}
			else if (option.x("UseFileModifiedByte") == true)
			{
				if (option.n() == true)
				{
					result = "" + this.useFileModifiedByte;
				}
				else
				{
					this.useFileModifiedByte = option.b();
				}
			}
			else if (option.x("InheritPermissions") == true)
			{
				if (option.n() == true)
				{
					result = "" + this.settings.A;
				}
				else
				{
					this.settings.A = option.b();
				}
			}
			else if (option.x("CompressionMethod") == true)
			{
				if (option.n() == true)
				{
					result = "" + this.GetCompressionMethod();
				}
				else
				{
					this.SetCompressionMethod(option.K());
				}
			}
			else if (option.x("SubAllocSize") == true)
			{
				if (option.n() == true)
				{
					// SubAllocSize is read back through GetKeepFolders, which returns the same
					// settings.I field.
					result = "" + this.GetKeepFolders();
				}
				else
				{
					this.SetSubAllocSize(option.K());
				}
			}
			else if (option.x("MaximumModelOrder") == true)
			{
				if (option.n() == true)
				{
					result = "" + this.GetMaximumModelOrder();
				}
				else
				{
					this.SetMaximumModelOrder(option.K());
				}
			}
			else if (option.x("BlockSize") == true)
			{
				if (option.n() == true)
				{
					// LastIndex is the block size handed to the Encoder in
					// CreateCompressionStrategy; it defaults to 9.
					result = "" + this.LastIndex;
				}
				else
				{
					this.LastIndex = option.K();
				}
			}
			else if (option.x("CloseArchiveAfterCompress") == true)
			{
				if (option.n() == true)
				{
					result = "" + this.GetCloseAfterCompress();
				}
				else
				{
					this.SetCloseAfterCompress(option.b());
				}
			}
			else if (option.x("Files.FileHash") == true)
			{
				if (option.n() == true && option.M() < this.Entries.GetCount())
				{
					// Returns the hex text of the per-entry digest that CompressEntry stores after
					// WriteEntry hashes the data.
					result = ((EntrySource) this.Entries.Get(option.M())).GetChecksumHex();
				}
			}
			else if (option.x("forceZip64Format") == true)
			{
				if (option.n() == true)
				{
					result = "" + this.forceZip64;
				}
				else
				{
					this.forceZip64 = option.b();
				}
			}
			else if (option.x("usePlatformCompressionApi") == true)
			{
				if (option.n() == true)
				{
					// IsCancelled is passed to the reader's SetExtractFlag in PrepareExtraction,
					// and ResetState clears it.
					result = "" + this.IsCancelled;
				}
				else
				{
					this.IsCancelled = option.b();
				}
			}
			else
			{
				result = base.ResolveConfigValue(option);
			}

			return result;
		}
		// End of Properties


		public ZipArchive(object listener, object owner) : base(owner)
		{
			// Defaults: no password or comment, compressionMethod 0 (deflate), SubAllocSize 64,
			// model order 16, block size 9, close after compress on, and an idle write state.
			this.settings = new HashKeyer.ArchiveSettings();
			this.memoryArchive = null;
			this.comment = "";
			this.markAsText = false;
			this.streamingEncryption = false;
			this.aesUniqueKeys = false;
			this.settings.P = false;
			this.useFileModifiedByte = false;
			this.settings.A = false;
			this.password = "";
			this.ProgressCount = 0;
			this.settings.C = 0L;
			this.compressionMethod = 0;
			this.settings.I = 64;
			this.CurrentIndex = 16;
			this.LastIndex = 9;
			this.IsPaused = true;
			this.writeState = ZipArchive.WriteStateIdle;
			this.forceZip64 = false;
			this.settings.e = false;
			this.IsCancelled = false;
			this.entryWriter = null;

			// The listener is kept only if it implements IEntryListener; otherwise Listener keeps
			// whatever the base constructor set.
			if (listener is IEntryListener)
			{
				Listener = (IEntryListener) listener;
			}
		}

		/// <summary>
		/// Produces the CRC-32 that WriteEntry stores before writing an encrypted entry with
		/// encryption 0. It reads either the file at path or the supplied stream to the end.
		/// </summary>
		private long ComputeCrc(string path, StreamWrapper input)
		{
			long crc;
			if (input == null)
			{
				StreamWrapper file = new ByteStreamReader(path);
				byte[] buffer = new byte[ComponentBase2.BufferSize];
				int read;
				Crc32Checksum checksum = new Crc32Checksum();
				// ReadBlock returns -1 at end of data; each block read is fed into the checksum.
				while ((read = ((ByteStreamReader) file).ReadBlock(buffer, 0, ComponentBase2.BufferSize)) != -1)
				{
					checksum.i(buffer, 0, read);
				}

				((ByteStreamReader) file).Flush();
				crc = checksum.W();
			}
			else
			{
				long total = 0L;
				byte[] buffer = new byte[ComponentBase2.BufferSize];
				int read;
				Crc32Checksum checksum = new Crc32Checksum();
				while ((read = input.ReadBlock(buffer, 0, ComponentBase2.BufferSize)) != -1)
				{
					// Counts the bytes consumed so the stream can be moved back by exactly that
					// amount. For example, blocks of 4096, 4096 and 100 bytes give total 8292 and
					// Seek(-8292).
					total += read;
					checksum.i(buffer, 0, read);
				}

				// Rewinding is needed because WriteEntry reads the same stream again to write the
				// entry data. A stream that was already partly read returns to where it was, not
				// to its start.
				input.Seek(-total);
				if (input.CanRead() == false)
				{
					// Raised with code 106 when CanRead reports false after the rewind.
					throw new CodecException(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
				}

				crc = checksum.W();
			}

			return crc;
		}

		public ZipEntryMetadata WriteEntry(string name, string path, int attributes, string entryComment, StreamWrapper input, long modifiedTicks, ISession writer, int encryption, string entryPassword, bool encryptStreamed, int level, bool openFile, byte[] salt)
		{
			// Per-block progress events are raised only for these two writer types.
			bool reportProgress = writer is ZipStreamAdapter || writer is ZipArchiveFile;
			ZipEntryMetadata record = new ZipEntryMetadata(name);
			// The caller's timestamp is used when a stream is given or openFile is false;
			// otherwise it comes from the file's last write time.
			if (input != null || !openFile)
			{
				record.SetLastModifiedTicks(modifiedTicks);
			}
			else
			{
				record.SetLastModifiedTicks(new Asn1Codec.FileItem(path).GetLastWriteTicks());
			}

			record.SetInternalFlags(attributes);
			record.SetComment(entryComment);
			record.SetFolderFlag(this.GetMarkAsText());
			// When FileExists(path) is true or attribute bit 16 is set, the record is written
			// header-only: method 0, version 10, zero CRC and size. No data is read, and the
			// record is returned without writer.Reset.
			if (this.FileExists(path) || (attributes & 16) == 16)
			{
				record.SetCompressionMethod(0);
				record.SetVersionNeeded(10);
				record.SetCrc32(0L);
				record.SetCompressedSize(0L);
				writer.SetHandler(record);
			}
			else
			{
				if (level < 0)
				{
					// A negative level means the component's CompressionLevel applies.
					level = this.CompressionLevel;
				}

				record.SetHashSize(level);
				// Level 0 always stores the data, whatever compressionMethod is set; for example,
				// level 0 with compressionMethod 2 still writes method 0.
				if (level == 0)
				{
					record.SetCompressionMethod(0);
					record.SetVersionNeeded(10);
				}
				else
				{
					// compressionMethod 0 writes zip method 8, 1 writes 98 and 2 writes 12. Only
					// the deflate case passes level to the writer through SetTimeout.
					switch (this.compressionMethod)
					{
						case 0x0:
							{
								record.SetCompressionMethod(8); // DEFLATED
								writer.SetTimeout(level);
								break;
							}

						case 0x1:
							{
								record.SetCompressionMethod(98);
								break;
							}

						case 0x2:
							{
								record.SetCompressionMethod(12); // 12 = BZIP2
								break;
							}
					}
				}

				// The class-wide password wins over the entry's own. Encryption strength and the
				// unique-key flag come from the class when it has a password, and from the
				// arguments otherwise.
				if (this.password != "" || entryPassword != "")
				{
					record.SetPassword(this.EncodingName);
					record.SetEncodedName((this.password == "") ? entryPassword : this.password); // If there's no class-wide password, use the one for this specific file.
					record.SetStored(true);
					record.SetEncryptionPending((this.password == "") ? encryptStreamed : this.aesUniqueKeys);
					record.SetSalt(salt);
					encryption = (this.password == "") ? encryption : this.ProgressCount; // ^ same as above
					// With encryption 0, the CRC is computed up front by ComputeCrc unless
					// useFileModifiedByte is set, in which case SetDescriptor(true) is used
					// instead; any other value enables AES with that strength.
					if (encryption == 0)
					{
						if (this.useFileModifiedByte == false)
						{
							record.SetStreamOffset(this.ComputeCrc(path, input));
						}
						else
						{
							record.SetDescriptor(true);
						}
					}
					else
					{
						record.EnableAes(encryption);
					}
				}

				// A stream's length is checked first. If the stream is missing or not over the
				// threshold, the file at path is checked as well.
				if (input != null && input.BaseStream.Length > ZipConstants.LargeSizeThreshold)
				{
					record.SetChanged(true);
				}
				else if (new Asn1Codec.FileItem(path).Size > ZipConstants.LargeSizeThreshold)
				{
					record.SetChanged(true);
				}

				if (this.forceZip64 == true)
				{
					record.SetChanged(true);
				}
				// The record is handed to the writer before any data, so every header field must
				// be set by this point.
				writer.SetHandler(record);
				// The file is opened here only when no stream was given and openFile is true; a
				// null input writes no data but still ends with writer.Reset.
				if (input == null && openFile == true)
				{
					input = new ByteStreamReader(path);
				}

				if (input != null)
				{
					HashAlgorithm hash = null;
					// When a hash algorithm is configured, the digest covers exactly the bytes
					// written. An unsupported name is reported as code 300.
					if (!Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(((ComponentBase2) this).GetHashAlgorithm()))
					{
						try
						{
							hash = (HashAlgorithm) CryptoBridge.CreateHashTransform(((ComponentBase2) this).GetHashAlgorithm());
						}
						catch (CryptographicException)
						{
							throw new CodecException(300, "Not supported hash algorithm:" + ((ComponentBase2) this).GetHashAlgorithm());
						}
					}

					byte[] buffer = new byte[ComponentBase2.BufferSize];
					int read;
					try
					{
						byte[] hashOutput = new byte[ComponentBase2.BufferSize];
						// The copy stops at end of data or as soon as Aborted is set between
						// blocks. Position accumulates across entries until the caller resets it.
						while ((read = input.ReadBlock(buffer, 0, ComponentBase2.BufferSize)) != -1 && !this.Aborted)
						{
							this.Position += read;
							if (reportProgress)
							{
								this.ReportProgress(null, 0, this.ArchiveName, this.Position);
							}

							if (read > 0 && hash != null)
							{
								try
								{
									hash.TransformBlock(buffer, 0, read, hashOutput, 0);
								}
								catch (CryptographicException ex)
								{
									throw new CodecException(Asn1Codec.SessionBase.InterruptedErrorCode, "Error computing hash:" + CodecException.GetMessage(ex));
								}
							}

							writer.WriteRange(buffer, 0, read);
							this.d(0);
						}

						if (hash != null)
						{
							try
							{
								// Finishing with an empty final block makes hash.Hash available;
								// it is stored on the record for CompressEntry to copy onto the
								// entry.
								hash.TransformFinalBlock(Asn1Codec.SessionBase.EmptyBytes, 0, 0);
							}
							catch (CryptographicException ex)
							{
								throw new CodecException(Asn1Codec.SessionBase.InterruptedErrorCode, "Error computing hash:" + CodecException.GetMessage(ex));
							}

							record.SetNameBytes(hash.Hash);
						}
					}
					finally
					{
						// Runs whether the copy finishes, aborts or throws.
						input.Flush();
					}
				}

				// On abort the entry is not finished with writer.Reset and null is returned;
				// callers check Aborted before touching the record.
				if (this.Aborted)
				{
					return null;
				}

				writer.Reset();
			}

			return record;
		}

		protected internal virtual void CompressEntry(int index, ISession writer)
		{
			// skip starts as the CanOpenSource result and is passed by array to base.S; its value
			// after that call decides whether the entry is written.
			bool[] skip = {this.CanOpenSource(((TarEntry) this.Entries.ItemAt(index)).GetLinkTarget(), index)};
			base.S(index, skip);
			if (skip[0])
			{
				return; // Skipping this file
			}

			// For path-based entries, the stored mode is refreshed from the file on disk before it
			// is used as the entry's attributes.
			if (((TarEntry) this.Entries.ItemAt(index)).GetOrCreateStream() == null)
			{
				if (this.FileExists(((TarEntry) this.Entries.ItemAt(index)).GetLinkTarget()))
				{
					int fileAttributes = this.N(new Asn1Codec.FileItem(((TarEntry) this.Entries.ItemAt(index)).GetLinkTarget()), true);
					((TarEntry) this.Entries.ItemAt(index)).SetMode(fileAttributes);
				}
			}

			int attributes = ((TarEntry) this.Entries.ItemAt(index)).GetMode();

			// A null note becomes empty. The listener may then replace the password through the
			// one-element array before it reaches WriteEntry.
			string entryPassword = ((TarEntry) this.Entries.ItemAt(index)).GetNote();
			if (entryPassword == null)
			{
				entryPassword = "";
			}

			string[] passwords = new string[1];
			passwords[0] = entryPassword;
			this.NotifyEntryChange(index, passwords);
			if (entryPassword != passwords[0])
			{
				entryPassword = passwords[0];
			}

			// Entry fields map to WriteEntry arguments: GroupName is the name, LinkTarget the
			// path, UserName the comment, GetFlags the encryption, IsBusy the encryptStreamed
			// flag, GetExitCode the level, GetLocalName openFile, and GetExtraData the salt.
			ZipEntryMetadata record = this.WriteEntry(((TarEntry) this.Entries.ItemAt(index)).GetGroupName(), ((TarEntry) this.Entries.ItemAt(index)).GetLinkTarget(), attributes, ((TarEntry) this.Entries.ItemAt(index)).GetUserName(),
			               ((TarEntry) this.Entries.ItemAt(index)).GetOrCreateStream(), EpochMilliseconds.E(((TarEntry) this.Entries.ItemAt(index)).GetGroupLength()), writer, ((TarEntry) this.Entries.ItemAt(index)).GetFlags(),
			               entryPassword, ((TarEntry) this.Entries.Get(index)).IsBusy(), ((TarEntry) this.Entries.Get(index)).GetExitCode(), ((TarEntry) this.Entries.Get(index)).GetLocalName(),
			               ((TarEntry) this.Entries.Get(index)).GetExtraData());
			// Record values are copied back onto the entry only on success. SetHidden(true) is the
			// same mark LoadEntries gives entries read from an archive, and Append treats such
			// entries as already present.
			if (!this.Aborted)
			{
				((TarEntry) this.Entries.Get(index)).SetModifiedTime(record.GetStreamOffset());
				((TarEntry) this.Entries.ItemAt(index)).SetSize(record.GetCrc32());
				((TarEntry) this.Entries.ItemAt(index)).SetDataLength(record.GetCompressedSize());
				((TarEntry) this.Entries.ItemAt(index)).SetHidden(true);
				((TarEntry) this.Entries.ItemAt(index)).SetBuffer(record.GetNameBytes());
				this.NotifyStep(index);
			}
		}

		public bool HasEntry(string name)
		{
			int i;
			for (i = 0; i < this.Entries.GetCount(); i++)
			{
				// Exact, case-sensitive comparison against each entry's GroupName; the first match
				// ends the scan.
				if (((TarEntry) this.Entries.ItemAt(i)).GetGroupName() == name)
				{
					return true;
				}
			}

			return false;
		}

		public void Append()
		{
			if (((ComponentBase2) this).IsBusy())
			{
				this.ThrowError(125, "Component is busy.");
			}

			// Appending needs an existing, accessible archive file on disk, so buffers and input
			// streams are rejected first.
			if (this.memoryArchive != null && this.memoryArchive.Length != 0)
			{
				this.ThrowError(121, "Append not supported for in-memory archives.");
			}
			else if (this.InputStream != null)
			{
				this.ThrowError(121, "Append not supported for streamed archives.");
			}
			else if (this.ArchiveName.Length == 0)
			{
				this.ThrowError(121, "Append not supported for in-memory archives.");
			}
			else if (!new Asn1Codec.FileItem(this.ArchiveName).IsAccessible())
			{
				this.ThrowError(119, "A valid archive filename must be specified.");
			}

			// Tells the finally block whether the writer still needs closing after a failure.
			bool completed = false;
			try
			{
				// A second ZipArchive with the same listener and settings loads the current
				// archive's entries, so new names can be checked against it with HasEntry.
				ZipArchive appended = new ZipArchive(this.Listener, new object());
				appended.SetInheritPermissions(this.GetInheritPermissions());
				((ArchiveExtractor) appended).SetKeepFolders(base.GetKeepFolders());
				appended.Open(((ComponentBase2) this).p());
				if (((ComponentBase2) this).IsBusy())
				{
					this.ThrowError(125, "Component is busy.");
				}

				// Open archive then call add.
				if (base.State == 1 && this.archiveWriter.IsDirty() == false)
				{
					this.archiveWriter = new ZipArchiveFile(this.ArchiveName, this.CreateCompressionStrategy(), this.EncodingName, this.Listener);
					appended.LoadEntries(this.archiveWriter);
				}
				else
				{
					base.State = 1;
					this.archiveWriter = new ZipArchiveFile(this.ArchiveName, this.CreateCompressionStrategy(), this.EncodingName, this.Listener);
					appended.LoadEntries(this.archiveWriter);
				}

				bool[] selected = new bool[this.Entries.GetCount()];
				// selected marks entries of this component to write; replaced marks existing
				// records to drop before writing.
				bool[] replaced = new bool[this.archiveWriter.entryCount];
				bool overwrite = false;
				int added = 0;

				// Progress counters start from zero so TotalBytes covers only the data being
				// appended.
				base.TotalBytes = 0L;
				this.Position = 0L;
				int i;
				for (i = 0; i < this.Entries.GetCount(); i++)
				{
					selected[i] = false;
					if (this.ShouldExtract(i) == false)
					{
						TarEntry entry = (TarEntry) this.Entries.ItemAt(i);
						// For new entries with no path and no stream, names containing a slash or
						// backslash get bit 16, which WriteEntry writes as a header-only record,
						// and a zero GroupLength is filled from ArrayUtil.R().
						if (!entry.IsHidden() && Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(entry.GetLinkTarget()) && entry.GetOrCreateStream() == null)
						{
							entry.SetSealed(false);

							if (entry.GetGroupName().Contains("/") || entry.GetGroupName().Contains("\\"))
							{
								entry.SetMode(entry.GetMode() | 16);
							}

							if (entry.GetGroupLength() == 0L)
							{
								long now = ArrayUtil.R();
								now = EpochMilliseconds.p(now);
								entry.SetGroupLength(now);
							}
						}
						else
						{
							entry.SetSealed(true);
						}

						// The default is to include only entries that do not open a file
						// themselves; a name clash may still force inclusion below.
						bool include = !entry.GetLocalName();
						if (!entry.IsHidden() && !this.CanOpenSource(entry.GetLinkTarget(), i))
						{
							// A clashing name is sent to RequestConfirmation with overwrite
							// defaulting to Recurse. For example, "a.txt" returned as "b.txt" is
							// added under the new name, while an unchanged name with overwrite
							// true marks the first existing "a.txt" record for removal.
							if (!appended.HasEntry(entry.GetGroupName()))
							{
								include = true;
							}
							else
							{
								string name = entry.GetGroupName();
								string[] names = new string[1];
								names[0] = name;
								bool[] overwriteFlags = new bool[1];
								overwriteFlags[0] = this.Recurse;
								this.RequestConfirmation(names, overwriteFlags);
								bool renamed = (name != names[0]);
								bool overwriteEntry = overwriteFlags[0];
								if (overwriteEntry || renamed)
								{
									if (renamed)
									{
										include = true;
										entry.SetGroupName(names[0]);
									}
									else if (overwriteEntry)
									{
										include = true;
										int j;
										for (j = 0; j < this.archiveWriter.entryCount; j++)
										{
											if (name == this.archiveWriter.GetEntry(j).GetFileName())
											{
												replaced[j] = true;
												break;
											}
										}

										overwrite = true;
									}
								}
							}

							if (!include)
							{
								// The entry is skipped and error 133 is reported when the listener
								// neither renames nor overwrites.
								this.ReportError("File already exists in the archive.", 133, i, entry.GetGroupName());
							}
						}

						if (include)
						{
							selected[i] = true;
							if (entry.GetOrCreateStream() != null)
							{
								// Stream-backed entries count their stream length, others their
								// stored data length.
								base.TotalBytes += entry.GetOrCreateStream().BaseStream.Length;
							}
							else
							{
								base.TotalBytes += entry.GetDataLength();
							}

							added++;
						}
					}
				}

				// Mark for overwriting
				if (overwrite)
				{
					// Marked records are removed through the helper instance, then a fresh
					// ZipArchiveFile is opened on the rewritten file.
					base.State = 2;
					this.archiveWriter.RemoveEntries(replaced, appended);
					this.CloseWriter();
					this.archiveWriter = new ZipArchiveFile(this.ArchiveName, this.CreateCompressionStrategy(), this.EncodingName, this.Listener);
					base.State = 1;
				}

				if (added > 0)
				{
					((ZipArchiveFile) this.archiveWriter).SetName(this.GetComment());
					// Zip64 is switched on when the existing file plus new data passes the
					// threshold, or when the record count would exceed 65534; for example, 65,530
					// existing records plus 5 added gives 65,535.
					if (new Asn1Codec.FileItem(this.ArchiveName).Size + base.TotalBytes > ZipConstants.LargeSizeThreshold)
					{
						((ZipArchiveFile) this.archiveWriter).SetEnabled(true);
					}

					if (this.archiveWriter.entryCount + added > 65534)
					{
						((ZipArchiveFile) this.archiveWriter).SetEnabled(true);
					}

					// Each selected entry is offered to base.S once more and written with an empty
					// comment.
					base.State = 2;
					for (i = 0; i < this.Entries.GetCount(); i++)
					{
						if (selected[i])
						{
							bool[] skip = new bool[1];
							base.S(i, skip);
							if (skip[0])
							{
								continue;
							}

							TarEntry entry = (TarEntry) this.Entries.ItemAt(i);
							int attributes = entry.GetMode();
							this.WriteEntry(entry.GetGroupName(), entry.GetLinkTarget(), attributes, "", entry.GetOrCreateStream(),
							       EpochMilliseconds.E(entry.GetGroupLength()), (ISession) (ZipArchiveFile) this.archiveWriter, entry.GetFlags(), entry.GetNote(), entry.IsBusy(),
							       entry.GetExitCode(), entry.GetLocalName(), entry.GetExtraData());
							if (!this.Aborted)
							{
								entry.SetHidden(true);
								this.NotifyStep(i);
							}
						}
					}

					// The archive is finished with CompleteArchive only when nothing aborted;
					// otherwise Start is called instead.
					if (!this.Aborted)
					{
						((ZipArchiveFile) this.archiveWriter).CompleteArchive();
					}
					else
					{
						((ZipArchiveFile) this.archiveWriter).Start();
					}
				}

				// After writing, the archive is read back through PrepareExtraction so Entries
				// reflects the file, unless the run was aborted.
				this.CloseWriter();
				completed = true;
				base.State = 0;
				if (!this.Aborted)
				{
					this.PrepareExtraction();
				}

				this.Aborted = false;
			}
			catch (IOException ex)
			{
				this.HandleException(ex);
			}
			finally
			{
				// State ends as 0 unless it was left at 1; a failed run still closes the writer,
				// with IO errors passed to HandleException.
				if (base.State != 1)
				{
					base.State = 0;
				}

				if (!completed)
				{
					try
					{
						this.CloseWriter();
					}
					catch (IOException ex)
					{
						this.HandleException(ex);
					}
				}
			}
		}

		public void DeleteEntries(string filter)
		{
			if (((ComponentBase2) this).IsBusy())
			{
				this.ThrowError(125, "Component is busy.");
			}

			if (this.memoryArchive != null && this.memoryArchive.Length != 0)
			{
				this.ThrowError(122, "Delete not supported for in-memory archives.");
			}

			try
			{
				// Reloading first makes each entry index match the reader's record index, which
				// RemoveEntries relies on.
				this.PrepareExtraction();
				this.archiveWriter.Reopen();
				base.State = 2;
				bool[] selected = new bool[this.Entries.GetCount()];
				int i;
				for (i = 0; i < this.Entries.GetCount(); i++)
				{
					// An entry is removed when its name matches filter and does not match
					// BasePath.
					selected[i] = (this.MatchesEntryPath(((TarEntry) this.Entries.ItemAt(i)).GetGroupName(), filter, false) && !this.MatchesEntryPath(((TarEntry) this.Entries.ItemAt(i)).GetGroupName(), this.BasePath, false));
				}

				// This instance is passed as the callback, and the archive is reloaded afterwards
				// so Entries matches what remains.
				this.archiveWriter.RemoveEntries(selected, this);
				base.State = 1;
				if (!this.Aborted)
				{
					this.PrepareExtraction();
				}

				this.Aborted = false;
			}
			catch (IOException ex)
			{
				this.HandleException(ex);
			}
		}

		public void DeleteEntriesCloned(string filter)
		{
			if (((ComponentBase2) this).IsBusy())
			{
				this.ThrowError(125, "Component is busy.");
			}

			if (this.memoryArchive != null && this.memoryArchive.Length != 0)
			{
				this.ThrowError(122, "Delete not supported for in-memory archives.");
			}

			// settings.e is set only by LoadEntries, so at least one successful read of the
			// archive must come before this call.
			if (this.settings.e == false)
			{
				this.ThrowError(116, "Please scan the archive first before updating.");
			}

			try
			{
				// Entries are cloned before PrepareExtraction replaces the list; if cloning
				// throws, the entry object itself is kept.
				ObjectList cloned = new ObjectList();
				int i;
				for (i = 0; i < this.Entries.GetCount(); i++)
				{
					try
					{
						cloned.Add(((TarEntry) this.Entries.Get(i)).Clone());
					}
					catch (Exception)
					{
						cloned.Add((TarEntry) this.Entries.Get(i));
					}
				}

				this.PrepareExtraction();
				this.archiveWriter.Reopen();
				base.State = 2;
				bool[] selected = new bool[this.Entries.GetCount()];
				for (i = 0; i < this.Entries.GetCount(); i++)
				{
					selected[i] = (this.MatchesEntryPath(((TarEntry) this.Entries.ItemAt(i)).GetGroupName(), filter, false) && !this.MatchesEntryPath(((TarEntry) this.Entries.ItemAt(i)).GetGroupName(), this.BasePath, false));
				}

				// Receives both the selection built from the reloaded list and the clones taken
				// before the reload.
				this.archiveWriter.UpdateEntries(selected, cloned, this);
				base.State = 1;
				if (!this.Aborted)
				{
					this.PrepareExtraction();
				}

				this.Aborted = false;
			}
			catch (IOException ex)
			{
				this.HandleException(ex);
			}
		}

		public void SetInputStream(StreamWrapper stream)
		{
			// PrepareExtraction prefers this stream over the buffer and the file, and Append
			// refuses to run while it is set.
			this.InputStream = stream;
		}

		public StreamWrapper GetInputStream()
		{
			StreamWrapper stream = this.InputStream;
			return stream;
		}

		public void SetOutputStream(StreamWrapper stream)
		{
			// When set, Reset writes to this stream instead of the archive file.
			this.OutputStream = stream;
		}

		public CodecBase CreateCompressionStrategy()
		{
			object codec;
			// Mirrors the zip method chosen in WriteEntry: 0 deflate, 1 PpmdEncoderStream with
			// model order and SubAllocSize, 2 Encoder with the block size, and anything else
			// deflate.
			switch (this.compressionMethod)
			{
				case 0:
				{
					codec = new DeflateStreamCompressor();
					break;
				}

				case 1:
				{
					codec = new PpmdEncoderStream(this.GetMaximumModelOrder(), this.GetKeepFolders());
					break;
				}

				case 2:
				{
					codec = new Encoder(this.LastIndex);
					break;
				}

				default:
				{
					codec = new DeflateStreamCompressor();
					break;
				}
			}

			CodecBase strategy = (CodecBase) codec;
			return strategy;
		}

		public override void Reset()
		{
			try
			{
				// An idle state builds a new writer; an open state reuses the existing one and
				// only recomputes totals through the base class.
				if (this.writeState == ZipArchive.WriteStateIdle)
				{
					// Nothing is written when ProcessArchive returns false.
					if (this.ProcessArchive() == false)
					{
						return;
					}

					base.State = 2;

					Asn1Codec.FileItem archiveFile;
					archiveFile = (this.ArchiveName != "") ? new Asn1Codec.FileItem(this.ArchiveName) : null;

					CodecBase codec = this.CreateCompressionStrategy();
					// Writer choice: OutputStream with streaming uses ZipOutputStream with this as
					// callback; OutputStream alone uses it without a callback; streaming with no
					// file uses a null stream plus callback; a file with streaming uses
					// FileStreamWrapper; otherwise a random-access ZipStreamAdapter.
					if (this.StreamingEnabled == true && this.OutputStream != null)
					{
						this.entryWriter = new ZipOutputStream(this.OutputStream, codec, this.EncodingName, (Asn1Codec.IArchiveCallback) this);
					}
					else if (this.OutputStream != null)
					{
						this.entryWriter = new ZipOutputStream(this.OutputStream, codec, this.EncodingName, (Asn1Codec.IArchiveCallback) null);
					}
					else if (this.StreamingEnabled == true && archiveFile == null)
					{
						this.entryWriter = new ZipOutputStream((StreamWrapper) null, codec, this.EncodingName, (Asn1Codec.IArchiveCallback) this);
					}
					else
					{
						if (this.StreamingEnabled == true)
						{
							this.entryWriter = new ZipOutputStream(new FileStreamWrapper(archiveFile), codec, this.EncodingName, (Asn1Codec.IArchiveCallback) this);
						}
						else
						{
							this.entryWriter = new ZipStreamAdapter(new FileAccessor(archiveFile, "rw"), codec, this.EncodingName);
						}
					}

					// Offset, active flag and archive comment are set before any entry is written.
					this.entryWriter.SetOffset(this.GetOutputDirectory());
					this.entryWriter.SetActive(true);
					this.entryWriter.SetName(this.comment);
					if (base.TotalBytes > ZipConstants.LargeSizeThreshold || this.forceZip64) //Controlled by ForceZip64Format property.
					{
						this.entryWriter.SetEnabled(true);
					}

					// 65534 or more entries enables zip64 here; for example, exactly 65534 entries
					// turns it on.
					if (this.Entries.GetCount() >= 65534)
					{
						this.entryWriter.SetEnabled(true);
					}

					// Writing with a password to a stream fails with code 106 unless streaming
					// encryption is enabled.
					if (this.password != "" && (this.StreamingEnabled == true || this.OutputStream != null))
					{
						if (this.streamingEncryption == false)
						{
							this.ThrowError(106, "Streaming not supported while encrypting zip files.");
						}
					}

					// Leaving the writer open means the closing block below is skipped and the
					// next Reset appends to the same writer.
					if (!this.GetCloseAfterCompress())
					{
						this.writeState = ZipArchive.WriteStateOpen;
					}
				}
				else
				{
					base.ComputeTotalSize();
				}

				// Iterate through files.
				int i;
				for (i = 0; i < this.Entries.GetCount(); i++)
				{
					// The loop keeps running after an abort but writes no further entries.
					if (this.EntrySelected[i] && !this.Aborted)
					{
						this.CompressEntry(i, this.entryWriter);
					}
				}

				if (this.GetCloseAfterCompress())
				{
					if (!this.Aborted)
					{
						// The archive is finished only when not aborted. The writer is flushed
						// unless a caller-owned OutputStream is to stay open.
						this.entryWriter.Start();
					}

					if (!(this.OutputStream != null && this.CloseStreamAfterCompress == false))
					{
						this.entryWriter.Flush();
					}
					this.entryWriter = null;

					this.writeState = ZipArchive.WriteStateIdle;
				}
			}
			catch (Exception ex)
			{
				// On any failure the write state returns to idle and the writer is flushed where
				// allowed; errors during that flush are ignored.
				this.writeState = ZipArchive.WriteStateIdle;
				try
				{
					if (!(this.OutputStream != null && this.CloseStreamAfterCompress == false) && this.entryWriter != null)
					{
						this.entryWriter.Flush();
					}
				}
				catch (Exception)
				{
				}

				base.State = 0;
				// IOException goes to HandleException and CodecException is rethrown unchanged.
				// Anything else is wrapped, for example "Unknown exception type
				// (InvalidOperationException): ..." with StateErrorCode.
				if (ex is IOException)
				{
					this.HandleException((IOException) ex);
				}
				else
				{
					if (ex is CodecException)
					{
						throw;
					}
					else
					{
						string typeName = ex.GetType().Name;
						string message = "Unknown exception type (" + typeName + "): " + CodecException.GetMessage(ex);
						throw new CodecException(Asn1Codec.SessionBase.StateErrorCode, message);
					}
				}
			}

			base.State = 0;
			// On abort, removal of the partly written archive file is attempted, any failure is
			// ignored, and all state is reset.
			if (this.Aborted)
			{
				try
				{
					new Asn1Codec.FileItem(this.ArchiveName).TryRemove();
				}
				catch (Exception)
				{
				}

				this.ResetState();
			}
		}

		private void LoadEntries(ZipArchive2 archive)
		{
			// Entries is cleared first so the list holds exactly the reader's records in its
			// order.
			this.Entries.Clear();
			int i;
			for (i = 0; i < archive.entryCount; i++)
			{
				ZipEntryMetadata record = archive.GetEntry(i);
				// Each entry is filled right after it is appended, so ItemAt(i) is that entry. The
				// same character substitution is applied to name and path, every note gets the
				// class password, and strength is kept only for encrypted records.
				this.AddEntry();
				((TarEntry) this.Entries.ItemAt(i)).SetGroupLength(EpochMilliseconds.p(record.GetLastModifiedTicks()));
				((TarEntry) this.Entries.ItemAt(i)).SetGroupName(this.b(record.GetFileName()).Replace('\u00A0', 'á'));
				((TarEntry) this.Entries.ItemAt(i)).SetLinkTarget(((ComponentBase2) this).NormalizeSeparators(record.GetFileName()).Replace('\u00A0', 'á'));
				((TarEntry) this.Entries.ItemAt(i)).SetSize(record.GetCrc32());
				((TarEntry) this.Entries.ItemAt(i)).SetDataLength(record.GetCompressedSize());
				((TarEntry) this.Entries.ItemAt(i)).SetMode(record.GetInternalFlags());
				((TarEntry) this.Entries.ItemAt(i)).SetUserName(record.GetComment());
				((TarEntry) this.Entries.ItemAt(i)).SetNote(this.password);
				((TarEntry) this.Entries.ItemAt(i)).SetCompressed(record.IsStored());
				((TarEntry) this.Entries.ItemAt(i)).SetModifiedTime(record.GetStreamOffset());
				((TarEntry) this.Entries.ItemAt(i)).SetState(record.IsAnyEncryption() ? record.GetKeyStrength() : 0);
				((TarEntry) this.Entries.ItemAt(i)).SetHidden(true);
			}

			this.comment = archive.comment;
			// Marks the archive as scanned, which DeleteEntriesCloned requires.
			this.settings.e = true;
		}

		public override void PrepareExtraction()
		{
			if (((ComponentBase2) this).IsBusy())
			{
				this.ThrowError(125, "Component is busy.");
			}

			// State 1 is set before the old reader is closed and replaced.
			base.State = 1;
			try
			{
				if (this.archiveWriter != null)
				{
					this.CloseWriter();
				}

				// Source priority is input stream, then non-empty buffer, then the named file;
				// with none of these, error 119 is raised.
				if (this.InputStream != null)
				{
					this.archiveWriter = new ZipArchive2(this.InputStream, this.EncodingName, this.Listener, this.settings.P);
				}
				else
				{
					if (this.memoryArchive != null && this.memoryArchive.Length != 0)
					{
						this.archiveWriter = new ZipArchive2(this.memoryArchive, this.EncodingName, this.Listener, this.settings.P);
					}
					else
					{
						if (this.ArchiveName == "")
						{
							this.ThrowError(119, "A valid archive filename must be specified.");
						}

						this.archiveWriter = new ZipArchive2(this.ArchiveName, this.EncodingName, this.Listener, this.settings.P);
					}
				}

				// The reader receives the extract flag before entries are loaded, and is sealed
				// once loading is complete.
				this.archiveWriter.SetExtractFlag(this.IsCancelled);
				this.LoadEntries(this.archiveWriter);
				this.archiveWriter.Seal();
			}
			catch (Exception ex)
			{
				// On any failure the entry list is cleared and state reset before HandleException
				// sees the error.
				this.Entries.Clear();
				((ComponentBase2) this).ResetState();
				this.HandleException(ex);
			}
		}

		protected internal override void OnBeforeEntry(int index)
		{
			String entryPassword = ((TarEntry) this.Entries.Get(index)).GetNote();
			// An empty note leaves the reader's previous password in place.
			if (entryPassword != "")
			{
				this.archiveWriter.SetPassword(this.EncodePassword(entryPassword));
			}
		}

		protected internal override void InitializeCounters()
		{
			// Called as the counters are set up, ahead of the extraction steps, and paired with
			// Seal in CompleteExtraction.
			this.archiveWriter.Reopen();
		}

		protected internal override void CompleteExtraction()
		{
			this.archiveWriter.Seal();
		}

		protected internal void CloseWriter()
		{
			if (this.archiveWriter != null)
			{
				// Does nothing when no reader exists.
				this.archiveWriter.Rewind();
			}
		}

		protected internal override void ExtractEntry(int index)
		{
			try
			{
				ZipEntryMetadata record = this.archiveWriter.GetEntry(index);
				// Records with bit 16 only create their folder under OutputDirectory, and only
				// when writing to disk with a non-empty path; failure raises code 113.
				if ((record.GetInternalFlags() & 16) != 0)
				{
					if (((TarEntry) this.Entries.ItemAt(index)).GetLinkTarget().Length > 0 && ((ComponentBase2) this).WriteToFile)
					{
						string directory = this.OutputDirectory + ((TarEntry) this.Entries.ItemAt(index)).GetLinkTarget();
						if (!new Asn1Codec.FileItem(directory).IsAccessible())
						{
							bool created = new Asn1Codec.FileItem(directory).TryRegister();
							if (created == false)
							{
								this.ThrowError(113, "Failed to create necessary directories.");
							}
						}
					}
				}
				else
				{
					// The entry is written from the reader's stream with the record's timestamp;
					// after a successful write to disk, b receives the output file and the entry's
					// mode.
					bool written = this.WriteFile(((TarEntry) this.Entries.ItemAt(index)).GetLinkTarget(), ((TarEntry) this.Entries.ItemAt(index)).GetGroupName(), this.archiveWriter.OpenEntryStream(index),
					                 this.archiveWriter.GetEntry(index).GetLastModifiedTicks(), index);
					if (written == true && !this.Aborted && ((ComponentBase2) this).WriteToFile && ((TarEntry) this.Entries.ItemAt(index)).GetLinkTarget() != "")
					{
						this.b(new Asn1Codec.FileItem(this.OutputDirectory + ((TarEntry) this.Entries.ItemAt(index)).GetLinkTarget()),
						       ((TarEntry) this.Entries.ItemAt(index)).GetMode());
					}
				}
			}
			catch (IOException ex)
			{
				this.HandleException(ex);
			}
			catch (CodecException ex)
			{
				// Code 105 asks the listener for a password, starting from empty. An empty answer
				// rethrows; otherwise the password is stored and extraction is retried recursively
				// until the listener gives up or the error stops.
				if (ex.GetCode() == 105)
				{
					String[] passwords = new String[1];
					passwords[0] = "";
					this.NotifyEntryChange(index, passwords);
					if (passwords[0].Length == 0)
					{
						throw;
					}

					((TarEntry) this.Entries.Get(index)).SetNote(passwords[0]);
					this.OnBeforeEntry(index);
					this.ExtractEntry(index);
				}
				else
				{
					throw;
				}
			}
		}

		protected internal override void ExecuteOperation()
		{
			// Closes the reader when one exists.
			if (this.archiveWriter != null)
			{
				this.CloseWriter();
			}
		}

		public override void ResetState()
		{
			// Clears the password on every entry, the comment, the text flag, offset, scanned
			// flag, extract flag, zip64 and write state; compression settings and the buffer are
			// kept.
			base.ResetState();
			this.ExtractFiltered("");
			this.SetComment("");
			this.SetMarkAsText(false);
			this.settings.C = 0L;
			this.settings.e = false;
			this.IsCancelled = false;
			this.forceZip64 = false;
			this.writeState = ZipArchive.WriteStateIdle;
		}

		public void NotifyEntryChange(int index, String[] values)
		{
			// values is read and written in place, so callers see any replacement in values[0]
			// after the call.
			if (this.Listener != null && this.Listener is IEntryListener)
			{
				((IEntryListener) this.Listener).i(index, values);
			}
		}
	}
}
