/*
 * Computes a 128-bit Poly1305 tag over a byte array, a file or a caller-supplied stream, with
 * optional progress reporting. ProcessStream opens the input through PrepareInput and feeds 256
 * KiB reads to ProcessChunk. It then sends a final empty chunk that finishes the MAC and stores
 * the 16-byte tag in context.n, and CloseInput runs last. ProcessChunk can also be called
 * directly, with the last call passing true. ComputeMac afterwards returns that tag,
 * base64-encoded while context.u is set, which Reset makes the default.
 */
namespace Asn1Codec {
 using System;
 using System.Collections;

 /// Computes a Poly1305 message authentication code.
 internal sealed class Poly1305Stream : SessionBase {
 #region Internal Methods

  private const int MacSizeBits = 128;

  private const int StateInitial = 0;

  private const int StateKeyed = 1;

  private const int StateFinished = 2;
 #endregion
 #region Inner Vars
  protected internal ProgressListener2 progressListener;

  protected internal StreamAdapter inputStream;

  protected internal ByteBuffer3 fileName;

  protected internal ByteBuffer4 tagBuffer;

  /// <summary>
  /// Moves StateInitial to StateKeyed on the first chunk, then to StateFinished on the final chunk;
  /// a chunk after that starts over.
  /// </summary>
  private int state;

  private long bytesProcessed;

  private bool closeInputStream;

  private EvdeFen.Sql.SqlWildcardColumn.acs context;
 #endregion
 #region Constructors
  /// Constructs a new instance to process the specified input.
  public Poly1305Stream(object a_object, object a_object2) : base(a_object2) {
   // The context members are created before Reset runs, because Reset clears them and calls
   // context.G.Reset().
   object mac = new BlockMacComputer();
   this.context.G = (BlockMacComputer) mac;
   this.progressListener = null;
   this.inputStream = null;
   this.fileName = new ByteBuffer3();
   this.tagBuffer = new ByteBuffer4();
   object xbt3 = new ByteBuffer3();
   this.context.n = xbt3 as ByteBuffer3;
   object as3 = new ByteBuffer4();
   this.context.A = as3 as ByteBuffer4;
   this.context.y = false;
   this.closeInputStream = true;

   // Without a ProgressListener2 as the first argument, progress and error notifications are
   // dropped.
   if ((a_object) is ProgressListener2) {
    this.progressListener = (ProgressListener2) a_object;
   }

   Reset();
  }
 #endregion
 #region Public Methods

  /// Gets the input data bytes.
  public byte[] GetTag() {
   return this.tagBuffer.i();
  }

  /// Sets the input data bytes from an array.
  public void SetTag(byte[] ba) {
   this.tagBuffer.d(ba);
  }

  /// Gets the path to the input file.
  public string GetError() {
   return this.fileName.o();
  }

  /// Sets the path to the input file.
  public void SetFileName(string s) {
   this.fileName.x(s);
  }

  /// Gets the MAC in an array, encoded as requested.
  public byte[] ComputeMac() {
   // After finishing, context.n holds 16 bytes (128 / 8), so mismatch is false for a raw tag and
   // true for an empty or already encoded one.
   bool mismatch = !(this.context.n.Q() == this.ThrowPendingErrors() / 8); // Compare with the MAC size, in bytes.
   object ret, xbt;

   if (this.context.u || mismatch) {
    ret = new ByteBuffer3();
    (ret as ByteBuffer3).h(this.context.n.o(), this.context.n.Q());

    // Example: a 16-byte tag with context.u set becomes 24 base64 characters; a second call then
    // sees length 24, mismatch is true, and neither branch runs, so the tag is not encoded twice.
    if (this.context.u && !mismatch) {
     this.context.n.l();
     SignatureCryptoHelper.AppendBase64((ret as ByteBuffer3).r(), (ret as ByteBuffer3).Q(), this.context.n);
    } else if (!this.context.u && mismatch) {
     this.context.n.l();
     SignatureCryptoHelper.AppendEncodedString((ret as ByteBuffer3).o(), this.context.n);
    }
   }

   xbt = this.context.n.r();
   return xbt as byte[];
  }

