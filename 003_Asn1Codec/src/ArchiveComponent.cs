using System;
using System.Collections;

namespace Asn1Codec
{
  internal abstract class ArchiveComponent : ArchiveBase
  {

    protected internal static int BufferSize2 = 256;
    protected internal string baseDirectory = "";
    protected internal bool overwrite;
    protected internal EntryList entries = new EntryList();
    protected internal bool[] entryProcessed = new bool[0];

    protected internal string extractFolder = "";
    protected internal int selectionFlags = 0;

    internal bool recursive;
    internal string archiveName2;
    internal int fileCount;
    internal bool preserveDates;
    internal int entryIndex;
    internal bool stopOnError;
    internal bool isOpen2;
    internal int bufferCount;
    internal bool isCompressed;
    internal string tempName;
    internal bool hasPassword;
    internal int totalSize2;

    private bool extractFilesOnly = false;

    protected internal abstract void ProcessEntry(int index);
    public abstract void InitializeEntries();
    public abstract void CompleteEntries();
    protected internal abstract void PrepareRun();
    protected internal abstract void OnCompleted();

    public ArchiveComponent(object owner)
      : base(owner)
    {
      DefaultOverwriteAnswer = true;
      overwrite = true;
    }

    public override void SetFileName(string name) 
	 {
      if (base.IsBusy())
      {
        ThrowError(125, "Component is busy.");
      }
      try
      {
        GetLevel();
        base.GetCompressionId();
        base.SetFileName(name);
      }
      catch (System.IO.IOException ex)
      {
        ThrowWrapped(ex);
      }
    }

    protected internal void GetLevel()
    {
      for (int i = 0; i < entries.ItemCount(); i++)
      {
        ((TarHeader)entries.GetItem(i)).SetDataOffset(-1L);
        ((TarHeader)entries.GetItem(i)).SetDataLength(-1L);
      }
    }

    public void SetEntryName(int index, string name)
    {
      if (State == 3)
      {
        ThrowError(125, "Component is busy.");
      }
      try
      {
        if (State != 2)
        {
          base.GetCompressionId();
          GetLevel();
        }
        if (!(index >= 0 && index < entries.ItemCount()))
        {
          ThrowError(117, "Index out of range.");
        }
        ((TarHeader)entries.GetItem(index)).SetName(base.GetFileNameOnly(name));
      }
      catch (System.IO.IOException ex)
      {
        ThrowWrapped(ex);
      }
    }

    // Options
    public void SetOverwrite6(bool value)
    {
      if (base.IsBusy())
        ThrowError(125, "Component is busy.");
      overwrite = value;
    }
    public bool GetBuffer()
    {
      return overwrite;
    }

    /// <summary>
    /// Builds the letter form in the order H, S, A, R from the same bits. For example, mask 35
    /// gives "AR".
    /// </summary>
    public string IsIndenting()
    {
      string attributes = "";
      if ((selectionFlags & 2) == 2)
        attributes = attributes + "H";
      if ((selectionFlags & 4) == 4)
        attributes = attributes + "S";
      if ((selectionFlags & 32) == 32)
        attributes = attributes + "A";
      if ((selectionFlags & 1) == 1)
        attributes = attributes + "R";

      return attributes;
    }

    public bool GetCompressionId()
    {
      return extractFilesOnly;
    }
    public void SetAborted(bool value)
    {
      extractFilesOnly = value;
    }

    public void SetActive3(bool value)
    {
      DefaultOverwriteAnswer = value;
    }
    public bool GetFileHashAlgorithm()
    {
      return DefaultOverwriteAnswer;
    }

    public void SetComment(string value)
    {
      if (base.IsBusy())
        ThrowError(125, "Component is busy.");
      extractFolder = value;
    }

    public string GetSyncFlag()
    {
      return extractFolder as string;
    }

    private void SetSelectionFlags(int flags)
    {
      if (base.IsBusy())
      {
        ThrowError(125, "Component is busy.");
      }
      selectionFlags = flags;
    }

