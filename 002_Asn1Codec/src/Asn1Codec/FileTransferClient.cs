using System;

namespace Asn1Codec
{
internal class FileTransferClient:ProxySocket
{
  internal override void UpdateEffectiveMode()
  {
    effectiveMode=GetConnectionMode();
    // A connection mode of 0 means choose automatically. Mode 2 is used when the remote port
    // equals ExpectedCode, otherwise mode 1.
    if(effectiveMode==0)
     effectiveMode=(GetRemotePort()==ExpectedCode)?2:1;
  }
  public int GetTls13KeyShareGroups()
  {
    return (this.Stage);
  }
  public virtual void SetStage(int stage)
  {
    (this.Stage)=(stage);
  }
  public string IsSecurityBypassed()
  {
    return (((this.ResponseText)!=(null))?(this.ResponseText):(""));
  }
  public string GetRecordFile()
  {
    return this.OutputPath;
  }
  public void ParseInteger(string value)
  {
    (this.OutputPath)=(BufferHelper.U(value));
    // A non-empty output path replaces any local output stream. An empty path leaves the current
    // stream in place.
    if(this.OutputPath.Length!=0)
     (this.LocalStream)=(null);
  }
  public StreamAdapter GetTimeout2()
  {
    return this.LocalStream;
  }
  public void SetLocalStream(StreamAdapter stream)
  {
    (this.LocalStream)=(stream);
  }
  public string GetSyncRoot()
  {
    return this.InputPath;
  }
  public void SetTls12SignatureAlgorithms(string value)
  {
    (this.InputPath)=(BufferHelper.U(value));
    // A non-empty input path replaces any input stream. An empty path leaves the current stream in
    // place.
    if(this.InputPath.Length!=0)
     (this.InputStream)=(null);
  }
  public StreamAdapter GetThreadCulture()
  {
    return this.InputStream;
  }
  public void SetInputStream(StreamAdapter stream)
  {
    (this.InputStream)=(stream);
  }
  internal void ThrowPendingErrors()
  {
    // After closing, the handshake restarts from step 1.
    this.CloseForReconnect();
    (this.handshakeStep)=(1);
  }
  internal void SendBytes2(byte[] data)
  {
    // Sends with mode 1, then blocks until the reply arrives.
    this.SendBytesWithMode(data, 1);
    this.ReceiveUntilDone();
  }
  internal void SendText(string command, string lineEnd)
  {
    this.SendMessage(command, null, lineEnd);
  }
  internal void SendMessage(string command, string argument, string lineEnd)
  {
    if(command!=null)
    {
      // The argument is appended after a space only when it is non-empty.
      if(argument!=null&&argument.Length>0)
       command=command+" "+argument;
      this.SetTls13SupportedGroups(command+lineEnd);
    }
    this.ReceiveUntilDone();
  }
  internal void SendFile(string text, int mode)
  {
    this.SendBytesWithMode(Settings.TextToBytes(text), mode);
  }
  internal void SetTls13SupportedGroups(string text)
  {
    this.SendFileWithStream(text, null);
  }
  internal void SendFileWithStream(string text, StreamAdapter target)
  {
    this.WriteBuffer(Settings.TextToBytes(text), 1, target);
  }
  internal void SendRaw(byte[] data)
  {
    this.SendBytesWithMode(data, 1);
  }
  private void SendBytesWithMode(byte[] data, int mode)
  {
    this.WriteChunk(data, 0, data.Length, mode, null);
  }
  internal void WriteBuffer(byte[] data, int mode, StreamAdapter target)
  {
    this.WriteChunk(data, 0, data.Length, mode, target);
  }
  internal void WriteChunk(byte[] data, int offset, int count, int mode, StreamAdapter target)
  {
    if(target!=null)
    {
      try
      {
        target.WriteRange(data, offset, count);
        // Mode 1 carries command traffic, so it raises no progress event. Other modes count toward
        // BytesWritten.
        if(mode!=1)
          this.RaiseFirewallEvent(count, data);
      }
      catch(System.IO.IOException ex)
      {
        // An IOException from the target stream is turned into the record-write error so callers
        // see one error type.
        throw new OpmlException(SessionBase.RecordWriteErrorCode, ex.Message);
      }
    }
    else
    {
      base.WriteSized(data, offset, count, mode);
    }
  }
  internal void GetThreadUICulture()
  {
    object syncRoot=this.SyncRoot;
    System.Threading.Monitor.Enter(syncRoot);
    try
    {
      // Does nothing while a connection is up. Otherwise reads are turned off and the buffer is
      // cleared before the connection is processed.
      if(this.IsConnected())
       return;
      this.SetReadEnabled(false);
      this.Buffer.Reset();
      this.ProcessConnection(true, true);
    }
    finally
    {
      System.Threading.Monitor.Exit(syncRoot);
    }
  }
  internal void ReceiveLoop()
  {
    object syncRoot=this.SyncRoot;
    System.Threading.Monitor.Enter(syncRoot);
    try
    {
      // Keeps waiting until the connection closes, holding SyncRoot the whole time.
      this.SetReadEnabled(true);
      do
      {
        this.WaitUntilDeadline();
      }
      while(this.IsConnected());
    }
    finally
    {
      System.Threading.Monitor.Exit(syncRoot);
    }
  }
  /// <summary>
  /// Appending a blank-line terminator first guarantees IndexOf finds one, so a header without a
  /// trailing blank line is still cut correctly. The cut length of index+2 keeps the CRLF that ends
  /// the last header line. For example, "A: b" becomes "A: b\r\n\r\n", the index is 4, and 6
  /// characters are kept. Null or empty input returns "".
  /// </summary>
  protected internal static string SetCharset(string header)
  {
    if(header==null||header.Length==0)
    {
      return "";
    }
    // A header that already ends in a bare CR only needs "\n" to complete that line before the
    // blank line is added.
    string text=header.EndsWith("\r", StringComparison.Ordinal)?
      header+"\n\r\n":
      header+"\r\n\r\n";
    int index=text.IndexOf("\r\n\r\n");
    return BufferHelper.o(text, 0, index+2);
  }
  internal byte[] EncodeSignature(byte[] data, string prefix, string key)
  {
    TextCodec2 codec=new TextCodec2(null, this.SyncRoot);
    codec.SetProgressState(1);
    codec.SetBase64LineBreak(false);
    codec.SetOutputBytes(data);
    codec.Encode();
    byte[] digest=new System.Security.Cryptography.HMACMD5(BufferHelper.Ux(key)).ComputeHash(codec.GetInputBytes());
    string hex="";
    // Each digest byte becomes a two-character part. A one-character part gets a leading zero, so
    // every byte takes the same width.
    for(int i=0;i<digest.Length;i++)
    {
      string part=MelmeTro.includes.infoModal_rst.GetPathPart<string>(BufferHelper.Uq(digest[i]&255), 522, 573);
      hex=hex+((part.Length==1)?"0"+part:part);
    }
    // The codec is reused. Its output is the encoding of prefix, a space and the digest text.
    codec.SetInputBytes(BufferHelper.Ux(prefix+" "+hex));
    codec.Decode();
    return (byte[])codec.GetOutputBytes();
  }
  protected internal bool IsMasterThreadEnabled()
  {
    return (this.LocalStream!=null)||this.OutputPath.Length!=0;
  }
  protected internal long IsAbsoluteTimeout()
  {
    // The remaining size is measured from the underlying stream's length minus its position. If
    // that throws IOException, ReadLength is tried instead. Any other failure, including a base
    // stream of the wrong type, gives 0.
    if(this.InputStream!=null)
    {
      try
      {
        try
        {
          System.IO.Stream stream=(System.IO.Stream)(object)this.InputStream.BaseStream;
          return stream.Length-stream.Position;
        }
        catch(System.IO.IOException)
        {
        }
        return this.InputStream.ReadLength();
      }
      catch(System.Exception)
      {
        return 0L;
      }
    }
    else if(this.InputPath!=null&&this.InputPath.Length>0)
    {
      FileNode file=new FileNode(this.InputPath);
      // A missing input file is an error (303), not a size of 0.
      if(!file.IsAccessible())
       throw new OpmlException(303, "Specified file does not exist.");
      return file.Size;
    }
    else
    {
      return 0L;
    }
  }
  protected internal virtual void OpenForWriting(long offset)
  {
    try
    {
      // An offset of 0 means a fresh download, so any existing file is deleted. A positive offset
      // keeps the file and writes from that offset on, for resuming.
      if(offset==0L)
      {
        FileNode file=new FileNode(this.OutputPath);
        if(file.IsAccessible())
        {
          file.TryRemove();
        }
      }
      this.fileSlot.Value=new StreamFile(this.OutputPath, "w");
      this.fileSlot.Value.Seek(offset);
      if(offset>0L)
      {
        this.fileSlot.Value.SetPosition(offset);
      }
    }
    catch(System.IO.IOException)
    {
      OpmlException error=new OpmlException(SessionBase.RecordWriteErrorCode, "Cannot open/write file \""+this.OutputPath+"\".");
      // ErrorMode 0 throws. ErrorMode 1 reports the error and carries on. Any other value ignores
      // the failure, which leaves fileSlot empty.
      switch(this.ErrorMode)
      {
        case 0:
          throw error;
        case 1:
          this.ReportError(error);
          break;
      }
    }
  }
  protected internal void SendRawBytes(byte[] data, byte[] suffix)
  {
    this.WriteAndFlush(data, 0, data.Length, suffix);
  }
  protected internal void WriteAndFlush(byte[] data, int offset, int count, byte[] suffix)
  {
    if(this.LocalStream!=null)
    {
      try
      {
        this.LocalStream.WriteRange(data, offset, count);
        if(suffix.Length>0)
        {
          this.LocalStream.WriteBytes(suffix);
        }
      }
      catch(System.IO.IOException)
      {
        // Outputs are closed before throwing, so a failed write leaves no file handle open.
        this.IsSslEnabled();
        throw new OpmlException(SessionBase.RecordWriteErrorCode, "Cannot write to local stream.");
      }
    }
    else if(this.fileSlot.Value!=null)
    {
      try
      {
        this.fileSlot.Value.WriteRange(data, offset, count);
        if(suffix.Length>0)
        {
          this.fileSlot.Value.Write(suffix);
        }
      }
      catch(System.IO.IOException)
      {
        this.IsSslEnabled();
        throw new OpmlException(SessionBase.RecordWriteErrorCode, "Cannot write file \""+this.OutputPath+"\".");
      }
    }
  }
  protected internal void IsSslEnabled()
  {
    // The caller's local stream is closed only when IsMaintainConnection is true. The file in
    // fileSlot is always closed and cleared.
    if(this.LocalStream!=null&&this.IsMaintainConnection())
    {
      try
      {
        this.LocalStream.Close();
      }
      catch(System.IO.IOException)
      {
      }
      finally
      {
        this.LocalStream=null;
      }
    }
    if(this.fileSlot.Value!=null)
    {
      try
      {
        this.fileSlot.Value.Close();
      }
      catch(System.IO.IOException)
      {
      }
      finally
      {
        this.fileSlot.Value=null;
      }
    }
  }
  protected internal void SendFromPath(string path, int mode, int format, bool flag)
  {
    this.SendFromPathWithStream(path, mode, format, flag, null);
  }
  protected internal void SendFromPathWithStream(string path, int mode, int format, bool flag, StreamAdapter target)
  {
    if(this.InputStream==null)
    {
      this.OpenAndSend(path, mode, format, flag, target);
    }
    else
    {
      this.SendStreamCore(this.InputStream, mode, format, flag, target);
    }
  }
  protected internal void UploadPath(string path, int mode, int format, bool flag)
  {
    this.OpenAndSend(path, mode, format, flag, null);
  }
  protected internal void OpenAndSend(string path, int mode, int format, bool flag, StreamAdapter target)
  {
    StreamAdapter source=null;
    try
    {
      try
      {
        source=(StreamAdapter)(System.IO.Stream)new ChunkedStream(new FileStreamReader(path));
        // Format 1 sends the file with dot-stuffing.
        if(format==1)
        {
          source=new DotStuffedStreamReader(source);
        }
        this.SendStreamCore(source, mode, format, flag, target);
      }
      catch(System.IO.IOException)
      {
        throw new OpmlException(303, "Cannot open file \""+path+"\".");
      }
    }
    finally
    {
      try
      {
        // Any failure while closing is ignored, including a source that was never opened, so the
        // open error is the one that propagates.
        source.Close();
      }
      catch(System.Exception)
      {
      }
    }
  }
  protected internal void SendStream(StreamAdapter source, int mode, int format, bool flag)
  {
    this.SendStreamCore(source, mode, format, flag, null);
  }
  protected internal void SendStreamCore(StreamAdapter source, int mode, int format, bool flag, StreamAdapter target)
  {
    try
    {
      this.CopyStream(source, mode, target);
    }
    finally
    {
      // A stream that the caller set as InputStream stays open unless IsMaintainConnection is
      // true. Streams opened here from a path are always closed.
      if(this.InputStream==null||this.IsMaintainConnection())
      {
        try
        {
          source.Close();
        }
        catch(System.Exception)
        {
        }
      }
    }
  }
  private void CopyStream(StreamAdapter source, int mode, StreamAdapter target)
  {
    // An output buffer size of 0 falls back to SessionBase.DefaultBufferSize.
    byte[] chunk=new byte[this.GetOutBufferSize()==0?SessionBase.DefaultBufferSize:this.GetOutBufferSize()];
    while(true)
    {
      int count;
      try
      {
        count=source.ReadBlock(chunk, 0, chunk.Length);
      }
      catch(System.IO.IOException ex)
      {
        throw new OpmlException(305, ex.Message);
      }
      // Only -1 ends the copy. A read of 0 bytes just loops again.
      if(count==-1)
        break;
      this.WriteChunk(chunk, 0, count, mode, target);
    }
  }
  internal bool GetAuthHeader()
  {
    return this.SetAbsoluteTimeout(true);
  }
  internal bool SetAbsoluteTimeout(bool extract)
  {
    int index=-1;
    int length=0;
    byte[] terminator=this.GetSendPayload();
    // An empty terminator means no reply can ever be split out, so the result is false.
    if(terminator.Length>0)
    {
      index=this.Buffer.FindFirst(terminator);
      length=terminator.Length;
    }
    if(index!=-1&&extract)
    {
      byte[] data=this.Buffer.GetBuffer();
      this.ResponseText=this.DecodeText(data, 0, index);
      // Removes the reply text together with its terminator, so the next reply starts at index 0.
      this.Buffer.RemoveRange(0, index+length);
    }
    return index!=-1;
  }
  internal virtual void ReceiveUntilDone()
  {
    ((SessionBase)this).ThrowPendingErrors();
    this.ResponseText=null;
    // A reply may already be sitting in the buffer from an earlier read. It is taken from there
    // before waiting on the socket.
    if(this.Buffer.GetLength()>0&&this.GetAuthHeader())
    {
      return;
    }
    this.SetReadEnabled(true);
    this.WaitForMilliseconds(0);
    // Waits until RaiseDataReceived or GetAuthHeader fills ResponseText. If the connection drops
    // first, the pending error is thrown when there is one, otherwise a generic closed error.
    while(this.ResponseText==null)
    {
      if(!this.IsConnected())
       throw this.PendingError==null?new OpmlException(ProxySocket.ConnectionClosedError, "Connection closed."):this.PendingError;
      this.WaitUntilDeadline();
    }
  }
  internal virtual void AreEventsSynchronized()
  {
    object syncRoot=this.SyncRoot;
    System.Threading.Monitor.Enter(syncRoot);
    try
    {
      ((SessionBase)this).ThrowPendingErrors();
      this.ResponseText=null;
      if(this.Buffer.GetLength()>0)
      {
        if(this.GetAuthHeader())
         return;
      }
      // A single wait pass only. Reads are turned off again, so a reply is not guaranteed when
      // this returns.
      this.SetReadEnabled(true);
      this.WaitUntilDeadline();
      this.SetReadEnabled(false);
    }
    finally
    {
      System.Threading.Monitor.Exit(syncRoot);
    }
  }
  protected internal virtual string DecodeText(byte[] data, int offset, int count)
  {
    return BufferHelper.GF(data, offset, count);
  }
  public override void RaiseDataReceived(byte[] data, bool isEnd)
  {
    // When nothing is buffered and the data is final, the whole chunk is the reply, with no
    // terminator search.
    if(this.Buffer.GetLength()==0&&isEnd)
    {
      this.ResponseText=this.DecodeText(data, 0, data.Length);
    }
    else
    {
      this.Buffer.Put(data);
      if(isEnd)
      {
        // At end of data a terminator is appended, so any trailing bytes still form a last reply.
        this.Buffer.AppendText(BufferHelper.Us(this.GetSendPayload()));
      }
      if(!this.GetAuthHeader())
      {
        return;
      }
    }
    // Reading stops once a complete reply has been taken.
    this.SetReadEnabled(false);
  }
  public override void RaiseFirewallEvent(int count, byte[] data)
  {
    // Progress is not counted after an error is pending.
    if(this.PendingError==null)
    {
      this.BytesWritten+=count;
      this.OnDataWritten(0, this.BytesWritten, data);
    }
  }
  internal static int ComputePercent(long done, long total)
  {
    // For example, done 250 of total 1000 gives 25. When done exceeds total, the result is -1.
    int percent=(done<=total?(int)((done*100L)/total):(-1));
    return percent;
  }
  public override void OnErrorReported(int code, string message)
  {
  }
  public virtual void OnStatus(int code, string message)
  {
  }
  public virtual void OnProgress(int percent)
  {
  }
  public virtual void OnDataChunk(int direction, long position, byte[] data, int offset, int count)
  {
    this.OnDataWritten(direction, position, BufferHelper.F(data, offset, count));
  }
  public virtual void OnDataWritten(int direction, long position, byte[] data)
  {
  }
  public virtual void OnFinished(int code)
  {
  }
  protected internal const int StateIdle2=0;
  protected internal const int StateActive=1;
  protected internal ByteBuilder Buffer;
  protected internal string ResponseText;
  protected internal StreamAdapter InputStream;
  protected internal string InputPath;
  protected internal string OutputPath;
  protected internal int ErrorMode;
  protected internal StreamAdapter LocalStream;
  protected internal int Stage;
  internal long BytesWritten;
  protected internal ProgressCounter[] Segments;
  internal int ExpectedCode;
  private UnaryExpression.LayoutSlot fileSlot;
  internal int Retries;
  internal bool IsPaused2;
  internal bool IsCancelled;
  internal string Host;
  internal string UserName;
  internal string Password;
  internal string ProxyHost;
  internal string ProxyUser;
  internal string ProxyPassword;
  internal string Domain;
  internal string Protocol;
  internal bool IsSecure;
  internal bool IsPassive;
  internal string RemoteDirectory;
  internal bool IsBinary;
  internal bool IsResumable;
  internal DigestAuthenticator2 SourceProgress;
  internal DigestAuthenticator2 TargetProgress;
  internal string Banner;
  internal string Greeting;
  internal string Footer;
  internal ByteBuilder ReadBuffer;
  internal ByteBuilder WriteBuffer2;
  internal int ReadTimeout;
  internal int WriteTimeout;
  internal int RetryDelay;
  internal bool IsConnected2;
  internal bool IsLoggedIn;
  internal int MaxRetries;
  internal bool IsTerminated2;
  internal string Label2;
  internal int BlockSize;
  internal string Checksum;
  internal string Version;
  internal int Port;
  internal string DisplayName2;
  internal string Category;
  internal bool IsEnabled2;
  internal bool IsVisible2;
  internal bool IsReady2;
  internal string Description;
  internal int TotalCount;
  internal int DoneCount;
  internal string ResultCode;
  internal bool IsFinished;
  internal EntryList FinishedNotifier;
  internal bool IsQuiet;
  internal bool IsStrict;
  internal int Attempts;
  internal bool IsRemote;
  internal bool IsMultiPart;
  internal string Marker;
  internal int Offset;
  internal EntryList ErrorNotifier;
  internal string Path;
  internal long Length;
  internal string Owner;
  internal string Group;
  internal string Permissions;
  internal int Sequence;
  internal EntryList ProgressNotifier;
  internal EntryList CompletionNotifier;
  internal bool IsDirty;
  internal string Token;
  internal int Mode;
  internal DigestAuthenticator Header;
  internal int FirstIndex;
  internal int LastIndex;
  internal int MaxSize;
  internal int MinSize;
  internal int Pending;
  internal int Completed;
  internal int Retained;
  internal int Skipped;
  internal int Failed;
  internal string Command;
  internal string Argument;
  internal string RemoteName;
  internal string LocalName;
  internal string Extension;
  internal string Encoding;
  internal int ReplyCode;
  internal string ReplyText;
  internal int ErrorCode;
  internal string ErrorText;
  internal string Username;
  internal string Passphrase;
  internal string Salt;
  internal string Nonce;
  protected internal static byte[] SpaceBytes=BufferHelper.ToAsciiBytes(" ");
  protected internal static byte[] DashBytes=BufferHelper.ToAsciiBytes("-");
  internal FileTransferClient(object owner, object context)
  :
    this
 (owner, (System.Net.Sockets.Socket)null, context)
  {
  }
  internal FileTransferClient
 (object owner, System.Net.Sockets.Socket socket, object context)
  :
    base
 (owner, socket, context)
  {
    this.Buffer=new ByteBuilder();
    this.ResponseText=(null);
    this.InputStream=(null);
    this.InputPath=("");
    this.OutputPath=("");
    this.ErrorMode=(0);
    this.LocalStream=(null);
    this.fileSlot.Value=null;
    this.BytesWritten=0L;
    // Two progress counters are created, one per slot in Segments.
    this.Segments=new ProgressCounter[2];
    this.Segments[0]=new ProgressCounter();
    this.Segments[1]=new ProgressCounter();
    this.ExpectedCode=0;
    // The default timeout value is 60.
    this.SetTimeoutValue(60);
    ((ScriptSession)this).SetSynchronizeEvents(true);
  }
  internal static string JoinText(string first, string second)
  {
    return string.Concat(first, second);
  }
}
}
