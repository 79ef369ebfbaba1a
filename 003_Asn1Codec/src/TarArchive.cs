/*
 * Reads and writes tar archives in the ustar layout, optionally wrapped in gzip or bzip2. Reading
 * goes through Initialize, which calls ReadArchive to walk the 512-byte headers with ReadHeader
 * and NextHeaderOffset, keeps the parsed headers in headerList and copies them into the base
 * Entries; ProcessEntry later extracts each entry from its data offset. Writing goes through
 * Validate, which opens the target, wraps it in a compressor if one is chosen, calls WriteEntry
 * for each selected entry (each builds a header with BuildHeader) and then appends trailing zero
 * bytes. Compressed archives are first decoded into a temp file tracked in extraData.
 * BeginOperation, EndOperation and IsFlagSet share IsCompleted, HasPendingWork and
 * archiveTimestamp to decide whether the open stream can be reused or the archive must be read
 * again.
 */
using System;
using System.Collections;
using System.IO;
using System.Resources;
using System.Text;

#pragma warning disable  0219
#pragma warning disable  0162
#pragma warning disable  0168
namespace Asn1Codec{
    /// <summary>
    ///   The Tar component allows you to package or retrieve files with tar (ustar format).
    /// </summary>
    internal class TarArchive : ArchiveComponentBase, IArchiveCallback, IArchive, IStreamObserver, IArchiveNotifier {
		public const int StatusClosed = 0;
		public const int StatusOpen = 1;
		private const int OctalDigitZero = 48;
		private const int OctalDigitSeven = 55;
		private const int SpaceByte = 32;
		private const int RecordSize = 512;
		private const int BlockLength = 512;
		private const int MaxNameLength = 99;
		private const int ModeOffset = 100;
		private const int SizeOffset = 124;
		private const int TimeOffset = 136;
		private const int ChecksumOffset = 148;
		private const int TypeFlagOffset = 156;
		private const int SizeFieldLength = 12;
		private const int TimeFieldLength = 12;
		private const int ChecksumFieldLength = 8;
		/// <summary>
		/// Random-access view of the archive being read or updated: the plain file, the caller's
		/// input source, or the decoded temp file for compressed archives.
		/// </summary>
		internal ArchiveStream tarStream;
		/// <summary>
		/// Parsed headers in archive order, with GNU long-name records already folded into the
		/// entry that follows them; indexes match base.Entries.
		/// </summary>
		internal EntryList headerList;
		private bool useBzip2;
		private bool permissionsAllowed;
		internal string tempFilePath;
		/// <summary>
		/// Creation ticks of the archive file recorded by EndOperation; BeginOperation and
		/// HasArchiveChanged compare against it, and IsFlagSet resets it to 0.
		/// </summary>
		private long archiveTimestamp;
		/// <summary>
		/// Holds an OpmlException caught inside a progress callback while decompressing, so
		/// DecompressToTemp can rethrow it after the decoder returns.
		/// </summary>
		internal OpmlException pendingException;
		internal ArchiveProcessor gzipWriter;
		internal ArchiveCompressor bzipWriter;
		/// <summary>
		/// Count is the number of zero bytes written after the last entry, default 1024, which is
		/// two 512-byte records; Items lists the temp files that ReleaseResources deletes.
		/// </summary>
		private XmlPrettyWriter.ItemList extraData;

		/// <summary>
		/// Only a ZipFileOptions value for ac is kept, as the progress sink; any other object is
		/// ignored. ad goes to the base class.
		/// </summary>
		public TarArchive(object ac, object ad) : base(ad) {
			this.extraData = new XmlPrettyWriter.ItemList();
			this.IsOpen2 = false;
			this.useBzip2 = false;
			this.RetryCount5 = 9;
			this.IsCompleted = false;
			this.permissionsAllowed = false;
			this.tempFilePath = "";
			this.LastPath = "";
			this.HasPendingWork = false;
			this.archiveTimestamp = 0;
			if (ac is ZipFileOptions) {
				this.Progress = (ZipFileOptions)ac;
			}
			this.extraData.Count = 1024;
			this.extraData.Items = new System.Collections.ArrayList();

			this.pendingException = null;
			this.gzipWriter = null;
			this.bzipWriter = null;
			this.ProgressCount = 0;
		}
		
		/// <summary>
		/// Clears the archive path, ignoring any error from doing so, then deletes every temp file
		/// created through NewTempFile and empties that list.
		/// </summary>
		public override void ReleaseResources(bool ac) {
			{
				try {
					this.SetArchivePath(""); }
				catch(Exception ad) {
				}
			}
			foreach(object ag in this.extraData.Items) {
				((FileNode)ag).TryRemove();
			}
			this.extraData.Items.Clear();
		}
		
		/// <summary>
		/// Passes the buffer and the count ae to WriteBuffer together with the archive path and the
		/// running byte total; the offset ad is not passed on.
		/// </summary>
		public void TryWrite(byte[] ac, int ad, int ae) {
			this.WriteBuffer(ac, ae, this.ArchivePath, this.CurrentBytes);
		}

		public void WriteSafely(byte[] ac, int ad, int ae) {
			this.TryWrite(ac, ad, ae);
		}
		
		/// <summary>
		/// Reads bytes from the current stream position up to the first zero byte and decodes them
		/// with the configured encoding. If the stream ends first (ReadByte returns -1), it throws
		/// instead of returning a partial name.
		/// </summary>
		private string ReadNullTerminatedString() {
			ByteBuffer3 ac = new ByteBuffer3();
			int ad = 0;
			while ((ad = this.tarStream.ReadByte()) > 0) {
				ac.AppendByte((byte)(ad & 255));
			}
			if (ad == -1) {
				throw new System.IO.IOException("Expected null character not found.");
			}
			return this.DecodeName(ac.ToArray());
		}
		
		/// <summary>
		/// Parses an ASCII octal field of ae bytes at header start ac plus offset ad. Digits '0' to
		/// '7' accumulate, and spaces and nulls are skipped wherever they appear; for example
		/// "0001274 \0" yields 700. Any other byte throws code 103 with the header position.
		/// </summary>
		private long ReadOctalField(long ac, long ad, int ae) {
			long ag = 0;
			long ah = ac + ad;
			this.tarStream.Seek(ah);
			int aj = 0;
			while (aj < ae) {
				byte al = (byte)this.tarStream.ReadByte();
				if (al >= 48 && al <= 55) {
					ag = ag * 8 + (al - 48);
				}
				else if (al != 32 && al != (byte)0) {
					throw new OpmlException(103, "A numeric field in the header contains non-numeric data. The file entry starts at pos:" + ac + ", off=" + ad);
				}
				aj++;
			}
			return ag;
		}
		
