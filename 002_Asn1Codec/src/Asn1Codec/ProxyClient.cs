using System;

using System.IO;
using MelmeTro;

namespace Asn1Codec {
    /// <summary>
    /// Wraps a ProxySocket. Setters and commands turn an OpmlException into an
    /// AgentWrapperException, so callers only need to catch one type from them. Plain getters have
    /// no such wrapper, and anything they throw reaches the caller unchanged. Socket events go on
    /// to an optional IEncoderSink listener.
    /// </summary>
    public class ProxyClient : IExtendedSink, IBaseSink, IDisposable {

  public const int ModeNone = 0;
  public const int ModeFirst = 1;
  public const int ModeSecond = 2;
  public const int ModeThird = 3;

  private ProxySocket socket = null;
  private IEncoderSink listener = null;

  public ProxyClient(): this(null) { }
  /// <summary>
  /// The listener is stored before the socket is built, so any callback raised while the socket is
  /// being set up already reaches it. An OpmlException raised here is caught and not rethrown, so a
  /// caller sees no error from the constructor.
  /// </summary>
  public ProxyClient(IEncoderSink subscriber) {
            
    listener = subscriber;

    try {
      // This object is handed to the socket in both sink roles; the socket's events come back
      // through the WriteExt, FlushExt and WriteBase methods below.
      socket = new ProxySocket(this, this);

      // An empty array rather than null is set as the starting payload, so ReadBytes on a new
      // client gets whatever the socket returns for an empty payload.
      socket.SetSendPayload(new byte[]{});    
      socket.SetTcpKeepAlive(false);    
      socket.SetLinger(true);    
      socket.SetLocalPort(0);    
      socket.SetRemoteHost("");    
      socket.SetRemotePort(0);    
      // Connection mode 3 is what GetProxyModeName reports as "NONE", so a new client reads back
      // as "NONE" until SetProxyMode or ParseProxyMode changes it.
      socket.SetConnectionMode(ModeThird);    
      // Starts at 60. SetProxyModeLevel writes this same socket value, so a call to it replaces
      // this default.
      socket.SetTimeoutValue(60);
    } catch (OpmlException) {
    }
  }

  /// <summary>
  /// The field is cleared after disposal, so a second Dispose does nothing. Any other member called
  /// after Dispose dereferences a null socket and throws NullReferenceException.
  /// </summary>
  public void Dispose() {
    if (socket != null) {
      socket.Dispose();
      socket = null;
    }
  }

  /// <summary>
  /// Null is allowed; every callback below checks for a listener before forwarding, so events are
  /// dropped while none is set.
  /// </summary>
  public void SetListener(IEncoderSink newListener) { listener = newListener; }

 
    public bool IsOpen() {
      // Returns the socket's read-enabled flag, which SetBlocking writes.
      return socket.IsReadEnabled();
    }
    


