using System;

using MelmeTro.help.odata;

namespace Asn1Codec
{
  /// <summary>
  ///  This class implements the POP3 protocol (RFC1939),
  ///  with Transport Layer Security (TLS) support ("POP3 STLS", RFC2595 ).
  ///  You can connect using explicit SSL ( STLS ) or you can use implicit SSL ( POP3S, port 995 )
  /// </summary>
  internal class Pop3Session : FileTransferClient
  {
    /// <summary>
    /// Error constants
    /// </summary>
    public const int ProtocolErrorCode = 171;
    public const int CommunicationErrorCode = 172;
    public const int StateErrorCode2 = 173;
    public const int BusyErrorCode = 174;
    public const int ApopTimestampErrorCode = 10000;

    internal const int DefaultPort = 110;
    internal const int DefaultSecurePort = 995;

    /// <summary>
    /// Used for input processing selection
    /// </summary>
    private const int ReadModeNormal = 0;
    private const int ReadModeHeaders = 1;
    private const int ReadModeBody = 2;
    private const int ReadModeList = 3;
    private const int ReadModeUidl = 4;

    private const string RecipientTypeTo = "TO";
    private const string RecipientTypeCc = "CC";

    /// <summary>
    /// Actions that can be performed.
    /// </summary>
    internal const int ActionNone = 0;
    internal const int ActionLogin = 1;
    internal const int ActionDisconnect = 2;
    internal const int ActionRetrieve = 3;
    internal const int ActionDelete = 4;
    internal const int ActionReset = 5;
    internal const int ActionSendRaw = 6;
    internal const int ActionList = 7;
    internal const int ActionUidl = 8;
    internal const int ActionStat = 9;
    internal const int ActionListSize = 10;
    internal const int ActionUidlLookup = 11;

    /// <summary>
    /// POP3 authentication modes.
    /// </summary>
    public const int ModeNone2 = 0;
    public const int ModeOne = 1;
    public const int ModeTwo = 2;
    public const int ModeThree = 3;
    public const int ModeFour = 4;
    public const int ModeFive = 5;
    public const int ModeSix = 6;

    private string apopTimestamp;
    private int readMode;
    private long mailboxSize;
    private long bodyBytesRead;
    private string userName;
    private string authorizationIdentity;
    private EntryList headers;
    private ByteBuilder bodyBuilder;
    private int maxHeaders;
    private string lastHeaderValue;
    private string subject;
    private string date;
    private string replyTo;
    // Made before the base constructor runs, as that calls AssignCallbacks, which sets it.
    private ReplicationJob.JobOptions state = new ReplicationJob.JobOptions();

    /// <summary>
    /// Creator.
    /// </summary>
    public Pop3Session(object oReceiver, object threadPoolHelper)
      : base(oReceiver, threadPoolHelper)
    {
      apopTimestamp = "";
      state.StartIndex = 0;
      readMode = ReadModeNormal;
      state.Length = 0;
      mailboxSize = 0;
      Failed = 1;
      state.EndIndex = 0;
      state.IsQuoted = false;
      state.Token = "";
      userName = "";
      Command = "";
      authorizationIdentity = "";
      state.IsOptional = true;
      state.Text = "";
      headers = new EntryList();
      bodyBuilder = null;
      state.Depth = 0;
      state.Prefix = null;
      state.IsNested = false;
      state.IsComplete = false;
      maxHeaders = -1;
      state.Owner = new EntryList();
      state.Level = -1;
      lastHeaderValue = "";
      subject = "";
      state.Suffix = "";
      date = "";
      state.Alias = "";
      replyTo = "";
      state.Raw = "";
      Argument = "";
      state.IsDirty = false;
      state.Command = null;
      state.IsActive = true;

      // Save off the receiver
      if (oReceiver is IOptionSink)
        state.Command = (IOptionSink)oReceiver;

      SetSendPayload(SessionBase.CrLfBytes);

      try
      {
        SetRemotePort(DefaultPort);
      }
      catch (OpmlException)
      {
      }
      // Set to the POP3 default port.
      ExpectedCode = DefaultPort;
    }

    public override void AssignCallbacks(object oReceiver)
    {
      if (oReceiver is IOptionSink)
        state.Command = (IOptionSink)oReceiver;

      base.AssignCallbacks(oReceiver);
    }

    public override void SetStage(int level)
    {
      // Stage 6 is ModeSix (GSSAPI), which uses the system SSPI.
      if (level == 6)
        useSystemSspi = true;

      base.SetStage(level);
    }