		/// <summary>
		/// Converts a non-negative value to octal digits by repeated division by 8, building the
		/// string from the right; for example 700 gives 1274 and 0 gives "0".
		/// </summary>
		private string ToOctalString(long ac) {
			String ad;
			String ae;
			if (ac == 0) {
				ad = "0";
			}
			else {
				ae = "";
				while (ac != 0) {
					long ah = ac / 8;
					ae = (ac - ah * 8).ToString() + ae;
					ac = ah;
				}
				ad = ae;
			}
			return ad;
		}
		
		/// <summary>
		/// Returns the offset of the header that follows an entry starting at ac with ad data
		/// bytes, or -1 when that offset is at or past the end of the stream. The 512-byte header
		/// plus the data is rounded up to the next 512 boundary: for ac 0 and ad 700, 1212 becomes
		/// 1536.
		/// </summary>
		private long NextHeaderOffset(long ac, long ad) {
			long ae;
			long ag = ac + 512 + ad;
			long ah = ag % 512;
			if (ah == 0) {
				ae = ag;
			}
			else {
				ae = ag + (512 - ah);
			}
			if (ae >= this.tarStream.Length) {
				ae = -1;
			}
			return ae;
		}
		
		/// <summary>
		/// Builds a numeric field holding spaces, a '0' three bytes from the end and a trailing
		/// null; for length 8 this is five spaces, '0', space, null. BuildHeader uses it for the
		/// two fields at 108 and 116.
		/// </summary>
		private byte[] CreateDefaultField(int ac) {
			byte[] ad = new byte[ac];
			for (int ae = 0; ae < ad.Length; ae++) {
				ad[ae] = (byte)32;
			}
			ad[ad.Length - 3] = (byte)48;
			ad[ad.Length - 1] = (byte)0;
			return ad;
		}
		
		/// <summary>
		/// Writes the value's octal digits right-aligned so that they end just before the last
		/// byte, with spaces before them and a space in the last byte. For 700 in 12 bytes, "1274"
		/// fills indexes 7 to 10. A value needing more than ad-1 digits throws.
		/// </summary>
		private byte[] ToOctalField(long ac, int ad) {
			byte[] ae = new byte[ad];
			for(int ag = 0; ag < ae.Length; ag++) {
				ae[ag] = (byte)32;
			}
			ae[ae.Length - 1] = (byte)32;
			String ah = this.ToOctalString(ac);
			if (ah.Length > ae.Length - 1) {
				throw new System.IO.IOException("Value too large");
			}
			Array.Copy(PemEncodingHelper.EncodeDefault(ah), 0, ae, ae.Length - 1 - ah.Length, ah.Length);
			return ae;
		}
		
		/// <summary>
		/// Lays out the 8-byte checksum field as up to six octal digits ending at index 5, a null
		/// at index 6 and a space at index 7; more than six digits throws.
		/// </summary>
		private byte[] ToChecksumField(long ac) {
			byte[] ad = new byte[8];
			for (int ae = 0; ae < ad.Length; ae++) {
				ad[ae] = (byte)32;
			}
			ad[6] = (byte)0;
			String ag = this.ToOctalString(ac);
			if (ag.Length > 6) {
				throw new System.IO.IOException("Checksum too large");
			}
			Array.Copy(PemEncodingHelper.EncodeDefault(ag), 0, ad, 6 - ag.Length, ag.Length);
			return ad;
		}
		
		/// <summary>
		/// Sums all header bytes as unsigned values and adds 256, the sum of eight spaces.
		/// BuildHeader leaves the checksum field zeroed while summing, so the extra 256 counts that
		/// field as spaces.
		/// </summary>
		internal long ComputeChecksum(byte[] ac) {
			long ad = 0;
			int ae = 0;
			while (ae < ac.Length) {
				ad += ac[ae];
				ae++;
			}
			return ad + 256;
		}
		
		/// <summary>
		/// Encodes a value in the 12-byte base-256 form: byte 0 is 0x80, bytes 1 to 3 are zero, and
		/// bytes 4 to 11 hold the value big-endian. For example 2^33 gives 0x02 at index 7 and
		/// zeros after it. IsBinaryNumber and ReadBinaryNumber read this same layout.
		/// </summary>
		private byte[] ToBinaryField(long ac) {
			byte[] ad = new byte[12];
			ad[0] = (byte)128;
			ad[1] = ad[2] = ad[3] = (byte)0;
			for (int ae = 0; ae < 8; ae++) {
				ad[11 - ae] = (byte)(ac & 255);
				ac >>= 8;
			}
			return ad;
		}
		
		/// <summary>
		/// Uses the default encoding when no Encoding is set, and the named charset otherwise;
		/// DecodeName mirrors this choice when reading.
		/// </summary>
		private byte[] EncodeName(string ac) {
			if (PemEncodingHelper.IsNullOrZeroLength(this.Encoding)) {
				return PemEncodingHelper.EncodeDefault(ac);
			}
			else {
				return PemEncodingHelper.EncodeWithCharset(ac, this.Encoding);
			}
		}
		
		/// <summary>
		/// Builds one 512-byte header. The name goes at 0 with a 99-byte limit, the mode bytes at
		/// 100, the default fields at 108 and 116, the size at 124, the time at 136 and the type
		/// flag at 156, and the checksum is written last at 148.
		/// </summary>
		private byte[] BuildHeader(TarHeader2 ac) {
			byte[] ad = new byte[512];
			// The checksum at the end relies on every byte not set below being zero, including the
			// checksum field itself.
			for(int ae = 0; ae < 512; ae++) {
				ad[ae] = (byte)0;
			}
			byte[] ag = EncodeName(ac.fileName);
			if (ag.Length > 99) {
				this.FailWithCode(103, "Compressed name of file is too long for tar header.");
			}
			Array.Copy(ag, 0, ad, 0, ag.Length);
			Array.Copy(ac.modeBytes, 0, ad, 100, 8);
			Array.Copy(CreateDefaultField(8), 0, ad, 108, 8);
			Array.Copy(CreateDefaultField(8), 0, ad, 116, 8);
			// 8589934592 is 8^11, the first value that does not fit in 11 octal digits, so at and
			// above it the size switches to the base-256 form.
			if (ac.fileSize >= 8589934592) {
				byte[] ah = this.ToBinaryField(ac.fileSize);
				Array.Copy(ah, 0, ad, 124, 12);
			}
			else {
				Array.Copy(ToOctalField(ac.fileSize, 12), 0, ad, 124, 12);
			}
			// modifiedTime is divided by 1000 for the header; ProcessEntry multiplies the parsed
			// header time by 1000 before extraction.
			long aj = ac.modifiedTime / 1000;
			if (aj >= 8589934592) {
				byte[] ah = this.ToBinaryField(aj);
				Array.Copy(ah, 0, ad, 136, 12);
			}
			else {
				Array.Copy(ToOctalField(aj, 12), 0, ad, 136, 12);
			}
			// userName is written as a symlink (type '2') and groupName as a hardlink (type '1'),
			// each with its target at 157. When both are empty, directories get type '5' and
			// regular files keep a zero type byte.
			if (!"".Equals(ac.userName)) {
				ad[156] = (byte)50;
				byte[] al = EncodeName(ac.userName);
				if (al.Length > 99) {
					this.FailWithCode(103, "SymLink name of file is too long for tar header.");
				}
				Array.Copy(al, 0, ad, 157, al.Length);
			}
			else if (!"".Equals(ac.groupName)) {
				ad[156] = (byte)49;
				byte[] am = EncodeName(ac.groupName);
				if (am.Length > 99) {
					this.FailWithCode(103, "HardLink name of file is too long for tar header.");
				}
				Array.Copy(am, 0, ad, 157, am.Length);
			}
			else if (ac.isDirectory) {
				ad[156] = (byte)53;
			}
			// The checksum must be computed only after every other field is in place, because it
			// covers all 512 bytes.
			long an = this.ComputeChecksum(ad);
			Array.Copy(this.ToChecksumField(an), 0, ad, 148, 8);
			return ad;
		}
		
