/*
 * Abstract extraction engine over a list of TarEntry items. It holds the extraction settings:
 * overwrite, recurse, output directory, base-path exclusions, option-flag mask and folder keeping.
 * It can build the entry list from file-system paths and "|"-separated wildcard filters
 * (ExtractFiltered → ExtractPath → ExtractSubdirectories/AddDirectoryEntries). Before a run,
 * ComputeTotalSize or RunExtraction marks the entries to extract and sums their byte totals.
 * ExtractEntries then walks Entries and hands each kept index to the subclass. Entries and the
 * parallel EntrySelected array are the shared state, and State moves to 3 during the loop and back
 * to 1 afterwards.
 */
namespace Ciphers {

#pragma warning disable 1591

/// <summary>
/// Subclasses supply per-index extraction (ExtractEntry), preparation when State is not 1, counter
/// setup before the loop and completion after it; OnBeforeEntry and AddEntry are optional hooks.
/// </summary>
internal abstract class ArchiveExtractor : ComponentBase2{
  protected internal bool Overwrite;
  protected internal bool Recurse;
  protected internal string OutputDirectory = "";
  /// <summary>
  /// Every item is cast to TarEntry throughout, so anything added here must be a TarEntry or
  /// derived from it.
  /// </summary>
  protected internal ObjectList Entries = new ObjectList();
  /// <summary>
  /// Parallel to Entries by index; it is only reallocated when shorter than Entries, so it may be
  /// longer but never shrinks.
  /// </summary>
  protected internal bool[] EntrySelected = new bool[0];
  protected internal string BasePath = "";
  /// <summary>
  /// Bitmask built by SetOptionsString; any entry whose mode shares a bit with it is skipped both
  /// by ShouldExtract and by the extraction loop.
  /// </summary>
  protected internal int OptionFlags=0;
  protected internal bool KeepFolders = true;
  internal int ProgressCount;
  internal int CurrentIndex;
  internal int LastIndex;
  internal bool IsPaused;
  internal bool IsCancelled;
  protected internal abstract void ExtractEntry(int idx);
  public abstract void Reset();
  public abstract void PrepareExtraction();
  protected internal abstract void InitializeCounters();
  protected internal abstract void CompleteExtraction();
  
  public ArchiveExtractor(object thisComp):base(thisComp){
    Overwrite=false;
    Recurse=true;
  }

  /// <summary>
  /// Refuses while busy, then invalidates entry sizes before the base reset so stale lengths are
  /// not reused under the new name; IOExceptions go to HandleException instead of propagating.
  /// </summary>
  public override void SetArchiveName(string newValue){
    if(base.IsBusy()){ThrowError(125, "Component is busy.");}
    try{
      CloseEntries();
      base.ResetState();
      base.SetArchiveName(newValue);
    }catch(System.IO.IOException ex){HandleException(ex);}
  }

  /// <summary>
  /// Marks every entry's size and data length as -1 but keeps the entries in the list.
  /// </summary>
  protected internal void CloseEntries(){
    for(int i = 0; i < Entries.GetCount(); i++){
      ((TarEntry)Entries.ItemAt(i)).SetSize(-1);
      ((TarEntry)Entries.ItemAt(i)).SetDataLength(-1);
    }
  }

  /// <summary>
  /// State 3 is the extraction loop, so renaming is refused there; any state other than 2 resets
  /// and invalidates sizes before the index is checked against 0..count-1 (error 117 otherwise).
  /// </summary>
  public void SetEntryName(int idx, string newValue){
    if(State==3){ThrowError(125, "Component is busy.");}
    try{
      if(State != 2){base.ResetState(); CloseEntries();}
      if(!(idx >= 0 && idx < Entries.GetCount())){ThrowError(117, "Index out of range.");}
      ((TarEntry)Entries.ItemAt(idx)).SetGroupName(b(newValue));
    }catch(System.IO.IOException ex){HandleException(ex);}
  }