    protected internal override string ApplyConfigProperty(IConfigReader prop)
    {

      // MaxHeaders
      if (prop.r("MaxHeaders"))
      {
        if (prop.i())
          return maxHeaders.ToString();

        maxHeaders = prop.c();
      }

      // IncludeHeaders
      else if (prop.r("IncludeHeaders"))
      {
        if (prop.i())
          return state.IsQuoted.ToString();

        state.IsQuoted = prop.a();
      }

      // GetMessageSize
      else if (prop.r("GetMessageSize"))
      {
        if (prop.i())
          return state.IsComplete.ToString();

        state.IsComplete = prop.a();
      }

      // AuthorizationIdentity
      else if (prop.r("AuthorizationIdentity"))
      {
        if (prop.i())
          return authorizationIdentity ?? "";

        authorizationIdentity = prop.K();
      }

      // AutoDecodeHeaders
      else if (prop.r("AutoDecodeHeaders"))
      {
        if (prop.i())
          return GetAutoDecode().ToString();

        SetAutoDecode(prop.a());
      }

      // PopulateMessageText
      else if (prop.r("PopulateMessageText"))
      {
        if (prop.i())
          return state.IsActive.ToString();

        state.IsActive = prop.a();
      }

      // Character set
      else if (prop.r("charset") || prop.r("encoding"))
      {
        // The charset is kept in Argument as well, because ResetCodec applies it again before each
        // action.
        if (!prop.i())
          Argument = prop.B();
        return base.ApplyConfigProperty(prop);
      }
      else if (prop.r("AllowTerminationOctetInBody"))
      {
        if (prop.i())
          return state.IsDirty.ToString();
        state.IsDirty = prop.a();
      }
      // Pass to base if not one of our new properties
      else
      {
        return base.ApplyConfigProperty(prop);
      }

      return "";
    }

    /// <summary>
    /// Log in.
    /// </summary>
    public void IsSslEnabled()
    {
      RunAction(ActionLogin);
    }

    /// <summary>
    /// Delete the current message.
    /// </summary>
    public void GetRecordFile()
    {
      RunAction(ActionDelete);
    }

    /// <summary>
    /// Disconnect.
    /// </summary>
    public void GetAuthHeader()
    {
      RunAction(ActionDisconnect);
    }

    /// <summary>
    /// Reset
    /// </summary>
    public override void ResetState()
    {
      RunAction(ActionReset);
      Argument = "";
    }

    /// <summary>
    /// Interrupt the current operation.
    /// </summary>
    public override void Interrupt()
    {
      lock (SyncRoot)
      {
        base.Interrupt();

        readMode = ReadModeNormal;
      }
    }

    /// <summary>
    /// Retrieve the message.
    /// </summary>
    public void IsWindowsPlatform()
    {
      // When GetMessageSize is enabled, the message size is looked up first with LIST n so
      // progress can be measured; doing so runs a separate action before ActionRetrieve claims the
      // busy slot.
      base.Segments[1].E = state.IsComplete ? GetMessageSize() : 0;
      RunAction(ActionRetrieve);
    }

    /// <summary>
    /// Retrieve only the message headers.
    /// </summary>
    public void ThrowPendingErrors()
    {
      // The user's TopLines value is swapped out for -1 just for this call and restored in
      // finally, even if the retrieve fails.
      int topLines = state.EndIndex;
      state.EndIndex = -1;

      try
      {
        RunAction(ActionRetrieve);
      }
      finally
      {
        state.EndIndex = topLines;
      }
    }

    /// <summary>
    /// List the messages.
    /// </summary>
    public void IsMasterThreadEnabled()
    {
      RunAction(ActionList);
    }

    /// <summary>
    /// List the unique ids of the messages.
    /// </summary>
    public void ListUniqueIds()
    {
      RunAction(ActionUidl);
    }

    /// <summary>
    /// Parse a date and format it in local time.
    /// </summary>
    public string ParseInteger(string value)
    {
      return DateValue.ParseAndFormatLocal(value);
    }

    /// <summary>
    /// Set the stream the message is written to.
    /// </summary>
    public void ProcessMessage(StreamAdapter writer)
    {
      SetLocalStream(writer);

      if (LocalStream != null)
      {
        OutputPath = "";
      }
    }

    /// <summary>
    /// Send a command to the server.
    /// </summary>
    /// <param name="command">The command to send.</param>
    private void SendCommand(string command)
    {
      if (command != null)
      {
        lock (SyncRoot)
        {
          // Passwords and PLAIN credentials are masked before the command is traced; the real text
          // is what gets sent.
          OnStatus(0, MaskCredentials(command));
        }
      }
      SendText(command, "\r\n");

      lock (SyncRoot)
      {
        OnStatus(1, ResponseText);
      }

      // Check response
      if (!ResponseText.StartsWith("+", StringComparison.Ordinal))
        throw new OpmlException(ProtocolErrorCode, "POP protocol error. " + ResponseText + ".");
    }

    /// <summary>
    /// Hide credentials in commands that are traced.
    /// </summary>
    private static string MaskCredentials(string command)
    {
      if (command.StartsWith("PASS ", StringComparison.Ordinal))
        return "PASS ********";
      if (command.StartsWith("AUTH PLAIN ", StringComparison.Ordinal))
        return "AUTH PLAIN ********";
      return command;
    }

    /// <summary>
    /// Extract headers from storage
    /// </summary>
    private void ExtractHeaderFields()
    {
      for (int i = 0; i < headers.GetCount(); i++)
      {
        TextAccumulator oCurHeader = (TextAccumulator)headers.PeekItem(i);

        if (oCurHeader.MatchesName("subject"))
          subject = oCurHeader.GetValue();
        else if (oCurHeader.MatchesName("from"))
          state.Suffix = oCurHeader.GetValue();
        else if (oCurHeader.MatchesName("date"))
          date = oCurHeader.GetValue();
        else if (oCurHeader.MatchesName("cc"))
          state.Alias = oCurHeader.GetValue();
        else if (oCurHeader.MatchesName("reply-to"))
          replyTo = oCurHeader.GetValue();
        else if (oCurHeader.MatchesName("to"))
          state.Raw = oCurHeader.GetValue();
      }
    }