  /// Sets the key bytes.
  public void SetKey(byte[] ba) {
   this.context.A.d(ba);
  }

  /// Gets the key bytes.
  public byte[] GetKey() {
   return this.context.A.i();
  }

  /// Sets if the MAC should be returned encoded.
  public void SetCloseInputStream(bool b) {
   // Despite the name, this sets context.u, which ComputeMac reads; closeInputStream is changed
   // only through the CloseInputStreamAfterProcessing property.
   Poly1305Stream z = this;
   bool z2 = b;
   z.context.u = z2;
  }

  /// Gets if the MAC should be returned encoded.
  public bool IsCloseInputStream() {
   return this.context.u;
  }

  /// Gets the message authentication code (MAC) size, in bits.
  public int ThrowPendingErrors() {
   return MacSizeBits;
  }

  /// Processes all the data.
  public void ProcessStream() {
   int i;
   object bs = new byte[262144];
   object exception;

   i = 0;
   this.context.n.l();
   this.PrepareInput();

   try {
    do {
     // The loop ends on the first read returning 0 or less; ReportProgress ignores that final
     // count.
     i = this.inputStream.Read((byte[])(bs));

     if (i > 0) {
      this.ProcessChunk(BufferHelper.F((byte[]) (bs), 0, i), false);
     }

     ReportProgress(i);
    }
    while (i > 0);

    // The empty final chunk makes ProcessChunk finish the MAC and store the tag.
    this.ProcessChunk(SessionBase.EmptyBytes, true);
   }
   catch (System.IO.IOException ex) {
    exception = ex;
    throw new OpmlException(104, 
                 "An I/O exception has occurred: " + OpmlException.GetErrorText((System.IO.IOException) (exception)));
   } finally {
    // Runs even after an I/O error, so an input opened here is not left open.
    CloseInput();
   }
  }

  /// Processes the bytes of the buffer.
  public byte[] ProcessChunk(byte[] ba, bool b) {
   int var_0 = ba.Length;
   System.Exception var_2;
   object ret;

   // Clears the output first, so a non-final chunk returns an empty array.
   this.context.n.l();

   // A call after the tag was produced restarts the MAC, and the key is loaded again below.
   if (this.state == StateFinished) {
    this.context.G.Restart();
    this.state = StateInitial;
   }


   if (this.state == StateInitial) {
    // The key is checked only when leaving StateInitial; setting a new key later takes effect only
    // after Reset.
    if (this.context.A.F() != 32) {
     throw new OpmlException(108, "Poly1305 requires a 32 byte key.");
    }

    this.context.G.LoadKey(this.context.A.i());
    this.state = StateKeyed;
   }


   if (b) {

    try {
     if (this.state == StateKeyed) {
      this.context.G.UpdateFromStart(ba, var_0);

      this.context.G.Finish();

      // Copies MacSizeBits / 8 = 16 bytes of the tag into the output buffer.
      this.context.n.B(this.context.G.GetTag(), MacSizeBits / 8);

      this.state = StateFinished;
     }
    } catch (System.Exception exception) {
     var_2 = exception;
     throw new OpmlException(0, OpmlException.GetErrorText(var_2));
    }
   } else {
    try {
     if (this.state == StateKeyed) {
      this.context.G.UpdateFromStart(ba, var_0);
     }
    } catch (System.Exception exception2) {
     var_2 = exception2;
     throw new OpmlException(0, OpmlException.GetErrorText(var_2));
    }
   }

   ret = this.context.n.r();
   return ret as byte[];
  }

  /// Resets the properties to the default values.
  public void IsWindowsPlatform() {
   Reset();
  }

  /// Sets the InputStream field.
  public void SetInputStream(StreamAdapter cFX) {
   this.inputStream = cFX;
  }

