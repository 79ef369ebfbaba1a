/*
 * Builds a MIME mail message from an HTML source given as a string, a stream or a file, and sends
 * it. ParseSource reads the source in chunks. It either feeds them to the MarkupParser built with
 * this instance or appends them unchanged to the HTML buffer. The handler methods build two bodies
 * side by side: a plain-text rendering in headerBuilder and rewritten HTML in state.Handler. While
 * rewriting, they register referenced images and linked files with content IDs and turn their
 * references into cid: links. SendMessage runs PerformAction, which builds the multipart message
 * through GetQuoteChar unless it is already built, and then executes the send. Settings are read
 * and written by name through ApplySetting.
 */
using System;
using System.IO;

namespace Asn1Codec {

  internal class MimeMessageBuilder : SmtpMailer, IPathHandler {
    /// <summary>
    /// Marker characters that WriteArray returns for the lt, gt, amp, nbsp and quot entities. Text
    /// handlers can then tell a decoded entity from literal text: they write the literal character
    /// into the plain text and the escaped form back into the HTML.
    /// </summary>
    private const char LtMarker = '\u0001';
    private const char GtMarker = '\u0002';
    private const char AmpMarker = '\u0003';
    private const char NbspMarker = '\u0004';
    private const char QuotMarker = '\u0005';
    /// <summary>
    /// Action codes for PerformAction. 0 closes the component and 1 builds and sends the message.
    /// currentAction holds the running code, and 0 means idle.
    /// </summary>
    private const int ActionInterrupt = 0;
    private const int ActionSendMail = 1;
    /// <summary>
    /// Nonzero only while a send runs. It is set and cleared under lock on aqf, so a second send
    /// during the first is rejected.
    /// </summary>
    private int currentAction;
    /// <summary>
    /// When true, source characters go through the markup parser, which produces the plain text and
    /// the resource registrations. When false, they are appended unchanged to the HTML buffer.
    /// </summary>
    private bool parseMarkup;
    /// <summary>
    /// Set by an opening PRE tag in WriteEntity and cleared by WriteStartElement on PRE. While it
    /// is set, whitespace is copied into the plain text without collapsing.
    /// </summary>
    private bool inPre;
    /// <summary>
    /// ConnectionEndpoint items. Slots may stay null until EnsureAttachmentAt fills them.
    /// </summary>
    private NamespaceList attachments;
    /// <summary>
    /// Set by GetQuoteChar only when temp files are in use. PerformAction deletes it and sets it
    /// back to null after each send.
    /// </summary>
    protected internal ByteEncoder TempFile;
    private string currentDirectory;
    /// <summary>
    /// Both source fields are read by ParseSource. sourceHtml takes precedence over dataStream, and
    /// the sourceFile contents are appended after whichever of those was read.
    /// </summary>
    private string sourceFile;
    private string sourceHtml;
    /// <summary>
    /// Holds most per-message state. IsActive is the use-temp-file flag, IsEncrypted the
    /// override-filename flag and IsComplete marks an already built message. Title is the BASE
    /// href, Owner the image list, Handler the HTML buffer and Location the value appended to the
    /// body text. Tag is the temp file path, Label the outer content type, Data the last bytes from
    /// NotifyBytes and Entries the markup parser.
    /// </summary>
    private ProxySession.RequestState state;
    internal PgpProcessor HtmlRenderer;
    internal ByteBuffer2 MessageFormatter;

    /// <summary>
    /// Assigns the same defaults as InitializeState and then calls it, which also creates the text
    /// builders and the parser. An owner that implements IRecordReader becomes the target of the
    /// forwarded events.
    /// </summary>
    public MimeMessageBuilder(object owner, object handlers) : base(owner, handlers) {
      state = new ProxySession.RequestState();
      currentAction = 0;
      state.IsActive = true;
      state.IsEncrypted = false;
      parseMarkup = false;
      inPre = false;
      state.IsComplete = false;
      state.Title = "";
      state.Owner = new NamespaceList();
      recipients = new NamespaceList();
      attachments = new NamespaceList();
      TempFile = null;
      headerBuilder = null;
      state.Handler = null;
      state.Location = "";
      currentDirectory = "";
      sourceFile = "";
      sourceHtml = "";
      state.Tag = "";
      bufferLength = 1;
      state.Data = BufferDefaults.v;
      state.Label = "";
      dataStream = null;
      state.Entries = null;
      fileInfo = null;
      if (owner is IRecordReader) {
        fileInfo = (IRecordReader)owner;
      }
      InitializeState();
    }

    /// <summary>
    /// Returns every field to its default and creates fresh plain-text and HTML builders. It also
    /// creates a new MarkupParser wired to this instance and aqf, and passes it the
    /// "HTMLComments=true" setting string.
    /// </summary>
    private void InitializeState() {
      currentAction = 0;
      state.IsActive = true;
      state.IsEncrypted = false;
      parseMarkup = false;
      inPre = false;
      state.IsComplete = false;
      state.Title = "";
      state.Owner = new NamespaceList();
      recipients = new NamespaceList();
      attachments = new NamespaceList();
      TempFile = null;
      headerBuilder = null;
      state.Handler = null;
      state.Location = "";
      currentDirectory = "";
      sourceFile = "";
      sourceHtml = "";
      state.Tag = "";
      bufferLength = 1;
      state.Data = BufferDefaults.v;
      state.Label = "";
      dataStream = null;
      state.Entries = null;
      headerBuilder = new TextBuilder();
      state.Handler = new TextBuilder();
      state.Entries = new MarkupParser(this, aqf);
      state.Entries.SetFileHashAlgorithm("HTMLComments=true");
    }

    public override void ResetState() {
      InitializeState();
    }

    /// <summary>
    /// Disposes the markup parser before the base class handles the change.
    /// </summary>
    public override void OnOpenChanged(bool disposing) {
      if (state.Entries != null) {
        state.Entries.Dispose();
      }
      base.OnOpenChanged(disposing);
    }