    /// <summary>
    /// Clear retrieved headers.
    /// </summary>
    private void ClearHeaderFields()
    {
      state.Raw = replyTo = state.Alias = date = state.Suffix = subject = state.Text = "";

      headers.Clear();
      bodyBuilder = new ByteBuilder();
    }

    /// <summary>
    /// Wait until the incoming data has been read.
    /// </summary>
    private void WaitForRead()
    {
      lock (SyncRoot)
      {
        SetReadEnabled(true);

        // readMode is set to a non-normal value by the caller before this point and is reset by
        // the receiving thread in RaiseDataReceived or Interrupt; WaitUntilDeadline waits for that signal.
        while (readMode != ReadModeNormal)
        {
          // Wait for the data to be read.  The read mode is reset by the other thread.
          WaitUntilDeadline();
        }
      }

      // Reads are enabled only while a multi-line response is pending, so data arriving at other
      // times is not sent to the header or body handlers.
      SetReadEnabled(false);
    }

    /// <summary>
    /// Get the mailbox information.
    /// </summary>
    private void RequestStatus()
    {
      SendCommand("STAT");
      // A STAT reply has the form "+OK count size"; the search for the space starts after "+OK "
      // at index 4. Example: "+OK 3 4096" gives 3 messages and 4096 bytes.
      int nSplitIndex = ResponseText.IndexOf(' ', 5);
      state.Length = int.Parse(BufferHelper.o(ResponseText, 4, nSplitIndex));

      mailboxSize = long.Parse(BufferHelper.Substring2(ResponseText, nSplitIndex + 1));
    }

    internal void ResetCodec()
    {
      base.ThrowPendingErrors();

      Settings.T();
      Settings.P(Argument);
    }

    /// <summary>
    /// Determines if no action is currently being performed.
    /// </summary>
    public bool IsIdle4()
    {
      return state.StartIndex == ActionNone;
    }

    /// <summary>
    /// Execute an operation
    /// </summary>
    /// <param name="command">POP3 operation to perform.</param>
    public void RunAction(int command)
    {
      ExecuteAction(command);
    }

