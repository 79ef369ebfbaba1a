/*
 * Implements an SMTP client on top of FileTransferClient. It holds the message fields and
 * recipients, builds the header block and runs one numbered action at a time through RunAction:
 * connect, send, reset, EXPN, VRFY, raw command or disconnect. RunAction guards a busy flag under
 * SyncRoot, connects on demand and disconnects afterwards unless the session was already open or
 * the caller asked to connect. Sending goes through EnsureConnected (greeting, hello, TLS by mode,
 * AUTH by Stage), then BuildHeaders and SendMail, which issue MAIL, RCPT and DATA through SendRaw
 * and check each reply by its first digit. While a queue stream is open, the same dialogue is
 * written to a file, and SetTls12SignatureAlgorithms later replays such files, moving each through
 * .sending to .sent or .failed, or deleting it.
 */
using System;
using System.IO;
using System.Threading;

namespace Asn1Codec
{
  internal class SmtpMailer : FileTransferClient
  {
    /// <summary>
    /// SMTP protocol error.
    /// </summary>
    public const int ProtocolErrorCode = 161;
    /// <summary>
    /// Error communicating with the server.
    /// </summary>
    public const int CommunicationErrorCode = 162;
    /// <summary>
    /// No sender (From) was given.
    /// </summary>
    public const int SenderMissingCode = 164;
    /// <summary>
    /// No To recipient was given.
    /// </summary>
    public const int RecipientMissingCode = 165;
    /// <summary>
    /// Another action is already in progress.
    /// </summary>
    public const int BusyErrorCode = 166;
    /// <summary>
    /// None
    /// </summary>
    protected internal const int ActionNone = 0;
    /// <summary>
    /// Connect
    /// </summary>
    protected internal const int ActionConnect = 1;
    /// <summary>
    /// Disconnect
    /// </summary>
    protected internal const int ActionDisconnect = 2;
    /// <summary>
    /// Send Message
    /// </summary>
    protected internal const int ActionSend = 3;
    /// <summary>
    /// Reset Message
    /// </summary>
    protected internal const int ActionReset = 4;
    /// <summary>
    /// Expand Recipient
    /// </summary>
    protected internal const int ActionAuthenticate = 5;
    /// <summary>
    /// Verify Recipient
    /// </summary>
    protected internal const int ActionVerify = 6;
    /// <summary>
    /// Send and Mail
    /// </summary>
    protected internal const int ActionSaml = 7;
    /// <summary>
    /// Send or Mail
    /// </summary>
    protected internal const int ActionSoml = 8;
    /// <summary>
    /// Send
    /// </summary>
    protected internal const int ActionSend2 = 9;
    /// <summary>
    /// Send a custom command
    /// </summary>
    protected internal const int ActionSetBody = 10;
    /// <summary>
    /// AUTH LOGIN
    /// </summary>
    public const int FlagNone = 0;
    /// <summary>
    /// CRAM-MD5
    /// </summary>
    public const int FlagOne = 1;
    /// <summary>
    /// NTLM
    /// </summary>
    public const int FlagTwo = 2;
    /// <summary>
    /// AUTH PLAIN
    /// </summary>
    public const int FlagFour = 4;
    /// <summary>
    /// Kerberos
    /// </summary>
    public const int FlagSix = 6;
    /// <summary>
    /// SASL XOAUTH2
    /// </summary>
    public const int FlagSeven = 7;
    protected internal const int DefaultBufferSize2 = 25;
    protected internal const int DefaultTimeout = 465;
    protected internal const int DefaultPort = 587;
    /// <summary>
    /// Code of the action RunAction is running, or 0 when idle. It is set and cleared under
    /// SyncRoot, and SendRaw reads it to forward EXPN reply lines.
    /// </summary>
    private int currentAction;
    private string sender;
    private string replyToAddress;
    private string otherHeaders;
    private string messageText;
    private string heloName;
    private string returnPath;
    /// <summary>
    /// Set only between OpenQueueFile and CloseQueueFile. While it is non-null, SendRaw writes
    /// command lines to it instead of talking to the server, and both RSET and connecting are
    /// skipped.
    /// </summary>
    private StreamAdapter queueStream;
    /// <summary>
    /// Cached encoded body. Null means GetMessageBytes must encode messageText again.
    /// </summary>
    private byte[] messageBytes;
    private int priority;
    /// <summary>
    /// Date made by the last BuildHeaders(true) when the Date setting is "*". Header previews reuse
    /// it, and GetMessageId reports it.
    /// </summary>
    private string generatedDate;
    private string messageId;
    /// <summary>
    /// Message-Id made by the last BuildHeaders(true) when messageId is "*". GetReplyTo reports it.
    /// </summary>
    private string generatedMessageId;
    /// <summary>
    /// Each entry has a kind read through GetPassword. Kind 0 is the list behind GetFirstRecipient
    /// and the To header, and SendMail requires at least one such entry. Kinds 1 and 2 are the
    /// lists handled by the Cc getters and setters.
    /// </summary>
    private EntryList recipients;
    /// <summary>
    /// Parsed form of the last header block BuildHeaders produced.
    /// </summary>
    private EntryList parsedHeaders;
    private bool foldHeaders;
    /// <summary>
    /// When true, RSET is sent before each message on a live connection and before each replayed
    /// queue file.
    /// </summary>
    private bool sendReset;
    private string authorizationIdentity;
    internal EntryList spareHeaders;
    internal int retryCount2;
    internal string lastResponse;
    private CharArrays.alg e;

    /// <summary>
    /// Sets the same defaults as InitializeDefaults. When the owner implements IHintSink, it is
    /// kept in e.W as the receiver of every status and progress callback. InitializeDefaults then
    /// runs again and also sets the payload, buffer, port and expected code.
    /// </summary>
    public SmtpMailer(object owner, object sync) : base(owner, sync)
    {
      this.e = new CharArrays.alg();
      currentAction = 0;
      MaxRetries = 72;
      IsTerminated2 = true;
      this.e.G = true;
      this.e.n = true;
      this.e.A = false;
      sender = "";
      replyToAddress = "";
      this.e.j = "";
      otherHeaders = "";
      messageText = "";
      heloName = "";
      Label2 = "";
      this.e.u = "";
      this.e.y = "";
      returnPath = "";
      queueStream = null;
      this.e.X = false;
      messageBytes = SessionBase.EmptyBytes;
      this.e.m = "";
      this.e.I = "";
      priority = 0;
      this.e.C = 0;
      BlockSize = 0;
      this.e.W = null;
      this.e.q = "*";
      generatedDate = "";
      messageId = "*";
      generatedMessageId = "";
      this.e.L = false;
      recipients = new EntryList();
      parsedHeaders = new EntryList();
      this.e.p = "";
      foldHeaders = true;
      sendReset = true;
      authorizationIdentity = "";
      this.e.O = "SHA1";
      if (owner is IHintSink)
      {
        this.e.W = (IHintSink)owner;
      }
      this.InitializeDefaults();
    }

    /// <summary>
    /// Restores all defaults but keeps the hint sink, because InitializeDefaults never assigns e.W.
    /// </summary>
    public override void ResetState()
    {
      this.InitializeDefaults();
    }