    /// <summary>
    /// fileInfo changes only when the new handlers implement IRecordReader; otherwise the previous
    /// listener stays.
    /// </summary>
    public override void SetHandlers(object handlers) {
      if (handlers is IRecordReader) {
        fileInfo = (IRecordReader)handlers;
      }
      base.SetHandlers(handlers);
    }

    public override void SendMessage() {
      PerformAction(ActionSendMail);
    }

    /// <summary>
    /// Runs the interrupt action, which only calls Close.
    /// </summary>
    public void GetCompressionLevel() {
      PerformAction(ActionInterrupt);
    }

    public int GetSyncFlag() {
      return currentAction;
    }

    /// <summary>
    /// Appends state.Location, which GetQuoteChar fills after a multipart build. Before such a
    /// build it is empty, and ClearSession clears it again.
    /// </summary>
    public override string GetBodyText() {
      return AtomFeed.ConcatValues(base.GetBodyText(), state.Location, 156, 165);
    }

    public string GetAlgorithm() {
      return state.Tag;
    }

    /// <summary>
    /// A null path is stored as NullToEmptyText produces it. The stored value is the path
    /// GetQuoteChar hands to ByteEncoder.b.
    /// </summary>
    public void SendText(string path) {
      state.Tag = TextCodec3.NullToEmptyText(path);
    }

    public string ReceiveAll() {
      return state.Label;
    }

    public void SetComment(string contentType) {
      state.Label = contentType;
    }

    public bool GetUseTempFile() {
      return state.IsActive;
    }

    public void SetUseTempFile(bool value) {
      state.IsActive = value;
    }

    /// <summary>
    /// GetQuoteChar consults this several times and relies on it giving the same answer each time
    /// (see the cast near its end). An override must keep that answer stable for one build.
    /// </summary>
    protected internal virtual bool ShouldUseTempFile() {
      return state.IsActive;
    }