    /// <summary>
    /// The value is first parsed as a number. If that fails, it is read as letters H, S, A and R,
    /// which map to bits 2, 4, 32 and 1. For example, "HR" gives 3.
    /// </summary>
    private void SetExcludedAttributes(string value)
    {
      try
      {
        int flags = EntryAttributes.Y(value);
        SetSelectionFlags(flags);
        return;
      } 
      catch (System.Exception) { }

      int num = 0;

      value = GeneralSettings.A<string>(value, 'ʳ', 749);
      if (EntryAttributes.T<string>(value, 'H', 390, 'Ɵ') != -1)
      {
        num |= 2;
      }
      if (EntryAttributes.T<string>(value, 'S', 980, 'ύ') != -1)
      {
        num |= 4;
      }
      if (EntryAttributes.T<string>(value, 'A', 23, '\u000E') != -1)
      {
        num |= 32;
      }
      if (EntryAttributes.T<string>(value, 'R', 515, 'Ț') != -1)
      {
        num |= 1;
      }

      SetSelectionFlags(num);
    }

    public virtual void SetBaseDirectory(string path)
    {
      baseDirectory = GetRelativePath(path);
      // A trailing separator is appended unless the path is empty or already ends in one, so later
      // concatenation yields "base\name".
      if (!((XmlName.AreEqual<string, string>(path, "", 747, 668) || SetInputPath(path))))
      {
        baseDirectory += ArchiveBase.AltSeparatorChar;
      }
    }

    public string IsBusy()
    {
      return baseDirectory;
    }

    protected internal override string ApplySetting(IConfigReader setting)
    {
      if (setting.X("excludedattributes"))
      {
        if (setting.t())
        {
          return (IsIndenting()).ToString();
        }
        SetExcludedAttributes(setting.b());
        return "";
      }
      if (setting.X("GuiAvailable"))
      {
        if (setting.t())
        {
          return (DF()).ToString();
        }
        Z(setting.u());
        return "";
      }
      if (setting.X("ExtractFilesOnly"))
      {
        if (setting.t())
        {
          return this.GetCompressionId().ToString();
        }
        SetAborted(setting.u());
        return "";
      }
      return base.ApplySetting(setting);
    }

    protected internal bool WriteFile(string path, string entryName, StreamAdapter source, long modified, int mode)
    {
      // When path is empty or disk output is off, the write goes straight to ExtractEntry. An
      // existing directory counts as success only for a directory entry (name ending in "/"),
      // optionally with its time restored.
      if (!(XmlName.AreEqual<string, string>(path, "", 895, 776) || !WriteToFile))
      {
        path = AtomFeed.ConcatValues<string, string>(baseDirectory, path, 783, 822);
        EnsureDirectory(path);
        if (GetFileNameOnly(path))
        {
          if (!Poly1305Mac.EndsWithText<string, string>(entryName, "/", 'ƚ', 'Ʋ'))
          {
            throw new OpmlException(0x70, MessageFormatter.Format<string, string, string>("Can't write file ", path, ": a directory of that name already exists.", 274, 'ų'));
          }
          if (PreserveModifiedTime)
          {
            new FileSource2(path).N(modified);
          }
          return true;
        }
      }
      bool result;
      try
      {
        result = ExtractEntry(path, entryName, source, modified, mode, false);
      }
      catch (System.IO.IOException e)
      {
        ThrowWrapped(e);
        return false;
      }
      return result;
    }

    protected internal bool SetTypeOfService(int index)
    {
      // An entry with no source path, such as one fed from a stream, is never skipped here.
      if (XmlName.AreEqual<string, string>(((TarHeader)entries.GetItem(index)).GetFullPath(), "", 270, 377))
      {
        return false;
      }

      // The uid field holds the entry's attribute bits (set in CollectFiles). Any overlap with the
      // excluded mask skips the entry.
      if ((selectionFlags & ((TarHeader)entries.GetItem(index)).GetUid()) != 0)
      {
        return true;
      }

      // The archive being written is never added to itself. Both paths are resolved first so that
      // different spellings of the same file compare equal.
      if (!XmlName.AreEqual<string, string>(fileName, "", 710, 689))
      {
        string entryPath = new FileSource2(((TarHeader)entries.GetItem(index)).GetFullPath()).xy();
        string outputPath = new FileSource2(fileName).xy();
        if (XmlName.AreEqual<string, string>(entryPath, outputPath, 421, 466))
        {
          return true;
        }
      }
      
      return IsExcluded(((TarHeader)entries.GetItem(index)).GetFullPath(), extractFolder, true);
    }