    /// <summary>
    /// Resets every message, recipient and configuration field to its default. It then sets the
    /// CRLF payload, a 4096-byte input buffer, remote port 25 and ExpectedCode 25, and clears the
    /// message through ResetState3.
    /// </summary>
    private void InitializeDefaults()
    {
      this.currentAction = 0;
      this.MaxRetries = 72;
      this.IsTerminated2 = true;
      this.e.G = true;
      this.e.n = true;
      this.e.A = false;
      this.sender = "";
      this.replyToAddress = "";
      this.e.j = "";
      this.otherHeaders = "";
      this.messageText = "";
      this.heloName = "";
      this.Label2 = "";
      this.e.u = "";
      this.e.y = "";
      this.returnPath = "";
      this.queueStream = null;
      this.e.X = false;
      this.messageBytes = SessionBase.EmptyBytes;
      this.e.m = "";
      this.e.I = "";
      this.priority = 0;
      this.e.C = 0;
      this.BlockSize = 0;
      this.e.q = "*";
      this.generatedDate = "";
      this.messageId = "*";
      this.generatedMessageId = "";
      this.e.L = false;
      this.recipients = new EntryList();
      this.parsedHeaders = new EntryList();
      this.e.p = "";
      this.foldHeaders = true;
      this.sendReset = true;
      this.authorizationIdentity = "";
      this.e.O = "SHA1";
      SetSendPayload(SessionBase.CrLfBytes);
      // Any OpmlException from these two setters is swallowed, so the remaining defaults are still
      // applied and construction does not fail here.
      try
      {
        this.SetInBufferSize(4096);
        this.SetRemotePort(25);
      }
      catch (OpmlException)
      {
      }
      this.ResetState3();
      this.ExpectedCode = 25;
    }

    /// <summary>
    /// Stage 6 is the Kerberos (GSSAPI) case in EnsureConnected, so choosing it also sets
    /// useSystemSspi before the stage is stored.
    /// </summary>
    public override void SetStage(int val)
    {
      if (val == 6)
      {
        this.useSystemSspi = true;
      }
      base.SetStage(val);
    }

    /// <summary>
    /// Handles the SMTP-specific named settings. For each known name, when cfg.i() is true the
    /// current value is returned as text; otherwise the value read from cfg is stored and "" is
    /// returned. Unknown names go to the base class. For example, StopOnBccErrors reads or writes
    /// e.A, which SendMail checks when a kind-2 RCPT fails.
    /// </summary>
    protected internal override string ApplyConfigProperty(IConfigReader cfg)
    {
      if (cfg.r("KeepQueue"))
      {
        if (cfg.i())
        {
          return "" + this.e.X;
        }
        else
        {
          this.e.X = cfg.a();
        }
      }
      else if (cfg.r("MaxHeaderLength"))
      {
        if (cfg.i())
        {
          return "" + this.GetMaxHeaderLength();
        }
        else
        {
          // MaxHeaderLength is stored in MaxRetries, and SetMaxHeaderLength turns negative values
          // into 0.
          this.SetMaxHeaderLength(cfg.c());
        }
      }
      else if (cfg.r("AllowEmptyTo"))
      {
        if (cfg.i())
        {
          return "" + this.GetSkipInvalid();
        }
        else
        {
          this.SetSkipInvalid(cfg.a());
        }
      }
      else if (cfg.r("Hello"))
      {
        if (cfg.i())
        {
          return "" + this.GetServerName();
        }
        else
        {
          this.SetServerName(cfg.K());
        }
      }
      else if (cfg.r("StopOnBccErrors"))
      {
        if (cfg.i())
        {
          return "" + this.e.A;
        }
        else
        {
          this.e.A = cfg.a();
        }
      }
      else if (cfg.r("StopOnToErrors"))
      {
        if (cfg.i())
        {
          return "" + this.e.G;
        }
        else
        {
          this.e.G = cfg.a();
        }
      }
      else if (cfg.r("StopOnCcErrors"))
      {
        if (cfg.i())
        {
          return "" + this.e.n;
        }
        else
        {
          this.e.n = cfg.a();
        }
      }
      else if (cfg.r("OtherHeaders"))
      {
        if (cfg.i())
        {
          return this.GetBody();
        }
        else
        {
          // OtherHeaders goes through SetBody, so the text passes FileTransferClient.SetCharset
          // before it is stored.
          this.SetBodyText2(cfg.B());
        }
      }
      else if (cfg.r("ReturnPath"))
      {
        if (cfg.i())
        {
          return this.GetReturnPath();
        }
        else
        {
          this.SetReturnPath(cfg.B());
        }
      }
      else if (cfg.r("FoldHeaders"))
      {
        if (cfg.i())
        {
          return "" + this.foldHeaders;
        }
        else
        {
          this.foldHeaders = cfg.a();
        }
      }
      else if (cfg.r("AuthorizationIdentity"))
      {
        if (cfg.i())
        {
          return "" + this.authorizationIdentity;
        }
        else
        {
          this.authorizationIdentity = cfg.K();
        }
      }
      else if (cfg.r("MessageIdAlgorithm"))
      {
        if (cfg.i())
        {
          return this.e.O;
        }
        else
        {
          this.e.O = cfg.K();
        }
      }
      else if (cfg.r("SendRSET"))
      {
        if (cfg.i())
        {
          return "" + this.sendReset;
        }
        else
        {
          this.sendReset = cfg.a();
        }
      }
      else
      {
        return base.ApplyConfigProperty(cfg);
      }
      return "";
    }

    /// <summary>
    /// Runs action 1, which connects, greets and authenticates. RunAction keeps the connection open
    /// afterwards.
    /// </summary>
    public void GetThreadCulture()
    {
      this.RunAction(1);
    }

    /// <summary>
    /// Runs action 2, which sends QUIT and closes the connection if one is open.
    /// </summary>
    public void Disconnect()
    {
      this.RunAction(2);
    }

    /// <summary>
    /// Replaces all recipients with one kind-0 entry for email and runs action 5, which sends EXPN
    /// for it. While this action runs, SendRaw passes each 2xx reply line to OnSend.
    /// </summary>
    public void QueueRecipient(string email)
    {
      this.recipients.Clear();
      this.recipients.Add(new FilterCondition2("", email, "", 0));
      this.RunAction(5);
    }

    /// <summary>
    /// Replays every queued file found in queueDir over a single connection. An inaccessible
    /// directory throws 202, and an empty listing returns without connecting. The finally block
    /// closes the connection and raises pending errors even when a file fails.
    /// </summary>
    public void SetTls12SignatureAlgorithms(string queueDir)
    {
      FileNode dir = new FileNode(queueDir);
      queueDir = dir.GetRawPath();
      if (!dir.IsAccessible())
      {
        throw new OpmlException(202, "Could not find QueueDir \"" + queueDir + "\".");
      }
      string[] files = dir.GetFilteredChildNames(new QueuedFileMatcher());
      if (files.Length == 0)
      {
        return;
      }
      try
      {
        this.EnsureConnected();
        for (int i = 0; i < files.Length; i++)
        {
          this.SendQueuedFile(queueDir, files[i]);
        }
      }
      finally
      {
        this.ForceDisconnect();
        ((SessionBase)this).ThrowPendingErrors();
      }
    }

