/*
 * Exposes one FtpSession through a flat set of getters, setters and command methods, most of which
 * forward a single call to the session or to one of its three certificate holders: client
 * certificate, owner and cached SSL certificate. Members that write to the session or run commands
 * catch OpmlException and rethrow it as AgentWrapperException, while the simple getters call
 * straight through. The session is built with this object as both sinks, so its events return
 * through the Write methods at the end and go on to the ExecutionState listener in state.Pending.
 * Integer codes convert to and from uppercase names.
 */
#region preamble
using System;
using System.Collections.Generic;
using System.IO;
using MelmeTro;
#endregion
namespace Asn1Codec
{
  public class ConnectionWrapper : IJobSink, IBaseSink, IDisposable
  {
    #region private fields
    /// <summary>
    /// The only session this wrapper drives. It is null after Dispose. It also stays null if the
    /// FtpSession constructor throws OpmlException, because the constructor swallows that
    /// exception. In both cases later forwarding calls throw NullReferenceException.
    /// </summary>
    FtpSession session = null;
    /// <summary>
    /// Holds the current listener in Pending. The constructor and SetStatusListener write it, and
    /// each event relay method reads it once. It is created by the field initialiser, so it exists
    /// before either constructor body runs.
    /// </summary>
    MelmeTro.includes.statusSummary_rst.PageState state = new MelmeTro.includes.statusSummary_rst.PageState();
    #endregion
    #region const fields
      /// <summary>
      /// Proxy type codes. GetProxyTypeName maps 0 to 3 to NONE, TUNNEL, SOCKS4 and SOCKS5 in this
      /// order, and SetProxyTypeCode takes these same integers.
      /// </summary>
      public const int ProxyNone = 0;
      public const int ProxyTunnel = 1;
      public const int ProxySocks4 = 2;
      public const int ProxySocks5 = 3;
      /// <summary>
      /// Transfer mode codes that match the names GetTransferModeName returns: 0 DEFAULT, 1 ASCII,
      /// 2 BINARY. The constructor starts the session at 0.
      /// </summary>
      public const int DefaultTransferMode = 0;
      public const int AsciiTransferMode = 1;
      public const int BinaryTransferMode = 2;
    #endregion
    #region constructors
    /// <summary>
    /// Chains to the listener constructor with null, so the relay methods drop session events until
    /// SetStatusListener supplies a listener.
    /// </summary>
    public ConnectionWrapper() : this(null) { }

    // Constructor with event listener.
    public ConnectionWrapper(ExecutionState listener)
    {
      // The listener is stored before the session exists, so any event the session raises while
      // the setup calls below run already reaches it.
      state.Pending = listener;

      // Any OpmlException from construction or setup is swallowed and the remaining setup steps
      // are skipped. The object is still returned: session is null if FtpSession itself failed,
      // and partly configured otherwise. The caller gets no signal in either case.
      try
      {
        // Passes this object for both sink parameters. The session then calls back into the Write
        // methods of the event region, which relay to the listener.
        session = new FtpSession(this, this);

        // Starting values for the session, several of which getters below read back. The account
        // name feeds GetHostAddress, the directory entry filter flag feeds IsSecure, the logged-in
        // flag feeds IsCompressed, and the remote file name feeds GetTrailer.
        session.SetAccountName("");
        session.SetCurrentDirectory("");
        session.SetDirEntryFilterDisabled(false);
        session.SetLoggedInFlag(true);
        session.SetPassword6("");
        session.SetRemoteFileName("");
        // SetHeader makes this same ConnectToUrl call with a caller value. SetCurrentDirectoryPath
        // on the next line is the call SetBody uses.
        session.ConnectToUrl("");
        session.SetCurrentDirectoryPath("");
        // Connection mode 3 reads back as NONE through GetLoggingModeName. Timeout 60 is the value
        // SetCacheSize overwrites, and transfer type 0 reads back as DEFAULT through
        // GetTransferModeName.
        session.SetConnectionMode(3);
        session.SetTimeoutValue(60);
        session.SetTransferType(0);
        session.SetUserName("");
      } catch (OpmlException)
      { }
    }
    #endregion
    #region lifetime methods

    /// <summary>
    /// The null check makes a second Dispose a no-op. Clearing the field drops the reference, so no
    /// member can reach the disposed session; they throw NullReferenceException instead.
    /// </summary>
    public void Dispose()
    {
      if (session != null)
      {
        session.Dispose();
        session = null;
      }
    }

    // Set event listener on instance of class after its creation (not thread-safe).
    public void SetStatusListener(ExecutionState listener)
    {
      // Replaces the listener for later events. Each relay method copies state.Pending into a
      // local before testing it, so any one event is delivered to a single listener even if this
      // runs in between. A delivery already in progress is not redirected.
      state.Pending = listener;
    }

    #endregion
    #region public methods
      /// <summary>
      /// Reads the session's account name, the same value SetUserName writes. The as cast yields
      /// null instead of throwing when the session returns something other than a string.
      /// </summary>
      public String GetHostAddress()
      {
        Object result = session.GetAccountName();
        return (result as String);
      }