    /// <summary>
    /// Do command setup
    /// </summary>
    /// <param name="command">The command being performed.</param>
    private void ExecuteAction(int command)
    {
      if (command == ActionNone)
      {
        RaiseInterrupted();
        return;
      }

      lock (SyncRoot)
      {
        // verify not in the middle of another activity
        if (state.StartIndex != ActionNone)
          throw new OpmlException(BusyErrorCode, "Busy performing current action.");

        ResetCodec();
        state.StartIndex = command;
      }

      // Execute the command
      try
      {
        switch (command)
        {

          // Log In
          case ActionLogin:
            if (!IsConnected())
              OpenConnection();
            switch (Stage)
            {
              case ModeNone2:
                SendCommand("USER " + userName);
                SendCommand("PASS " + Command);
                break;
              case ModeOne:
                {
                  SendCommand("AUTH CRAM-MD5");

                  // The server challenge is the base64 text after the first space of the "+ "
                  // continuation line.
                  string challenge = BufferHelper.Substring2(ResponseText, ResponseText.IndexOf(" ", StringComparison.Ordinal) + 1);
                  byte[] abDigest = EncodeSignature(BufferHelper.Ux(challenge), userName, Command);

                  SendCommand(BufferHelper.Us(abDigest));
                  break;
                }
              case ModeTwo:
                {
                  SendCommand("AUTH NTLM");

                  // send Type 1 message
                  SendCommand(GenerateNtlmToken("NTLM", userName, Command, GetRemoteHost(), ""));

                  // send Type 3 message
                  SendCommand(GenerateNtlmToken("NTLM", userName, Command, GetRemoteHost(), BufferHelper.Substring2(ResponseText, ResponseText.IndexOf(" ", StringComparison.Ordinal) + 1)));

                  break;
                }
              case ModeThree:
                {
                  SendCommand("APOP " + userName + " " + ComputeApopDigest());

                  break;
                }
              case ModeFour:
                {
                  PlainAuthenticator plainAuth = new PlainAuthenticator();
                  plainAuth.SetHandle(1);

                  SendCommand("AUTH PLAIN " + plainAuth.ComputeResponse(userName, Command, authorizationIdentity));
                  break;
                }
              case ModeFive:
                {
                  DigestAuthenticator objSASL = new DigestAuthenticator();
                  objSASL.SetHandle(1);

                  objSASL.SetUri("pop/" + GetHostName());

                  SendCommand("AUTH DIGEST-MD5");

                  objSASL.ParseChallenge(BufferHelper.Substring2(ResponseText, ResponseText.IndexOf(" ", StringComparison.Ordinal) + 1));
                  string sResp = objSASL.ComputeResponse(userName, Command, authorizationIdentity);
                  // The SASL response can contain line breaks, which are removed so it goes out as
                  // a single command line.
                  SendCommand(sResp.Replace("\r\n", ""));

                  break;
                }
              case ModeSix:
                {
                  // An empty SPN falls back to "POP3/" plus the remote host.
                  string spn = GetKerberosSpn();
                  if (spn == null || spn.Length == 0)
                  {
                    spn = "POP3/" + GetRemoteHost();
                  }

                  SendCommand("AUTH GSSAPI");
                  SendCommand(GenerateNtlmToken("Kerberos", userName, Command, spn, ""));
                  SendCommand(CompareNormalized(BufferHelper.Substring2(ResponseText, ResponseText.IndexOf(" ", StringComparison.Ordinal) + 1), userName));
                  break;
                }
            }

            // Every login method finishes with STAT, so the message count and mailbox size are
            // current after login.
            RequestStatus();
            break;

          // Client disconnect
          case ActionDisconnect:
            if (IsConnected())
            {
              try
              {
                lock (SyncRoot)
                {
                  OnStatus(2, "Forcing disconnection from POP server.");
                }
                SendCommand("QUIT");
              }
              finally
              {
                // The connection is closed even when QUIT fails or is rejected.
                StartConnection(false);
              }
            }
            break;

          case ActionReset:
            SendCommand("RSET");
            break;

          case ActionDelete:
            SendCommand("DELE " + Failed);
            // STAT is sent again after DELE so the message count and size reflect the deletion.
            RequestStatus();
            break;

          case ActionRetrieve:
            {
              state.Owner.Clear();

              string retrieveCommand;
              lock (SyncRoot)
              {
                // The previous message's headers, fields and body are cleared before the command
                // is sent, so the data handlers never mix in data from two messages.
                ClearHeaderFields();
                // EndIndex -1 is a temporary value set by ThrowPendingErrors for headers only (TOP
                // n 0); 0 means the whole message; a positive value takes that many body lines.
                // SetTopLines keeps stored values at 0 or above.
                switch (state.EndIndex)
                {
                  case -1:
                    retrieveCommand = "TOP " + Failed + " 0";
                    break;
                  case 0:
                    retrieveCommand = "RETR " + Failed;
                    break;
                  default:
                    retrieveCommand = "TOP " + Failed + " " + state.EndIndex;
                    break;
                }
              }

              // write the command
              SendCommand(retrieveCommand);

              // headers are read first
              readMode = ReadModeHeaders;

              bodyBytesRead = 0;

              // In headers-only mode the output file is opened now, because header lines are
              // written to it; otherwise it is opened in FinishMessage once the body starts.
              if (state.IsQuoted)
              {
                if (OutputPath.Length != 0)
                {
                  try
                  {
                    OpenForWriting(0);
                  }
                  catch (OpmlException ex)
                  {
                    SetError(ex);
                    ReportError(ex);
                  }
                }

                OnProgress(1);
              }

              WaitForRead();
              ExtractHeaderFields();

              break;
            }

          case ActionList:
            SendCommand("LIST");
            readMode = ReadModeList;
            WaitForRead();
            break;

          case ActionUidl:
            SendCommand("UIDL");
            readMode = ReadModeUidl;
            WaitForRead();
            break;

          case ActionStat:
            RequestStatus();
            break;

          case ActionListSize:
            SendCommand("LIST " + Failed);
            break;

          case ActionUidlLookup:
            SendCommand("UIDL " + Failed);
            break;

          case ActionSendRaw:
            if (state.Token.Length > 0)
            {
              SendCommand(state.Token);
            }
            break;
        }
      }
      finally
      {
        lock (SyncRoot)
        {
          try
          {
            if (PendingError != null)
            {
              // Error code 201 leads to ProcessConnection before the pending error is rethrown;
              // any failure there is ignored so the original error is what the caller sees.
              if (PendingError.GetCode() == 201)
              {
                try
                {
                  ProcessConnection(false, true);
                }
                catch (OpmlException)
                {
                }
              }

              base.ThrowPendingErrors();
            }
          }
          finally
          {
            // Released after error handling, so a rethrown error never leaves the session marked
            // busy.
            state.StartIndex = ActionNone;
            FinishConnectCleanup();
          }
        }
      }
    }

    internal override void UpdateEffectiveMode()
    {
      effectiveMode = 3;
    }

    /// <summary>
    /// Make the connection to the POP3 server.
    /// </summary>
    private void OpenConnection()
    {
      // Reset some environment
      state.Length = 0;
      mailboxSize = 0;
      apopTimestamp = null;
      OnStatus(2, "Connecting to mail server.");

      GetThreadUICulture();
      // A new connection restarts at message 1 and drops any cached size, unique id and headers.
      SetMessageIndex(1);

      bool greetingRead = false;
      int mode = GetConnectionMode();

      // Mode 2, or mode 0 on port 110, uses explicit TLS: the greeting is read in plain text, STLS
      // must succeed, and only then does the handshake begin. Mode 0 on other ports, and mode 1,
      // start TLS at once (implicit, such as port 995).
      if (mode == 2 || (mode == 0 && GetRemotePort() == DefaultPort))
      {
        // Read the greeting, then send the STLS command before starting TLS
        ReadGreeting();
        greetingRead = true;
        SendCommand("STLS");
        StartSsl();
      }
      else if (mode == 0 || mode == 1)
      {
        StartSsl();
      }

      // After an implicit TLS handshake the greeting arrives over the secured channel, so it is
      // read only now.
      if (!greetingRead)
        ReadGreeting();
    }