  /// Adds the processed bytes and reports the progress.
  public void ReportProgress(long count) {
   int percent;

   if (count > 0L) {
    this.bytesProcessed += count;
    percent = -1;

    // Example: 300000 bytes read out of a reported 1000000 gives 30; an unknown length (0 or -1)
    // leaves percent at -1, and reading past the reported length is capped at 100.
    if (this.context.j > 0L) {
     percent = (int) (this.bytesProcessed * 100L / this.context.j);

     if (percent > 100) {
      percent = 100;
     }
    }

    NotifyProgress(this.bytesProcessed, percent);
   }
  }

  /// Forwards an error to the listener.
  public override void OnErrorReported(int code, string message) {
   if (this.progressListener != null) {
    this.progressListener.OnError(code, message);
   }
  }

  /// Forwards the progress to the listener.
  public void NotifyProgress(long count, int percent) {
   if (this.progressListener != null) {
    this.progressListener.OnProgress(count, percent);
   }
  }
 #endregion
 #region Protected Methods

  protected internal override string ApplyConfigProperty(IConfigReader cVh) {
   object ret;

   // MacSize is answered only on the cVh.i() branch; otherwise the name falls through to the next
   // checks and then to the base class.
   if (cVh.r("MacSize") && cVh.i()) {
    ret = ColumnVisitor.ConcatToString<object, object>("", this.ThrowPendingErrors(), 484, 424);
   } else if (cVh.r("CloseInputStreamAfterProcessing")) {
    if (cVh.i()) {
     ret = ColumnVisitor.ConcatToString<object, object>("", this.closeInputStream, 417, 493);
    } else {
     this.closeInputStream = cVh.a();
     ret = "";
    }
   } else {
    ret = base.ApplyConfigProperty(cVh);
   }

   return ret as string;
  }

  /// Resets the class properties to the default state.
  protected internal void Reset() {
   this.context.A.e();
   this.tagBuffer.e();

   this.fileName.l();
   this.context.n.l();

   CloseInput();
   this.context.j = 0L;
   this.bytesProcessed = 0L;
   this.state = StateInitial;
   // Base64 output of the tag is the default after each reset.
   this.context.u = true;
   this.context.G.Reset();
  }

  /// Opens the input and resets the progress counters.
  private void PrepareInput() {
   bool fromFile;
   object exception;

   this.bytesProcessed = 0L;
   this.context.j = 0L;
   this.context.y = false;
   fromFile = false;

   // A stream opened here is owned by this class, so context.y is set and CloseInput will close
   // it. A caller-supplied stream is closed only when closeInputStream allows it.
   if (this.inputStream == null) {
    this.context.y = true;

    // A file name takes precedence over the bytes in tagBuffer.
    if (this.fileName.Q() > 0) {
     fromFile = true;

     try {
      this.inputStream = new FileStreamReader(this.fileName.o());
     } catch (System.IO.FileNotFoundException ex) {
      exception = ex;
      throw new OpmlException(305,
                   "An I/O exception has occurred: " + OpmlException.GetErrorText(exception as System.IO.FileNotFoundException));
     }
    } else {
     this.inputStream = new ByteStream2(this.tagBuffer.i());
    }
   } else {
    this.context.y = this.closeInputStream;
   }

   try {
    if (fromFile) {
     this.context.j = SignatureCryptoHelper.GetStringLength(this.fileName.o());
    } else {
     this.context.j = this.inputStream.ReadLength();
    }
   } catch (System.IO.IOException) {
    // An unknown length is stored as -1, which makes ReportProgress report -1 as the percentage.
    this.context.j = -1L;
   }
  }

  /// Closes the input stream.
  private void CloseInput() {
   try {
    // The stream is cleared after closing, so the next PrepareInput opens a fresh input instead of
    // reusing a closed one.
    if (this.context.y && this.inputStream != null) {
     this.inputStream.Close();
     this.inputStream = null;
    }
   } catch (System.IO.IOException) {
    throw new OpmlException(RecordWriteErrorCode, "Error writing data.");
   }
  }
 #endregion
 }
}
