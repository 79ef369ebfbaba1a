/*
 * Builds and processes a list of TarHeader archive entries taken from file-system paths and
 * wildcard patterns, and leaves the work on each entry to derived classes. SetRecordFile splits
 * its input on '|' and passes each item to ExtractItem, which goes through ExtractFolderTree and
 * ExtractDirectory. These walk the file system and append entries, skipping the archive itself and
 * paths already listed. Before processing, RunOperation (through IsMasterThreadEnabled) or
 * RunExtraction fills SkipFlags and sums TotalSize; ProcessEntries then calls ProcessEntry for
 * each kept entry and reports failures one entry at a time. State is 3 while entries are processed
 * and 1 afterwards, and most setters fail with code 125 when IsWindowsPlatform returns true.
 */
using System;
using System.IO;

namespace Asn1Codec {
    /// <summary>
    /// Derived classes supply ProcessEntry, Validate, Initialize and the
    /// BeginOperation/EndOperation pair; this base class keeps the entry list, the filters and the
    /// pattern matching they share.
    /// </summary>
    abstract class ArchiveComponentBase : ArchiveEngine {
        /// <summary>
        /// Its IsEnabled value is read by GetSyncRoot and set by SetQuiet and the
        /// "ExtractFilesOnly" config key; when it is true, ProcessEntries cuts each entry's path
        /// down to its file name before processing.
        /// </summary>
        private execmodel.Debug.AssertState extractFilesOnlyState;