		public EntryList PrepareEntries() {
			return base.Entries;
		}
		
		/// <summary>
		/// For gzip or bzip2 archives the decoded temp file stays valid, so the operation is only
		/// marked completed. For a plain file archive with no input source, the stream is flushed
		/// and the file's creation ticks are recorded so a later BeginOperation can tell whether
		/// the file has changed.
		/// </summary>
		protected internal override void EndOperation() {
			if (this.IsOpen2 || this.useBzip2) {
				this.IsCompleted = true;
			}
			else if (this.InputSource2 == null) {
				this.tarStream.Flush();
				this.HasPendingWork = true;
				FileNode ac = new FileNode(this.ArchivePath);
				this.archiveTimestamp = ac.GetCreatedTicks();
			}
		}
		
		/// <summary>
		/// If EndOperation left pending work and nothing is completed, only that flag is cleared;
		/// otherwise the stream is flushed and the completed mark is dropped. The stored timestamp
		/// is reset in both cases, so the next BeginOperation no longer matches the earlier ticks.
		/// </summary>
		protected internal void IsFlagSet() {
			if (this.HasPendingWork && !this.IsCompleted) {
				this.HasPendingWork = false;
			}
			else {
				this.tarStream.Flush();
				this.IsCompleted = false;
			}
			this.archiveTimestamp = 0;
		}
		
		/// <summary>
		/// Prepares tarStream before entries are processed. A completed compressed read reuses the
		/// decoded stream, and an uncompressed input source is just rewound to 0. Otherwise the
		/// temp or archive file is reopened for reading, and ReadArchive runs again only when State
		/// is not 1 and the file's creation ticks differ from those EndOperation stored.
		/// </summary>
		protected internal override void BeginOperation() {
			this.HasPendingWork = false;
			if (this.IsCompleted) {
			}
			else if (!(this.IsOpen2 || this.useBzip2 || this.InputSource2 == null)) {
				this.tarStream.Seek(0);
			}
			else {
				FileNode ac = new FileNode((this.IsOpen2 || this.useBzip2) ? this.tempFilePath : this.ArchivePath);
				this.tarStream = new ArchiveStream(ac, "r");
				if ((this.State != 1) && (this.archiveTimestamp != ac.GetCreatedTicks())) {
					try {
						this.ReadArchive();
					} catch(System.IO.IOException ad) {
						this.tarStream.Flush();
						throw ad;
					}
				}
			}
		}
		
		public void SetSourceStream(StreamAdapter ac) {
			this.InputSource2 = ac;
		}
		
		public void SetTargetStream(StreamAdapter ac) {
			this.OutputStream = ac;
		}
		
		/// <summary>
		/// Reports a change whenever the archive file's creation ticks differ from the stored
		/// value; after a completed compressed read it reports no change.
		/// </summary>
		private bool HasArchiveChanged() {
			bool ac;
			if (this.IsCompleted) {
				ac = false;
			}
			else {
				FileNode ad = new FileNode(this.ArchivePath);
				ac = !(this.archiveTimestamp == ad.GetCreatedTicks());
			}
			return ac;
		}
		
		public bool IsGzip() {
			return this.IsOpen2;
		}
		
		/// <summary>
		/// The gzip and bzip2 flags and the value set by SetTypeOfService are refused with code 125
		/// while IsWindowsPlatform returns true.
		/// </summary>
		public void SetGzip(bool ac) {
			if (this.IsWindowsPlatform()) {
				this.FailWithCode(125, "Component is busy.");
			}
			this.IsOpen2 = ac;
		}
		
		public bool GetQuoteChar() {
			return this.useBzip2;
		}
		
		public void SetBzip2(bool ac) {
			if (this.IsWindowsPlatform()) {
				this.FailWithCode(125, "Component is busy.");
			}
			this.useBzip2 = ac;
		}
		
		public int IsBusy() {
			return this.RetryCount5;
		}
		
		public void SetTypeOfService(int ac) {
			if (this.IsWindowsPlatform()) {
				this.FailWithCode(125, "Component is busy.");
			}
			this.RetryCount5 = ac;
		}
		
		public bool GetHeaders() {
			return this.permissionsAllowed;
		}
		
		/// <summary>
		/// Only false is accepted; true throws code 131, so permissionsAllowed stays false and
		/// ProcessEntry never reaches ApplyPermissions.
		/// </summary>
		public void SetPermissionsAllowed(bool ac) {
			if (ac) {
				throw new OpmlException(131, "Tar permissions not supported in .NET.");
			}
			this.permissionsAllowed = ac;
		}
		