    /// <summary>
    /// Read the server greeting.  The connection is ALREADY made.
    /// </summary>
    private void ReadGreeting()
    {
      // A null command sends nothing; SendCommand then just reads and checks the server greeting.
      SendCommand(null);

      // Check for APOP capability (look for <)
      int index = ResponseText.IndexOf("<", StringComparison.Ordinal);
      if (index > -1)
      {
        // Extract out the timestamp (server challenge for APOP)
        apopTimestamp = BufferHelper.Substring2(ResponseText, index);
      }
    }

    /// <summary>
    /// Response text to use to authenticate via APOP.
    /// </summary>
    /// <returns>The hashed APOP response to the server challenge.</returns>
    private string ComputeApopDigest()
    {
      if (apopTimestamp == null)
        throw new OpmlException(ApopTimestampErrorCode, "APOP timestamp not found.");

      // Compute the hashed timestamp and password
      return BufferHelper.B(8, BufferHelper.B(6, apopTimestamp + Command));
    }

    /// <summary>
    /// Get the action being performed
    /// </summary>
    public int GetActionState()
    {
      return state.StartIndex;
    }

    /// <summary>
    /// Set whether headers are decoded automatically.
    /// </summary>
    public void SetAutoDecode(bool value)
    {
      state.IsOptional = value;
    }

    /// <summary>
    /// Get whether headers are decoded automatically.
    /// </summary>
    public bool GetAutoDecode()
    {
      return state.IsOptional;
    }

    /// <summary>
    /// Get the message recipient by its index.
    /// </summary>
    public FilterCondition2 GetRecipient(int index)
    {
      EnsureRecipient(index);
      return (FilterCondition2)state.Owner.GetItem(index);
    }

    /// <summary>
    /// Make sure the recipient at the index exists.
    /// </summary>
    internal void EnsureRecipient(int index)
    {
      if (index < 0 || index >= state.Owner.GetCount())
        throw new OpmlException(202, "Invalid MessageRecipientIndex.");

      // A missing entry is filled with an empty recipient so GetRecipient never returns null
      // within range.
      if (state.Owner.GetItem(index) == null)
        state.Owner.InsertAtIndex(new FilterCondition2(), index);
    }

    /// <summary>
    /// Get the message recipient list.
    /// </summary>
    public EntryList GetRecipientList()
    {
      return state.Owner;
    }

    /// <summary>
    /// Number of message recipients.
    /// </summary>
    public int GetRecipientCount()
    {
      return state.Owner.GetCount();
    }

    /// <summary>
    /// Remove the message recipient.
    /// </summary>
    public void RemoveRecipient(int index)
    {
      // Removes the entry at index and all entries after it; negative indexes are ignored.
      if (index >= 0)
        state.Owner.TruncateTo(index);
    }

    public string GetHostName()
    {
      return GetRemoteHost();
    }

    public void SetTls12SignatureAlgorithms(string host)
    {
      SetRemoteHost(host);
    }

    public int GetServerResponseCode()
    {
      return GetRemotePort();
    }

    public void ConnectTo(int port)
    {
      SetRemotePort(port);
    }

    public string GetUserName()
    {
      return userName;
    }

    public void SetUserName(string value)
    {
      userName = value != null ? value : "";
    }

    public string GetPassword()
    {
      return Command;
    }

    public void SetPassword(string value)
    {
      Command = value != null ? value : "";
    }

    /// <summary>
    /// Get the unique id of the current message.
    /// </summary>
    public string GetUniqueId()
    {
      if (!IsConnected())
        return "";

      if (state.Prefix == null)
      {
        try
        {
          ExecuteAction(ActionUidlLookup);
          // A "+OK n uid" reply; the search from index 4 skips "+OK " and then the message number.
          // The result is cached until the message index changes.
          state.Prefix = BufferHelper.Substring2(ResponseText, ResponseText.IndexOf(' ', 4) + 1);
        }
        catch (Exception ex)
        {
          ReportError(new OpmlException(ex));
          return "";
        }
      }

      return state.Prefix;
    }

    /// <summary>
    /// Number of messages in the inbox.
    /// </summary>
    public int GetMessageNumber()
    {
      return state.Length;
    }

    /// <summary>
    /// Size of the inbox.
    /// </summary>
    public long GetMailboxSize()
    {
      try
      {
        // Retrieve inbox size from server
        ExecuteAction(ActionStat);
      }
      catch (Exception ex)
      {
        ReportError(new OpmlException(ex));
      }
      return mailboxSize;
    }

    public int GetMessageIndex()
    {
      return Failed;
    }

    /// <summary>
    /// Set the index of the message to work with.
    /// </summary>
    public void SetMessageIndex(int index)
    {
      lock (SyncRoot)
      {
        // Message numbers start at 1; values below 1 become 1. Changing the index clears the
        // cached size, unique id and headers.
        Failed = (index < 1) ? 1 : index;

        headers.Clear();
        bodyBuilder = null;
        state.Depth = 0;
        state.Prefix = null;
      }
    }

