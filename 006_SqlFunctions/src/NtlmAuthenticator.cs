/*
 * Produces NTLM authentication tokens for a client and decodes tokens into a text log. Off the
 * Mono runtime it hands the work to SspiHelper unless the caller supplies credentials for a
 * protocol other than Negotiate or Kerberos and useSspi is false; otherwise it builds the messages
 * itself. An empty input token to GetAuthenticationToken yields the type 1 negotiate message.
 * Passing the server's type 2 challenge yields the type 3 authenticate message and fills the
 * signing and sealing key fields that UnsealMessage reads later. Credentials, negotiatedFlags,
 * charset and workstation carry over between the two calls, so one instance must make both calls
 * in that order.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace SqlFunctions {
/// <summary>
/// Derives from Platform2, whose Empty value serves as the empty server-side token and the initial
/// empty encrypted session key.
/// </summary>
internal sealed class NtlmAuthenticator : Platform2 {

  /// <summary>
  /// Holds the flags requested in the negotiate message until CreateAuthenticateMessage replaces
  /// them with the server's flags and adjusts them; that value then selects the response type and
  /// the key derivation.
  /// </summary>
  private int negotiatedFlags = 0;
  private bool isServer = false;
  private ICryptoTransform clientSealingDecryptor = null;
  private ICryptoTransform serverSealingDecryptor = null;
  private byte[] clientSigningKey = null;
  private byte[] clientSealingKey = null;
  private byte[] serverSigningKey = null;
  private byte[] serverSealingKey = null;
  /// <summary>
  /// Encoding for the names in both messages; CreateNegotiateMessage resets it to ASCII, and a
  /// challenge with flag bit 0 switches it to utf-16.
  /// </summary>
  private string charset = "ASCII";
  private string userName = "";
  private string domain = "";
  private string password = "";
  private string workstation = "";
  private string serverName = "";
  private bool useSspi = false;
  private bool sspiOption = false;
  private bool reuseNtlmResponse = true;
  /// <summary>
  /// Opaque SSPI handles shared by reference with SspiHelper; they are released at the start of
  /// each new SSPI exchange and by GetRuntimeTag.
  /// </summary>
  private object credentialHandle = null;
  private object contextHandle = null;
  /// <summary>
  /// Passed unchanged to SspiHelper.AcquireToken; nothing here assigns it.
  /// </summary>
  private int sspiMode = 0;
  /// <summary>
  /// Set by SetSessionSecurityEnabled and reported by GetNewLine; when true,
  /// CreateAuthenticateMessage takes the HMAC-MD5 response path instead of the DES path.
  /// </summary>
  private bool useNtlmV2 = false;
  /// <summary>
  /// Set by SetSealingEnabled and reported by GetOsMajorVersion; it must be set before the
  /// negotiate message is built to request flag bits 4, 5 and 30.
  /// </summary>
  private bool sealingEnabled = false;
  /// <summary>
  /// When set, its certificate hash becomes a channel-binding entry in the v2 blob.
  /// </summary>
  private CertificateInfo certificate = null;
  /// <summary>
  /// Replaced by a fresh writer whenever an exchange starts with an empty input token, so GetLog
  /// returns only the current exchange.
  /// </summary>
  private SpecWriter log = new SpecWriter();

  /// <summary>
  /// Each magic string, including its trailing NUL, is joined to a key before MD5 in GetSigningKey
  /// or GetSealingKey; changing any character changes every derived key.
  /// </summary>
  private static string ClientSigningMagic = "session key to client-to-server signing key magic constant\u0000";

  private static string ClientSealingMagic = "session key to client-to-server sealing key magic constant\u0000";

  private static string ServerSigningMagic = "session key to server-to-client signing key magic constant\u0000";

  private static string ServerSealingMagic = "session key to server-to-client sealing key magic constant\u0000";

  /// <summary>
  /// The top flag bit; cast to int it is negative, so the flag tests mask with the cast value and
  /// compare against that same cast value.
  /// </summary>
  private static uint NegotiateFlag56 = 0x80000000;

  /// <summary>
  /// MajorVersion, MinorVersion, BuildNumber and NtlmRevision are the values WriteVersion writes
  /// into the eight-byte version field.
  /// </summary>
  private static byte MajorVersion = 0x00;

  private static byte MinorVersion = 0x00;

  private static int BuildNumber = 0;

  private static int NtlmRevision = 15;

  /// <summary>
  /// Fixed eight-byte block that GetLmHash DES-encrypts under each half of the password.
  /// </summary>
  private static byte[] LmMagic = {
		75,
		71,
		83,
		33,
		64,
		35,
		36,
		37
	};

  /// <summary>
  /// Byte pattern that IsKerberosPackage searches for in the converted package name.
  /// </summary>
  private static byte[] KerberosOid = {
		0x2A,
		0x86,
		0x48,
		0x86,
		0xF7,
		0x12,
		0x01,
		0x02,
		0x02
	};

  /// <summary>
  /// isServer makes the managed path return an empty token and makes UnsealMessage use the client's
  /// sealing key. useSspi keeps every protocol on SspiHelper outside Mono.
  /// </summary>
  public NtlmAuthenticator(bool isServer, bool useSspi, bool sspiOption) {
    this.isServer = isServer;
    this.useSspi = useSspi;
    this.sspiOption = sspiOption;
    return;
  }

  public string GetLog() {
    string text = log.P();
    return text;
  }

  /// <summary>
  /// When true (the default), the DES path without flag bit 19 sends the NT response in the LM slot
  /// as well, instead of computing a response from the LM hash.
  /// </summary>
  public void SetNtlmResponseMode(bool value) {
    reuseNtlmResponse = value;
    return;
  }

  public void SetChannelBindings(CertificateInfo value) {
    certificate = value;
    return;
  }

  /// <summary>
  /// Releases any SSPI handles the caller left open by calling GetRuntimeTag.
  /// </summary>
  ~NtlmAuthenticator() {
    this.GetRuntimeTag();
    return;
  }

  /// <summary>
  /// Skips the release on Mono, or when SSPI is off and neither handle was created. It then
  /// suppresses finalization so the finalizer does not repeat the work.
  /// </summary>
  public void GetRuntimeTag() {
    bool skipRelease = SessionBase.IsMonoRuntime() || !useSspi && credentialHandle == null && contextHandle == null;
    if (!skipRelease) {
      SspiHelper.ReleaseHandles(ref credentialHandle, ref contextHandle);
    }
    GC.SuppressFinalize(this);
    return;
  }

  /// <summary>
  /// Returns false whenever ByteUtils.wk returns true for the name. Otherwise it is true only when
  /// KerberosOid is found at an index greater than zero, so a match at index 0 does not count.
  /// </summary>
  public static bool IsKerberosPackage(string package) {
    if (ByteUtils.wk(package)) {
      return false;
    }
    return ByteBuilder.IndexOf(ByteUtils.n(package), KerberosOid) > 0;
  }

  public byte[] GetAuthenticationToken(string protocol, string user, string domainName, string pass, string server, byte[] inputToken, object context) {
    // A null or empty input token marks the start of a new exchange, so the log starts over.
    if (!(inputToken != null && inputToken.Length != 0)) {
      log = new SpecWriter();
    }
    // With no domain given, a backslash in user splits it: domainName is rebuilt from the text
    // before the first backslash index, and user from the text one character past it.
    if (domainName.Length == 0) {
      int separator = user.IndexOf("\\");
      if (separator > -1) {
        domainName = ByteUtils.B(user, 0, separator);
        user = ByteUtils.V(user, separator + 1);
      }
    }
    // The later steps read these stored fields rather than the parameters, so the hashes and
    // messages always use the latest credentials.
    if (!(user.Equals(userName) && domainName.Equals(domain) && pass.Equals(password) && server.Equals(serverName))) {
      userName = user;
      domain = domainName;
      password = pass;
      serverName = server;
    }
    if (!SessionBase.IsMonoRuntime()) {
      // Stays managed only for a protocol that is neither Negotiate nor Kerberos, with a non-empty
      // user or password, and useSspi off. For example, NTLM with a password stays here, while
      // Negotiate with the same password goes to SSPI.
      bool useManaged = !ByteUtils.S("Negotiate", protocol) && !ByteUtils.S("Kerberos", protocol) && (userName.Length != 0 || password.Length != 0) && !useSspi;
      if (!useManaged) {
        // Releases the handles from any earlier exchange before SspiHelper starts a new context on
        // the first step.
        if (inputToken == null || inputToken.Length == 0) {
          SspiHelper.ReleaseHandles(ref credentialHandle, ref contextHandle);
        }
        return SspiHelper.AcquireToken(protocol, server, user, domainName, pass, inputToken, isServer, ref credentialHandle, ref contextHandle, context, sspiOption, sspiMode, log);
      }
    }
    byte[] result;
    try {
      log.wb("Getting authentication token.").wb("\u000D\u000A");
      log.wb("Parameters:").wb("\u000D\u000A");
      log.wb("\u0009protocol=\"").wb(protocol).wb("\", user=\"").wb(user).wb("\"");
      log.wb(", domain=\"").wb(domainName).wb("\", password(len)=\"").wb(pass == null ? "null" : string.Concat((object) pass.Length)).wb("\"");
      log.wb(", server=\"").wb(server).wb("\"");
      log.wb(", server side=\"").wb((object) isServer).wb("\u000D\u000A");
      if (inputToken != null && inputToken.Length > 0) {
        log.wb("Input token - ");
        LogNtlmToken(inputToken, log);
      }
      // Only the client builds tokens here. An empty input yields the negotiate message, and a
      // non-empty input is parsed as the server's challenge.
      if (!isServer) {
        byte[] token = null;
        if (inputToken == null || inputToken.Length == 0) {
          log.wb("Generating negotiate data.").wb("\u000D\u000A");
          token = CreateNegotiateMessage();
        } else {
          log.wb("Generating authentication data.").wb("\u000D\u000A");
          token = this.CreateAuthenticateMessage(inputToken);
        }
        log.wb("Generated token - ");
        LogNtlmToken(token, log);
        result = token;
      } else {
        // On the managed path the server side produces an empty token.
        result = Platform2.Empty;
      }
    }
    finally {
      // Runs in finally, so the closing log line is written even when building the token throws.
      log.wb("Finished getting authentication token.").wb("\u000D\u000A");
    }
    return result;
  }

  public string GetSessionKey() {
    // Returns an empty string on Mono, or when credentials were given and useSspi is off, which
    // matches the credential part of the routing test above. Otherwise it asks
    // SspiHelper.GetUserName using the current handles.
    bool managed = SessionBase.IsMonoRuntime() || (userName.Length != 0 || password.Length != 0) && !useSspi;
    if (managed) {
      return "";
    }
    return SspiHelper.GetUserName(contextHandle, credentialHandle);
  }

  /// <summary>
  /// Builds the server-to-client decryptor once, after CreateAuthenticateMessage has set
  /// serverSealingKey, and keeps it in a field so later messages reuse the same transform. A
  /// CryptographicException is rethrown as AuthException.
  /// </summary>
  private void EnsureServerSealingDecryptor() {
    if (serverSealingDecryptor == null && serverSealingKey != null) {
      TripleDesCipher3 cipher = new TripleDesCipher3();
      try {
        cipher.Os(serverSealingKey);
        serverSealingDecryptor = cipher.CreateDecryptor();
      }
      catch (CryptographicException ex) {
        throw new AuthException(ex);
      }
    }
    return;
  }

  /// <summary>
  /// Client-side counterpart used when this instance is a server. It stays null until
  /// clientSealingKey exists.
  /// </summary>
  private void EnsureClientSealingDecryptor() {
    if (clientSealingDecryptor == null && clientSealingKey != null) {
      TripleDesCipher3 cipher = new TripleDesCipher3();
      try {
        cipher.Os(clientSealingKey);
        clientSealingDecryptor = cipher.CreateDecryptor();
      }
      catch (CryptographicException ex) {
        throw new AuthException(ex);
      }
    }
    return;
  }

  /// <summary>
  /// With SSPI in use, SspiHelper.DecryptMessage decrypts the message and reports the sealed flag
  /// in sealedResult[0]. Otherwise the first 16 bytes are treated as the signature, and the
  /// remainder is decrypted into a buffer of that size.
  /// </summary>
  public byte[] UnsealMessage(byte[] data, int length, bool[] sealedResult) {
    if (!SessionBase.IsMonoRuntime() && useSspi) {
      bool isSealed = false;
      byte[] output = SspiHelper.DecryptMessage(contextHandle, data, length, ref isSealed);
      sealedResult[0] = isSealed;
      return output;
    }
    byte[] signature = ByteUtils.q(data, 0, 16);
    // For example, a 48-byte message gives a 32-byte plain buffer, decrypted from offset 16.
    byte[] plain = new byte[data.Length - signature.Length];
    ICryptoTransform decryptor = null;
    // Each side reads what the other side sealed, so a server uses the client key and a client
    // uses the server key.
    if (isServer) {
      EnsureClientSealingDecryptor();
      decryptor = clientSealingDecryptor;
    }
    else {
      this.EnsureServerSealingDecryptor();
      decryptor = serverSealingDecryptor;
    }
    try {
      if (decryptor != null) {
        // With no decryptor, because no sealing key was derived, the zero-filled buffer is
        // returned as it is.
        decryptor.TransformBlock(data, signature.Length, plain.Length, plain, 0);
      }
    }
    catch (Exception ex) {
      throw new AuthException(ex);
    }
    return plain;
  }

  /// <summary>
  /// Sets useNtlmV2, which GetNewLine reports and which selects the HMAC-MD5 response path.
  /// </summary>
  public void SetSessionSecurityEnabled(bool value) {
    useNtlmV2 = value;
    return;
  }

  public bool GetNewLine() {
    bool value = useNtlmV2;
    return value;
  }

  public void SetSealingEnabled(bool value) {
    sealingEnabled = value;
    return;
  }

  public bool GetOsMajorVersion() {
    bool value = sealingEnabled;
    return value;
  }

  /// <summary>
  /// Appends the eight-byte version field in this order: major, minor, 16-bit build, three zero
  /// bytes, revision. Both messages write it right after their fixed header, and LogVersion reads
  /// the same layout.
  /// </summary>
  private static void WriteVersion(ByteBuffer2 buffer) {
    buffer.WriteOctet(MajorVersion);
    buffer.WriteOctet(MinorVersion);
    buffer.WriteInt16(BuildNumber);
    buffer.WriteBytes(new byte[3]);
    buffer.WriteByte(NtlmRevision);
    return;
  }

  /// <summary>
  /// Sets flag in flags[0] only when the encoded value is non-empty. An empty domain therefore
  /// leaves bit 12 clear and its descriptor zeroed. The one-element array lets the caller see the
  /// updated flags.
  /// </summary>
  private static void WriteOptionalString(ByteBuffer2 buffer, string value, string encoding, int offset, int[] flags, int flag) {
    WriteOptionalField(buffer, GetBytes(value, encoding), offset, flags, flag);
    return;
  }

  private static void WriteOptionalField(ByteBuffer2 buffer, byte[] value, int offset, int[] flags, int flag) {
    if (value.Length > 0) {
      WriteField(buffer, value, offset);
      flags[0] |= flag;
    }
    return;
  }

  private static void WriteStringField(ByteBuffer2 buffer, string value, string encoding, int offset) {
    WriteField(buffer, GetBytes(value, encoding), offset);
    return;
  }

  /// <summary>
  /// Fills the eight-byte descriptor at offset with the length, the length again, and the current
  /// buffer length as the payload offset, then appends the bytes. For example, if the buffer holds
  /// 64 bytes and value has 10, the descriptor reads 10, 10, 64 and the buffer grows to 74. An
  /// empty value leaves the descriptor untouched.
  /// </summary>
  private static void WriteField(ByteBuffer2 buffer, byte[] value, int offset) {
    if (value.Length > 0) {
      buffer.WriteInt16At(offset, (long) value.Length);
      buffer.WriteInt16At(offset + 2, (long) value.Length);
      buffer.WriteInt32At(offset + 4, (long) buffer.GetLength());
      buffer.WriteBytes(value);
    }
    return;
  }

  private byte[] CreateNegotiateMessage() {
    ByteBuffer2 message = new AlternateByteBuffer();
    // Writes a placeholder header: the signature string, type 1, then a flag word patched at
    // offset 12, and two zeroed descriptors at 16 and 24 for the domain and workstation.
    message.WriteCString("");
    message.WriteInt32(1);
    message.WriteInt32(0);
    message.WriteInt64(0L);
    message.WriteInt64(0L);
    // Resets the charset for each exchange; the server's challenge may switch it to utf-16 later.
    charset = "ASCII";
    string hostName = "";
    // A failure to read the host name is swallowed, leaving the name empty.
    try {
      hostName = HashtableUtils.g();
    }
    catch (Exception) {}
    // A server records the host as serverName. A client uppercases it into workstation only when
    // workstation is empty, so the first value persists across exchanges.
    if (isServer) {
      serverName = hostName;
    }
    else if (!(this.workstation.Length > 0)) {
      this.workstation = ToUpperName(hostName);
    }
    WriteVersion(message);
    // Base request: the high bit plus bits 29, 25, 19, 15, 9, 2, 1 and 0.
    int[] flags = {
			(int) NegotiateFlag56 | (1 << 29) | (1 << 25) | (1 << 19) | (1 << 15) | (1 << 9) | (1 << 2) | (1 << 1) | (1 << 0)
		};
    // When sealing is enabled, bits 4, 5 and 30 are added. If the server keeps them,
    // CreateAuthenticateMessage derives signing and sealing keys, and bit 30 on the v2 path sends
    // a random encrypted session key.
    if (this.GetOsMajorVersion()) {
      flags[0] = flags[0] | (1 << 4) | (1 << 5) | (1 << 30);
    }
    // Stores the request before bits 12 and 13 are added below; CreateAuthenticateMessage
    // overwrites it with the server's flags anyway.
    negotiatedFlags = flags[0];
    WriteOptionalString(message, domain, charset, 16, flags, 1 << 12);
    WriteOptionalString(message, this.workstation, charset, 24, flags, 1 << 13);
    // The flag word is patched last so it includes bits 12 and 13 when the domain and workstation
    // fields were written.
    message.WriteInt32At(12, (long) flags[0]);
    return message.ToArray();
  }

  private byte[] CreateAuthenticateMessage(byte[] challengeToken) {
    ByteBuffer2 reader = new AlternateByteBuffer(challengeToken);
    // The challenge must carry the signature string and type 2; anything else raises AuthException
    // before any state changes.
    if (!reader.ReadCString().Equals("NTLMSSP")) {
      throw new AuthException(0, "Could not process server's NTLM authentication token: invalid signature.");
    }
    if (reader.ReadInt32() != 2) {
      throw new AuthException(0, "Could not process server's NTLM authentication token: invalid message type.");
    }
    // Target-name descriptor: the length, then a 16-bit value that is skipped, then the offset
    // into the challenge.
    int targetNameLength = reader.ReadInt16();
    reader.ReadInt16();
    int targetNameOffset = reader.ReadInt32();
    string targetName = "";
    int serverFlags = reader.ReadInt32();
    negotiatedFlags = serverFlags;
    // Bit 0 selects utf-16 for names and clears bit 1 in the reply. Without bit 0, bit 1 must be
    // set, or no charset was agreed.
    if ((serverFlags & 1) == 1) {
      negotiatedFlags &= ~2;
      charset = "utf-16";
    }
    else if ((serverFlags & (1 << 1)) != (1 << 1)) {
      throw new AuthException(0, "Could not process server's NTLM authentication token: no charset negotiated.");
    }
    // At least one of bits 19 and 9 must be set, or the challenge is rejected.
    if (!((serverFlags & (1 << 19)) == 1 << 19 || (serverFlags & (1 << 9)) == 1 << 9)) {
      throw new AuthException(0, "Could not process server's NTLM authentication token: no NTLM version negotiated.");
    }
    if ((serverFlags & (1 << 19)) != 1 << 19) {
      negotiatedFlags &= ~(1 << 19);
    }
    // When bit 2 is set, the target name is decoded and bit 23 is forced on in the reply flags. On
    // the v2 path that bit leaves the LM response empty.
    if ((serverFlags & (1 << 2)) == (1 << 2)) {
      byte[] targetNameBytes = reader.Slice(targetNameOffset, targetNameLength);
      targetName = GetString(targetNameBytes, charset);
      negotiatedFlags |= (1 << 23);
    }
    // The 8-byte server challenge follows the flags; the next 8 bytes are skipped.
    byte[] serverChallenge = reader.ReadBytesExact(8);
    reader.ReadBytesExact(8);
    ByteBuffer2 targetInfo = null;
    NodeList targetInfoItems = new NodeList();
    // Bit 23 in the server's flags means a target-info descriptor follows. Its entries are parsed
    // as TokenBlob items until one with Kind 0 ends the list, and that terminator is not kept.
    if ((serverFlags & (1 << 23)) == (1 << 23)) {
      int targetInfoLength = reader.ReadInt16();
      reader.ReadInt16();
      int targetInfoOffset = reader.ReadInt32();
      targetInfo = new AlternateByteBuffer(reader.Slice(targetInfoOffset, targetInfoLength));
      TokenBlob item = new TokenBlob(targetInfo);
      while (item.Kind != 0) {
        targetInfoItems.S(item);
        item = new TokenBlob(targetInfo);
      }
    }
    // Bit 25 means an eight-byte version field follows; it is read and discarded to keep the
    // reader aligned.
    if ((serverFlags & (1 << 25)) == (1 << 25)) {
      reader.ReadByte();
      reader.ReadByte();
      reader.ReadInt16();
      reader.ReadBytesExact(3);
      reader.ReadByte();
    }
    // Reserves six zeroed eight-byte descriptors after the type, then the flag word and version.
    // The payload writers below fill the descriptors at offsets 12, 20, 28, 36, 44 and 52.
    ByteBuffer2 message = new AlternateByteBuffer();
    message.WriteCString("");
    message.WriteInt32(3);
    message.WriteInt64(0L);
    message.WriteInt64(0L);
    message.WriteInt64(0L);
    message.WriteInt64(0L);
    message.WriteInt64(0L);
    message.WriteInt64(0L);
    message.WriteInt32(negotiatedFlags);
    WriteVersion(message);
    byte[] ntHash = this.GetNtHash();
    byte[] ntResponse = null;
    byte[] lmResponse = null;
    // Stays empty unless a random session key is made, in which case it fills the descriptor at
    // 52.
    byte[] encryptedSessionKey = Platform2.Empty;
    byte[] sessionKey = null;
    if (this.GetNewLine()) {
      byte[] clientChallenge = CryptoHelper.GenerateRandomBytes(8);
      // The v2 key is HMAC-MD5, keyed with the NT hash, over the utf-16 bytes of the uppercased
      // user name followed by the domain exactly as given.
      byte[] v2Hash = HmacMd5(GetBytes(userName.ToUpper() + domain, "utf-16"), ntHash);
      if ((negotiatedFlags & (1 << 23)) == (1 << 23)) {
        lmResponse = new byte[0];
      }
      else {
        lmResponse = CreateV2Response(v2Hash, clientChallenge, serverChallenge);
      }
      // With a certificate set, a kind 10 entry holding the binding hash follows the server's
      // entries. The empty TokenBlob added next closes the list.
      byte[] bindingHash = this.GetChannelBindingHash();
      if (bindingHash != null) {
        targetInfoItems.Add(new TokenBlob(10, bindingHash));
      }
      targetInfoItems.Add(new TokenBlob());
      // ntResponse is the HMAC proof over serverChallenge and the blob, followed by the blob
      // itself.
      byte[] blob = CreateBlob(targetInfoItems, clientChallenge);
      ntResponse = CreateV2Response(v2Hash, blob, serverChallenge);
      // If bit 4 or 5 survived, the base key is an HMAC over ByteUtils.FB of serverChallenge and
      // blob, then hashed again under v2Hash. With bit 30, a random 16-byte key replaces it and is
      // sent encrypted under the base key.
      if ((negotiatedFlags & ((1 << 4) | (1 << 5))) != 0) {
        byte[] baseKey = HmacMd5(ByteUtils.FB(serverChallenge, blob), v2Hash);
        baseKey = HmacMd5(baseKey, v2Hash);
        sessionKey = baseKey;
        if ((negotiatedFlags & (1 << 30)) == (1 << 30)) {
          sessionKey = CryptoHelper.GenerateRandomBytes(16);
          encryptedSessionKey = this.EncryptSessionKey(baseKey, sessionKey, 0, sessionKey.Length);
        }
      }
    }
    else {
      // DES path with bit 19: the NT response encrypts the MD5 of the server challenge followed by
      // the client challenge. The 24-byte LM response carries the client challenge in bytes 0 to 7
      // and zeros after.
      if ((negotiatedFlags & (1 << 19)) == (1 << 19)) {
        byte[] clientChallenge = CryptoHelper.GenerateRandomBytes(8);
        ByteBuffer2 challenges = new AlternateByteBuffer();
        challenges.WriteBytes(serverChallenge);
        challenges.WriteBytes(clientChallenge);
        ntResponse = CreateDesResponse(ntHash, Md5(challenges.ToArray()));
        lmResponse = new byte[24];
        ArrayUtils.g(clientChallenge, 0, lmResponse, 0, 8);
        for (int i = 8; i < 24; i++) {
          lmResponse[i] = 0;
        }
      }
      else {
        // Without bit 19, the server challenge is encrypted directly. reuseNtlmResponse then
        // chooses between repeating the NT response and using the LM hash of the password.
        ntResponse = CreateDesResponse(ntHash, serverChallenge);
        if (reuseNtlmResponse) {
          lmResponse = ntResponse;
        }
        else {
          byte[] lmHash = GetLmHash(password);
          lmResponse = CreateDesResponse(lmHash, serverChallenge);
        }
      }
      // Key material starts from MD4 of the NT hash. With bit 19, a random 16-byte key is sent
      // encrypted under an HMAC of the server challenge and the LM response's leading bytes;
      // otherwise CreateV1SessionKey selects the key.
      if ((negotiatedFlags & ((1 << 4) | (1 << 5))) != 0) {
        byte[] sessionBaseKey = Md4(ntHash);
        if ((negotiatedFlags & (1 << 19)) == (1 << 19)) {
          byte[] userSessionKey = HmacMd5(ByteUtils.FB(serverChallenge, ByteUtils.q(lmResponse, 0, 8)), sessionBaseKey);
          sessionKey = CryptoHelper.GenerateRandomBytes(16);
          encryptedSessionKey = this.EncryptSessionKey(userSessionKey, sessionKey, 0, sessionKey.Length);
        }
        else {
          sessionKey = this.CreateV1SessionKey(sessionBaseKey, lmResponse, serverChallenge);
        }
      }
    }
    // Bit 4 yields signing keys and bit 5 yields sealing keys for both directions. Both rely on
    // sessionKey having been set above under the same bits.
    if ((negotiatedFlags & (1 << 4)) == (1 << 4)) {
      clientSigningKey = this.GetSigningKey(sessionKey, "Client");
      serverSigningKey = this.GetSigningKey(sessionKey, "Server");
    }
    if ((negotiatedFlags & (1 << 5)) == (1 << 5)) {
      clientSealingKey = this.GetSealingKey(sessionKey, "Client");
      serverSealingKey = this.GetSealingKey(sessionKey, "Server");
    }
    // Payloads are appended in the order domain, user, workstation, LM, NT, key. Each descriptor
    // records where its bytes landed, so the order of payloads does not have to match the order of
    // descriptors.
    WriteStringField(message, domain, charset, 28);
    WriteStringField(message, userName, charset, 36);
    WriteStringField(message, this.workstation, charset, 44);
    WriteField(message, lmResponse, 12);
    WriteField(message, ntResponse, 20);
    WriteField(message, encryptedSessionKey, 52);
    return message.ToArray();
  }

  /// <summary>
  /// Returns null with no certificate. Otherwise the SHA-256 of certificate.R() follows the prefix
  /// bytes in one buffer, which becomes a TokenPayload trailer; the MD5 of the serialized payload
  /// is the value stored as the kind 10 entry.
  /// </summary>
  private byte[] GetChannelBindingHash() {
    if (certificate == null) {
      return null;
    }
    byte[] certificateHash = null;
    try {
      HashAlgorithm sha = new Sha256Hash3();
      sha.Initialize();
      certificateHash = sha.ComputeHash(certificate.R());
    }
    catch (CryptographicException ex) {
      throw new AuthException(ex);
    }
    byte[] prefix = ByteUtils.wU("tls-server-end-point:");
    byte[] applicationData = new byte[prefix.Length + certificateHash.Length];
    ArrayUtils.g(prefix, 0, applicationData, 0, prefix.Length);
    ArrayUtils.g(certificateHash, 0, applicationData, prefix.Length, certificateHash.Length);
    TokenPayload bindings = new TokenPayload();
    bindings.Trailer = applicationData;
    return Md5(bindings.Serialize());
  }

  /// <summary>
  /// Layout: bytes 1, 1, 0, 0, then four zero bytes, an eight-byte timestamp, the client challenge,
  /// four zero bytes, each item's bytes in list order, and four closing zero bytes.
  /// </summary>
  private static byte[] CreateBlob(NodeList items, byte[] clientChallenge) {
    AlternateByteBuffer blob = new AlternateByteBuffer();
    blob.WriteByte(1);
    blob.WriteByte(1);
    blob.WriteByte(0);
    blob.WriteByte(0);
    blob.WriteInt32(0);
    // Adds the fixed offset to ArrayUtils.J's value and multiplies by 10000; LogNtlmToken undoes
    // both steps when printing kind 7 entries. For example, a value of 0 becomes
    // 116444736000000000.
    long timestamp = ArrayUtils.J();
    timestamp += 11644473600000L;
    timestamp *= 10000L;
    blob.WriteInt64(timestamp);
    blob.WriteBytes(clientChallenge);
    blob.WriteInt32(0);
    if (items != null) {
      for (int i = 0; i < items.C(); i++) {
        TokenBlob item = (TokenBlob) items.f(i);
        blob.WriteBytes(item.ToBytes());
      }
    }
    blob.WriteInt32(0);
    return blob.GetBuffer();
  }

  /// <summary>
  /// An unknown encoding name or a null string makes the framework throw; the exception is rethrown
  /// as AuthException naming the charset.
  /// </summary>
  private static byte[] GetBytes(string text, string encoding) {
    try {
      return Encoding.GetEncoding(encoding).GetBytes(text);
    }
    catch (Exception ex) {
      throw new AuthException(ex, 0, "Could not get bytes for charset \"" + encoding + "\".");
    }
  }

  private static string GetString(byte[] data, string encoding) {
    try {
      return Encoding.GetEncoding(encoding).GetString(data, 0, data.Length);
    }
    catch (Exception ex) {
      throw new AuthException(ex, 0, "Could not get string for charset \"" + encoding + "\".");
    }
  }

  /// <summary>
  /// Bit 7: lmData is DES-encrypted under lmKey, and again under lmKey extended with four 189
  /// bytes, and the two 8-byte results are joined. Bit 22: lmKey padded with eight zero bytes.
  /// Otherwise the MD4-based base key is used unchanged.
  /// </summary>
  private byte[] CreateV1SessionKey(byte[] sessionBaseKey, byte[] lmResponse, byte[] serverChallenge) {
    byte[] key = null;
    byte[] lmHash = GetLmHash(password);
    if ((negotiatedFlags & (1 << 7)) == (1 << 7)) {
      byte[] lmKey = ByteUtils.q(lmHash, 0, 7);
      byte[] lmData = ByteUtils.q(lmResponse, 0, 8);
      byte[] low = new byte[8];
      DesEncrypt(lmKey, lmData, low, 0);
      byte[] high = new byte[8];
      DesEncrypt(ByteUtils.FB(lmKey, new byte[] {189,189,189,189}), lmData, high, 0);
      key = ByteUtils.FB(low, high);
    }
    else if ((negotiatedFlags & (1 << 22)) == (1 << 22)) {
      byte[] lmKey = ByteUtils.q(lmHash, 0, 7);
      key = ByteUtils.FB(lmKey, new byte[8]);
    }
    else {
      key = sessionBaseKey;
    }
    return key;
  }

  /// <summary>
  /// A null key gives null, and so does a flag set without bit 19. Otherwise the key is MD5 over
  /// the key and the side's magic constant. side is compared case-insensitively, so anything other
  /// than "client" selects the server constant.
  /// </summary>
  private byte[] GetSigningKey(byte[] key, string side) {
    if (key == null) {
      return null;
    }
    byte[] result = null;
    if ((negotiatedFlags & (1 << 19)) == (1 << 19)) {
      if (side.ToUpperInvariant().Equals("CLIENT")) {
        result = Md5(ByteUtils.FB(key, ByteUtils.wy(ClientSigningMagic)));
      }
      else {
        result = Md5(ByteUtils.FB(key, ByteUtils.wy(ServerSigningMagic)));
      }
    }
    else {
      result = null;
    }
    return result;
  }

  /// <summary>
  /// With bit 19, the key is first shortened: bit 29 keeps the whole key, the high bit takes
  /// ByteUtils.q of 7 bytes, and otherwise 5 bytes; then MD5 is applied with the side's constant.
  /// Without bit 19, an 8-byte copy is patched instead.
  /// </summary>
  private byte[] GetSealingKey(byte[] key, string side) {
    if (key == null) {
      return null;
    }
    byte[] result = null;
    if ((negotiatedFlags & (1 << 19)) == (1 << 19)) {
      // 536870912 equals 1 << 29.
      if ((536870912 & negotiatedFlags) == 536870912) {
        result = key;
      }
      else if ((negotiatedFlags & (int) NegotiateFlag56) == (int) NegotiateFlag56) {
        result = ByteUtils.q(key, 0, 7);
      }
      else {
        result = ByteUtils.q(key, 0, 5);
      }
      if (side.ToUpperInvariant().Equals("CLIENT")) {
        result = Md5(ByteUtils.FB(result, ByteUtils.wy(ClientSealingMagic)));
      }
      else {
        result = Md5(ByteUtils.FB(result, ByteUtils.wy(ServerSealingMagic)));
      }
    }
    else {
      // With the high bit set, only the last byte becomes 160; otherwise bytes 5 to 7 become 229,
      // 56 and 176. No side-specific constant is used on this path.
      if ((negotiatedFlags & (int) NegotiateFlag56) == (int) NegotiateFlag56) {
        result = ByteUtils.q(key, 0, 8);
        result[result.Length - 1] = 160;
      }
      else {
        result = ByteUtils.q(key, 0, 8);
        result[5] = 229;
        result[6] = 56;
        result[7] = 176;
      }
    }
    return result;
  }

  private static byte[] Md4(byte[] data) {
    try {
      return new Md4Hasher().ComputeHash(data);
    }
    catch (CryptographicException ex) {
      throw new AuthException(ex, 0, "Could not create MD4 hash.");
    }
  }

  private static byte[] Md5(byte[] data) {
    try {
      return new Md5Hash2().ComputeHash(data);
    }
    catch (CryptographicException ex) {
      throw new AuthException(ex, 0, "Could not create MD5 hash.");
    }
  }

  /// <summary>
  /// Encrypts count bytes of data from offset in a single final transform under key; this is how
  /// the random session key is sent in the authenticate message.
  /// </summary>
  private byte[] EncryptSessionKey(byte[] key, byte[] data, int offset, int count) {
    try {
      TripleDesCipher3 cipher = new TripleDesCipher3();
      cipher.Os(key);
      ICryptoTransform encryptor = cipher.CreateEncryptor();
      return encryptor.TransformFinalBlock(data, offset, count);
    }
    catch (Exception ex) {
      throw new AuthException(ex);
    }
  }

  /// <summary>
  /// Spreads the 56 bits of a 7-byte key over 8 bytes, seven bits in the upper part of each byte,
  /// then sets bit 0 so each byte has an odd number of set bits. For example, seven zero bytes
  /// become eight 0x01 bytes, and a leading 0xFF gives 0xFE.
  /// </summary>
  private static byte[] ExpandDesKey(byte[] key) {
    byte[] expanded = new byte[8];
    expanded[0] = (byte) (key[0] & 0xFE);
    expanded[1] = (byte) ((key[0] << 7 | (key[1] & 0xFF) >> 1) & 0xFE);
    expanded[2] = (byte) ((key[1] << 6 | (key[2] & 0xFF) >> 2) & 0xFE);
    expanded[3] = (byte) ((key[2] << 5 | (key[3] & 0xFF) >> 3) & 0xFE);
    expanded[4] = (byte) ((key[3] << 4 | (key[4] & 0xFF) >> 4) & 0xFE);
    expanded[5] = (byte) ((key[4] << 3 | (key[5] & 0xFF) >> 5) & 0xFE);
    expanded[6] = (byte) ((key[5] << 2 | (key[6] & 0xFF) >> 6) & 0xFE);
    expanded[7] = (byte) (key[6] << 1 & 0xFE);
    for (int i = 0; i < expanded.Length; i++) {
      byte value = expanded[i];
      // XOR of bits 7 through 1; a zero result means an even count, so bit 0 is set to make the
      // count odd.
      bool evenParity = ((value >> 7 ^ value >> 6 ^ value >> 5 ^ value >> 4 ^ value >> 3 ^ value >> 2 ^ value >> 1) & 0x01) == 0;
      if (evenParity) {
        expanded[i] |= 0x01;
      }
    }
    return expanded;
  }

  private static void DesEncrypt(byte[] key, byte[] data, byte[] output, int offset) {
    // When TripleDesBase.C or TripleDesBase.o returns true for the key, the eight output bytes are
    // zeroed instead of encrypted.
    if (TripleDesBase.C(key) || TripleDesBase.o(key)) {
      for (int i = offset; i < offset + 8; i++) {
        output[i] = 0;
      }
    }
    else {
      try {
        DesKernel des = new DesKernel();
        // Exactly one 8-byte block is encrypted in ECB mode without padding, written at
        // output[offset].
        CryptoHelper.SetPadding(des, PaddingMode.None);
        CryptoHelper.SetCipherMode(des, CipherMode.ECB);
        CryptoHelper.SetKey(des, key);
        des.CreateEncryptor().TransformBlock(data, 0, 8, output, offset);
      }
      catch (Exception ex) {
        throw new AuthException(ex, 0, "Could not DES-encrypt data.");
      }
    }
    return;
  }

  /// <summary>
  /// firstKey and secondKey come from ByteUtils.q at offsets 0 and 7; the third key holds hash
  /// bytes 14 and 15 followed by five zeros. Each expanded key encrypts the challenge into its own
  /// 8-byte slot, 24 bytes in all, so hash needs at least 16 bytes.
  /// </summary>
  private static byte[] CreateDesResponse(byte[] hash, byte[] challenge) {
    byte[] response = new byte[24];
    byte[] firstKey = ByteUtils.q(hash, 0, 7);
    byte[] secondKey = ByteUtils.q(hash, 7, 7);
    byte[] thirdKey = new byte[7];
    thirdKey[0] = hash[14];
    thirdKey[1] = hash[15];
    DesEncrypt(ExpandDesKey(firstKey), challenge, response, 0);
    DesEncrypt(ExpandDesKey(secondKey), challenge, response, 8);
    DesEncrypt(ExpandDesKey(thirdKey), challenge, response, 16);
    return response;
  }

  private static string ToUpperName(string name) {
    string result = name.ToUpper();
    return result;
  }

  private byte[] GetNtHash() {
    byte[] hash = Md4(GetBytes(password, "utf-16"));
    return hash;
  }

  /// <summary>
  /// The password is uppercased and encoded as US-ASCII, then split into two 7-byte halves,
  /// zero-padded and cut at 14 bytes. For example, 9 bytes fill low with bytes 0 to 6, and high
  /// with bytes 7 and 8 followed by five zeros.
  /// </summary>
  private static byte[] GetLmHash(string pass) {
    byte[] passwordBytes = GetBytes(pass.ToUpper(), "US-ASCII");
    byte[] low = new byte[7];
    byte[] high = new byte[7];
    int i = 0;
    int limit = Math.Min(7, passwordBytes.Length);
    for (; i < limit; i++) {
      low[i] = passwordBytes[i];
    }
    for (; i < 7; i++) {
      low[i] = 0;
    }
    limit = Math.Min(14, passwordBytes.Length);
    for (; i < limit; i++) {
      high[i - 7] = passwordBytes[i];
    }
    for (; i < 14; i++) {
      high[i - 7] = 0;
    }
    byte[] hash = new byte[16];
    DesEncrypt(ExpandDesKey(low), LmMagic, hash, 0);
    DesEncrypt(ExpandDesKey(high), LmMagic, hash, 8);
    return hash;
  }

  /// <summary>
  /// Arguments are data first and key second, the reverse of how the key is often named first.
  /// </summary>
  private static byte[] HmacMd5(byte[] data, byte[] key) {
    try {
      HmacMd52 hmac = new HmacMd52(key);
      return hmac.ComputeHash(data);
    }
    catch (CryptographicException ex) {
      throw new AuthException(ex);
    }
  }

  /// <summary>
  /// Computes the HMAC over serverChallenge followed by data, then returns that proof followed by
  /// data. A 16-byte proof with an 8-byte client challenge gives 24 bytes.
  /// </summary>
  private static byte[] CreateV2Response(byte[] key, byte[] data, byte[] serverChallenge) {
    byte[] input = new byte[serverChallenge.Length + data.Length];
    ArrayUtils.g(serverChallenge, 0, input, 0, serverChallenge.Length);
    ArrayUtils.g(data, 0, input, serverChallenge.Length, data.Length);
    byte[] proof = HmacMd5(input, key);
    byte[] response = new byte[proof.Length + data.Length];
    ArrayUtils.g(proof, 0, response, 0, proof.Length);
    ArrayUtils.g(data, 0, response, proof.Length, data.Length);
    return response;
  }

  private static string ToHex(byte[] data) {
    if (!(data != null && data.Length != 0)) {
      return "";
    }
    return ByteUtils.R(ByteUtils.h(data, false));
  }

  /// <summary>
  /// Writes a readable dump to writer for NTLM types 1, 2 and 3, and for GSS-API and SPNEGO
  /// wrappers with a possible Kerberos mech token, or a note for anything else, followed by the raw
  /// hex. Parse exceptions are caught and written to the log rather than thrown from the decoding.
  /// </summary>
  internal static void LogNtlmToken(byte[] token, SpecWriter writer) {
    if (writer == null) {
      return;
    }
    if (!(token != null && token.Length != 0)) {
      writer.wb("Token is empty.").wb("\u000D\u000A");
      return;
    }
    if (ByteBuilder.StartsWith(token, ByteUtils.wy(""))) {
      writer.wb("Found NTLM token:").wb("\u000D\u000A");
      writer.wb("\u0009Length: ").wb((object) token.Length).wb("\u000D\u000A");
      try {
        ByteBuffer2 reader = new AlternateByteBuffer(token);
        string signature = reader.ReadCString();
        int messageType = reader.ReadInt32();
        writer.wb("\u0009NTLMSSP Signature: " + signature).wb("\u000D\u000A");
        if (messageType == 2) {
          writer.wb("\u0009NTLM Message Type: Challenge").wb("\u000D\u000A");
          int targetNameLength = reader.ReadInt16();
          int targetNameMax = reader.ReadInt16();
          int targetNameOffset = reader.ReadInt32();
          int flags = reader.ReadInt32();
          writer.wb("\u0009Flags: ").wb(ByteUtils.wt(flags)).wb("\u000D\u000A");
          // Names in a challenge decode as utf-16 when flag bit 0 is set.
          string encoding = "ASCII";
          if ((flags & 1) == 1) {
            encoding = "utf-16";
          }
          LogString("Target Name", reader, targetNameOffset, targetNameLength, targetNameMax, encoding, writer);
          byte[] challenge = reader.ReadBytesExact(8);
          writer.wb("\u0009Challenge: ").wb(ByteUtils.R(ByteEncoder.q(challenge, true))).wb("\u000D\u000A");
          // Here bit 14 decides whether the 8 bytes after the challenge are printed.
          if ((flags & (1 << 14)) == (1 << 14)) {
            byte[] reserved = reader.ReadBytesExact(8);
            writer.wb("\u0009Reserved: ").wb(ByteUtils.R(ByteEncoder.q(reserved, true))).wb("\u000D\u000A");
          }
          if ((flags & (1 << 23)) == (1 << 23)) {
            int infoLength = reader.ReadInt16();
            int infoMax = reader.ReadInt16();
            int infoOffset = reader.ReadInt32();
            if (infoLength > 0) {
              // Slices the smaller of the length and the maximum length, as LogString does.
              byte[] info = reader.Slice(infoOffset, infoLength < infoMax ? infoLength : infoMax);
              writer.wb("\u0009Target Information: ");
              ByteBuffer2 infoReader = new AlternateByteBuffer(info);
              TokenBlob item = new TokenBlob(infoReader);
              while (item.Kind != 0) {
                writer.wb("Type: ");
                switch (item.Kind) {
                  case 1:
                    writer.wb("1 (Server name)");
                    break;
                  case 2:
                    writer.wb("2 (Domain name)");
                    break;
                  case 3:
                    writer.wb("3 (DNS server name)");
                    break;
                  case 4:
                    writer.wb("4 (DNS domain name)");
                    break;
                  case 7:
                    writer.wb("7 (Timestamp)");
                    break;
                  default:
                    writer.wb((object) item.Kind);
                    break;
                }
                // Every entry is first decoded as utf-16 text; kind 7 replaces that text with a
                // timestamp.
                string text = ByteUtils.z(item.Data, "utf-16");
                if (item.Kind == 7) {
                  // Skips four bytes of item.ToBytes, divides by 10000 and subtracts the fixed
                  // offset, the reverse of CreateBlob. For example, 116444736000000000 becomes 0.
                  ByteBuffer2 timeReader = new AlternateByteBuffer(item.ToBytes());
                  timeReader.ReadBytesExact(4);
                  long time = timeReader.ReadInt64() / 10000L;
                  time -= 11644473600000L;
                  DateTimeParser timestamp = new DateTimeParser(time);
                  text = timestamp.ToString();
                }
                writer.wb(", Data: ").wb(text);
                writer.wb("\u0009");
                item = new TokenBlob(infoReader);
              }
              writer.wb("\u000D\u000A");
            }
          }
          if ((flags & (1 << 25)) == (1 << 25)) {
            LogVersion(reader, writer);
          }
        }
        else if (messageType == 1) {
          writer.wb("\u0009NTLM Message Type: Negotiate").wb("\u000D\u000A");
          int flags = reader.ReadInt32();
          writer.wb("\u0009Flags: ").wb(ByteUtils.wt(flags)).wb("\u000D\u000A");
          // Fields after the flags are read only when the message is longer than 16 bytes.
          if (reader.GetLength() > 16) {
            int domainLength = reader.ReadInt16();
            int domainMax = reader.ReadInt16();
            int domainOffset = reader.ReadInt32();
            // The smallest payload offset marks where the fixed header ends.
            int payloadStart = domainOffset;
            int workstationLength = reader.ReadInt16();
            int workstationMax = reader.ReadInt16();
            int workstationOffset = reader.ReadInt32();
            if (payloadStart > workstationOffset) {
              payloadStart = workstationOffset;
            }
            // Reads a version field when the reader has not yet reached that offset, or when every
            // offset is zero but bytes remain.
            if (!(reader.GetPosition() >= payloadStart && (payloadStart > 0 || !(reader.RemainingLength() > 0)))) {
              LogVersion(reader, writer);
            }
            LogString("Supplied Domain", reader, domainOffset, domainLength, domainMax, "ASCII", writer);
            LogString("Supplied Workstation", reader, workstationOffset, workstationLength, workstationMax, "ASCII", writer);
          }
        }
        else if (messageType == 3) {
          writer.wb("\u0009NTLM Message Type: Authenticate").wb("\u000D\u000A");
          int lmLength = reader.ReadInt16();
          int lmMax = reader.ReadInt16();
          int lmOffset = reader.ReadInt32();
          int payloadStart = lmOffset;
          int ntLength = reader.ReadInt16();
          int ntMax = reader.ReadInt16();
          int ntOffset = reader.ReadInt32();
          if (payloadStart > ntOffset) {
            payloadStart = ntOffset;
          }
          int domainLength = reader.ReadInt16();
          int domainMax = reader.ReadInt16();
          int domainOffset = reader.ReadInt32();
          if (payloadStart > domainOffset) {
            payloadStart = domainOffset;
          }
          int userLength = reader.ReadInt16();
          int userMax = reader.ReadInt16();
          int userOffset = reader.ReadInt32();
          if (payloadStart > userOffset) {
            payloadStart = userOffset;
          }
          int workstationLength = reader.ReadInt16();
          int workstationMax = reader.ReadInt16();
          int workstationOffset = reader.ReadInt32();
          if (payloadStart > workstationOffset) {
            payloadStart = workstationOffset;
          }
          // The session-key descriptor and flags are read only if the header extends past the five
          // descriptors. Otherwise the flags stay 0 and names decode as ASCII.
          int keyLength = 0;
          int keyMax = 0;
          int keyOffset = 0;
          int flags = 0;
          if (!(reader.GetPosition() >= payloadStart && (payloadStart > 0 || !(reader.RemainingLength() > 0)))) {
            keyLength = reader.ReadInt16();
            keyMax = reader.ReadInt16();
            keyOffset = reader.ReadInt32();
            flags = reader.ReadInt32();
            writer.wb("\u0009Flags: ").wb(ByteUtils.wt(flags)).wb("\u000D\u000A");
            if (!(reader.GetPosition() >= payloadStart && (payloadStart > 0 || !(reader.RemainingLength() > 0)))) {
              LogVersion(reader, writer);
            }
          }
          string encoding = "ASCII";
          if ((flags & 1) == 1) {
            encoding = "utf-16";
          }
          LogString("Domain Name", reader, domainOffset, domainLength, domainMax, encoding, writer);
          LogString("User", reader, userOffset, userLength, userMax, encoding, writer);
          LogString("Workstation", reader, workstationOffset, workstationLength, workstationMax, encoding, writer);
          LogBytes("LM/LMv2 Response", reader, lmOffset, lmLength, lmMax, writer);
          LogBytes("NTLM/NTLMv2 Response", reader, ntOffset, ntLength, ntMax, writer);
          LogBytes("Session Key", reader, keyOffset, keyLength, keyMax, writer);
        }
      }
      catch (Exception ex) {
        writer.wb("Log token error: " + AuthException.D(ex)).wb("\u000D\u000A");
      }
    }
    else if ((token[0] & 0x60) == 0x60) {
      writer.wb("Found GSS-API token:").wb("\u000D\u000A");
      try {
        Asn1Stream stream = new Asn1Stream(token);
        stream.Compact();
        string oid = stream.ReadOidText();
        writer.wb("\u0009OID: ").wb(oid).wb("\u000D\u000A");
        // After the SPNEGO OID, tag 160 is printed as an init token and 161 as a response token.
        if (oid != null && oid.Equals("1.3.6.1.5.5.2")) {
          writer.wb("\u0009Found SPNEGO token. ");
          stream = stream.ReadSubStream();
          if (stream.GetTagValue() == 160) {
            writer.wb("Init token (NegTokenInit):").wb("\u000D\u000A");
            stream = stream.ReadSubStream();
            while (!stream.HasMore()) {
              Asn1Stream element = stream.ReadSubStream();
              if (element.GetTagValue() == 160) {
                writer.wb("\u0009\u0009Found mech types: ").wb("\u000D\u000A");
                element = element.ReadSubStream();
                while (!element.HasMore()) {
                  writer.wb("\u0009\u0009\u0009").wb(element.ReadOidText()).wb("\u000D\u000A");
                }
              }
              else if (element.GetTagValue() == 162) {
                byte[] mechToken = element.ReadContentBytes();
                writer.wb("\u0009\u0009Found mech token, length is ").wb((object) mechToken.Length).wb(".");
                // A mech token is decoded further only if it also starts like a GSS-API token and
                // carries the Kerberos OID.
                if (mechToken.Length > 0 && (mechToken[0] & 0x60) == 0x60) {
                  Asn1Stream mechStream = new Asn1Stream(mechToken);
                  mechStream.Compact();
                  string mechOid = mechStream.ReadOidText();
                  if (mechOid != null && mechOid.Equals("1.2.840.113554.1.2.2")) {
                    writer.wb(" Kerberos ");
                    // The token type is the first of the two bytes after the OID; the second byte
                    // is read and ignored.
                    int tokenType = mechStream.ReadByte();
                    mechStream.ReadByte();
                    if (tokenType == 0x0001) {
                      writer.wb("KRB_AP_REQ token:").wb("\u000D\u000A");
                      LogKerberosToken(mechStream, writer, "\u0009\u0009\u0009");
                    }
                    else if (tokenType == 0x0002) {
                      writer.wb("KRB_AP_REP token:").wb("\u000D\u000A");
                      LogKerberosToken(mechStream, writer, "\u0009\u0009\u0009");
                    }
                    else if (tokenType == 0x0003) {
                      writer.wb("KRB_ERROR token:").wb("\u000D\u000A");
                      LogKerberosToken(mechStream, writer, "\u0009\u0009\u0009");
                    }
                    else {
                      writer.wb("Unknown type(").wb((object) tokenType).wb(")").wb("\u000D\u000A");
                    }
                  }
                  else {
                    writer.wb("\u0009\u0009Unknown mech token, OID is ").wb(mechOid).wb("\u000D\u000A");
                  }
                }
                else {
                  writer.wb("\u000D\u000A");
                }
              }
            }
          }
          else if (stream.GetTagValue() == 161) {
            writer.wb("Response token (NegTokenTarg).").wb("\u000D\u000A");
          }
          else {
            writer.wb("Unknown token type (").wb((object) stream.GetTagValue()).wb(").").wb("\u000D\u000A");
          }
        }
        else {
          writer.wb("Unknown token OID.");
        }
      }
      catch (Exception ex) {
        writer.wb("Log token error: " + AuthException.D(ex)).wb("\u000D\u000A");
      }
    }
    else {
      writer.wb("Unknown token type.").wb("\u000D\u000A");
    }
    writer.wb("\u0009Raw Data: ").wb(ToHex(token)).wb("\u000D\u000A");
    return;
  }

  /// <summary>
  /// Reads the same eight-byte layout that WriteVersion writes: two bytes, a 16-bit build, three
  /// skipped bytes, and the revision.
  /// </summary>
  private static void LogVersion(ByteBuffer2 reader, SpecWriter writer) {
    writer.wb("\u0009OS Version: Version ");
    writer.wb(reader.ReadByte());
    writer.wb('.');
    writer.wb(reader.ReadByte());
    writer.wb(" (Build ");
    writer.wb((object) reader.ReadInt16());
    writer.wb("); ");
    reader.ReadBytesExact(3);
    writer.wb("NTLM Current Revision ");
    writer.wb(reader.ReadByte()).wb("\u000D\u000A");
    return;
  }

  /// <summary>
  /// Prints nothing for a zero or negative length; otherwise it decodes the smaller of length and
  /// maxLength bytes from offset.
  /// </summary>
  private static void LogString(string label, ByteBuffer2 reader, int offset, int length, int maxLength, string encoding, SpecWriter writer) {
    if (length > 0) {
      byte[] data = reader.Slice(offset, length < maxLength ? length : maxLength);
      writer.wb("\u0009" + label + ": ").wb(GetString(data, encoding)).wb("\u000D\u000A");
    }
    return;
  }

  private static void LogBytes(string label, ByteBuffer2 reader, int offset, int length, int maxLength, SpecWriter writer) {
    if (length > 0) {
      byte[] data = reader.Slice(offset, length < maxLength ? length : maxLength);
      writer.wb("\u0009" + label + ": ").wb(ByteUtils.R(ByteUtils.D(8, data, true))).wb("\u000D\u000A");
    }
    return;
  }

  /// <summary>
  /// Reads fixed positions: pvno, the message type, then for type 14 the options, ticket version,
  /// realm, principal-name type and name parts, and the authenticator's encryption type. Types 30
  /// and others print only a label.
  /// </summary>
  private static void LogKerberosToken(Asn1Stream stream, SpecWriter writer, string indent) {
    if (!(stream != null && writer != null)) {
      return;
    }
    if (indent == null) {
      indent = "";
    }
    stream = stream.ReadSubStream();
    stream.Compact();
    Asn1Stream field = stream.ReadSubStream();
    writer.wb(indent).wb("Pvno : ").wb((object) field.ReadInteger()).wb("\u000D\u000A");
    field = stream.ReadSubStream();
    int messageType = field.ReadInteger();
    writer.wb(indent).wb("NSG Type : ");
    if (messageType == 14) {
      writer.wb("AP-REQ (14)").wb("\u000D\u000A");
      field = stream.ReadSubStream();
      writer.wb(indent).wb("APOptions: ");
      byte[] options = field.ReadContentBytes();
      if (!(options == null || options.Length < 4)) {
        // Both option bits are read from the fourth byte from the end: bit 6 for use-session-key
        // and bit 5 for mutual-required.
        writer.wb("use-session-key(").wb((options[options.Length - 4] & (1 << 6)) == (1 << 6) ? "1" : "0").wb(") ");
        writer.wb("mutual-required(").wb((options[options.Length - 4] & (1 << 5)) == (1 << 5) ? "1" : "0").wb(") ");
        writer.wb(ByteUtils.R(ByteUtils.D(8, options, true))).wb("\u000D\u000A");
      }
      else {
        writer.wb("Unknown").wb("\u000D\u000A");
      }
      field = stream.ReadSubStream();
      Asn1Stream ticket = field.ReadSubStream();
      ticket.Compact();
      field = ticket.ReadSubStream();
      writer.wb(indent).wb("Ticket: ").wb("\u000D\u000A");
      writer.wb(indent).wb("\u0009Tkt-vno: ").wb((object) field.ReadInteger()).wb("\u000D\u000A");
      field = ticket.ReadSubStream();
      writer.wb(indent).wb("\u0009Realm: ").wb(ByteUtils.ww(field.ReadContentBytes())).wb("\u000D\u000A");
      field = ticket.ReadSubStream();
      field.Compact();
      writer.wb(indent).wb("\u0009Principal Name: type(").wb((object) field.ReadSubStream().ReadInteger()).wb(")").wb("\u000D\u000A");
      field = field.ReadSubStream();
      field.Compact();
      while (!field.HasMore()) {
        writer.wb(indent).wb("\u0009\u0009Name: ").wb(ByteUtils.ww(field.ReadContentBytes())).wb("\u000D\u000A");
      }
      field = stream.ReadSubStream();
      field = field.ReadSubStream();
      field.Compact();
      writer.wb(indent).wb("Authenticator Encryption Type: ").wb((object) field.ReadInteger()).wb("\u000D\u000A");
    }
    else if (messageType == 30) {
      writer.wb("KRB-ERROR (30)").wb("\u000D\u000A");
    }
    else {
      writer.wb("Unknown (").wb((object) messageType).wb(")").wb("\u000D\u000A");
    }
    return;
  }
}
}