        protected internal string BasePath;
        protected internal EntryList Entries;
        /// <summary>
        /// One flag per entry, indexed like Entries, where true means the entry is kept. The array
        /// is only grown when it is shorter than the entry count and is never shrunk, so it can be
        /// longer than Entries.
        /// </summary>
        protected internal bool[] SkipFlags;
        /// <summary>
        /// A '|'-separated list of exclusion patterns, used by IsEntryUpToDate and RunExtraction
        /// and read back through AreEventsSynchronized.
        /// </summary>
        protected internal string Destination;
        /// <summary>
        /// Attribute bitmask as built by ParseOptionFlags: R=1, H=2, S=4, A=32. An entry whose
        /// record type shares any bit with it is excluded.
        /// </summary>
        protected internal int OptionFlags;
        protected internal bool KeepStructure;
        internal bool HasPendingWork, StopOnError;
        internal int RetryCount5;
        internal bool IsOpen2;
        internal string LastPath;
        internal int Cancelled, ProgressCount;
        internal bool IsCompleted;
        /// <summary>
        /// Called by ProcessEntries for each kept entry; an OpmlException thrown here is reported
        /// for that entry and the loop goes on to the next one.
        /// </summary>
        protected internal abstract void ProcessEntry(int index);
        public abstract void Validate();
        public abstract void Initialize();
        /// <summary>
        /// RunExtraction calls these around ProcessEntries; EndOperation is not reached when an
        /// exception escapes the loop.
        /// </summary>
        protected internal abstract void BeginOperation();
        protected internal abstract void EndOperation();
        public ArchiveComponentBase(object owner) : base(owner) {
            extractFilesOnlyState = new execmodel.Debug.AssertState();
            BasePath = "";
            this.Entries = new EntryList();
            SkipFlags = new bool[0];
            Destination = "";
            OptionFlags = 0;
            extractFilesOnlyState.IsEnabled = false;
            AllowOverwrite = true;
            KeepStructure = true;
        }
        /// <summary>
        /// Every entry's offset and size are reset before the base class takes the new path, and an
        /// IOException is passed to FailWrapped rather than thrown.
        /// </summary>
        public override void SetArchivePath(string path) {
            if (this.IsWindowsPlatform()) {
                this.FailWithCode(125, "Component is busy.");
            }
            try {
                GetRecordFile();
                base.AreEventsSynchronized();
                base.SetArchivePath(path);
            } catch (IOException ex) {
                FailWrapped(ex);
            }
        }
        /// <summary>
        /// Sets DataOffset and EffectiveSize to -1 on every entry; it runs before the archive path
        /// changes and before an entry is renamed outside State 2.
        /// </summary>
        protected internal void GetRecordFile() {
            for (int i = 0; i < this.Entries.GetCount(); i++) {
                ((TarHeader)this.Entries.GetItem(i)).SetDataOffset(-1L);
                ((TarHeader)this.Entries.GetItem(i)).SetEffectiveSize(-1L);
            }
        }
        /// <summary>
        /// Fails with 125 while State is 3, which is the state ProcessEntries holds during its
        /// loop. Index must lie in 0..count-1, otherwise code 117 is raised, and the name is passed
        /// through GetEntryName before it is stored.
        /// </summary>
        public void SetEntryPath(int index, string name) {
            if (State == 3) {
                this.FailWithCode(125, "Component is busy.");
            }
            try {
                if (State != 2) {
                    base.AreEventsSynchronized();
                    GetRecordFile();
                }
                if (!(index >= 0 && index < this.Entries.GetCount())) {
                    this.FailWithCode(117, "Index out of range.");
                }
                ((TarHeader)this.Entries.GetItem(index)).SetName(this.GetEntryName(name));
            } catch (IOException ex) {
                FailWrapped(ex);
            }
        }
        public void SetDestination(string value) {
            if (this.IsWindowsPlatform()) {
                this.FailWithCode(125, "Component is busy.");
            }
            Destination = value;
        }
        public string AreEventsSynchronized() {
            return Destination;
        }
        private void SetOptionFlags(int flags) {
            if (this.IsWindowsPlatform()) {
                this.FailWithCode(125, "Component is busy.");
            }
            OptionFlags = flags;
        }
        /// <summary>
        /// A numeric string is used as the mask directly; any other string is scanned for letters
        /// without regard to case. For example "hr" becomes "HR", giving 2|1 = 3. Letters other
        /// than H, S, A and R are ignored, so "xyz" gives 0.
        /// </summary>
        private void ParseOptionFlags(string value) {
            try {
                int flags = int.Parse(value);
                SetOptionFlags(flags);
            } catch (Exception) {
                int flags = 0;
                value = value.ToUpper();
                if (value.IndexOf('H') != -1) {
                    flags |= 2;
                }
                if (value.IndexOf('S') != -1) {
                    flags |= 4;
                }
                if (value.IndexOf('A') != -1) {
                    flags |= 32;
                }
                if (value.IndexOf('R') != -1) {
                    flags |= 1;
                }
                SetOptionFlags(flags);
            }
        }
        /// <summary>
        /// The reverse of ParseOptionFlags, always in the order H, S, A, R: flags 35 (32+2+1) give
        /// "HAR". Bits other than 1, 2, 4 and 32 are left out.
        /// </summary>
        public string GetPollInterval() {
            string result = "";
            if ((OptionFlags & 2) == 2) {
                result = result + "H";
            }
            if ((OptionFlags & 4) == 4) {
                result = result + "S";
            }
            if ((OptionFlags & 32) == 32) {
                result = result + "A";
            }
            if ((OptionFlags & 1) == 1) {
                result = result + "R";
            }
            return result;
        }
        public bool GetSyncRoot() {
            return extractFilesOnlyState.IsEnabled;
        }
        public void SetQuiet(bool value) {
            extractFilesOnlyState.IsEnabled = value;
        }
        /// <summary>
        /// SetVerbose and IsSecurityBypassed write and read the inherited AllowOverwrite, which the
        /// constructor and Reset both set to true.
        /// </summary>
        public void SetVerbose(bool value) {
            AllowOverwrite = value;
        }
        public bool IsSecurityBypassed() {
            return AllowOverwrite;
        }
        public void SetKeepStructure(bool value) {
            if (this.IsWindowsPlatform()) {
                this.FailWithCode(125, "Component is busy.");
            }
            KeepStructure = value;
        }
        public bool GetKeepStructure() {
            return KeepStructure;
        }
        /// <summary>
        /// Separators are converted to the native form, and a native separator is appended unless
        /// the path is empty or already ends in '/' or '\', so "out" becomes "out" plus the
        /// separator. ExtractFile puts the result in front of names.
        /// </summary>
        public virtual void SetBasePath(string path) {
            BasePath = this.ToNativeSeparators(path);
            if (!(path == "" || IsDirectoryPath(path))) {
                BasePath = BasePath + ArchiveEngine.NativeSeparator;
            }
        }
        public string GetQuiet() {
            return BasePath;
        }
        /// <summary>
        /// For each recognised key, when property.i() returns true the current value is returned as
        /// a string; otherwise the value from B() or a() is applied and "" is returned. Unknown
        /// keys go to the base class.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader property) {
            string result;
            if (property.r("excludedattributes")) {
                if (property.i()) {
                    result = "" + this.GetPollInterval();
                } else {
                    ParseOptionFlags(property.B());
                    result = "";
                }
            } else if (property.r("GuiAvailable")) {
                if (property.i()) {
                    result = "" + IsGuiAvailable();
                } else {
                    SetGuiAvailable(property.a());
                    result = "";
                }
            } else if (property.r("ExtractFilesOnly")) {
                if (property.i()) {
                    result = "" + GetSyncRoot();
                } else {
                    this.SetQuiet(property.a());
                    result = "";
                }
            } else {
                result = base.ApplyConfigProperty(property);
            }
            return result;
        }
        /// <summary>
        /// When writing to files, BasePath is put in front of the name. If that path already passes
        /// the IsPathValid check that ExtractDirectory uses for directories, a non-directory entry
        /// (one not ending in "/") raises 112. A directory entry only gets its time set when
        /// PreserveModifiedTime is on and returns true without calling ExtractEntry.
        /// </summary>
        protected internal bool ExtractFile(string name, string entryName, StreamAdapter stream, long time, int mode) {
            if (name != "" && this.WriteToFile) {
                name = BasePath + name;
                SetCharset(name);
                if (IsArchiveFile(name)) {
                    if (!entryName.EndsWith("/")) {
                        throw new OpmlException(112, "Can't write file " + name + ": a directory of that name already exists.");
                    }
                    if (PreserveModifiedTime) {
                        new FileNode(name).TrySetCreated(time);
                    }
                    return true;
                }
            }
            try {
                return ExtractEntry(name, entryName, stream, time, mode, false);
            } catch (IOException ex) {
                FailWrapped(ex);
                return false;
            }
        }
        /// <summary>
        /// Returns true when the entry must be left out: empty path, a record type that shares a
        /// bit with OptionFlags, the entry being the archive itself (compared as resolved paths),
        /// or a resolved match against the Destination patterns.
        /// </summary>
        protected internal bool IsEntryUpToDate(int index) {
            TarHeader entry = (TarHeader)this.Entries.GetItem(index);
            if (entry.GetPath() == "") {
                return false;
            }
            if ((OptionFlags & entry.GetRecordType()) != 0) {
                return true;
            }
            if (ArchivePath != "") {
                string entryPath = new FileNode(entry.GetPath()).GetPath();
                string archivePath = new FileNode(ArchivePath).GetPath();
                if (entryPath == archivePath) {
                    return true;
                }
            }
            return MatchesPattern(entry.GetPath(), Destination, true);
        }
        /// <summary>
        /// Stream-backed entries must have a name (error 124) and return false. An empty path
        /// returns true, and a path passing IsPathValid returns false. Otherwise the file is opened
        /// and closed only to test that it can be read; failure reports error 111 and returns true.
        /// </summary>
        protected internal bool ValidateEntryInput(string path, int index) {
            TarHeader entry = (TarHeader)this.Entries.GetItem(index);
            if (entry.GetReader() != null) {
                if (entry.GetName().Length == 0) {
                    throw new OpmlException(124, "Must specify a compressed name when using the InputStream functionality.");
                }
                return false;
            }
            if (path == "") {
                return true;
            }
            if (new FileNode(path).IsPathValid()) {
                return false;
            }
            try {
                StreamAdapter reader = new FileStreamReader(path);
                reader.Close();
            } catch (IOException) {
                ReportError("Could not open file for read.", 111, index, path);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Entries without a name take the file name of their path. Each entry's SkipFlags value is
        /// the inverse of IsEntryUpToDate, and only kept entries add to TotalSize (stream length
        /// for readers, EffectiveSize otherwise). For example, with three entries where the second
        /// matches OptionFlags, the flags are [true,false,true] and TotalSize is size0+size2.
        /// </summary>
        protected internal bool IsMasterThreadEnabled() {
            if (this.IsWindowsPlatform()) {
                this.FailWithCode(125, "Component is busy.");
            }
            base.AreEventsSynchronized();
            CurrentBytes = 0L;
            TotalSize = 0L;
            if (SkipFlags.Length < this.Entries.GetCount()) {
                SkipFlags = new bool[this.Entries.GetCount()];
            }
            for (int i = 0; i < this.Entries.GetCount(); i++) {
                TarHeader entry = (TarHeader)this.Entries.GetItem(i);
                if (entry.GetName() == "") {
                    entry.SetName(this.GetFileName(entry.GetPath()));
                }
                bool excluded = IsEntryUpToDate(i);
                SkipFlags[i] = !excluded;
                if (!excluded) {
                    if (entry.GetReader() != null) {
                        TotalSize += entry.GetReader().BaseStream.Length;
                    } else {
                        TotalSize += entry.GetEffectiveSize();
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// The base operation must succeed first; the entry flags and totals are prepared only
        /// after that.
        /// </summary>
        protected internal override bool RunOperation() {
            if (this.IsWindowsPlatform()) {
                this.FailWithCode(125, "Component is busy.");
            }
            base.AreEventsSynchronized();
            if (!base.RunOperation()) {
                return false;
            }
            return IsMasterThreadEnabled();
        }
        /// <summary>
        /// Holds State at 3 for the whole loop and stops early once IsAborted is set.
        /// </summary>
        private void ProcessEntries(bool selective) {
            State = 3;
            for (int i = 0; i < this.Entries.GetCount(); i++) {
                if (base.IsAborted) {
                    break;
                }
                // A one-element array lets NotifyPrompt change the skip decision; in selective
                // mode it starts from the inverse of SkipFlags, otherwise it starts as false.
                bool[] skip = new bool[1];
                skip[0] = selective ? !SkipFlags[i] : false;
                this.NotifyPrompt(i, skip);
                if (skip[0]) {
                    continue;
                }
                TarHeader entry = (TarHeader)this.Entries.GetItem(i);
                // Entries whose attribute bits match OptionFlags are skipped here even in
                // non-selective runs.
                if ((entry.GetRecordType() & OptionFlags) != 0) {
                    continue;
                }
                OnEntryStarting(i);
                try {
                    if (GetSyncRoot()) {
                        entry.SetPath(this.GetFileName(entry.GetPath()));
                    }
                    ProcessEntry(i);
                } catch (OpmlException ex) {
                    // State drops to 1 while the error is reported, so handlers called by
                    // ReportError see a state other than 3 (SetEntryPath accepts calls then); it
                    // goes back to 3 before the next entry. Other exception types leave the loop.
                    State = 1;
                    ReportError(ex.FormatMessage(), ex.GetCode(), i, entry.GetPath());
                    State = 3;
                }
                // Progress is reported for every entry that was attempted, including those that
                // failed.
                NotifyPercent(i);
            }
            State = 1;
        }
        protected internal virtual void OnEntryStarting(int index) {
        }
        /// <summary>
        /// Runs in order: Initialize (only when State is not 1), BeginOperation, reset totals, mark
        /// entries, ProcessEntries, EndOperation. Any exception clears Entries and is passed to
        /// FailWrapped.
        /// </summary>
        private void RunExtraction(bool selective, string pattern) {
            try {
                base.IsAborted = false;
                if (this.IsWindowsPlatform()) {
                    this.FailWithCode(125, "Component is busy.");
                }
                if (State != 1) {
                    Initialize();
                }
                BeginOperation();
                CurrentBytes = 0L;
                TotalSize = 0L;
                if (selective) {
                    if (SkipFlags.Length < this.Entries.GetCount()) {
                        SkipFlags = new bool[this.Entries.GetCount()];
                    }
                    for (int i = 0; i < this.Entries.GetCount(); i++) {
                        TarHeader entry = (TarHeader)this.Entries.GetItem(i);
                        // A match uses entry names without resolving paths. With pattern "*.txt"
                        // and Destination "old*", the entry "a.txt" is kept and "old.txt" is
                        // skipped.
                        SkipFlags[i] = MatchesPattern(entry.GetName(), pattern, false) && !MatchesPattern(entry.GetName(), Destination, false);
                        if (SkipFlags[i]) {
                            TotalSize += entry.GetEffectiveSize();
                        }
                    }
                } else {
                    for (int i = 0; i < this.Entries.GetCount(); i++) {
                        TotalSize += ((TarHeader)this.Entries.GetItem(i)).GetEffectiveSize();
                    }
                }
                ProcessEntries(selective);
                EndOperation();
            } catch (Exception ex) {
                this.Entries.Clear();
                base.AreEventsSynchronized();
                FailWrapped(ex);
            }
        }
        public virtual void Extract() {
            RunExtraction(false, "");
        }
        public virtual void ExtractTo(string pattern) {
            RunExtraction(true, pattern);
        }
        /// <summary>
        /// Appends a TarHeader for path named entryName, unless path resolves to the archive or is
        /// already in added. A directory with an empty entryName gets no entry of its own but can
        /// still be walked. A null node means the node and its directory status are worked out
        /// here, which is how recursive calls pass in children.
        /// </summary>
        protected internal void ExtractDirectory(string path, string entryName, EntryList added, FileNode node, bool isDirectory, bool recurse) {
            if (node == null) {
                node = new FileNode(path);
                isDirectory = node.IsPathValid();
            }
            string fullPath = node.GetPath();
            if (ArchivePath != "") {
                string archivePath = new FileNode(ArchivePath).GetPath();
                if (fullPath == archivePath) {
                    return;
                }
            }
            if (added.Contains(fullPath)) {
                return;
            }
            if (!(isDirectory && entryName.Length <= 0)) {
                AddNewEntry();
                // Directory entries always end in "/", which marks them as directories for
                // ExtractFile.
                if (isDirectory && !IsDirectoryPath(entryName)) {
                    entryName = entryName + "/";
                }
                // AddNewEntry appends, so the new header is the last item; overrides of
                // AddNewEntry must keep appending for this to hold.
                TarHeader last = (TarHeader)this.Entries.GetItem(this.Entries.GetCount() - 1);
                last.SetName(entryName);
                last.SetPath(path);
                int flags = GetFileFlags(node, isDirectory);
                last.SetRecordType(flags);
            }
            if (isDirectory && recurse) {
                FileNode copy = node.Clone();
                // A null child list means the directory could not be listed, and the walk ends
                // there.
                string[] children = copy.GetChildNames();
                if (children == null) {
                    return;
                }
                for (int i = 0; i < children.Length; i++) {
                    // Children of path "docs" with entryName "d/" become path "docs" plus
                    // separator plus "a.txt" and name "d/a.txt".
                    string childPath = AppendSeparator(path) + children[i];
                    string childName = AppendSeparator(entryName) + children[i];
                    ExtractDirectory(childPath, childName, added, null, false, recurse);
                }
            }
        }
        protected internal virtual void AddNewEntry() {
            this.Entries.Add(new TarHeader());
        }
        /// <summary>
        /// An empty path stays empty, so children of an empty root get bare names rather than a
        /// leading separator.
        /// </summary>
        private static string AppendSeparator(string path) {
            if (path.Length == 0) {
                return "";
            }
            char last = path[path.Length - 1];
            if (last == ArchiveEngine.NativeSeparator || last == '/') {
                return path;
            }
            return path + ArchiveEngine.NativeSeparator;
        }
        /// <summary>
        /// Walks one directory level and does its own recursion, so ExtractDirectory is called with
        /// recursion off. Subdirectories are visited only when KeepStructure is true: they are
        /// added when their name matches the pattern and are always walked with prefix extended by
        /// name plus "/". Files are added when their name matches.
        /// </summary>
        protected internal void ExtractFolderTree(string pattern, string directory, string prefix, EntryList added) {
            if (directory == "") {
                directory = ".";
            }
            FileNode folder = new FileNode(directory).Clone();
            string[] names = folder.GetChildNames();
            if (names == null) {
                return;
            }
            for (int i = 0; i < names.Length; i++) {
                if (base.IsAborted) {
                    break;
                }
                // Called with 0 between items during a long walk, alongside the IsAborted check
                // just above.
                WaitForMilliseconds(0);
                string fullPath = directory;
                // directory is never empty here, because "" was replaced by "." above.
                char last = directory[directory.Length - 1];
                if (!(last == ArchiveEngine.NativeSeparator || last == '/')) {
                    fullPath = fullPath + ArchiveEngine.NativeSeparator;
                }
                fullPath = fullPath + names[i];
                FileNode node = new FileNode(fullPath);
                bool isDirectory = node.IsPathValid();
                if (isDirectory) {
                    if (KeepStructure) {
                        if (WildcardMatch(names[i], pattern)) {
                            ExtractDirectory(fullPath, prefix + names[i] + "/", added, node, isDirectory, false);
                        }
                        this.ExtractFolderTree(pattern, fullPath, prefix + names[i] + "/", added);
                    }
                } else {
                    if (WildcardMatch(names[i], pattern)) {
                        ExtractDirectory(fullPath, prefix + names[i], added, node, isDirectory, false);
                    }
                }
            }
        }
        protected internal void ExtractItem(string item, EntryList added) {
            if (!this.ToCharSequence(item)) {
                ExtractDirectory(item, this.GetFileName(item), added, null, false, KeepStructure);
            } else {
                this.ExtractFolderTree(this.GetFileName(item), this.GetDirectory(item), "", added);
            }
        }
        /// <summary>
        /// The resolved paths of the current entries become the duplicate filter that
        /// ExtractDirectory checks.
        /// </summary>
        private EntryList CollectEntryPaths() {
            EntryList paths = new EntryList();
            for (int i = 0; i < this.Entries.GetCount(); i++) {
                paths.Add(new FileNode(((TarHeader)this.Entries.GetItem(i)).GetPath()).GetPath());
            }
            return paths;
        }
        /// <summary>
        /// Items are '|'-separated and trimmed. An abort calls Reset, which clears every entry,
        /// including those present before this call.
        /// </summary>
        public void SetRecordFile(string files) {
            if (this.IsWindowsPlatform()) {
                this.FailWithCode(125, "Component is busy.");
            }
            try {
                base.AreEventsSynchronized();
                EntryList added = CollectEntryPaths();
                StringTokenizer tokens = new StringTokenizer(files, "|");
                while (tokens.HasMoreTokens() && !base.IsAborted) {
                    this.ExtractItem(tokens.NextToken().Trim(), added);
                }
                if (base.IsAborted) {
                    this.Reset();
                }
            } catch (IOException ex) {
                FailWrapped(ex);
            }
        }
        /// <summary>
        /// Restores every default through the same setters, so Reset fails with 125 under the same
        /// condition they do. It also runs from ReleaseResources before the base release.
        /// </summary>
        public virtual void Reset() {
            SetArchivePath("");
            this.Entries.Clear();
            SetOptionFlags(0);
            base.SetQuiet(false);
            base.SetStreaming(false);
            SetDestination("");
            this.SetBasePath("");
            SetVerbose(true);
            SetKeepStructure(true);
            SetEncoding("");
            base.IsAborted = false;
        }
        public override void ReleaseResources(bool disposing) {
            this.Reset();
            base.ReleaseResources(disposing);
        }
        /// <summary>
        /// Returns true when any non-empty '|'-separated pattern matches. With resolve set, the
        /// directory parts of both pattern and path are rebuilt from FileNode.GetPath, and an
        /// IOException skips that pattern. The checks run in order: exact equality,
        /// directory-prefix patterns, patterns that have a folder part, then bare wildcard names.
        /// </summary>
        protected internal bool MatchesPattern(string path, string patterns, bool resolve) {
            StringTokenizer tokens = new StringTokenizer(patterns, "|");
            while (tokens.HasMoreTokens()) {
                string pattern = tokens.NextToken().Trim();
                if (pattern.Length == 0) {
                    continue;
                }
                if (resolve) {
                    if (this.GetDirectory(pattern) != "") {
                        try {
                            string folder = new FileNode(this.GetDirectory(pattern)).GetPath();
                            if (!IsDirectoryPath(folder)) {
                                folder = folder + ArchiveEngine.NativeSeparator;
                            }
                            pattern = folder + this.GetFileName(pattern);
                        } catch (IOException) {
                            continue;
                        }
                    }
                    if (this.GetDirectory(path) != "") {
                        try {
                            string folder = new FileNode(this.GetDirectory(path)).GetPath();
                            if (!IsDirectoryPath(folder)) {
                                folder = folder + ArchiveEngine.NativeSeparator;
                            }
                            path = folder + this.GetFileName(path);
                        } catch (IOException) {
                            continue;
                        }
                    }
                }
                if (this.PathEquals(path, pattern)) {
                    return true;
                }
                // A pattern ending in a separator matches everything beneath it: "tmp/" matches
                // "tmp/a.txt" by prefix, and the path "tmp" matches once a slash is appended.
                if (IsDirectoryPath(pattern)) {
                    if (pattern.Length <= path.Length) {
                        if (this.PathEquals(path.Substring(0, pattern.Length), pattern)) {
                            return true;
                        }
                    } else if (!IsDirectoryPath(path)) {
                        if (this.PathEquals(path + "\\", pattern) || this.PathEquals(path + "/", pattern)) {
                            return true;
                        }
                    }
                }
                string patternName = this.GetFileName(pattern);
                if (patternName != pattern) {
                    bool folderMatches = this.PathEquals(this.GetDirectory(pattern), this.GetDirectory(path))
                        || (KeepStructure && PathStartsWith(this.GetDirectory(path), this.GetDirectory(pattern)) && this.ToCharSequence(pattern));
                    if (folderMatches) {
                        string name = this.GetFileName(path);
                        if (name.Length > 0 && WildcardMatch(name, patternName)) {
                            return true;
                        }
                    }
                } else {
                    // A bare name with no wildcard characters can only match through the
                    // exact-equality test above.
                    if (this.ToCharSequence(pattern) && WildcardMatch(this.GetFileName(path), pattern)) {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Only the native separator is turned into '/', and case is ignored when IsSlashNative is
        /// false. In that case "A\b" equals "a/B" when '\' is native.
        /// </summary>
        protected internal bool PathEquals(string first, string second) {
            first = first.Replace(ArchiveEngine.NativeSeparator, '/');
            second = second.Replace(ArchiveEngine.NativeSeparator, '/');
            if (!ArchiveEngine.IsSlashNative) {
                first = first.ToUpper();
                second = second.ToUpper();
            }
            return first.Equals(second);
        }
        /// <summary>
        /// Unlike PathEquals, separators are left as they are; only case is folded when
        /// IsSlashNative is false.
        /// </summary>
        protected internal bool PathStartsWith(string path, string prefix) {
            if (!ArchiveEngine.IsSlashNative) {
                path = path.ToUpper();
                prefix = prefix.ToUpper();
            }
            return path.StartsWith(prefix);
        }
        protected internal bool WildcardMatch(string text, string pattern) {
            if (!ArchiveEngine.IsSlashNative) {
                text = text.ToUpper();
                pattern = pattern.ToUpper();
            }
            return WildcardMatcher.IsMatch(text, pattern);
        }
        /// <summary>
        /// True when the value contains '?', '*' or '&lt;'; callers use it to tell wildcard
        /// patterns from plain paths.
        /// </summary>
        protected internal bool ToCharSequence(string value) {
            for (int i = 0; i < value.Length; i++) {
                char c = value[i];
                if (c == '?' || c == '*' || c == '<') {
                    return true;
                }
            }
            return false;
        }
        protected internal bool IsArchiveFile(string path) {
            return new FileNode(path).IsPathValid();
        }
        /// <summary>
        /// A trailing '/' or '\' counts on every platform, and "" is false.
        /// </summary>
        protected internal bool IsDirectoryPath(string path) {
            if (path.Length == 0) {
                return false;
            }
            char last = path[path.Length - 1];
            return last == '/' || last == '\\';
        }
        protected internal bool IsWildcardDirectory(string path) {
            if (path.Length < 2) {
                return false;
            }
            char last = path[path.Length - 1];
            char beforeLast = path[path.Length - 2];
            return last == '*' && (beforeLast == '/' || beforeLast == '\\');
        }
        protected internal override bool SkipChecksum() {
            return true;
        }
        protected internal static int DefaultBlockSize = 256;
    }
}