    protected internal bool CheckSourceReadable(string path, int index)
    {
      FileStreamReader stream;
      if (((TarHeader)entries.GetItem(index)).GetReadableSource() != null)
      {
        // A stream source needs an archive entry name, because there is no file path to derive one
        // from.
        if (StringUtil.LengthOf<string>(((TarHeader)entries.GetItem(index)).GetDnTag(), 660, 695) == 0)
        {
          throw new OpmlException(124, "Must specify a compressed name when using the InputStream functionality.");
        }
        else
        {
          return false;
        }
      }
      else if (XmlName.AreEqual<string, string>(path, "", 940, 987))
      {
        return true;
      }
      else
      {
        // A directory source needs no read check.
        if (new FileSource2(path).xp())
        {
          return false;
        }
        try
        {
          stream = new FileStreamReader(path);
          stream.Close();
        }
        catch (System.IO.IOException)
        {
          ConfirmAction("Could not open file for read.", 111, index, path);
          return true;
        }
        return false;
      }
    }

    // Member operations

    protected internal bool PrepareEntries()
    {
      if (base.IsBusy())
      {
        ThrowError(125, "Component is busy.");
      }
      base.GetCompressionId();

      lastOffset = 0;
      totalSize = 0;
      bool skipped;
      // The flag array is grown to fit before any flag is written. entryProcessed[i] is true when
      // the entry will be written.
      if (entryProcessed.Length < entries.ItemCount())
      {
        entryProcessed = new bool[entries.ItemCount()];
      }

      for (int i = 0; i < entries.ItemCount(); i++)
      {
        if (XmlName.AreEqual<string, string>(((TarHeader)entries.GetItem(i)).GetDnTag(), "", 1000, 927))
        {
          ((TarHeader)entries.GetItem(i)).SetName(GetFileNameFromPath(((TarHeader)entries.GetItem(i)).GetFullPath()));
        }

        skipped = SetTypeOfService(i);
        entryProcessed[i] = !skipped;
        if (!(skipped))
        {
          // Stream-backed entries count their stream length toward the total. File entries use
          // their recorded data length, which GetLevel resets to -1 when the file name is set.
          if (((TarHeader)entries.GetItem(i)).GetReadableSource() != null)
          {
            totalSize += SessionKeyPacket.GetStreamLength<System.IO.Stream>(((TarHeader)entries.GetItem(i)).GetReadableSource().BaseStream, 16, 1);
          }
          else
          {
            totalSize += ((TarHeader)entries.GetItem(i)).GetDataLength();
          }
        }
      }
      return true;
    }

    protected internal override bool ExecuteOperation()
    {
      if (base.IsBusy())
      {
        ThrowError(125, "Component is busy.");
      }
      base.GetCompressionId();
      if (!(base.ExecuteOperation()))
      {
        return false;
      }
      else
      {
        return PrepareEntries();
      }
    }

    private void ProcessEntries(bool selectedOnly)
    {
      int i;

      State = 3;

      for (i = 0; i < entries.ItemCount(); i++)
      {
        if (Cancelled)
        {
          break;
        }

        // A one-element array lets NotifyPassword change the skip decision for this entry. It
        // starts as "not selected" only when running a selective extraction.
        bool[] bArr = { false };
        if (selectedOnly != false)
        {
          bArr[0] = !entryProcessed[i];
        }
        NotifyPassword(i, bArr);
        if (bArr[0])
        {
          continue;
        }
        // Entries whose attribute bits overlap the excluded-attribute mask are skipped, even if
        // they were selected by name.
        if ((((TarHeader)entries.GetItem(i)).GetUid() & selectionFlags) != 0)
        {
          continue; // we don't want to process this file
        }

        this.OnEntryStarting(i);
        try
        {
          if (GetCompressionId())
          {
            ((TarHeader)entries.GetItem(i)).SetFullPath(GetFileNameFromPath(((TarHeader)entries.GetItem(i)).GetFullPath()));
          }
          ProcessEntry(i);
        }
        catch (OpmlException e)
        {
          State = 1;
          ConfirmAction(e.FormatMessage(), e.GetCode(), i, ((TarHeader)entries.GetItem(i)).GetFullPath());
          State = 3;
        }
        NotifyPercentDone(i);
      }
      State = 1;
    }

