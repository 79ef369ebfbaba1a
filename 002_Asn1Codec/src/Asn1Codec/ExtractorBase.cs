using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using MelmeTro.help.odata;

namespace Asn1Codec
{
	internal abstract class ExtractorBase : ArchiveWorkerBase
	{
		protected internal bool OverwriteExisting;
		internal byte[] CopyBuffer;
		internal bool IsPending;
		internal int BufferSize3;
		internal long ElapsedTicks;
		internal int RetryCount4;
		internal bool IsCompleted;
		protected internal string DestinationFolder = "";
		protected internal ObjectStack2 Items = new ObjectStack2();
		protected internal bool[] ItemSelected = new bool[0];
		protected internal string ExtractionPath = "";
		protected internal int OverwriteMode = 0;
		private bool extractFilesOnly = false;

		protected internal abstract void ProcessEntry(int p);

		public abstract void Cancel();

		public abstract void Initialize();

		protected internal abstract void OnStarting();

		protected internal abstract void OnFinished();

		static ExtractorBase()
		{
			ExtractorBase.BlockSize = 256;
		}

		public ExtractorBase(object p) : base(p)
		{
			this.OverwriteAllowed = true;
			this.OverwriteExisting = true;
		}

		public override void SetArchivePath(string p)
		{
			bool flag = base.GetSynchronizeEvents();
			if (flag)
			{
				this.ThrowError(0x7d, "Component is busy.");
			}
			try
			{
				this.ResetEntries();
				base.ResetState();
				base.SetArchivePath(p);
			}
			catch (IOException ex)
			{
				this.ThrowWrapped(ex);
			}
		}

		/// <summary>
		/// Offsets and sizes set to -1 mark the cached values as unknown, so they are recomputed on
		/// the next run.
		/// </summary>
		protected internal void ResetEntries()
		{
			int i = 0;
			while (i < this.Items.GetCount())
			{
				((TarEntryHeader)this.Items.GetAt(i)).SetDataOffset(-1L);
				((TarEntryHeader)this.Items.GetAt(i)).SetCachedSize(-1L);
				i++;
			}
		}

		public void SetEntryFileName(int p, string ac)
		{
			// State 3 is the in-progress state set by ProcessEntries.
			bool flag = this.ComponentState == 3;
			if (flag)
			{
				this.ThrowError(0x7d, "Component is busy.");
			}
			try
			{
				flag = this.ComponentState == 2;
				if (!flag)
				{
					base.ResetState();
					this.ResetEntries();
				}
				flag = p >= 0 && p < this.Items.GetCount();
				if (!flag)
				{
					this.ThrowError(0x75, "Index out of range.");
				}
				((TarEntryHeader)this.Items.GetAt(p)).SetEntryName(this.NormalizeRelativePath(ac));
			}
			catch (IOException ex)
			{
				this.ThrowWrapped(ex);
			}
		}

		public void SetExtractionPath(string p)
		{
			bool flag = base.GetSynchronizeEvents();
			if (flag)
			{
				this.ThrowError(0x7d, "Component is busy.");
			}
			this.ExtractionPath = p;
		}

		public string GetThreadUICulture()
		{
			return this.ExtractionPath;
		}

		private void SetOverwriteMode(int p)
		{
			bool flag = base.GetSynchronizeEvents();
			if (flag)
			{
				this.ThrowError(0x7d, "Component is busy.");
			}
			this.OverwriteMode = p;
		}

		/// <summary>
		/// The value is first handed to ChecksumHelper.o. If that call throws, it is read as
		/// letters instead: H sets 2, S sets 4, A sets 0x20 and R sets 1. For example "HR" gives 3.
		/// Letters are matched after NormalizeName and in any order, and unknown letters are
		/// ignored.
		/// </summary>
		private void ParseExcludedAttributes(string p)
		{
			try
			{
				int i = ChecksumHelper.o(p);
				this.SetOverwriteMode(i);
				return;
			}
			catch (Exception)
			{
			}
			int i2 = 0;
			p = MelmeTro.unauth_rst.NormalizeName<string>(p, 389, 467);
			bool flag = ResponseState.FindCharIndex<string>(p, 'H', '\u00d8', '\u00e4') != -1;
			if (flag)
			{
				i2 |= 2;
			}
			flag = ResponseState.FindCharIndex<string>(p, 'S', '\u0182', '\u01be') != -1;
			if (flag)
			{
				i2 |= 4;
			}
			flag = ResponseState.FindCharIndex<string>(p, 'A', '\u02dd', '\u02e1') != -1;
			if (flag)
			{
				i2 |= 0x20;
			}
			flag = ResponseState.FindCharIndex<string>(p, 'R', '\u00b4', '\u0088') != -1;
			if (flag)
			{
				i2 |= 1;
			}
			this.SetOverwriteMode(i2);
		}