    /// <summary>
    /// Sends one queued file. The file is first copied to the base name plus .sending. Its lines
    /// are sent as commands up to and including DATA, and the rest is streamed raw as message data.
    /// On success the .sending file is copied to .sent when KeepQueue (e.X) is on and deleted
    /// otherwise; on failure it is copied to .failed.
    /// </summary>
    private void SendQueuedFile(string queueDir, string name)
    {
      this.ClaimSession();
      FileNode file = null;
      StreamFile reader = null;
      // Appends the path separator when queueDir does not already end with it, so the file name
      // can be concatenated directly.
      if (!AuthenticatedAesStream.CheckSuffix<string, string>(queueDir, FileNode.SeparatorText, 24, 39))
      {
        queueDir = queueDir + FileNode.SeparatorText;
      }
      string path = queueDir + name;
      string baseName = BufferHelper.o(path, 0, IndexFinder.o<string, string>(path, ".", 633, 'ɟ'));
      bool sent = false;
      try
      {
        try
        {
          file = new FileNode(path);
          if (!file.TryCopyTo(new FileNode(baseName + ".sending")))
          {
            throw new OpmlException(306, "Could not create file \"" + baseName + ".sending\".");
          }
          file = new FileNode(baseName + ".sending");
          reader = new StreamFile(file.GetRawPath(), "r");
          // Replay honours the same RSET setting as a direct send.
          if (sendReset)
          {
            SendCommand("RSET");
          }
          string line = reader.ReadLine();
          // The command part ends at the DATA line, at the first empty line or at end of input.
          // Everything read after that is sent as data.
          while (!string.IsNullOrEmpty(line))
          {
            SendCommand(line);
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(line, "DATA", 261, 376))
            {
              break;
            }
            line = reader.ReadLine();
          }
          // Chunk size is the output buffer size, or SessionBase.DefaultBufferSize when that size
          // is 0.
          byte[] buffer = new byte[this.GetOutBufferSize() == 0 ? SessionBase.DefaultBufferSize : this.GetOutBufferSize()];
          int count = 0;
          this.OnProgress(0);
          while ((count = reader.ReadInto(buffer, 0, buffer.Length)) > 0)
          {
            this.WriteSized(buffer, 0, count, 2);
          }
          this.OnFinished(0);
          // Called without command text to check the server's reply after the data. The
          // terminating dot line is part of the file written by SendMail.
          SendCommand(null);
          sent = true;
        }
        catch (IOException)
        {
          // A read IOException becomes code 305. Because sent stays false, the finally block files
          // the message as .failed.
          throw new OpmlException(305, "Could not read file.");
        }
      }
      finally
      {
        try
        {
          if (reader != null)
          {
            reader.Close();
          }
        }
        catch (IOException)
        {
        }
        // This runs after both success and failure. An exception thrown here replaces any
        // exception still propagating from the try block.
        if (sent)
        {
          if (this.e.X)
          {
            if (!file.TryCopyTo(new FileNode(baseName + ".sent")))
            {
              throw new OpmlException(306, "Could not create file \"" + baseName + ".sent\".");
            }
          }
          else if (!file.TryRemove())
          {
            throw new OpmlException(SessionBase.RecordWriteErrorCode, "Could not delete file \"" + baseName + ".sending\".");
          }
        }
        else if (!file.TryCopyTo(new FileNode(baseName + ".failed")))
        {
          throw new OpmlException(306, "Could not create file \"" + baseName + ".failed\".");
        }
      }
    }

    /// <summary>
    /// Writes the message into a queue file instead of sending it. Send runs the normal MAIL, RCPT
    /// and DATA sequence into queueStream without connecting, and the stream is closed even if Send
    /// throws. The file is then copied to a .queued name. While the copy fails, suffixes _0, _1 and
    /// so on are tried, up to 10000 attempts. Returns the path of the written file.
    /// </summary>
    public string WriteToQueue(string baseName)
    {
      FileNode file = FileNode.FromDirectory(baseName);
      string path = file.GetRawPath();
      try
      {
        this.OpenQueueFile(path);
        this.Send();
      }
      finally
      {
        CloseQueueFile();
      }
      string queuedName = BufferHelper.o(path, 0, IndexFinder.o<string, string>(path, ".", 702, 'ʘ'));
      int attempt = 0;
      while (!file.TryCopyTo(new FileNode(queuedName + ".queued")) && attempt < 10000)
      {
        queuedName = BufferHelper.o(path, 0, IndexFinder.o<string, string>(path, ".", 200, 'î')) + "_" + attempt++;
      }
      return file.GetRawPath();
    }

    /// <summary>
    /// Runs action 4, which clears the message fields and recipients through ResetState3.
    /// </summary>
    public void ThrowPendingErrors()
    {
      RunAction(4);
    }

    /// <summary>
    /// Runs action 3: connects unless a queue stream is open, then sends the message with MAIL
    /// FROM.
    /// </summary>
    public virtual void Send()
    {
      RunAction(3);
    }

    /// <summary>
    /// Runs action 7, which sends the message with SAML FROM.
    /// </summary>
    public void GetConnectTimeout()
    {
      this.RunAction(7);
    }

    /// <summary>
    /// Runs action 9, which sends the message with SEND FROM.
    /// </summary>
    public void IsSecurityBypassed()
    {
      RunAction(9);
    }

    /// <summary>
    /// Runs action 8, which sends the message with SOML FROM.
    /// </summary>
    public void SendSoml()
    {
      RunAction(8);
    }

    /// <summary>
    /// Replaces the recipients with one kind-0 entry for email and runs action 6, which sends VRFY.
    /// The server's reply text then replaces that entry.
    /// </summary>
    public void ParseNumber(string email)
    {
      this.recipients.Clear();
      this.recipients.Add(new FilterCondition2("", email, "", 0));
      RunAction(6);
    }

    /// <summary>
    /// When a stream is set, InputPath is emptied so that only the stream remains as a source.
    /// </summary>
    public void SetTransport(StreamAdapter strm)
    {
      this.SetInputStream(strm);
      if (InputStream != null) InputPath = "";
    }

    /// <summary>
    /// Sends a line and logs the reply without the reply-code checks SendRaw applies. It is used to
    /// answer the XOAUTH2 error challenge.
    /// </summary>
    private void SendLine(string cmd)
    {
      OnStatus(0, cmd);
      SendText(cmd, "\r\n");
      this.OnStatus(1, ResponseText);
    }

    internal void SendCommand(string cmd)
    {
      this.SendRaw(cmd, (StreamAdapter)null);
    }

    /// <summary>
    /// With a stream, the command plus CRLF is written to it as bytes and no reply is read; this is
    /// how queue files are produced, and write failures become RecordWriteErrorCode. Otherwise the
    /// command is sent and replies are read until a final one. A 1xx line, or a 2xx line with '-'
    /// after the code, keeps the loop reading. A final 2xx or any 3xx returns. Anything else, or an
    /// empty reply, throws 161. For example, "250-SIZE" followed by "250 OK" returns after the
    /// second line, while "550 No such user" throws.
    /// </summary>
    internal void SendRaw(string cmd, StreamAdapter strm)
    {
      if (cmd != null)
      {
        OnStatus(0, cmd);
      }
      if (strm != null)
      {
        try
        {
          strm.WriteBytes(BufferHelper.Ux(cmd + "\r\n"));
        }
        catch (IOException ex)
        {
          throw new OpmlException(SessionBase.RecordWriteErrorCode, OperationDispatcher.GetExceptionMessage<Exception>(ex, 'ť', 330));
        }
        return;
      }
      SendText(cmd, "\r\n");
      bool failed = false;
      while (true)
      {
        OnStatus(1, ResponseText);
        int len = ResponseText.Length;
        if (len > 0)
        {
          switch (ResponseText[0])
          {
            case '1':
              break;
            case '2':
              // A bare code such as "250" has no fourth character, so it is treated as a final
              // line.
              if (len <= 3)
                goto case '3';
              // During EXPN (action 5), the text after the code on each 2xx line goes to OnSend.
              if (currentAction == 5)
                OnSend(BufferHelper.Substring2(ResponseText, 4));
              if (ResponseText[3] != '-')
                goto case '3';
              break;
            case '3':
              return;
            case '5':
            default:
              failed = true;
              break;
          }
        }
        else
        {
          failed = true;
        }
        if (failed)
        {
          throw new OpmlException(161, "SMTP protocol error. " + ResponseText + ".");
        }
        ReceiveUntilDone();
      }
    }