    protected internal virtual void OnEntryStarting(int index)
    {
    }

    private void RunExtraction(bool selectedOnly, string patterns)
    {
      try
      {
        Cancelled = false;

        if (base.IsBusy())
        {
          ThrowError(125, "Component is busy.");
        }

        if (State != 1)
        {
          CompleteEntries();
        }
        this.PrepareRun();

        lastOffset = 0;
        totalSize = 0;

        if (selectedOnly)
        {
          // The flag array is only grown, never shrunk. Slots beyond ItemCount can keep stale
          // values, but they are never read because loops stop at ItemCount.
          if (entryProcessed.Length < entries.ItemCount())
          {
            entryProcessed = new bool[entries.ItemCount()];
          }

          for (int i = 0; i < entries.ItemCount(); i++)
          {
            // An entry is selected only when it matches one of the requested patterns and matches
            // none of the exclusion patterns in extractFolder. Entry names are compared unresolved
            // (resolve is false) because they are names inside the archive, not disk paths.
            entryProcessed[i] = IsExcluded(((TarHeader)entries.GetItem(i)).GetDnTag(), patterns, false) && !IsExcluded(((TarHeader)entries.GetItem(i)).GetDnTag(), extractFolder, false);

            if (entryProcessed[i])
            {
              totalSize += ((TarHeader)entries.GetItem(i)).GetDataLength();
            }
          }
        }
        else
        {
          for (int i = 0; i < entries.ItemCount(); i++)
          {
            totalSize += ((TarHeader)entries.GetItem(i)).GetDataLength();
          }
        }

        ProcessEntries(selectedOnly);

        OnCompleted();
      }
      catch (System.Exception ex)
      {
        // On any failure the entry list is cleared before rethrowing, so a later run does not work
        // from a half-processed list.
        TableInfoCollection.ClearArrayList<System.Collections.ArrayList>(entries, 631, 532);
        base.GetCompressionId();
        ThrowWrapped(ex);
      }
    }

    public virtual void ThrowUnspecifiedError()
    {
      RunExtraction(false, "");
    }

    public virtual void ExtractFolder(string patterns)
    {
      RunExtraction(true, patterns);
    }

    // Utility methods

    protected internal void CollectFiles(string path, string entryName, EntryList known, FileSource2 source, bool isDirectory, bool recurse)
    {
      string a1, a2;

      if (source == null)
      {
        source = new FileSource2(path);
        isDirectory = source.xp();
      }

      a1 = source.xy();

      if (!XmlName.AreEqual<string, string>(fileName, "", 726, 673))
      {
        a2 = new FileSource2(fileName).xy();
        if (XmlName.AreEqual<string, string>(a1, a2, 80, 39))
        {
          return;
        }
      }

      // Paths already in the known list are skipped, so the same file is never added twice. This
      // check also stops a recursion from adding a folder more than once.
      if (!RecordSet.ContainsItem<System.Collections.ArrayList, object>(known, a1, '˕', 'ʫ'))
      {
        // A directory with an empty entry name, such as the root of a walk, is not added as an
        // entry itself, though its children still are.
        if (!isDirectory || StringUtil.LengthOf<string>(entryName, 699, 664) > 0)
        {
          AddEntry();

          // Directory entry names get a trailing "/" unless they already end in a separator.
          if ((isDirectory) && (!SetInputPath(entryName)))
          {
            entryName = NumberBlock.JoinPair<object, object>(entryName, '/', 86, 19);
          }

          ((TarHeader)entries.GetItem(entries.ItemCount() - 1)).SetName(entryName);
          ((TarHeader)entries.GetItem(entries.ItemCount() - 1)).SetFullPath(path);
          int long_attrs = GetFileAttributesForced(source, isDirectory);
          ((TarHeader)entries.GetItem(entries.ItemCount() - 1)).SetUid(new EntryAttributes(long_attrs).O());
        }

        // Each child gets a fresh FileSource2 with isDirectory recomputed, because the passed
        // false is replaced when source is null.
        if ((isDirectory) && (recurse))
        {
          FileSource2 zsDirs = source.xL();

          string[] files = zsDirs.xI();

          if (files != null)
          {
            for (int i = 0; i < files.Length; i++)
            {
              string childPath = AtomFeed.ConcatValues<string, string>(EnsureTrailingSeparator(path), files[i], 665, 672);
              string childName = AtomFeed.ConcatValues<string, string>(EnsureTrailingSeparator(entryName), files[i], 814, 791);
              CollectFiles(childPath, childName, known, null, false, recurse);
            }
          }
        }
      }
    }