    //////
    ///
    /// OPERATIONS METHODS
    /// 
    //////

  public void SetBasePath(string nv){
    // BasePath is a "|"-separated filter list whose matches are excluded by ShouldExtract and by
    // ExtractTo.
    if(base.IsBusy()){ThrowError(125, "Component is busy.");}
    BasePath=nv;
  }

  public string GetBasePath(){
    return BasePath;
  }

    //////
    ///
    /// SETTINGS METHODS
    /// 
    //////

  private void SetOptionFlags(int nv){
    if(base.IsBusy()){ThrowError(125, "Component is busy.");}
    OptionFlags=nv;
  }

  /// <summary>
  /// Tries ResultCode.I on the text first; if that throws, falls back to letters, case-insensitive:
  /// H=2, S=4, A=32, R=1, others ignored. Example: "hr" gives 2|1 = 3.
  /// </summary>
  private void SetOptionsString(string nv){
    try{
      SetOptionFlags(ResultCode.I(nv));
    }catch{
      int newSet = 0;
      nv = nv.ToUpper();
      if(nv.IndexOf('H') != -1){newSet |= 2;}
      if(nv.IndexOf('S') != -1){newSet |= 4;}
      if(nv.IndexOf('A') != -1){newSet |= 32;}
      if(nv.IndexOf('R') != -1){newSet |= 1;}
      SetOptionFlags(newSet);
    }
  }

  /// <summary>
  /// Reverse of the letter form in fixed order H,S,A,R; bits other than 1, 2, 4 and 32 are not
  /// shown. Example: 35 (32+2+1) gives "HAR".
  /// </summary>
  public string GetOptionsString(){
    string sOut = "";
    if ((OptionFlags & 2) == 2){sOut += "H";}
    if ((OptionFlags & 4) == 4){sOut += "S";}
    if ((OptionFlags & 32) == 32){sOut += "A";}
    if ((OptionFlags & 1) == 1){sOut += "R";}
    return sOut;
  }

  public bool GetOverwrite(){
    return Overwrite;
  }

  public void SetOverwrite(bool nv){
    Overwrite=nv;
  }

  public void SetRecurse(bool nv){
    Recurse=nv;
  }

  public bool IsRecursive(){
    return Recurse;
  }

  public void SetKeepFolders(bool nv){
    if(base.IsBusy()){ThrowError(125, "Component is busy.");}
    KeepFolders=nv;
  }

  public bool GetKeepFolders(){
    return KeepFolders;
  }

  /// <summary>
  /// Appends the platform separator unless the text is empty or already ends in '/' or '\', checked
  /// on the raw input. Example: "out" becomes "out" plus separator; "" stays "", so WriteFile then
  /// uses names unprefixed.
  /// </summary>
  public virtual void SetOutputDirectory(string nv){
    OutputDirectory = base.NormalizeSeparators(nv);
    if(nv != "" && !EndsWithSeparator(nv)){
      OutputDirectory += ComponentBase2.PlatformSeparator;
    }
  }

  public string GetOutputDirectory(){
    return OutputDirectory;
  }

  /// <summary>
  /// When rt.n() is true the current value is returned as text; otherwise the value from rt is
  /// applied and "" is returned. "ExtractFilesOnly" reads and writes the Overwrite flag; unknown
  /// names fall through to the base resolver.
  /// </summary>
  protected internal override string ApplyOption(Asn1Codec.ConnectionOptions7 rt){
    if(rt.x("excludedattributes")){
      if (rt.n()){
        return GetOptionsString();
      }else{
        SetOptionsString(rt.H());
      }
    } else if(rt.x("GuiAvailable")){
      if (rt.n()){
        return s().ToString();
      }else{
        X(rt.b());
      }
    } else if(rt.x("ExtractFilesOnly")){
      if (rt.n()){
        return GetOverwrite().ToString();
      }else{
        SetOverwrite(rt.b());
      }
    } else {
        return base.ResolveConfigValue(rt);
    }
    return "";
  }