    /// <summary>
    /// With hello enabled (IsTerminated2), EHLO is tried first and any failure, including a
    /// rejected reply, falls back to HELO. Otherwise HELO is sent directly.
    /// </summary>
    private void SendHello(string ehlo)
    {
      if (IsTerminated2)
      {
        try
        {
          SendCommand("EHLO " + ehlo);
        }
        catch (Exception)
        {
          SendCommand("HELO " + ehlo);
        }
      }
      else
        SendCommand("HELO " + ehlo);
    }

    /// <summary>
    /// st is one past the '&lt;', or 0 when the search gives -1. end is the '&gt;' or the end of
    /// the text. The span is cut to at most 256 characters before the text between the bounds is
    /// returned.
    /// </summary>
    private string ExtractAddress(string email)
    {
      int st = ResponseState.FindCharIndex<string>(email, '<', 'γ', 'Ώ') + 1;
      int end = ResponseState.FindCharIndex<string>(email, '>', 'ʃ', 'ʿ');
      if (end == -1)
        end = email.Length;
      if ((end - st) > 256) { end = st + 256; }
      return BufferHelper.o(email, st, end);
    }

    /// <summary>
    /// Removes CR and LF so the value stays on a single SMTP command line. Null stays null.
    /// </summary>
    private static string RemoveLineBreaks(string value)
    {
      return value == null ? null : value.Replace("\r", "").Replace("\n", "");
    }

    private EntryList ParseHeaders(string hdr)
    {
      EntryList list = new EntryList();
      HeaderCollection.ParseInto(list, hdr);
      return list;
    }

    public EntryList GetRecipients()
    {
      this.BuildHeaders(false);
      return this.parsedHeaders;
    }

    public string IsMasterThreadEnabled()
    {
      this.BuildHeaders(false);
      return this.e.p;
    }

    /// <summary>
    /// The length limit is MaxRetries (the MaxHeaderLength setting, 72 by default) when foldHeaders
    /// is on, and int.MaxValue otherwise. encode chooses Settings.x, with name and value passed
    /// separately, over Settings.Y on the joined text.
    /// </summary>
    private string FormatHeader(string name, string value, bool encode)
    {
      int max = this.foldHeaders ? this.MaxRetries : int.MaxValue;
      if (encode)
      {
        return Settings.x(name, value, max);
      }
      else return Settings.Y(name + value, max);
    }

    /// <summary>
    /// The MessageIdAlgorithm setting (e.O) picks the number passed to ComputeHash: 6 for "md5", 15
    /// for "sha256" and 7 for anything else, including the default "SHA1". NormalizeMailAddress
    /// combines the hash with the sender, and the result is wrapped in angle brackets.
    /// </summary>
    private string GenerateMessageId()
    {
      int rnd = 7;
      if (BufferHelper.EqualsOrdinal("md5", this.e.O)) { rnd = 6; }
      else if (BufferHelper.EqualsOrdinal("sha256", this.e.O)) { rnd = 15; }
      return "<" + TextHelper.NormalizeMailAddress(TextHelper.ComputeHash(this, rnd), this.sender) + ">";
    }