    protected internal virtual void AddEntry()
    {
      DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(entries, new TarHeader(), 'Ͱ', 864);
    }

    private static string EnsureTrailingSeparator(string path)
    {
      if (StringUtil.LengthOf<string>(path, 631, 596) == 0)
      {
        return "";
      }

      // Either separator counts as already terminated. For example, "a/" stays as "a/" and "a"
      // becomes "a" plus the separator.
      char ch = CryptoHelpers.GetCharAt<string>(path, StringUtil.LengthOf<string>(path, 934, 901) - 1, 931, 904);
      return (ch == ArchiveBase.AltSeparatorChar || ch == '/') ? path : path + ArchiveBase.AltSeparatorChar;
    }

    protected internal void ExtractDirectory(string pattern, string directory, string prefix, EntryList known)
    {
      string dir;
      if (XmlName.AreEqual<string, string>(directory, "", 704, 695))
      {
        directory = ".";
      }
      FileSource2 zsDirs = new FileSource2(directory).xL();
      string[] files = zsDirs.xI();
      dir = "";

      if (files == null)
      {
        return;
      }

      for (int i = 0; i < files.Length; i++)
      {
        if (Cancelled)
        {
          break;
        }

        DE(0);

        dir = directory;
        char ch = CryptoHelpers.GetCharAt<string>(directory, StringUtil.LengthOf<string>(directory, 260, 295) - 1, 957, 918);
        if (!(ch == ArchiveBase.AltSeparatorChar || ch == '/'))
        {
          dir = NumberBlock.JoinPair<object, object>(dir, ArchiveBase.AltSeparatorChar, 114, 55);
        }
        dir = AtomFeed.ConcatValues<string, string>(dir, files[i], 1023, 966);
        
        FileSource2 zsDir = new FileSource2(dir);

        bool bIsDir = zsDir.xp();

        // In pattern walks, subdirectories are only entered when the recursive flag (overwrite) is
        // set. A matching directory is also added as an entry, without recursion, and the walk
        // then descends into it itself.
        if (bIsDir)
        {
          if (overwrite)
          {
            if (MatchesWildcard(files[i], pattern))
            {
              CollectFiles(dir, TemplateFormatter.X<object, object, object>(prefix, files[i], '/', 211, 172), known, zsDir, bIsDir, false);
            }
            ExtractDirectory(pattern, dir, TemplateFormatter.X<object, object, object>(prefix, files[i], '/', 342, 297), known);
          }
        }
        else
        {
          if (MatchesWildcard(files[i], pattern))
          {
            CollectFiles(dir, AtomFeed.ConcatValues<string, string>(prefix, files[i], 973, 1012), known, zsDir, bIsDir, false);
          }
        }
      } // for
    }

    protected internal void ExtractPath(string path, EntryList known)
    {
      // A path without wildcards is added directly and walked according to overwrite. A wildcard
      // path is split into a directory and a name pattern.
      if (!IsValidPath(path))
      {
        CollectFiles(path, GetFileNameFromPath(path), known, null, false, overwrite);
      }
      else
      {
        ExtractDirectory(GetFileNameFromPath(path), base.GetDirectoryName(path), "", known);
      }
    }

    private EntryList GetEntryPaths()
    {
      EntryList paths = new EntryList();

      for (int i = 0; i < entries.ItemCount(); i++)
      {
        DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(paths, new FileSource2(((TarHeader)entries.GetItem(i)).GetFullPath()).xy(), 'ƞ', 398);
      }
      return paths;
    }

