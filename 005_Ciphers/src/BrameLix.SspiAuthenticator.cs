/*
 * Wraps security-support handles that callers hold as plain objects. Each public method casts them
 * to SecHandle and hands them to helper routines. Where a helper may change a handle, the method
 * writes the updated handle back through a ref parameter. GetAuthToken is the main path: it logs
 * its inputs and outputs around one token-generation call, then looks up the resulting user name
 * through GetUserName. TokenMessage and ExchangeMessage turn small length-prefixed records into
 * bytes, and TokenMessage can also be rebuilt from a PacketBuffer.
 */
using System;
                                using MelmeTro;
                                using MelmeTro.FeedOps;
using System.Data.Common;
using System.Reflection;
using System.Security.Cryptography;

namespace Ciphers {
  internal sealed class SspiAuthenticator
  {
    /// <summary>
    /// Both handles go by reference to the release routine and are stored back into the caller's
    /// objects, so callers must keep using the objects this method leaves behind.
    /// </summary>
    public static void ExchangeHandles(ref object credentials, ref object context) {
      nsoftware.Sys.Internal.Public.SecHandle credentialHandle = (nsoftware.Sys.Internal.Public.SecHandle)credentials;
      nsoftware.Sys.Internal.Public.SecHandle contextHandle = (nsoftware.Sys.Internal.Public.SecHandle)context;
      SubjectAltNameCollection.ReleaseHandles(ref credentialHandle, ref contextHandle, 'č', 326);
      credentials = credentialHandle;
      context = contextHandle;
    }

    /// <summary>
    /// Prefers the name reported by the security context and asks the credentials handle only when
    /// that name is null or empty.
    /// </summary>
    public static string GetUserName(object context, object credentials) {
      string userName = GetHandleString(context);
      if (Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(userName)) {
        userName = GetHandleName(credentials);
      }
      return userName;
    }

    /// <summary>
    /// Returns the next token of the exchange. Credentials and securityContext carry state between
    /// calls, so the caller passes back the objects this call stored in them.
    /// </summary>
    public static byte[] GetAuthToken(string auth, string remoteHost, string user, string domain, string password, byte[] inputToken, bool serverSide, ref object credentials, ref object securityContext, object schannelContext, bool extendedProtection, int flags, TextBuilder log) {
      log.AppendString("Getting authentication token (System SSPI).").AppendString("\r\n");

      try {
        log.AppendString("Parameters:").AppendString("\r\n");
        log.AppendString("\tauth=\"").AppendString(auth).AppendString("\", remote host=\"").AppendString(remoteHost).AppendString("\"");
        log.AppendString(", user=\"").AppendString(user).AppendString("\", domain=\"").AppendString(domain).AppendString("\"");
        // The password itself is never logged, only its length, or "null" when it is absent.
        log.AppendString(", password(len)=\"").AppendString(password == null ? "null" : Sha256Hash.ConcatPair<object, object>("", AtomFeedWriter3.GetStringLength<string>(password, 'Ƙ', 484), 'Ƃ', 'ǵ')).AppendString("\"");
        log.AppendString(", server side=\"").AppendObject(serverSide).AppendString("\", credentials=\"").AppendString(credentials == null ? "null" : MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(credentials, 372, 363)).AppendString("\"");
        log.AppendString(", security context=\"").AppendString(securityContext == null ? "null" : MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(securityContext, 600, 583)).AppendString("\", schannel context=\"").AppendString(schannelContext == null ? "null" : MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(schannelContext, 427, 436)).AppendString("\"");
        log.AppendString(", extended protection=\"").AppendObject(extendedProtection).AppendString("\", flags=\"").AppendObject(flags).AppendString("\"").AppendString("\r\n");
        // A missing or empty input token, as on a first call, is left out of the log but still
        // passed on.
        if (inputToken != null && inputToken.Length > 0) {
          log.AppendString("Input token - ");
          NtlmAuthenticator.LogToken(inputToken, log);
        }
        // The schannel handle also goes by reference to the helper, but only the credential and
        // context handles are written back to the caller below.
        nsoftware.Sys.Internal.Public.SecHandle credentialHandle = (nsoftware.Sys.Internal.Public.SecHandle)credentials;
        nsoftware.Sys.Internal.Public.SecHandle contextHandle = (nsoftware.Sys.Internal.Public.SecHandle)securityContext;
        nsoftware.Sys.Internal.Public.SecHandle schannelHandle = (nsoftware.Sys.Internal.Public.SecHandle)schannelContext;
        byte[] token = CertificateChoice.NtlmAuthToken<string, string, string, string, string>(auth, remoteHost, user, domain, password, inputToken, serverSide, ref credentialHandle, ref contextHandle, ref schannelHandle, extendedProtection, flags, '͈', 825) as byte[];
        if (token != null && token.Length > 0) {
          log.AppendString("Generated token - ");
          NtlmAuthenticator.LogToken(token, log);
        }
        // Uses the handles as updated by the token call, so the logged user reflects the context
        // just established; an empty name is not logged.
        string systemUser = GetUserName(contextHandle, credentialHandle);
        if (!Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(systemUser)) {
          log.AppendString("\tSystem User: ").AppendString(systemUser).AppendString("\r\n");
        }
        credentials = credentialHandle;
        securityContext = contextHandle;
        return token;
      } finally {
        // Runs from finally, so the closing log line appears even when a cast or the token call
        // throws.
        log.AppendString("Finished getting authentication token (System SSPI).").AppendString("\r\n");
      }
    }