  /// <summary>
  /// With a non-empty name and WriteToFile set, the name is prefixed with OutputDirectory and its
  /// parents are created. If it is an existing directory, error 112 is raised unless the archive
  /// name ends in "/", in which case only the timestamp may be set to dl and true is returned
  /// without extracting.
  /// </summary>
  protected internal bool WriteFile(string sfn, string ssfn, StreamWrapper src, long dl, int mode){
    if(sfn != "" && base.WriteToFile){
      sfn = OutputDirectory + sfn;
      CreateParentDirectories(sfn);
      if(FileExists(sfn)){
        if(!ssfn.EndsWith("/")){
          throw new CodecException(112, "Can't write file " + sfn + ": a directory of that name already exists." );
        }
        if(PreserveModifiedTime){new Asn1Codec.FileItem(sfn).SetLastWriteTicks(dl);}
        return true;
      }
    }
    try{
      // IOExceptions are routed to HandleException and reported as false rather than thrown.
      return ExtractEntry(sfn, ssfn, src, dl, mode, false);
    }catch (System.IO.IOException te){
      HandleException(te);
      return false;
    }
  }

  /// <summary>
  /// True means the entry is left out (ComputeTotalSize stores the negation). Checks run in order:
  /// empty link target, mode bits in OptionFlags, the archive file itself, then a match against
  /// BasePath with expanded paths.
  /// </summary>
  protected internal bool ShouldExtract(int i){
    if(((TarEntry)Entries.ItemAt(i)).GetLinkTarget() == ""){return false;}
    else if (((OptionFlags & ((TarEntry)Entries.ItemAt(i)).GetMode()) != 0)){return true;}
    else if(ArchiveName != ""){
      if(new Asn1Codec.FileItem(((TarEntry)Entries.ItemAt(i)).GetLinkTarget()).GetPath() == new Asn1Codec.FileItem(ArchiveName).GetPath()){return true;}
    }      
    return MatchesEntryPath(((TarEntry)Entries.ItemAt(i)).GetLinkTarget(), BasePath, true);
  }