		/// <summary>
		/// Writes entry ac to ad and, when IsStreaming is set, also to the progress stream through
		/// WriteBuffer. Link entries get a header only. A prompt via NotifyPrompt can skip an
		/// entry, and directories get a header with size 0. Files and stream contents are copied in
		/// buffer-sized blocks and followed by zero padding.
		/// </summary>
		private void WriteEntry(int ac, StreamAdapter ad) {
			StringLengthHelper ae = (StringLengthHelper)base.Entries.GetItem(ac);
			string ag = ae.GetPath();
			TarHeader2 ah = new TarHeader2();
			ah.fileName = this.GetEntryName(ae.GetName());
			// A non-empty link target or long name marks a link entry: it has no data, so the
			// header uses size 0 and a time from ArrayCopier2.x, and the method returns before the
			// validation and prompt steps.
			if (!"".Equals(ae.GetLinkTarget()) || !"".Equals(ae.GetLongName())) {
				ah.fileSize = 0;
				ah.modifiedTime = ArrayCopier2.x();
				ah.userName = ae.GetLinkTarget();
				ah.groupName = ae.GetLongName();
				byte[] aj = BuildHeader(ah);
				if (ad != null) {
					ad.WriteBytes(aj);
				}
				if (this.IsStreaming) {
					this.WriteBuffer(aj, aj.Length, this.ArchivePath, this.CurrentBytes);
				}
				return;
			}
			// The flag is passed in a one-element array so that the NotifyPrompt handler can
			// change it; true means skip this entry.
			bool[] al = new bool[]{ this.ValidateEntryInput(ag, ac) };
			this.NotifyPrompt(ac, al);
			if (al[0]) {
				return;
			}
			FileNode am = new FileNode(ag);
			object an = ae.GetContent();
			object ao = ae.GetModeBytes();
			if (ao as byte[] != null) {
				ah.modeBytes = (byte[])ao;
			}
			// IsPathValid selects the directory branch here; when the content is a StreamAdapter,
			// its length is used as the size and its time comes from ArrayCopier2.x instead of the
			// file system.
			if (am.IsPathValid()) {
				ah.fileSize = 0;
				ah.NormalizeMode();
				ah.isDirectory = true;
				ah.modifiedTime = am.GetCreatedTicks();
			}
			else if (an as StreamAdapter != null) {
				ah.fileSize = ((StreamAdapter)an).GetLength();
				ah.modifiedTime = ArrayCopier2.x();
			}
			else {
				ah.fileSize = am.Size;
				ah.modifiedTime = am.GetCreatedTicks();
			}
			// Negative times are clamped to 0, because ToOctalString would not produce digits for
			// a negative value.
			if (ah.modifiedTime < 0) {
				ah.modifiedTime = 0;
			}
			ae.SetSize(ah.fileSize);
			ae.SetEffectiveSize(ah.fileSize);
			// The existence check runs only after the sizes are stored on the entry, and it is
			// skipped when the data comes from a supplied stream.
			if (!(an is StreamAdapter) && !am.IsAccessible()) {
				throw new OpmlException(111, "File not found: " + ag);
			}
			byte[] ap = BuildHeader(ah);
			if (ad != null) {
				ad.WriteBytes(ap);
			}
			// With gzip or bzip2 the header bytes are not echoed to the progress stream, because
			// ad is the compressor and the echo would not be the archive's bytes.
			if (!this.IsOpen2 && !this.useBzip2 && this.IsStreaming) {
				this.WriteBuffer(ap, ap.Length, this.ArchivePath, this.CurrentBytes);
			}
			if (am.IsPathValid()) {
				return;
			}
			byte[] aq = new byte[ArchiveEngine.BufferSize];
			int ar = 0;
			int @as = 0;
			if (an as StreamAdapter == null) {
				an = new FileStreamReader(ag);
			}
			// ReadBlock returns -1 at the end; an abort stops the copy early.
			// WaitForMilliseconds(0) between blocks gives other work a chance to run.
			while((ar = ((StreamAdapter)an).ReadBlock(aq, 0, ArchiveEngine.BufferSize)) != -1 && !this.IsAborted) {
				this.CurrentBytes += ar;
				if (!this.IsStreaming) {
					this.WriteBuffer((byte[])null, 0, this.ArchivePath, this.CurrentBytes);
				}
				else if (!this.IsOpen2 && !this.useBzip2) {
					this.WriteBuffer(aq, ar, this.ArchivePath, this.CurrentBytes);
				}
				if (ad != null) {
					ad.WriteRange(aq, 0, ar);
				}
				@as = 512 - (@as + ar) % 512;
				this.WaitForMilliseconds(0);
			}
			((StreamAdapter)an).Close();
			// A computed padding of 512 means the data already ends on a record boundary, so no
			// zero bytes are added.
			if (@as == 512) {
				@as = 0;
			}
			byte[] au = new byte[@as];
			for (int av = 0; av < @as; av++) {
				au[av] = (byte)0;
			}
			if (ad != null) {
				ad.WriteBytes(au);
			}
			if (!this.IsOpen2 && !this.useBzip2 && this.IsStreaming) {
				this.WriteBuffer(au, @as, this.ArchivePath, this.CurrentBytes);
			}
			this.NotifyPercent(ac);
		}
		
		/// <summary>
		/// Names the tar inside a gzip stream: "x.tar.gz" gives "x.tar", "x.tgz" gives "x.tar", any
		/// other name gets ".temp.tar" appended, and an empty path gives "temp.tar".
		/// </summary>
		private string GetTempArchiveName(string ac) {
			object ad;
			if ("".Equals(ac)) {
				ad = "temp.tar";
			}
			else {
				ac = this.GetFileName(ac);
				if (ac.EndsWith(".tar.gz")) {
					ad = PemEncodingHelper.SubstringRange(ac, 0, (ac).Length - 3);
				}
				else if (ac.EndsWith(".tgz")) {
					ad = PemEncodingHelper.SubstringRange(ac, 0, (ac).Length - 4) + ".tar";
				}
				else {
					ad = ac + ".temp.tar";
				}
			}
			return (string)ad;
		}
		
		/// <summary>
		/// Rebuilds the archive through a temp file. Each entry's span is taken from the data
		/// offsets stored in headerList, and the entry is either skipped or copied, depending on
		/// whether its name matches ac and not base.Destination. The archive is then replaced by
		/// the temp file and read again. Compressed archives are refused.
		/// </summary>
		public void RemoveEntry(string ac) {
			if (this.IsWindowsPlatform()) {
				this.FailWithCode(125, "Component is busy.");
			}
			if (this.IsOpen2) {
				this.FailWithCode(122, ".tar.gz files cannot be deleted from.");
			}
			if (this.useBzip2) {
				this.FailWithCode(122, ".bz2 files cannot be deleted from.");
			}
			try {
				this.IsAborted = false;
				this.Initialize();
				this.BeginOperation();
				this.State = 2;
				FileNode ad = FileNode.CreateFromArgs("ipwz", "tmp");
				StreamAdapter ae = new FileOutputStream(ad);
				this.tarStream.Seek(0);
				byte[] ag = new byte[1024];
				for (int ah = 0; ah < base.Entries.GetCount(); ah++) {
					long aj;
					// The last entry's span runs to the end of the stream; every other span is the
					// difference between consecutive data offsets, which includes the data, its
					// padding and the next header.
					if (ah == this.headerList.GetCount() - 1) {
						aj = this.tarStream.Length - ((TarHeader2)this.headerList.PeekItem(ah)).userId + 512;
					}
					else {
						aj = ((TarHeader2)this.headerList.PeekItem(ah + 1)).userId - ((TarHeader2)this.headerList.PeekItem(ah)).userId;
					}
					String al = ((StringLengthHelper)base.Entries.GetItem(ah)).GetName();
					bool am = this.MatchesPattern(al, ac, false) && !this.MatchesPattern(al, base.Destination, false);
					if (!am) {
						this.tarStream.Skip((int)aj);
					}
					else {
						int an = (int)aj;
						while(an > 0 && !this.IsAborted) {
							int ao = an < 1024 ? an : 1024;
							this.tarStream.Read(ag, 0, ao);
							ae.WriteRange(ag, 0, ao);
							an -= ao;
							this.WaitForMilliseconds(0);
						}
						// On abort the partial temp file is deleted, the abort flag is cleared and
						// State goes back to 1, leaving the original archive untouched.
						if (this.IsAborted) {
							ae.Close();
							ad.TryRemove();
							this.IsAborted = false;
							this.State = 1;
							return;
						}
					}
				}
				ae.Close();
				// The old archive is deleted and the temp copy moved into place only after the
				// copy finishes, then Initialize reparses the new file.
				this.IsFlagSet();
				new FileNode(this.ArchivePath).TryRemove();
				ad.TryCopyTo(new FileNode(this.ArchivePath));
				ad.TryRemove();
				this.tarStream = new ArchiveStream(this.ArchivePath, "r");
				this.State = 1;
				this.Initialize();
			}
			catch(System.IO.IOException ap) {
				this.FailWrapped(ap);
			}
		}
		