    public void SetInputString(string value)
    {
      EntryList ArrList;
      if (base.IsBusy())
      {
        ThrowError(125, "Component is busy.");
      }
      try
      {
        base.GetCompressionId();

        ArrList = this.GetEntryPaths();

        LineReader2 tokens = new LineReader2(value, "|");

        while (tokens.O() && (Cancelled == false))
        {
          ExtractPath(nsoftware.core.CHTTPContextWrapper.TrimString<string>(tokens.P(), 'ȓ', 570), ArrList);
        }

        // A cancelled add leaves partial entries, so the whole component is reset.
        if (Cancelled)
        {
          this.Reset();
        }
      }
      catch (System.IO.IOException e)
      {
        ThrowWrapped(e);
      }
    }

    /// <summary>
    /// Reset restores every option to its default, with overwrite (recursion) and the default
    /// overwrite answer both true, and empties the entry list.
    /// </summary>
    public virtual void Reset()
    {
      SetFileName("");
      TableInfoCollection.ClearArrayList<System.Collections.ArrayList>(entries, 880, 787);
      SetSelectionFlags(0);
      base.SetSuppressPrompts(false);
      SetStreaming(false);
      this.SetComment("");
      SetBaseDirectory("");
      SetActive3(true);
      SetOverwrite6(true);
      base.SetInputString("");
      Cancelled = false;
    }

    public override void OnOpenChanged(bool value)
    {
      this.Reset();
      base.OnOpenChanged(value);
    }

    /// <summary>
    /// Patterns are separated by "|" and trimmed. The method returns true as soon as any pattern
    /// matches, and an empty pattern list matches nothing.
    /// </summary>
    protected internal bool IsExcluded(string path, string patterns, bool resolve)
    {
      LineReader2 tokens = new LineReader2(patterns, "|");

      while (tokens.O())
      {
        string pattern = nsoftware.core.CHTTPContextWrapper.TrimString<string>(tokens.P(), 'ʫ', 642);
        // Empty tokens, such as from "a||b" or a trailing "|", are ignored. Without this, an empty
        // pattern could match every path.
        if (StringUtil.LengthOf<string>(pattern, 208, 243) == 0)
        {
          continue;
        }

        // With resolve set, the directory parts of both pattern and path are resolved before
        // comparing, so relative and absolute forms meet. If a directory cannot be resolved, that
        // pattern is skipped rather than failing the whole test.
        if (resolve != false)
        {
          if (!(XmlName.AreEqual<string, string>(base.GetDirectoryName(pattern), "", 84, 35)))
          {
            try
            {
              string dir = new FileSource2(base.GetDirectoryName(pattern)).xy();
              if (!(SetInputPath(dir)))
              {
                dir = NumberBlock.JoinPair<object, object>(dir, ArchiveBase.AltSeparatorChar, 404, 465);
              }
              pattern = AtomFeed.ConcatValues<string, string>(dir, GetFileNameFromPath(pattern), 102, 95);
            }
            catch (System.IO.IOException)
            {
              continue;
            }
          }

          if (!(XmlName.AreEqual<string, string>(base.GetDirectoryName(path), "", 83, 36)))
          {
            try
            {
              string dir = new FileSource2(base.GetDirectoryName(path)).xy();
              if (!(SetInputPath(dir)))
              {
                dir = NumberBlock.JoinPair<object, object>(dir, ArchiveBase.AltSeparatorChar, 261, 320);
              }
              path = AtomFeed.ConcatValues<string, string>(dir, GetFileNameFromPath(path), 865, 856);
            }
            catch (System.IO.IOException)
            {
              continue;
            }
          }
        }

        if (PathEquals(path, pattern))
        {
          return true;
        }
        if (SetInputPath(pattern))
        {
          // When the folder pattern is longer than the path, the path can still match if it names
          // that same folder without its trailing separator. Both separator forms are tried, so
          // "docs" matches "docs\" and "docs/".
          if (StringUtil.LengthOf<string>(pattern, 28, 63) <= StringUtil.LengthOf<string>(path, 773, 806))
          {
            if (PathEquals(PemEncodingHelper.SubstringRange(path, 0, StringUtil.LengthOf<string>(pattern, 388, 423)), pattern))
            {
              return true;
            }
          }
          else if (!SetInputPath(path))
          {
            if (PathEquals(AtomFeed.ConcatValues<string, string>(path, "\\", 357, 348), pattern) || PathEquals(AtomFeed.ConcatValues<string, string>(path, "/", 377, 320), pattern))
            {
              return true;
            }
          }
        }

        // A pattern with a directory part matches only names in that same directory. When
        // recursion is on and the pattern holds wildcards, names in any subdirectory of it also
        // match. A pattern without a directory part is tested against the bare file name, and only
        // when it holds a wildcard.
        string patternName = GetFileNameFromPath(pattern);
        if (!(XmlName.AreEqual<string, string>(patternName, pattern, 434, 453)))
        {
          if (PathEquals(base.GetDirectoryName(pattern), base.GetDirectoryName(path)) || (overwrite && PathStartsWith(base.GetDirectoryName(path), base.GetDirectoryName(pattern)) && IsValidPath(pattern)))
          {
            string name = GetFileNameFromPath(path);
            if (StringUtil.LengthOf<string>(name, 840, 875) > 0)
            {
              if (MatchesWildcard(name, patternName))
              {
                return true;
              }
            }
          }
        }
        else
        {
          if (IsValidPath(pattern) && MatchesWildcard(GetFileNameFromPath(path), pattern))
          {
            return true;
          }
        }
      }
      return false;
    }