    /// <summary>
    /// Builds the full message and sets IsComplete, so PerformAction does not rebuild it. Output
    /// goes to a temp file created from state.Tag, or to an in-memory StreamHelper. When there is
    /// no HTML and no extra part, the plain text alone becomes the message text. Otherwise the
    /// encoded MIME body follows a fixed preamble. The output is closed in every case, and errors
    /// from closing it are ignored so they cannot replace an exception already in flight.
    /// </summary>
    protected internal void GetQuoteChar() {
      BufferedStreamBase output = null;
      try {
        if (ShouldUseTempFile()) {
          TempFile = ByteEncoder.b(state.Tag);
          try {
            output = (BufferedStreamBase)(Stream)new OutputStreamAdapter(new FileDataSink(TempFile));
          } catch (IOException) {
            throw new PgpException(306, "Error creating temporary file.");
          }
        } else {
          output = new StreamHelper();
        }
        IBodyCodec alternative = null;
        IBodyCodec message = new IBodyCodec(null, aqf);
        // One body part plus one per image, attachment and linked file. For example, 2 images, 1
        // attachment and no linked files give 4.
        int partCount = 1 + state.Owner.ItemCount() + attachments.ItemCount() + recipients.ItemCount();
        // The simplest case: the plain text is the message text and GetBodyText supplies the other
        // headers. No MIME structure is built.
        if (partCount == 1 && state.Handler.Length == 0) {
          SetMessageText(headerBuilder.ToText());
          SetOtherHeadersRaw(GetBodyText());
        } else {
          ((BufferDefaults)message).SetFileHashAlgorithm(TemplateFormatter.X("MaxParts=", partCount, 3, 976, 943));
          HashWriter.ClearArrayList(message.aq(), 130, 225);
          for (int i = 0; i < partCount; i++) {
            DavLockEntry.AddAndGetIndex(message.aq(), new MimeEntity(), '\u02A0', 688);
          }
          // HTML present: a nested multipart/alternative with two entities is built. Index 0 is
          // paired with the plain text and "text/plain", index 1 with the HTML buffer and
          // "text/html", and both get bufferLength, the MessageTextEncoding setting. The charset
          // parameter is added to both only when the charset value is not empty.
          if (state.Handler.Length > 0) {
            alternative = new IBodyCodec(null, aqf);
            DavLockEntry.AddAndGetIndex(alternative.aq(), new MimeEntity(), '\u00AE', 190);
            DavLockEntry.AddAndGetIndex(alternative.aq(), new MimeEntity(), '\u02FB', 747);
            alternative.OnCharset(GetSignerCertificate());
            alternative.SetInputString("multipart/alternative");
            alternative.G(0, ((BufferDefaults)this).M.i(headerBuilder.ToText()));
            alternative.r(0, "text/plain");
            alternative.u(0, bufferLength);
            alternative.G(1, ((BufferDefaults)this).M.i(state.Handler.ToText()));
            alternative.u(1, bufferLength);
            alternative.r(1, "text/html");
            string charset = ((BufferDefaults)this).M.V();
            if (StringLengthHelper.LengthOf(charset, 105, 74) > 0) {
              alternative.S(0, MessageBuilder.Format("charset=\"", charset, "\"", 6, 'g'));
              alternative.S(1, MessageBuilder.Format("charset=\"", charset, "\"", 697, '\u02D8'));
            }
            // With other parts, the alternative is finalized and becomes part 0 of the outer
            // message. Without them, the alternative itself is written out as the whole message.
            if (partCount > 1) {
              alternative.aa();
              message.G(0, alternative.aU());
              message.u(0, 4);
              message.BA(0, alternative.ae());
            } else {
              alternative.V(output);
              state.Location = alternative.ae();
              // The message text becomes a fixed MIME preamble. The encoded body follows it either
              // from the temp file named through SetSourcePath or, when no temp file is used, from
              // the bytes appended near the end of this method.
              SetMessageText("\r\nThis is a message encoded in MIME format.\r\n\r\n");
              if (ShouldUseTempFile()) {
                SetSourcePath(TempFile.xU());
              }
            }
          } else {
            // No HTML but other parts: part 0 carries the plain text as "text/plain". It gets code
            // 0 plus a charset parameter when the charset value is not empty, and code 1
            // otherwise.
            if (partCount > 1) {
              if (StringLengthHelper.LengthOf(((BufferDefaults)this).M.V(), 335, 364) != 0) {
                message.u(0, 0);
                message.S(0, MessageBuilder.Format("charset=\"", ((BufferDefaults)this).M.V(), "\"", 691, '\u02D2'));
              } else {
                message.u(0, 1);
              }
              message.r(0, "text/plain");
              // If there is no plain-text builder, BufferDefaults.v is used instead.
              message.G(0, headerBuilder == null ? BufferDefaults.v : ((BufferDefaults)this).M.i(headerBuilder.ToText()));
            } else {
              SetMessageText(headerBuilder.ToText());
            }
          }
          // The outer content type comes from the OuterMimeContentType setting if one is set.
          // Otherwise it is multipart/related when images exist and multipart/mixed when they do
          // not.
          if (partCount > 1) {
            if (StringLengthHelper.LengthOf(state.Label, 629, 598) > 0) {
              message.SetInputString(state.Label);
            } else if (state.Owner.ItemCount() > 0) {
              message.SetInputString("multipart/related");
            } else {
              message.SetInputString("multipart/mixed");
            }
            // Parts are numbered in a fixed order: 0 is the body, then images, then attachments,
            // then linked files, which matches partCount. For example, with 2 images and 1
            // attachment the images sit at 1 and 2 and the attachment at 3.
            int part = 1;
            for (int i = 0; i < state.Owner.ItemCount(); i++) {
              string imagePath = GetImage(i).GetTitle();
              imagePath = ResolvePath(imagePath);
              byte[] imageData = GetImage(i).GetPayload();
              // An image with an in-memory payload is sent from those bytes and labeled
              // "image/bmp". Any other image is read from its path, resolved against
              // currentDirectory, and a missing file raises a PgpException before anything is
              // sent.
              if (imageData != null && imageData.Length > 0) {
                message.G(part, ((Archive2)state.Owner.GetItem(i)).GetPayload());
                message.r(part, "image/bmp");
              } else {
                EnsureFileExists(imagePath);
                message.P(part, imagePath);
              }
              string contentId = GetImage(i).GetValue();
              // The content ID is wrapped in angle brackets and marked inline, so it matches the
              // cid: references WriteEntity wrote into the HTML.
              message.e(part, MessageBuilder.Format("<", contentId, ">", 723, '\u02B2'));
              message.l(part, "inline");
              part++;
            }
            // Attachments are placed directly into the message's part list at the next positions.
            // With OverrideFilename on, each attachment's file name is first replaced by its name.
            for (int i = 0; i < GetHeaders(); i++) {
              NamespaceList parts = (NamespaceList)message.aq();
              ConnectionEndpoint attachment = (ConnectionEndpoint)attachments.GetItemAt(i);
              if (state.IsEncrypted) {
                attachment.SetFileName(attachment.GetName());
              }
              parts.SetItem(attachment, part);
              part++;
            }
            // RegisterLinkedFile with a valid index returns that entry's content ID, generating
            // one if it has none. Each linked file must exist on disk after path resolution.
            for (int i = 0; i < recipients.ItemCount(); i++) {
              string fileName = GetLinkedFileName(i);
              string contentId = RegisterLinkedFile(i, fileName);
              fileName = ResolvePath(fileName);
              EnsureFileExists(fileName);
              message.P(part, fileName);
              message.e(part, MessageBuilder.Format("<", contentId, ">", 853, '\u0334'));
              message.u(part, 2);
              string extension = "";
              if (StringFinder.J(fileName, ".", '\u00C2', 195) >= 0) {
                extension = TextCodec3.SubstringFrom(fileName, nsoftware.core.CHTTPContextWrapper.IndexOfString(fileName, ".", 478, '\u01F5'));
              }
              // Stylesheets are labeled "text/css" with code 1. Every other linked file keeps code
              // 2 and the type stored with its entry.
              if (XmlName.AreEqual(extension, ".css", 119, 0)) {
                message.u(part, 1);
                message.r(part, "text/css");
              } else {
                message.u(part, 2);
                message.r(part, GetLinkedFileType(i));
              }
              part++;
            }
            // Writes the whole outer message, stores its value for GetBodyText and sets the same
            // preamble as in the single-part branch.
            message.V(output);
            state.Location = message.ae();
            SetMessageText("\r\nThis is a message encoded in MIME format.\r\n\r\n");
            if (ShouldUseTempFile()) {
              SetSourcePath(TempFile.xU());
            }
          }
        }
        // Without a temp file the encoded bytes are in memory, so they are decoded and appended
        // after the preamble. The cast holds only because this case chose a StreamHelper at the
        // start.
        if (!ShouldUseTempFile()) {
          SetMessageText(string.Concat(GetMessageText(), TextCodec3.DecodeDefaultText(((StreamHelper)output).ToByteArray())));
        }
        state.IsComplete = true;
      } finally {
        if (output != null) {
          try {
            output.Close();
          } catch (IOException) {
          }
        }
      }
    }

    /// <summary>
    /// Interrupt just closes. Send checks under lock on aqf that no action is running (error 166)
    /// and marks the action. It then builds the message if needed and executes it. Afterwards it
    /// always clears IsComplete, so the next send rebuilds, and deletes any temp file. A failed
    /// delete goes to Y as error 304 instead of being thrown. Finally the action is reset and the
    /// connection released under the lock. Other codes do nothing.
    /// </summary>
    private void PerformAction(int action) {
      if (action == ActionInterrupt) {
        Close();
      } else if (action == ActionSendMail) {
        lock (aqf) {
          if (currentAction != 0) {
            throw new PgpException(166, "Busy performing current action.");
          }
          EnsureStarted();
          currentAction = action;
        }
        try {
          if (!state.IsComplete) {
            GetQuoteChar();
          }
          ExecuteAction(3);
        } finally {
          state.IsComplete = false;
          if (TempFile != null) {
            try {
              TempFile.V();
            } catch (Exception) {
              Y(new PgpException(304, MessageBuilder.Format("Could not delete temporary file \"", TempFile.d(), "\".", 502, '\u0197')));
            }
            TempFile = null;
          }
          lock (aqf) {
            currentAction = 0;
            ReleaseConnection();
            IsFlagSet();
          }
        }
      }
    }