    /// <summary>
    /// Size of the message.
    /// </summary>
    public int GetMessageSize()
    {
      if (!IsConnected())
        return 0;

      if (state.Depth == 0)
      {
        try
        {
          ExecuteAction(ActionListSize);
          // A "+OK n size" reply, parsed the same way as UIDL; a state.Depth of 0 means not yet
          // fetched, so a size of zero is asked for again each time.
          state.Depth = int.Parse(BufferHelper.Substring2(ResponseText, ResponseText.IndexOf(' ', 4) + 1));
        }
        catch (Exception ex)
        {
          ReportError(new OpmlException(ex));
        }
      }
      return state.Depth;
    }

    /// <summary>
    /// Number of body lines to retrieve.
    /// </summary>
    public int GetTopLines()
    {
      return state.EndIndex;
    }

    public void SetTopLines(int lineCount)
    {
      // Negative and zero counts both mean the whole message (RETR).
      state.EndIndex = lineCount > 0 ? lineCount : 0;
    }

    public bool IsHeadersOnly()
    {
      return state.IsQuoted;
    }

    public void SetHeadersOnly(bool value)
    {
      state.IsQuoted = value;
    }

    /// <summary>
    /// Send a raw command to the server.
    /// </summary>
    public void SendRawCommand(string command)
    {
      state.Token = command != null ? command : "";
      ExecuteAction(ActionSendRaw);
    }

    /// <summary>
    /// Retrieve the headers.
    /// </summary>
    public EntryList GetHeaders()
    {
      lock (SyncRoot)
      {
        return headers;
      }
    }

    /// <summary>
    /// Retrieve the message body as text
    /// </summary>
    public string GetBodyString()
    {
      lock (SyncRoot)
      {
        if (bodyBuilder == null)
          return "";

        try
        {
          return bodyBuilder.ToText();
        }
        catch (OpmlException)
        {
          return bodyBuilder.ToRawString();
        }
      }
    }

    /// <summary>
    /// Retrieve a String containing all the headers of the email message.
    /// </summary>
    public string GetHeaderText()
    {
      String str = "";

      for (int i = 0; i < headers.GetCount(); i++)
      {
        TextAccumulator header = (TextAccumulator)headers.GetItem(i);
        // Continuation entries with no name are written with only their leading space and value.
        if (header.GetName().Length > 0)
          str += header.GetName() + ":";

        str += " " + header.GetValue() + "\r\n";
      }

      return str;
    }

    /// <summary>
    /// Add header lines to the message.
    /// </summary>
    public void AddHeaderLine(string headerText)
    {
      HeaderCollection.ParseInto(headers, headerText);
    }

    internal void AppendBodyBytes(byte[] data)
    {
      if (bodyBuilder == null)
        bodyBuilder = new ByteBuilder();

      bodyBuilder.Assign(data);
    }

    /// <summary>
    /// Get the raw bytes of the message
    /// </summary>
    public byte[] GetBodyBytes()
    {
      return bodyBuilder == null ? SessionBase.EmptyBytes : bodyBuilder.ToArray();
    }

    public string GetSubject()
    {
      return subject;
    }

    public string GetFrom()
    {
      return state.Suffix;
    }

    public string GetDate()
    {
      return date;
    }

    public string GetCc()
    {
      return state.Alias;
    }

    public string GetReplyTo()
    {
      return replyTo;
    }

    public string GetTo()
    {
      return state.Raw;
    }

    public override void RaiseStatus(string text, int eventID, string message, string stackTrace)
    {
      if (state.Command != null)
        state.Command.WriteOptionNamed(text, eventID, message);
    }

    /// <summary>
    /// Log the connection status.
    /// </summary>
    public override void RaiseConnectionError(int code, string error)
    {
      if (code == 0)
        OnStatus(2, "Connected.");
      else
        ReportError(new OpmlException(CommunicationErrorCode, "Error communicating with server."));
    }

    /// <summary>
    /// Log the disconnection status.
    /// </summary>
    public override void RaiseClosed(int code, string error)
    {
      if (code == 0)
        OnStatus(2, "Disconnected.");
      else
        ReportError(new OpmlException(CommunicationErrorCode, "Error communicating with server."));
    }

    /// <summary>
    /// Headers are complete; the body follows.
    /// </summary>
    private void FinishMessage()
    {
      if (!state.IsQuoted)
      {
        if (OutputPath.Length != 0)
        {
          try
          {
            OpenForWriting(0);
          }
          catch (OpmlException ex)
          {
            SetError(ex);
            ReportError(ex);
          }
        }
      }

      // IsNested set to true marks the next body chunk as the start of a line, which the
      // dot-unstuffing needs.
      state.IsNested = true;
      readMode = ReadModeBody;

      OnProgress(1);
      // Resets the continuation target so header state does not carry into the next message.
      state.Level = -1;
      lastHeaderValue = "";
    }