		/// <summary>
		/// Appends file ac under the name ad to an existing uncompressed archive in place. Trailing
		/// zero records are trimmed, the header and data are written, and zero padding plus the
		/// end-of-archive bytes follow. The archive is reparsed unless it is already open and
		/// unchanged.
		/// </summary>
		public void AppendFile(string ac, string ad) {
			if (this.IsWindowsPlatform()) {
				this.FailWithCode(125, "Component is busy.");
			}
			if (this.IsOpen2) {
				this.FailWithCode(121, ".tar.gz files cannot be appended to.");
			}
			if (this.useBzip2) {
				this.FailWithCode(121, ".bz2 files cannot be appended to.");
			}
			this.IsAborted = false;
			try {
				this.CurrentBytes = 0;
				this.TotalSize = new FileNode(ac).Size;
				if (!(this.State == 1 && !this.HasArchiveChanged())) {
					this.Initialize();
				}
				this.State = 2;
				this.tarStream = new ArchiveStream(this.ArchivePath, "rw");
				TarHeader2 ae = new TarHeader2();
				ae.fileName = ad;
				FileNode ag = new FileNode(ac);
				ae.modifiedTime = ag.GetCreatedTicks();
				if (ae.modifiedTime < 0) {
					ae.modifiedTime = 0;
				}
				// IsArchiveFile selects an entry written with size 0 and no data; in that case the
				// method returns right after writing the header.
				if (this.IsArchiveFile(ac)) {
					ae.fileSize = 0;
				}
				else {
					ae.fileSize = ag.Size;
				}
				if (!new FileNode(ac).IsAccessible()) {
					throw new OpmlException(111, "File not found: " + ac);
				}
				byte[] ah;
				long aj;
				ah = BuildHeader(ae);
				// Scans backward from the last byte for the final non-zero byte, then rounds up to
				// the next 512 boundary. If the last data byte is at 1300, the new header goes at
				// 1536 and the old trailing zeros are cut off.
				aj = this.tarStream.Length;
				while (aj-- >= 0) {
					this.tarStream.Seek(aj);
					if (this.tarStream.ReadByte() != (byte)0) {
						break;
					}
				}
				aj = ((aj / 512) + 1) * 512;
				this.tarStream.SetLength(aj);
				this.tarStream.Seek(aj);
				this.tarStream.Write(ah);
				if (this.IsStreaming) {
					this.WriteBuffer(ah, ah.Length, this.ArchivePath, this.CurrentBytes);
				}
				if (this.IsArchiveFile(ac)) {
					return;
				}
				StreamAdapter am = new FileStreamReader(ac);
				byte[] an = new byte[ArchiveEngine.BufferSize];
				int ao;
				while ((ao = am.ReadBlock(an, 0, ArchiveEngine.BufferSize)) != -1 && !this.IsAborted) {
					this.CurrentBytes += ao;
					if (this.IsStreaming) {
						this.WriteBuffer(an, ao, this.ArchivePath, this.CurrentBytes);
					}
					else {
						this.WriteBuffer((byte[])null, 0, this.ArchivePath, this.CurrentBytes);
					}
					this.tarStream.WriteRange(an, 0, ao);
					this.WaitForMilliseconds(0);
				}
				am.Close();
				// On abort the archive is truncated back to where the new header began, which
				// removes the partial entry.
				if (this.IsAborted) {
					this.tarStream.SetLength(aj);
					this.IsFlagSet();
					this.State = 0;
					return;
				}
				// Padding uses the file size, not the bytes actually read; 700 bytes gives
				// 512-188=324 zero bytes, and a multiple of 512 gives none. The padding is written
				// together with extraData.Count trailing zero bytes.
				int aq = (int)(512 - ag.Size % 512);
				if (aq == 512) {
					aq = 0;
				}
				byte[] @as = new byte[aq + this.extraData.Count];
				for (int ar = 0; ar < (aq + this.extraData.Count); ar++) {
					@as[ar] = (byte)0;
				}
				this.tarStream.Write(@as);
				if (this.IsStreaming) {
					this.WriteBuffer(@as, aq, this.ArchivePath, this.CurrentBytes);
				}
				this.IsFlagSet();
				this.State = 0;
				this.Initialize();
			}
			catch(System.IO.IOException at) {
				this.FailWrapped(at);
			}
			finally{
				if (this.State != 1) {
					this.State = 0;
				}
			}
		}
		
