/*
 * Feeds text to a JsonXPathReader and exposes the reader's state and options through accessors and
 * named settings. Input comes from a named file, then a stream already assigned, then inputText,
 * in that order of preference. Process loads the whole input into the reader before an optional
 * path lookup. Reset clears the settings, the reader and the result buffer. Status messages reach
 * the owner only when it is a HeaderCollectionBase.
 */
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
namespace SqlFunctions {
 internal sealed class DocumentProcessor : ExpectSession, IEventLog {
  private JsonXPathReader reader;
  private bool keepOpen;
  private HeaderCollectionBase events;
  private string inputText = "";
  private System.Text.StringBuilder buffer = new System.Text.StringBuilder();
  private string inputFile = "";
  private string separator = "";
  private bool closeCurrentInput = false;
  private bool finished = false;
  private StreamWrapper2 inputStream = null;
  private StreamWrapper2 outputStream = null;
  private bool closeInputStream = true;
  private bool closeOutputStream = true;
  private string selectPath = "";
  private bool collectLiterals = true;
  private ResultBuffer results = new ResultBuffer();
  /// <summary>
  /// Only a HeaderCollectionBase owner receives events; with any other owner, events stays null and
  /// the log methods do nothing. An AuthException from the first Reset is swallowed so that
  /// construction still succeeds.
  /// </summary>
  public DocumentProcessor(object owner, object state) : base(state) {
   if (owner is HeaderCollectionBase) {
    events = (HeaderCollectionBase)owner;
   }
   reader = new JsonXPathReader(this, SyncRoot);
   ((SessionBase)this).Options.R("UTF-8");
   try {
    Reset();
   } catch (AuthException) {
   }
  }
  public void SetTrimming(bool value) {
   reader.SetStreamOnly(value);
  }
  public void SetInputText(string value) {
   inputText = value;
  }
  public void SetBuffer(string value) {
   buffer = new System.Text.StringBuilder();
   buffer.Append(value);
  }
  public void SetInputFile(string value) {
   inputFile = value;
  }
  public void SetThreadCulture(string value) {
   separator = value;
  }
  public void SetKeepOpen(bool value) {
   keepOpen = value;
  }
  public void SetCollectLiterals(bool value) {
   collectLiterals = value;
  }
  public NodeList IsMonoRuntime() {
   return reader.GetUseMasterThread();
  }
  public string GetEncoding() {
   return reader.IsMonoRuntime();
  }
  public void SetEncoding(string value) {
   // Raises AuthException 702 unless ByteUtils.wk(value) is true.
   if (!ByteUtils.wk(value)) {
    throw new AuthException(702, "Not yet implemented.");
   }
  }
  public int GetDepth() {
   return reader.GetSynchronizeEvents();
  }
  /// <summary>
  /// Sets the path that Process looks up once the input is loaded.
  /// </summary>
  public void SetRecordToFile(string value) {
   selectPath = value;
  }
  public string GetSynchronizeEvents() {
   return reader.GetError();
  }
  public void SetSeparator(string value) {
   reader.SelectPath(value);
  }
  public string GetLastMessage() {
   return reader.GetSelectedValue();
  }
  public void ConfigureProperty(string value) {
   if (!ByteUtils.wk(value)) {
    throw new AuthException(702, "Not yet implemented.");
   }
  }
  public int GetError() {
   return reader.GetOptions();
  }
  public void SetPosition(int value) {
   reader.SetOptions(value);
  }
  /// <summary>
  /// Clears the input sources and flags but keeps the CloseInputStreamAfterProcess and
  /// CloseOutputStreamAfterProcess settings, which only ApplyConfig changes.
  /// </summary>
  public void Reset() {
   selectPath = "";
   inputText = "";
   buffer = new System.Text.StringBuilder();
   inputFile = "";
   separator = "";
   keepOpen = false;
   collectLiterals = true;
   closeCurrentInput = false;
   finished = false;
   reader.ResetAll();
   results.Reset();
  }
  public void Process() {
   // A named file takes precedence over a previously assigned inputStream. With neither, inputText
   // is appended to the reader directly.
   if (inputStream != null || GetLength(inputFile) > 0) {
    try {
     try {
      reader.ResetAll();
      if (GetLength(inputFile) > 0) {
       inputStream = new BlockReader(inputFile);
       // A stream opened here from the file is closed afterwards. A stream the caller assigned is
       // closed only when CloseInputStreamAfterProcess is true.
       closeCurrentInput = true;
      } else {
       closeCurrentInput = closeInputStream;
      }
      System.IO.TextReader textReader = HashtableUtils.X(inputStream, ((SessionBase)this).Options.B());
      // Input is read in chunks of 131072 chars, and each chunk is appended to the reader until
      // Read returns 0.
      char[] chunk = new char[131072];
      int count;
      while ((count = textReader.Read(chunk, 0, chunk.Length)) > 0) {
       reader.AppendSource(new string(chunk, 0, count));
      }
     } catch (System.IO.IOException ex) {
      throw new AuthException(305, "Can't read file \"" + inputFile + "\": " + AuthException.D(ex));
     }
    } finally {
     // Errors while closing are ignored, and the field is set to null so that a later Process call
     // cannot reuse a closed stream.
     if (closeCurrentInput && inputStream != null) {
      try {
       inputStream.Close();
      } catch (System.IO.IOException) {
      }
      inputStream = null;
     }
    }
   } else {
    reader.AppendSource(inputText);
   }
   // A successful lookup is reported by throwing AuthException with code 0 and the selected value
   // as its message, so callers must catch it to get the result.
   if (selectPath.Length > 0 && reader.ContainsPath(selectPath)) {
    reader.SelectPath(selectPath);
    throw new AuthException(0, reader.GetSelectedValue());
   }
  }
  public int CountChildrenAt(int index) {
   return reader.GetNameStack().a(index);
  }
  public string NameAt(int index) {
   return reader.GetNameStack().q(index);
  }
  public int GetUseCustomAwtEventQueue() {
   return reader.GetNameStack().f();
  }
  /// <summary>
  /// Each known setting name reads or writes one option. A bare key returns the current value as a
  /// string; otherwise the value is applied and an empty string is returned. Unknown names go to
  /// the base class.
  /// </summary>
  protected internal override string ApplyConfig(AttributeParser setting) {
   if (setting.NameEquals("CacheContent")) {
    if (setting.IsBareKey()) {
     return string.Concat((object)reader.UpdateTimeoutStart());
    }
    reader.SetAppendable(setting.AsBool());
   } else if (setting.NameEquals("ReturnRawString")) {
    if (setting.IsBareKey()) {
     return string.Concat((object)!reader.GetDoubleByteFlag());
    }
    reader.SetBothOptions(!setting.AsBool());
   } else if (setting.NameEquals("IgnoreExtraChars")) {
    if (setting.IsBareKey()) {
     return string.Concat((object)reader.IsTrailingAllowed());
    }
    reader.SetTrailingAllowed(setting.AsBool());
   } else if (setting.NameEquals("FireEventsOnBrackets")) {
    if (setting.IsBareKey()) {
     return string.Concat((object)reader.GetThreadCulture());
    }
    reader.SetOutputEnabled(setting.AsBool());
   } else if (setting.NameEquals("XPathZeroBased")) {
    if (setting.IsBareKey()) {
     return string.Concat((object)reader.IsSecurityBypassed());
    }
    reader.SetUseCustomAwtEventQueue(setting.AsBool());
   } else if (setting.NameEquals("TrackNameStackIndexes")) {
    if (setting.IsBareKey()) {
     return string.Concat((object)reader.GetCharsetMode());
    }
    reader.SetNameTracking(setting.AsBool());
   } else if (setting.NameEquals("FireEndElementBeforeStackUpdate")) {
    if (setting.IsBareKey()) {
     return string.Concat((object)reader.IsSinkEventsSkipped());
    }
    reader.SetSuppressed(setting.AsBool());
   } else if (setting.NameEquals("StringProcessingOptions")) {
    // Goes through GetError and SetPosition, which read and write the reader's options value.
    if (setting.IsBareKey()) {
     return string.Concat((object)GetError());
    }
    SetPosition(setting.AsInt());
   } else if (setting.NameEquals("XpathNotation")) {
    if (setting.IsBareKey()) {
     return string.Concat((object)reader.GetEncoding());
    }
    reader.SetXPathMode(setting.AsInt());
   } else if (setting.NameEquals("CloseInputStreamAfterProcess")) {
    if (setting.IsBareKey()) {
     return string.Concat((object)closeInputStream);
    }
    closeInputStream = setting.AsBool();
   } else if (setting.NameEquals("CloseOutputStreamAfterProcess")) {
    if (setting.IsBareKey()) {
     return string.Concat((object)closeOutputStream);
    }
    closeOutputStream = setting.AsBool();
   } else if (setting.NameEquals("ShowXTextForComplexElement")) {
    if (setting.IsBareKey()) {
     return string.Concat((object)reader.ReleaseMasterThread());
    }
    reader.SetRawSelection(setting.AsBool());
   } else {
    return base.ApplyConfig(setting);
   }
   return "";
  }
  /// <summary>
  /// Disposes the reader before the base class does its own cleanup.
  /// </summary>
  public override void DisposeCore(bool disposing) {
   if (reader != null) {
    reader.Dispose();
   }
   base.DisposeCore(disposing);
  }
  public override void OnResult(int code, string message) {
   if (events != null) {
    events.x(code, message);
   }
  }
  public void Info(string message) {
   if (events != null) {
    events.H(message);
   }
  }
  public void Warn(string message) {
   if (events != null) {
    events.r(message);
   }
  }
  public void Error2(string message) {
   if (events != null) {
    events.U(message);
   }
  }
  public void Debug(string message) {
   if (events != null) {
    events.N(message);
   }
  }
 }
 /// <summary>
 /// Holds result state. Reset empties the item list and returns to depth zero with no current
 /// frame.
 /// </summary>
 sealed class ResultBuffer {
  public void Reset() {
   items.Clear();
   current = null;
   depth = 0;
  }
  private NodeList items = new NodeList();
  private System.Text.StringBuilder text = new System.Text.StringBuilder();
  private TagFrame current = null;
  private int depth = 0;
  public ResultBuffer() { }
 }
}