    /// <summary>
    /// Empties the attachment list in addition to the base clearing, and drops the stored value
    /// that GetBodyText appends.
    /// </summary>
    protected internal override void ClearSession() {
      if (attachments != null) {
        HashWriter.ClearArrayList(attachments, 1011, 912);
      }
      base.ClearSession();
      state.Location = "";
    }

    /// <summary>
    /// Matches the setting by name. When setting.t() is true, the current value is returned as
    /// text; otherwise the new value is applied and "" is returned. MessageHeadersString and
    /// TransferText are only read here, so an attempt to set them reaches the base class.
    /// AttachmentType and AttachmentEncoding take their index from the setting and use it without
    /// the range check that GetAttachment applies.
    /// </summary>
    protected internal override string ApplySetting(ConfigEntry2 setting) {
      int index;
      if (setting.X("CurrentDirectory")) {
        if (setting.t()) {
          return GetCurrentDirectory();
        }
        SetCurrentDirectory(setting.W());
      } else if (setting.X("TempFilePath")) {
        if (setting.t()) {
          return GetAlgorithm();
        }
        SendText(setting.W());
      } else if (setting.X("OuterMimeContentType")) {
        if (setting.t()) {
          return ReceiveAll();
        }
        SetComment(setting.W());
      } else if (setting.X("OverrideFilename")) {
        if (setting.t()) {
          // OverrideFilename is read through GetConnectionTimeout, which returns the IsEncrypted
          // flag it sets.
          return NumberBlock.JoinPair("", GetConnectionTimeout(), 682, 751);
        }
        SetOverrideFilename(setting.u());
      } else if (setting.X("AttachmentType")) {
        index = setting.r();
        if (setting.t()) {
          return ((ConnectionEndpoint)attachments.GetItemAt(index)).GetContentType();
        }
        ((ConnectionEndpoint)attachments.GetItemAt(index)).SetContentType(setting.W());
      } else if (setting.X("MessageTextEncoding")) {
        if (setting.t()) {
          return NumberBlock.JoinPair("", bufferLength, 413, 472);
        }
        bufferLength = setting.C();
      } else if (setting.X("MessageHeadersString") && setting.t()) {
        return base.GetHeaders();
      } else if (setting.X("TransferText") && setting.t()) {
        // TransferText returns the bytes NotifyBytes last stored, decoded as text.
        return TextCodec3.DecodeAsciiOrLatin1(state.Data);
      } else if (setting.X("HTMLComments")) {
        return state.Entries.ApplySetting(setting);
      } else if (setting.X("UseTempFile")) {
        if (setting.t()) {
          return NumberBlock.JoinPair("", GetUseTempFile(), 287, 346);
        }
        SetUseTempFile(setting.u());
      } else if (setting.X("AttachmentEncoding")) {
        index = setting.r();
        if (setting.t()) {
          return NumberBlock.JoinPair("", ((ConnectionEndpoint)attachments.GetItemAt(index)).GetEncodingIndex(), 182, 243);
        }
        ((ConnectionEndpoint)attachments.GetItemAt(index)).SetEncodingIndex(setting.C());
      } else {
        return base.ApplySetting(setting);
      }
      return "";
    }

    /// <summary>
    /// Reparses at once. A non-empty sourceHtml still takes precedence over this stream.
    /// </summary>
    public void SetSourceStream(BufferedStreamBase stream) {
      dataStream = stream;
      ParseSource();
    }

    /// <summary>
    /// Raises a PgpException with code BufferDefaults.t when the check on the path fails.
    /// GetQuoteChar calls this before each file-based part.
    /// </summary>
    private void EnsureFileExists(string path) {
      if (!new ByteEncoder(path).b()) {
        throw new PgpException(BufferDefaults.t, MessageBuilder.Format("File '", path, "' does not exist.", 240, '\u0091'));
      }
    }

    public NamespaceList GetHost() {
      return attachments;
    }

    /// <summary>
    /// Checks the index and creates a ConnectionEndpoint in an empty slot before returning it, so
    /// callers never get null.
    /// </summary>
    public ConnectionEndpoint GetAttachment(int index) {
      EnsureAttachmentAt(index);
      return (ConnectionEndpoint)attachments.GetItem(index);
    }

    /// <summary>
    /// Valid indexes are 0 through count-1; anything else raises error 202.
    /// </summary>
    internal void EnsureAttachmentAt(int index) {
      if (index < 0 || index >= attachments.ItemCount()) {
        throw new PgpException(202, "Invalid AttachmentIndex.");
      }
      if (attachments.GetItem(index) == null) {
        attachments.SetItem(new ConnectionEndpoint(), index);
      }
    }

    public int GetHeaders() {
      return attachments.ItemCount();
    }

    /// <summary>
    /// Negative counts are ignored. AddAttachment passes the current count plus one here and then
    /// reads the last index, so the list is expected to take on the new count.
    /// </summary>
    private void SetAttachmentCount(int count) {
      if (count >= 0) {
        attachments.TruncateTo(count);
      }
    }

    public bool GetConnectionTimeout() {
      return state.IsEncrypted;
    }

    public void SetOverrideFilename(bool value) {
      state.IsEncrypted = value;
    }

    /// <summary>
    /// With 2 attachments, the count becomes 3 and slot 2 is created by GetAttachment and given
    /// fileName.
    /// </summary>
    public void AddAttachment(string fileName) {
      SetAttachmentCount(GetHeaders() + 1);
      GetAttachment(GetHeaders() - 1).SetHost(fileName);
    }