		/// <summary>
		/// Creates the archive. The target is the caller's OutputStream, or else a new file at
		/// ArchivePath, or nothing when the path is empty. The target is wrapped in a gzip or bzip2
		/// writer as configured, each entry with its SkipFlags set is written, and extraData.Count
		/// zero bytes end the archive.
		/// </summary>
		public override void Validate() {
			if (this.IsWindowsPlatform()) {
				this.FailWithCode(125, "Component is busy.");
			}
			Object ac = null;
			{
				try {
					if (!this.RunOperation()) {
						return;
					}
					this.State = 2;
					StreamAdapter ad;
					if (this.OutputStream != null) {
						ad = this.OutputStream;
					}
					else {
						if ("".Equals(this.ArchivePath)) {
							ad = null;
						}
						else {
							ad = new FileOutputStream(this.ArchivePath);
						}
					}
					if (this.IsOpen2) {
						// The gzip writer stores the inner tar name from GetTempArchiveName and
						// gets GetTimeout2 as its parameter; RetryCount5, the value set under
						// BlockSize, goes to the bzip2 writer.
						GzipWriter gz = new GzipWriter(ad, this.Encoding, this.IsStreaming ? this : null);
						gz.SetFileName(this.GetTempArchiveName(this.ArchivePath));
						gz.SetParameter(this.GetTimeout2());
						ac = new CodecStreamAdapter(gz);
					}
					else if (this.useBzip2) {
						ac = new ContentBox(ad, this.RetryCount5, this.IsStreaming ? this : null);
					}
					else {
						ac = ad;
					}
					for (int ae = 0; ae < base.Entries.GetCount(); ae++) {
						if (base.SkipFlags[ae] && !this.IsAborted) {
							this.WriteEntry(ae, (StreamAdapter)ac);
						}
					}
					if (this.extraData.Count > 0) {
						byte[] ag = new byte[this.extraData.Count];
						for (int ah = 0; ah < this.extraData.Count; ah++) {
							ag[ah] = (byte)0;
						}
						if (ac as StreamAdapter != null) {
							(ac as StreamAdapter).WriteRange(ag, 0, this.extraData.Count);
						}
						if (!this.IsOpen2 && !this.useBzip2 && this.IsStreaming) {
							this.WriteBuffer(ag, this.extraData.Count, this.GetArchivePath(), this.CurrentBytes);
						}
					}
					// A caller-supplied OutputStream is closed only when CloseStreamAfterCompress
					// is set or a compressor wraps it. A compressor is closed first, so it can
					// write its final bytes before the target underneath is closed.
					if (ac as StreamAdapter != null && (this.IsOpen2 || this.useBzip2 || this.OutputStream == null || this.CloseStreamAfterCompress)) {
						(ac as StreamAdapter).Close();
						if (ac != ad && ad != null) {
							ad.Close();
						}
					}
				}
				catch(Exception aj) {
					try {
						if (ac as StreamAdapter != null && (this.IsOpen2 || this.useBzip2 || this.OutputStream == null || this.CloseStreamAfterCompress)) {
							(ac as StreamAdapter).Close();
						}
					} catch(Exception al) {
					}
					this.FailWrapped(aj);
				}
				finally{
					this.State = 0;
				}
				// An aborted run deletes the partly written archive file and resets the component.
				if (this.IsAborted) {
					try {
						new FileNode(this.ArchivePath).TryRemove();
					}
					catch(Exception am) {
					}
					this.Reset();
				}
			}
		}
		
		/// <summary>
		/// Forwards progress to the Progress sink and yields. An OpmlException raised while
		/// yielding is kept in pendingException rather than thrown into the decompressor that
		/// called back.
		/// </summary>
		public void ReportWriteProgress(long ac, int ad) {
			if (this.Progress != null) {
				this.Progress.OnDataWritten(null, "", ac, ad);
			}
			try {
				this.WaitForMilliseconds(0);
			}
			catch(OpmlException ae) {
				this.pendingException = ae;
			}
		}
		
		public void ReportReadProgress(long ac, int ad) {
			if (this.Progress != null) {
				this.Progress.OnDataWritten(null, "", ac, ad);
			}
			try {
				this.WaitForMilliseconds(0);
			}
			catch(OpmlException ae) {
				this.pendingException = ae;
			}
		}
		
		/// <summary>
		/// Creates a temp file in the configured temp path, or the default location when none is
		/// set, and records it so that ReleaseResources deletes it.
		/// </summary>
		private FileNode NewTempFile(string ac, string ad) {
			FileNode ae = null;
			if (PemEncodingHelper.IsNullOrZeroLength(this.GetTempPath())) {
				ae = FileNode.CreateFromArgs(ac, ad);
			}
			else {
				FileNode ag = new FileNode(this.GetTempPath());
				ae = FileNode.JoinWithSeparator(ac, ad, ag);
			}
			this.extraData.Items.Add(ae);
			return ae;
		}
		
		protected internal override void AddNewEntry() {
			base.Entries.Add(new StringLengthHelper());
		}
		
		/// <summary>
		/// Decodes a gzip or bzip2 source, either the input stream or the archive file, into a new
		/// temp file whose path goes into tempFilePath for ReadArchive to open. The decoders call
		/// back through the forwarders; the gzipWriter and bzipWriter fields are set only while
		/// decoding runs, so that Abort can reach them.
		/// </summary>
		private void DecompressToTemp() {
			FileNode ac = this.NewTempFile("tmp", ".tmp");
			this.tempFilePath = ac.GetPath();
			this.pendingException = null;
			StreamAdapter ad = this.InputSource2;
			if (ad == null) {
				ad = new FileStreamReader(this.ArchivePath);
			}
			if (this.IsOpen2) {
				SecondaryForwarder ae = new SecondaryForwarder(this);
				this.gzipWriter = new ArchiveProcessor(ae, this);
				this.gzipWriter.SetInputStream(ad);
				this.gzipWriter.PrepareSource();
				this.gzipWriter.ToCharSequence(this.tempFilePath);
				this.gzipWriter.ExtractEntry();
				this.gzipWriter.SetArchivePath("");
				this.gzipWriter = null;
			}
			else if (this.useBzip2) {
				PrimaryForwarder ag = new PrimaryForwarder(this);
				this.bzipWriter = new ArchiveCompressor(ag, this);
				this.bzipWriter.SetOutputStream(ad);
				this.bzipWriter.ValidateAndOpen();
				this.bzipWriter.SetArchiveName(this.tempFilePath);
				this.bzipWriter.GetArchivePath();
				this.bzipWriter.SetArchivePath("");
				this.bzipWriter = null;
			}
			// An exception captured by the progress callbacks during decoding is rethrown here,
			// once the decoder has returned.
			if (this.pendingException != null) {
				throw this.pendingException;
			}
		}
		
		/// <summary>
		/// Loads the archive from an in-memory byte array and clears ArchivePath, so later
		/// operations use the input source instead of a file.
		/// </summary>
		public void SetArchiveBytes(byte[] ac) {
			if (this.IsWindowsPlatform()) {
				this.FailWithCode(125, "Component is busy.");
			}
			{
				try {
					this.GetRecordFile();
					this.AreEventsSynchronized();
					this.SetInput(ac);
					this.ArchivePath = "";
				}
				catch(System.IO.IOException ad) {
					this.FailWrapped(ad);
				}
			}
		}
		
		public void LoadFromBytes(byte[] ac) { this.SetArchiveBytes(ac); }

		public override void Abort() {
			base.Abort();
			if (this.gzipWriter != null) {
				this.gzipWriter.Abort();
			}
			if (this.bzipWriter != null) {
				this.bzipWriter.Abort();
			}
		}
		
