/*
 * Reads, creates and modifies ZIP archives held in a file, a byte array or a stream, on top of the
 * ExtractorBase workflow. Initialize opens Engine over whichever source is set and rebuilds Items
 * from its central directory. Append, Delete and Update then rewrite the archive through Engine.
 * Cancel builds a new archive by creating ActiveWriter and sending each selected item through
 * UpdateEntry and CreateEntry. Settings live in plain fields and in _options, ApplyOption exposes
 * them by name as text, and most operations refuse to run while GetSynchronizeEvents reports busy.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec {
	/// <summary>
	/// Cancel passes this object as the IArchiveCallback to CompressionStream2 when
	/// StreamingEnabled is set.
	/// </summary>
	internal class ZipArchive : ExtractorBase, IArchiveCallback {

		public const int StorageMemory = 0;
		public const int StorageFile = 1;
		public const int StorageStream = 2;
		public const int StorageCustom = 3;

		/// <summary>
		/// Values of ComponentState: Initialize sets ModeOpen, rewrites set ModeWriting while
		/// Engine changes the archive, and operations fall back to ModeIdle when done or on
		/// failure.
		/// </summary>
		private const int ModeIdle = 0;
		private const int ModeOpen = 1;
		private const int ModeWriting = 2;

		/// <summary>
		/// Replaced by every Initialize, and by Append with a ZipFileWriter; CloseEngine ends its
		/// update session before any replacement.
		/// </summary>
		protected internal ZipArchive3 Engine;
		/// <summary>
		/// Filled from the central directory on load and written out by Cancel and Append;
		/// SetComment keeps it non-null.
		/// </summary>
		protected internal string Comment;
		internal bool MarkAsText;
		/// <summary>
		/// When false, Cancel refuses to write an archive with an archive-wide password to an
		/// output stream or in streaming mode.
		/// </summary>
		internal bool EnableStreamingEncryption;
		/// <summary>
		/// Copied to every item by SetAesGenerateUniqueKeys; when an archive-wide password is set,
		/// CreateEntry uses it in place of the per-entry flag for SetHasDataDescriptor.
		/// </summary>
		internal bool AesGenerateUniqueKeys;
		/// <summary>
		/// Passed to Engine.SetLeaveOpen on each Initialize.
		/// </summary>
		private bool _usePlatformCompressionApi;
		/// <summary>
		/// Built by Cancel and kept between calls while _options.Depth is StateActive, so several
		/// calls add entries to one archive.
		/// </summary>
		internal ZipOutputStream2 ActiveWriter;
		/// <summary>
		/// Fields used here: Text is the archive-wide password, Count the compression method (0, 1
		/// or 2), Position and Length are codec parameters, IsClosed the close-after-compress flag,
		/// HasValue the ignoreversion flag passed to every ZipArchive3, IsEmpty the
		/// inherit-permissions flag, Depth the StateIdle/StateActive session marker, and IsDirty
		/// records that Items came from a central directory.
		/// </summary>
		private EvdeFen.Functions.DbFunctions.ReaderState _options;
		internal byte[] Buffer;

		/// <summary>
		/// Values of _options.Depth: StateIdle makes the next Cancel build a fresh ActiveWriter,
		/// while StateActive makes it reuse the open one.
		/// </summary>
		private static int StateIdle = 0;
		private static int StateActive = 1;

		#region Public Members

		public void TryWrite(byte[] buffer, int offset, int count) {
			// CurrentOffset is the running byte count that CreateEntry advances for every block it
			// reads.
			WriteChunk(buffer, count, ArchivePath, CurrentOffset);
		}

		/// <summary>
		/// The starting offset lives in ElapsedTicks; Cancel hands it to ActiveWriter.SetOffset,
		/// and Reset3 zeroes it.
		/// </summary>
		public void SetOffset(long value) {
			ElapsedTicks = value;
		}

		public long GetOffset() {
			long value = ElapsedTicks;
			return value;
		}

		/// <summary>
		/// Reads the inherit-permissions flag, the same field the InheritPermissions option uses;
		/// Append copies it to its helper archive.
		/// </summary>
		public bool GetThreadCulture() {
			bool value = _options.IsEmpty;
			return value;
		}

		public void SetInheritPermissions(bool value) {
			_options.IsEmpty = value;
		}

		internal bool IsCancelled() {
			bool value = IsAborted;
			return value;
		}

		public string AttachCurrentThread() {
			string value = _options.Text;
			return value;
		}

		/// <summary>
		/// A null value becomes empty. The text is also copied to every current item's owner name,
		/// which UpdateEntry passes to CreateEntry as the entry password, so a change reaches items
		/// already added.
		/// </summary>
		public virtual void SetBasePath(string value) {
			_options.Text = (value == null) ? "" : value;

			for (int i = 0; i < Items.GetCount(); i++) {
				((TarEntryHeader)Items.ReadAt(i)).SetOwnerName(_options.Text);
			}
		}

		public bool GetCloseArchiveAfterCompress() {
			bool value = _options.IsClosed;
			return value;
		}

		public void SetCloseArchiveAfterCompress(bool value) {
			_options.IsClosed = value;
		}

		/// <summary>
		/// Count selects both the codec in CreateTempStorage and the method id in CreateEntry: 0 is
		/// DeflateEncoder (8), 1 is PpmdEncoder (98) and 2 is BlockEncoder (12); the default is 0.
		/// </summary>
		public int GetCompressionMethod() {
			int value = _options.Count;
			return value;
		}

		public void SetCompressionLevel(int value) {
			_options.Count = value;
		}

		/// <summary>
		/// RetryCount4, default 64, is the second PpmdEncoder argument and is set through the
		/// SubAllocSize option.
		/// </summary>
		public int GetAbsoluteTimeout() {
			int value = RetryCount4;
			return value;
		}

		public void SetSubAllocSize(int value) {
			RetryCount4 = value;
		}

		/// <summary>
		/// _options.Position, default 16, is the first PpmdEncoder argument and is set through the
		/// MaximumModelOrder option.
		/// </summary>
		public int GetTimeoutCounter() {
			int value = _options.Position;
			return value;
		}

		public void SetMaximumModelOrder(int value) {
			_options.Position = value;
		}

		/// <summary>
		/// BufferSize3, default 0, replaces the per-entry mlevel in CreateEntry whenever an
		/// archive-wide password is set; a value of 0 there means a CRC is computed before the data
		/// is written.
		/// </summary>
		public int ResetState() {
			int value = BufferSize3;
			return value;
		}

		public void SetCompressionLevel2(int value) {
			BufferSize3 = value;
		}

		/// <summary>
		/// Returns the archive comment, which Append writes to the ZipFileWriter.
		/// </summary>
		public string GetUseMasterThread() {
			object value = Comment;
			return value as string;
		}

		public void SetComment(string value) {
			if(value == null) value = "";
			Comment = value;
		}

		public ObjectStack2 ResetEntries() {
			object value = Items;
			return (ObjectStack2)value;
		}

		/// <summary>
		/// Appends at the end of Items; _InitializeFileNamesInfoFromCD relies on this after Clear,
		/// so that item i matches directory entry i.
		/// </summary>
		protected internal override void AddEntry() {
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(Items, new EntryInfo(), 974, 'Ϙ');
		}

		/// <summary>
		/// Turns a password into key bytes: an empty string gives an empty array, an empty
		/// EncodingName uses the default encoding, and otherwise the named charset is used.
		/// </summary>
		private byte[] _ParseKeyString(string keyString) {
			if(String.Compare(keyString, "") == 0) {
				return new byte[0];
			} else if(String.Compare(EncodingName, "") == 0) {
				return PemEncodingHelper.EncodeDefault(keyString);
			}
			return PemEncodingHelper.EncodeWithCharset(keyString, EncodingName);
		}

		public void SetMarkAsText(bool value) {
			MarkAsText = value;
		}

		/// <summary>
		/// CreateEntry copies this flag onto each new entry through SetIsZip64.
		/// </summary>
		public bool GetUseCustomAwtEventQueue() {
			bool value = MarkAsText;
			return value;
		}

		public void SetEnableStreamingEncryption(bool value) {
			EnableStreamingEncryption = value;
		}

		public bool Start() {
			bool value = EnableStreamingEncryption;
			return value;
		}

		/// <summary>
		/// Copied to every current item as well, so the setting applies to items already added.
		/// </summary>
		public void SetAesGenerateUniqueKeys(bool value) {
			AesGenerateUniqueKeys = value;

			for (int i = 0; i < Items.GetCount(); i++) {
				((TarEntryHeader)Items.ReadAt(i)).SetSpecialType(value);
			}
		}

		public bool GetThread() {
			bool value = AesGenerateUniqueKeys;
			return value;
		}

		/// <summary>
		/// Clearing CopyBuffer makes Initialize use the new path instead of bytes set earlier;
		/// ArchiveStream still takes precedence over both.
		/// </summary>
		public override void SetArchivePath(string value) {
			base.SetArchivePath(value);
			CopyBuffer = null;
		}

		/// <summary>
		/// Stores the array reference and clears ArchivePath, so the next Initialize reads these
		/// bytes. Existing entries and worker state are reset first.
		/// </summary>
		public void SetArchiveBytes(byte[] value) {
			if(GetSynchronizeEvents()) {
				ThrowError(125, "Component is busy.");
			}
			try {
				base.ResetEntries();
				((ArchiveWorkerBase)this).ResetState();
				CopyBuffer = value;
				ArchivePath = "";
			}
			catch (IOException ioe) {
				ThrowWrapped(ioe);
			}
		}

		public void Write(byte[] value, int offset, int length) {
			SetArchiveBytes(PemEncodingHelper.CopyRange(value, offset, length));
		}

		/// <summary>
		/// Never returns null: when no bytes are set it returns an empty array.
		/// </summary>
		public byte[] GetArchiveBytes() {
			if(CopyBuffer == null) {
				return new byte[0]; 
			}
			return CopyBuffer;
		}

		/// <summary>
		/// Gives access to settings by name, as text. In each branch, when the first test holds,
		/// the current value is returned by string concatenation, so booleans come back as True or
		/// False. Otherwise the value from propParams is stored and an empty string is returned.
		/// Names not matched here go to the base class.
		/// </summary>
		protected internal override string ApplyOption(ConnectionOptions7 propParams) {
			if(propParams.M("StartingOffset")) {
				if(propParams.a()) {
					return "" + GetOffset();
				} else {
					SetOffset(propParams.c());
				}
			} else if(propParams.M("markastext")) {
				if(propParams.a()) {
					return "" + GetUseCustomAwtEventQueue();
				} else {
					SetMarkAsText(propParams.U());
				}
			} else if(propParams.M("writetoprogressevent")) {
				if(propParams.a()) {
					return "" + GetAttempts();
				} else {
					SetAbsoluteTimeout(propParams.U());
				}
			} else if(propParams.M("enablestreamingencryption")) {
				if(propParams.a()) {
					return "" + Start();
				} else {
					SetEnableStreamingEncryption(propParams.U());
				}
			} else if(propParams.M("aesgenerateuniquekeys")) {
				if(propParams.a()) {
					return "" + GetThread();
				} else {
					SetAesGenerateUniqueKeys(propParams.U());
				}
			} else if(propParams.M("ignoreversion")) {
				if(propParams.a()) {
					return "" + _options.HasValue;
				} else {
					_options.HasValue = propParams.U();
				}
			} else if(propParams.M("Files.CompressionLevel")) {
				// Item mode bits are what UpdateEntry passes to CreateEntry as the compression
				// method.
				if(propParams.a() && propParams.Y() < Items.GetCount()) {
					return "" + ((EntryInfo)Items.ReadAt(propParams.Y())).GetModeBits();
				} else {
					((EntryInfo)Items.ReadAt(propParams.Y())).SetModeBits(propParams.H());
				}
			} else if(propParams.M("Files.Salt")) {
				// The item's checksum bytes are shown as ASCII text after RunTransformAll(8, ...).
				// Text set here goes through RunTransform(8, ...) before being stored, and
				// CreateEntry later hands these bytes to SetLocalExtra.
				if(propParams.a() && propParams.Y() < Items.GetCount()) {
					byte[] foo = ((EntryInfo)Items.ReadAt(propParams.Y())).GetChecksumBytes();
					return PemEncodingHelper.DecodeAsciiText(PemEncodingHelper.RunTransformAll(8, foo));
				} else {
					byte[] foo = PemEncodingHelper.RunTransform(8, PemEncodingHelper.EncodeAsciiOrLatin(propParams.w()));
					((EntryInfo)Items.ReadAt(propParams.Y())).SetChecksumBytes(foo);
				}
			} else if(propParams.M("UseFileModifiedByte")) {
				if(propParams.a()) {
					// When set, IsPending makes CreateEntry mark encrypted entries dirty instead
					// of computing their CRC up front.
					return "" + IsPending;
				} else {
					IsPending = propParams.U();
				}
			} else if(propParams.M("InheritPermissions")) {
				if(propParams.a()) {
					return "" + _options.IsEmpty;
				} else {
					_options.IsEmpty = propParams.U();
				}
			} else if(propParams.M("CompressionMethod")) {
				if(propParams.a()) {
					return "" + GetCompressionMethod();
				} else {
					SetCompressionLevel(propParams.H());
				}
			} else if(propParams.M("SubAllocSize")) {
				if(propParams.a()) {
					return "" + GetAbsoluteTimeout();
				} else {
					SetSubAllocSize(propParams.H());
				}
			} else if(propParams.M("MaximumModelOrder")) {
				if(propParams.a()) {
					return "" + GetTimeoutCounter();
				} else {
					SetMaximumModelOrder(propParams.H());
				}
			} else if(propParams.M("BlockSize")) {
				if(propParams.a()) {
					return "" + _options.Length;
				} else {
					_options.Length = propParams.H();
				}
			} else if(propParams.M("CloseArchiveAfterCompress")) {
				if(propParams.a()) {
					return "" + GetCloseArchiveAfterCompress();
				} else {
					SetCloseArchiveAfterCompress(propParams.U());
				}
			} else if(propParams.M("Files.FileHash")) {
				// Read-only: a set request falls through to the final return of an empty string.
				if(propParams.a() && propParams.Y() < Items.GetCount()) {
					return ((EntryInfo)Items.ReadAt(propParams.Y())).GetPayloadText();
				}
			} else if(propParams.M("forceZip64Format")) {
				if(propParams.a()) {
					// When set, IsCompleted makes Cancel and CreateEntry turn on the large-archive
					// flags whatever the sizes are.
					return "" + IsCompleted;
				} else {
					IsCompleted = propParams.U();
				}
			} else if(propParams.M("usePlatformCompressionApi")) {
				if(propParams.a()) {
					return "" + _usePlatformCompressionApi;
				} else {
					_usePlatformCompressionApi = propParams.U();
				}
			} else {
				return base.ApplyOption(propParams);
			}
			return "";
		}

		/// <summary>
		/// p16 goes to the base constructor. p06 becomes Reporter only when it is a
		/// ProgressHandler; otherwise Reporter keeps the base value. Defaults: method 0, PPMd
		/// parameters 16 and 64, block size 9, close after compress on.
		/// </summary>
		public ZipArchive(object p06, object p16) : base(p16) {
			CopyBuffer = null;
			Comment = "";
			MarkAsText = false;
			EnableStreamingEncryption = false;
			AesGenerateUniqueKeys = false;
			_options.HasValue = false;
			IsPending = false;
			_options.IsEmpty = false;
			_options.Text = "";
			BufferSize3 = 0;
			ElapsedTicks = 0;
			_options.Count = 0;
			RetryCount4 = 64;
			_options.Position = 16;
			_options.Length = 9;
			_options.IsClosed = true;
			_options.Depth = StateIdle;
			IsCompleted = false;
			_options.IsDirty = false;
			_usePlatformCompressionApi = false;
			ActiveWriter = null;
			if(p06 is ProgressHandler) {
				Reporter = (ProgressHandler)p06;
			}
		}

		/// <summary>
		/// Computes the CRC-32 of an entry's data before that data is written. With no stream it
		/// reads the file at mdir to the end. With a stream it also totals the bytes read and
		/// passes the negated total back to the stream, then throws 106 if the following check
		/// fails. For example, 5000 bytes with a BufferSize of 4096 are read as 4096 + 904, and
		/// -5000 is passed.
		/// </summary>
		private long _totalCRC(string mdir, OutputStream ztm) {
			if (ztm == null) {
				LockHandle fr = new LockHandle(mdir);
				byte[] buf = new byte[BufferSize];
				int b = 0;
				Crc32Algorithm crc = new Crc32Algorithm();
				while ((b = fr.n(buf, 0, BufferSize)) != -1) {
					crc.AppendBytes(buf, 0, b);
				}
				fr.y();
				return crc.GetCurrentHash();
			} else {
				long fsize = 0;
				byte[] buf = new byte[BufferSize];
				int b = 0;
				Crc32Algorithm crc = new Crc32Algorithm();
				while ((b = ztm.n(buf, 0, BufferSize)) != -1) {
					fsize += b;
					crc.AppendBytes(buf, 0, b);
				}

				ztm.A(-fsize);
				if(!ztm.A()) {
					throw new MimeCodecException(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
				}

				return crc.GetCurrentHash();
			}
		}

		/// <summary>
		/// Builds one ZipEntry2 from an item's settings and writes its header to zout. Unless the
		/// entry is empty or directory-type, it then streams the data from arcinstream or the file
		/// realName. Returns null if aborted during the copy, and in that case CloseEntry is not
		/// called.
		/// </summary>
		public ZipEntry2 CreateEntry(string fileName, string realName, int attributes, string diskPath, OutputStream arcinstream, long filesize, ZipOutputStream2 zout, int mlevel, string password, bool compressFile, int method, bool useMethod0, byte[] desKeyInBytes) {
			// Only these writer types get a WriteChunk progress call for every block.
			bool usePlatformCompressionDllOrLib = ((zout is ZipWriterFacade) || (zout is ZipFileWriter));
			ZipEntry2 rv = new ZipEntry2(fileName);

			// filesize is used as the timestamp when data comes from a stream or useMethod0 is
			// false; otherwise the file's last write time is read.
			if (arcinstream != null || !useMethod0) {
				rv.SetLastModified(filesize);
			} else {
				rv.SetLastModified(new FileItem(realName).GetLastWriteTicks());
			}

			rv.SetGeneralFlags(attributes);
			rv.SetComment(diskPath);
			rv.SetIsZip64(GetUseCustomAwtEventQueue());
			// Entries for which FileExists(realName) holds, or that have attribute bit 0x10, are
			// written with method 0, level 10 and zero sizes, and no data is read.
			if (FileExists(realName) || ((attributes & 0x10) == 0x10)) {
				rv.SetCompressionMethod(0);
				rv.SetCompressionLevel(10);
				rv.SetDataOffset(0L);
				rv.SetUncompressedSize(0L);
				zout.PutEntry(rv);
			} else {
				// A negative method falls back to CompressionLevel, and 0 stores the data. Any
				// other value is the deflate level given to zout when Count is 0; for Count 1 or 2
				// it is unused, and any other Count leaves the method unset.
				if (method < 0) method = CompressionLevel;
				rv.SetVersionNeeded(method);

				if (method == 0x0) {
					rv.SetCompressionMethod(0);
					rv.SetCompressionLevel(10);
				} else {
					switch(_options.Count) {
						case 0:
							rv.SetCompressionMethod(8);
							zout.SetCompressionLevel(method);
							break;
						case 1:
							rv.SetCompressionMethod(98);
							break;
						case 2:
							rv.SetCompressionMethod(12);
							break;
					}
				}

				// Encryption applies when either the archive-wide or the per-entry password is
				// non-empty, and a non-empty archive-wide one wins. With _options.Text empty and
				// password "p", CreateEntry uses "p", compressFile and mlevel. With _options.Text
				// "q", it uses "q", AesGenerateUniqueKeys and BufferSize3.
				if (!(String.Compare(_options.Text, "") == 0 && String.Compare(password, "") == 0)) {
					rv.SetPassword(EncodingName);
					rv.SetRawName(String.Compare(_options.Text, "") == 0 ? password : _options.Text);
					rv.SetIsStrong(true);
					rv.SetHasDataDescriptor(String.Compare(_options.Text, "") == 0 ? compressFile : AesGenerateUniqueKeys);
					rv.SetLocalExtra(desKeyInBytes);
					mlevel = String.Compare(_options.Text, "") == 0 ? mlevel : BufferSize3;
					// Mode 0 needs the CRC ahead of the data, which costs a full extra read of the
					// source; with IsPending set, the entry is instead marked dirty.
					if (mlevel == 0) {
						if (IsPending == false) {
							rv.SetCompressedSize(_totalCRC(realName, arcinstream));
						} else {
							rv.SetIsDirty(true);
						}
					} else {
						rv.SetEncryptionMode(mlevel);
					}
				}

				// Sources above ZipFormat.Zip64Threshold set this flag before the header is
				// written, and forceZip64Format (IsCompleted) sets it for every source.
				if(arcinstream != null && StreamHelper.x<Stream>(arcinstream.o, 716, 758) > ZipFormat.Zip64Threshold) {
					rv.SetIsEncrypted(true);
				} else if(new FileItem(realName).Size > ZipFormat.Zip64Threshold) {
					rv.SetIsEncrypted(true);
				}

				if(IsCompleted) {
					rv.SetIsEncrypted(true);
				}

				zout.PutEntry(rv);

				// With no stream and useMethod0 set, the file is opened here; in every other case
				// a null arcinstream means no data is copied.
				if(arcinstream == null && useMethod0) { 
					arcinstream = new LockHandle(realName);
				}

				if(arcinstream != null) {
					HashAlgorithm ti = null;
					// A hash is computed alongside the copy only when the base class names an
					// algorithm; an unknown name fails with 300 before any data is written.
					if(!PemEncodingHelper.IsNullOrZeroLength(((ArchiveWorkerBase)this).GetThread())) {
						try {
							ti = CryptoHelper3.CreateHashAlgorithm(((ArchiveWorkerBase)this).GetThread());
						} catch(CryptographicException) {
							throw new MimeCodecException(300, "Not supported hash algorithm:" + ((ArchiveWorkerBase)this).GetThread());
						}
					}

					byte[]	buf = new byte[BufferSize];
						int l = 0;
						try {
							byte[] hdest = new byte[BufferSize];
							// Copies block by block until end of input or abort. Each block
							// advances CurrentOffset, feeds the hash and is written to zout. An
							// abort leaves the entry unclosed, and the null return signals this to
							// callers.
							while ((l = arcinstream.n(buf, 0, BufferSize)) != -1 && !IsAborted) {
								CurrentOffset += l;
								if(usePlatformCompressionDllOrLib) {
									WriteChunk(null, 0, ArchivePath, CurrentOffset);
								}

								if(l > 0 && ti != null) {
									try {
										CacheEntry4.TransformBlocks<HashAlgorithm>(ti, buf, 0, l, hdest, 0, 'ǁ', 434);
									} catch(CryptographicException nse){
										throw new MimeCodecException(EmptyByteArrays.b, "Error computing hash:" + MimeCodecException.GetExceptionText(nse));
									}
								}
								zout.Write(buf, 0, l);
								nA(0);
							}

							// Finishing with an empty block completes the hash before its value is
							// stored on the entry.
							if(ti != null) {
								try {
									MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(ti, EmptyByteArrays.bcg, 0, 0, 886, 772);
								} catch(CryptographicException nse) {
									throw new MimeCodecException(EmptyByteArrays.b, "Error computing hash:" + MimeCodecException.GetExceptionText(nse));
								}
								rv.SetDataBytes(CacheEntry3.ComputeHash<HashAlgorithm>(ti, '_', 60));
							}
						} finally {
							// Runs on every exit from the copy, including exceptions.
							arcinstream.y();
						}
				}

				if(IsAborted) return null;
				zout.CloseEntry();
			}
			return rv;
		}

		/// <summary>
		/// Writes item index to zout during Cancel. The handler can exclude the item, with
		/// ValidateEntryInput supplying the starting answer, and can replace its password. The
		/// results are stored back on the item, and CloseRequested marks it as written.
		/// </summary>
		protected internal virtual void UpdateEntry(int index, ZipOutputStream2 zout) {
			bool[] exclude = new bool[] {ValidateEntryInput(((TarEntryHeader)Items.GetAt(index)).GetFullPath(), index)};
			NotifyStatus(index, exclude);
			if (exclude[0]) return;

			// For file-backed items the attribute flags are re-read from disk, so they reflect the
			// file at write time.
			if (((TarEntryHeader)Items.GetAt(index)).GetOrCreateContentSource() == null && FileExists(((TarEntryHeader)Items.GetAt(index)).GetFullPath())) {
				int flags = ReadFileFlags(new FileItem(((TarEntryHeader)Items.GetAt(index)).GetFullPath()), true);
				((TarEntryHeader)Items.GetAt(index)).SetHeaderFormat(flags);
			}
			int attrs = ((TarEntryHeader)Items.GetAt(index)).GetFrameworkName();

			string entryPassword = ((TarEntryHeader)Items.GetAt(index)).GetOwnerName();
			if (entryPassword == null) {
				entryPassword = "";
			}
			string[] names = new string[] {entryPassword};
			NotifyEntryNames(index, names);

			// names[0] holds the handler's answer, which replaces the password when it differs.
			if (String.Compare(entryPassword, names[0]) != 0) {
				entryPassword = names[0];
			}

			ZipEntry2 rm = CreateEntry(((TarEntryHeader)Items.GetAt(index)).GetEntryName(), ((TarEntryHeader)Items.GetAt(index)).GetFullPath(), attrs, ((TarEntryHeader)Items.GetAt(index)).GetHeaderMagic(), ((TarEntryHeader)Items.GetAt(index)).GetOrCreateContentSource(), PathUtil.s(((TarEntryHeader)Items.GetAt(index)).GetHeaderSize()), zout, ((TarEntryHeader)Items.GetAt(index)).GetTypeFlag(), entryPassword, ((TarEntryHeader)Items.ReadAt(index)).IsSpecialType(), ((TarEntryHeader)Items.ReadAt(index)).GetModeBits(), ((TarEntryHeader)Items.ReadAt(index)).IsComplete(), ((TarEntryHeader)Items.ReadAt(index)).GetChecksumBytes());

			// After an abort CreateEntry returns null, so the item is left as it was.
			if (!IsAborted) {
				((TarEntryHeader)Items.ReadAt(index)).SetHeaderOffset(rm.GetCompressedSize());
				((TarEntryHeader)Items.GetAt(index)).SetDataOffset(rm.GetDataOffset());
				((TarEntryHeader)Items.GetAt(index)).SetCachedSize(rm.GetUncompressedSize());
				((TarEntryHeader)Items.GetAt(index)).SetCloseRequested(true);
				((TarEntryHeader)Items.GetAt(index)).SetPayloadBytes(rm.GetDataBytes());
				NotifyPercent(index);
			}
		}

		/// <summary>
		/// Case-sensitive, culture-aware comparison over every item's entry name.
		/// </summary>
		public bool ContainsEntry(string value) {
			foreach (TarEntryHeader fileInfo in Items) {
				if (String.Compare(fileInfo.GetEntryName(), value) == 0) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Adds new or changed items to an existing archive file without rebuilding all of it. Only
		/// file-based archives qualify: byte-array archives, stream archives, an empty path and
		/// missing files are rejected. A second ZipArchive, foneG, lists the names already in the
		/// archive so that clashes can be detected, renamed or overwritten.
		/// </summary>
		public void Append() {
			if(GetSynchronizeEvents()) {
				ThrowError(125, "Component is busy.");
			}

			if(CopyBuffer != null && CopyBuffer.Length != 0) {
				ThrowError(121, "Append not supported for in-memory archives.");
			} else if((ArchiveStream != null)) {
				ThrowError(121, "Append not supported for streamed archives.");
			} else if(ValueHelper.MeasureStringLength<string>(ArchivePath, 566, 547) == 0) {
				ThrowError(121, "Append not supported for in-memory archives.");
			} else if(new FileItem(ArchivePath).IsAccessible() == false) {
				ThrowError(119, "A valid archive filename must be specified.");
			}

			Boolean closeRequired = false;

			try {
				ZipArchive foneG = new ZipArchive(Reporter, new object());
				foneG.SetInheritPermissions(GetThreadCulture());
				((ExtractorBase)foneG).SetOverwriteEnabled(IsOverwriteEnabled());
				foneG.SetArchivePath(GetArchivePath());
				if(GetSynchronizeEvents()) {
                    ThrowError(125, "Component is busy.");
                }

				// Both branches open a ZipFileWriter over the file, with a codec from
				// CreateTempStorage, and load its names into foneG; the second branch also marks
				// the component open.
				if(ComponentState == ModeOpen && !Engine.IsModified()) {
					Engine = new ZipFileWriter(ArchivePath, CreateTempStorage(), EncodingName, Reporter);
					foneG._InitializeFileNamesInfoFromCD(Engine);
				} else {
					ComponentState = ModeOpen;
					Engine = new ZipFileWriter(ArchivePath, CreateTempStorage(), EncodingName, Reporter);
					foneG._InitializeFileNamesInfoFromCD(Engine);
				}

				// addedOrReplaced[i] marks items chosen for writing, and filenameMatch[j] marks
				// existing entries to remove before an overwrite.
				Boolean[] addedOrReplaced = new Boolean[Items.GetCount()];
				Boolean[] filenameMatch = new Boolean[Engine.EntryCount];
				Boolean archiveFileProcessed = false;
				Int32 appendedCount = 0;

				TotalSize = 0;
				CurrentOffset = 0;

				for (int i = 0; i < Items.GetCount(); i++) {
					addedOrReplaced[i] = false;
					if(ShouldExtract(i)) continue;

					TarEntryHeader sourceFileSetting = (TarEntryHeader) Items.GetAt(i);

					// Items with no path, no stream and not yet written are built from their
					// settings alone and so are always added. A trailing / or \ adds directory bit
					// 16, and a zero timestamp becomes the current time. All other items are
					// marked complete.
					if (!sourceFileSetting.IsCloseRequested() && PemEncodingHelper.IsNullOrZeroLength(sourceFileSetting.GetFullPath()) && sourceFileSetting.GetOrCreateContentSource() == null) {
						sourceFileSetting.SetComplete(false);

						if (AuthenticatedAesStream.CheckSuffix<string, string>(sourceFileSetting.GetEntryName(), "/", 988, 995) || AuthenticatedAesStream.CheckSuffix<string, string>(sourceFileSetting.GetEntryName(), "\\", 374, 329)) {
							sourceFileSetting.SetHeaderFormat(sourceFileSetting.GetFrameworkName() | 16);
						}

						if (sourceFileSetting.GetHeaderSize() == 0) {
							long _dt3 = Clock.F();
							_dt3 = PathUtil.X(_dt3);
							sourceFileSetting.SetHeaderSize(_dt3);
						}
					} else {
						sourceFileSetting.SetComplete(true);
					}

					Boolean doAdd = !sourceFileSetting.IsComplete();

					// Items not yet written that pass validation are checked against existing
					// names. A new name is added. On a clash the handler may rename the item,
					// which is then added under the new name, or allow an overwrite, which marks
					// the old entry for removal. Otherwise error 133 is reported.
					if (!sourceFileSetting.IsCloseRequested() && !ValidateEntryInput(sourceFileSetting.GetFullPath(), i)) {
						Boolean fileExists = foneG.ContainsEntry(sourceFileSetting.GetEntryName());

						if (!(fileExists)) {
							doAdd = true;
						} else {
							String li18 = sourceFileSetting.GetEntryName();
							string[] newNames = new string[] {li18};
							Boolean[] overwrite = new bool[] {OverwriteAllowed};

							NotifyExtracting(newNames, overwrite);

							bool renamed = String.Compare(li18, newNames[0]) != 0;
							bool overwriteAllowed = overwrite[0];

							if (overwriteAllowed || renamed) {
								if (renamed) {
									doAdd = true;
									sourceFileSetting.SetEntryName(newNames[0]);
								} else if (overwriteAllowed) {
									doAdd = true;

									// Only the first matching existing entry is marked.
									for (int j = 0; j < Engine.EntryCount; j++) {
										if (String.Compare(li18, Engine.GetEntry(j).GetEntryName()) == 0) {
											filenameMatch[j] = true;
											break;
										}
									}
									archiveFileProcessed = true;
								}
							}
						}

						if (!doAdd) {
							ReportError("File already exists in the archive.", 133, i, sourceFileSetting.GetEntryName());
						}
					}

					if (doAdd) {
						addedOrReplaced[i] = true;

						// TotalSize sums the sources chosen for writing and feeds the Zip64
						// decision below.
						if (sourceFileSetting.GetOrCreateContentSource() != null) {
							TotalSize += StreamHelper.x<Stream>(sourceFileSetting.GetOrCreateContentSource().o, 36, 30);
						} else {
							TotalSize += sourceFileSetting.GetResolvedSize();
						}
						appendedCount += 1;
					}
				}

				// Overwritten entries are removed first by rewriting the archive with
				// RemoveEntries. The writer is then reopened so that appends go to the rewritten
				// file.
				if (archiveFileProcessed) {
					ComponentState = ModeWriting;
					Engine.RemoveEntries(filenameMatch, foneG);
					CloseEngine();
					Engine = new ZipFileWriter(ArchivePath, CreateTempStorage(), EncodingName, Reporter);
					ComponentState = ModeOpen;
				}

				if (appendedCount > 0) {
					((ZipFileWriter)Engine).SetComment(GetUseMasterThread());
					// Zip64 is switched on when the file plus the new data passes the threshold,
					// or when the entry count would exceed 65534; for example, 65530 existing plus
					// 5 new gives 65535.
					if(new FileItem(ArchivePath).Size + TotalSize > ZipFormat.Zip64Threshold) {
						((ZipFileWriter)Engine).SetZip64(true);
					}
					if(Engine.EntryCount + appendedCount > 65534) {
						((ZipFileWriter)Engine).SetZip64(true);
					}

					ComponentState = ModeWriting;
					// This second pass writes each chosen item as a new entry, and the handler can
					// still skip one through NotifyStatus.
					for (int i = 0; i < Items.GetCount(); i++) {
						if (!addedOrReplaced[i]) continue;
						Boolean[] skip = new Boolean[1];
						NotifyStatus(i, skip);

						if (skip[0]) continue;
						TarEntryHeader sourceFileSetting = (TarEntryHeader) Items.GetAt(i);
						int attrs = sourceFileSetting.GetFrameworkName();

						CreateEntry(sourceFileSetting.GetEntryName(), sourceFileSetting.GetFullPath(), attrs, "", sourceFileSetting.GetOrCreateContentSource(), PathUtil.s(sourceFileSetting.GetHeaderSize()), (ZipOutputStream2)(ZipFileWriter)Engine, sourceFileSetting.GetTypeFlag(), sourceFileSetting.GetOwnerName(), sourceFileSetting.IsSpecialType(), sourceFileSetting.GetModeBits(), sourceFileSetting.IsComplete(), sourceFileSetting.GetChecksumBytes());

						if (!(IsAborted)) {
							sourceFileSetting.SetCloseRequested(true);
							NotifyPercent(i);
						}
					}

					// Aborted runs call Restore; otherwise Finish completes the append.
					if (IsAborted) {
						((ZipFileWriter)Engine).Restore();
					} else {
						((ZipFileWriter)Engine).Finish();
					}
				}

				CloseEngine();

				closeRequired = true;
				ComponentState = ModeIdle;
				// Unless aborted, the archive is reloaded so that Items reflect the new contents;
				// IsAborted is then cleared for the next operation.
				if(!IsAborted) Initialize();
				IsAborted = false;
			} catch(IOException ioe) {
				ThrowWrapped(ioe);
			} finally {
				// Runs on every exit: the state returns to idle unless it was left open, and the
				// engine is closed if the normal path did not already do so.
				if (ComponentState != ModeOpen) {
					ComponentState = ModeIdle;
				}
				if (!closeRequired) {
					try {
						CloseEngine();
					} catch(IOException ioe) {
						ThrowWrapped(ioe);
					}
				}
			}
		}

		/// <summary>
		/// Removes entries whose names match fileMask but not ExtractionPath by rewriting the
		/// archive with RemoveEntries; byte-array archives are rejected.
		/// </summary>
		public void Delete(string fileMask) {
			if(GetSynchronizeEvents()) {
				ThrowError(125, "Component is busy.");
			}

			if(CopyBuffer != null && CopyBuffer.Length != 0) {
				ThrowError(122, "Delete not supported for in-memory archives.");
			}

			try {
				// Initialize reloads Items so that their indexes match Engine's entries before the
				// match array is built.
				Initialize();
				Engine.Refresh();

				ComponentState = ModeWriting;
				Boolean[] matches = new bool[Items.GetCount()];
				for (int i = 0; i < Items.GetCount(); i++) {
					matches[i] = ShouldOverwrite(((TarEntryHeader)Items.GetAt(i)).GetEntryName(), fileMask, false) && !ShouldOverwrite(((TarEntryHeader)Items.GetAt(i)).GetEntryName(), ExtractionPath, false);
				}
				Engine.RemoveEntries(matches, this);
				ComponentState = ModeOpen;

				// Reloads after a completed delete so that Items no longer list the removed
				// entries.
				if(!IsAborted) Initialize();
				IsAborted = false;
			} catch(IOException ioe) {
				ThrowWrapped(ioe);
			}
		}

		/// <summary>
		/// Requires that Items were loaded from a central directory (IsDirty). The current items
		/// are copied first because Initialize rebuilds Items from the archive and would lose
		/// pending settings. That copy then supplies new content for the matching entries.
		/// </summary>
		public void Update(string mask) {
			if(GetSynchronizeEvents()) {
				ThrowError(125, "Component is busy.");
			}

			if(CopyBuffer != null && CopyBuffer.Length != 0) {
				ThrowError(122, "Delete not supported for in-memory archives.");
			}

			if(!_options.IsDirty) {
				ThrowError(116, "Please scan the archive first before updating.");
			}

			try {
				ArrayList newList = new ObjectStack2();
				for (int i = 0; i < Items.GetCount(); i++) {
					try {
						// When Clone fails, the copy shares the original item instead.
						EvdeFen.Functions.SIGN.AddToList<ArrayList, object>((ObjectStack2)newList, ((TarEntryHeader)Items.ReadAt(i)).Clone(), 521, 'ȟ');
					}
					catch(Exception) {
						EvdeFen.Functions.SIGN.AddToList<ArrayList, object>((ObjectStack2)newList, (TarEntryHeader)Items.ReadAt(i), 225, '÷');
					}
				}

				Initialize();

				Engine.Refresh();

				ComponentState = ModeWriting;
				Boolean[] matches = new bool[Items.GetCount()];
				// Matching uses the reloaded names: mask selects entries and ExtractionPath
				// excludes them.
				for (int i = 0; i < Items.GetCount(); i++) {
					matches[i] = ShouldOverwrite(((TarEntryHeader)Items.GetAt(i)).GetEntryName(), mask, false) && !ShouldOverwrite(((TarEntryHeader)Items.GetAt(i)).GetEntryName(), ExtractionPath, false);
				}

				Engine.UpdateEntries(matches, (ObjectStack2)newList, this);
				ComponentState = ModeOpen;
				if(!IsAborted) Initialize();
				IsAborted = false;
			} catch(IOException ioe) {
				ThrowWrapped(ioe);
			}
		}

		/// <summary>
		/// Initialize reads from this stream ahead of CopyBuffer and ArchivePath, and Append
		/// refuses to run while it is set.
		/// </summary>
		public void SetInputStream(OutputStream splitStream) {
			this.ArchiveStream = splitStream;
		}

		public OutputStream GetInputStream() {
			object value = this.ArchiveStream;
			return (OutputStream)value;
		}

		/// <summary>
		/// Cancel writes the new archive to this stream instead of to ArchivePath.
		/// </summary>
		public void SetOutputStream(OutputStream value) {
			this.OutputArchive = value;
		}

		#endregion

		#region Protected Members

		/// <summary>
		/// Makes a fresh codec from _options.Count, with unknown values falling back to
		/// DeflateEncoder. With the defaults, Count 1 gives PpmdEncoder(16, 64) and Count 2 gives
		/// BlockEncoder(9).
		/// </summary>
		public CodecBase CreateTempStorage() {
			Object codec;
			switch(_options.Count) {
			case 0:
				codec = new DeflateEncoder(); break;
			case 1:
				codec = new PpmdEncoder(GetTimeoutCounter(), GetAbsoluteTimeout()); break;
			case 2:
				codec = new BlockEncoder(_options.Length); break;
			default:
				codec = new DeflateEncoder();
				break;
			}

			CodecBase result = (CodecBase)codec;
			return result;
		}

		/// <summary>
		/// Writes a new archive from the selected Items. On a first call (Depth StateIdle), a false
		/// result from RunExtraction ends the call early; otherwise ActiveWriter is chosen. An
		/// output stream wins over the archive file, StreamingEnabled attaches this object as
		/// callback, and the non-streaming file case uses ZipWriterFacade. Later calls in an open
		/// session call GetRecordFile and reuse the writer.
		/// </summary>
		public override void Cancel() {
			try {
				if(_options.Depth == StateIdle) {
					if(!RunExtraction()) return;
					ComponentState = ModeWriting;
					FileItem currentFile = String.Compare(ArchivePath, "") != 0 ? new FileItem(ArchivePath) : null;
					CodecBase comprObj = CreateTempStorage();
					if (StreamingEnabled && OutputArchive != null) {
						ActiveWriter = new CompressionStream2(OutputArchive, comprObj, EncodingName, (IArchiveCallback)this);
					} else if (OutputArchive != null) {
						ActiveWriter = new CompressionStream2(OutputArchive, comprObj, EncodingName, (IArchiveCallback)null);
					} else {
						if (StreamingEnabled && currentFile == null) {
							ActiveWriter = new CompressionStream2((OutputStream)null, comprObj, EncodingName, (IArchiveCallback)this);
						} else {
							if (StreamingEnabled) {
								ActiveWriter = new CompressionStream2((OutputStream)new FileAccessor(currentFile), comprObj, EncodingName, (IArchiveCallback)this);
							} else {
								ActiveWriter = new ZipWriterFacade(new HttpContextHelper(currentFile, "rw"), comprObj, EncodingName);
							}
						}
					}
					ActiveWriter.SetOffset(GetOffset());
					ActiveWriter.SetLeaveOpen(true);
					ActiveWriter.SetComment(Comment);

					// Zip64 is turned on for large totals, for forced mode, or for 65534 or more
					// items.
					if(TotalSize > ZipFormat.Zip64Threshold || IsCompleted) {
						ActiveWriter.SetZip64(true);
					}

					if (Items.GetCount() >= 65534) {
						ActiveWriter.SetZip64(true);
					}

					// With an archive-wide password, streamed output is allowed only when
					// EnableStreamingEncryption is set.
					if(String.Compare(_options.Text, "") != 0 && (StreamingEnabled || OutputArchive != null)) {
						if (EnableStreamingEncryption == false) {
							ThrowError(106, "Streaming not supported while encrypting zip files.");
						}
					}

					// Keeping the writer open lets later calls add more entries to the same
					// archive.
					if(!GetCloseArchiveAfterCompress()) _options.Depth = StateActive;
				} else {
					GetRecordFile();
				}

				// Unselected items are skipped, and after an abort the remaining ones are skipped
				// too.
				for (int i = 0; i < Items.GetCount(); i++) {
					if (!ItemSelected[i] || IsAborted) continue;
					UpdateEntry(i, ActiveWriter);
				}

				// Finish is skipped after an abort. The writer is closed unless it writes to a
				// caller's stream that should stay open.
				if(GetCloseArchiveAfterCompress()) {
					if (!IsAborted) ActiveWriter.Finish();
					if(OutputArchive == null || CloseStreamAfterCompress) ActiveWriter.Close();
					ActiveWriter = null;
					_options.Depth = StateIdle;
				}
			} catch(Exception ba0) {
				// Any failure ends the session and closes an owned writer, ignoring close errors
				// so that the original error is reported. IOException is wrapped,
				// MimeCodecException is rethrown, and anything else becomes code 700.
				_options.Depth = StateIdle;

				try {
					if((OutputArchive == null || CloseStreamAfterCompress) && ActiveWriter != null) {
						ActiveWriter.Close();
					}
				}
				catch(Exception) {}

				ComponentState = ModeIdle;
				
				if(ba0 is IOException) {
					ThrowWrapped((IOException)ba0);
				} else if(ba0 is MimeCodecException) {
					throw (MimeCodecException)ba0;
				} else {
					throw new MimeCodecException(700,"Unknown exception type ("+ba0.GetType().Name + "): " + MimeCodecException.GetExceptionText(ba0));
				}
			}

			ComponentState = ModeIdle;
			// An aborted run deletes the partly written archive file, ignoring failures, and
			// resets all settings.
			if (IsAborted) {
				try {
					new FileItem(ArchivePath).TryRemove();
				} catch (Exception) { }

				Reset3();
			}
		}

		/// <summary>
		/// Rebuilds Items from the directory, one item per entry in the same order, with names,
		/// sizes, flags, comment and encryption strength (0 for unencrypted entries). Each item
		/// gets the archive-wide password and CloseRequested, which marks it as already stored.
		/// Also takes the archive comment and sets IsDirty, which Update requires.
		/// </summary>
		private void _InitializeFileNamesInfoFromCD(ZipArchive3 centralDirectory) {
			Items.Clear();

			for (int i = 0; i < centralDirectory.EntryCount; i++) {
				ZipEntry2 entry = centralDirectory.GetEntry(i);

				AddEntry();
				((TarEntryHeader)Items.GetAt(i)).SetHeaderSize(PathUtil.X(entry.GetLastModified()));
				((TarEntryHeader)Items.GetAt(i)).SetEntryName(ByteTransforms.DecodeString<string>(NormalizeRelativePath(entry.GetEntryName()), '\u00A0', 'á', 725, '˓'));
				((TarEntryHeader)Items.GetAt(i)).SetFullPath(ByteTransforms.DecodeString<string>(NormalizeSeparators(entry.GetEntryName()), '\u00A0', 'á', 43, '-'));
				((TarEntryHeader)Items.GetAt(i)).SetDataOffset(entry.GetDataOffset());
				((TarEntryHeader)Items.GetAt(i)).SetCachedSize(entry.GetUncompressedSize());
				((TarEntryHeader)Items.GetAt(i)).SetHeaderFormat(entry.GetGeneralFlags());
				((TarEntryHeader)Items.GetAt(i)).SetHeaderMagic(entry.GetComment());
				((TarEntryHeader)Items.GetAt(i)).SetOwnerName(_options.Text);
				((TarEntryHeader)Items.GetAt(i)).SetExtendedFlag(entry.GetIsStrong());
				((TarEntryHeader)Items.GetAt(i)).SetHeaderOffset(entry.GetCompressedSize());
				((TarEntryHeader)Items.GetAt(i)).SetTypeFlag((entry.IsEncryptedOrAes() ? entry.GetEncryptionStrength() : 0));

				((TarEntryHeader)Items.GetAt(i)).SetCloseRequested(true);
			}

			Comment = centralDirectory.Comment;
			_options.IsDirty = true;
		}

		/// <summary>
		/// Closes any previous engine and opens Engine over the current source, preferring
		/// ArchiveStream, then a non-empty CopyBuffer, then ArchivePath (error 119 if empty). On
		/// any failure Items are cleared and worker state reset before the error is wrapped, so no
		/// stale list remains.
		/// </summary>
		public override void Initialize() {
			if(GetSynchronizeEvents()) {
				ThrowError(125, "Component is busy.");
			}

			ComponentState = ModeOpen;
			try {
				if(Engine != null) {
					CloseEngine();
				}
				if(ArchiveStream != null) {
					Engine = new ZipArchive3(ArchiveStream, EncodingName, Reporter, _options.HasValue);
				} else if(CopyBuffer != null && CopyBuffer.Length != 0) {
					Engine = new ZipArchive3(CopyBuffer, EncodingName, Reporter, _options.HasValue);
				} else {
					if(String.Compare(ArchivePath, "") == 0) {
						ThrowError(119, "A valid archive filename must be specified.");
					}
					Engine = new ZipArchive3(ArchivePath, EncodingName, Reporter, _options.HasValue);
				}

				Engine.SetLeaveOpen(_usePlatformCompressionApi);

				_InitializeFileNamesInfoFromCD(Engine);

				// Starts the update session that CloseEngine later ends.
				Engine.BeginUpdate();
			}
			catch(Exception inner) {
				Items.Clear();
				((ArchiveWorkerBase)this).ResetState();
				ThrowWrapped(inner);
			}
		}

		/// <summary>
		/// An empty owner name leaves Engine's current password in place.
		/// </summary>
		protected internal override void OnEntryStarting(int fileIdx) {
			string fend = ((TarEntryHeader)Items.ReadAt(fileIdx)).GetOwnerName();
			if (String.Compare(fend, "") != 0) {
				Engine.SetPassword(_ParseKeyString(fend));
			}
		}

		protected internal override void OnStarting() {
			Engine.Refresh();
		}

		/// <summary>
		/// Restores the update session that Initialize leaves open after extraction.
		/// </summary>
		protected internal override void OnFinished() {
			Engine.BeginUpdate();
		}

		protected internal void CloseEngine() {
			if(Engine != null) Engine.EndUpdate();
		}

		/// <summary>
		/// Extracts one entry. Directory entries (bit 0x10) only create their folder under
		/// DestinationFolder, error 113 if that fails, and only when writing to disk. Files go
		/// through WriteFile with the entry's data stream and then get their stored attributes.
		/// </summary>
		protected internal override void ProcessEntry(int index) {
			try {
				ZipEntry2 entry = Engine.GetEntry(index);

				if((entry.GetGeneralFlags() & 0x10) != 0) {
					if(ValueHelper.MeasureStringLength<string>(((TarEntryHeader)Items.GetAt(index)).GetFullPath(), 173, 184) > 0 && WriteToFile) {
						string fend = DestinationFolder + ((TarEntryHeader)Items.GetAt(index)).GetFullPath();
						if (new FileItem(fend).IsAccessible() == false) {
							Boolean dirc = (new FileItem(fend).TryRegister());
							if (!(dirc)) {
								ThrowError(113, "Failed to create necessary directories.");
							}
						}
					}
				} else {
					Boolean etem = WriteFile(((TarEntryHeader)Items.GetAt(index)).GetFullPath(), ((TarEntryHeader)Items.GetAt(index)).GetEntryName(), Engine.OpenEntry(index), Engine.GetEntry(index).GetLastModified(), index);

					if(etem && !IsAborted && WriteToFile && String.Compare(((TarEntryHeader)Items.GetAt(index)).GetFullPath(), "") != 0) {
						ApplyFileAttributes(new FileItem(DestinationFolder + ((TarEntryHeader)Items.GetAt(index)).GetFullPath()), ((TarEntryHeader)Items.GetAt(index)).GetFrameworkName());
					}
				}
			} catch(IOException ioe) {
				ThrowWrapped(ioe);
			} catch(MimeCodecException mce) {
				// Code 105 asks the handler for a password, and an empty answer rethrows.
				// Otherwise the password is stored on the item, set on Engine, and the entry is
				// retried; this repeats until the handler gives up or the entry succeeds.
				if(mce.GetErrorCode() == 105) {
					string[] passwords = new string[] {""};
					NotifyEntryNames(index, passwords);
					if(ValueHelper.MeasureStringLength<string>(passwords[0], 180, 161) == 0) {
						throw mce;
					}
					((TarEntryHeader)Items.ReadAt(index)).SetOwnerName(passwords[0]);
					OnEntryStarting(index);
					ProcessEntry(index);
				} else {
					throw mce;
				}
			}
		}

		protected internal override void ReleaseResources() {
			if(Engine != null) {
				CloseEngine();
			}
		}

		/// <summary>
		/// After the base reset, clears this class's settings; SetBasePath also clears the owner
		/// names of any remaining items. Resetting Depth ends any open write session.
		/// </summary>
		public override void Reset3() {
			base.Reset3();

			SetBasePath("");
			SetComment("");
			SetMarkAsText(false);
			ElapsedTicks = 0;
			_options.IsDirty = false;
			_usePlatformCompressionApi = false;
			IsCompleted = false;
			_options.Depth = StateIdle;
		}

		#endregion

		#region Private Members
		/// <summary>
		/// Only a ProgressHandler Reporter sees the request; otherwise names is returned unchanged,
		/// so callers keep the value they supplied.
		/// </summary>
		public void NotifyEntryNames(int index, string[] names) {
			if(Reporter != null && Reporter is ProgressHandler) {
				((ProgressHandler)Reporter).y(index, names);
			}
		}
		#endregion
	}
}
