/*
 * Sends a mail message made of a text body part and a list of file attachments, and forwards
 * events to the parent when the parent implements IStatSink. Reset gives the multipart writer one
 * part at index 0 for the body text and charset. At send time, BuildMessage appends the
 * attachments and writes the MIME output either to a temporary file or to memory, then sets the
 * message text and boundary. Execute guards sending with a state field under SyncRoot and a busy
 * flag. Its finally block clears busy, deletes any temporary file and returns the state to idle.
 */
using System;
using System.Collections;
using MelmeTro;

namespace Asn1Codec{
  internal class MailMessage:SmtpMailer{
    internal const int StateIdle3=0;
    internal const int StateSending=1;
    private FileNode tempFile;
    private int state;
    private string boundary;
    private bool busy;
    private bool overrideFilename;
    private IStatSink statSink;
    private MimeMultipartWriter mime;
    /// <summary>
    /// statSink stays null unless the parent is an IStatSink; the status overrides below forward to
    /// it only when it is set.
    /// </summary>
    public MailMessage(object parent,object owner):base(parent,owner){
      this.state=StateIdle3;
      this.boundary="";
      this.busy=false;
      this.tempFile=null;
      this.spareHeaders=new EntryList();
      this.retryCount2=1;
      this.overrideFilename=false;
      if(parent is IStatSink){
        this.statSink=(IStatSink)parent;
      }
      Reset();
    }
    private void Reset(){
      this.state=StateIdle3;
      this.boundary="";
      this.busy=false;
      this.tempFile=null;
      this.spareHeaders=new EntryList();
      this.retryCount2=1;
      this.overrideFilename=false;
      // The writer is limited to 1000 parts and gets an empty part at index 0, which
      // SetTls12SignatureAlgorithms later fills with the body text. An OpmlException while adding
      // that part is ignored.
      this.mime=new MimeMultipartWriter(null, SyncRoot);
      this.mime.SetMaxParts(1000);
      try{
        EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.mime.GetPartsList(), new MimePart(), 251, '\u00ED');
      }catch(OpmlException){   }
    }
    public override void ResetState(){
      Reset();
    }
    public override void ReleaseResources(bool disposing){
      if(this.mime!=null){
        this.mime.Dispose();
      }
      base.ReleaseResources(disposing);
    }
    /// <summary>
    /// Handles four named properties. For each one, when input.i() is true the current value is
    /// returned as text; otherwise the value read from input is stored and an empty string is
    /// returned. Any other name goes to the base class.
    /// </summary>
    protected internal override string ApplyConfigProperty(IConfigReader input){
      if(input.r("MessageTextEncoding")){
        if(input.i()){
          return ColumnVisitor.ConcatToString<object, object>("", (object)this.retryCount2, 763, 695);
        }
        this.retryCount2=input.c();
        return "";
      }
      if(input.r("OverrideFilename")){
        if(input.i()){
          return ColumnVisitor.ConcatToString<object, object>("", (object)this.GetTimeout2(), 104, 36);
        }
        SetEncodeFlag(input.a());
        return "";
      }
      if(input.r("AttachmentType")){
        int index=input.Q();
        if(input.i()){
          return ((AttachmentRecord)this.spareHeaders.PeekItem(index)).GetRoot();
        }
        ((AttachmentRecord)this.spareHeaders.PeekItem(index)).SetMediaType(input.K());
        return "";
      }
      if(input.r("AttachmentEncoding")){
        int index=input.Q();
        if(input.i()){
          return ColumnVisitor.ConcatToString<object, object>("", (object)((AttachmentRecord)this.spareHeaders.PeekItem(index)).GetTransferEncodingIndex(), 698, 758);
        }
        ((AttachmentRecord)this.spareHeaders.PeekItem(index)).SetTransferEncodingIndex(input.c());
        return "";
      }
      return base.ApplyConfigProperty(input);
    }
    public void SetRecordFile(string fileName){
      if(this.busy){
        throw new OpmlException(166, "Busy performing current action.");
      }
      AddAttachment(new AttachmentRecord(fileName,"",(StreamAdapter)null,""));
    }
    public override void Send(){
      Execute(1);
    }
    public void ThrowPendingErrors(){
      Execute(0);
    }
    public bool AcquireMasterThread(){
      return this.state==StateIdle3;
    }
    public int IsAbsoluteTimeout(){
      return this.state;
    }
    protected internal override void ResetState3(){
      if(this.spareHeaders!=null){
        TableInfoCollection.ClearList<System.Collections.ArrayList>(this.spareHeaders, 772, 803);
      }
      base.ResetState3();
    }
    protected internal virtual bool UpdateDeadline(){
      return true;
    }
    protected internal void GetSyncRoot(){
      if(!this.busy){
        BuildMessage(UpdateDeadline());
      }
    }
    public void SetHeaderText(string charset){
      this.mime.SetCharset(charset);
    }
    /// <summary>
    /// Removes the part at index 1, then appends each attachment after the body part. With
    /// OverrideFilename on, each attachment's file name is first replaced by its name.
    /// </summary>
    private void BuildMessage(bool useTempFile){
      if(this.busy){
        throw new OpmlException(166, "Busy performing current action.");
      }
      this.mime.RemovePart(1);
      object parts = this.mime.GetPartsList();
      for(int i=0; i<this.GetThreadCulture(); i++){
        AttachmentRecord attachment = (AttachmentRecord)this.spareHeaders.PeekItem(i);
        if(this.overrideFilename){
          attachment.SetFileName(attachment.GetName());
        }
        EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>((EntryList)parts, attachment, 251, '\u00ED');
      }
      if(this.GetThreadCulture()>0){
        // useTempFile comes from UpdateDeadline, which returns true here unless a subclass
        // overrides it. The temp file path is given to the writer, RunAction(3) writes the MIME
        // output, and the same path goes to the FileTransferClient view of this object. The
        // message text is then only the MIME preamble.
        if(useTempFile){
          this.tempFile=FileNode.CreateFromArgs("ipw", "tmp");
          this.mime.SetCurrentPartBytes(BufferHelper.Ux(this.tempFile.GetRawPath()));
          this.mime.RunAction(3);
          this.boundary=this.mime.GetCurrentPartValue();
          SetMessageFile("\r\nThis is a message encoded in MIME format.\r\n\r\n");
          ((FileTransferClient)this).SetTls12SignatureAlgorithms(this.tempFile.GetRawPath());
        } else {
          // In memory, the exported bytes are decoded with the Settings.S() charset and appended
          // to the preamble to form the message text.
          this.mime.ExportToBuffer();
          this.boundary=this.mime.GetCurrentPartValue();
          SetMessageFile(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("\r\nThis is a message encoded in MIME format.\r\n\r\n", BufferHelper.hT(this.mime.GetCurrentPartBytes(), Settings.S()), 692, 'ʍ'));
        }
      }else{
        // With no attachments there is no boundary: the message text is the decoded body part 0,
        // and the file path is cleared.
        this.boundary="";
        SetMessageFile(this.IsRunningOnMono());
        ((FileTransferClient)this).SetTls12SignatureAlgorithms("");
      }
      // busy stays true until Execute's finally block. Until then, GetSyncRoot skips rebuilding
      // and the setters that check busy throw code 166.
      this.busy=true;
    }
    /// <summary>
    /// Action 0 only interrupts (RaiseInterrupted), action 1 sends, and any other value does nothing.
    /// </summary>
    private void Execute(int action){
      if(action==0){
        RaiseInterrupted();
        return;
      }
      if(action!=1){
        return;
      }
      // The idle check and the switch to the sending state happen together under SyncRoot, so a
      // second concurrent Send throws code 166 instead of starting.
      lock(SyncRoot){
        if (this.state!=StateIdle3){
          throw new OpmlException(166, "Busy performing current action.");
        }
        ClaimSession();
        this.state=action;
      }
      try{
        GetSyncRoot();
        RunAction(3);
      }
      finally{
        // Cleanup runs even when building or sending throws. A failed temp file deletion is
        // reported through ReportError rather than thrown, and the state returns to idle under the
        // lock.
        this.busy=false;
        if(this.tempFile!=null){
          try{
            this.tempFile.TryRemove();
          }catch(Exception){
            this.ReportError(new OpmlException(SessionBase.RecordWriteErrorCode, MessageFormatter.y<string, string, string>("Could not delete temporary file \"", this.tempFile.GetFileName(), "\".", '\u032E', 770)));
          }
          this.tempFile=null;
        }
        lock(SyncRoot){
          this.state=StateIdle3;
        }
      }
    }
    public override string GetBody(){
      // The boundary is empty when the last build had no attachments, so the base body is then
      // returned unchanged.
      return MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(base.GetBody(), this.boundary, 509, 'Ǆ');
    }
    public AttachmentRecord GetAttachment(int index){
      EnsureAttachment(index);
      return (AttachmentRecord)this.spareHeaders.GetItem(index);
    }
    /// <summary>
    /// Throws code 202 for an index below 0 or at or beyond the count. A null slot within range
    /// gets a new empty AttachmentRecord.
    /// </summary>
    internal void EnsureAttachment(int index){
      if(index<0 || index>=this.spareHeaders.GetCount()){
        throw new OpmlException(202, "Invalid FileAttachmentIndex.");
      }
      if(this.spareHeaders.GetItem(index)==null){
        this.spareHeaders.InsertAtIndex((object)new AttachmentRecord(), index);
      }
    }
    public EntryList IsMasterThreadEnabled(){
      return this.spareHeaders;
    }
    public int GetThreadCulture(){
      return this.spareHeaders.GetCount();
    }
    public bool GetTimeout2(){
      return this.overrideFilename;
    }
    public void SetEncodeFlag(bool value){
      this.overrideFilename=value;
    }
    public void AddAttachment(AttachmentRecord attachment){
      EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.spareHeaders, attachment, 439, 'ơ');
    }
    public void RemoveAttachment(int index){
      this.spareHeaders.RemoveAtIndex(index);
    }
    /// <summary>
    /// Returns the bytes of part 0 decoded with the Settings.S() charset, or an empty string if the
    /// writer throws OpmlException.
    /// </summary>
    public string IsRunningOnMono(){
      try{
        return BufferHelper.hT(this.mime.GetPartBytes(0), Settings.S());
      }catch(OpmlException){
        return "";
      }
    }
    public void SetTls12SignatureAlgorithms(string message){

      if (this.busy){
        throw new OpmlException(166, "Busy performing current action.");
      }
      // For ISO-2022-JP, the part length value is set to 0 and the charset parameter is always
      // added. For other charsets, the parameter is added only when the charset is non-empty, and
      // the length value comes from the MessageTextEncoding setting (retryCount2).
      if (BufferHelper.EqualsOrdinal("ISO-2022-JP", Settings.S())){
        this.mime.SetPartLength(0, 0);
        this.mime.SetPartContentType(0, MessageFormatter.y<string, string, string>("charset=\"", Settings.S(), "\"", 'ɣ', 591));
      } else {
        if (ValueHelper.MeasureStringLength<string>(Settings.S(), 307, 294) > 0){
          this.mime.SetPartContentType(0, MessageFormatter.y<string, string, string>("charset=\"", Settings.S(), "\"", '\u0016', 58));
        }
        this.mime.SetPartLength(0, this.retryCount2);
      }
      this.mime.SetPartHeaderName(0, "text/plain");
      // A null message becomes empty bytes; otherwise the message is encoded through Settings.h.
      this.mime.SetPartBytesAt(0, (null == message) ? SessionBase.EmptyBytes : Settings.h(message));
    }
    public override void RaiseStatus(string warning, int number, string description, string source){
      if (null != this.statSink){
        this.statSink.WriteStatNamed(warning, number, description);
      }
    }
    public override void OnStatus(int callId, string value){
      if (null != this.statSink){
        this.statSink.WriteStatKey(callId, value);
      }
    }
    public override void OnProgress(int callId){
      if (null != this.statSink){
        this.statSink.WriteStatCount(callId);
      }
    }
    public override void OnDataWritten(int callId, long value, byte[] byteValue){
      if (null != this.statSink){
        // The value passed on is derived from the segment at callId; byteValue is not forwarded.
        this.statSink.WriteStatLarge(callId, value, ((FileTransferClient)this).Segments[callId].S(value));
      }
    }
    public override void OnFinished(int callId){
      if (null != this.statSink){
        this.statSink.WriteStatNumber(callId);
      }
    }
    public override void OnErrorReported(int callId, string value){
      if (null != this.statSink){
        this.statSink.WriteStatTag(callId, value);
      }
    }
    internal sealed class MessageContext{
      internal TextBuilder Builder;
      internal string Text;
      internal MessageContext(){
      }
    }
    internal sealed class MessageBuildState{
      internal int Index;
      internal string Name;
      internal EntryList Parts;
      internal XmlParser Parser;
      internal ConnectionBase Connection;
      internal MessageBuildState(){
      }
    }
  }
}