    public void SetBlocking(bool newAutoStart) {
      try {
        // This is the flag IsOpen reads back.
        socket.SetReadEnabled(newAutoStart);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }
    


    public int GetTimeoutValue() {
      // Returns the socket's count of available bytes, not a stored setting, so the value can
      // change between calls.
      return socket.GetAvailableBytes();
    }
    

    public bool IsReady() {
      // Reflects the socket's current connection state at the moment of the call.
      return socket.IsConnected();
    }
    


    public void SetFlagS(bool newAutoCommit) {
      try {
        // Passes the flag straight to StartConnection. Whatever the connect attempt throws as
        // OpmlException comes back wrapped.
        socket.StartConnection(newAutoCommit);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }
    


    public void WriteBytes(byte[] batch) {
      try {
        // The whole array is handed on as given.
        socket.SendBytesIfAny(batch);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }
    


    public void WriteBytesRange(byte[] batch, int index, int count) {
      try {
        // Only the index and count range is sent, after it passes through BufferHelper.F. Index
        // and count are not checked here.
        socket.SendBytesIfAny(BufferHelper.F(batch, index, count));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }
    

    public void WriteString(string batch) {
      try {
        // The string is turned into bytes with the socket's charset as the second argument,
        // so the same text can give different bytes when that socket value differs.
        socket.SendBytesIfAny(TextBytes.F(batch, socket.GetCharset()));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public byte[] ReadBytes() {
      // Returns the socket's send payload, the same value written by SetReadBuffer,
      // SetReadBufferRange and SetReadString. The constructor sets it to an empty array.
      return (byte[]) socket.GetSendPayload();
    }


    public void SetReadBuffer(byte[] batch) {
      try {
        // The array is passed without a copy here, unlike the certificate setters, which clone.
        socket.SetSendPayload(batch);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetReadBufferRange(byte[] batch, int index, int count) {
      try {
        socket.SetSendPayload(BufferHelper.F(batch, index, count));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public void SetReadString(string batch) {
      try {
        // Encoded the same way as WriteString, using the socket's charset.
        socket.SetSendPayload(TextBytes.F(batch, socket.GetCharset()));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public void ClearWriteBuffer() {
      try {        
        // Sets the firewall settings to null. The members below that call GetFirewallSettings()
        // then work on whatever the socket returns for null settings.
        socket.SetFirewallSettings(null);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void ResetWriteBuffer() {
      try {
        // Replaces the firewall settings with a new default object, dropping any host, port, type,
        // user or password set earlier.
        socket.SetFirewallSettings(new FirewallSettings());
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public bool GetFlagD() {
      // Reads from the current firewall settings object. ClearWriteBuffer and ResetWriteBuffer
      // replace that object, so values read here follow the latest one.
      return socket.GetFirewallSettings().GetAutoDetect();
    }


    public void SetFlagK(bool newAutoDetect) {
      try {
        socket.GetFirewallSettings().SetAutoDetect(newAutoDetect);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public int GetProxyTypeIndex() {
      // Values 0 to 3 match ModeNone to ModeThird, which are the values GetProxyTypeName can name.
      return socket.GetFirewallSettings().GetFirewallType();
    }

    /// <summary>
    /// Maps the socket's firewall type to a name: 0 is "NONE", 1 "TUNNEL", 2 "SOCKS4", 3 "SOCKS5".
    /// Any other value throws an OpmlException, which the catch turns into an
    /// AgentWrapperException. This table must stay in step with ParseProxyType.
    /// </summary>
    public string GetProxyTypeName() {
          int EnumValue;
          try{
            EnumValue = GetProxyTypeIndex();
            switch (EnumValue){
              case ModeNone: return "NONE";
              case ModeFirst: return "TUNNEL";
              case ModeSecond: return "SOCKS4";
              case ModeThird: return "SOCKS5";
              default: throw new OpmlException("The Enum value '" + EnumValue + "' is invalid.");
            }
          }catch (OpmlException exception) {
            throw new AgentWrapperException(exception);
          }
    }

    public void SetProxyTypeIndex(int newProxyAuthScheme) {
      try {
        // The value is passed on unchecked. A value outside 0 to 3 may be stored and only fail
        // later in GetProxyTypeName.
        socket.GetFirewallSettings().SetFirewallType(newProxyAuthScheme);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    /// <summary>
    /// The match is exact and case sensitive: "SOCKS5" maps to 3, while "socks5" or " SOCKS5"
    /// throws. A null string is rejected before the switch. An AgentWrapperException thrown by
    /// SetProxyTypeIndex is not an OpmlException, so it passes through the catch below without
    /// being wrapped a second time.
    /// </summary>
    public void ParseProxyType(string newProxyAuthScheme) {
      try {
        if (newProxyAuthScheme == null) {
          throw new OpmlException("The Enum string value can\'t be null.");
        }

        object value_pa = newProxyAuthScheme;

        switch (value_pa as string) {
          case "NONE": {   SetProxyTypeIndex(ModeNone);break;}
          case "TUNNEL": {   SetProxyTypeIndex(ModeFirst);break;}
          case "SOCKS4": {   SetProxyTypeIndex(ModeSecond);break;}
          case "SOCKS5": {   SetProxyTypeIndex(ModeThird);break;}
          default: throw new OpmlException("The Enum string value \'" + newProxyAuthScheme + "\' is invalid.");
        }
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

         

    public string GetProxyHost() {
      return socket.GetFirewallSettings().GetHost();
    }


    public void SetProxyHost(string newProxyAutoDetectURL) {
      try {
        socket.GetFirewallSettings().SetHost(newProxyAutoDetectURL);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public string GetProxyUser() {
      // Reads the settings' GetPassword2, the value written by SetProxyUser through SetPassword.
      string retString = socket.GetFirewallSettings().GetPassword2();
      return retString;
    }


    public void SetProxyUser(string newProxyAuthorization) {
      try {
        // Read back by GetProxyUser through GetPassword2.
        socket.GetFirewallSettings().SetPassword(newProxyAuthorization);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public int GetProxyPort() {
      // Read from GetRoot, the value SetProxyPort writes through SetPort.
      return socket.GetFirewallSettings().GetRoot();
    }


    public void SetProxyPort(int newProxyPort) {
      try {
        socket.GetFirewallSettings().SetPort(newProxyPort);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public string GetProxyPassword() {
      // Reads the settings' GetUser, the value SetProxyPassword writes through SetUser.
      return socket.GetFirewallSettings().GetUser();
    }


    public void SetProxyPassword(string newProxyPassword) {
      try {
        // Stored through SetUser and read back by GetProxyPassword.
        socket.GetFirewallSettings().SetUser(newProxyPassword);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    

        public bool IsAuthEnabled() {
      // Returns the socket's TCP keep-alive flag, which the constructor sets to false.
      return socket.IsTcpKeepAlive();
    }
    


    public void SetAuthEnabled(bool newFirewallAutoDetect) {
      try {
        // Writes the TCP keep-alive flag that the constructor turned off.
        socket.SetTcpKeepAlive(newFirewallAutoDetect);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }
    


    public bool IsLoggingEnabled() {
      // Returns the socket's linger flag, which the constructor sets to true.
      return socket.IsLinger();
    }
    


    public void SetLoggingEnabled(bool newFirewallEnabled) {
      try {
        // Writes the linger flag that the constructor turned on.
        socket.SetLinger(newFirewallEnabled);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }
    


    public string GetLogPath() {
      // Returns the socket's local host value, written by SetLogPath.
      string retString = socket.GetLocalHost();
      return retString;
    }


    public void SetLogPath(string newFirewallHost) {
      try {
        socket.SetLocalHost(newFirewallHost);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public int GetBufferSize() {
      // Returns the socket's local port. The constructor sets it to 0.
      return socket.GetLocalPort();
    }


    public void SetBufferSize(int newFirewallPort) {
      try {
        // Writes the local port, the value the constructor sets to 0.
        socket.SetLocalPort(newFirewallPort);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public bool IsKeepAlive() {
      // Reports whether the socket has a disconnect pending. It is a state read, with no matching
      // setter.
      return socket.IsPendingDisconnect();
    }


    public int GetRetryCount() {
      // Returns the socket's pending input limit, written by SetRetryCount.
      return socket.GetPendingInputLimit();
    }


    public void SetRetryCount(int newLogLevel) {
      try {
        socket.SetPendingInputLimit(newLogLevel);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetUserAgent() {
      // Returns the remote host, which starts as an empty string.
      string retString = socket.GetRemoteHost();
      return (string) retString;
    }


    public void SetUserAgent(string newLogModules) {
      try {
        // The remote host used by the socket, the same value the constructor sets to an empty
        // string.
        socket.SetRemoteHost(newLogModules);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public int GetMaxConnections() {
      // Returns the remote port, which starts at 0.
      return socket.GetRemotePort();
    }


    public void SetMaxConnections(int newLogMode) {
      try {
        // The remote port, which the constructor sets to 0.
        socket.SetRemotePort(newLogMode);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public bool IsCompressed() {
      // Returns the socket's single-line mode flag, written by SetCompressed.
      return socket.IsSingleLineMode();
    }


    public void SetCompressed(bool newUseIPV6) {
      try {
        socket.SetSingleLineMode(newUseIPV6);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }
    


    public void ClearCertificate() {
      try {
        // Null removes the client certificate. The GetKey members below call methods on
        // GetClientCertificate() and depend on what the socket returns in that state.
        socket.SetClientCertificate(null);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetDefaultCertificate() {
      try {
        // Installs an empty holder built with the parameterless constructor.
        socket.SetClientCertificate(new CertificateHolder());
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetCertificateFlag(bool value) {
      try {
        socket.SetClientCertificate(new CertificateHolder(value));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetCertificateName(string value) {
      try {
        socket.SetClientCertificate(new CertificateHolder(value));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetCertificateNameFlag(string store, bool value) {
      try {
        socket.SetClientCertificate(new CertificateHolder(store, value));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetCertificateData(byte[] value) {
      try {
        // The array is cloned so that later changes to the caller's array do not reach the stored
        // certificate. Null is passed on as null. The same copy rule is used in every certificate
        // setter that takes a byte array.
        socket.SetClientCertificate(new CertificateHolder(value != null ? (byte[]) ((byte[]) value).Clone() : null));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetCertificateDataFlag(byte[] value, bool flag) {
      try {
        socket.SetClientCertificate(new CertificateHolder(value != null ? (byte[]) value.Clone() : null, flag));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetCertificateFull(int certType, string store, string password, string subject) {
      try {
        socket.SetClientCertificate(new CertificateHolder(certType, store, password, subject));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetCertificateFullFlag(int certType, string store, string password, string subject, bool flag) {
      try {
        socket.SetClientCertificate(new CertificateHolder(certType, store, password, subject, flag));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetCertificateBlob(int certType, string store, string password, byte[] subject) {
      try {
        // Only the byte array is copied; the strings are passed on as given, since strings cannot
        // be changed in place.
        socket.SetClientCertificate(new CertificateHolder(certType, store, password, subject != null ? (byte[]) ((byte[]) subject).Clone() : null));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetCertificateBlobFlag(int certType, string store, string password, byte[] subject, bool flag) {
      try {
        socket.SetClientCertificate(new CertificateHolder(certType, store, password, subject != null ? (byte[]) subject.Clone() : null, flag));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetCertificateKeyData(int certType, byte[] store, string password, string subject) {
      try {
        socket.SetClientCertificate(new CertificateHolder(certType, store != null ? (byte[]) store.Clone() : null, password, subject));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetCertificateKeyDataFlag(int certType, byte[] store, string password, string subject, bool flag) {
      try {
        socket.SetClientCertificate(new CertificateHolder(certType, store != null ? (byte[]) store.Clone() : null, password, subject, flag));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetCertificatePair(int certType, byte[] store, string password, byte[] subject) {
      try {
        // Both arrays are cloned separately, each with its own null check, so either one may be
        // null.
        socket.SetClientCertificate(new CertificateHolder(certType, store != null ? (byte[]) ((byte[]) store).Clone() : null, password, subject != null ? (byte[]) ((byte[]) subject).Clone() : null));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetCertificatePairFlag(int certType, byte[] store, string password, byte[] subject, bool flag) {
      try {
        socket.SetClientCertificate(new CertificateHolder(certType, store != null ? (byte[]) store.Clone() : null, password, subject != null ? (byte[]) subject.Clone() : null, flag));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    

    public string GetKeyName() {
      // Every GetKey member reads from the holder currently set on the socket. After any
      // SetCertificate call they describe the new holder, not the old one.
      string retString = socket.GetClientCertificate().Wc();
      return retString;
    }

    public byte[] GetKeyData() {
      return socket.GetClientCertificate().P();
    }


    public void SetKeyData(byte[] newOtherHeaders) {
      try {
        // Cloned before storing so the caller keeps ownership of its own array.
        socket.GetClientCertificate().K(newOtherHeaders != null ? (byte[]) ((byte[]) newOtherHeaders).Clone() : null);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetKeyDataRange(byte[] buffer, int index, int count) {
      try {
        // Only the given range is stored, after BufferHelper.F. No clone is made here; the array
        // BufferHelper.F returns is stored.
        socket.GetClientCertificate().K(BufferHelper.F(buffer, index, count));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public void SetKeyText(string otherHeaders) {
      try {
        // The text goes through BufferHelper.Ux before being stored as bytes through the same K
        // setter.
        socket.GetClientCertificate().K(BufferHelper.Ux(otherHeaders));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyFormat() {
      return socket.GetClientCertificate().Wo();
    }

    public string GetKeyAlgorithm() {
      return socket.GetClientCertificate().WB();
    }

        public void SetKeyPassword(string newAccept) {
      try {
        socket.GetClientCertificate().l(newAccept);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyComment() {
      return socket.GetClientCertificate().Tg();
    }

    public string GetKeyFingerprint()
    {
        return socket.GetClientCertificate().WP();
    }
    public string GetKeyType() {
      return socket.GetClientCertificate().TQ();
    }

        public bool IsKeyLoaded() {
      // A state read on the current client certificate holder. It has no matching setter in this
      // class.
      return socket.GetClientCertificate().Wz();
    }

    public string GetKeyIssuer()
    {
        return socket.GetClientCertificate().WF();
    }
    public string GetKeySubject() {
      return socket.GetClientCertificate().TW();
    }

    public string GetKeyEncoding()
    {
        return socket.GetClientCertificate().TB();
    }


    public void SetKeyLabel(string newContentType) {
      try {
        socket.GetClientCertificate().J(newContentType);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public int GetKeyLength() {
      return socket.GetClientCertificate().Tm();
    }

    public string GetKeyUsage() {
      return socket.GetClientCertificate().Ta();
    }

    public string GetKeyPath() {
      return socket.GetClientCertificate().Tc();
    }

    public byte[] GetKeyHash() {
      return socket.GetClientCertificate().c();
    }


    public void SetKeyHash(byte[] newCustomHeaders) {
      try {
        // Cloned on the way in, like SetKeyData. GetKeyHash returns whatever c() gives back, with
        // no copy made here.
        socket.GetClientCertificate().c(newCustomHeaders != null ? (byte[]) ((byte[]) newCustomHeaders).Clone() : null);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetKeyHashRange(byte[] buffer, int index, int count) {
      try {
        socket.GetClientCertificate().c(BufferHelper.F(buffer, index, count));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public void SetKeyHashText(string customHeaders) {
      try {
        socket.GetClientCertificate().c(BufferHelper.Ux(customHeaders));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyId() {
      return socket.GetClientCertificate().o();
    }


    public void SetKeyId(string newCookies) {
      try {
        socket.GetClientCertificate().F(newCookies);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public int GetKeyStoreType() {
      return socket.GetClientCertificate().r();
    }

    /// <summary>
    /// Eighteen names for store types 0 to 17, for example 2 gives "PFXFILE" and 17 "XMLBLOB". Any
    /// value outside 0 to 17 throws. The same table appears in ParseKeyStoreType,
    /// GetKeyStoreRawTypeName and GetKeyStoreRawKeyRawTypeName, and all of them must be changed
    /// together.
    /// </summary>
    public string GetKeyStoreTypeName() {
          int EnumValue;
          try{
            EnumValue = GetKeyStoreType();
            switch (EnumValue){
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
              default: throw new OpmlException("The Enum value '" + EnumValue + "' is invalid.");
            }
          }catch (OpmlException exception) {
            throw new AgentWrapperException(exception);
          }
    }

    public void SetKeyStoreType(int newSSLClientCertType) {
      try {
        // Any int is passed on. Only 0 to 17 can be named again by GetKeyStoreTypeName.
        socket.GetClientCertificate().a(newSSLClientCertType);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    /// <summary>
    /// Inverse of GetKeyStoreTypeName: each name sets the index it is read back as, so a set
    /// followed by a get returns the same string. Null and unknown names become an
    /// AgentWrapperException.
    /// </summary>
    public void ParseKeyStoreType(string newSSLClientCertType) {
      try {
        if (newSSLClientCertType == null) {
          throw new OpmlException("The Enum string value can\'t be null.");
        }

        object value_pa = newSSLClientCertType;

        switch (value_pa as string) {
          case "USER": {   SetKeyStoreType(0);break;}
          case "MACHINE": {   SetKeyStoreType(1);break;}
          case "PFXFILE": {   SetKeyStoreType(2);break;}
          case "PFXBLOB": {   SetKeyStoreType(3);break;}
          case "JKSFILE": {   SetKeyStoreType(4);break;}
          case "JKSBLOB": {   SetKeyStoreType(5);break;}
          case "PEMKEY_FILE": {   SetKeyStoreType(6);break;}
          case "PEMKEY_BLOB": {   SetKeyStoreType(7);break;}
          case "PUBLIC_KEY_FILE": {   SetKeyStoreType(8);break;}
          case "PUBLIC_KEY_BLOB": {   SetKeyStoreType(9);break;}
          case "SSHPUBLIC_KEY_BLOB": {   SetKeyStoreType(10);break;}
          case "P7BFILE": {   SetKeyStoreType(11);break;}
          case "P7BBLOB": {   SetKeyStoreType(12);break;}
          case "SSHPUBLIC_KEY_FILE": {   SetKeyStoreType(13);break;}
          case "PPKFILE": {   SetKeyStoreType(14);break;}
          case "PPKBLOB": {   SetKeyStoreType(15);break;}
          case "XMLFILE": {   SetKeyStoreType(16);break;}
          case "XMLBLOB": {   SetKeyStoreType(17);break;}
          default: throw new OpmlException("The Enum string value \'" + newSSLClientCertType + "\' is invalid.");
        }
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyStoreAlias() {
      return socket.GetClientCertificate().Wx();
    }


    public void SetKeyStoreAlias(string newSSLClientCertPassword) {
      try {
        socket.GetClientCertificate().Y(newSSLClientCertPassword);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyStoreLocation() {
      return socket.GetClientCertificate().WT();
    }

    public string GetKeyStoreSource() {
      return socket.GetClientCertificate().TE();
    }

    public string GetKeyStoreFormat() {
      return socket.GetClientCertificate().TD();
    }

    public string GetKeyStoreOwner() {
      return socket.GetClientCertificate().To();
    }

    public string GetKeyStoreIssuer() {
      return socket.GetClientCertificate().Tr();
    }


    public void SetKeyStorePath(string newSSLClientCertSubject) {
      try {
        socket.GetClientCertificate().o(newSSLClientCertSubject);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public int GetKeyStoreIndex() {
      return socket.GetClientCertificate().TH();
    }


    public void SetKeyStoreIndex(int newSSLClientCertStore) {
      try {
        socket.GetClientCertificate().P(newSSLClientCertStore);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyStoreName() {
      return socket.GetClientCertificate().Tu();
    }




 
    public void ClearKeyStore() {
      try {        
        // The "KeyStore" members work on the socket's owner holder, a holder separate from the
        // client certificate. Null clears it, and the getters below then depend on what GetOwner()
        // returns.
        socket.SetOwner(null);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetDefaultKeyStore() {
      try {
        socket.SetOwner(new CertificateHolder());
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetKeyStoreFlag(bool value) {
      try {
        socket.SetOwner(new CertificateHolder(value));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetKeyStoreNameOnly(string value) {
      try {
        socket.SetOwner(new CertificateHolder(value));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetKeyStoreNameFlag(string store, bool value) {
      try {
        socket.SetOwner(new CertificateHolder(store, value));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetKeyStoreData(byte[] value) {
      try {
        // Same copy rule as SetCertificateData: the caller's array is cloned and null stays null.
        socket.SetOwner(new CertificateHolder(value != null ? (byte[]) ((byte[]) value).Clone() : null));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetKeyStoreDataFlag(byte[] value, bool flag) {
      try {
        socket.SetOwner(new CertificateHolder(value != null ? (byte[]) value.Clone() : null, flag));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetKeyStoreFull(int certType, string store, string password, string subject) {
      try {
        socket.SetOwner(new CertificateHolder(certType, store, password, subject));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetKeyStoreFullFlag(int certType, string store, string password, string subject, bool flag) {
      try {
        socket.SetOwner(new CertificateHolder(certType, store, password, subject, flag));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetKeyStoreBlob(int certType, string store, string password, byte[] subject) {
      try {
        socket.SetOwner(new CertificateHolder(certType, store, password, subject != null ? (byte[]) subject.Clone() : null));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetKeyStoreBlobFlag(int certType, string store, string password, byte[] subject, bool flag) {
      try {
        socket.SetOwner(new CertificateHolder(certType, store, password, subject != null ? (byte[]) subject.Clone() : null, flag));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetKeyStoreKeyData(int certType, byte[] store, string password, string subject) {
      try {
        socket.SetOwner(new CertificateHolder(certType, store != null ? (byte[]) store.Clone() : null, password, subject));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetKeyStoreKeyDataFlag(int certType, byte[] store, string password, string subject, bool flag) {
      try {
        socket.SetOwner(new CertificateHolder(certType, store != null ? (byte[]) store.Clone() : null, password, subject, flag));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetKeyStorePair(int certType, byte[] store, string password, byte[] subject) {
      try {
        // Both arrays are cloned independently; either may be null.
        socket.SetOwner(new CertificateHolder(certType, store != null ? (byte[]) ((byte[]) store).Clone() : null, password, subject != null ? (byte[]) ((byte[]) subject).Clone() : null));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetKeyStorePairFlag(int certType, byte[] store, string password, byte[] subject, bool flag) {
      try {
        socket.SetOwner(new CertificateHolder(certType, store != null ? (byte[]) store.Clone() : null, password, subject != null ? (byte[]) subject.Clone() : null, flag));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyStoreAliasText() {
      // Reads from the owner holder set by the SetKeyStore methods above, using the same methods
      // as the client-certificate getters.
      string retString = socket.GetOwner().Wc();
      return (retString as string);
    }

        public byte[] GetKeyStoreBytes() {
      return socket.GetOwner().P();
    }


    public void SetKeyStoreBytes(byte[] newOtherHeaders) {
      try {
        // Cloned so that later changes by the caller do not alter the stored owner data.
        socket.GetOwner().K(newOtherHeaders != null ? (byte[]) ((byte[]) newOtherHeaders).Clone() : null);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetKeyStoreBytesRange(byte[] buffer, int index, int count) {
      try {
        socket.GetOwner().K(BufferHelper.F(buffer, index, count));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public void SetKeyStoreText(string otherHeaders) {
      try {
        socket.GetOwner().K(BufferHelper.Ux(otherHeaders));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyStoreHandle() {
      return socket.GetOwner().Wo();
    }

    public string GetKeyStoreSecret() {
      return socket.GetOwner().WB();
    }

        public void SetKeyStoreSecret(string newAccept) {
      try {
        socket.GetOwner().l(newAccept);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyStoreDescription() {
      return socket.GetOwner().Tg();
    }

    public string GetKeyStoreVersion() {
                return socket.GetOwner().WP();
        }
    public string GetKeyStoreProvider() {
      return socket.GetOwner().TQ();
    }

        public bool IsKeyStoreValid() {
      return socket.GetOwner().Wz();
    }

    public string GetKeyStoreCulture()
    {
        return socket.GetOwner().WF();
    }
    public string GetKeyStoreRegion() {
      return socket.GetOwner().TW();
    }

    public string GetKeyStoreScope() {
      return socket.GetOwner().TB();
    }


    public void SetKeyStoreScope(string newContentType) {
      try {
        socket.GetOwner().J(newContentType);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public int GetKeyStoreCount() {
      return socket.GetOwner().Tm();
    }

    public string GetKeyStoreLabel() {
      return socket.GetOwner().Ta();
    }

    public string GetKeyStoreTag() {
      return socket.GetOwner().Tc();
    }

    public byte[] GetKeyStoreRaw() {
      return socket.GetOwner().c();
    }


    public void SetKeyStoreRaw(byte[] newCustomHeaders) {
      try {
        socket.GetOwner().c(newCustomHeaders != null ? (byte[]) newCustomHeaders.Clone() : null);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetKeyStoreRawRange(byte[] buffer, int index, int count) {
      try {
        socket.GetOwner().c(BufferHelper.F(buffer, index, count));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public void SetKeyStoreRawText(string customHeaders) {
      try {
        socket.GetOwner().c(BufferHelper.Ux(customHeaders));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyStoreRawId() {
      return socket.GetOwner().o();
    }


    public void SetKeyStoreRawId(string newCookies) {
      try {
        socket.GetOwner().F(newCookies);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public int GetKeyStoreRawType() {
      return socket.GetOwner().r();
    }

    /// <summary>
    /// Same table as GetKeyStoreTypeName, here read from the owner holder instead of the client
    /// certificate.
    /// </summary>
    public string GetKeyStoreRawTypeName() {
          int EnumValue;
          try{
            EnumValue = GetKeyStoreRawType();
            switch (EnumValue){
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
              default: throw new OpmlException("The Enum value '" + EnumValue + "' is invalid.");
            }
          }catch (OpmlException exception) {
            throw new AgentWrapperException(exception);
          }
    }

    public void SetKeyStoreRawType(int newSSLClientCertType) {
      try {
        socket.GetOwner().a(newSSLClientCertType);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    /// <summary>
    /// Same name table as ParseKeyStoreType, applied to the owner holder.
    /// </summary>
    public void ParseKeyStoreRawType(string newSSLClientCertType) {
      try {
        if (newSSLClientCertType == null) {
          throw new OpmlException("The Enum string value can\'t be null.");
        }

        object value_pa = newSSLClientCertType;

        switch (value_pa as string) {
          case "USER": {   SetKeyStoreRawType(0);break;}
          case "MACHINE": {   SetKeyStoreRawType(1);break;}
          case "PFXFILE": {   SetKeyStoreRawType(2);break;}
          case "PFXBLOB": {   SetKeyStoreRawType(3);break;}
          case "JKSFILE": {   SetKeyStoreRawType(4);break;}
          case "JKSBLOB": {   SetKeyStoreRawType(5);break;}
          case "PEMKEY_FILE": {   SetKeyStoreRawType(6);break;}
          case "PEMKEY_BLOB": {   SetKeyStoreRawType(7);break;}
          case "PUBLIC_KEY_FILE": {   SetKeyStoreRawType(8);break;}
          case "PUBLIC_KEY_BLOB": {   SetKeyStoreRawType(9);break;}
          case "SSHPUBLIC_KEY_BLOB": {   SetKeyStoreRawType(10);break;}
          case "P7BFILE": {   SetKeyStoreRawType(11);break;}
          case "P7BBLOB": {   SetKeyStoreRawType(12);break;}
          case "SSHPUBLIC_KEY_FILE": {   SetKeyStoreRawType(13);break;}
          case "PPKFILE": {   SetKeyStoreRawType(14);break;}
          case "PPKBLOB": {   SetKeyStoreRawType(15);break;}
          case "XMLFILE": {   SetKeyStoreRawType(16);break;}
          case "XMLBLOB": {   SetKeyStoreRawType(17);break;}
          default: throw new OpmlException("The Enum string value \'" + newSSLClientCertType + "\' is invalid.");
        }
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyStoreRawAlias()
    {
        return socket.GetOwner().Wx();
    }
    public void SetKeyStoreRawAlias(string newSSLClientCertPassword) {
      try {
        socket.GetOwner().Y(newSSLClientCertPassword);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyStoreRawLocation()
    {
        return socket.GetOwner().WT();
    }
    public string GetKeyStoreRawSource() {
      return socket.GetOwner().TE();
    }

    public string GetKeyStoreRawFormat()
    {
        return socket.GetOwner().TD();
    }
    public string GetKeyStoreRawOwner() {
      return socket.GetOwner().To();
    }

    public string GetKeyStoreRawIssuer()
    {
        return socket.GetOwner().Tr();
    }
    public void SetKeyStoreRawPath(string newSSLClientCertSubject) {
      try {
        socket.GetOwner().o(newSSLClientCertSubject);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public int GetKeyStoreRawIndex() {
      return socket.GetOwner().TH();
    }


    public void SetKeyStoreRawIndex(int newSSLClientCertStore) {
      try {
        socket.GetOwner().P(newSSLClientCertStore);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyStoreRawName() {
      return socket.GetOwner().Tu();
    }


    public bool IsKeyStoreRawLoaded() {
      // Returns the socket's mode-active flag, written by SetKeyStoreRawLoaded.
      return socket.IsModeActive();
    }


    public void SetKeyStoreRawLoaded(bool newEnableSSL) {
      try {
        socket.SetModeActive(newEnableSSL);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyStoreRawKey() {
      // The "KeyStoreRawKey" members work on the socket's cached SSL certificate holder. This
      // class never replaces that holder; they only read or change its fields.
      string retString = socket.GetCachedSslCertificate().Wc();
      return retString;
    }

        public byte[] GetKeyStoreRawKeyBytes() {
      return socket.GetCachedSslCertificate().P();
    }


    public void SetKeyStoreRawKeyBytes(byte[] newOtherHeaders) {
      try {
        // Cloned before storing, as for the other holders.
        socket.GetCachedSslCertificate().K(newOtherHeaders != null ? (byte[]) ((byte[]) newOtherHeaders).Clone() : null);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetKeyStoreRawKeyBytesRange(byte[] buffer, int index, int count) {
      try {
        socket.GetCachedSslCertificate().K(BufferHelper.F(buffer, index, count));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public void SetKeyStoreRawKeyText(string otherHeaders) {
      try {
        socket.GetCachedSslCertificate().K(BufferHelper.Ux(otherHeaders));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyStoreRawKeyId()
    {
        return socket.GetCachedSslCertificate().Wo();
    }
    public string GetKeyStoreRawKeySecret() {
      return socket.GetCachedSslCertificate().WB();
    }

        public void SetKeyStoreRawKeySecret(string newAccept) {
      try {
        socket.GetCachedSslCertificate().l(newAccept);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyStoreRawKeyName() {
      return socket.GetCachedSslCertificate().Tg();
    }

    public string GetKeyStoreRawKeyDescription() {
                return socket.GetCachedSslCertificate().WP();
        }
    public string GetKeyStoreRawKeyVersion() {
      return socket.GetCachedSslCertificate().TQ();
    }

        public bool IsKeyStoreRawKeyValid() {
      return socket.GetCachedSslCertificate().Wz();
    }

    public string GetKeyStoreRawKeyCulture()
    {
        return socket.GetCachedSslCertificate().WF();
    }
    public string GetKeyStoreRawKeyRegion() {
      return socket.GetCachedSslCertificate().TW();
    }

    public string GetKeyStoreRawKeyScope() {
      return socket.GetCachedSslCertificate().TB();
    }


    public void SetKeyStoreRawKeyScope(string newContentType) {
      try {
        socket.GetCachedSslCertificate().J(newContentType);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public int GetKeyStoreRawKeyCount() {
      return socket.GetCachedSslCertificate().Tm();
    }

    public string GetKeyStoreRawKeyLabel() {
      return socket.GetCachedSslCertificate().Ta();
    }

    public string GetKeyStoreRawKeyTag() {
      return socket.GetCachedSslCertificate().Tc();
    }

    public byte[] GetKeyStoreRawKeyRaw() {
      return socket.GetCachedSslCertificate().c();
    }


    public void SetKeyStoreRawKeyRaw(byte[] newCustomHeaders) {
      try {
        socket.GetCachedSslCertificate().c(newCustomHeaders != null ? (byte[]) newCustomHeaders.Clone() : null);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    public void SetKeyStoreRawKeyRawRange(byte[] buffer, int index, int count) {
      try {
        socket.GetCachedSslCertificate().c(BufferHelper.F(buffer, index, count));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public void SetKeyStoreRawKeyRawText(string customHeaders) {
      try {
        socket.GetCachedSslCertificate().c(BufferHelper.Ux(customHeaders));
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyStoreRawKeyRawId() {
      return socket.GetCachedSslCertificate().o();
    }


    public void SetKeyStoreRawKeyRawId(string newCookies) {
      try {
        socket.GetCachedSslCertificate().F(newCookies);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public int GetKeyStoreRawKeyRawType() {
      return socket.GetCachedSslCertificate().r();
    }

    /// <summary>
    /// Same table again, read from the cached SSL certificate.
    /// </summary>
    public string GetKeyStoreRawKeyRawTypeName() {
          int EnumValue;
          try{
            EnumValue = GetKeyStoreRawKeyRawType();
            switch (EnumValue){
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
              default: throw new OpmlException("The Enum value '" + EnumValue + "' is invalid.");
            }
          }catch (OpmlException exception) {
            throw new AgentWrapperException(exception);
          }
    }

    public void SetKeyStoreRawKeyRawType(int newSSLClientCertType) {
      try {
        socket.GetCachedSslCertificate().a(newSSLClientCertType);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    /// <summary>
    /// Same name table as ParseKeyStoreType, applied to the cached SSL certificate.
    /// </summary>
    public void ParseKeyStoreRawKeyRawType(string newSSLClientCertType) {
      try {
        if (newSSLClientCertType == null) {
          throw new OpmlException("The Enum string value can\'t be null.");
        }

        object value_pa = newSSLClientCertType;

        switch (value_pa as string) {
          case "USER": {   SetKeyStoreRawKeyRawType(0);break;}
          case "MACHINE": {   SetKeyStoreRawKeyRawType(1);break;}
          case "PFXFILE": {   SetKeyStoreRawKeyRawType(2);break;}
          case "PFXBLOB": {   SetKeyStoreRawKeyRawType(3);break;}
          case "JKSFILE": {   SetKeyStoreRawKeyRawType(4);break;}
          case "JKSBLOB": {   SetKeyStoreRawKeyRawType(5);break;}
          case "PEMKEY_FILE": {   SetKeyStoreRawKeyRawType(6);break;}
          case "PEMKEY_BLOB": {   SetKeyStoreRawKeyRawType(7);break;}
          case "PUBLIC_KEY_FILE": {   SetKeyStoreRawKeyRawType(8);break;}
          case "PUBLIC_KEY_BLOB": {   SetKeyStoreRawKeyRawType(9);break;}
          case "SSHPUBLIC_KEY_BLOB": {   SetKeyStoreRawKeyRawType(10);break;}
          case "P7BFILE": {   SetKeyStoreRawKeyRawType(11);break;}
          case "P7BBLOB": {   SetKeyStoreRawKeyRawType(12);break;}
          case "SSHPUBLIC_KEY_FILE": {   SetKeyStoreRawKeyRawType(13);break;}
          case "PPKFILE": {   SetKeyStoreRawKeyRawType(14);break;}
          case "PPKBLOB": {   SetKeyStoreRawKeyRawType(15);break;}
          case "XMLFILE": {   SetKeyStoreRawKeyRawType(16);break;}
          case "XMLBLOB": {   SetKeyStoreRawKeyRawType(17);break;}
          default: throw new OpmlException("The Enum string value \'" + newSSLClientCertType + "\' is invalid.");
        }
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyStoreRawKeyRawAlias()
    {
        return socket.GetCachedSslCertificate().Wx();
    }
    public void SetKeyStoreRawKeyRawAlias(string newSSLClientCertPassword) {
      try {
        socket.GetCachedSslCertificate().Y(newSSLClientCertPassword);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyStoreRawKeyRawLocation() {
      return socket.GetCachedSslCertificate().WT();
    }

    public string GetKeyStoreRawKeyRawSource() {
      return socket.GetCachedSslCertificate().TE();
    }

    public string GetKeyStoreRawKeyRawFormat() {
      return socket.GetCachedSslCertificate().TD();
    }

    public string GetKeyStoreRawKeyRawOwner() {
      return socket.GetCachedSslCertificate().To();
    }

    public string GetKeyStoreRawKeyRawIssuer() {
      return socket.GetCachedSslCertificate().Tr();
    }


    public void SetKeyStoreRawKeyRawPath(string newSSLClientCertSubject) {
      try {
        socket.GetCachedSslCertificate().o(newSSLClientCertSubject);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public int GetKeyStoreRawKeyRawIndex() {
      return socket.GetCachedSslCertificate().TH();
    }


    public void SetKeyStoreRawKeyRawIndex(int newSSLClientCertStore) {
      try {
        socket.GetCachedSslCertificate().P(newSSLClientCertStore);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetKeyStoreRawKeyRawName() {
      return socket.GetCachedSslCertificate().Tu();
    }


        public int GetProxyMode() {
      return socket.GetConnectionMode();
    }
    

    /// <summary>
    /// Maps the connection mode to a name: 0 "AUTOMATIC", 1 "IMPLICIT", 2 "EXPLICIT", 3 "NONE". The
    /// constructor sets 3, so the starting value reads as "NONE". Keep this in step with
    /// ParseProxyMode.
    /// </summary>
    public string GetProxyModeName() {
          int EnumValue;
          try{
            EnumValue = GetProxyMode();
            switch (EnumValue){
              case 0: return "AUTOMATIC";
              case 1: return "IMPLICIT";
              case 2: return "EXPLICIT";
              case 3: return "NONE";
              default: throw new OpmlException("The Enum value '" + EnumValue + "' is invalid.");
            }
          }catch (OpmlException exception) {
            throw new AgentWrapperException(exception);
          }
    }

    public void SetProxyMode(int newTLSMode) {
      try {
        socket.SetConnectionMode(newTLSMode);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    /// <summary>
    /// Exact, case-sensitive match against the four names read back by GetProxyModeName; null and
    /// unknown strings end as an AgentWrapperException.
    /// </summary>
    public void ParseProxyMode(string newTLSMode) {
      try {
        if (newTLSMode == null) {
          throw new OpmlException("The Enum string value can\'t be null.");
        }

        object value_pa = newTLSMode;

        switch (value_pa as string) {
          case "AUTOMATIC": {   SetProxyMode(0);break;}
          case "IMPLICIT": {   SetProxyMode(1);break;}
          case "EXPLICIT": {   SetProxyMode(2);break;}
          case "NONE": {   SetProxyMode(3);break;}
          default: throw new OpmlException("The Enum string value \'" + newTLSMode + "\' is invalid.");
        }
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

        public int GetProxyModeLevel() {
      // The socket value is cast to int and returned. SetProxyModeLevel writes a different socket
      // value, so a set followed by this get need not return the same number.
      int retInt = (int) ((ScriptSession) socket).IsRunningOnMono();
      return retInt;
    }


    public void SetProxyModeLevel(int newTLSPort) {
      try {
        // Writes the same timeout value the constructor sets to 60.
        socket.SetTimeoutValue(newTLSPort);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    

    public string GetProxyValue(string name) {
      try {
        // Returns the socket's value for a named property; an OpmlException, for example for an
        // unknown name, comes back wrapped.
        string retString = socket.QueryProperty(name);
        return retString;
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public void SetProxyValue(string name, int index) {
      try {                          
        // Passes the name and the int straight to ConnectTo.
        socket.ConnectTo(name, index);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public void ResetProxy() {
      try {                          
        // Begins a disconnect on the socket; IsKeepAlive reports the pending state while it is
        // under way.
        socket.BeginDisconnect();
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public void ConnectProxy() {
      try {                          
        socket.WaitBriefly();
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public string GetProxyText() {
      try {                          
        return socket.ReadResponse();
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public void ReceiveProxy() {
      try {                          
        socket.Interrupt();
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public void SendProxy() {
      try {                          
        socket.ResetState();
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public void WriteProxyBytes(byte[] authorization) {
      try {                          
        // Unlike WriteBytes, this uses SendBytes rather than SendBytesIfAny.
        socket.SendBytes(authorization);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public void WriteProxyText(string authScheme) {
      try {                          
        // The string goes to SendFile, so it is taken as the argument of a file send.
        socket.SendFile(authScheme);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public void WriteProxyLine(string password) {
      try {                          
        // Passes the string to SendLine.
        socket.SendLine(password);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public void SetProxyStream(Stream OutputStream) {
      try {                          
        // The stream is cast to StreamAdapter. Any other Stream type throws InvalidCastException,
        // which is not an OpmlException and so is not wrapped.
        socket.SetDataStream((StreamAdapter) OutputStream);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public void SetProxyStreamSource(Stream outputStream) {
      try {                          
        // Same cast rule as SetProxyStream: only a StreamAdapter is accepted, and other types
        // throw an InvalidCastException that is not wrapped.
        socket.SendStream((StreamAdapter) outputStream);
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }

    public void CloseProxy() {
      try {                          
        // Calls StartSslNow on the socket, which starts the SSL step at that point.
        socket.StartSslNow();
      } 
      catch (OpmlException exception) {
        throw new AgentWrapperException(exception);
      }
    }


    /// <summary>
    /// The callbacks are virtual, so a subclass can handle events itself instead of going through
    /// the listener. With no listener set, each one does nothing.
    /// </summary>
    public virtual void WriteExtTag(int requestId, string text) {
      if (listener != null)
        listener.WriteLabel(requestId, text);
    }

    public virtual void WriteExtNamed(string packetType, int requestId, string status) {
      if (listener != null)
        listener.WriteNamedField(packetType, requestId, status);
    }



    public virtual void WriteExtBytes(byte[] batch, bool end) {
      // The array is passed by reference, so the listener sees the same array the socket sent and
      // must copy it if it keeps it.
      if (listener != null)
        listener.WriteBlock(batch, end);
    }

    public virtual void WriteExtKey(int requestId, string message) {
      if (listener != null)
        listener.WriteSlot(requestId, message);
    }

    public virtual void WriteExtValue(int code, string message) {
      if (listener != null)
        listener.WriteIndexedText(code, message);
    }



    public virtual void FlushExt() {
      // Forwards to the listener's Commit.
      if (listener != null)
        listener.Commit();
    }

    public virtual void WriteBaseBinary(byte[] errorText, string code, string name, string text, bool[] restartable) {
      // The bool array is passed by reference, so values the listener writes into its elements are
      // visible to the socket that raised the event.
      if (listener != null)
        listener.WriteBinaryEntry(errorText, code, name, text, restartable);
    }

    public virtual void WriteBase(string countType) {
      // Forwards the single string to the listener's WriteMessage.
      if (listener != null)
        listener.WriteMessage(countType);
    }

    /// <summary>
    /// A nested holder with one JsonTreeReader field. Its constructor is empty, so Target starts as
    /// null.
    /// </summary>
    internal sealed class ProxyHolder {
      internal JsonTreeReader Target;
      internal ProxyHolder() {
      }
    }
  }
}