  /// <summary>
  /// Throws 124 when a stream-backed entry has no group name. Returns true for an empty file name
  /// or when the file cannot be opened (after ReportError 111), and false for directories, readable
  /// files and valid stream entries.
  /// </summary>
  protected internal bool CanOpenSource(string filename, int index){
    if(((TarEntry)Entries.ItemAt(index)).GetOrCreateStream() != null){
      if(((TarEntry)Entries.ItemAt(index)).GetGroupName().Length == 0){
        throw new CodecException(124, "Must specify a compressed name when using the InputStream functionality.");
      }
      return false;
    }else if(filename == ""){
      return true;
    }else if(new Asn1Codec.FileItem(filename).IsDirectory()){return false;}
    else{
      try{
        new ByteStreamReader(filename).A();
      }catch (System.IO.IOException){
        ReportError("Could not open file for read.", 111, index, filename);
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Fills missing group names from the link target without its drive prefix, then records
  /// selection and sums TotalBytes. Stream entries add their stream length, others their data
  /// length; e.g. data length 100 plus stream length 50 gives 150.
  /// </summary>
  protected internal bool ComputeTotalSize(){
    if(base.IsBusy()){ThrowError(125, "Component is busy.");}
    base.ResetState();
    Position=0;
    TotalBytes=0;
    if(EntrySelected.Length < Entries.GetCount()){EntrySelected = new bool[Entries.GetCount()];}
    for(int i = 0; i < Entries.GetCount(); i++){
      if(((TarEntry)Entries.ItemAt(i)).GetGroupName() == ""){
        ((TarEntry)Entries.ItemAt(i)).SetGroupName(StripDrivePrefix(((TarEntry)Entries.ItemAt(i)).GetLinkTarget()));
      }
      bool skip = ShouldExtract(i);
      EntrySelected[i] = !skip;
      if(!skip){
        if(((TarEntry)Entries.ItemAt(i)).GetOrCreateStream() != null){
          TotalBytes += ((TarEntry)Entries.ItemAt(i)).GetOrCreateStream().BaseStream.Length;
        }else{
          TotalBytes += ((TarEntry)Entries.ItemAt(i)).GetDataLength();
        } 
      }
    }
    return true;
  }

  protected internal override bool ProcessArchive(){
    if(base.IsBusy()){ThrowError(125, "Component is busy.");}
    base.ResetState();
    // Selection is only computed when the base processing succeeded.
    if(!base.ProcessArchive()){return false;}
    return ComputeTotalSize();
  }

  /// <summary>
  /// When rf is set, each index gets a one-element flag preset to true if the entry is unselected,
  /// and RequestChoice may change it; true skips the entry. An abort stops before the next entry,
  /// and NotifyStep runs for each attempted entry, failed ones included.
  /// </summary>
  private void ExtractEntries(bool rf){
    State=3;
    for(int i = 0; i < Entries.GetCount(); i++){
      if (Aborted){break;}
      bool[] bsBoolean = new bool[]{(!rf)?false:!EntrySelected[i]};
      this.RequestChoice(i, bsBoolean);
      if((bsBoolean)[0]){continue;}
      if((((TarEntry)Entries.ItemAt(i)).GetMode() & OptionFlags) != 0){continue;}
      OnBeforeEntry(i);//////  subclass initialization
      try{
        // With Overwrite set, the link target loses its drive prefix before the subclass extracts
        // it.
        if(GetOverwrite()){((TarEntry)Entries.ItemAt(i)).SetLinkTarget(StripDrivePrefix(((TarEntry)Entries.ItemAt(i)).GetLinkTarget()));}
        ExtractEntry(i);
      }catch(CodecException ce){
        // State drops to 1 while the error is reported and is restored to 3 so the loop continues
        // with the next entry.
        State=1;
        ReportError(ce.GetDescription(), ce.GetCode(), i, ((TarEntry)Entries.ItemAt(i)).GetLinkTarget());
        State=3;
      }
      NotifyStep(i);
    }
    State=1;
  }

  protected internal virtual void OnBeforeEntry(int idx){}//////  subclass initialization

  /// <summary>
  /// In filtered mode an entry is selected when its group name matches fl and does not match
  /// BasePath, and only selected bytes are totalled. Otherwise every entry is counted and
  /// EntrySelected is not read. Any exception clears Entries and resets state, so the list must be
  /// rebuilt.
  /// </summary>
  private void RunExtraction(bool rf, string fl){
    try{
      Aborted=false;
      if(base.IsBusy()){ThrowError(125, "Component is busy.");}
      if(State != 1){PrepareExtraction();}
      InitializeCounters();
      Position=0;
      TotalBytes=0;
      if(rf){
        if(EntrySelected.Length < Entries.GetCount()){EntrySelected = new bool[Entries.GetCount()];}
        for(int i = 0; i < Entries.GetCount(); i++){
          EntrySelected[i] = MatchesEntryPath(((TarEntry)Entries.ItemAt(i)).GetGroupName(), fl, false) && !MatchesEntryPath(((TarEntry)Entries.ItemAt(i)).GetGroupName(), BasePath, false);
          if(EntrySelected[i]){TotalBytes += ((TarEntry)Entries.ItemAt(i)).GetDataLength();}
        }
      }else{
        for(int i = 0; i < Entries.GetCount(); i++){
          TotalBytes += ((TarEntry)Entries.ItemAt(i)).GetDataLength();
        }
      }
      ExtractEntries(rf);
      CompleteExtraction();
    }catch(System.Exception ex){
      Entries.Clear();
      base.ResetState();
      HandleException(ex);
    }
  }

  public virtual void Extract(){
    RunExtraction(false, "");
  }

  public virtual void ExtractTo(string fl) {
    RunExtraction(true, fl);
  }

    //////
    ///
    /// BUILD ARCHIVED FOLDER STRUCTURE
    /// 
    //////

  protected internal void AddDirectoryEntries(string fn, string sfn, ObjectList tree, Asn1Codec.FileItem currDir, bool dr, bool br){    
    // A top-level call passes a null currDir and derives it and the directory flag from fn. Paths
    // already in tree and the archive file itself are never added. A directory gets an entry only
    // with a non-empty archive name, plus a trailing '/'. When both dr and br are set, children
    // are visited recursively.
    if(currDir == null){
      currDir = new Asn1Codec.FileItem(fn);
      dr = currDir.IsDirectory();
    }
    string dirName = currDir.GetPath();
    if(ArchiveName != ""){
      if (new Asn1Codec.FileItem(ArchiveName).GetPath() == dirName){
        return;
      }
    }
    if (!tree.Contains(dirName)){
      if(!dr || sfn.Length > 0){
        AddEntry();
        if(dr && !EndsWithSeparator(sfn)){sfn = sfn + '/';}
        ((TarEntry)Entries.ItemAt(Entries.GetCount()-1)).SetGroupName(sfn);
        ((TarEntry)Entries.ItemAt(Entries.GetCount()-1)).SetLinkTarget(fn);
        int mode = N(currDir, dr);
        ((TarEntry)Entries.ItemAt(Entries.GetCount()-1)).SetMode(new ResultCode(mode).I());
        
      }
      if (dr && br){
        string[] fo = ((Asn1Codec.FileItem)currDir.Duplicate()).GetColumnNames();
        // A null child listing ends the walk for this directory without error.
        if(fo == null){
          return;
        }
        for(int i = 0; i < fo.Length; i++){
          string fnt = AppendSeparator(fn) + fo[i];
          string sfnt = AppendSeparator(sfn) + fo[i];
          AddDirectoryEntries(fnt, sfnt, tree, null, false, br);
        }
      }
    }
  }

  /// <summary>
  /// The code after this call casts the last item to TarEntry, so overrides must append exactly one
  /// TarEntry-compatible item.
  /// </summary>
  protected internal virtual void AddEntry(){//////  subclass initialization
    Entries.Add(new TarEntry());
  }
  /// <summary>
  /// Empty stays empty, so child names at the archive root get no leading separator; "a" becomes
  /// "a" plus separator.
  /// </summary>
  private static string AppendSeparator(string s){
    if (s.Length == 0){
      return "";
    }
    char last = s[s.Length - 1];
    if (last == ComponentBase2.PlatformSeparator || last == '/'){
      return s;
    } else{
      return s + ComponentBase2.PlatformSeparator;
    }
  }
  /// <summary>
  /// Lists directory sfn ("." when empty) and matches each bare child name against pattern fn. tfn
  /// accumulates the archive-relative prefix with '/'. Subdirectories are entered only when
  /// KeepFolders is set, and Aborted is checked before every child.
  /// </summary>
  protected internal void ExtractSubdirectories(string fn, string sfn, string tfn, ObjectList tree){
    if (sfn == ""){sfn = ".";}
    string[] buffer = ((Asn1Codec.FileItem)new Asn1Codec.FileItem(sfn).Duplicate()).GetColumnNames();
    string dirName = "";
    if (buffer == null){return;}
    for(int i = 0; i < buffer.Length; i++){
      if (Aborted){return;}
      d(0);
      dirName = sfn;
      char last = sfn[sfn.Length - 1];
      if (last != ComponentBase2.PlatformSeparator && last != '/'){ dirName += ComponentBase2.PlatformSeparator; }      
      dirName += buffer[i];
      Asn1Codec.FileItem ch2 = new Asn1Codec.FileItem(dirName);
      bool isDir = ch2.IsDirectory();
      if (isDir){
        if (KeepFolders){
          if(PathMatches(buffer[i], fn)){
            AddDirectoryEntries(dirName, tfn + buffer[i] + '/', tree, ch2, isDir, false);
          }
          ExtractSubdirectories(fn, dirName, tfn + buffer[i] + '/', tree);
        }
      }else {
        if(PathMatches(buffer[i], fn)){
          AddDirectoryEntries(dirName, tfn + buffer[i], tree, ch2, isDir, false);
        }
      }
    }
  }

  /// <summary>
  /// A name without wildcards is added directly, recursing when KeepFolders is set; a wildcard name
  /// is matched inside its parent directory instead.
  /// </summary>
  protected internal void ExtractPath(string filename, ObjectList tree){
    if (!HasWildcards(filename)){
      AddDirectoryEntries(filename, StripDrivePrefix(filename), tree, null, false, KeepFolders);
    }else{
      ExtractSubdirectories(StripDrivePrefix(filename), base.GetDirectoryName(filename), "", tree);
    }
  }

  /// <summary>
  /// Normalized paths of the current link targets, used as the tree so files already listed are not
  /// added twice.
  /// </summary>
  private ObjectList GetEntryPaths(){
    ObjectList ret = new ObjectList();
    for (int i = 0; i < Entries.GetCount(); i++){
      ret.Add(new Asn1Codec.FileItem(((TarEntry)Entries.ItemAt(i)).GetLinkTarget()).GetPath());
    }
    return ret;
  }

  /// <summary>
  /// Each "|"-separated piece is trimmed and added in turn; e.g. "a.txt | docs" handles "a.txt"
  /// then "docs". An abort midway resets the whole configuration.
  /// </summary>
  public void ExtractFiltered(string nv){
    if(base.IsBusy()){ThrowError(125, "Component is busy.");}
    try{
      base.ResetState();
      ObjectList tree = GetEntryPaths();
      PathSegments fns = new PathSegments(nv, "|");
      while (fns.D() && !Aborted){
        ExtractPath(fns.M().Trim(), tree);
      }
      if(Aborted){ResetState();}
    }catch(System.IO.IOException ex){HandleException(ex);}
  }

    //////
    ///
    /// RESET METHODS
    /// 
    //////

  public virtual void ResetState(){
    // Restores every setting to its default and empties the entry list and archive name.
    Open("");
    Entries.Clear();
    SetOptionFlags(0);
    base.D(false);
    S(false);
    SetBasePath("");
    SetOutputDirectory("");
    SetRecurse(true);
    SetKeepFolders(true);
    Q("");
    Aborted=false;
  }

  public override void CheckInterrupt(bool rt){
    ResetState();
    base.Release(rt);
  }

    //////
    ///
    /// FILTER METHODS
    /// 
    //////

  protected internal bool MatchesEntryPath(string horizon, string filter, bool expanded){
    // Tries each non-empty "|" filter. In expanded mode filter and horizon become normalized
    // directory plus drive-stripped path, and an IOException skips that filter. Matches are exact
    // equality, or prefix for filters ending in a separator ("docs/" matches "docs/a.txt", and
    // "docs" matches "docs/"). Otherwise a wildcard match is made, gated by directories when the
    // filter had a drive prefix.
    PathSegments flags = new PathSegments(filter, "|");
    while (flags.D()){
      string currFilter = flags.M().Trim();
      if(currFilter.Length == 0){continue;}
      if(expanded){
        if(base.GetDirectoryName(currFilter) != ""){
          try{
            string filterDir = new Asn1Codec.FileItem(base.GetDirectoryName(currFilter)).GetPath();
            if (!EndsWithSeparator(filterDir)){filterDir = filterDir + ComponentBase2.PlatformSeparator;}
            currFilter = filterDir + StripDrivePrefix(currFilter);
          }catch(System.IO.IOException){ continue; }
        }
        if(base.GetDirectoryName(horizon) != ""){
          try{
            string horizonDir = new Asn1Codec.FileItem(base.GetDirectoryName(horizon)).GetPath();
            if (!EndsWithSeparator(horizonDir)){horizonDir = horizonDir + ComponentBase2.PlatformSeparator;}
            horizon = horizonDir + StripDrivePrefix(horizon);
          }catch(System.IO.IOException){ continue; }
        }
      }      
      if(PathsEqual(horizon, currFilter)){return true;}
      if (EndsWithSeparator(currFilter)){
        if (currFilter.Length <= horizon.Length){
          if (PathsEqual(ByteConverter.Substring(horizon, 0, currFilter.Length), currFilter)){return true;}
        }else if (!EndsWithSeparator(horizon)){
          if (PathsEqual(horizon + "\\", currFilter) ||
            PathsEqual(horizon + "/", currFilter)){return true;}
        }
      }
      string filterexc = StripDrivePrefix(currFilter);
      if(!filterexc.Equals(currFilter)){
        if (PathsEqual(base.GetDirectoryName(currFilter), base.GetDirectoryName(horizon)) ||
            (KeepFolders && PathStartsWith(base.GetDirectoryName(horizon), base.GetDirectoryName(currFilter)) &&
            HasWildcards(currFilter))){
          string rootfilter = StripDrivePrefix(horizon);
          if (rootfilter.Length > 0){
            if (PathMatches(rootfilter, filterexc)){return true;}
          }
        }
      }else if(HasWildcards(currFilter) && PathMatches(StripDrivePrefix(horizon), currFilter)){
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Compares with the platform separator mapped to '/' and, where that separator is not '/',
  /// case-insensitively; there "A\b" equals "a/B".
  /// </summary>
  protected internal bool PathsEqual(string s, string p){
    s = s.Replace(ComponentBase2.PlatformSeparator, '/');
    p = p.Replace(ComponentBase2.PlatformSeparator, '/');
    if(!ComponentBase2.IsSlashSeparator){
      s = s.ToUpper();
      p = p.ToUpper();
    }
    return (s.Equals(p));
  }

  /// <summary>
  /// Unlike PathsEqual, separators are not mapped, only case is folded.
  /// </summary>
  protected internal bool PathStartsWith(string s, string p){
    if(!ComponentBase2.IsSlashSeparator){
      s = s.ToUpper();
      p = p.ToUpper();
    }
    return (s.StartsWith(p));
  }

  protected internal bool PathMatches(string s, string p){
    if(!ComponentBase2.IsSlashSeparator){
      s = s.ToUpper();
      p = p.ToUpper();
    }
    return QU.s(s, p);
  }

  private char ToUpperChar(char c){
    if(c >= 'a' && c <= 'z'){
      return (char)(c - 32);
    }else{
      return c;
    }
  }

  /// <summary>
  /// '?', '*' and '&lt;' count as wildcard characters.
  /// </summary>
  protected internal bool HasWildcards(string filter){
    for (int i = 0; i < filter.Length;i++){
      switch(filter[i]){
        case '?':
        case '*':
        case '<': return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Returns the IsDirectory result, so it is true only for an existing directory.
  /// </summary>
  protected internal bool FileExists(string myString){
    return new Asn1Codec.FileItem(myString).IsDirectory();
  }

  /// <summary>
  /// Accepts both '/' and '\' on any platform; empty text gives false.
  /// </summary>
  protected internal bool EndsWithSeparator(string s){
    if(s.Length == 0){return false;}
    char c = s[s.Length-1];
    return (c == '/' || c == '\\');
  }
  protected internal bool IsRecursivePattern(string s){
    if(s.Length < 2){return false;}
    char c = s[s.Length-1];
    char previous = s[s.Length - 2];
    return (c == '*' && (previous == '/' || previous == '\\'));
  }

    //////
    ///
    /// OTHER METHODS
    /// 
    //////

  protected internal override bool ShouldTrackPosition(){return true;}

  /// <summary>
  /// Static, so one value is shared by all instances.
  /// </summary>
  protected internal static int BufferSize = 256;
}
#pragma warning restore 1591
}