		/// <summary>
		/// Rebuilds the letter form from OverwriteMode in the order H, S, A, R. A value of 0x23
		/// therefore reads back as "HAR".
		/// </summary>
		public string GetUseMasterThread()
		{
			string str = "";
			bool flag = (this.OverwriteMode & 2) == 2;
			if (flag)
			{
				str = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(str, "H", 592, '\u0269');
			}
			flag = (this.OverwriteMode & 4) == 4;
			if (flag)
			{
				str = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(str, "S", 614, '\u025f');
			}
			flag = (this.OverwriteMode & 0x20) == 0x20;
			if (flag)
			{
				str = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(str, "A", 158, '\u00a7');
			}
			flag = (this.OverwriteMode & 1) == 1;
			if (flag)
			{
				str = str + "R";
			}
			return (string)str;
		}

		public bool ResetState()
		{
			return this.extractFilesOnly;
		}

		public void SetRecursive(bool p)
		{
			this.extractFilesOnly = p;
		}

		public void SetEnabled(bool p)
		{
			this.OverwriteAllowed = p;
		}

		public bool GetSynchronizeEvents()
		{
			return this.OverwriteAllowed;
		}

		public void SetOverwriteEnabled(bool p)
		{
			bool flag = base.GetSynchronizeEvents();
			if (flag)
			{
				this.ThrowError(0x7d, "Component is busy.");
			}
			this.OverwriteExisting = p;
		}

		public bool IsOverwriteEnabled()
		{
			return this.OverwriteExisting;
		}

		/// <summary>
		/// The destination keeps separators as normalized and always gets a trailing separator
		/// unless it is empty. "out" becomes "out" followed by the separator, while "" stays empty
		/// so that paths resolve relative to the current directory.
		/// </summary>
		public virtual void SetDestinationFolder(string p)
		{
			this.DestinationFolder = base.NormalizeSeparators(p);
			bool flag = MelmeTro.unauth_rst.StringsEqual<string, string>(p, "", 0x21, 0x5c) || this.EndsWithSeparator(p);
			if (!flag)
			{
				this.DestinationFolder += ArchiveWorkerBase.AltSeparatorChar;
			}
		}

		public string GetThread()
		{
			string result = this.DestinationFolder;
			return (string)result;
		}

		protected internal override string ApplyOption(ConnectionOptions7 p)
		{
			bool flag = p.M("excludedattributes");
			string result;
			if (flag)
			{
				flag = p.a();
				if (flag)
				{
					result = "" + this.GetUseMasterThread();
				}
				else
				{
					this.ParseExcludedAttributes(p.w());
					result = "";
				}
			}
			else
			{
				flag = p.M("GuiAvailable");
				if (flag)
				{
					flag = p.a();
					if (flag)
					{
						result = "" + this.IsGuiAvailable();
					}
					else
					{
						this.SetGuiAvailable(p.U());
						result = "";
					}
				}
				else
				{
					flag = p.M("ExtractFilesOnly");
					if (flag)
					{
						flag = p.a();
						if (flag)
						{
							result = "" + this.ResetState();
						}
						else
						{
							this.SetRecursive(p.U());
							result = "";
						}
					}
					else
					{
						result = base.ApplyOption(p);
					}
				}
			}
			return (string)result;
		}

		protected internal bool WriteFile(string p, string ac, OutputStream ad, long af, int aj)
		{
			bool flag = MelmeTro.unauth_rst.StringsEqual<string, string>(p, "", 0x28b, 0x2f6) || !this.WriteToFile;
			bool result;
			if (!flag)
			{
				// The entry name is joined to the destination before the containment check. Names
				// holding ".." therefore resolve against the real target folder and are refused if
				// they climb out of it.
				p = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(this.DestinationFolder, p, 0x140, '\u0179');
				flag = this.IsInsideDestination(p);
				if (!flag)
				{
					throw new MimeCodecException(0x70, "Can't write file " + p + ": the path is outside the destination folder.");
				}
				// Parent directories are created before the existence test. An entry deep in the
				// tree can then be written even when its folders were never archived as separate
				// entries.
				this.CreateParentDirectories(p);
				flag = this.FileExists(p);
				if (flag)
				{
					// When a directory already sits at this path, only an entry whose name ends in
					// "/" (a directory entry) may reuse it. A file entry of the same name is an
					// error rather than an overwrite.
					flag = AuthenticatedAesStream.CheckSuffix<string, string>(ac, "/", 0x192, 0x1ad);
					if (!flag)
					{
						throw new MimeCodecException(0x70, "Can't write file " + p + ": a directory of that name already exists.");
					}
					// For an existing directory, only the timestamp is applied and nothing is
					// extracted, and the method reports success.
					flag = this.PreserveModifiedTime;
					if (flag)
					{
						new FileItem(p).SetLastWriteTicks(af);
					}
					result = true;
					return result;
				}
			}
			bool flag2;
			try
			{
				// Any IOException is rewrapped through ThrowWrapped, so callers see the
				// component's own error type.
				flag2 = this.ExtractEntry(p, ac, ad, af, aj, false);
			}
			catch (IOException ex)
			{
				this.ThrowWrapped(ex);
				result = false;
				return result;
			}
			result = flag2;
			return result;
		}