    /// <summary>
    /// Clears image and linked-file registrations so that after reparsing they reflect only the new
    /// source.
    /// </summary>
    private void ClearImages() {
      HashWriter.ClearArrayList(state.Owner, 235, 136);
      recipients.Clear();
    }

    /// <summary>
    /// Resets both bodies, the base href, inPre and the parser, then reads in 4096-character
    /// chunks. sourceHtml is read if set, otherwise dataStream. sourceFile is read after that, so
    /// its text is appended to the earlier content. Only the parser path registers resources and
    /// fills the plain text. Any IOException becomes error 305, and the parser's end-of-document
    /// step runs only after a successful read.
    /// </summary>
    private void ParseSource() {
      ClearImages();
      headerBuilder.SetLength(0);
      state.Handler.SetLength(0);
      inPre = false;
      state.Title = "";
      state.Entries.CompleteNode();
      state.Entries.SetStoreName(GetEncoding());
      char[] buffer = new char[4096];
      int count;
      try {
        if (StringLengthHelper.LengthOf(sourceHtml, 334, 365) > 0 || dataStream != null) {
          TextReader reader;
          if (StringLengthHelper.LengthOf(sourceHtml, 513, 546) > 0) {
            reader = new StringReader(sourceHtml);
          } else {
            reader = HashtableUtil.u(dataStream, ((BufferDefaults)this).M.V());
          }
          while ((count = KeyDerivationBase.O(reader, buffer, 0, buffer.Length, 956, '\u03A0')) > 0) {
            if (parseMarkup) {
              state.Entries.WriteChars(buffer, 0, count);
            } else {
              state.Handler.AppendRange(buffer, 0, count);
            }
          }
        }
        if (StringLengthHelper.LengthOf(sourceFile, 59, 24) > 0) {
          BufferedStreamBase input = null;
          try {
            input = (BufferedStreamBase)(Stream)new InputStreamAdapter(new FileBackedStream(sourceFile));
            TextReader reader = HashtableUtil.u(input, ((BufferDefaults)this).M.V());
            while ((count = KeyDerivationBase.O(reader, buffer, 0, buffer.Length, 694, '\u02AA')) > 0) {
              if (parseMarkup) {
                state.Entries.WriteChars(buffer, 0, count);
              } else {
                state.Handler.AppendRange(buffer, 0, count);
              }
            }
          } finally {
            try {
              if (input != null) {
                input.Close();
              }
            } catch (Exception) {
            }
          }
        }
      } catch (IOException) {
        throw new PgpException(305, "Cannot read file.");
      }
      state.Entries.ValidateDocumentEnd(false);
    }

    public Archive2 GetImage(int index) {
      EnsureImageAt(index);
      return (Archive2)state.Owner.GetItem(index);
    }

    /// <summary>
    /// Same rule as EnsureAttachmentAt, for the image list: the index must be in range and an empty
    /// slot gets a new Archive2.
    /// </summary>
    internal void EnsureImageAt(int index) {
      if (index < 0 || index >= state.Owner.ItemCount()) {
        throw new PgpException(202, "Inavlid ImageIndex.");
      }
      if (state.Owner.GetItem(index) == null) {
        state.Owner.SetItem(new Archive2(), index);
      }
    }

    public NamespaceList GetCompressionId() {
      return state.Owner;
    }

    public string GetHtmlOutput() {
      return state.Handler.ToText();
    }

    public void SetSourceHtml(string html) {
      sourceHtml = html;
      ParseSource();
    }

    public string GetCurrentDirectory() {
      return currentDirectory;
    }

    /// <summary>
    /// An empty directory is stored as ".", so path resolution always has a base.
    /// </summary>
    public void SetCurrentDirectory(string directory) {
      if (XmlName.AreEqual(directory, "", 391, 496)) {
        directory = ".";
      }
      currentDirectory = directory;
    }

    /// <summary>
    /// Paths that ExtensionChecks.F accepts are returned unchanged. All others are combined with
    /// currentDirectory.
    /// </summary>
    private string ResolvePath(string path) {
      if (ExtensionChecks.F(path, 476, '\u0192')) {
        return path;
      }
      return new ByteEncoder(currentDirectory, path).xU();
    }

    public string GetSourceFile() {
      return sourceFile;
    }

    /// <summary>
    /// Stores the path, reparses, and then sets the current directory to the path prefix ending
    /// just after the separator StringFinder.J locates. If J reports -1, the prefix is empty and
    /// the directory becomes ".". Relative resource paths are resolved only when the message is
    /// built, so the directory is updated in time.
    /// </summary>
    public void SetSourceFile(string path) {
      sourceFile = TextCodec3.NullToEmptyText(path);
      ParseSource();
      if (StringLengthHelper.LengthOf(path, 651, 680) > 0) {
        SetCurrentDirectory(TextCodec3.SubstringRange(path, 0, StringFinder.J(path, ByteEncoder.h, '\u03FB', 1018) + 1));
      }
    }

    /// <summary>
    /// Builds a content ID by keeping characters that pass IsAsciiNameChar and writing every other
    /// character as its decimal code. If letters pass, "a b" becomes "a32b".
    /// </summary>
    private string MakeContentId(string name) {
      TextBuilder id = new TextBuilder();
      for (int i = 0; i < StringLengthHelper.LengthOf(name, 506, 473); i++) {
        char ch = CryptoHelpers.GetCharAt(name, i, 803, 776);
        if (DigestAlgorithmIdentifier.IsAsciiNameChar(ch, 7, '$')) {
          id.Append(ch);
        } else {
          id.Append((object)(int)ch);
        }
      }
      return id.ToText();
    }