    protected internal bool PathEquals(string first, string second)
    {
      first = AlgorithmIdentifierCodec.ReplaceInText<string>(first, ArchiveBase.AltSeparatorChar, '/', 980, 942);
      second = AlgorithmIdentifierCodec.ReplaceInText<string>(second, ArchiveBase.AltSeparatorChar, '/', 887, 781);
      if (!ArchiveBase.IsSlashSeparator)
      {
        first = GeneralSettings.A<string>(first, '\u0015', 75);
        second = GeneralSettings.A<string>(second, 'Ϥ', 954);
      }

      return first.Equals(second);
    }

    protected internal bool PathStartsWith(string path, string prefix)
    {
      if (!ArchiveBase.IsSlashSeparator)
      {
        path = GeneralSettings.A<string>(path, 'Ȫ', 628);
        prefix = GeneralSettings.A<string>(prefix, 'ş', 257);
      }

      return path.StartsWith(prefix);
    }

    protected internal bool MatchesWildcard(string name, string pattern)
    {
      if (!ArchiveBase.IsSlashSeparator)
      {
        name = GeneralSettings.A<string>(name, '·', 985);
        pattern = GeneralSettings.A<string>(pattern, 'ύ', 915);
      }
      return EncodingLookup.K(name, pattern);
    }

    /// <summary>
    /// A path is treated as a pattern if it contains "?", "*" or "&lt;".
    /// </summary>
    protected internal bool IsValidPath(string path)
    {
      for (int i = 0; i < StringUtil.LengthOf<string>(path, 14, 45); i++)
      {
        switch (CryptoHelpers.GetCharAt<string>(path, i, 730, 753))
        {
          case '?':
            return true;
          case '*':
            return true;
          case '<':
            return true;
        }
      }

      return false;
    }

    protected internal bool GetFileNameOnly(string path)
    {
      return new FileSource2(path).xp();
    }

    /// <summary>
    /// Returns true only for a non-empty string whose last character is "/" or "\".
    /// </summary>
    protected internal bool SetInputPath(string path)
    {
      if (StringUtil.LengthOf<string>(path, 336, 371) == 0)
      {
        return false;
      }
      char c = CryptoHelpers.GetCharAt<string>(path, StringUtil.LengthOf<string>(path, 595, 624) - 1, 478, 501);
      return c == '/' || c == '\\';
    }

    protected internal bool GetDirectoryName(string path)
    {
      if (StringUtil.LengthOf<string>(path, 449, 482) < 2)
      {
        return false;
      }
      char ch = CryptoHelpers.GetCharAt<string>(path, StringUtil.LengthOf<string>(path, 597, 630) - 1, 1011, 984);
      char ch2 = CryptoHelpers.GetCharAt<string>(path, StringUtil.LengthOf<string>(path, 627, 592) - 2, 99, 72);
      return ch == '*' && (ch2 == '/' || ch2 == '\\');
    }

    protected internal override bool IsDataStreamed()
    {
      return true;
    }
  }

}
