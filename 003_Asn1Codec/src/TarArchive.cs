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
    internal class TarArchive : ArchiveComponentBase, IArchiveCallback, ICountWriter, ICountReader {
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
		internal DataSource tarStream;
		internal EntryList headerList;
		private bool useBzip2;
		private bool permissionsAllowed;
		internal string tempFilePath;
		private long archiveTimestamp;
		internal OpmlException pendingException;
		internal ArchiveProcessor gzipWriter;
		internal ArchiveCompressor bzipWriter;
		private XmlPrettyWriter.ItemList extraData;

		public TarArchive(object ac, object ad) : base(ad) {
			this.extraData = new XmlPrettyWriter.ItemList();
			this.isOpen2 = false;
			this.useBzip2 = false;
			this.bufferCount = 9;
			this.isCompressed = false;
			this.permissionsAllowed = false;
			this.tempFilePath = "";
			this.tempName = "";
			this.hasPassword = false;
			this.archiveTimestamp = 0;
			if (ac is ArchiveListener) {
				((ArchiveBase)this).listener = (ArchiveListener)ac;
			}
			this.extraData.Count = 1024;
			this.extraData.Items = new System.Collections.ArrayList();
			this.isConfigured = true;
			this.pendingException = null;
			this.gzipWriter = null;
			this.bzipWriter = null;
			this.totalSize2 = 0;
		}
		
		public override void ReleaseResources(bool ac) {
			{
				try {
					this.SetArchivePath(""); }
				catch(Exception ad) {
				}
			}
			foreach(object ag in this.extraData.Items) {
				((FileNode)ag).Delete();
			}
			this.extraData.Items.Clear();
		}
		
		public void TryWrite(byte[] ac, int ad, int ae) {
			this.ReportProgress(ac, ae, this.fileName, this.lastOffset);
		}
		
		private string ReadNullTerminatedString() {
			ByteBuffer3 ac = new ByteBuffer3();
			int ad = 0;
			while ((ad = this.tarStream.ReadByte()) > 0) {
				ac.WriteByte((byte)(ad & 255));
			}
			if (ad == -1) {
				throw new System.IO.IOException("Expected null character not found.");
			}
			return this.DecodeName(ac.ToArray());
		}
		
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
			long am = ag;
			return am;
		}
		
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
					ae = ((System.Int64)((ac - ah * 8))).ToString() + ae;
					ac = ah;
				}
				ad = ae;
			}
			return ad;
		}
		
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
		
		private byte[] CreateDefaultField(int ac) {
			byte[] ad = new byte[ac];
			for (int ae = 0; ae < ad.Length; ae++) {
				ad[ae] = (byte)32;
			}
			ad[ad.Length - 3] = (byte)48;
			ad[ad.Length - 1] = (byte)0;
			byte[] ag = ad;
			return ag;
		}
		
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
		
		internal long ComputeChecksum(byte[] ac) {
			long ad = 0;
			int ae = 0;
			while (ae < ac.Length) {
				ad += ac[ae];
				ae++;
			}
			long ag = ad + 256;
			return ag;
		}
		
		private byte[] ToBinaryField(long ac) {
			byte[] ad = new byte[12];
			ad[0] = (byte)128;
			ad[1] = ad[2] = ad[3] = (byte)0;
			for (int ae = 0; ae < 8; ae++) {
				ad[11 - ae] = (byte)(ac & 255);
				ac >>= 8;
			}
			byte[] ag = ad;
			return ag;
		}
		
		private byte[] EncodeName(string ac) {
			if (PemEncodingHelper.IsNullOrShort(this.Encoding)) {
				return PemEncodingHelper.EncodeDefault(ac);
			}
			else {
				return PemEncodingHelper.EncodeWithCharset(ac, this.Encoding);
			}
		}
		
		private byte[] BuildHeader(TarHeader2 ac) {
			byte[] ad = new byte[512];
			for(int ae = 0; ae < 512; ae++) {
				ad[ae] = (byte)0;
			}
			byte[] ag = EncodeName(ac.label);
			if (ag.Length > 99) {
				this.ThrowError(103, "Compressed name of file is too long for tar header.");
			}
			Array.Copy(ag, 0, ad, 0, ag.Length);
			Array.Copy(ac.buffer, 0, ad, 100, 8);
			Array.Copy(CreateDefaultField(8), 0, ad, 108, 8);
			Array.Copy(CreateDefaultField(8), 0, ad, 116, 8);
			if (ac.end >= 8589934592) {
				byte[] ah = this.ToBinaryField(ac.end);
				Array.Copy(ah, 0, ad, 124, 12);
			}
			else {
				Array.Copy(ToOctalField(ac.end, 12), 0, ad, 124, 12);
			}
			long aj = ac.size / 1000;
			if (aj >= 8589934592) {
				byte[] ah = this.ToBinaryField(aj);
				Array.Copy(ah, 0, ad, 136, 12);
			}
			else {
				Array.Copy(ToOctalField(aj, 12), 0, ad, 136, 12);
			}
			if (!"".Equals(ac.prefix)) {
				ad[156] = (byte)50;
				byte[] al = EncodeName(ac.prefix);
				if (al.Length > 99) {
					this.ThrowError(103, "SymLink name of file is too long for tar header.");
				}
				Array.Copy(al, 0, ad, 157, al.Length);
			}
			else if (!"".Equals(ac.suffix)) {
				ad[156] = (byte)49;
				byte[] am = EncodeName(ac.suffix);
				if (am.Length > 99) {
					this.ThrowError(103, "HardLink name of file is too long for tar header.");
				}
				Array.Copy(am, 0, ad, 157, am.Length);
			}
			else if (ac.isLocked) {
				ad[156] = (byte)53;
			}
			long an = this.ComputeChecksum(ad);
			Array.Copy(this.ToChecksumField(an), 0, ad, 148, 8);
			byte[] ao = ad;
			return ao;
		}
		
		public EntryList PrepareEntries() {
			System.Collections.ArrayList ac = base.entries;
			return ac as EntryList;
		}
		
		protected internal override void EndOperation() {
			if (this.isOpen2 || this.useBzip2) {
				this.isCompressed = true;
			}
			else if (this.sourceStream == null) {
				this.tarStream.Flush();
				this.hasPassword = true;
				FileNode ac = new FileNode(this.fileName);
				this.archiveTimestamp = ac.LastModified();
			}
		}
		
		protected internal void IsFlagSet() {
			if (this.hasPassword && !this.isCompressed) {
				this.hasPassword = false;
			}
			else {
				this.tarStream.Flush();
				this.isCompressed = false;
			}
			this.archiveTimestamp = 0;
		}
		
		protected internal override void BeginOperation() {
			this.hasPassword = false;
			if (this.isCompressed) {
			}
			else if (!(this.isOpen2 || this.useBzip2 || this.sourceStream == null)) {
				this.tarStream.Seek(0);
			}
			else {
				FileNode ac = new FileNode((this.isOpen2 || this.useBzip2) ? this.tempFilePath : this.fileName);
				this.tarStream = new DataSource(ac, "r");
				if ((this.State != 1) && (this.archiveTimestamp != ac.LastModified())) {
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
			this.sourceStream = ac;
		}
		
		public void SetTargetStream(StreamAdapter ac) {
			this.targetStream = ac;
		}
		
		private bool HasArchiveChanged() {
			bool ac;
			if (this.isCompressed) {
				ac = false;
			}
			else {
				FileNode ad = new FileNode(this.fileName);
				ac = !(this.archiveTimestamp == ad.LastModified());
			}
			return ac;
		}
		
		public bool IsGzip() {
			bool ac = this.isOpen2;
			return ac;
		}
		
		public void SetGzip(bool ac) {
			if (((ArchiveBase)this).IsBusy()) {
				this.ThrowError(125, "Component is busy.");
			}
			this.isOpen2 = ac;
		}
		
		public bool GetQuoteChar() {
			bool ac = this.useBzip2;
			return ac;
		}
		
		public void SetBzip2(bool ac) {
			if (((ArchiveBase)this).IsBusy()) {
				this.ThrowError(125, "Component is busy.");
			}
			this.useBzip2 = ac;
		}
		
		public int IsBusy() {
			int ac = this.bufferCount;
			return ac;
		}
		
		public void SetTypeOfService(int ac) {
			if (((ArchiveBase)this).IsBusy()) {
				this.ThrowError(125, "Component is busy.");
			}
			this.bufferCount = ac;
		}
		
		public bool GetHeaders() {
			bool ac = this.permissionsAllowed;
			return ac;
		}
		
		public void SetPermissionsAllowed(bool ac) {
			if (ac) {
				throw new OpmlException(131, "Tar permissions not supported in .NET.");
			}
			this.permissionsAllowed = ac;
		}
		
		private void WriteEntry(int ac, StreamAdapter ad) {
			StringLengthHelper ae = (StringLengthHelper)base.entries.GetItem(ac);
			string ag = ae.GetFilePath();
			TarHeader2 ah = new TarHeader2();
			ah.label = ((ArchiveBase)this).GetFileNameOnly(ae.GetEntryName());
			if (!"".Equals(ae.GetSymlinkTarget()) || !"".Equals(ae.GetHardlinkTarget())) {
				ah.end = 0;
				ah.size = ArrayCopier.CurrentTimeMillis();
				ah.prefix = ae.GetSymlinkTarget();
				ah.suffix = ae.GetHardlinkTarget();
				byte[] aj = BuildHeader(ah);
				if (ad != null) {
					ad.Write(aj);
				}
				if (this.Streaming) {
					this.ReportProgress(aj, aj.Length, this.fileName, this.lastOffset);
				}
				return;
			}
			bool[] al = new bool[]{ this.ValidateEntryInput(ag, ac) };
			this.NotifyPassword(ac, al);
			if (!al[0]) {
				return;
			}
			FileNode am = new FileNode(ag);
			object an = ae.GetInputStream();
			object ao = ae.GetPermissions();
			if (ao as byte[] != null) {
				ah.buffer = (byte[])ao;
			}
			if (am.IsDirectory()) {
				ah.end = 0;
				ah.NormalizeDigits();
				ah.isLocked = true;
				ah.size = am.LastModified();
			}
			else if (an as StreamAdapter != null) {
				ah.end = ((StreamAdapter)an).GetLength();
				ah.size = TimeConverter.ToMillis(ae.GetModifiedDate());
			}
			else {
				ah.end = am.Length;
				ah.size = am.LastModified();
			}
			if (ah.size < 0) {
				ah.size = 0;
			}
			ae.SetUncompressedSize(ah.end);
			ae.SetCompressedSize(ah.end);
			if (!(an is StreamAdapter) && !am.Exists()) {
				throw new OpmlException(111, "File not found: " + ag);
			}
			byte[] ap = BuildHeader(ah);
			if (ad != null) {
				ad.Write(ap);
			}
			if (!this.isOpen2 && !this.useBzip2 && this.Streaming) {
				this.ReportProgress(ap, ap.Length, this.fileName, this.lastOffset);
			}
			if (am.IsDirectory()) {
				return;
			}
			byte[] aq = new byte[ArchiveBase.BufferSize];
			int ar = 0;
			int @as = 0;
			if (an as StreamAdapter == null) {
				an = new FileStreamReader(ag);
			}
			while((ar = ((StreamAdapter)an).ReadRange(aq, 0, ArchiveBase.BufferSize)) != -1 && !this.Cancelled) {
				this.lastOffset += ar;
				if (!this.Streaming) {
					this.ReportProgress((byte[])null, 0, this.fileName, this.lastOffset);
				}
				else if (!this.isOpen2 && !this.useBzip2) {
					this.ReportProgress(aq, ar, this.fileName, this.lastOffset);
				}
				if (ad != null) {
					ad.WriteRange(aq, 0, ar);
				}
				@as = 512 - (@as + ar) % 512;
				this.WaitForData(0);
			}
			((StreamAdapter)an).Close();
			if (@as == 512) {
				@as = 0;
			}
			byte[] au = new byte[@as];
			for (int av = 0; av < @as; av++) {
				au[av] = (byte)0;
			}
			if (ad != null) {
				ad.Write(au);
			}
			if (!this.isOpen2 && !this.useBzip2 && this.Streaming) {
				this.ReportProgress(au, @as, this.fileName, this.lastOffset);
			}
			this.NotifyPercentDone(ac);
		}
		
		private string GetTempArchiveName(string ac) {
			object ad;
			if ("".Equals(ac)) {
				ad = "temp.tar";
			}
			else {
				ac = this.GetFileNameFromPath(ac);
				if (ac.EndsWith(".tar.gz")) {
					ad = PemEncodingHelper.SubstringRange(ac, 0, (ac).Length - 3);
				}
				else if (ac.EndsWith(".tgz")) {
					ad = PemEncodingHelper.SubstringRange(ac, 0, (ac).Length - 4) + ".tar";
				}
				else {
					ad = (string)ac + ".temp.tar";
				}
			}
			return (string)ad;
		}
		
		public void RemoveEntry(string ac) {
			if (((ArchiveBase)this).IsBusy()) {
				this.ThrowError(125, "Component is busy.");
			}
			if (this.isOpen2) {
				this.ThrowError(122, ".tar.gz files cannot be deleted from.");
			}
			if (this.useBzip2) {
				this.ThrowError(122, ".bz2 files cannot be deleted from.");
			}
			try {
				this.Cancelled = false;
				this.Initialize();
				this.BeginOperation();
				this.State = 2;
				FileNode ad = FileNode.CreateTempFile("ipwz", "tmp");
				StreamAdapter ae = new FileOutputStream(ad);
				this.tarStream.Seek(0);
				byte[] ag = new byte[1024];
				for (int ah = 0; ah < base.entries.GetCount(); ah++) {
					long aj;
					if (ah == this.headerList.GetCount() - 1) {
						aj = this.tarStream.Length - ((TarHeader2)this.headerList.PeekItem(ah)).start + 512;
					}
					else {
						aj = ((TarHeader2)this.headerList.PeekItem(ah + 1)).start - ((TarHeader2)this.headerList.PeekItem(ah)).start;
					}
					String al = ((StringLengthHelper)base.entries.GetItem(ah)).GetEntryName();
					bool am = this.MatchesPattern(al, ac, false) && !this.MatchesPattern(al, base.extractFolder, false);
					if (!am) {
						this.tarStream.SkipBytes((int)aj);
					}
					else {
						int an = (int)aj;
						while(an > 0 && !this.Cancelled) {
							int ao = an < 1024 ? an : 1024;
							this.tarStream.ReadBlock(ag, 0, ao);
							ae.WriteRange(ag, 0, ao);
							an -= ao;
							this.WaitForData(0);
						}
						if (this.Cancelled) {
							ae.Close();
							ad.Delete();
							this.Cancelled = false;
							this.State = 1;
							return;
						}
					}
				}
				ae.Close();
				this.IsFlagSet();
				new FileNode(this.fileName).Delete();
				ad.RenameTo(new FileNode(this.fileName));
				this.tarStream = new DataSource(this.fileName, "r");
				this.State = 1;
				this.Initialize();
			}
			catch(System.IO.IOException ap) {
				this.ThrowWrapped(ap);
			}
		}
		
		public void AppendFile(string ac, string ad) {
			if (((ArchiveBase)this).IsBusy()) {
				this.ThrowError(125, "Component is busy.");
			}
			if (this.isOpen2) {
				this.ThrowError(121, ".tar.gz files cannot be appended to.");
			}
			if (this.useBzip2) {
				this.ThrowError(121, ".bz2 files cannot be appended to.");
			}
			this.Cancelled = false;
			try {
				this.lastOffset = 0;
				this.totalSize = new FileNode(ac).Length;
				if (!(this.State == 1 && !this.HasArchiveChanged())) {
					this.Initialize();
				}
				this.State = 2;
				this.tarStream = new DataSource(this.fileName, "rw");
				TarHeader2 ae = new TarHeader2();
				ae.label = ad;
				FileNode ag = new FileNode(ac);
				ae.size = ag.LastModified();
				if (ae.size < 0) {
					ae.size = 0;
				}
				if (this.IsArchiveFile(ac)) {
					ae.end = 0;
				}
				else {
					ae.end = ag.Length;
				}
				if (!new FileNode(ac).Exists()) {
					throw new OpmlException(111, "File not found: " + ac);
				}
				byte[] ah;
				long aj;
				ah = BuildHeader(ae);
				aj = this.tarStream.Length;
				while (aj-- >= 0) {
					this.tarStream.Seek(aj);
					if (this.tarStream.ReadNextByte() != (byte)0) {
						break;
					}
				}
				aj = ((aj / 512) + 1) * 512;
				this.tarStream.SetLength(aj);
				this.tarStream.Seek(aj);
				this.tarStream.WriteBytes(ah);
				if (this.Streaming) {
					this.ReportProgress(ah, ah.Length, this.fileName, this.lastOffset);
				}
				if (this.IsArchiveFile(ac)) {
					return;
				}
				StreamAdapter am = new FileStreamReader(ac);
				byte[] an = new byte[ArchiveBase.BufferSize];
				int ao;
				while ((ao = am.ReadRange(an, 0, ArchiveBase.BufferSize)) != -1 && !this.Cancelled) {
					this.lastOffset += ao;
					if (this.Streaming) {
						this.ReportProgress(an, ao, this.fileName, this.lastOffset);
					}
					else {
						this.ReportProgress((byte[])null, 0, this.fileName, this.lastOffset);
					}
					this.tarStream.WriteBlock(an, 0, ao);
					this.WaitForData(0);
				}
				am.Close();
				if (this.Cancelled) {
					this.tarStream.SetLength(aj);
					this.IsFlagSet();
					this.State = 0;
					return;
				}
				int aq = (int)(512 - ag.Length % 512);
				if (aq == 512) {
					aq = 0;
				}
				byte[] @as = new byte[aq + this.extraData.Count];
				for (int ar = 0; ar < (aq + this.extraData.Count); ar++) {
					@as[ar] = (byte)0;
				}
				this.tarStream.WriteBytes(@as);
				if (this.Streaming) {
					this.ReportProgress(@as, aq, this.fileName, this.lastOffset);
				}
				this.IsFlagSet();
				this.State = 0;
				this.Initialize();
			}
			catch(System.IO.IOException at) {
				this.ThrowWrapped(at);
			}
			finally{
				if (this.State != 1) {
					this.State = 0;
				}
			}
		}
		
		public override void Validate() {
			if (((ArchiveBase)this).IsBusy()) {
				this.ThrowError(125, "Component is busy.");
			}
			Object ac = null;
			{
				try {
					if (!this.RunOperation()) {
						return;
					}
					this.State = 2;
					StreamAdapter ad;
					if (this.targetStream != null) {
						ad = this.targetStream;
					}
					else {
						if ("".Equals(this.fileName)) {
							ad = null;
						}
						else {
							ad = new FileOutputStream(this.fileName);
						}
					}
					if (this.isOpen2) {
						ac = new GzipWriter(ad, this.Encoding, this.Streaming ? this : null);
						((GzipWriter)ac).SetFileName(this.GetTempArchiveName(this.fileName));
						((GzipWriter)ac).SetCompressionLevel(this.GetCompressionLevel());
						((GzipWriter)ac).SetCloseBaseStream((this.targetStream != null) ? this.CloseStreamAfterCompress : true);
					}
					else if (this.useBzip2) {
						ac = new Validator(ad, this.bufferCount, this.Streaming ? this : null);
						((Validator)ac).SetCloseBaseStream((this.targetStream != null) ? this.CloseStreamAfterCompress : true);
					}
					else {
						ac = ad;
					}
					for (int ae = 0; ae < base.entries.GetCount(); ae++) {
						if (base.entryProcessed[ae] && !this.Cancelled) {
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
						if (!this.isOpen2 && !this.useBzip2 && this.Streaming) {
							this.ReportProgress(ag, this.extraData.Count, this.GetFileName(), this.lastOffset);
						}
					}
					if (ac as StreamAdapter != null && (this.isOpen2 || this.useBzip2 || this.targetStream == null || this.CloseStreamAfterCompress)) {
						(ac as StreamAdapter).Close();
					}
				}
				catch(Exception aj) {
					try {
						if (ac as StreamAdapter != null && (this.isOpen2 || this.useBzip2 || this.targetStream == null || this.CloseStreamAfterCompress)) {
							(ac as StreamAdapter).Close();
						}
					} catch(Exception al) {
					}
					this.ThrowWrapped(aj);
				}
				finally{
					this.State = 0;
				}
				if (this.Cancelled) {
					try {
						new FileNode(this.fileName).Delete();
					}
					catch(Exception am) {
					}
					this.Reset();
				}
			}
		}
		
		public void OnWriteProgress(long ac, int ad) {
			if (((ArchiveBase)this).listener != null) {
				((ArchiveBase)this).listener.OnChunk(null, "", ac, ad);
			}
			try {
				this.WaitForData(0);
			}
			catch(OpmlException ae) {
				this.pendingException = ae;
			}
		}
		
		public void OnReadProgress(long ac, int ad) {
			if (((ArchiveBase)this).listener != null) {
				((ArchiveBase)this).listener.OnChunk(null, "", ac, ad);
			}
			try {
				this.WaitForData(0);
			}
			catch(OpmlException ae) {
				this.pendingException = ae;
			}
		}
		
		private FileNode NewTempFile(string ac, string ad) {
			FileNode ae = null;
			if (PemEncodingHelper.IsNullOrShort(this.GetTempPath())) {
				ae = FileNode.CreateTempFile(ac, ad);
			}
			else {
				FileNode ag = new FileNode(this.GetTempPath());
				ae = FileNode.CreateTempFile(ac, ad, ag);
			}
			this.extraData.Items.Add(ae);
			return ae;
		}
		
		protected internal override void AddNewEntry() {
			base.entries.Add(new StringLengthHelper());
		}
		
		private void DecompressToTemp() {
			FileNode ac = this.NewTempFile("tmp", ".tmp");
			this.tempFilePath = ac.GetPath();
			this.pendingException = null;
			StreamAdapter ad = this.sourceStream;
			if (ad == null) {
				ad = new FileStreamReader(this.fileName);
			}
			if (this.isOpen2) {
				SecondaryForwarder ae = new SecondaryForwarder(this);
				this.gzipWriter = new ArchiveProcessor(ae, this);
				this.gzipWriter.SetInputStream(ad);
				this.gzipWriter.PrepareEntry();
				this.gzipWriter.SetFileName2(this.tempFilePath);
				this.gzipWriter.ExtractEntry();
				this.gzipWriter.SetFileName("");
				this.gzipWriter = null;
			}
			else if (this.useBzip2) {
				SecondaryForwarder ag = new SecondaryForwarder(this);
				this.bzipWriter = new ArchiveCompressor(ag, this);
				this.bzipWriter.SetArchiveStream(ad);
				this.bzipWriter.ReadOutputBytes();
				this.bzipWriter.SetEntryName(this.tempFilePath);
				this.bzipWriter.PrepareArchive();
				this.bzipWriter.SetFileName("");
				this.bzipWriter = null;
			}
			if (this.pendingException != null) {
				throw this.pendingException;
			}
		}
		
		public void SetArchiveBytes(byte[] ac) {
			if (((ArchiveBase)this).IsBusy()) {
				this.ThrowError(125, "Component is busy.");
			}
			{
				try {
					this.GetRecordFile();
					((ArchiveBase)this).GetCompressionId();
					this.SetArchiveData(ac);
					this.fileName = "";
				}
				catch(System.IO.IOException ad) {
					this.ThrowWrapped(ad);
				}
			}
		}
		
		public override void Abort() {
			base.Abort();
			if (this.gzipWriter != null) {
				this.gzipWriter.Cancel();
			}
			if (this.bzipWriter != null) {
				this.bzipWriter.Cancel();
			}
		}
		
		private void ReadArchive() {
			long ac = 0;
			string ad = null;
			if (this.isOpen2 || this.useBzip2) {
				this.DecompressToTemp();
				if (this.Cancelled) {
					return;
				}
				this.tarStream = new DataSource(this.tempFilePath, "r");
			}
			else if (this.sourceStream != null) {
				this.tarStream = new DataSource(this.sourceStream);
			}
			else {
				this.tarStream = new DataSource(this.fileName, "r");
			}
			this.headerList = new EntryList();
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
						this.ConfirmAction(ag.FormatMessage(), ag.GetCode(), this.headerList.GetCount(), "");
					}
				}
				if (!(ae is TarHeader2 || (ac = this.NextHeaderOffset(ac, 0)) == -1)) {
					try {
						ae = this.ReadHeader(ac);
					}
					catch(OpmlException ah) {
						this.ConfirmAction(ah.FormatMessage(), ah.GetCode(), this.headerList.GetCount(), "");
					}
				}
				if (ae == null) {
					break;
				}
				if (ae.isReady) {
					ad = ae.label;
				}
				else {
					if (!PemEncodingHelper.IsNullOrShort(ad)) {
						ae.label = ad;
						ad = null;
					}
					this.headerList.Add(ae);
				}
				ac = this.NextHeaderOffset(ac, ae.end);
			}

			base.entries.Clear();
			for (int ah = 0; ah < this.headerList.GetCount(); ah++) {
				TarHeader2 aj = (TarHeader2)this.headerList.GetItem(ah);
				base.entries.Add(new StringLengthHelper());
				((StringLengthHelper)base.entries.GetItem(ah)).SetModifiedDate(TimeConverter.FromMillis(aj.size * 1000));
				((StringLengthHelper)base.entries.GetItem(ah)).SetEntryName(((ArchiveBase)this).GetFileNameOnly(aj.label));
				((StringLengthHelper)base.entries.GetItem(ah)).SetRelativePath(this.GetRelativePath(aj.label));
				((StringLengthHelper)base.entries.GetItem(ah)).SetUncompressedSize(aj.end);
				((StringLengthHelper)base.entries.GetItem(ah)).SetCompressedSize(((StringLengthHelper)base.entries.GetItem(ah)).GetUncompressedSize());
				((StringLengthHelper)base.entries.GetItem(ah)).SetCompressionMethod(0);
				((StringLengthHelper)base.entries.GetItem(ah)).SetPermissions(aj.buffer);
				((StringLengthHelper)base.entries.GetItem(ah)).SetSymlinkTarget(aj.prefix);
				((StringLengthHelper)base.entries.GetItem(ah)).SetHardlinkTarget(aj.suffix);
			}
		}
		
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
		
		private long ReadBinaryNumber(long ac) {
			this.tarStream.Seek(ac);
			long ad = 0;
			int ae = 0;
			while (ae < 8) {
				ad <<= 8;
				ad |= this.tarStream.ReadByte();
				ae++;
			}
			long ag = ad;
			return ag;
		}
		
		private string DecodeName(byte[] ac) {
			Object ad;
			if (PemEncodingHelper.IsNullOrShort(this.Encoding)) {
				ad = PemEncodingHelper.DecodeDefaultText(ac);
			}
			else {
				ad = PemEncodingHelper.DecodeWithCharset(ac, this.Encoding);
			}
			return (String)(ad);
		}
		
		private TarHeader2 ReadHeader(long ac) {
			this.tarStream.Seek(ac);
			TarHeader2 ad = new TarHeader2();
			ad.start = ac + 512;
			ad.label = this.ReadNullTerminatedString();
			if ("".Equals(ad.label)) {
				return null;
			}
			if (this.IsBinaryNumber(ac + 124)) {
				ad.end = this.ReadBinaryNumber(ac + 124 + 4);
			}
			else {
				ad.end = this.ReadOctalField(ac, 124, 12);
			}
			if (this.IsBinaryNumber(ac + 136)) {
				ad.size = this.ReadBinaryNumber(ac + 136 + 4);
			}
			else {
				ad.size = this.ReadOctalField(ac, 136, 12);
			}
			ad.limit = this.ReadOctalField(ac, 148, 8);
			this.tarStream.Seek(ac + 156);
			byte ae = (byte)this.tarStream.ReadNextByte();
			if (ae == 50){
				ByteBuffer3 ag = new ByteBuffer3();
				while ((ae = (byte)this.tarStream.ReadNextByte()) > 0) {
					ag.Write((int)ae);
				}
				ad.prefix = this.DecodeName(ag.ToArray());
			}
			else if (ae == 49) {
				ByteBuffer3 ag = new ByteBuffer3();
				while ((ae = (byte)this.tarStream.ReadNextByte()) > 0) {
					ag.Write((int)ae);
				}
				ad.suffix = this.DecodeName(ag.ToArray());
			}
			else {
				ad.isLocked = ae == 53;
				ad.isReady = ae == 76;
				this.tarStream.Seek(ac + 100);
				if (this.tarStream.ReadBlock(ad.buffer, 0, 8) < 8) {
					throw new OpmlException(103, "Unable to read Tar headers.");
				}
				if (ae == 76) {
					this.tarStream.Seek(ad.start);
					byte[] ah = new byte[(int)ad.end - 1];
					int aj = this.tarStream.ReadBuffer(ah);
					if (aj > 0) {
						ad.label = this.DecodeName(ah);
					}
				}
			}
			TarHeader2 al = ad;
			return al;
		}
		
		public override void Initialize() {
			this.Cancelled = false;
			{
				if (((ArchiveBase)this).IsBusy()) {
					this.ThrowError(125, "Component is busy.");
				}
				if (this.sourceStream == null && "".Equals(this.fileName)) {
					this.ThrowError(119, "A valid archive filename must be specified.");
				}
				if (this.sourceStream == null && !new FileNode(this.fileName).Exists()) {
					this.ThrowError(119, "Archive does not exist. Please specify a valid archive filename.");
				}
				try {
					if (this.tarStream != null) {
						this.IsFlagSet();
					}
					this.State = 1;
					this.Cancelled = false;
					this.ReadArchive();
					this.IsFlagSet();
				}
				catch(System.IO.IOException ac) {
					base.entries.Clear();
					((ArchiveBase)this).GetCompressionId();
					this.ThrowWrapped(ac);
				}
			}
		}
		
		protected internal override string ApplyConfigProperty(IConfigReader ac) {
			object ad;
			if (ac.NameEquals("setfilepermissions")) {
				if (ac.IsQuery()) {
					ad = "" + this.GetHeaders();
				}
				else {
					this.SetPermissionsAllowed(ac.BoolValue());
					ad = "";
				}
			}
			else if (ac.NameEquals("writetoprogressevent")) {
				if (ac.IsQuery()) {
					ad = "" + base.IsFlagSet();
				}
				else {
					this.SetStreaming(ac.BoolValue());
					ad = "";
				}
			}
			else if (ac.NameEquals("extranullbytes")) {
				if (ac.IsQuery()) {
					ad = "" + this.extraData.Count;
				}
				else {
					this.extraData.Count = ac.IntValue();
					ad = "";
				}
			}
			else if (ac.NameEquals("UseBzip2Compression")) {
				if (ac.IsQuery()) {
					ad = "" + this.GetQuoteChar();
				}
				else {
					this.SetBzip2(ac.BoolValue());
					ad = "";
				}
			}
			else if (ac.NameEquals("BlockSize")) {
				if (ac.IsQuery()) {
					ad = "" + this.IsBusy();
				}
				else {
					this.SetTypeOfService(ac.IntValue());
					ad = "";
				}
			}
			else if (ac.NameEquals("TempPath")) {
				if (ac.IsQuery()) {
					ad = "" + this.GetTempPath();
				}
				else {
					this.SetTempPath(ac.StringValue());
					ad = "";
				}
			}
			else if (ac.NameEquals("SymlinkAction")) {
				if (ac.IsQuery()) {
					ad = "" + this.GetSymlinkAction();
				}
				else {
					this.SetSymlinkAction(ac.IntValue());
					ad = "";
				}
			}
			else if (ac.NameEquals("CompressionLevel")) {
				if (ac.IsQuery()) {
					ad = "" + this.GetCompressionLevel();
				}
				else {
					((ArchiveBase)this).SetCompressionLevel(ac.IntValue());
					ad = "";
				}
			}
			else {
				ad = base.ApplyConfigProperty(ac);
			}
			return (string)ad;
		}
		
		protected internal override void ProcessEntry(int ac) {
			TarHeader2 ad = (TarHeader2)this.headerList.PeekItem(ac);
			if (ad.isLocked) {
				string ae = base.baseDirectory + ((StringLengthHelper)base.entries.GetItem(ac)).GetFilePath();
				FileNode ag = new FileNode(ae);
				ag.MakeDirectories();
				if (!ag.IsDirectory()) {
					this.ThrowError(113, "Failed to create necessary directories.");
				}
			}
			else if (ad.prefix.Length > 0) {
				this.ConfirmActionWithDefault("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, ac, ad.label, this.totalSize2 == 0);
			}
			else if (ad.suffix.Length > 0) {
				this.ConfirmAction("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, ac, ad.label);
			}
			else {
				object ah = new SegmentStream(this.tarStream, ad.start, ad.end);
				this.ExtractFile(((StringLengthHelper)base.entries.GetItem(ac)).GetFilePath(), ((StringLengthHelper)base.entries.GetItem(ac)).GetEntryName(), (StreamAdapter)ah, ad.size * 1000, ac);
			}
			if (this.permissionsAllowed) {
				this.ApplyPermissions(ac);
			}
		}
		
		protected internal override void ReleaseResources() {
			if (this.tarStream != null) {
				this.IsFlagSet();
			}
			this.headerList = null;
		}
		
		public string GetTempPath() {
			String ac = this.tempName;
			return (string)(ac);
		}
		
		public void SetTempPath(string ac) {
			this.tempName = ac;
		}
		
		public void SetSymlinkAction(int ac) {
			this.totalSize2 = ac;
		}
		
		public int GetSymlinkAction() {
			int ac = this.totalSize2;
			return ac;
		}
		
		private void ApplyPermissions(int ac) {
			throw new OpmlException(131, "Tar permissions are not supported in .NET.");
		}
    }
}
#pragma warning restore  0219
#pragma warning restore  0162
#pragma warning restore  0168