    /// <summary>
    /// Message input
    /// </summary>
    public override void RaiseDataReceived(byte[] sBuf, bool bEOL)
    {
      // A lone "." line while still in header mode means the server ended the response before any
      // blank line (for example TOP n 0 with no body), so the body stage is entered here and the
      // switch below then treats the dot as the terminator.
      if (readMode == ReadModeHeaders && bEOL && sBuf.Length == 1 && sBuf[0] == 46)
      {
        FinishMessage();
      }

      switch (readMode)
      {
        case ReadModeNormal:
          base.RaiseDataReceived(sBuf, bEOL);
          break;

        case ReadModeHeaders:
          if (state.IsQuoted)
          {
            try
            {
              SendRawBytes(sBuf, bEOL ? SessionBase.CrLfBytes : SessionBase.EmptyBytes);
            }
            catch (OpmlException ex)
            {
              SetError(ex);
              ReportError(ex);
            }
            if (bodyBuilder != null && state.IsActive)
              bodyBuilder.Put(sBuf).Append(bEOL ? SessionBase.CrLfBytes : SessionBase.EmptyBytes);
          }

          if (bEOL)
          {
            // Empty line?
            if (sBuf.Length == 0)
            {
              // Adjust the pending data to account for the line terminator.
              if (base.Segments[1].E >= GetSendPayload().Length)
                base.Segments[1].E -= GetSendPayload().Length;

              FinishMessage();
            }
            else
            {
              // Adjust the pending data to account for the line and its terminator.
              if (base.Segments[1].E >= sBuf.Length + GetSendPayload().Length)
                base.Segments[1].E -= sBuf.Length + GetSendPayload().Length;

              string line = BufferHelper.Uk(sBuf);
              string sName = HeaderCollection.GetHeaderName(line);
              string sValue = HeaderCollection.GetHeaderValue(line);
              string rawValue = sValue;

              if (state.IsOptional)
                sValue = Settings.Q(sValue);

              // Process the header
              ProcessHeader(sName, sValue, rawValue);

              // Collect the recipients
              if (sName.Length > 0)
              {
                if (PemEncodingHelper.EqualsIgnoreCase(sName, RecipientTypeTo))
                  HeaderParser.ReplaceEntries(state.Owner, sValue, 0);
                else if (PemEncodingHelper.EqualsIgnoreCase(sName, RecipientTypeCc))
                  HeaderParser.ReplaceEntries(state.Owner, sValue, 1);
              }
              else if (sValue.Length > 0 && state.Level > -1)
              {
                try
                {
                  TextAccumulator current = (TextAccumulator)headers.GetItem(state.Level);
                  if (PemEncodingHelper.EqualsIgnoreCase(RecipientTypeTo, current.GetName()))
                    HeaderParser.ReplaceEntries(state.Owner, current.GetValue(), 0);
                  else if (PemEncodingHelper.EqualsIgnoreCase(RecipientTypeCc, current.GetName()))
                    HeaderParser.ReplaceEntries(state.Owner, current.GetValue(), 1);
                }
                catch (OpmlException ex)
                {
                  SetError(ex);
                  ReportError(ex);
                }
              }

              // state.Text keeps the name of the last named header, so Content-Type continuation
              // lines still update the charset below.
              if (sName.Length > 0)
              {
                state.Text = sName;
              }

              // Pick up the character set from the content type
              if (PemEncodingHelper.EqualsIgnoreCase(state.Text, "Content-Type"))
              {
                Settings.d(sValue);

                if (bodyBuilder != null)
                  bodyBuilder.SetEncoding(Settings.P());
              }
            }
          }
          break;

        case ReadModeBody:
          {
            int readWritePending = sBuf.Length;

            // Strip leading '.'
            if (state.IsNested && readWritePending > 0 && sBuf[0] == 46)
            {
              --readWritePending;
              // A line holding only "." ends the response. When AllowTerminationOctetInBody is set
              // and the socket check reports true, the dot is kept as body data and the read
              // continues.
              if (readWritePending == 0 && !(state.IsDirty && socketImpl.HasFlagA()))
              {
                base.IsSslEnabled();
                OnFinished(1);
                readMode = ReadModeNormal;

                // Wakes the thread blocked in WaitForRead once readMode is back to ReadModeNormal;
                // readMode must be reset first, or the waiter loops again.
                SocketHelper.J(SyncRoot);
                break;
              }

              // With AllowTerminationOctetInBody set and the lone dot kept, the buffer is left
              // whole so the dot reaches the output; otherwise the first byte is dropped, so "..x"
              // becomes ".x".
              if (!state.IsDirty || readWritePending > 0)
              {
                byte[] sNew = sBuf;
                sBuf = new byte[readWritePending];

                Array.Copy(sNew, 1, sBuf, 0, readWritePending);
              }
            }

            // Remember whether a new line starts
            state.IsNested = bEOL;

            // Counts the unstuffed bytes plus two for CRLF, so the running total passed to the
            // listener matches the bytes written, not the bytes on the wire.
            bodyBytesRead += readWritePending;

            if (bEOL)
              bodyBytesRead += 2;

            try
            {
              SendRawBytes(sBuf, bEOL ? SessionBase.CrLfBytes : SessionBase.EmptyBytes);
            }
            catch (OpmlException ex)
            {
              SetError(ex);
              ReportError(ex);
            }

            if (bodyBuilder != null && state.IsActive)
              bodyBuilder.Put(sBuf).Append(bEOL ? SessionBase.CrLfBytes : SessionBase.EmptyBytes);

            // When a charset is set, the bytes passed to the listener are converted through it,
            // while the output stream and bodyBuilder above already received the raw bytes.
            if (Settings.P().Length > 0)
            {
              sBuf = BufferHelper.Ux(Settings.x(sBuf));
            }

            // Write the data
            NotifyBodyData(1, bodyBytesRead, sBuf, bEOL);
            break;
          }
        case ReadModeList:
          {
            // Each LIST line is "number size". A line that cannot be parsed, such as the closing
            // ".", ends list mode and wakes the thread waiting in WaitForRead.
            string text = Settings.x(sBuf);
            int separator = text.IndexOf(' ');
            try
            {
              int messageNumber = int.Parse(BufferHelper.o(text, 0, separator));
              int messageSize = int.Parse(BufferHelper.Substring2(text, separator + 1));

              // Fire the event
              NotifyCode(messageNumber, messageSize);
            }
            catch (Exception)
            {
              readMode = ReadModeNormal;
              SocketHelper.J(SyncRoot);
            }
            break;
          }

        case ReadModeUidl:
          {
            string text = Settings.x(sBuf);
            int separator = text.IndexOf(' ');
            try
            {
              int messageNumber = int.Parse(BufferHelper.o(text, 0, separator));
              string uidl = BufferHelper.Substring2(text, separator + 1);

              // Fire the event
              NotifyCodeText(messageNumber, uidl);
            }
            catch (Exception)
            {
              readMode = ReadModeNormal;
              SocketHelper.J(SyncRoot);
            }
            break;
          }
      }
    }