    /// <summary>
    /// The "as byte[]" cast makes the method return null whenever the decrypt helper's result is
    /// not a byte array.
    /// </summary>
    public static byte[] DecryptBlock(object context, byte[] data, int length, ref bool complete) {
      nsoftware.Sys.Internal.Public.SecHandle handle = (nsoftware.Sys.Internal.Public.SecHandle)context;
      return SubjectAltNameCollection.Decrypt<nsoftware.Sys.Internal.Public.SecHandle>(handle, data, length, ref complete, 399, 415) as byte[];
    }

    /// <summary>
    /// Same unwrapping as DecryptBlock, for the encrypt direction; isFinal is passed through
    /// unchanged.
    /// </summary>
    public static byte[] EncryptBlock(object context, bool isFinal, byte[] data, int length) {
      nsoftware.Sys.Internal.Public.SecHandle handle = (nsoftware.Sys.Internal.Public.SecHandle)context;
      return MirorelIterator.EncryptMessage<nsoftware.Sys.Internal.Public.SecHandle>(handle, isFinal, data, length, 539, 591) as byte[];
    }

    public static string GetHandleString(object context) {
      nsoftware.Sys.Internal.Public.SecHandle handle = (nsoftware.Sys.Internal.Public.SecHandle)context;
      return HashKeyCipher.QueryContextNames<nsoftware.Sys.Internal.Public.SecHandle>(handle, 'y', '\0') as string;
    }

    public static string GetHandleName(object credentials) {
      nsoftware.Sys.Internal.Public.SecHandle handle = (nsoftware.Sys.Internal.Public.SecHandle)credentials;
      return FirewallSettings.QueryCredentials<nsoftware.Sys.Internal.Public.SecHandle>(handle, 976, 1007) as string;
    }

    /// <summary>
    /// Reads the column through the reader's ordinal indexer; seedA and seedB do not affect the
    /// result.
    /// </summary>
    internal static object ReadColumn<T0>(T0 reader, int ordinal, short seedA, short seedB) where T0 : System.Data.Common.DbDataReader {
      return reader[ordinal];
    }
  }

  internal sealed class TokenMessage
  {
    public const int Code0 = 0;
    public const int Code1 = 1;
    public const int Code2 = 2;
    public const int Code3 = 3;
    public const int Code4 = 4;
    public const int Code5 = 5;
    public const int Code6 = 6;
    public const int Code7 = 7;
    public const int Code8 = 8;
    public const int Code9 = 9;
    public const int Code10 = 10;
    public int Version = 0;
    public byte[] Payload = ProtocolConstants.EmptyBytes;

    /// <summary>
    /// The wire layout is a 16-bit version, a 16-bit length, then that many payload bytes, and the
    /// reads must follow this order.
    /// </summary>
    internal TokenMessage(PacketBuffer reader) {
      Version = reader.ReadInt16();
      // Masking with 0xFFFF makes the length unsigned, so a stored 0xFFFF means 65535 bytes rather
      // than -1.
      int length = reader.ReadInt16() & 0xFFFF;
      Payload = reader.ReadBytesOf(length);
    }

    public TokenMessage() {
      Version = 0;
    }

    public TokenMessage(int version, byte[] payload) {
      Version = version;
      Payload = payload;
    }

    public byte[] Serialize() {
      AlternatePacketBuffer buffer = new AlternatePacketBuffer();
      buffer.WriteUInt16(Version);
      // A null payload is written as length 0 with no bytes after it.
      int length = Payload == null ? 0 : Payload.Length;
      buffer.WriteUInt16(length);
      if (length > 0) {
        buffer.WriteBytes(Payload);
      }
      return buffer.ToArray() as byte[];
    }
  }

  internal sealed class ExchangeMessage
  {
    public byte[] Header;
    public byte[] Body;
    public byte[] Signature;

    /// <summary>
    /// The layout is Flags, header length, header, Sequence, body length, body, signature length,
    /// signature, with every integer 32 bits wide. A reader must take the fields in exactly this
    /// order, and null arrays are written as length 0.
    /// </summary>
    public byte[] Serialize() {
      AlternatePacketBuffer buffer = new AlternatePacketBuffer();
      buffer.WriteInt32(Flags);
      int headerLength = Header == null ? 0 : Header.Length;
      buffer.WriteInt32(headerLength);
      if (headerLength > 0) {
        buffer.WriteBytes(Header);
      }
      buffer.WriteInt32(Sequence);
      int bodyLength = Body == null ? 0 : Body.Length;
      buffer.WriteInt32(bodyLength);
      if (bodyLength > 0) {
        buffer.WriteBytes(Body);
      }
      int signatureLength = Signature == null ? 0 : Signature.Length;
      buffer.WriteInt32(signatureLength);
      if (signatureLength > 0) {
        buffer.WriteBytes(Signature);
      }
      return buffer.ToArray() as byte[];
    }

    public int Flags = 0;
    public int Sequence = 0;

    /// <summary>
    /// seedA and seedB are ignored; the result is Enum.IsDefined for the given type and value.
    /// </summary>
    internal static bool IsDefinedValue<T0, T1>(T0 enumType, T1 value, int seedA, int seedB) where T0 : System.Type {
      return System.Enum.IsDefined(enumType, value);
    }

    /// <summary>
    /// The password goes through an as-cast, so any T0 that is not a string reaches the export call
    /// as null.
    /// </summary>
    internal static bool ExportPfxStore<T0>(System.IntPtr store, nsoftware.Sys.Internal.Public.CRYPT_BLOB pfx, T0 password, uint flags, int seedA, char seedB) where T0 : class {
      return nsoftware.Sys.Internal.Public.WinSSL.PFXExportCertStore(store, pfx, password as string, flags);
    }
  }
}