    /// <summary>
    /// Linear search by entry name; returns -1 when no entry matches.
    /// </summary>
    private int IndexOfName(string name, NamespaceList list) {
      for (int i = 0; i < list.ItemCount(); i++) {
        if (XmlName.AreEqual(((CookieRecord)list.GetItem(i)).GetName(), name, 893, 778)) {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// Looks up the entry at index. With -1 or an out-of-range index, it searches by name instead,
    /// so a resource referenced twice reuses one entry and one part. A new entry gets a type from
    /// its extension: .GIF, .JPG or .JPEG (any case), else application/binary. An entry without a
    /// content ID gets one generated from the path.
    /// </summary>
    private string RegisterResource(int index, NamespaceList list, string path) {
      path = TextCodec3.Y(3, path);
      if (index == -1 || index >= list.ItemCount()) {
        index = IndexOfName(path, list);
      }
      if (index == -1) {
        string extension = nsoftware.core.CHTTPContextWrapper.IndexOfString(path, ".", 695, '\u029C') >= 0 ? TextCodec3.SubstringFrom(path, nsoftware.core.CHTTPContextWrapper.IndexOfString(path, ".", 184, '\u0093')) : "";
        if (TextCodec3.EqualsIgnoreCase(extension, ".GIF")) {
          DavLockEntry.AddAndGetIndex(list, new Archive2(path, MakeContentId(path), "image/gif"), '\u0397', 903);
        } else if (TextCodec3.EqualsIgnoreCase(extension, ".JPG") || TextCodec3.EqualsIgnoreCase(extension, ".JPEG")) {
          DavLockEntry.AddAndGetIndex(list, new Archive2(path, MakeContentId(path), "image/jpeg"), '\u0272', 610);
        } else {
          DavLockEntry.AddAndGetIndex(list, new Archive2(path, MakeContentId(path), "application/binary"), '\u0180', 400);
        }
        index = list.ItemCount() - 1;
      }
      string contentId = ((Archive2)list.GetItem(index)).GetValue();
      if (contentId == null) {
        Archive2 item = (Archive2)list.GetItem(index);
        string newId = MakeContentId(path);
        contentId = newId;
        item.SetValue(newId);
      }
      return contentId;
    }

    private string RegisterImage(int index, string path) {
      return RegisterResource(index, state.Owner, path);
    }

    private string RegisterLinkedFile(int index, string path) {
      return RegisterResource(index, recipients, path);
    }

    private string GetLinkedFileName(int index) {
      return ((CookieRecord)recipients.GetItem(index)).GetName();
    }

    private string GetLinkedFileType(int index) {
      return ((CookieRecord)recipients.GetItem(index)).GetDomain();
    }

    public string GetPlainText() {
      return headerBuilder.ToText();
    }

    /// <summary>
    /// A null text leaves the plain-text body empty.
    /// </summary>
    public void SetPlainText(string text) {
      headerBuilder.SetLength(0);
      if (text != null) {
        headerBuilder.Append(text);
      }
    }

    public bool GetUseTextBuffer() {
      return parseMarkup;
    }

    public void SetUseTextBuffer(bool value) {
      parseMarkup = value;
    }

    /// <summary>
    /// Combines a base with a relative path. An empty base returns the path, an empty path returns
    /// the base, and a path with ':' as its second character is returned unchanged. A leading '/'
    /// or '\' is dropped after the base is cut after the separator IndexOfString finds. A separator
    /// is added only when the base lacks one, so "dir" and "img.png" give "dir/img.png".
    /// </summary>
    private static string CombineUrl(string baseUrl, string path) {
      if (TextCodec3.IsNullOrShort(baseUrl)) {
        return path;
      }
      if (TextCodec3.IsNullOrShort(path)) {
        return baseUrl;
      }
      if (StringLengthHelper.LengthOf(path, 237, 206) > 1 && CryptoHelpers.GetCharAt(path, 1, 552, 515) == ':') {
        return path;
      }
      if (TripleDesHelper.MatchStrings(path, "/", 480, 467) || TripleDesHelper.MatchStrings(path, "\\", 572, 527)) {
        int index = nsoftware.core.CHTTPContextWrapper.IndexOfString(baseUrl, "/", 392, '\u01A3');
        if (index < 0) {
          index = nsoftware.core.CHTTPContextWrapper.IndexOfString(baseUrl, "\\", 757, '\u02DE');
        }
        if (index >= 0) {
          baseUrl = TextCodec3.SubstringRange(baseUrl, 0, index + 1);
        }
        path = TextCodec3.SubstringFrom(path, 1);
      }
      if (!Poly1305Mac.EndsWithText(baseUrl, "/", '\u00DA', '\u00F2') && !baseUrl.EndsWith("\\")) {
        baseUrl += "/";
      }
      return baseUrl + path;
    }

    /// <summary>
    /// This and the event methods below forward to the listener only when one was given; otherwise
    /// the event is dropped.
    /// </summary>
    public override void OnMessageEvent(string source, int code, string text, string detail) {
      if (fileInfo != null) {
        fileInfo.v(source, code, text);
      }
    }

    public override void WriteLog(int level, string message) {
      if (fileInfo != null) {
        fileInfo.S(level, message);
      }
    }

    public override void OpenMime(int index) {
      if (fileInfo != null) {
        fileInfo.A(index);
      }
    }

    /// <summary>
    /// The bytes are stored for the TransferText setting even when no listener is attached.
    /// </summary>
    public override void NotifyBytes(int index, long count, byte[] data) {
      state.Data = data;
      if (fileInfo != null) {
        fileInfo.a(index, count, Buffers[index].Q(count));
      }
    }

    public override void CloseMime(int index) {
      if (fileInfo != null) {
        fileInfo.B(index);
      }
    }

    public override void ReportMessage(int code, string message) {
      if (fileInfo != null) {
        fileInfo.Y(code, message);
      }
    }

    /// <summary>
    /// Handles text content. The HTML buffer gets each character unchanged, or the escaped form of
    /// an entity marker. Outside PRE, the plain text collapses each whitespace run to one space,
    /// seeded from its last character so runs spanning calls also collapse. For example, "a \n b"
    /// gives plain "a b" while the HTML keeps all of it.
    /// </summary>
    public void ForwardEntity(string text) {
      bool lastWasSpace = false;
      if (headerBuilder.Length > 0) {
        char last = TextCodec3.fX(headerBuilder, headerBuilder.Length - 1);
        if (last == ' ' || last == '\n') {
          lastWasSpace = true;
        }
      }
      for (int i = 0; i < StringLengthHelper.LengthOf(text, 874, 841); i++) {
        char ch = CryptoHelpers.GetCharAt(text, i, 569, 530);
        switch (ch) {
        case '\t':
        case '\n':
        case '\r':
        case ' ':
          state.Handler.Append(ch);
          if (inPre) {
            headerBuilder.Append(ch);
          } else {
            if (lastWasSpace) {
              // This break skips only the append; lastWasSpace is already true.
              break;
            }
            headerBuilder.Append(' ');
          }
          lastWasSpace = true;
          break;
        case LtMarker:
          headerBuilder.Append('<');
          lastWasSpace = false;
          state.Handler.Append("&lt;");
          break;
        case GtMarker:
          headerBuilder.Append('>');
          lastWasSpace = false;
          state.Handler.Append("&gt;");
          break;
        case AmpMarker:
          headerBuilder.Append('&');
          lastWasSpace = false;
          state.Handler.Append("&amp;");
          break;
        // A non-breaking space counts as whitespace in the plain text, while the HTML buffer gets
        // an empty string.
        case NbspMarker:
          headerBuilder.Append(' ');
          lastWasSpace = true;
          state.Handler.Append("");
          break;
        case QuotMarker:
          headerBuilder.Append('"');
          lastWasSpace = false;
          state.Handler.Append("&quot;");
          break;
        default:
          headerBuilder.Append(ch);
          lastWasSpace = false;
          state.Handler.Append(ch);
          break;
        }
      }
    }

    public void WriteAttributeValue(string name, string value) {
    }

    public void WriteEvdeFen(string text) {
    }

    /// <summary>
    /// Keeps the plain text separated by at most one added space, then copies the text to the HTML
    /// buffer unchanged.
    /// </summary>
    public void ForwardComment(string text) {
      if (headerBuilder.Length > 0) {
        char last = TextCodec3.fX(headerBuilder, headerBuilder.Length - 1);
        if (last != ' ' && last != '\n') {
          headerBuilder.Append(' ');
        }
      }
      state.Handler.Append(text);
    }

    /// <summary>
    /// Maps the five entity names, in any case, to their marker characters in result[0]. Other
    /// names leave result untouched.
    /// </summary>
    public void WriteArray(string entity, string[] result) {
      if (TextCodec3.EqualsIgnoreCase(entity, "lt")) {
        result[0] = NumberBlock.JoinPair("", LtMarker, 316, 377);
      } else if (TextCodec3.EqualsIgnoreCase(entity, "gt")) {
        result[0] = NumberBlock.JoinPair("", GtMarker, 291, 358);
      } else if (TextCodec3.EqualsIgnoreCase(entity, "amp")) {
        result[0] = NumberBlock.JoinPair("", AmpMarker, 960, 901);
      } else if (TextCodec3.EqualsIgnoreCase(entity, "nbsp")) {
        result[0] = NumberBlock.JoinPair("", NbspMarker, 659, 726);
      } else if (TextCodec3.EqualsIgnoreCase(entity, "quot")) {
        result[0] = string.Concat("", QuotMarker);
      }
    }

    public void WriteEntity(string prefix, string namespaceUri, string name, bool isEmpty) {
      state.Handler.Append("<").Append(name);
      bool isImg = TextCodec3.EqualsIgnoreCase(name, "IMG");
      bool isLink = TextCodec3.EqualsIgnoreCase(name, "LINK");
      bool isBody = TextCodec3.EqualsIgnoreCase(name, "BODY");
      bool isBase = TextCodec3.EqualsIgnoreCase(name, "BASE");
      if (TextCodec3.EqualsIgnoreCase(name, "PRE")) {
        inPre = true;
      }
      for (int i = 0; i < state.Entries.attributeList.ItemCount(); i++) {
        QualifiedName attribute = (QualifiedName)state.Entries.attributeList.GetItem(i);
        string attributeName = attribute.GetLocalName();
        string value = attribute.GetValue();
        if (TripleDesHelper.MatchStrings(FileServer.ToLowerText(value, 187, '\u00B7'), "file:///", 510, 461)) {
          value = TextCodec3.SubstringFrom(value, 8);
        }
        state.Handler.Append(AtomFeed.ConcatValues(" ", attributeName, 619, 594));
        if (StringLengthHelper.LengthOf(value, 812, 783) > 0) {
          bool isAbsolute = nsoftware.core.CHTTPContextWrapper.IndexOfString(value, "://", 230, '\u00CD') >= 0;
          if (!isAbsolute && !TextCodec3.IsNullOrShort(state.Title) && !TripleDesHelper.MatchStrings(value, "data:", 682, 665)) {
            isAbsolute = nsoftware.core.CHTTPContextWrapper.IndexOfString(state.Title, "://", 932, '\u038F') >= 0;
          }
          // Single quotes are used when the value contains '"' after its first character;
          // otherwise double quotes are used.
          char quote = nsoftware.core.CHTTPContextWrapper.IndexOfString(value, "\"", 408, '\u01B3') > 0 ? '\'' : '"';
          state.Handler.Append(NumberBlock.JoinPair("=", quote, 436, 497));
          if (isImg && !isAbsolute && TextCodec3.EqualsIgnoreCase(attributeName, "SRC")) {
            if (TripleDesHelper.MatchStrings(value, "data:", 72, 123)) {
              state.Handler.Append(value);
            } else {
              state.Handler.Append(AtomFeed.ConcatValues("cid:", RegisterImage(-1, CombineUrl(state.Title, value)), 497, 456));
            }
          } else if (isLink && !isAbsolute && TextCodec3.EqualsIgnoreCase(attributeName, "HREF") && CryptoHelpers.GetCharAt(value, 0, 234, 193) != '/') {
            state.Handler.Append(AtomFeed.ConcatValues("cid:", RegisterLinkedFile(-1, CombineUrl(state.Title, value)), 359, 350));
          } else if (isBody && !isAbsolute && TextCodec3.EqualsIgnoreCase(attributeName, "BACKGROUND")) {
            if (IsImagePath(value)) {
              state.Handler.Append(AtomFeed.ConcatValues("cid:", RegisterImage(-1, CombineUrl(state.Title, value)), 714, 755));
            } else {
              state.Handler.Append(AtomFeed.ConcatValues("cid:", RegisterLinkedFile(-1, CombineUrl(state.Title, value)), 434, 395));
            }
          } else if (isBase && TextCodec3.EqualsIgnoreCase(attributeName, "HREF")) {
            state.Title = value;
            state.Handler.Append(value);
          } else {
            char[] chars = ReadWriteBuffer.ToCharBuffer(value, 63, '\'');
            for (int j = 0; j < chars.Length; j++) {
              switch (chars[j]) {
              case LtMarker:
                state.Handler.Append("&lt;");
                break;
              case GtMarker:
                state.Handler.Append("&gt;");
                break;
              case AmpMarker:
                state.Handler.Append("&amp;");
                break;
              case NbspMarker:
                state.Handler.Append("");
                break;
              case QuotMarker:
                state.Handler.Append("&quot;");
                break;
              default:
                state.Handler.Append(chars[j]);
                break;
              }
            }
          }
          state.Handler.Append(quote);
        }
      }
      state.Handler.Append(">");
      // Plain-text layout: P adds a blank line and the listed block tags add a line break. TD, TH,
      // LI, DT and DD indent by two spaces, so LI, DT and DD get both a break and the indent.
      if (TextCodec3.EqualsIgnoreCase(name, "P")) {
        headerBuilder.Append("\r\n\r\n");
      } else if (TextCodec3.EqualsIgnoreCase(name, "BR") || TextCodec3.EqualsIgnoreCase(name, "LI") || TextCodec3.EqualsIgnoreCase(name, "DT") || TextCodec3.EqualsIgnoreCase(name, "DD") || TextCodec3.EqualsIgnoreCase(name, "UL") || TextCodec3.EqualsIgnoreCase(name, "H1") || TextCodec3.EqualsIgnoreCase(name, "H2") || TextCodec3.EqualsIgnoreCase(name, "H3") || TextCodec3.EqualsIgnoreCase(name, "H4") || TextCodec3.EqualsIgnoreCase(name, "H5") || TextCodec3.EqualsIgnoreCase(name, "H6") || TextCodec3.EqualsIgnoreCase(name, "H7") || TextCodec3.EqualsIgnoreCase(name, "H8") || TextCodec3.EqualsIgnoreCase(name, "H9") || TextCodec3.EqualsIgnoreCase(name, "DIV") || TextCodec3.EqualsIgnoreCase(name, "OL") || TextCodec3.EqualsIgnoreCase(name, "TR")) {
        headerBuilder.Append("\r\n");
      }
      if (TextCodec3.EqualsIgnoreCase(name, "TD") || TextCodec3.EqualsIgnoreCase(name, "TH") || TextCodec3.EqualsIgnoreCase(name, "LI") || TextCodec3.EqualsIgnoreCase(name, "DT") || TextCodec3.EqualsIgnoreCase(name, "DD")) {
        headerBuilder.Append("  ");
      }
    }

    /// <summary>
    /// Handles the end of an element: it leaves PRE mode on PRE and writes a closing tag unless the
    /// element was empty.
    /// </summary>
    public void WriteStartElement(string prefix, string namespaceUri, string name, bool isEmpty) {
      if (TextCodec3.EqualsIgnoreCase(name, "PRE")) {
        inPre = false;
      }
      if (!isEmpty) {
        state.Handler.Append(MessageBuilder.Format("</", name, ">", 387, '\u01E2'));
      }
    }

    /// <summary>
    /// Each method below writes the markup construct it receives back into the HTML buffer in its
    /// delimiters.
    /// </summary>
    public void AddProcessingInstruction(string text) {
      state.Handler.Append(MessageBuilder.Format("<?", text, ">", 510, '\u019F'));
    }

    public void WriteAttribute(string text) {
      state.Handler.Append(MessageBuilder.Format("<!--", text, "-->", 511, '\u019E'));
    }

    /// <summary>
    /// Conditions starting with "if" (lowercased) or equal to "endif" are written as
    /// conditional-comment markers. Anything else is written with its content in a bracketed
    /// section.
    /// </summary>
    public void WriteDeclaration(string condition, string content) {
      if (TripleDesHelper.MatchStrings(FileServer.ToLowerText(condition, 889, '\u0375'), "if", 201, 250) || TextCodec3.EqualsIgnoreCase(condition, "endif")) {
        state.Handler.Append(MessageBuilder.Format("<![", condition, "]>", 781, '\u036C'));
      } else {
        TextBuilder output = state.Handler;
        string[] pieces = new string[5];
        pieces[0] = "<![ ";
        pieces[1] = condition;
        pieces[2] = " [";
        pieces[3] = content;
        pieces[4] = "]]>";
        output.Append(string.Concat(pieces));
      }
    }

    public void WriteComment(string text) {
      state.Handler.Append(MessageBuilder.Format("<!", text, ">", 250, '\u009B'));
    }

    /// <summary>
    /// Lowercases and trims the path before checking it against five image extensions.
    /// </summary>
    private bool IsImagePath(string path) {
      path = nsoftware.core.CHTTPContextWrapper.TrimString(FileServer.ToLowerText(path, 198, '\u00CA'), '\u0012', 59);
      return Poly1305Mac.EndsWithText(path, ".jpg", '\u0392', '\u03BA') || Poly1305Mac.EndsWithText(path, ".bmp", '9', '\u0011') || Poly1305Mac.EndsWithText(path, ".png", '\u03D2', '\u03FA') || Poly1305Mac.EndsWithText(path, ".gif", '\u0112', '\u013A') || path.EndsWith(".jpeg");
    }
  }
}