    public override void OnProgress(int stage)
    {
      if (state.Command != null)
        state.Command.WriteOptionCount(stage);
    }

    /// <summary>
    /// Pass message data to the listener.
    /// </summary>
    public void NotifyBodyData(int type, long totalBytesReceived, byte[] records, bool isNewRecord)
    {
      if (state.Command != null)
        state.Command.WriteOptionBlock(type, totalBytesReceived, base.Segments[type].S(totalBytesReceived), records, isNewRecord);
    }

    /// <summary>
    /// Pass written data to the listener.
    /// </summary>
    public override void OnDataWritten(int type, long totalBytesReceived, byte[] rows)
    {
      if (state.Command != null)
        state.Command.WriteOptionBlock(type, totalBytesReceived, base.Segments[type].S(totalBytesReceived), rows, false);
    }

    public override void OnFinished(int type)
    {
      if (state.Command != null)
        state.Command.WriteOptionNumber(type);
    }

    public override void OnErrorReported(int code, string text)
    {
      if (state.Command != null)
        state.Command.WriteOptionKey(code, text);
    }

    /// <summary>
    /// Report a message number and its size.
    /// </summary>
    public void NotifyCode(int messageNumber, int messageSize)
    {
      if (state.Command != null)
        state.Command.WriteOptionRange(messageNumber, "", messageSize);
    }

    /// <summary>
    /// Report a message number and its unique id.
    /// </summary>
    public void NotifyCodeText(int messageNumber, string uniqueId)
    {
      if (state.Command != null)
        state.Command.WriteOptionRange(messageNumber, uniqueId, 0);
    }

    /// <summary>
    ///  Log information
    /// </summary>
    public override void OnStatus(int level, string text)
    {
      if (state.Command != null)
        state.Command.WriteOptionTag(level, text);
    }

    /// <summary>
    /// Store a message header.
    /// </summary>
    public void ProcessHeader(string name, string value, string rawValue)
    {
      // A line without a name continues the previous header
      if (name.Length == 0 && (maxHeaders == -1 || headers.GetCount() < maxHeaders || (headers.GetCount() == maxHeaders && state.Level > -1)))
      {
        // If the first line is a continuation, no header has been stored yet, so this depends on
        // what GetLastItem returns on an empty list.
        TextAccumulator lastHeader = (TextAccumulator)headers.GetLastItem();
        rawValue = IfHelpPage.NormalizeValue(rawValue, 772, '\u0366');

        // Two adjacent encoded words split across folded lines are joined without a space, so the
        // decoded text is not broken apart; all other continuations use AppendToken.
        if (state.IsOptional && lastHeaderValue.EndsWith("?=", StringComparison.Ordinal) && rawValue.StartsWith("=?", StringComparison.Ordinal))
        {
          lastHeader.SetValue(lastHeader.GetValue() + value);
        }
        else
        {
          lastHeader.AppendToken(value);
        }
      }
      else if (maxHeaders == -1 || headers.GetCount() < maxHeaders)
      {
        headers.AddItem(new TextAccumulator(name, value));
        state.Level = headers.GetCount() - 1;
      }
      else if (name.Length > 0)
        state.Level = -1;

      // Stored even when the header was dropped by the cap, so the encoded-word join above always
      // compares against the line just before.
      lastHeaderValue = rawValue;

      // Trace the data
      if (state.Command != null)
        state.Command.WriteOptionPair(name, value);
    }

    protected internal static byte[] continuationBytes = BufferHelper.ToAsciiBytes("+");

    protected internal static byte[] stlsCommandBytes = BufferHelper.ToAsciiBytes("STLS\r\n");
  }
}