		/// <summary>
		/// Returns true only when the fully resolved path lies under the destination folder. An
		/// empty destination is treated as the current directory. Any exception from path
		/// resolution counts as outside, so malformed names are refused rather than written.
		/// </summary>
		private bool IsInsideDestination(string p)
		{
			try
			{
				string root = Path.GetFullPath(this.DestinationFolder.Length == 0 ? "." : this.DestinationFolder);
				// The root is forced to end in exactly one separator before the prefix test.
				// Otherwise a destination "C:\out" would also accept "C:\out2\x". The comparison
				// ignores case.
				root = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
				string full = Path.GetFullPath(p);
				return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Returns true when entry p should be left out. That is the case for an empty path, for
		/// attribute bits that overlap OverwriteMode, or for the archive file itself. Otherwise the
		/// entry is left out when it matches ExtractionPath.
		/// </summary>
		protected internal bool ShouldExtract(int p)
		{
			bool flag = MelmeTro.unauth_rst.StringsEqual<string, string>(((TarEntryHeader)this.Items.GetAt(p)).GetFullPath(), "", 0x16c, 0x111);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				flag = (this.OverwriteMode & ((TarEntryHeader)this.Items.GetAt(p)).GetFrameworkName()) != 0;
				if (flag)
				{
					result = true;
				}
				else
				{
					flag = MelmeTro.unauth_rst.StringsEqual<string, string>(this.ArchivePath, "", 0x370, 0x30d);
					if (!flag)
					{
						string obj = new FileItem(((TarEntryHeader)this.Items.GetAt(p)).GetFullPath()).GetPath();
						string value = new FileItem(this.ArchivePath).GetPath();
						flag = MelmeTro.unauth_rst.StringsEqual<string, string>(obj, value, 0x3f1, 0x38c);
						if (flag)
						{
							result = true;
							return result;
						}
					}
					result = this.ShouldOverwrite(((TarEntryHeader)this.Items.GetAt(p)).GetFullPath(), this.ExtractionPath, true);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns true when the entry should be skipped. A stream-backed entry must have an entry
		/// name. A file is opened once to prove it can be read. A failure there is reported and the
		/// entry skipped rather than aborting the run.
		/// </summary>
		protected internal bool ValidateEntryInput(string p, int ac)
		{
			bool flag = ((TarEntryHeader)this.Items.GetAt(ac)).GetOrCreateContentSource() == null;
			bool result;
			if (!flag)
			{
				flag = ValueHelper.MeasureStringLength<string>(((TarEntryHeader)this.Items.GetAt(ac)).GetEntryName(), 0x357, 0x342) == 0;
				if (flag)
				{
					throw new MimeCodecException(0x7c, "Must specify a compressed name when using the InputStream functionality.");
				}
				result = false;
			}
			else
			{
				flag = MelmeTro.unauth_rst.StringsEqual<string, string>(p, "", 0x38, 0x45);
				if (flag)
				{
					result = true;
				}
				else
				{
					bool flag2 = new FileItem(p).IsDirectory();
					if (flag2)
					{
						result = false;
					}
					else
					{
						try
						{
							LockHandle ch = new LockHandle(p);
							ch.y();
						}
						catch (IOException)
						{
							this.ReportError("Could not open file for read.", 0x6f, ac, p);
							result = true;
							return result;
						}
						result = false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Refreshes the selection and total size. Entries without a name take the file name of
		/// their full path. ItemSelected is only grown, never shrunk, so it may be longer than the
		/// list.
		/// </summary>
		protected internal bool GetRecordFile()
		{
			bool flag = base.GetSynchronizeEvents();
			if (flag)
			{
				this.ThrowError(0x7d, "Component is busy.");
			}
			base.ResetState();
			this.CurrentOffset = 0L;
			this.TotalSize = 0L;
			flag = this.ItemSelected.Length >= this.Items.GetCount();
			if (!flag)
			{
				this.ItemSelected = new bool[this.Items.GetCount()];
			}
			int i = 0;
			while (i < this.Items.GetCount())
			{
				flag = MelmeTro.unauth_rst.StringsEqual<string, string>(((TarEntryHeader)this.Items.GetAt(i)).GetEntryName(), "", 0x23d, 0x240);
				if (flag)
				{
					((TarEntryHeader)this.Items.GetAt(i)).SetEntryName(this.GetFileName(((TarEntryHeader)this.Items.GetAt(i)).GetFullPath()));
				}
				bool flag2 = this.ShouldExtract(i);
				this.ItemSelected[i] = !flag2;
				flag = flag2;
				if (!flag)
				{
					flag = ((TarEntryHeader)this.Items.GetAt(i)).GetOrCreateContentSource() != null;
					if (flag)
					{
						// Stream-backed entries are sized from their stream. All others use their
						// resolved size.
						this.TotalSize += StreamHelper.x<Stream>(((TarEntryHeader)this.Items.GetAt(i)).GetOrCreateContentSource().o, 0x2a2, 0x298);
					}
					else
					{
						this.TotalSize += ((TarEntryHeader)this.Items.GetAt(i)).GetResolvedSize();
					}
				}
				i++;
			}
			return true;
		}

		protected internal override bool RunExtraction()
		{
			bool flag = base.GetSynchronizeEvents();
			if (flag)
			{
				this.ThrowError(0x7d, "Component is busy.");
			}
			base.ResetState();
			flag = !base.RunExtraction();
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				result = this.GetRecordFile();
			}
			return result;
		}

		/// <summary>
		/// Walks every entry in order while the component is in state 3. The abort flag is checked
		/// once per entry, so an abort takes effect between entries and not within one.
		/// </summary>
		private void ProcessEntries(bool p)
		{
			this.ComponentState = 3;
			int i = 0;
			while (i < this.Items.GetCount())
			{
				bool flag = this.IsAborted;
				if (flag)
				{
					break;
				}
				// The skip decision goes into a one-element array so that NotifyStatus can change
				// it in place. The value read back afterwards is what decides whether this entry
				// is processed.
				bool[] array = new bool[]
				{
					p && !this.ItemSelected[i]
				};
				object obj = array;
				this.NotifyStatus(i, (bool[])obj);
				flag = (bool)array[0];
				if (!flag)
				{
					// Entries whose attribute bits overlap OverwriteMode are always passed over
					// here, whatever the listener answered.
					flag = (((TarEntryHeader)this.Items.GetAt(i)).GetFrameworkName() & this.OverwriteMode) != 0;
					if (!flag)
					{
						this.OnEntryStarting(i);
						try
						{
							// With the files-only flag set, the stored full path is cut down to
							// its bare file name before extraction. This changes the item itself,
							// not a copy.
							flag = this.ResetState();
							if (flag)
							{
								((TarEntryHeader)this.Items.GetAt(i)).SetFullPath(this.GetFileName(((TarEntryHeader)this.Items.GetAt(i)).GetFullPath()));
							}
							this.ProcessEntry(i);
						}
						catch (MimeCodecException ex)
						{
							// The state drops to 1 only while the error is reported, so the
							// handler does not run while the component counts as busy. It then
							// returns to 3 and the loop continues with the next entry.
							this.ComponentState = 1;
							this.ReportError(ex.GetErrorMessage(), ex.GetErrorCode(), i, ((TarEntryHeader)this.Items.GetAt(i)).GetFullPath());
							this.ComponentState = 3;
						}
						this.NotifyPercent(i);
					}
				}
				i++;
			}
			this.ComponentState = 1;
		}

		protected internal virtual void OnEntryStarting(int p)
		{
		}

		/// <summary>
		/// Shared body of Start and ExtractTo. When p is true, ac is a pipe-separated filter list
		/// and only the matching entries are selected and counted. When p is false, every entry is
		/// counted.
		/// </summary>
		private void RunOperation(bool p, string ac)
		{
			try
			{
				this.IsAborted = false;
				bool flag = base.GetSynchronizeEvents();
				if (flag)
				{
					this.ThrowError(0x7d, "Component is busy.");
				}
				flag = this.ComponentState == 1;
				if (!flag)
				{
					// Initialize runs only when the component is not already in state 1. A
					// prepared component is therefore not reset a second time.
					this.Initialize();
				}
				this.OnStarting();
				this.CurrentOffset = 0L;
				this.TotalSize = 0L;
				flag = p;
				if (flag)
				{
					flag = this.ItemSelected.Length >= this.Items.GetCount();
					if (!flag)
					{
						this.ItemSelected = new bool[this.Items.GetCount()];
					}
					for (int i = 0; i < this.Items.GetCount(); i++)
					{
						bool[] array = this.ItemSelected;
						int num = i;
						bool flag2;
						// An entry is selected when it matches the filter and does not also match
						// ExtractionPath. ExtractionPath acts here as an exclusion list applied
						// after the filter.
						if (this.ShouldOverwrite(((TarEntryHeader)this.Items.GetAt(i)).GetEntryName(), ac, false))
						{
							flag2 = !this.ShouldOverwrite(((TarEntryHeader)this.Items.GetAt(i)).GetEntryName(), this.ExtractionPath, false);
						}
						else
						{
							flag2 = false;
						}
						array[num] = flag2;
						flag = this.ItemSelected[i];
						if (flag)
						{
							this.TotalSize += ((TarEntryHeader)this.Items.GetAt(i)).GetResolvedSize();
						}
					}
				}
				else
				{
					for (int i = 0; i < this.Items.GetCount(); i++)
					{
						this.TotalSize += ((TarEntryHeader)this.Items.GetAt(i)).GetResolvedSize();
					}
				}
				this.ProcessEntries(p);
				this.OnFinished();
			}
			catch (Exception ex)
			{
				// On any failure the entry list is cleared and the base state reset before the
				// error is rethrown. After a failed run the queue is always empty.
				TableInfoCollection.ClearList<System.Collections.ArrayList>(this.Items, 68, 99);
				base.ResetState();
				this.ThrowWrapped(ex);
			}
		}

		public virtual void Start()
		{
			this.RunOperation(false, "");
		}

		public virtual void ExtractTo(string p)
		{
			this.RunOperation(true, p);
		}

		/// <summary>
		/// Queues path p under archive name ac and, when an is set, recurses into its children. The
		/// archive file itself is never queued. Paths already in ad are skipped, which prevents
		/// duplicates. A directory with an empty archive name gets no entry of its own, although
		/// its children are still visited.
		/// </summary>
		protected internal void ExtractDirectory(string p, string ac, ObjectStack2 ad, FileItem af, bool aj, bool an)
		{
			bool flag = af == null;
			if (flag)
			{
				af = new FileItem(p);
				aj = af.IsDirectory();
			}
			string obj = af.GetPath();
			bool flag2 = MelmeTro.unauth_rst.StringsEqual<string, string>(this.ArchivePath, "", 0x2fb, 0x286);
			if (!flag2)
			{
				string value = new FileItem(this.ArchivePath).GetPath();
				flag2 = MelmeTro.unauth_rst.StringsEqual<string, string>(obj, value, 0x39b, 0x3e6);
				if (flag2)
				{
					return;
				}
			}
			flag2 = ResultSetAdapter.ProbeState<System.Collections.ArrayList, object>(ad, obj, 93, 120);
			if (!flag2)
			{
				flag2 = aj && !(ValueHelper.MeasureStringLength<string>(ac, 0x201, 0x214) > 0);
				if (!flag2)
				{
					this.AddEntry();
					// Directory entries always receive a trailing "/" in their archive name. Other
					// code relies on this to tell directories from files.
					flag2 = (aj && !this.EndsWithSeparator(ac));
					if (flag2)
					{
						ac = ac + '/';
					}
					((TarEntryHeader)this.Items.GetAt(this.Items.GetCount() - 1)).SetEntryName(ac);
					((TarEntryHeader)this.Items.GetAt(this.Items.GetCount() - 1)).SetFullPath(p);
					int num = this.ReadFileFlags(af, aj);
					((TarEntryHeader)this.Items.GetAt(this.Items.GetCount() - 1)).SetHeaderFormat(new ChecksumHelper(num).h());
				}
				flag2 = (aj && an);
				if (flag2)
				{
					object obj2 = af.Duplicate();
					object obj3 = ((FileItem)obj2).GetColumnNames();
					flag2 = ((string[])obj3 == null);
					if (!flag2)
					{
						for (int i = 0; i < ((string[])obj3).Length; i++)
						{
							string p2 = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ExtractorBase.EnsureTrailingSeparator(p), ((string[])obj3)[i], 0x353, '\u036a');
							string ac2 = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ExtractorBase.EnsureTrailingSeparator(ac), ((string[])obj3)[i], 0x2ec, '\u02d5');
							this.ExtractDirectory(p2, ac2, ad, null, false, an);
						}
					}
				}
			}
		}

		protected internal virtual void AddEntry()
		{
			EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.Items, new TarEntryHeader(), 507, '\u01ed');
		}

		/// <summary>
		/// Appends a separator unless the string is empty or already ends in one, so "a" becomes
		/// "a" plus the separator while "a/" and "" are unchanged.
		/// </summary>
		private static string EnsureTrailingSeparator(string p)
		{
			bool flag = ValueHelper.MeasureStringLength<string>(p, 916, 897) == 0;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				char c = ColumnVisitor.ReadCharAt<string>(p, ValueHelper.MeasureStringLength<string>(p, 55, 34) - 1, '\u01e3', '\u018c');
				flag = c != ArchiveWorkerBase.AltSeparatorChar && c != '/';
				if (flag)
				{
					result = p + ArchiveWorkerBase.AltSeparatorChar;
				}
				else
				{
					result = p;
				}
			}
			return result;
		}

		/// <summary>
		/// Walks folder ac and queues the items whose names match pattern p, with ad as the
		/// archive-side prefix. An empty folder means the current one. Subfolders are entered only
		/// in recursive mode, and the abort flag is checked for every item.
		/// </summary>
		protected internal void ExtractTree(string p, string ac, string ad, ObjectStack2 af)
		{
			bool flag = MelmeTro.unauth_rst.StringsEqual<string, string>(ac, "", 0x39a, 0x3e7);
			if (flag)
			{
				ac = ".";
			}
			object obj = new FileItem(ac).Duplicate();
			Array array = ((FileItem)obj).GetColumnNames();
			object p2 = "";
			flag = ((string[])array == null);
			if (!flag)
			{
				for (int i = 0; i < ((string[])array).Length; i++)
				{
					flag = this.IsAborted;
					if (flag)
					{
						break;
					}
					this.WaitFor(0);
					p2 = ac;
					char c = ColumnVisitor.ReadCharAt<string>(ac, ValueHelper.MeasureStringLength<string>(ac, 0x1e4, 0x1f1) - 1, '\u0390', '\u03ff');
					flag = (c == ArchiveWorkerBase.AltSeparatorChar || c == '/');
					if (!flag)
					{
						p2 = (string)p2 + ArchiveWorkerBase.AltSeparatorChar;
					}
					p2 = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>((string)p2, ((string[])array)[i], 0x79, '@');
					object obj2 = new FileItem((string)p2);
					bool flag2 = ((FileItem)obj2).IsDirectory();
					flag = flag2;
					if (flag)
					{
						flag = this.OverwriteExisting;
						if (flag)
						{
							flag = this.PathMatches(((string[])array)[i], p);
							if (flag)
							{
								this.ExtractDirectory((string)p2, MessageFormatter2.r<object, object, object>(ad, ((string[])array)[i], (object)'/', '\u02dd', '\u02d4'), af, (FileItem)obj2, flag2, false);
							}
							// The walk continues into a subfolder even when the subfolder's name
							// does not match. The pattern selects files at every depth, not only
							// folders.
							this.ExtractTree(p, (string)p2, MessageFormatter2.r<object, object, object>(ad, ((string[])array)[i], (object)'/', '\u03f8', '\u03f1'), af);
						}
					}
					else
					{
						flag = this.PathMatches(((string[])array)[i], p);
						if (flag)
						{
							this.ExtractDirectory((string)p2, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ad, ((string[])array)[i], 0x22d, '\u0214'), af, (FileItem)obj2, flag2, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// A path without wildcards is queued directly, recursing as the recursive setting says. A
		/// path with wildcards is split into folder and pattern and walked.
		/// </summary>
		protected internal void ExtractPath(string p, ObjectStack2 ac)
		{
			bool flag = this.IsValidPath(p);
			if (!flag)
			{
				this.ExtractDirectory(p, this.GetFileName(p), ac, null, false, this.OverwriteExisting);
			}
			else
			{
				this.ExtractTree(this.GetFileName(p), this.GetDirectoryName(p), "", ac);
			}
		}

		private ObjectStack2 CollectItemPaths()
		{
			ObjectStack2 f = new ObjectStack2();
			for (int i = 0; i < this.Items.GetCount(); i++)
			{
				EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(f, new FileItem(((TarEntryHeader)this.Items.GetAt(i)).GetFullPath()).GetPath(), 486, '\u01f0');
			}
			return (ObjectStack2)f;
		}

		public void SetThreadCulture(string p)
		{
			bool flag = base.GetSynchronizeEvents();
			if (flag)
			{
				this.ThrowError(0x7d, "Component is busy.");
			}
			try
			{
				base.ResetState();
				// Paths already in the queue are gathered first, so adding the same file twice is
				// ignored.
				ObjectStack2 f = this.CollectItemPaths();
				Tokenizer w = new Tokenizer(p, "|");
				while (w.HasMoreTokens() && !this.IsAborted)
				{
					this.ExtractPath(IfHelpPage.NormalizeValue<string>(w.ReadToken(), 0x3fa, '\u0398'), f);
				}
				flag = this.IsAborted;
				if (flag)
				{
					// An abort while adding resets the whole component, including all options, and
					// not just the entries added by this call.
					this.Reset3();
				}
			}
			catch (IOException ex)
			{
				this.ThrowWrapped(ex);
			}
		}

		public virtual void Reset3()
		{
			this.SetArchivePath("");
			TableInfoCollection.ClearList<System.Collections.ArrayList>(this.Items, 864, 839);
			this.SetOverwriteMode(0);
			this.SetUseCustomAwtEventQueue(false);
			this.SetAbsoluteTimeout(false);
			this.SetExtractionPath("");
			this.SetDestinationFolder("");
			this.SetEnabled(true);
			this.SetOverwriteEnabled(true);
			this.SetEncodingName("");
			this.IsAborted = false;
		}

		public override void CheckInterrupt(bool p)
		{
			this.Reset3();
			base.CheckInterrupt(p);
		}

		/// <summary>
		/// Returns true when path p matches any pipe-separated filter in ac. Empty filters are
		/// skipped. With ad set, the directory part of both filter and path is first resolved to a
		/// full path, so relative and absolute forms can match. A filter or path whose folder
		/// cannot be resolved is skipped.
		/// </summary>
		protected internal bool ShouldOverwrite(string p, string ac, bool ad)
		{
			Tokenizer w = new Tokenizer(ac, "|");
			while (w.HasMoreTokens())
			{
				string filter = IfHelpPage.NormalizeValue<string>(w.ReadToken(), 0x222, '\u0240');
				bool flag = ValueHelper.MeasureStringLength<string>(filter, 0x11e, 0x10b) == 0;
				if (flag)
				{
					continue;
				}
				flag = ad;
				if (flag)
				{
					flag = !MelmeTro.unauth_rst.StringsEqual<string, string>(this.GetDirectoryName(filter), "", 0x3e1, 0x39c);
					if (flag)
					{
						try
						{
							string folder = new FileItem(this.GetDirectoryName(filter)).GetPath();
							flag = !this.EndsWithSeparator(folder);
							if (flag)
							{
								folder = folder + ArchiveWorkerBase.AltSeparatorChar;
							}
							filter = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(folder, this.GetFileName(filter), 0x22b, '\u0212');
						}
						catch (IOException)
						{
							continue;
						}
					}
					flag = !MelmeTro.unauth_rst.StringsEqual<string, string>(this.GetDirectoryName(p), "", 0x134, 0x149);
					if (flag)
					{
						try
						{
							string folder = new FileItem(this.GetDirectoryName(p)).GetPath();
							flag = !this.EndsWithSeparator(folder);
							if (flag)
							{
								folder = folder + ArchiveWorkerBase.AltSeparatorChar;
							}
							p = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(folder, this.GetFileName(p), 0x84, '\u00bd');
						}
						catch (IOException)
						{
							continue;
						}
					}
				}
				flag = this.IsSamePath(p, filter);
				if (flag)
				{
					return true;
				}
				// A filter ending in a separator selects a whole folder. A longer path matches
				// when its prefix of the filter's length equals the filter, so "docs/" matches
				// "docs/a.txt". A path that is shorter than the filter matches only when adding
				// either slash makes it equal, so "docs" matches "docs/".
				flag = this.EndsWithSeparator(filter);
				if (flag)
				{
					flag = ValueHelper.MeasureStringLength<string>(filter, 0x3a8, 0x3bd) > ValueHelper.MeasureStringLength<string>(p, 0x2ce, 0x2db);
					if (!flag)
					{
						flag = this.IsSamePath(ByteConverter.Substring(p, 0, ValueHelper.MeasureStringLength<string>(filter, 0x2b1, 0x2a4)), filter);
						if (flag)
						{
							return true;
						}
					}
					else
					{
						flag = this.EndsWithSeparator(p);
						if (!flag)
						{
							flag = this.IsSamePath(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(p, "\\", 0x8b, '\u00b2'), filter) || this.IsSamePath(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(p, "/", 0x16c, '\u0155'), filter);
							if (flag)
							{
								return true;
							}
						}
					}
				}
				string name = this.GetFileName(filter);
				// When the filter has a directory part, that directory must equal the path's
				// directory. In recursive mode a wildcard filter may also cover any deeper
				// directory. The wildcard itself is then tested against the file name only.
				flag = MelmeTro.unauth_rst.StringsEqual<string, string>(name, filter, 0x23f, 0x242);
				if (!flag)
				{
					flag = this.IsSamePath(this.GetDirectoryName(filter), this.GetDirectoryName(p)) || (this.OverwriteExisting && this.StartsWithPath(this.GetDirectoryName(p), this.GetDirectoryName(filter)) && this.IsValidPath(filter));
					if (flag)
					{
						string fileName = this.GetFileName(p);
						flag = ValueHelper.MeasureStringLength<string>(fileName, 0x3c7, 0x3d2) > 0;
						if (flag)
						{
							flag = this.PathMatches(fileName, name);
							if (flag)
							{
								return true;
							}
						}
					}
				}
				else
				{
					// A bare name without a directory matches only when it contains a wildcard.
					// Exact bare names are already handled by the equality test above.
					flag = this.IsValidPath(filter) && this.PathMatches(this.GetFileName(p), filter);
					if (flag)
					{
						return true;
					}
				}
			}
			return false;
		}

		protected internal bool IsSamePath(string p, string ac)
		{
			p = ByteTransforms.DecodeString<string>(p, ArchiveWorkerBase.AltSeparatorChar, '/', 0x36a, '\u036c');
			ac = ByteTransforms.DecodeString<string>(ac, ArchiveWorkerBase.AltSeparatorChar, '/', 0x82, '\u0084');
			bool result;
			bool flag = ArchiveWorkerBase.IsSlashSeparator;
			if (!flag)
			{
				p = MelmeTro.unauth_rst.NormalizeName<string>(p, 0x9d, 0xcb);
				ac = MelmeTro.unauth_rst.NormalizeName<string>(ac, 0x6a, 0x3c);
			}
			result = p.Equals(ac);
			return (bool)result;
		}

		protected internal bool StartsWithPath(string p, string ac)
		{
			bool result;
			bool flag = ArchiveWorkerBase.IsSlashSeparator;
			if (!flag)
			{
				p = MelmeTro.unauth_rst.NormalizeName<string>(p, 0x23d, 0x26b);
				ac = MelmeTro.unauth_rst.NormalizeName<string>(ac, 0x2a9, 0x2ff);
			}
			result = p.StartsWith(ac);
			return (bool)result;
		}

		protected internal bool PathMatches(string p, string ac)
		{
			bool result;
			bool flag = ArchiveWorkerBase.IsSlashSeparator;
			if (!flag)
			{
				p = MelmeTro.unauth_rst.NormalizeName<string>(p, 0x260, 0x236);
				ac = MelmeTro.unauth_rst.NormalizeName<string>(ac, 0x2d7, 0x281);
			}
			result = WildcardMatcher3.MatchPattern(p, ac);
			return (bool)result;
		}

		/// <summary>
		/// A path counts as a pattern when it contains '?', '*' or '&lt;'.
		/// </summary>
		protected internal bool IsValidPath(string p)
		{
			for (int i = 0; i < ValueHelper.MeasureStringLength<string>(p, 0x1b6, 0x1a3); i++)
			{
				char c = ColumnVisitor.ReadCharAt<string>(p, i, '\u030e', '\u0361');
				bool flag = c == '?' || c == '*' || c == '<';
				if (flag)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Despite its name, this only reports whether a directory exists at the path.
		/// </summary>
		protected internal bool FileExists(string p)
		{
			bool result = new FileItem(p).IsDirectory();
			return (bool)result;
		}

		/// <summary>
		/// An empty string never counts as ending in a separator.
		/// </summary>
		protected internal bool EndsWithSeparator(string p)
		{
			bool flag = ValueHelper.MeasureStringLength<string>(p, 0x25, 0x30) == 0;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				char c = ColumnVisitor.ReadCharAt<string>(p, ValueHelper.MeasureStringLength<string>(p, 0x47, 0x52) - 1, '\u00df', '\u00b0');
				result = (c == '/' || c == '\\');
			}
			return (bool)result;
		}

		protected internal bool IsWildcardDirectory(string p)
		{
			bool flag = ValueHelper.MeasureStringLength<string>(p, 200, 0xdd) < 2;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				char c = ColumnVisitor.ReadCharAt<string>(p, ValueHelper.MeasureStringLength<string>(p, 0x3f8, 0x3ed) - 1, '\u0144', '\u012b');
				char c2 = ColumnVisitor.ReadCharAt<string>(p, ValueHelper.MeasureStringLength<string>(p, 6, 19) - 2, '\u0207', '\u0268');
				result = (c == '*' && (c2 == '/' || c2 == '\\'));
			}
			return (bool)result;
		}

		protected internal override bool UsesSeekableSource()
		{
			bool flag = true;
			return (bool)flag;
		}

		protected internal static int BlockSize;
	}
}