		/// <summary>
		/// Opens the right source, walks the headers from offset 0 until an empty name or the end
		/// of the stream, and then rebuilds base.Entries from headerList. Link targets go into
		/// link-target and long-name fields, and the mode is reset to 0.
		/// </summary>
		private void ReadArchive() {
			long ac = 0;
			string ad = null;
			if (this.IsOpen2 || this.useBzip2) {
				this.DecompressToTemp();
				if (this.IsAborted) {
					return;
				}
				this.tarStream = new ArchiveStream(this.tempFilePath, "r");
			}
			else if (this.InputSource2 != null) {
				this.tarStream = new ArchiveStream(this.InputSource2);
			}
			else {
				this.tarStream = new ArchiveStream(this.ArchivePath, "r");
			}
			this.headerList = new EntryList();
			// An empty stream starts at -1, so no header is read and the entry list becomes empty.
			if (this.tarStream.Length == 0) {
				ac = -1;
			}
			while(ac != -1) {
				TarHeader2 ae = null;
				{
					try {
						ae = this.ReadHeader(ac);
					}
					catch(OpmlException ag) {
						this.ReportError(ag.FormatMessage(), ag.GetCode(), this.headerList.GetCount(), "");
					}
				}
				// When no header was read at ac, one more read is tried at the next 512-byte
				// record, provided that record is inside the stream. A single empty or unreadable
				// record is passed over this way, and a second failure ends the walk.
				if (!(ae is TarHeader2 || (ac = this.NextHeaderOffset(ac, 0)) == -1)) {
					try {
						ae = this.ReadHeader(ac);
					}
					catch(OpmlException ah) {
						this.ReportError(ah.FormatMessage(), ah.GetCode(), this.headerList.GetCount(), "");
					}
				}
				if (ae == null) {
					break;
				}
				// A GNU long-name record ('L') is not an entry itself: its name is held and
				// replaces the name of the next real header.
				if (ae.isLink) {
					ad = ae.fileName;
				}
				else {
					if (!PemEncodingHelper.IsNullOrZeroLength(ad)) {
						ae.fileName = ad;
						ad = null;
					}
					this.headerList.Add(ae);
				}
				ac = this.NextHeaderOffset(ac, ae.fileSize);
			}

			base.Entries.Clear();
			for (int ah = 0; ah < this.headerList.GetCount(); ah++) {
				TarHeader2 aj = (TarHeader2)this.headerList.GetItem(ah);
				base.Entries.Add(new StringLengthHelper());
				((StringLengthHelper)base.Entries.GetItem(ah)).SetName(this.GetEntryName(aj.fileName));
				((StringLengthHelper)base.Entries.GetItem(ah)).SetPath(this.ToNativeSeparators(aj.fileName));
				((StringLengthHelper)base.Entries.GetItem(ah)).SetSize(aj.fileSize);
				((StringLengthHelper)base.Entries.GetItem(ah)).SetEffectiveSize(((StringLengthHelper)base.Entries.GetItem(ah)).GetSize());
				((StringLengthHelper)base.Entries.GetItem(ah)).SetMode(0);
				((StringLengthHelper)base.Entries.GetItem(ah)).SetModeBytes(aj.modeBytes);
				((StringLengthHelper)base.Entries.GetItem(ah)).SetLinkTarget(aj.userName);
				((StringLengthHelper)base.Entries.GetItem(ah)).SetLongName(aj.groupName);
			}
		}
		
		/// <summary>
		/// True when the four bytes at ac are 0x80, 0, 0, 0, the lead bytes of the base-256 form
		/// that ToBinaryField writes.
		/// </summary>
		private bool IsBinaryNumber(long ac) {
			this.tarStream.Seek(ac);
			bool ad;
			if (((byte)this.tarStream.ReadByte()) != 128 || ((byte)this.tarStream.ReadByte()) != 0 || ((byte)this.tarStream.ReadByte()) != 0 || ((byte)this.tarStream.ReadByte()) != 0) {
				ad = false;
			}
			else {
				ad = true;
			}
			return ad;
		}
		
		/// <summary>
		/// Reads eight bytes at ac as a big-endian value, the counterpart of the last eight bytes
		/// that ToBinaryField writes.
		/// </summary>
		private long ReadBinaryNumber(long ac) {
			this.tarStream.Seek(ac);
			long ad = 0;
			int ae = 0;
			while (ae < 8) {
				ad <<= 8;
				ad |= this.tarStream.ReadByte();
				ae++;
			}
			return ad;
		}
		
		private string DecodeName(byte[] ac) {
			Object ad;
			if (PemEncodingHelper.IsNullOrZeroLength(this.Encoding)) {
				ad = PemEncodingHelper.DecodeDefault(ac);
			}
			else {
				ad = PemEncodingHelper.DecodeWithCharset(ac, this.Encoding);
			}
			return (String)(ad);
		}
		
		/// <summary>
		/// Parses the header at ac. userId gets the data offset ac+512, and the name is read up to
		/// its null; an empty name marks the end of the archive and returns null. Size and time are
		/// read as octal or base-256, and groupId gets the checksum field.
		/// </summary>
		private TarHeader2 ReadHeader(long ac) {
			this.tarStream.Seek(ac);
			TarHeader2 ad = new TarHeader2();
			ad.userId = ac + 512;
			ad.fileName = this.ReadNullTerminatedString();
			if ("".Equals(ad.fileName)) {
				return null;
			}
			if (this.IsBinaryNumber(ac + 124)) {
				ad.fileSize = this.ReadBinaryNumber(ac + 124 + 4);
			}
			else {
				ad.fileSize = this.ReadOctalField(ac, 124, 12);
			}
			if (this.IsBinaryNumber(ac + 136)) {
				ad.modifiedTime = this.ReadBinaryNumber(ac + 136 + 4);
			}
			else {
				ad.modifiedTime = this.ReadOctalField(ac, 136, 12);
			}
			ad.groupId = this.ReadOctalField(ac, 148, 8);
			this.tarStream.Seek(ac + 156);
			byte ae = (byte)this.tarStream.ReadByte();
			// Type '2' reads the symlink target from 157 into userName, and type '1' reads the
			// hardlink target into groupName. Any other type reads the 8 mode bytes from 100 and
			// sets isDirectory for '5' or isLink for 'L'.
			if (ae == 50){
				ByteBuffer3 ag = new ByteBuffer3();
				while ((ae = (byte)this.tarStream.ReadByte()) > 0) {
					ag.AppendByte(ae);
				}
				ad.userName = this.DecodeName(ag.ToArray());
			}
			else if (ae == 49) {
				ByteBuffer3 ag = new ByteBuffer3();
				while ((ae = (byte)this.tarStream.ReadByte()) > 0) {
					ag.AppendByte(ae);
				}
				ad.groupName = this.DecodeName(ag.ToArray());
			}
			else {
				ad.isDirectory = ae == 53;
				ad.isLink = ae == 76;
				this.tarStream.Seek(ac + 100);
				if (this.tarStream.Read(ad.modeBytes, 0, 8) < 8) {
					throw new OpmlException(103, "Unable to read Tar headers.");
				}
				// For an 'L' record the data block holds the long name. fileSize-1 bytes are read
				// so the trailing null is dropped, and the name is used when at least one byte was
				// read.
				if (ae == 76) {
					this.tarStream.Seek(ad.userId);
					byte[] ah = new byte[(int)ad.fileSize - 1];
					int aj = this.tarStream.ReadBuffer(ah);
					if (aj > 0) {
						ad.fileName = this.DecodeName(ah);
					}
				}
			}
			return ad;
		}
		
