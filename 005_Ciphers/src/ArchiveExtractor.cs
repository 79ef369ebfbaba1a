namespace Ciphers {

#pragma warning disable 1591

internal abstract class ArchiveExtractor : ComponentBase2{
  protected internal string OutputDirectory = "";
  protected internal ObjectList Entries = new ObjectList();
  protected internal bool[] EntrySelected = new bool[0];
  protected internal string BasePath = "";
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
    T=false;
    bid=true;
  }

  public override void SetArchiveName(string newValue){
    if(base.IsBusy()){a(125, "Component is busy.");}
    try{
      CloseEntries();
      base.H();
      base.SetArchiveName(newValue);
    }catch(System.IO.IOException ex){O(ex);}
  }

  protected internal void CloseEntries(){
    for(int i = 0; i < Entries.GetCount(); i++){
      ((TarEntry)Entries.ItemAt(i)).SetSize(-1);
      ((TarEntry)Entries.ItemAt(i)).SetDataLength(-1);
    }
  }

  public void SetEntryName(int idx, string newValue){
    if(m==3){a(125, "Component is busy.");}
    try{
      if(m != 2){base.H(); CloseEntries();}
      if(!(idx >= 0 && idx < Entries.GetCount())){a(117, "Index out of range.");}
      ((TarEntry)Entries.ItemAt(idx)).SetGroupName(b(newValue));
    }catch(System.IO.IOException ex){O(ex);}
  }

    //////
    ///
    /// OPERATIONS METHODS
    /// 
    //////

  public void SetBasePath(string nv){
    if(base.IsBusy()){a(125, "Component is busy.");}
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
    if(base.IsBusy()){a(125, "Component is busy.");}
    OptionFlags=nv;
  }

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

  public string GetOptionsString(){
    string sOut = "";
    if ((OptionFlags & 2) == 2){sOut += "H";}
    if ((OptionFlags & 4) == 4){sOut += "S";}
    if ((OptionFlags & 32) == 32){sOut += "A";}
    if ((OptionFlags & 1) == 1){sOut += "R";}
    return sOut;
  }

  public bool GetOverwrite(){
    return T;
  }

  public void SetOverwrite(bool nv){
    T=nv;
  }

  public void SetRecurse(bool nv){
    bid=nv;
  }

  public bool IsRecursive(){
    return bid;
  }

  public void SetKeepFolders(bool nv){
    if(base.IsBusy()){a(125, "Component is busy.");}
    KeepFolders=nv;
  }

  public bool GetKeepFolders(){
    return KeepFolders;
  }

  public virtual void SetOutputDirectory(string nv){
    OutputDirectory = base.H(nv);
    if(nv != "" && !EndsWithSeparator(nv)){
      OutputDirectory += ComponentBase2.PlatformSeparator;
    }
  }

  public string GetOutputDirectory(){
    return OutputDirectory;
  }

  protected internal override string ResolveConfigValue(ConfigEntry rt){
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

  protected internal bool WriteFile(string sfn, string ssfn, StreamWrapper src, long dl, int mode){
    if(sfn != "" && base.j){
      sfn = OutputDirectory + sfn;
      M(sfn);
      if(FileExists(sfn)){
        if(!ssfn.EndsWith("/")){
          throw new CodecException(112, "Can't write file " + sfn + ": a directory of that name already exists." );
        }
        if(bhw){new FileEntry(sfn).TrySetLastWriteTicks(dl);}
        return true;
      }
    }
    try{
      return l(sfn, ssfn, src, dl, mode, false);
    }catch (System.IO.IOException te){
      O(te);
      return false;
    }
  }

  protected internal bool ShouldExtract(int i){
    if(((TarEntry)Entries.ItemAt(i)).GetLinkTarget() == ""){return false;}
    else if (((OptionFlags & ((TarEntry)Entries.ItemAt(i)).GetMode()) != 0)){return true;}
    else if(bij != ""){
      if(new FileEntry(((TarEntry)Entries.ItemAt(i)).GetLinkTarget()).FilePath() == new FileEntry(bij).FilePath()){return true;}
    }      
    return MatchesEntryPath(((TarEntry)Entries.ItemAt(i)).GetLinkTarget(), BasePath, true);
  }

  protected internal bool CanOpenSource(string filename, int index){
    if(((TarEntry)Entries.ItemAt(index)).GetOrCreateStream() != null){
      if(((TarEntry)Entries.ItemAt(index)).GetGroupName().Length == 0){
        throw new CodecException(124, "Must specify a compressed name when using the InputStream functionality.");
      }
      return false;
    }else if(filename == ""){
      return true;
    }else if(new FileEntry(filename).IsDirectory()){return false;}
    else{
      try{
        new ByteStreamReader(filename).A();
      }catch (System.IO.IOException){
        M("Could not open file for read.", 111, index, filename);
        return true;
      }
    }
    return false;
  }

  protected internal bool ComputeTotalSize(){
    if(base.IsBusy()){a(125, "Component is busy.");}
    base.H();
    bii=0;
    c=0;
    if(EntrySelected.Length < Entries.GetCount()){EntrySelected = new bool[Entries.GetCount()];}
    for(int i = 0; i < Entries.GetCount(); i++){
      if(((TarEntry)Entries.ItemAt(i)).GetGroupName() == ""){
        ((TarEntry)Entries.ItemAt(i)).SetGroupName(nx(((TarEntry)Entries.ItemAt(i)).GetLinkTarget()));
      }
      bool skip = ShouldExtract(i);
      EntrySelected[i] = !skip;
      if(!skip){
        if(((TarEntry)Entries.ItemAt(i)).GetOrCreateStream() != null){
          c += ((TarEntry)Entries.ItemAt(i)).GetOrCreateStream().BaseStream.Length;
        }else{
          c += ((TarEntry)Entries.ItemAt(i)).GetDataLength();
        } 
      }
    }
    return true;
  }

  protected internal override bool ProcessArchive(){
    if(base.IsBusy()){a(125, "Component is busy.");}
    base.H();
    if(!base.ProcessArchive()){return false;}
    return ComputeTotalSize();
  }

  private void ExtractEntries(bool rf){
    m=3;
    for(int i = 0; i < Entries.GetCount(); i++){
      if (bht){break;}
      bool[] bsBoolean = new bool[]{(!rf)?false:!EntrySelected[i]};
      this.S(i, bsBoolean);
      if((bsBoolean)[0]){continue;}
      if((((TarEntry)Entries.ItemAt(i)).GetMode() & OptionFlags) != 0){continue;}
      OnBeforeEntry(i);//////  subclass initialization
      try{
        if(GetOverwrite()){((TarEntry)Entries.ItemAt(i)).SetLinkTarget(nx(((TarEntry)Entries.ItemAt(i)).GetLinkTarget()));}
        ExtractEntry(i);
      }catch(CodecException ce){
        m=1;
        M(ce.GetDescription(), ce.GetCode(), i, ((TarEntry)Entries.ItemAt(i)).GetLinkTarget());
        m=3;
      }
      F(i);
    }
    m=1;
  }

  protected internal virtual void OnBeforeEntry(int idx){}//////  subclass initialization

  private void RunExtraction(bool rf, string fl){
    try{
      bht=false;
      if(base.IsBusy()){a(125, "Component is busy.");}
      if(m != 1){PrepareExtraction();}
      InitializeCounters();
      bii=0;
      c=0;
      if(rf){
        if(EntrySelected.Length < Entries.GetCount()){EntrySelected = new bool[Entries.GetCount()];}
        for(int i = 0; i < Entries.GetCount(); i++){
          EntrySelected[i] = MatchesEntryPath(((TarEntry)Entries.ItemAt(i)).GetGroupName(), fl, false) && !MatchesEntryPath(((TarEntry)Entries.ItemAt(i)).GetGroupName(), BasePath, false);
          if(EntrySelected[i]){c += ((TarEntry)Entries.ItemAt(i)).GetDataLength();}
        }
      }else{
        for(int i = 0; i < Entries.GetCount(); i++){
          c += ((TarEntry)Entries.ItemAt(i)).GetDataLength();
        }
      }
      ExtractEntries(rf);
      CompleteExtraction();
    }catch(System.Exception ex){
      Entries.Clear();
      base.H();
      O(ex);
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

  protected internal void AddDirectoryEntries(string fn, string sfn, ObjectList tree, FileEntry currDir, bool dr, bool br){    
    if(currDir == null){
      currDir = new FileEntry(fn);
      dr = currDir.IsDirectory();
    }
    string dirName = currDir.FilePath();
    if(bij != ""){
      if (new FileEntry(bij).FilePath() == dirName){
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
        string[] fo = ((FileEntry)currDir.Duplicate()).GetNameParts();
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

  protected internal virtual void AddEntry(){//////  subclass initialization
    Entries.Add(new TarEntry());
  }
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
  protected internal void ExtractSubdirectories(string fn, string sfn, string tfn, ObjectList tree){
    if (sfn == ""){sfn = ".";}
    string[] buffer = ((FileEntry)new FileEntry(sfn).Duplicate()).GetNameParts();
    string dirName = "";
    if (buffer == null){return;}
    for(int i = 0; i < buffer.Length; i++){
      if (bht){return;}
      d(0);
      dirName = sfn;
      char last = sfn[sfn.Length - 1];
      if (last != ComponentBase2.PlatformSeparator && last != '/'){ dirName += ComponentBase2.PlatformSeparator; }      
      dirName += buffer[i];
      FileEntry ch2 = new FileEntry(dirName);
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

  protected internal void ExtractPath(string filename, ObjectList tree){
    if (!HasWildcards(filename)){
      AddDirectoryEntries(filename, nx(filename), tree, null, false, KeepFolders);
    }else{
      ExtractSubdirectories(nx(filename), base.R(filename), "", tree);
    }
  }

  private ObjectList GetEntryPaths(){
    ObjectList ret = new ObjectList();
    for (int i = 0; i < Entries.GetCount(); i++){
      ret.Add(new FileEntry(((TarEntry)Entries.ItemAt(i)).GetLinkTarget()).FilePath());
    }
    return ret;
  }

  public void ExtractFiltered(string nv){
    if(base.IsBusy()){a(125, "Component is busy.");}
    try{
      base.H();
      ObjectList tree = GetEntryPaths();
      PathSegments fns = new PathSegments(nv, "|");
      while (fns.D() && !bht){
        ExtractPath(fns.M().Trim(), tree);
      }
      if(bht){ResetState();}
    }catch(System.IO.IOException ex){O(ex);}
  }

    //////
    ///
    /// RESET METHODS
    /// 
    //////

  public virtual void ResetState(){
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
    bht=false;
  }

  public override void Release(bool rt){
    ResetState();
    base.Release(rt);
  }

    //////
    ///
    /// FILTER METHODS
    /// 
    //////

  protected internal bool MatchesEntryPath(string horizon, string filter, bool expanded){
    PathSegments flags = new PathSegments(filter, "|");
    while (flags.D()){
      string currFilter = flags.M().Trim();
      if(currFilter.Length == 0){continue;}
      if(expanded){
        if(base.R(currFilter) != ""){
          try{
            string filterDir = new FileEntry(base.R(currFilter)).FilePath();
            if (!EndsWithSeparator(filterDir)){filterDir = filterDir + ComponentBase2.PlatformSeparator;}
            currFilter = filterDir + nx(currFilter);
          }catch(System.IO.IOException){ continue; }
        }
        if(base.R(horizon) != ""){
          try{
            string horizonDir = new FileEntry(base.R(horizon)).FilePath();
            if (!EndsWithSeparator(horizonDir)){horizonDir = horizonDir + ComponentBase2.PlatformSeparator;}
            horizon = horizonDir + nx(horizon);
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
      string filterexc = nx(currFilter);
      if(!filterexc.Equals(currFilter)){
        if (PathsEqual(base.R(currFilter), base.R(horizon)) ||
            (KeepFolders && PathStartsWith(base.R(horizon), base.R(currFilter)) &&
            HasWildcards(currFilter))){
          string rootfilter = nx(horizon);
          if (rootfilter.Length > 0){
            if (PathMatches(rootfilter, filterexc)){return true;}
          }
        }
      }else if(HasWildcards(currFilter) && PathMatches(nx(horizon), currFilter)){
        return true;
      }
    }
    return false;
  }

  protected internal bool PathsEqual(string s, string p){
    s = s.Replace(ComponentBase2.PlatformSeparator, '/');
    p = p.Replace(ComponentBase2.PlatformSeparator, '/');
    if(!ComponentBase2.o){
      s = s.ToUpper();
      p = p.ToUpper();
    }
    return (s.Equals(p));
  }

  protected internal bool PathStartsWith(string s, string p){
    if(!ComponentBase2.o){
      s = s.ToUpper();
      p = p.ToUpper();
    }
    return (s.StartsWith(p));
  }

  protected internal bool PathMatches(string s, string p){
    if(!ComponentBase2.o){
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

  protected internal bool FileExists(string myString){
    return new FileEntry(myString).IsDirectory();
  }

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

  protected internal static int BufferSize = 256;
}
#pragma warning restore 1591
}