      /// <summary>
      /// Writes the account name that GetHostAddress reads back. The constructor initialised it to
      /// an empty string.
      /// </summary>
      public void SetUserName(String value)
      {
        try
        {
          session.SetAccountName(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Forwards the value to the session's SetRenameSource. No getter in this class reads that
      /// value back.
      /// </summary>
      public void SetPassword(String value)
      {
        try
        {
          session.SetRenameSource(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Returns the session's IsConnected result directly. SetEnabled changes the control
      /// connection state through a different session call.
      /// </summary>
      public Boolean IsEnabled()
      {
        return session.IsConnected();
      }

      public void SetEnabled(Boolean value)
      {
        try
        {
          session.SetControlConnectionState(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Size of the session's directory entry list. GetStringItem, GetObjectItem, GetLongItem,
      /// GetEnumerableItem and GetBoolItem index into the same list, so valid indexes run from 0 to
      /// this count minus one. None of them checks the index itself.
      /// </summary>
      public int GetSettingCount()
      {
        Int32 result = session.GetDirEntries().Count;
        return result;
      }

      /// <summary>
      /// Fetches the list again on each call and casts the entry to ItemRecord, so an entry of
      /// another type throws InvalidCastException. The title goes through as, which gives null for
      /// a non-string result.
      /// </summary>
      public String GetStringItem(int index)
      {
        Object result = ((ItemRecord)session.GetDirEntries()[index]).GetTitle();
        return (result as String);
      }

      /// <summary>
      /// Same lookup as GetStringItem, but returns the entry's label unchanged. Every call re-reads
      /// the list from the session, so a count taken earlier stays valid only while that list is
      /// unchanged.
      /// </summary>
      public String GetObjectItem(int index)
      {
        return ((ItemRecord)session.GetDirEntries()[index]).GetLabel();
      }

      /// <summary>
      /// Entry size as a long, taken from the same indexed list with the same cast.
      /// </summary>
      public long GetLongItem(int index)
      {
        return ((ItemRecord)session.GetDirEntries()[index]).GetSize();
      }

      public String GetEnumerableItem(int index)
      {
        return ((ItemRecord)session.GetDirEntries()[index]).GetKind();
      }

      public Boolean GetBoolItem(int index)
      {
        return ((ItemRecord)session.GetDirEntries()[index]).IsHiddenItem();
      }

      /// <summary>
      /// The result comes from the session's ExecuteQueuedCommands, called afresh on every read and
      /// never cached here.
      /// </summary>
      public Boolean HasPendingChanges()
      {
        return session.ExecuteQueuedCommands();
      }

      /// <summary>
      /// Returns GetFileSizeSafe directly, with no exception wrapping.
      /// </summary>
      public long GetCounter()
      {
        return session.GetFileSizeSafe();
      }

      /// <summary>
      /// Returns the session's GetFileTimeSafe string. The session's own user name is read by
      /// GetCertificateName.
      /// </summary>
      public String GetUserName()
      {
        return session.GetFileTimeSafe();
      }

      /// <summary>
      /// Installs null as the firewall settings, while ResetAll installs a fresh FirewallSettings.
      /// Every proxy getter and setter below reaches through GetFirewallSettings, so what they see
      /// after this depends on what the session returns once null is set.
      /// </summary>
      public void ResetDefaults()
      {
        try
        {
          session.SetFirewallSettings(null);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Passes a newly constructed FirewallSettings to the session, where ResetDefaults passes
      /// null.
      /// </summary>
      public void ResetAll()
      {
        try
        {
          session.SetFirewallSettings(new FirewallSettings());
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Reads auto-detect from whatever GetFirewallSettings returns at call time. A null settings
      /// object would throw NullReferenceException here, outside any catch.
      /// </summary>
      public Boolean GetFlag()
      {
        return session.GetFirewallSettings().GetAutoDetect();
      }

      public void SetFlag(Boolean value)
      {
        try
        {
          session.GetFirewallSettings().SetAutoDetect(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Raw integer code. The ProxyNone to ProxySocks5 constants and GetProxyTypeName describe
      /// codes 0 to 3, but this getter does not restrict the range.
      /// </summary>
      public int GetProxyTypeCode()
      {
        return session.GetFirewallSettings().GetFirewallType();
      }

      /// <summary>
      /// Maps the code to its name. An unknown code throws OpmlException inside the try, and the
      /// catch wraps it at once, so the caller sees AgentWrapperException. For a code of 7, its
      /// inner exception carries the message The Enum value '7' is invalid.
      /// </summary>
      public String GetProxyTypeName()
      {
        try
        {
          Int32 value = GetProxyTypeCode();
          switch (value)
          {
            case 0: return "NONE";
            case 1: return "TUNNEL";
            case 2: return "SOCKS4";
            case 3: return "SOCKS5";
            default:
              throw new OpmlException("The Enum value '" + value + "' is invalid.");
          }
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Stores the integer as given, with no range check here. A code outside 0 to 3 is accepted
      /// by this method, and GetProxyTypeName then reports it as invalid if the settings keep it.
      /// </summary>
      public void SetProxyTypeCode(int value)
      {
        try
        {
          session.GetFirewallSettings().SetFirewallType(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Parses a name into a proxy code. The name is normalised, the result must be a string, and
      /// it is compared with the four names in order; the first match sets its code. For example,
      /// SOCKS4 sets 2.
      /// </summary>
      public void SetProxyTypeName(String enumString)
      {
        try
        {
          // A null name becomes AgentWrapperException through the catch below, with the message
          // that the value can't be null.
          if (enumString == null)
          {
            throw new OpmlException("The Enum string value can't be null.");
          }

          // The extra integer arguments are passed as they stand. Only the type of the result is
          // checked here.
          Object enumValue = unauth_rst.NormalizeName(enumString, 806, 880);
          // A non-string normalised result is treated the same as an unknown name.
          if (enumValue is String)
          {
            // Matching runs through unauth_rst.StringsEqual rather than string equality, so it
            // follows that helper's rules. Each branch hands its code to SetProxyTypeCode, which
            // wraps its own OpmlException.
            if (unauth_rst.StringsEqual((String)enumValue, "NONE", 813, 851))
                SetProxyTypeCode(0);
            else if (unauth_rst.StringsEqual((String)enumValue, "TUNNEL", 336, 302))
                SetProxyTypeCode(1);
            else if (unauth_rst.StringsEqual((String)enumValue, "SOCKS4", 281, 359))
                SetProxyTypeCode(2);
            else if (unauth_rst.StringsEqual((String)enumValue, "SOCKS5", 405, 491))
                SetProxyTypeCode(3);
            else throw new OpmlException("The Enum string value '" + enumString + "' is invalid.");
          }
          else
          {
            throw new OpmlException("The Enum string value '" + enumString + "' is invalid.");
          }
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Host of the current firewall settings, read without exception wrapping.
      /// </summary>
      public String GetProxyHost()
      {
        return session.GetFirewallSettings().GetHost();
      }

      public void SetProxyHost(String value)
      {
        try
        {
          session.GetFirewallSettings().SetHost(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Returns the settings' GetPassword2 value, while SetProxyUser writes through SetPassword.
      /// GetProxyPassword and SetProxyPassword use GetUser and SetUser, so each wrapper pair reads
      /// and writes the session members named in its body.
      /// </summary>
      public String GetProxyUser()
      {
        return session.GetFirewallSettings().GetPassword2();
      }

      public void SetProxyUser(String value)
      {
        try
        {
          session.GetFirewallSettings().SetPassword(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Reads GetRoot from the settings object. SetProxyPort writes through SetPort.
      /// </summary>
      public int GetProxyPort()
      {
        return session.GetFirewallSettings().GetRoot();
      }

      public void SetProxyPort(int value)
      {
        try
        {
          session.GetFirewallSettings().SetPort(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public String GetProxyPassword()
      {
        return session.GetFirewallSettings().GetUser();
      }

      public void SetProxyPassword(String value)
      {
        try
        {
          session.GetFirewallSettings().SetUser(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Reports the session's IsIdle result.
      /// </summary>
      public Boolean IsProxyEnabled()
      {
        return session.IsIdle();
      }

      /// <summary>
      /// An explicit cast to FileTransferClient is needed to reach IsSecurityBypassed. A session
      /// that is not a FileTransferClient makes this throw InvalidCastException, which nothing here
      /// catches.
      /// </summary>
      public String GetValueSource()
      {
        return ((FileTransferClient)session).IsSecurityBypassed();
      }

      /// <summary>
      /// Returns GetRecordFile. SetCommandText writes through SetCurrentDirectory, which the
      /// constructor set to an empty string.
      /// </summary>
      public String GetCommandText()
      {
        return session.GetRecordFile();
      }

      public void SetCommandText(String value)
      {
        try
        {
          session.SetCurrentDirectory(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// GetLocalHost and SetLocalHost form this pair, with no starting value set by the
      /// constructor.
      /// </summary>
      public String GetDescription()
      {
        return session.GetLocalHost();
      }

      public void SetDescription(String value)
      {
        try
        {
          session.SetLocalHost(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Returns the directory entry filter flag, which the constructor initialised with false and
      /// SetSecure changes.
      /// </summary>
      public Boolean IsSecure()
      {
        return session.IsDirEntryFilterDisabled();
      }

      public void SetSecure(Boolean value)
      {
        try
        {
          session.SetDirEntryFilterDisabled(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Logged-in flag, initialised to true in the constructor and changed by SetCompressed.
      /// </summary>
      public Boolean IsCompressed()
      {
        return session.IsLoggedIn();
      }

      public void SetCompressed(Boolean value)
      {
        try
        {
          session.SetLoggedInFlag(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// GetPassword is read here, while SetSignature writes through SetPassword6, which the
      /// constructor also initialised empty.
      /// </summary>
      public String GetSignature()
      {
        return session.GetPassword();
      }

      public void SetSignature(String value)
      {
        try
        {
          session.SetPassword6(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Remote file name, set empty in the constructor and written by SetTrailer.
      /// </summary>
      public String GetTrailer()
      {
        return session.GetRemoteFileName();
      }

      public void SetTrailer(String value)
      {
        try
        {
          session.SetRemoteFileName(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Returns GetRemoteHost. SetHeader writes through ConnectToUrl, the call the constructor
      /// made with an empty string.
      /// </summary>
      public String GetHeader()
      {
        return session.GetRemoteHost();
      }

      public void SetHeader(String value)
      {
        try
        {
          session.ConnectToUrl(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// GetCurrentDirectory is read here, while SetBody writes SetCurrentDirectoryPath.
      /// SetCommandText writes the separate SetCurrentDirectory.
      /// </summary>
      public String GetBody()
      {
        return session.GetCurrentDirectory();
      }

      public void SetBody(String value)
      {
        try
        {
          session.SetCurrentDirectoryPath(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Returns the remote port, which SetTimeout writes through SetRemotePort. SetCacheSize
      /// writes the session's timeout value instead.
      /// </summary>
      public int GetTimeout()
      {
        return session.GetRemotePort();
      }

      public void SetTimeout(int value)
      {
        try
        {
          session.SetRemotePort(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

    /// <summary>
    /// The primary holder is the session's client certificate. ClearKey installs null and
    /// ClearKeyDefault installs an empty CertificateHolder. Each remaining overload builds a new
    /// holder from its arguments and sets it in place of the earlier one.
    /// </summary>
    public void ClearKey()
    {
      try
      {
        session.SetClientCertificate(null);
      }
      catch (OpmlException ex) { throw new AgentWrapperException(ex); }
    }

    public void ClearKeyDefault()
    {
      try
      {
        session.SetClientCertificate(new CertificateHolder());
      }
      catch (OpmlException ex) { throw new AgentWrapperException(ex); }
    }

    /// <summary>
    /// Flag-only form. The later overloads come in pairs, one without and one with this trailing
    /// flag.
    /// </summary>
    public void SetKeyFlag(Boolean value)
    {
      try
      {
        session.SetClientCertificate(new CertificateHolder(value));
      }
      catch (OpmlException ex) { throw new AgentWrapperException(ex); }
    }

    public void SetKeyName(String name)
    {
      try
      {
        session.SetClientCertificate(new CertificateHolder(name));
      }
      catch (OpmlException ex) { throw new AgentWrapperException(ex); }
    }

    public void SetKeyNameAndFlag(String name, Boolean flag)
    {
      try
      {
        session.SetClientCertificate(new CertificateHolder(name, flag));
      }
      catch (OpmlException ex) { throw new AgentWrapperException(ex); }
    }

    /// <summary>
    /// The array is cloned before it reaches the holder, so changes the caller makes to data
    /// afterwards do not alter the stored bytes. Null passes through as null.
    /// </summary>
    public void SetKeyData(byte[] data)
    {
      try
      {
        session.SetClientCertificate(new CertificateHolder(data != null ? (byte[])data.Clone() : null));
      }
      catch (OpmlException ex) { throw new AgentWrapperException(ex); }
    }

    public void SetKeyDataAndFlag(byte[] data, Boolean flag)
    {
      try
      {
        session.SetClientCertificate(new CertificateHolder(data != null ? (byte[])data.Clone() : null, flag));
      }
      catch (OpmlException ex) { throw new AgentWrapperException(ex); }
    }

    /// <summary>
    /// Descriptor form: store type, store, store password and subject go to CertificateHolder
    /// unchanged, with no checks in this method.
    /// </summary>
    public void SetKeyDescriptor(int storeType, String store, String storePassword, String subject)
    {
      try
      {
        session.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, subject));
      }
      catch (OpmlException ex) { throw new AgentWrapperException(ex); }
    }

    public void SetKeyDescriptorFull(int storeType, String store, String storePassword, String subject, Boolean flag)
    {
      try
      {
        session.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, subject, flag));
      }
      catch (OpmlException ex) { throw new AgentWrapperException(ex); }
    }

    /// <summary>
    /// Like SetKeyDescriptor, but the subject is bytes and is cloned when not null.
    /// </summary>
    public void SetKeyBlob(int storeType, String store, String storePassword, byte[] subject)
    {
      try
      {
        session.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, subject != null ? (byte[])subject.Clone() : null));
      }
      catch (OpmlException ex) { throw new AgentWrapperException(ex); }
    }

    public void SetKeyBlobFull(int storeType, String store, String storePassword, byte[] subject, Boolean flag)
    {
      try
      {
        session.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, subject != null ? (byte[])subject.Clone() : null, flag));
      }
      catch (OpmlException ex) { throw new AgentWrapperException(ex); }
    }

    /// <summary>
    /// Here the store is bytes and is cloned, while the subject stays a string.
    /// </summary>
    public void SetKeyFromBytes(int storeType, byte[] store, String storePassword, String subject)
    {
      try
      {
        session.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, storePassword, subject));
      }
      catch (OpmlException ex) { throw new AgentWrapperException(ex); }
    }

    public void SetKeyFromBytesFlag(int storeType, byte[] store, String storePassword, String subject, Boolean flag)
    {
      try
      {
        session.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, storePassword, subject, flag));
      }
      catch (OpmlException ex) { throw new AgentWrapperException(ex); }
    }

    /// <summary>
    /// Store and subject are both byte arrays and are cloned independently, so either may be null
    /// without affecting the other.
    /// </summary>
    public void SetKeyPair(int storeType, byte[] store, String storePassword, byte[] subject)
    {
      try
      {
        session.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, storePassword, subject != null ? (byte[])subject.Clone() : null));
      }
      catch (OpmlException ex) { throw new AgentWrapperException(ex); }
    }

    public void SetKeyPairFlag(int storeType, byte[] store, String storePassword, byte[] subject, Boolean flag)
    {
      try
      {
        session.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, storePassword, subject != null ? (byte[])subject.Clone() : null, flag));
      }
      catch (OpmlException ex) { throw new AgentWrapperException(ex); }
    }

      /// <summary>
      /// The primary members below fetch the holder through GetClientCertificate on every call, so
      /// they act on whatever holder it returns at that moment. A null holder would raise
      /// NullReferenceException, which no catch here handles.
      /// </summary>
      public String GetPrimaryText()
      {
        return session.GetClientCertificate().Wc();
      }

      public byte[] GetPrimaryBytes()
      {
        return session.GetClientCertificate().P();
      }

      /// <summary>
      /// The array is cloned before it is handed over, as in the overloads above.
      /// </summary>
      public void SetPrimaryBytes(byte[] value)
      {
        try
        {
          session.GetClientCertificate().K(value != null ? (byte[])value.Clone() : null);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Passes value, startIndex and length to BufferHelper.F unchanged and hands its result to
      /// the same holder member SetPrimaryBytes uses. No bounds are checked in this method.
      /// </summary>
      public void SetPrimaryBytesRange(byte[] value, int startIndex, int length)
      {
        try
        {
          session.GetClientCertificate().K(BufferHelper.F(value, startIndex, length));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Feeds the holder member that SetPrimaryBytes uses, with the string first passed through
      /// BufferHelper.Ux.
      /// </summary>
      public void SetPrimaryText(String value)
      {
        try
        {
          session.GetClientCertificate().K(BufferHelper.Ux(value));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public String GetPrimaryValue()
      {
        return session.GetClientCertificate().Wo();
      }

      public String GetPrimaryAlias()
      {
        return session.GetClientCertificate().WB();
      }

      public void SetPrimaryAlias(String value)
      {
        try
        {
          session.GetClientCertificate().l(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public String GetPrimaryTag()
      {
        return session.GetClientCertificate().Tg();
      }

      public String GetPrimaryName()
      {
        return session.GetClientCertificate().WP();
      }

      public String GetPrimaryLabel()
      {
        return session.GetClientCertificate().TQ();
      }

      public Boolean IsPrimaryActive()
      {
        return session.GetClientCertificate().Wz();
      }

      public String GetPrimaryTitle()
      {
        return session.GetClientCertificate().WF();
      }

      public String GetPrimaryKey()
      {
        return session.GetClientCertificate().TW();
      }

      public String GetPrimaryCode()
      {
        return session.GetClientCertificate().TB();
      }

      public void SetPrimaryCode(String value)
      {
        try
        {
          session.GetClientCertificate().J(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public int GetPrimaryCount()
      {
        return session.GetClientCertificate().Tm();
      }

      public String GetPrimaryDetail()
      {
        return session.GetClientCertificate().Ta();
      }

      public String GetPrimaryNote()
      {
        return session.GetClientCertificate().Tc();
      }

      public byte[] GetPrimaryRaw()
      {
        return session.GetClientCertificate().c();
      }

      /// <summary>
      /// Same clone-then-store pattern as SetPrimaryBytes, but through the holder's c member, whose
      /// getter form GetPrimaryRaw calls.
      /// </summary>
      public void SetPrimaryRaw(byte[] value)
      {
        try
        {
          session.GetClientCertificate().c(value != null ? (byte[])value.Clone() : null);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetPrimaryRawRange(byte[] value, int startIndex, int length)
      {
        try
        {
          session.GetClientCertificate().c(BufferHelper.F(value, startIndex, length));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetPrimaryRawText(String value)
      {
        try
        {
          session.GetClientCertificate().c(BufferHelper.Ux(value));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public String GetPrimaryHint()
      {
        return session.GetClientCertificate().o();
      }

      public void SetPrimaryHint(String value)
      {
        try
        {
          session.GetClientCertificate().F(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Raw store type index from the holder's r member. GetKeyStoreTypeName names values 0 to 17,
      /// and SetKeyStoreType writes through the member a.
      /// </summary>
      public int GetPrimaryIndex()
      {
        return session.GetClientCertificate().r();
      }

      /// <summary>
      /// Names the index with the 18 store type names; for example, 4 gives JKSFILE and 13 gives
      /// SSHPUBLIC_KEY_FILE. An index of 18 or a negative index throws OpmlException inside the try
      /// and leaves as AgentWrapperException.
      /// </summary>
      public String GetKeyStoreTypeName()
      {
        try
        {
          Int32 value = GetPrimaryIndex();
          switch (value)
          {
            case 0: return "USER";
            case 1: return "MACHINE";
            case 2: return "PFXFILE";
            case 3: return "PFXBLOB";
            case 4: return "JKSFILE";
            case 5: return "JKSBLOB";
            case 6: return "PEMKEY_FILE";
            case 7: return "PEMKEY_BLOB";
            case 8: return "PUBLIC_KEY_FILE";
            case 9: return "PUBLIC_KEY_BLOB";
            case 10: return "SSHPUBLIC_KEY_BLOB";
            case 11: return "P7BFILE";
            case 12: return "P7BBLOB";
            case 13: return "SSHPUBLIC_KEY_FILE";
            case 14: return "PPKFILE";
            case 15: return "PPKBLOB";
            case 16: return "XMLFILE";
            case 17: return "XMLBLOB";
            default:
              throw new OpmlException("The Enum value '" + value + "' is invalid.");
          }
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Passes the integer on with no range check. SetKeyStoreTypeName only ever calls it with 0
      /// to 17.
      /// </summary>
      public void SetKeyStoreType(int value)
      {
        try
        {
          session.GetClientCertificate().a(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Converts a store type name to its index. After the null check and normalisation, the name
      /// is looked up in a table built on first use. A non-string normalised result and a lookup
      /// miss both reach the throw at the end.
      /// </summary>
      public void SetKeyStoreTypeName(String enumString)
      {
        try
        {
          if (enumString == null)
          {
            throw new OpmlException("The Enum string value can't be null.");
          }

          Object enumValue = unauth_rst.NormalizeName(enumString, 500, 418);
          if (enumValue is String)
          {
            // The table is built lazily and kept in EnumCache.Yd for later calls. Two threads
            // arriving together may both build it; the contents are identical, and the later
            // assignment replaces the earlier.
            if (EnumCache.Yd == null)
            {
              // Capacity 18 matches the number of entries added. A Dictionary built without a
              // comparer compares strings ordinally and case-sensitively, so the normalised name
              // must match these spellings exactly.
              Dictionary<String, Int32> storeTypes = new Dictionary<String, Int32>(18);
              storeTypes.Add("USER", 0);
              storeTypes.Add("MACHINE", 1);
              storeTypes.Add("PFXFILE", 2);
              storeTypes.Add("PFXBLOB", 3);
              storeTypes.Add("JKSFILE", 4);
              storeTypes.Add("JKSBLOB", 5);
              storeTypes.Add("PEMKEY_FILE", 6);
              storeTypes.Add("PEMKEY_BLOB", 7);
              storeTypes.Add("PUBLIC_KEY_FILE", 8);
              storeTypes.Add("PUBLIC_KEY_BLOB", 9);
              storeTypes.Add("SSHPUBLIC_KEY_BLOB", 10);
              storeTypes.Add("P7BFILE", 11);
              storeTypes.Add("P7BBLOB", 12);
              storeTypes.Add("SSHPUBLIC_KEY_FILE", 13);
              storeTypes.Add("PPKFILE", 14);
              storeTypes.Add("PPKBLOB", 15);
              storeTypes.Add("XMLFILE", 16);
              storeTypes.Add("XMLBLOB", 17);
              EnumCache.Yd = storeTypes;
            }
            Int32 index;
            // A found key always lands in one of the 18 cases, which calls SetKeyStoreType with
            // the same number and returns. For PFXFILE the index is 2, so SetKeyStoreType(2) runs.
            if (EnumCache.Yd.TryGetValue((String)enumValue, out index))
            {
              switch (index)
              {
                case 0: SetKeyStoreType(0); return;
                case 1: SetKeyStoreType(1); return;
                case 2: SetKeyStoreType(2); return;
                case 3: SetKeyStoreType(3); return;
                case 4: SetKeyStoreType(4); return;
                case 5: SetKeyStoreType(5); return;
                case 6: SetKeyStoreType(6); return;
                case 7: SetKeyStoreType(7); return;
                case 8: SetKeyStoreType(8); return;
                case 9: SetKeyStoreType(9); return;
                case 10: SetKeyStoreType(10); return;
                case 11: SetKeyStoreType(11); return;
                case 12: SetKeyStoreType(12); return;
                case 13: SetKeyStoreType(13); return;
                case 14: SetKeyStoreType(14); return;
                case 15: SetKeyStoreType(15); return;
                case 16: SetKeyStoreType(16); return;
                case 17: SetKeyStoreType(17); return;
              }
            }
          }
          // Reached on a non-string normalised value or a name missing from the table. The catch
          // turns it into AgentWrapperException, whose message carries the text as passed in.
          throw new OpmlException("The Enum string value '" + enumString + "' is invalid.");
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public String GetPrimaryOwner()
      {
        return session.GetClientCertificate().Wx();
      }

      public void SetPrimaryOwner(String value)
      {
        try
        {
          session.GetClientCertificate().Y(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public String GetPrimaryScope()
      {
        return session.GetClientCertificate().WT();
      }

      public String GetPrimaryLocation()
      {
        return session.GetClientCertificate().TE();
      }

      public String GetPrimaryFormat()
      {
        return session.GetClientCertificate().TD();
      }

      public String GetPrimaryVersion()
      {
        return session.GetClientCertificate().To();
      }

      public String GetPrimaryStatus()
      {
        return session.GetClientCertificate().Tr();
      }

      public void SetPrimaryStatus(String value)
      {
        try
        {
          session.GetClientCertificate().o(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public int GetPrimaryPriority()
      {
        return session.GetClientCertificate().TH();
      }

      public void SetPrimaryPriority(int value)
      {
        try
        {
          session.GetClientCertificate().P(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public String GetPrimaryMode()
      {
        return session.GetClientCertificate().Tu();
      }

      /// <summary>
      /// The secondary holder is the session's Owner, and this group mirrors the primary group
      /// through SetOwner and GetOwner. Here the Default-named method installs null and
      /// ResetSecondary installs an empty holder, the reverse of ClearKey and ClearKeyDefault.
      /// </summary>
      public void ClearSecondaryDefault()
      {
        try
        {
          session.SetOwner(null);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void ResetSecondary()
      {
        try
        {
          session.SetOwner(new CertificateHolder());
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetSecondaryFlag(Boolean value)
      {
        try
        {
          session.SetOwner(new CertificateHolder(value));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetSecondaryText(String name)
      {
        try
        {
          session.SetOwner(new CertificateHolder(name));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetSecondaryTextFlag(String name, Boolean flag)
      {
        try
        {
          session.SetOwner(new CertificateHolder(name, flag));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Cloned like SetKeyData, so the stored bytes are independent of the caller's array.
      /// </summary>
      public void SetSecondaryBytes(byte[] data)
      {
        try
        {
          session.SetOwner(new CertificateHolder(data != null ? (byte[])data.Clone() : null));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetSecondaryBytesFlag(byte[] data, Boolean flag)
      {
        try
        {
          session.SetOwner(new CertificateHolder(data != null ? (byte[])data.Clone() : null, flag));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetSecondaryDescriptor(int storeType, String store, String storePassword, String subject)
      {
        try
        {
          session.SetOwner(new CertificateHolder(storeType, store, storePassword, subject));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetSecondaryDescriptorFull(int storeType, String store, String storePassword, String subject, Boolean flag)
      {
        try
        {
          session.SetOwner(new CertificateHolder(storeType, store, storePassword, subject, flag));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetSecondaryBlob(int storeType, String store, String storePassword, byte[] subject)
      {
        try
        {
          session.SetOwner(new CertificateHolder(storeType, store, storePassword, subject != null ? (byte[])subject.Clone() : null));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetSecondaryBlobFull(int storeType, String store, String storePassword, byte[] subject, Boolean flag)
      {
        try
        {
          session.SetOwner(new CertificateHolder(storeType, store, storePassword, subject != null ? (byte[])subject.Clone() : null, flag));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetSecondaryFromBytes(int storeType, byte[] store, String storePassword, String subject)
      {
        try
        {
          session.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, storePassword, subject));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetSecondaryFromBytesFlag(int storeType, byte[] store, String storePassword, String subject, Boolean flag)
      {
        try
        {
          session.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, storePassword, subject, flag));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetSecondaryPair(int storeType, byte[] store, String storePassword, byte[] subject)
      {
        try
        {
          session.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, storePassword, subject != null ? (byte[])subject.Clone() : null));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetSecondaryPairFlag(int storeType, byte[] store, String storePassword, byte[] subject, Boolean flag)
      {
        try
        {
          session.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, storePassword, subject != null ? (byte[])subject.Clone() : null, flag));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Reads through GetOwner on every call, so after ClearSecondaryDefault these getters depend
      /// on what GetOwner returns when null has been set.
      /// </summary>
      public String GetSecondaryText()
      {
        return session.GetOwner().Wc();
      }

      public byte[] GetSecondaryBytes()
      {
        return session.GetOwner().P();
      }

      /// <summary>
      /// SetSecondaryRaw stores through K, the member SetPrimaryBytes uses on the primary holder.
      /// SetSecondaryRawBytes further down uses c, so these method names do not line up with the
      /// primary group's.
      /// </summary>
      public void SetSecondaryRaw(byte[] value)
      {
        try
        {
          session.GetOwner().K(value != null ? (byte[])value.Clone() : null);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetSecondaryRawRange(byte[] value, int startIndex, int length)
      {
        try
        {
          session.GetOwner().K(BufferHelper.F(value, startIndex, length));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetSecondaryRawText(String value)
      {
        try
        {
          session.GetOwner().K(BufferHelper.Ux(value));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public String GetSecondaryValue()
      {
        return session.GetOwner().Wo();
      }

      public String GetSecondaryAlias()
      {
        return session.GetOwner().WB();
      }

      public void SetSecondaryAlias(String value)
      {
        try
        {
          session.GetOwner().l(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public String GetSecondaryTag()
      {
        return session.GetOwner().Tg();
      }

      public String GetSecondaryName()
      {
        return session.GetOwner().WP();
      }

      public String GetSecondaryLabel()
      {
        return session.GetOwner().TQ();
      }

      public Boolean IsSecondaryActive()
      {
        return session.GetOwner().Wz();
      }

      public String GetSecondaryTitle()
      {
        return session.GetOwner().WF();
      }

      public String GetSecondaryKey()
      {
        return session.GetOwner().TW();
      }

      public String GetSecondaryCode()
      {
        return session.GetOwner().TB();
      }

      public void SetSecondaryCode(String value)
      {
        try
        {
          session.GetOwner().J(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public int GetSecondaryCount()
      {
        return session.GetOwner().Tm();
      }

      public String GetSecondaryDetail()
      {
        return session.GetOwner().Ta();
      }

      public String GetSecondaryNote()
      {
        return session.GetOwner().Tc();
      }

      /// <summary>
      /// Returns c(), the member that SetSecondaryRawBytes, SetSecondaryRawRange2 and
      /// SetSecondaryRawText2 write.
      /// </summary>
      public byte[] GetSecondaryRaw()
      {
        return session.GetOwner().c();
      }

      public void SetSecondaryRawBytes(byte[] value)
      {
        try
        {
          session.GetOwner().c(value != null ? (byte[])value.Clone() : null);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetSecondaryRawRange2(byte[] value, int startIndex, int length)
      {
        try
        {
          session.GetOwner().c(BufferHelper.F(value, startIndex, length));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetSecondaryRawText2(String value)
      {
        try
        {
          session.GetOwner().c(BufferHelper.Ux(value));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public String GetSecondaryHint()
      {
        return session.GetOwner().o();
      }

      public void SetSecondaryHint(String value)
      {
        try
        {
          session.GetOwner().F(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public int GetSecondaryIndex()
      {
        return session.GetOwner().r();
      }

      /// <summary>
      /// Same 18-name mapping as GetKeyStoreTypeName, applied to the owner's index. Unknown values
      /// leave as AgentWrapperException.
      /// </summary>
      public String GetSecondaryKeyStoreTypeName()
      {
        try
        {
          Int32 value = GetSecondaryIndex();
          switch (value)
          {
            case 0: return "USER";
            case 1: return "MACHINE";
            case 2: return "PFXFILE";
            case 3: return "PFXBLOB";
            case 4: return "JKSFILE";
            case 5: return "JKSBLOB";
            case 6: return "PEMKEY_FILE";
            case 7: return "PEMKEY_BLOB";
            case 8: return "PUBLIC_KEY_FILE";
            case 9: return "PUBLIC_KEY_BLOB";
            case 10: return "SSHPUBLIC_KEY_BLOB";
            case 11: return "P7BFILE";
            case 12: return "P7BBLOB";
            case 13: return "SSHPUBLIC_KEY_FILE";
            case 14: return "PPKFILE";
            case 15: return "PPKBLOB";
            case 16: return "XMLFILE";
            case 17: return "XMLBLOB";
            default:
              throw new OpmlException("The Enum value '" + value + "' is invalid.");
          }
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetSecondaryKeyStoreType(int value)
      {
        try
        {
          session.GetOwner().a(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Same parsing as SetKeyStoreTypeName, with its own normaliser arguments and its own table
      /// in EnumCache.YA. The three store type setters do not share a table.
      /// </summary>
      public void SetSecondaryKeyStoreTypeName(String enumString)
      {
        try
        {
          if (enumString == null)
          {
            throw new OpmlException("The Enum string value can't be null.");
          }

          Object enumValue = unauth_rst.NormalizeName(enumString, 188, 234);
          if (enumValue is String)
          {
            // Built lazily and cached in EnumCache.YA. Concurrent first calls can each build one,
            // with identical contents.
            if (EnumCache.YA == null)
            {
              Dictionary<String, Int32> storeTypes = new Dictionary<String, Int32>(18);
              storeTypes.Add("USER", 0);
              storeTypes.Add("MACHINE", 1);
              storeTypes.Add("PFXFILE", 2);
              storeTypes.Add("PFXBLOB", 3);
              storeTypes.Add("JKSFILE", 4);
              storeTypes.Add("JKSBLOB", 5);
              storeTypes.Add("PEMKEY_FILE", 6);
              storeTypes.Add("PEMKEY_BLOB", 7);
              storeTypes.Add("PUBLIC_KEY_FILE", 8);
              storeTypes.Add("PUBLIC_KEY_BLOB", 9);
              storeTypes.Add("SSHPUBLIC_KEY_BLOB", 10);
              storeTypes.Add("P7BFILE", 11);
              storeTypes.Add("P7BBLOB", 12);
              storeTypes.Add("SSHPUBLIC_KEY_FILE", 13);
              storeTypes.Add("PPKFILE", 14);
              storeTypes.Add("PPKBLOB", 15);
              storeTypes.Add("XMLFILE", 16);
              storeTypes.Add("XMLBLOB", 17);
              EnumCache.YA = storeTypes;
            }
            Int32 index;
            // For XMLBLOB the lookup gives 17, so SetSecondaryKeyStoreType(17) runs and the method
            // returns.
            if (EnumCache.YA.TryGetValue((String)enumValue, out index))
            {
              switch (index)
              {
                case 0: SetSecondaryKeyStoreType(0); return;
                case 1: SetSecondaryKeyStoreType(1); return;
                case 2: SetSecondaryKeyStoreType(2); return;
                case 3: SetSecondaryKeyStoreType(3); return;
                case 4: SetSecondaryKeyStoreType(4); return;
                case 5: SetSecondaryKeyStoreType(5); return;
                case 6: SetSecondaryKeyStoreType(6); return;
                case 7: SetSecondaryKeyStoreType(7); return;
                case 8: SetSecondaryKeyStoreType(8); return;
                case 9: SetSecondaryKeyStoreType(9); return;
                case 10: SetSecondaryKeyStoreType(10); return;
                case 11: SetSecondaryKeyStoreType(11); return;
                case 12: SetSecondaryKeyStoreType(12); return;
                case 13: SetSecondaryKeyStoreType(13); return;
                case 14: SetSecondaryKeyStoreType(14); return;
                case 15: SetSecondaryKeyStoreType(15); return;
                case 16: SetSecondaryKeyStoreType(16); return;
                case 17: SetSecondaryKeyStoreType(17); return;
              }
            }
          }
          // Reached for non-string normalised values and unknown names, then wrapped by the catch
          // below.
          throw new OpmlException("The Enum string value '" + enumString + "' is invalid.");
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public String GetSecondaryOwner()
      {
        return session.GetOwner().Wx();
      }

      public void SetSecondaryOwner(String value)
      {
        try
        {
          session.GetOwner().Y(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public String GetSecondaryScope()
      {
        return session.GetOwner().WT();
      }

      public String GetSecondaryLocation()
      {
        return session.GetOwner().TE();
      }

      public String GetSecondaryFormat()
      {
        return session.GetOwner().TD();
      }

      public String GetSecondaryVersion()
      {
        return session.GetOwner().To();
      }

      public String GetSecondaryStatus()
      {
        return session.GetOwner().Tr();
      }

      public void SetSecondaryStatus(String value)
      {
        try
        {
          session.GetOwner().o(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public int GetSecondaryPriority()
      {
        return session.GetOwner().TH();
      }

      public void SetSecondaryPriority(int value)
      {
        try
        {
          session.GetOwner().P(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public String GetSecondaryMode()
      {
        return session.GetOwner().Tu();
      }

      /// <summary>
      /// The tertiary group starts with a flag that IsModeActive reads and SetModeActive writes.
      /// The holder members after it act on GetCachedSslCertificate, and this class offers no
      /// method that replaces or clears that holder.
      /// </summary>
      public Boolean IsTertiaryEnabled()
      {
        return session.IsModeActive();
      }

      public void SetTertiaryEnabled(Boolean value)
      {
        try
        {
          session.SetModeActive(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Same forwarding pattern as the primary group, against the cached SSL certificate, which is
      /// fetched again on each call.
      /// </summary>
      public String GetTertiaryText()
      {
        return session.GetCachedSslCertificate().Wc();
      }

      public byte[] GetTertiaryBytes()
      {
        return session.GetCachedSslCertificate().P();
      }

      /// <summary>
      /// Cloned before storing, so later edits to the caller's array do not reach the holder.
      /// </summary>
      public void SetTertiaryBytes(byte[] value)
      {
        try
        {
          session.GetCachedSslCertificate().K(value != null ? (byte[])value.Clone() : null);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetTertiaryBytesRange(byte[] value, int startIndex, int length)
      {
        try
        {
          session.GetCachedSslCertificate().K(BufferHelper.F(value, startIndex, length));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetTertiaryText(String value)
      {
        try
        {
          session.GetCachedSslCertificate().K(BufferHelper.Ux(value));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public String GetTertiaryValue()
      {
        return session.GetCachedSslCertificate().Wo();
      }

      public String GetTertiaryAlias()
      {
        return session.GetCachedSslCertificate().WB();
      }

      public void SetTertiaryAlias(String value)
      {
        try
        {
          session.GetCachedSslCertificate().l(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public String GetTertiaryTag()
      {
        return session.GetCachedSslCertificate().Tg();
      }

      public String GetTertiaryName()
      {
        return session.GetCachedSslCertificate().WP();
      }

      public String GetTertiaryLabel()
      {
        return session.GetCachedSslCertificate().TQ();
      }

      public Boolean IsTertiaryActive()
      {
        return session.GetCachedSslCertificate().Wz();
      }

      public String GetTertiaryTitle()
      {
        return session.GetCachedSslCertificate().WF();
      }

      public String GetTertiaryKey()
      {
        return session.GetCachedSslCertificate().TW();
      }

      public String GetTertiaryCode()
      {
        return session.GetCachedSslCertificate().TB();
      }

      public void SetTertiaryCode(String value)
      {
        try
        {
          session.GetCachedSslCertificate().J(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public int GetTertiaryCount()
      {
        return session.GetCachedSslCertificate().Tm();
      }

      public String GetTertiaryDetail()
      {
        return session.GetCachedSslCertificate().Ta();
      }

      public String GetTertiaryNote()
      {
        return session.GetCachedSslCertificate().Tc();
      }

      public byte[] GetTertiaryRaw()
      {
        return session.GetCachedSslCertificate().c();
      }

      public void SetTertiaryRawBytes(byte[] value)
      {
        try
        {
          session.GetCachedSslCertificate().c(value != null ? (byte[])value.Clone() : null);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetTertiaryRawRange(byte[] value, int startIndex, int length)
      {
        try
        {
          session.GetCachedSslCertificate().c(BufferHelper.F(value, startIndex, length));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetTertiaryRawText(String value)
      {
        try
        {
          session.GetCachedSslCertificate().c(BufferHelper.Ux(value));
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public String GetTertiaryHint()
      {
        return session.GetCachedSslCertificate().o();
      }

      public void SetTertiaryHint(String value)
      {
        try
        {
          session.GetCachedSslCertificate().F(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public int GetTertiaryIndex()
      {
        return session.GetCachedSslCertificate().r();
      }

      /// <summary>
      /// Same 18-name mapping, applied to the cached certificate's index.
      /// </summary>
      public String GetTertiaryKeyStoreTypeName()
      {
        try
        {
          Int32 value = GetTertiaryIndex();
          switch (value)
          {
            case 0: return "USER";
            case 1: return "MACHINE";
            case 2: return "PFXFILE";
            case 3: return "PFXBLOB";
            case 4: return "JKSFILE";
            case 5: return "JKSBLOB";
            case 6: return "PEMKEY_FILE";
            case 7: return "PEMKEY_BLOB";
            case 8: return "PUBLIC_KEY_FILE";
            case 9: return "PUBLIC_KEY_BLOB";
            case 10: return "SSHPUBLIC_KEY_BLOB";
            case 11: return "P7BFILE";
            case 12: return "P7BBLOB";
            case 13: return "SSHPUBLIC_KEY_FILE";
            case 14: return "PPKFILE";
            case 15: return "PPKBLOB";
            case 16: return "XMLFILE";
            case 17: return "XMLBLOB";
            default:
              throw new OpmlException("The Enum value '" + value + "' is invalid.");
          }
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetTertiaryKeyStoreType(int value)
      {
        try
        {
          session.GetCachedSslCertificate().a(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Same parsing again, with the table cached in EnumCache.Yb.
      /// </summary>
      public void SetTertiaryKeyStoreTypeName(String enumString)
      {
        try
        {
          if (enumString == null)
          {
            throw new OpmlException("The Enum string value can't be null.");
          }

          Object enumValue = unauth_rst.NormalizeName(enumString, 151, 193);
          if (enumValue is String)
          {
            if (EnumCache.Yb == null)
            {
              Dictionary<String, Int32> storeTypes = new Dictionary<String, Int32>(18);
              storeTypes.Add("USER", 0);
              storeTypes.Add("MACHINE", 1);
              storeTypes.Add("PFXFILE", 2);
              storeTypes.Add("PFXBLOB", 3);
              storeTypes.Add("JKSFILE", 4);
              storeTypes.Add("JKSBLOB", 5);
              storeTypes.Add("PEMKEY_FILE", 6);
              storeTypes.Add("PEMKEY_BLOB", 7);
              storeTypes.Add("PUBLIC_KEY_FILE", 8);
              storeTypes.Add("PUBLIC_KEY_BLOB", 9);
              storeTypes.Add("SSHPUBLIC_KEY_BLOB", 10);
              storeTypes.Add("P7BFILE", 11);
              storeTypes.Add("P7BBLOB", 12);
              storeTypes.Add("SSHPUBLIC_KEY_FILE", 13);
              storeTypes.Add("PPKFILE", 14);
              storeTypes.Add("PPKBLOB", 15);
              storeTypes.Add("XMLFILE", 16);
              storeTypes.Add("XMLBLOB", 17);
              EnumCache.Yb = storeTypes;
            }
            Int32 index;
            // For MACHINE the lookup gives 1, so SetTertiaryKeyStoreType(1) runs and the method
            // returns.
            if (EnumCache.Yb.TryGetValue((String)enumValue, out index))
            {
              switch (index)
              {
                case 0: SetTertiaryKeyStoreType(0); return;
                case 1: SetTertiaryKeyStoreType(1); return;
                case 2: SetTertiaryKeyStoreType(2); return;
                case 3: SetTertiaryKeyStoreType(3); return;
                case 4: SetTertiaryKeyStoreType(4); return;
                case 5: SetTertiaryKeyStoreType(5); return;
                case 6: SetTertiaryKeyStoreType(6); return;
                case 7: SetTertiaryKeyStoreType(7); return;
                case 8: SetTertiaryKeyStoreType(8); return;
                case 9: SetTertiaryKeyStoreType(9); return;
                case 10: SetTertiaryKeyStoreType(10); return;
                case 11: SetTertiaryKeyStoreType(11); return;
                case 12: SetTertiaryKeyStoreType(12); return;
                case 13: SetTertiaryKeyStoreType(13); return;
                case 14: SetTertiaryKeyStoreType(14); return;
                case 15: SetTertiaryKeyStoreType(15); return;
                case 16: SetTertiaryKeyStoreType(16); return;
                case 17: SetTertiaryKeyStoreType(17); return;
              }
            }
          }
          throw new OpmlException("The Enum string value '" + enumString + "' is invalid.");
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public String GetTertiaryOwner()
      {
        return session.GetCachedSslCertificate().Wx();
      }

      public void SetTertiaryOwner(String value)
      {
        try
        {
          session.GetCachedSslCertificate().Y(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public String GetTertiaryScope()
      {
        return session.GetCachedSslCertificate().WT();
      }

      public String GetTertiaryLocation()
      {
        return session.GetCachedSslCertificate().TE();
      }

      public String GetTertiaryFormat()
      {
        return session.GetCachedSslCertificate().TD();
      }

      public String GetTertiaryVersion()
      {
        return session.GetCachedSslCertificate().To();
      }

      public String GetTertiaryStatus()
      {
        return session.GetCachedSslCertificate().Tr();
      }

      public void SetTertiaryStatus(String value)
      {
        try
        {
          session.GetCachedSslCertificate().o(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public int GetTertiaryPriority()
      {
        return session.GetCachedSslCertificate().TH();
      }

      public void SetTertiaryPriority(int value)
      {
        try
        {
          session.GetCachedSslCertificate().P(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public String GetTertiaryMode()
      {
        return session.GetCachedSslCertificate().Tu();
      }

      /// <summary>
      /// Returns the session's connection mode. The constructor set 3, which GetLoggingModeName
      /// reports as NONE.
      /// </summary>
      public int GetLoggingMode()
      {
        return session.GetConnectionMode();
      }

      /// <summary>
      /// 0 AUTOMATIC, 1 IMPLICIT, 2 EXPLICIT, 3 NONE. Any other value leaves as
      /// AgentWrapperException.
      /// </summary>
      public String GetLoggingModeName()
      {
        try
        {
          Int32 value = GetLoggingMode();
          switch (value)
          {
            case 0: return "AUTOMATIC";
            case 1: return "IMPLICIT";
            case 2: return "EXPLICIT";
            case 3: return "NONE";
            default:
              throw new OpmlException("The Enum value '" + value + "' is invalid.");
          }
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Writes the connection mode with no range check here.
      /// </summary>
      public void SetLoggingMode(int value)
      {
        try
        {
          session.SetConnectionMode(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Uses the same normalise-then-compare steps as SetProxyTypeName. IMPLICIT, for instance,
      /// sets mode 1.
      /// </summary>
      public void SetLoggingModeName(String enumString)
      {
        try
        {
          if (enumString == null)
          {
            throw new OpmlException("The Enum string value can't be null.");
          }

          Object enumValue = unauth_rst.NormalizeName(enumString, 530, 580);
          if (enumValue is String)
          {
            if (unauth_rst.StringsEqual((String)enumValue, "AUTOMATIC", 645, 763))
                SetLoggingMode(0);
            else if (unauth_rst.StringsEqual((String)enumValue, "IMPLICIT", 604, 546))
                SetLoggingMode(1);
            else if (unauth_rst.StringsEqual((String)enumValue, "EXPLICIT", 974, 944))
                SetLoggingMode(2);
            else if (unauth_rst.StringsEqual((String)enumValue, "NONE", 591, 561))
                SetLoggingMode(3);
            else throw new OpmlException("The Enum string value '" + enumString + "' is invalid.");
          }
          else
          {
            throw new OpmlException("The Enum string value '" + enumString + "' is invalid.");
          }
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Returns GetStartByte as a string. SetCacheName writes it through SetStartByte.
      /// </summary>
      public String GetCacheName()
      {
        return session.GetStartByte();
      }

      public void SetCacheName(String value)
      {
        try
        {
          session.SetStartByte(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Casts the session to ScriptSession to reach IsRunningOnMono, which yields an int here. A
      /// session that is not a ScriptSession throws InvalidCastException. SetCacheSize writes the
      /// session's timeout value, not this member.
      /// </summary>
      public int GetCacheSize()
      {
        Int32 result = ((ScriptSession)session).IsRunningOnMono();
        return result;
      }

      public void SetCacheSize(int value)
      {
        try
        {
          session.SetTimeoutValue(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Transfer type, which the constructor starts at 0.
      /// </summary>
      public int GetTransferMode()
      {
        return session.GetTransferType();
      }

      /// <summary>
      /// 0 DEFAULT, 1 ASCII, 2 BINARY, matching the transfer mode constants. Any other value leaves
      /// as AgentWrapperException.
      /// </summary>
      public String GetTransferModeName()
      {
        try
        {
          Int32 value = GetTransferMode();
          switch (value)
          {
            case 0: return "DEFAULT";
            case 1: return "ASCII";
            case 2: return "BINARY";
            default:
              throw new OpmlException("The Enum value '" + value + "' is invalid.");
          }
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetTransferMode(int value)
      {
        try
        {
          session.SetTransferType(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Same parsing steps: ASCII sets 1 and BINARY sets 2.
      /// </summary>
      public void SetTransferModeName(String enumString)
      {
        try
        {
          if (enumString == null)
          {
            throw new OpmlException("The Enum string value can't be null.");
          }

          Object enumValue = unauth_rst.NormalizeName(enumString, 462, 408);
          if (enumValue is String)
          {
            if (unauth_rst.StringsEqual((String)enumValue, "DEFAULT", 561, 591))
                SetTransferMode(0);
            else if (unauth_rst.StringsEqual((String)enumValue, "ASCII", 98, 28))
                SetTransferMode(1);
            else if (unauth_rst.StringsEqual((String)enumValue, "BINARY", 419, 477))
                SetTransferMode(2);
            else throw new OpmlException("The Enum string value '" + enumString + "' is invalid.");
          }
          else
          {
            throw new OpmlException("The Enum string value '" + enumString + "' is invalid.");
          }
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// The session's own user name, which the constructor set empty.
      /// </summary>
      public String GetCertificateName()
      {
        return session.GetUserName();
      }

      public void SetCertificateName(String value)
      {
        try
        {
          session.SetUserName(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// From here on, each command method makes one session call and returns nothing. Any value
      /// that call returns is not passed on, and only OpmlException is translated.
      /// </summary>
      public void ClearCache()
      {
        try
        {
          session.ReceiveAll();
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void FlushCache()
      {
        try
        {
          session.GetTargetPath();
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// QueryProperty's result goes through as, so a non-string property value comes back as null,
      /// the same as a null value.
      /// </summary>
      public String GetCacheEntry(String key)
      {
        Object result;
        try
        {
          result = session.QueryProperty(key);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
        return (result as String);
      }

      public void SetCacheEntry(String value)
      {
        try
        {
          // Forwards the string to SendCommandAndWait and returns once that call does.
          session.SendCommandAndWait(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void ResetCache()
      {
        try
        {
          session.WaitBriefly();
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void CommitCache()
      {
        try
        {
          session.EndAllElements();
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void RollbackCache()
      {
        try
        {
          session.Interrupt();
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void CloseCache()
      {
        try
        {
          session.GetCompressionLevel();
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void OpenCache()
      {
        try
        {
          session.RequestRename();
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void RefreshCache()
      {
        try
        {
          session.RequestMkdir();
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void ReloadCache()
      {
        try
        {
          session.RequestRmdir();
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetCacheKey(String value)
      {
        try
        {
          session.GetAttributeValue(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetCacheValue(String value)
      {
        try
        {
          session.SetFileHashAlgorithm(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SetCacheTag(String value)
      {
        try
        {
          session.SendText(value);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void ClearCacheTags()
      {
        try
        {
          session.ResetState();
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// The Stream parameter is cast to StreamAdapter, so a stream of another type throws
      /// InvalidCastException, which is not caught here. Null casts to null and is passed on.
      /// </summary>
      public void LoadCacheStream(Stream newValue)
      {
        try
        {
          session.SetDownloadStream((StreamAdapter)newValue);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      /// <summary>
      /// Same cast rule for the upload stream.
      /// </summary>
      public void SaveCacheStream(Stream newValue)
      {
        try
        {
          session.SetUploadStream((StreamAdapter)newValue);
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void SuspendCache()
      {
        try
        {
          session.RequestSetTransferModeZ();
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }

      public void ResumeCache()
      {
        try
        {
          session.RequestGetFileTime();
        }
        catch (OpmlException ex) { throw new AgentWrapperException(ex); }
      }
    #endregion
    #region event methods

      /// <summary>
      /// Relay for connection status events raised by the session. The listener is copied to a
      /// local before the null test, so the test and the call use the same reference. With no
      /// listener the event is dropped. A subclass can override this virtual method to see the
      /// event first.
      /// </summary>
      public virtual void WriteJobNamed(string eventText, int eventType, string dateTime)
      {
        ExecutionState listener = state.Pending;
        if (listener != null) { listener.OnConnectionStatus(eventText, eventType, dateTime); }
      }

      /// <summary>
      /// Directory listing entries go to OnDirList with the five values in the order received.
      /// </summary>
      public virtual void WriteJobRecord(string message, string directory, bool isFile, long length, string modified)
      {
        ExecutionState listener = state.Pending;
        if (listener != null) { listener.OnDirList(message, directory, isFile, length, modified); }
      }

      /// <summary>
      /// OnEndTransfer receives the status code, and WriteJobCount below delivers the matching
      /// OnStartTransfer.
      /// </summary>
      public virtual void WriteJobNumber(int statusCode)
      {
        ExecutionState listener = state.Pending;
        if (listener != null) { listener.OnEndTransfer(statusCode); }
      }

      /// <summary>
      /// OnPITrail gets the status code and the result text unchanged.
      /// </summary>
      public virtual void WriteJobKey(int statusCode, string resultData)
      {
        ExecutionState listener = state.Pending;
        if (listener != null) { listener.OnPITrail(statusCode, resultData); }
      }

      /// <summary>
      /// Errors go to OnError. Nothing is thrown here, so an error event with no listener is lost.
      /// </summary>
      public virtual void WriteJobTag(int statusCode, String statusInfo)
      {
        ExecutionState listener = state.Pending;
        if (listener != null) { listener.OnError(statusCode, statusInfo); }
      }

      /// <summary>
      /// Server authentication. The listener receives the same accept array object the session
      /// passed, so a value it stores there is visible to the session once this returns.
      /// </summary>
      public virtual void WriteBaseBinary(byte[] data, string first, string second, string third, bool[] accept)
      {
        ExecutionState listener = state.Pending;
        if (listener != null) { listener.OnSSLServerAuthentication(data, first, second, third, accept); }
      }

      public virtual void WriteBase(string eventText)
      {
        ExecutionState listener = state.Pending;
        if (listener != null) { listener.OnSSLStatus(eventText); }
      }

      public virtual void WriteJobCount(int statusCode)
      {
        ExecutionState listener = state.Pending;
        if (listener != null) { listener.OnStartTransfer(statusCode); }
      }

      /// <summary>
      /// Transfer progress: direction, byte count, percent and the data array are passed as
      /// received, with the array shared rather than copied.
      /// </summary>
      public virtual void WriteJobBlock(int direction, long bytesTransferred, int percentDone, byte[] text)
      {
        ExecutionState listener = state.Pending;
        if (listener != null) { listener.OnTransfer(direction, bytesTransferred, percentDone, text); }
      }

    #endregion
  }
}