		/// <summary>
		/// Checks that the component is not busy and that an input source or an existing archive
		/// file is given. It then sets State to 1, reads the archive and calls IsFlagSet. On an
		/// IOException the entry list is cleared before the error is raised.
		/// </summary>
		public override void Initialize() {
			this.IsAborted = false;
			{
				if (this.IsWindowsPlatform()) {
					this.FailWithCode(125, "Component is busy.");
				}
				if (this.InputSource2 == null && "".Equals(this.ArchivePath)) {
					this.FailWithCode(119, "A valid archive filename must be specified.");
				}
				if (this.InputSource2 == null && !new FileNode(this.ArchivePath).IsAccessible()) {
					this.FailWithCode(119, "Archive does not exist. Please specify a valid archive filename.");
				}
				try {
					if (this.tarStream != null) {
						this.IsFlagSet();
					}
					this.State = 1;
					this.IsAborted = false;
					this.ReadArchive();
					this.IsFlagSet();
				}
				catch(System.IO.IOException ac) {
					base.Entries.Clear();
					this.AreEventsSynchronized();
					this.FailWrapped(ac);
				}
			}
		}
		
		/// <summary>
		/// Handles the tar-specific configuration keys. A flag-only reference returns the current
		/// value as text; otherwise the value is parsed and applied through the matching setter,
		/// and an empty string is returned. Any other key goes to the base class.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader ac) {
			object ad;
			if (ac.MatchesKey("setfilepermissions")) {
				if (ac.IsFlagOnly()) {
					ad = "" + this.GetHeaders();
				}
				else {
					this.SetPermissionsAllowed(ac.ParseBool());
					ad = "";
				}
			}
			else if (ac.MatchesKey("writetoprogressevent")) {
				if (ac.IsFlagOnly()) {
					ad = "" + this.IsMasterThreadEnabled();
				}
				else {
					this.SetStreaming(ac.ParseBool());
					ad = "";
				}
			}
			else if (ac.MatchesKey("extranullbytes")) {
				if (ac.IsFlagOnly()) {
					ad = "" + this.extraData.Count;
				}
				else {
					this.extraData.Count = ac.ParseInt();
					ad = "";
				}
			}
			else if (ac.MatchesKey("UseBzip2Compression")) {
				if (ac.IsFlagOnly()) {
					ad = "" + this.GetQuoteChar();
				}
				else {
					this.SetBzip2(ac.ParseBool());
					ad = "";
				}
			}
			else if (ac.MatchesKey("BlockSize")) {
				if (ac.IsFlagOnly()) {
					ad = "" + this.IsBusy();
				}
				else {
					this.SetTypeOfService(ac.ParseInt());
					ad = "";
				}
			}
			else if (ac.MatchesKey("TempPath")) {
				if (ac.IsFlagOnly()) {
					ad = "" + this.GetTempPath();
				}
				else {
					this.SetTempPath(ac.GetValueAsText());
					ad = "";
				}
			}
			else if (ac.MatchesKey("SymlinkAction")) {
				if (ac.IsFlagOnly()) {
					ad = "" + this.GetSymlinkAction();
				}
				else {
					this.SetSymlinkAction(ac.ParseInt());
					ad = "";
				}
			}
			else if (ac.MatchesKey("CompressionLevel")) {
				if (ac.IsFlagOnly()) {
					ad = "" + this.GetTimeout2();
				}
				else {
					this.SetCompressionLevel(ac.ParseInt());
					ad = "";
				}
			}
			else {
				ad = base.ApplyConfigProperty(ac);
			}
			return (string)ad;
		}
		
		/// <summary>
		/// Extracts entry ac. Directories are created under BasePath, symlinks and hardlinks are
		/// reported as unsupported, and regular files are read through a SegmentStream limited to
		/// fileSize bytes from the entry's data offset. The header time is multiplied by 1000
		/// before it goes to ExtractFile.
		/// </summary>
		protected internal override void ProcessEntry(int ac) {
			TarHeader2 ad = (TarHeader2)this.headerList.PeekItem(ac);
			if (ad.isDirectory) {
				string ae = base.BasePath + ((StringLengthHelper)base.Entries.GetItem(ac)).GetPath();
				FileNode ag = new FileNode(ae);
				ag.EnsureDirectory();
				if (!ag.IsPathValid()) {
					this.FailWithCode(113, "Failed to create necessary directories.");
				}
			}
			else if (ad.userName.Length > 0) {
				// The last argument is true only when the symlink action value is 0; it is passed
				// to ReportErrorChecked.
				this.ReportErrorChecked("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, ac, ad.fileName, this.ProgressCount == 0);
			}
			else if (ad.groupName.Length > 0) {
				this.ReportError("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, ac, ad.fileName);
			}
			else {
				object ah = new SegmentStream(this.tarStream, ad.userId, ad.fileSize);
				this.ExtractFile(((StringLengthHelper)base.Entries.GetItem(ac)).GetPath(), ((StringLengthHelper)base.Entries.GetItem(ac)).GetName(), (StreamAdapter)ah, ad.modifiedTime * 1000, ac);
			}
			if (this.permissionsAllowed) {
				this.ApplyPermissions(ac);
			}
		}
		
		/// <summary>
		/// Drops headerList, so ProcessEntry cannot run until the archive is read again.
		/// </summary>
		protected internal override void ReleaseResources() {
			if (this.tarStream != null) {
				this.IsFlagSet();
			}
			this.headerList = null;
		}
		
		public string GetTempPath() {
			return this.LastPath;
		}
		
		public void SetTempPath(string ac) {
			this.LastPath = ac;
		}
		
		public void SetSymlinkAction(int ac) {
			this.ProgressCount = ac;
		}
		
		public int GetSymlinkAction() {
			return this.ProgressCount;
		}
		
		private void ApplyPermissions(int ac) {
			throw new OpmlException(131, "Tar permissions are not supported in .NET.");
		}
    }
}
#pragma warning restore  0219
#pragma warning restore  0162
#pragma warning restore  0168