    /// <summary>
    /// Builds the header block into e.p and parses it into parsedHeaders. With fromCache true (the
    /// send path), new Date and Message-Id values are generated when their settings are "*". With
    /// false (GetRecipients and IsMasterThreadEnabled), the last generated values are reused, and a
    /// header with no generated value yet is left out.
    /// </summary>
    public void BuildHeaders(bool fromCache)
    {
      // Other headers that start with CRLF replace the whole generated block; the text after those
      // two characters is used as it stands.
      if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(this.GetBody(), "\r\n", 576, 616))
      {
        this.e.p = SyncStatusTable.SubstringFrom<string>(GetBody(), 2, 762, 759);
        this.parsedHeaders = this.ParseHeaders(this.e.p);
      }
      else
      {
        TextBuilder2 hdr = new TextBuilder2();
        string tmp = this.GetFirstRecipient();
        if (!string.IsNullOrEmpty(tmp)) hdr.Append(this.FormatHeader("To: ", tmp, true) + "\r\n");
        if (!string.IsNullOrEmpty(sender)) hdr.Append(this.FormatHeader("From: ", sender, true) + "\r\n");
        // Content-Type with the Settings.S() charset is added only when the check on the other
        // headers does not find a content-type: header there.
        if (!string.IsNullOrEmpty(Settings.S()))
        {
          int pos = StringIndexer.N<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(GetBody(), 912, 935), "content-type:", 228, 148);
          if (!(pos != -1 && (pos <= 0 || XmlNamespaceDeclaration.E<string, string>(GetBody(), "\r\n", pos, 920, 993) + 2 == pos)))
          {
            hdr.Append(this.FormatHeader("Content-Type: ", "text/plain; charset=" + Settings.S(), false) + "\r\n");
          }
        }
        if (!string.IsNullOrEmpty(e.j)) hdr.Append(this.FormatHeader("Subject: ", e.j, true) + "\r\n");
        if (!string.IsNullOrEmpty(replyToAddress)) hdr.Append(this.FormatHeader("Reply-To: ", replyToAddress, true) + "\r\n");
        string date = "";
        // "*" means automatic. Any other value is used literally, and a null or empty value leaves
        // out the Date header.
        if (e.q == "*")
        {
          if (fromCache) { generatedDate = DateValue.FormatRfc(); }
          if (!string.IsNullOrEmpty(generatedDate)) { date = generatedDate; }
        }
        else { date = e.q; }
        if (!string.IsNullOrEmpty(date)) { hdr.Append(this.FormatHeader("Date: ", date, false) + "\r\n"); }
        string mid = "";
        // Same rule as Date: "*" uses the generated id, anything else is used literally, and empty
        // means no Message-Id header.
        if (messageId == "*")
        {
          if (fromCache) { generatedMessageId = GenerateMessageId(); }
          if (!string.IsNullOrEmpty(generatedMessageId)) { mid = generatedMessageId; }
        }
        else { mid = messageId; }
        if (!string.IsNullOrEmpty(mid)) hdr.Append(this.FormatHeader("Message-Id: ", mid, false) + "\r\n");
        string cc = this.GetCcList();
        if (!string.IsNullOrEmpty(cc)) hdr.Append(this.FormatHeader("Cc: ", cc, true) + "\r\n");
        if (!string.IsNullOrEmpty(e.m)) hdr.Append("Return-Receipt-To: " + e.m + "\r\n");
        if (!string.IsNullOrEmpty(e.I)) hdr.Append("Disposition-Notification-To: " + e.I + "\r\n");
        // Values outside 1 to 3 add no Priority header. The same holds for the Importance switch
        // on e.C and the Sensitivity switch on BlockSize below.
        switch (priority)
        {
          case 1:
            hdr.Append("Priority: Normal\r\n");
            break;
          case 2:
            hdr.Append("Priority: Urgent\r\n");
            break;
          case 3:
            hdr.Append("Priority: Non-Urgent\r\n");
            break;
        }
        switch (e.C)
        {
          case 1:
            hdr.Append("Importance: High\r\n");
            break;
          case 2:
            hdr.Append("Importance: Normal\r\n");
            break;
          case 3:
            hdr.Append("Importance: Low\r\n");
            break;
        }
        switch (BlockSize)
        {
          case 1:
            hdr.Append("Sensitivity: Personal\r\n");
            break;
          case 2:
            hdr.Append("Sensitivity: Private\r\n");
            break;
          case 3:
            hdr.Append("Sensitivity: Company-Confidential\r\n");
            break;
        }
        // Other headers are appended last, after every generated header.
        if (GetBody().Length > 0) hdr.Append(GetBody());
        this.e.p = hdr.ToText();
        this.parsedHeaders = this.ParseHeaders(this.e.p);
      }
    }

    /// <summary>
    /// Performs one SMTP transaction, with cmd as the verb before FROM. A sender is required (164),
    /// and so is at least one kind-0 recipient unless e.L (AllowEmptyTo) is set (165). On a live
    /// connection RSET comes first when enabled. With a queue stream, every line goes to the file
    /// instead.
    /// </summary>
    private void SendMail(string cmd)
    {
      if (string.IsNullOrEmpty(sender))
      {
        throw new OpmlException(164, "Please specify a sender (From).");
      }
      bool hasRecipient = false;
      for (int i = 0; i < recipients.GetCount(); i++)
      {
        if (this.GetRecipient(i).GetPassword() == 0)
        {
          hasRecipient = true;
          break;
        }
      }
      if (!(hasRecipient || this.e.L))
      {
        throw new OpmlException(165, "Please specify a recepient (To).");
      }
      if (queueStream == null)
      {
        if (this.sendReset) { SendCommand("RSET"); }
      }
      // MAIL FROM uses the return path when one is set and the sender otherwise, reduced to the
      // bracketed address and stripped of line breaks.
      SendRaw(cmd + " FROM: <" + RemoveLineBreaks(this.ExtractAddress(!string.IsNullOrEmpty(returnPath) ? returnPath : sender)) + ">", queueStream);
      for (int i = 0; i < recipients.GetCount(); i++)
      {
        FilterCondition2 rcpt = this.GetRecipient(i);
        // Entries without an address are skipped.
        if (string.IsNullOrEmpty(rcpt.GetOperator()))
        {
          continue;
        }
        try
        {
          string parameters = !string.IsNullOrEmpty(rcpt.GetValueText()) ? " " + rcpt.GetValueText() : "";
          SendRaw("RCPT TO: <" + RemoveLineBreaks(rcpt.GetOperator()) + ">" + RemoveLineBreaks(parameters), queueStream);
        }
        catch (OpmlException z)
        {
          // A refused recipient is only reported, and the loop continues, when the stop flag for
          // its kind is off: e.G for kind 0, e.n for kind 1 and e.A for kind 2. With the defaults
          // (true, true, false), a failed kind-2 RCPT is reported and the loop goes on, while a
          // failed kind-0 or kind-1 RCPT ends the send.
          if ((rcpt.GetPassword() == 0 && !this.e.G) || (rcpt.GetPassword() == 1 && !this.e.n) || (rcpt.GetPassword() == 2 && !this.e.A)) { this.ReportError(z); } else { throw; }
        }
      }
      SendRaw("DATA", queueStream);
      // An empty line after the header block separates the headers from the body.
      this.SendFileWithStream(this.IsMasterThreadEnabled() + "\r\n", queueStream);
      byte[] hdr = this.GetMessageBytes();
      // The progress total st is asm plus the body length. A positive asm sends InputPath after
      // the body. The stream part is used only when asm is 0 and InputStream's base stream can be
      // read.
      long asm = this.IsAbsoluteTimeout();
      long st = asm + hdr.Length;
      bool includeAttachment = asm == 0
                               && InputStream != null && InputStream.BaseStream != null && TabularData.CanReadStream<Stream>(InputStream.BaseStream, 433, 472);
      // When the total is 0 and there is no stream part, progress events and body writes are
      // skipped, and only the terminator follows.
      if (!(st == 0 && !includeAttachment))
      {
        base.Segments[0].SetTotal(st);
        this.BytesWritten = 0;
        this.OnProgress(0);
        this.WriteBuffer(MimeHeaderEncoder.DotStuff(new ByteBuilder().Assign(hdr)).ToArray(), 2, queueStream);
        if (asm > 0)
        {
          this.SendFromPathWithStream(InputPath, 2, 1, false, queueStream);
        }
        if (includeAttachment)
        {
          try
          {
            // Errors while copying the stream are swallowed, so the message is still terminated.
            this.SendStreamCore(InputStream, 2, 1, false, queueStream);
          }
          catch (Exception)
          {
          }
        }
        this.OnFinished(0);
      }
      // CRLF followed by a lone "." ends the data. SendRaw then checks the final reply, or writes
      // the line to the queue file.
      this.SendFileWithStream("\r\n", this.queueStream);
      this.SendRaw(".", this.queueStream);
    }

    /// <summary>
    /// Builds the headers with fresh generated values, then maps the action code to a verb: 3 is
    /// MAIL, 7 SAML, 8 SOML and 9 SEND. Any other code sends nothing.
    /// </summary>
    private void SendWithCommand(int type)
    {
      this.BuildHeaders(true);
      switch (type)
      {
        case 8:
          this.SendMail("SOML");
          break;
        case 7:
          this.SendMail("SAML");
          break;
        case 9:
          this.SendMail("SEND");
          break;
        case 3:
          this.SendMail("MAIL");
          break;
      }
    }

    private void SendExpand()
    {
      // EXPN for the joined kind-0 recipients, formatted through Settings.x with the header length
      // limit.
      SendCommand(Settings.x("EXPN ", this.GetFirstRecipient(), this.MaxRetries));
    }

    /// <summary>
    /// Sends VRFY for the kind-0 recipients, then replaces all recipients with a single entry that
    /// holds the server's reply text.
    /// </summary>
    private void SendVerify()
    {
      SendCommand(Settings.x("VRFY ", this.GetFirstRecipient(), this.MaxRetries));
      this.recipients.Clear();
      recipients.Add(new FilterCondition2("", ResponseText, "", 0));
    }

    /// <summary>
    /// Clears message content, addresses, recipients, generated values and InputPath, and returns
    /// Date and Message-Id to automatic ("*"). Credentials, server settings and config flags are
    /// left unchanged.
    /// </summary>
    protected internal virtual void ResetState3()
    {
      this.sender = this.replyToAddress = this.e.j = this.otherHeaders = this.messageText = this.InputPath = this.e.I = this.e.m = this.returnPath = this.generatedDate = this.generatedMessageId = "";
      this.e.q = this.messageId = "*";
      this.priority = this.e.C = this.BlockSize = 0;
      this.recipients.Clear();
    }

    internal override void UpdateEffectiveMode()
    {
      this.effectiveMode = 3;
    }

    /// <summary>
    /// Prepares a session if none is open: greeting, hello, TLS according to the connection mode,
    /// then authentication according to Stage. Any OpmlException on the way closes the connection
    /// before it propagates.
    /// </summary>
    private void EnsureConnected()
    {
      if (this.IsConnected())
      {
        return;
      }
      string localname = heloName;
      if (string.IsNullOrEmpty(heloName))
      {
        localname = SocketHelper.i();
      }
      OnStatus(2, "Connecting to mail server.");
      GetThreadUICulture();
      bool greetingRead = false;
      try
      {
        // Mode 0 on port 25 or 587 behaves like mode 2; on other ports it starts TLS before the
        // greeting, as mode 1 does. Mode 2 reads the greeting, says hello, sends an empty command
        // line and then starts TLS. Mode 3 stays unencrypted.
        switch (GetConnectionMode())
        {
          case 0:
            if (GetRemotePort() == 25 || GetRemotePort() == 587)
            {
              goto case 2;
            }
            StartSsl();
            break;
          case 2:
            SendCommand(null);
            greetingRead = true;
            SendHello(localname);
            SendCommand("");
            StartSsl();
            break;
          case 1:
            StartSsl();
            break;
          case 3:
            break;
        }
        // The greeting is read here unless mode 2 already read it. Hello is sent in every mode,
        // which makes it the second hello in mode 2, after TLS has started.
        if (!greetingRead)
          SendCommand(null);
        SendHello(localname);
        TextCodec2 caps = new TextCodec2(null, this.SyncRoot);
        caps.SetProgressState(1);
        caps.SetBase64LineBreak(false);
        // Stage selects the AUTH method, and stages without a case send no AUTH. Stage 0 sends
        // AUTH LOGIN only when both the user name and the password are non-empty; the other
        // methods run regardless of empty credentials.
        switch (base.Stage)
        {
          case 0:
            if (!(string.IsNullOrEmpty(this.e.u) || string.IsNullOrEmpty(this.e.y)))
            {
              SendCommand("AUTH LOGIN");
              // User name and password are each encoded through caps, with base64 line breaks off,
              // and sent as separate lines answering the server's prompts.
              caps.SetInputBytes(BufferHelper.Ux(e.u)); caps.RunOperation(2); SendCommand(BufferHelper.Uk(caps.GetOutputBytes()));
              caps.SetInputBytes(BufferHelper.Ux(e.y)); caps.RunOperation(2); SendCommand(BufferHelper.Uk(caps.GetOutputBytes()));
            }
            break;
          case 1:
            {
              SendCommand("AUTH CRAM-MD5");
              // The challenge is the reply text after its first space. It is passed to
              // EncodeSignature together with the user name and password.
              string challenge = BufferHelper.Substring2(ResponseText, StringIndexer.N<string, string>(ResponseText, " ", 199, 183) + 1);
              SendCommand(BufferHelper.Uk(EncodeSignature(BufferHelper.Ux(challenge), e.u, e.y)));
            }
            break;
          case 2:
            SendCommand("AUTH NTLM " + GenerateNtlmToken("NTLM", e.u, e.y, this.GetRemoteHost(), ""));
            // The second NTLM token is built from the server's reply text, starting at its first
            // space.
            SendCommand(GenerateNtlmToken("NTLM", e.u, e.y, this.GetRemoteHost(), BufferHelper.Substring2(ResponseText, StringIndexer.N<string, string>(ResponseText, " ", 104, 24))));
            break;
          case 6:
            {
              string spn = GetKerberosSpn();
              // Without a configured SPN, "SMTP/" plus the remote host is used.
              if (!(spn != null && spn.Length != 0)) spn = "SMTP/" + GetRemoteHost();
              SendCommand("AUTH GSSAPI " + GenerateNtlmToken("Kerberos", e.u, e.y, spn, ""));
              SendCommand(this.CompareNormalized(BufferHelper.Substring2(ResponseText, StringIndexer.N<string, string>(ResponseText, " ", 231, 151) + 1), e.u));
            }
            break;
          case 7:
            {
              BearerAuthenticator oauth = new BearerAuthenticator();
              oauth.SetHandle(1);
              SendCommand("AUTH XOAUTH2 " + oauth.ComputeResponse(e.u, e.y, authorizationIdentity));
              // A 334 reply at this point carries an error message from the server. It is decoded,
              // an empty line is sent to close the exchange, and 161 is thrown with the message.
              if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(ResponseText, "334 ", 337, 377))
              {
                string error = BufferHelper.Substring2(ResponseText, 4);
                error = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(error, 618, 'Ȉ');
                error = BufferHelper.Uk(BufferHelper.N(error));
                SendLine("\r\n");
                throw new OpmlException(161, "SMTP protocol error.  Invalid SASL XOAUTH2 credentials. " + error + ".");
              }
            }
            break;
          case 4:
            {
              PlainAuthenticator plain = new PlainAuthenticator();
              plain.SetHandle(1);
              SendCommand("AUTH PLAIN " + plain.ComputeResponse(e.u, e.y, authorizationIdentity));
            }
            break;
        }
      }
      catch (OpmlException)
      {
        this.ForceDisconnect();
        throw;
      }
    }

    /// <summary>
    /// Sends QUIT and then closes the connection, ignoring any error from either step. Does nothing
    /// when not connected.
    /// </summary>
    private void ForceDisconnect()
    {
      if (IsConnected())
      {
        try
        {
          OnStatus(2, "Forcing disconnection from SMTP server.");
          SendCommand("QUIT");
        }
        catch (Exception) { }
        try
        {
          StartConnection(false);
        }
        catch (Exception) { }
      }
    }

    /// <summary>
    /// Raises any error already pending on the base session before new work starts.
    /// </summary>
    internal void ClaimSession()
    {
      base.ThrowPendingErrors();
    }

    public bool IsIdle2()
    {
      return currentAction == 0;
    }

    /// <summary>
    /// Runs one numbered action; 0 interrupts the running one instead. The busy check, the
    /// pending-error check and setting currentAction happen together under SyncRoot, so a second
    /// call during an action throws 166. The connection is kept only if it was open before or the
    /// action is Connect. For example, Send on a closed session connects, sends and quits. In the
    /// finally block the pending error is taken first, the connection is closed if needed, and
    /// currentAction returns to 0 even when that error is thrown.
    /// </summary>
    protected internal void RunAction(int value)
    {
      if (value == 0)
      {
        RaiseInterrupted();
        return;
      }
      object lockObject = this.SyncRoot;
      Monitor.Enter(lockObject);
      try
      {
        if (currentAction != 0)
          throw new OpmlException(166, "Busy performing current action.");
        ClaimSession();
        currentAction = value;
      }
      finally
      {
        Monitor.Exit(lockObject);
      }
      bool keep = IsConnected() || value == 1;
      try
      {
        switch (value)
        {
          case ActionSend:
          case ActionSaml:
          case ActionSoml:
          case ActionSend2:
            // Queue mode writes the dialogue to the file, so no connection is made.
            if (queueStream == null)
              EnsureConnected();
            SendWithCommand(value);
            break;
          case ActionConnect:
            EnsureConnected();
            break;
          case ActionDisconnect:
            ForceDisconnect();
            break;
          case ActionReset:
            ResetState3();
            break;
          case ActionAuthenticate:
            EnsureConnected();
            SendExpand();
            break;
          case ActionVerify:
            EnsureConnected();
            SendVerify();
            break;
          case ActionSetBody:
            EnsureConnected();
            // Action 10 sends Label2, set by SetBodyText, as a raw command. An empty value sends
            // nothing after connecting.
            if (!string.IsNullOrEmpty(this.Label2))
              SendCommand(this.Label2);
            break;
        }
      }
      finally
      {
        OpmlException pending = this.PendingError;
        if (!keep)
          ForceDisconnect();
        lockObject = this.SyncRoot;
        Monitor.Enter(lockObject);
        try
        {
          try
          {
            if (pending != null)
            {
              // Code 201 also resets the connection before the error is rethrown.
              if (pending.GetCode() == 201)
                StartConnection(false);
              throw pending;
            }
          }
          finally
          {
            currentAction = 0;
          }
        }
        finally
        {
          Monitor.Exit(lockObject);
        }
        ((SessionBase)this).ThrowPendingErrors();
      }
    }

    public int GetActionState()
    {
      return currentAction;
    }

    /// <summary>
    /// Validates the index and fills an empty slot with a blank entry before returning it.
    /// </summary>
    public FilterCondition2 GetRecipient(int i)
    {
      this.EnsureRecipient(i);
      return (FilterCondition2)recipients.GetItem(i);
    }

    internal void EnsureRecipient(int i)
    {
      // Out-of-range indexes, including any index on an empty list, throw 202.
      if (i < 0 || i >= recipients.GetCount())
        throw new OpmlException(202, "Invalid MessageRecipientIndex");
      if (recipients.GetItem(i) == null)
        recipients.InsertAtIndex(new FilterCondition2(), i);
    }

    public EntryList GetRecipientList()
    {
      return recipients;
    }

    public void SetUserName(string value)
    {
      this.e.u = value ?? "";
    }

    public string GetUserName()
    {
      return this.e.u;
    }

    public void SetPassword(string value)
    {
      this.e.y = value ?? "";
    }

    public string GetPassword()
    {
      return this.e.y;
    }

    /// <summary>
    /// Returns the remote host name, the same value that SendRaw2 sets.
    /// </summary>
    public string GetServerResponse()
    {
      return this.GetRemoteHost();
    }

    public void SendRaw2(string value)
    {
      this.SetRemoteHost(value);
    }

    /// <summary>
    /// Returns the remote port, the same value that SetActionCode sets.
    /// </summary>
    public int GetServerCode()
    {
      return this.GetRemotePort();
    }

    public void SetActionCode(int value)
    {
      this.SetRemotePort(value);
    }

    public string GetSenderAddress()
    {
      return this.sender;
    }

    public void SetSenderAddress(string value)
    {
      if (value != null)
        this.sender = value;
      else
        this.sender = "";
    }

    /// <summary>
    /// Replaces the kind-0 entries with the addresses taken from value; null counts as empty.
    /// </summary>
    public void SetFirstRecipient(string value)
    {
      HeaderParser.ReplaceEntries(this.recipients, value ?? "", 0);
    }

    /// <summary>
    /// Joins the kind-0 entries into the text used for the To header, EXPN and VRFY.
    /// </summary>
    public string GetFirstRecipient()
    {
      return HeaderParser.JoinValues(recipients, 0);
    }

    /// <summary>
    /// Replaces the kind-1 entries, which BuildHeaders writes as the Cc header.
    /// </summary>
    public void SetCcList(string value)
    {
      HeaderParser.ReplaceEntries(this.recipients, value ?? "", 1);
    }

    public string GetCcList()
    {
      return HeaderParser.JoinValues(recipients, 1);
    }

    /// <summary>
    /// Replaces the kind-2 entries. They are sent as RCPT but BuildHeaders writes no header for
    /// them.
    /// </summary>
    public void SetCcAddress(string value)
    {
      HeaderParser.ReplaceEntries(this.recipients, value ?? "", 2);
    }

    public string GetCcAddress()
    {
      return HeaderParser.JoinValues(recipients, 2);
    }

    public string GetReturnPath()
    {
      return returnPath;
    }

    public void SetReturnPath(string value)
    {
      returnPath = BufferHelper.U(value);
    }

    public string GetReplyToAddress()
    {
      return replyToAddress;
    }

    public void SetReplyToAddress(string value)
    {
      replyToAddress = value ?? "";
    }

    /// <summary>
    /// Returns the Date: the last generated date when the setting is "*" and one exists, and the
    /// stored setting otherwise.
    /// </summary>
    public string GetMessageId()
    {
      if (e.q == "*" && !string.IsNullOrEmpty(generatedDate))
      {
        return this.generatedDate;
      }
      else
      {
        return this.e.q;
      }
    }

    /// <summary>
    /// "*" asks BuildHeaders to generate the date at send time; null or empty leaves out the Date
    /// header.
    /// </summary>
    public void SetDate(string value)
    {
      this.e.q = value;
    }

    public string GetSubject()
    {
      return e.j;
    }

    public void SetSubject(string value)
    {
      this.e.j = value ?? "";
    }

    /// <summary>
    /// Returns the other-headers text, which BuildHeaders appends to the generated headers or, when
    /// it starts with CRLF, uses in their place.
    /// </summary>
    public virtual string GetBody()
    {
      return otherHeaders;
    }

    public void SetBodyText2(string value)
    {
      SetBody(value);
    }

    protected internal string GetBodyText()
    {
      return otherHeaders;
    }

    protected internal void SetBody(string value)
    {
      otherHeaders = FileTransferClient.SetCharset(value);
    }

    /// <summary>
    /// Encodes messageText lazily when the cache is null. An encoding failure yields an empty body
    /// rather than an exception.
    /// </summary>
    public byte[] GetMessageBytes()
    {
      if (messageBytes == null)
      {
        try
        {
          messageBytes = Settings.h(messageText);
        }
        catch (OpmlException)
        {
          messageBytes = SessionBase.EmptyBytes;
        }
      }
      return messageBytes;
    }

    public void SetMessageBytes(byte[] value)
    {
      messageBytes = value;
    }

    /// <summary>
    /// Decodes the cached bytes with the Settings.S() charset and falls back to BufferHelper.Uk on
    /// failure. Without cached bytes it returns messageText.
    /// </summary>
    public string GetMessageText()
    {
      string text;
      if (messageBytes != null)
      {
        try
        {
          text = BufferHelper.hT(messageBytes, Settings.S());
        }
        catch (OpmlException)
        {
          text = BufferHelper.Uk(messageBytes);
        }
      }
      else
      {
        text = messageText;
      }
      return text;
    }

    /// <summary>
    /// Stores the text and drops the cached bytes so that GetMessageBytes encodes it again.
    /// </summary>
    public void SetMessageFile(string message)
    {
      messageText = message ?? "";
      messageBytes = null;
    }

    public string GetServerName()
    {
      return heloName;
    }

    public void SetServerName(string value)
    {
      heloName = value ?? "";
    }

    public bool GetSkipInvalid()
    {
      return e.L;
    }

    public void SetSkipInvalid(bool value)
    {
      this.e.L = value;
    }

    public int GetMaxHeaderLength()
    {
      return MaxRetries;
    }

    /// <summary>
    /// Negative values become 0. The value is stored in MaxRetries, which FormatHeader uses as the
    /// folding limit.
    /// </summary>
    public void SetMaxHeaderLength(int value)
    {
      MaxRetries = value > 0 ? value : 0;
    }

    /// <summary>
    /// Stores a raw command line in Label2 and runs action 10 to send it.
    /// </summary>
    public void SetBodyText(string email)
    {
      Label2 = email ?? "";
      RunAction(10);
    }

    public bool GetHelloEnabled()
    {
      return IsTerminated2;
    }

    /// <summary>
    /// True makes SendHello try EHLO first; false sends HELO only.
    /// </summary>
    public void SetHelloEnabled(bool value)
    {
      IsTerminated2 = value;
    }

    /// <summary>
    /// Under SyncRoot, closes any open queue stream and opens a new file output stream on name. An
    /// IOException becomes code 303.
    /// </summary>
    private void OpenQueueFile(string name)
    {
      object lockObject = this.SyncRoot;
      Monitor.Enter(lockObject);
      try
      {
        try
        {
          CloseQueueFile();
          queueStream = new ByteTable((Stream)new FileOutputStream(name));
        }
        catch (IOException ex)
        {
          throw new OpmlException(303, OperationDispatcher.GetExceptionMessage<Exception>(ex, 'ȸ', 535));
        }
      }
      finally
      {
        Monitor.Exit(lockObject);
      }
    }

    /// <summary>
    /// Closes and clears queueStream under SyncRoot, ignoring close errors. The field is null
    /// afterwards even if closing fails.
    /// </summary>
    private void CloseQueueFile()
    {
      object lockObject = this.SyncRoot;
      Monitor.Enter(lockObject);
      try
      {
        if (queueStream == null)
          return;
        try
        {
          try
          {
            queueStream.Close();
          }
          catch (IOException) { }
        }
        finally
        {
          queueStream = null;
        }
      }
      finally
      {
        Monitor.Exit(lockObject);
      }
    }

    /// <summary>
    /// Values 1 to 3 make BuildHeaders add Priority Normal, Urgent or Non-Urgent.
    /// </summary>
    public void SetPriority2(int value)
    {
      priority = value;
    }

    public int GetPriority2()
    {
      return priority;
    }

    /// <summary>
    /// Stored in BlockSize, which BuildHeaders turns into a Sensitivity header: 1 Personal, 2
    /// Private, 3 Company-Confidential.
    /// </summary>
    public void SetImportance(int value)
    {
      BlockSize = value;
    }

    public int GetImportance()
    {
      return BlockSize;
    }

    public string GetReturnReceipt()
    {
      return e.m;
    }

    public void SetReturnReceipt(string value)
    {
      // Value for the Return-Receipt-To header, which is written only when non-empty.
      this.e.m = BufferHelper.U(value);
    }

    public int GetSensitivity()
    {
      return this.e.C;
    }

    /// <summary>
    /// Stored in e.C, which BuildHeaders turns into an Importance header: 1 High, 2 Normal, 3 Low.
    /// </summary>
    public void SetSensitivity(int value)
    {
      this.e.C = value;
    }

    /// <summary>
    /// Returns the Message-Id: the generated id when the setting is "*" and one exists, and the
    /// stored setting otherwise.
    /// </summary>
    public string GetReplyTo()
    {
      if (messageId == "*" && !string.IsNullOrEmpty(generatedMessageId))
      {
        return this.generatedMessageId;
      }
      else
      {
        return this.messageId;
      }
    }

    /// <summary>
    /// Sets the Message-Id. A real value has every leading '&lt;' and trailing '&gt;' removed, is
    /// normalized with the current sender and is wrapped again, so "&lt;&lt;abc&gt;&gt;" becomes
    /// "&lt;" + NormalizeMailAddress("abc", sender) + "&gt;". Null, empty and "*" are stored
    /// unchanged, and "*" requests an automatic id. The sender is read at this point, so set it
    /// first.
    /// </summary>
    public void SetReplyTo(string value)
    {
      if (value != null && value.Length > 0 && value != "*")
      {
        int st = 0;
        int end = value.Length;
        while (st < value.Length && value[st] == '<')
        {
          st++;
        }
        while (end > st && value[end - 1] == '>')
        {
          end--;
        }
        value = BufferHelper.o(value, st, end);
        value = "<" + TextHelper.NormalizeMailAddress(value, this.sender) + ">";
      }
      this.messageId = value;
    }

    public string GetDispositionTo()
    {
      return this.e.I;
    }

    public void SetDispositionTo(string value)
    {
      // Value for the Disposition-Notification-To header, which is written only when non-empty.
      this.e.I = BufferHelper.U(value);
    }

    /// <summary>
    /// This and the callbacks below forward to the IHintSink owner held in e.W, and do nothing when
    /// there is none.
    /// </summary>
    public override void RaiseStatus(string file, int percentage, string rate, string time)
    {
      if (this.e.W != null)
        this.e.W.WriteHintNamed(file, percentage, rate);
    }

    /// <summary>
    /// Socket 0 reports a successful connect as status. Any other value records a 162 communication
    /// error through ReportError.
    /// </summary>
    public override void RaiseConnectionError(int socket, string error)
    {
      if (socket == 0)
        OnStatus(2, "Connected.");
      else
        this.ReportError(new OpmlException(CommunicationErrorCode, "Error communicating with server."));
    }

    /// <summary>
    /// Socket 0 reports a normal disconnect as status. Any other value records a 162 communication
    /// error.
    /// </summary>
    public override void RaiseClosed(int socket, string error)
    {
      if (socket == 0)
        OnStatus(2, "Disconnected.");
      else
        this.ReportError(new OpmlException(CommunicationErrorCode, "Error communicating with server."));
    }

    public override void OnProgress(int socket)
    {
      if (this.e.W != null)
        this.e.W.WriteHintCount(socket);
    }

    public override void OnDataWritten(int socket, long size, byte[] bytes)
    {
      // The percentage comes from the segment for this socket, computed from size.
      if (this.e.W != null)
        this.e.W.WriteHintSpan(socket, size, base.Segments[socket].ComputePercent(size));
    }

    public override void OnFinished(int socket)
    {
      if (this.e.W != null)
        this.e.W.WriteHintNumber(socket);
    }

    public override void OnErrorReported(int socket, string line)
    {
      if (this.e.W != null)
        this.e.W.WriteHintKey(socket, line);
    }

    public override void OnStatus(int socket, string line)
    {
      if (this.e.W != null)
        this.e.W.WriteHintTag(socket, line);
    }

    /// <summary>
    /// Receives the text of each EXPN reply line that SendRaw forwards.
    /// </summary>
    public virtual void OnSend(string message)
    {
      if (this.e.W != null)
        this.e.W.WriteHintText(message);
    }

    protected internal static byte[] ReadyReplyBytes = BufferHelper.ToAsciiBytes("220");
    protected internal static byte[] OkReplyBytes = BufferHelper.ToAsciiBytes("250");
    protected internal static byte[] EmptyReplyBytes = BufferHelper.ToAsciiBytes("");
  }
}
