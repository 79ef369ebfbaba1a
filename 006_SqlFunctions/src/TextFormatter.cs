using System;
using System.IO;
using SqlFunctions;

namespace SqlFunctions
{
  internal sealed class TextFormatter : ExpectSession 
  {
    private IErrorLogger logger;
  
    private String text = "";
  
    private String indent = "\t";
  
    private String endOfLine = "\r\n";
  
    private StreamWrapper2 output = null;

    private StreamWrapper2 ownedOutput = null;
  
    private Boolean ownsOutput = true;

    private Boolean closeOnReset = true;
  
    private ByteBuilder pending = new ByteBuilder ();
  
    private StaleKeyList staleKeys = new StaleKeyList ();
  
    private Int32 position = 0;
  
    private Int32 counter = 0;
  
    private Char quoteChar = '"';
  
    private Boolean dirty = false;
  
    /// <summary>
    /// The owner is kept as logger only when it implements IErrorLogger; otherwise OnResult does
    /// nothing.
    /// </summary>
    public TextFormatter (Object owner, Object config) : base (config)
    {
      if (owner is IErrorLogger) {
        this.logger = (IErrorLogger) owner;
      }
      this.SetEncoding ("utf-8");
    }
  
    public String GetIndentString ()
    {
      String result;
  
      result = this.indent;
      return result;
    }
  
    public void SetIndentString (String value)
    {
      // Null is stored as an empty string, as in SetThreadUiCulture, so the getters never return
      // null.
      this.indent = value != null ? value : "";
    }
  
    public String GetDoubleByteFlag ()
    {
      String result;
  
      result = this.endOfLine;
      return result;
    }
  
    public void SetThreadUiCulture (String value)
    {
      this.endOfLine = value != null ? value : "";
    }
  
    public Boolean GetOwnsOutput ()
    {
      Boolean result;
  
      result = this.ownsOutput;
      return result;
    }
  
    public void SetOwnsOutput (Boolean value)
    {
      this.ownsOutput = value;
    }
  
    public Char GetUseCustomAwtEventQueue ()
    {
      Char result;
  
      result = this.quoteChar;
      return result;
    }
  
    public void SetQuoteChar (Char value)
    {
      this.quoteChar = value;
    }
  
    /// <summary>
    /// A bare key reads the option back as text, while a key with a value sets it and returns an
    /// empty string; other names go to the base class. QuoteChar keeps only the first character, so
    /// its value must be non-empty.
    /// </summary>
    protected internal override String ApplyConfig (AttributeParser option)
    {
      if (option.NameEquals ("CloseStream")) {
        if (option.IsBareKey ()) {
          return "" + this.GetOwnsOutput ();
        }
        this.SetOwnsOutput (option.AsBool ());
      }
      else if (option.NameEquals ("QuoteChar")) {
        if (option.IsBareKey ()) {
          return "" + this.GetUseCustomAwtEventQueue ();
        }
        this.SetQuoteChar (option.GetValue () [0]);
      }
      else {
        return base.ApplyConfig (option);
      }
      return "";
    }
  
    public void GetEncoding ()
    {
      try
      {
        this.CloseOutput ();
      }
      catch (AuthException) {
      }
      this.pending.Reset ();
      this.staleKeys.Clear ();
      this.position = 0;
      this.counter = 0;
      this.dirty = false;
    }
  
    private void CloseOutput ()
    {
      // Owned output is closed only when closeOnReset is set; an IOException from Close is
      // ignored, and both stream references are cleared either way.
      if (this.closeOnReset && this.ownedOutput != null) {
        try
        {
          this.ownedOutput.Close ();
        }
        catch (IOException) {
        }
      }
      this.output = this.ownedOutput = null;
      this.dirty = false;
    }
  
    public override void OnResult (Int32 code, String message)
    {
      if (this.logger != null) {
        this.logger.OnResult (code, message);
      }
    }
  }
}
