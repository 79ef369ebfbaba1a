/*
 * Wraps a JwsSigner behind flat get and set methods that turn enum codes into names and back, and
 * expose the signer's certificate, log entry list, payload, key, header and output settings. The
 * constructor creates the signer, passing this object in, and loads defaults. Signer callbacks
 * then arrive through the IJwsListener members, go to the virtual On* methods, and from there to
 * the IEventSink2 kept in state, if one is set. Setters and operations catch OpmlException and
 * rethrow it wrapped in CryptoWrapperException, while most plain getters let signer exceptions
 * pass unwrapped. Members that reach the signer go through state.Source, which Dispose sets to
 * null.
 */
using System;

namespace Asn1Codec
{
  #region Jwt
  public class JwtKeyWrapper : IJwsListener, IDisposable
  {
    /// <summary>
    /// Signer errors become OnLogMessage calls with the same code and text.
    /// </summary>
    void IJwsListener.OnError(int errorCode, string description) { this.OnLogMessage(errorCode, description); }
    /// <summary>
    /// Header parameter callbacks map to OnStatusChanged, passing name, value and kind in that
    /// order.
    /// </summary>
    void IJwsListener.OnHeaderParam(string name, string value, int kind) { this.OnStatusChanged(name, value, kind); }
    /// <summary>
    /// Claims map to OnNotify as name and value.
    /// </summary>
    void IJwsListener.OnClaim(string name, string value) { this.OnNotify(name, value); }
    #region Enums

    /// <summary>Value <c>0</c>: HS256 </summary>
    public const int Hs256 = 0;/// <summary>Value <c>1</c>: HS384 </summary>
    /// <summary>
    /// These codes, from Hs256 as 0 up to None as 12, must stay in step with the switch in
    /// GetAlgorithmName and the table in SetAlgorithmByName, which use the same numbers.
    /// </summary>
    public const int Hs384 = 1;/// <summary>Value <c>2</c>: HS512 </summary>
    public const int Hs512 = 2;/// <summary>Value <c>3</c>: RS256 </summary>
    public const int Rs256 = 3;/// <summary>Value <c>4</c>: RS384 </summary>
    public const int Rs384 = 4;/// <summary>Value <c>5</c>: RS512 </summary>
    public const int Rs512 = 5;/// <summary>Value <c>6</c>: ES256 </summary>
    public const int Es256 = 6;/// <summary>Value <c>7</c>: ES384 </summary>
    public const int Es384 = 7;/// <summary>Value <c>8</c>: ES512 </summary>
    public const int Es512 = 8;/// <summary>Value <c>9</c>: PS256 </summary>
    public const int Ps256 = 9;/// <summary>Value <c>10</c>: PS384 </summary>
    public const int Ps384 = 10;/// <summary>Value <c>11</c>: PS512 </summary>
    public const int Ps512 = 11;/// <summary>Value <c>12</c>: NONE </summary>
    public const int None = 12;
    #endregion

    #region Fields

    /// <summary>
    /// Source holds the signer and Template holds the event sink; every signer call and every event
    /// forward goes through this one instance.
    /// </summary>
    private HtmlFeedFormatter.FeedState state;
    #endregion

    #region Methods

    /// <summary>
    /// Same as passing a null sink: events are dropped until SetEventSink sets one.
    /// </summary>
    public JwtKeyWrapper() : this((IEventSink2) null)
    {
    }

    public JwtKeyWrapper(IEventSink2 baseobj)
    {
      state = new HtmlFeedFormatter.FeedState();
      this.state.Source = null;
      this.state.Template = null;
      this.state.Template = baseobj;
      // Each default goes through the signer's own setter: algorithm 0 (HS256), an empty compact
      // string, a zero-length payload and key, an empty header value, an empty string to
      // ToCharSequence, and overwrite off. An OpmlException from any step never escapes the
      // constructor, but the steps after it are skipped. If JwsSigner's constructor is the one
      // that threw, Source stays null.
      try
      {
        // This wrapper is passed as both arguments; because it is an IJwsListener, this is how
        // signer callbacks can reach the members above.
        this.state.Source = new JwsSigner(this, this);
        this.state.Source.SetAlgorithm(0);
        this.state.Source.SetCompact("");
        this.state.Source.SetPayload(new byte[0]);
        this.state.Source.SetKey(new byte[0]);
        this.state.Source.SetHeaderValue("");
        this.state.Source.ToCharSequence("");
        this.state.Source.SetOverwrite(false);
      }
      catch (OpmlException)
      {
      }
    }

    /// <summary>Releases all resources used by this object.</summary>
    public void Dispose()
    {
      // The null check and reset make a second Dispose a no-op; after Dispose, members that use
      // state.Source throw NullReferenceException.
      if (this.state.Source != null)
      {
        this.state.Source.Dispose();
        this.state.Source = null;
      }
    }

    /// <summary>
    /// The sink can be replaced at any time; null stops forwarding, because the On* methods check
    /// for it.
    /// </summary>
    public void SetEventSink(IEventSink2 value)
    {
      this.state.Template = value;
    }

    /// <summary>
    /// Returns the raw code with no range check and no exception wrapping; GetAlgorithmName gives
    /// the text form.
    /// </summary>
    public int GetAlgorithmCode()
    {
      return this.state.Source.GetAlgorithm();
    }

    public string GetAlgorithmName()
    {
      try
      {
        // GetAlgorithmCode sits inside the try, so an OpmlException from the signer is wrapped as
        // well.
        int num = GetAlgorithmCode();

        // Example: a code of 9 returns "PS256", while a code such as 13 or -1 falls to default.
        switch (num)
        {
          case 0:
            return "HS256";
          case 1:
            return "HS384";

          case 2:
            return "HS512";

          case 3:
            return "RS256";

          case 4:
            return "RS384";

          case 5:
            return "RS512";

          case 6:
            return "ES256";

          case 7:
            return "ES384";

          case 8:
            return "ES512";

          case 9:
            return "PS256";

          case 10:
            return "PS384";

          case 11:
            return "PS512";

          case 12:
            return "NONE";

          default:
            // The OpmlException built here is caught just below and rethrown as
            // CryptoWrapperException, so callers see only the wrapper type.
            throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)num, "' is invalid.", '\u022E', '\u0227'));
        }
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetAlgorithmCode(int value)
    {
      try
      {
        // The value goes straight to the signer, so any range check is the signer's; an
        // OpmlException it raises reaches callers as CryptoWrapperException.
        this.state.Source.SetAlgorithm(value);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetAlgorithmByName(string value)
    {
      try
      {
        // A null name is rejected before NormalizeName or the lookup sees it, and it ends as
        // CryptoWrapperException like the other failures here.
        if (value == null)
        {
          throw new OpmlException("The Enum string value can't be null.");
        }

        // Only a string result from NormalizeName goes on to the lookup; any other result falls
        // through to the invalid-value error below.
        object normalized = MelmeTro.unauth_rst.NormalizeName<string>(value, 486, 432);
        if (normalized is string)
        {
          // The name-to-code table is built on first use and kept in the static EnumCache.Tf, so
          // later calls on any instance reuse it.
          if (EnumCache.Tf == null)
          {
            var dictionary = new System.Collections.Generic.Dictionary<string, int>(13)
            {
                {"HS256", 0},
                {"HS384", 1},
                {"HS512", 2},
                {"RS256", 3},
                {"RS384", 4},
                {"RS512", 5},
                {"ES256", 6},
                {"ES384", 7},
                {"ES512", 8},
                {"PS256", 9},
                {"PS384", 10},
                {"PS512", 11},
                {"NONE", 12}
            };
            EnumCache.Tf = dictionary;
          }
          int num;

          // The default string comparer is ordinal and case-sensitive, so the normalized text must
          // match a key exactly. Example: "ES384" finds 7 and SetAlgorithmCode(7) runs.
          if (EnumCache.Tf.TryGetValue(((string) normalized), out num))
          {
            // Each case hands the found code to SetAlgorithmCode and returns; a code with no case
            // would fall through to the error, but every table entry has a case.
            switch (num)
            {
              case 0:
                SetAlgorithmCode(0);
                return;

              case 1:
                SetAlgorithmCode(1);
                return;

              case 2:
                SetAlgorithmCode(2);
                return;

              case 3:
                SetAlgorithmCode(3);
                return;

              case 4:
                SetAlgorithmCode(4);
                return;

              case 5:
                SetAlgorithmCode(5);
                return;

              case 6:
                SetAlgorithmCode(6);
                return;

              case 7:
                SetAlgorithmCode(7);
                return;

              case 8:
                SetAlgorithmCode(8);
                return;

              case 9:
                SetAlgorithmCode(9);
                return;

              case 10:
                SetAlgorithmCode(10);
                return;

              case 11:
                SetAlgorithmCode(11);
                return;

              case 12:
                SetAlgorithmCode(12);
                return;
            }
          }
        }
        // The message quotes the caller's original value, not the normalized one.
        throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", value, "' is invalid.", '\u033B', 791));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void ClearKeyData()
    {
      try
      {
        // Passes null as the certificate, whereas SetEmptyValue passes a new default
        // CertificateHolder, which is a different value.
        this.state.Source.SetCertificate((CertificateHolder) null);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetEmptyValue()
    {
      try
      {
        this.state.Source.SetCertificate(new CertificateHolder());
      }
      catch (OpmlException c)
      {
        var ex = c;
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// This and the following Set methods each build a fresh CertificateHolder from their arguments
    /// and hand it to SetCertificate; each WithFlag variant only adds the trailing bool to the
    /// matching constructor.
    /// </summary>
    public void SetBoolValue(bool isEmpty)
    {
      try
      {
        this.state.Source.SetCertificate(new CertificateHolder(isEmpty));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetStringValue(string payload)
    {
      try
      {
        this.state.Source.SetCertificate(new CertificateHolder(payload));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetStringValueWithFlag(string payload, bool representation)
    {
      try
      {
        this.state.Source.SetCertificate(new CertificateHolder(payload, representation));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetBytesValue(byte[] value)
    {
      try
      {
        // A non-null array goes through EncryptingStream.CloneValue before the holder receives it;
        // null is passed on as null.
        this.state.Source.SetCertificate(new CertificateHolder(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 497, 438) : null));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetBytesValueWithFlag(byte[] value, bool representation)
    {
      try
      {
        this.state.Source.SetCertificate(new CertificateHolder(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 197, 130) : null, representation));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetIdentifiedValue(int payloadItemType, string customKey, string name, string value)
    {
      try
      {
        this.state.Source.SetCertificate(new CertificateHolder(payloadItemType, customKey, name, value));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetIdentifiedValueWithFlag(int payloadItemType, string customKey, string name, string value, bool isTop)
    {
      try
      {
        this.state.Source.SetCertificate(new CertificateHolder(payloadItemType, customKey, name, value, isTop));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetIdentifiedBytesValue(int payloadItemType, string customKey, string name, byte[] value)
    {
      try
      {
        this.state.Source.SetCertificate(new CertificateHolder(payloadItemType, customKey, name, value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 705, 646) : null));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetIdentifiedBytesValueWithFlag(int payloadItemType, string customKey, string name, byte[] value, bool isTop)
    {
      try
      {
        this.state.Source.SetCertificate(new CertificateHolder(payloadItemType, customKey, name, value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 760, 703) : null, isTop));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetBytesIdentifiedValue(int payloadItemType, byte[] customKey, string name, string value)
    {
      try
      {
        // Here the customKey array, not the value, goes through CloneValue; name and value pass as
        // given.
        this.state.Source.SetCertificate(new CertificateHolder(payloadItemType, customKey != null ? (byte[])EncryptingStream.CloneValue<System.Array>(customKey, 722, 661) : null, name, value));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetBytesIdentifiedValueWithFlag(int payloadItemType, byte[] customKey, string name, string value, bool isTop)
    {
      try
      {
        this.state.Source.SetCertificate(new CertificateHolder(payloadItemType, customKey != null ? (byte[])EncryptingStream.CloneValue<System.Array>(customKey, 158, 217) : null, name, value, isTop));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetBytePairValue(int payloadItemType, byte[] customKey, string name, byte[] value)
    {
      try
      {
        // Each array is passed through CloneValue only when it is non-null, so either one may be
        // null on its own.
        this.state.Source.SetCertificate(new CertificateHolder(payloadItemType, customKey != null ? (byte[])EncryptingStream.CloneValue<System.Array>(customKey, 275, 340) : null, name, value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 911, 968) : null));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetBytePairValueWithFlag(int payloadItemType, byte[] customKey, string name, byte[] value, bool isTop)
    {
      try
      {
        this.state.Source.SetCertificate(new CertificateHolder(payloadItemType, customKey != null ? (byte[])EncryptingStream.CloneValue<System.Array>(customKey, 788, 851) : null, name, value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 631, 560) : null, isTop));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetStringResult()
    {
      // This getter and the similar ones below have no try/catch, so signer exceptions pass
      // unwrapped. If GetCertificate returns null, as it may after ClearKeyData, the call throws
      // NullReferenceException.
      return this.state.Source.GetCertificate().Wc();
    }

    public byte[] GetBytesResult()
    {
      return this.state.Source.GetCertificate().P();
    }

    /// <summary>
    /// Unlike the certificate setters, the SetResult methods call into the holder GetCertificate
    /// returns instead of replacing it.
    /// </summary>
    public void SetResultBytes(byte[] value)
    {
      try
      {
        this.state.Source.GetCertificate().K(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 281, 350) : null);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetResultByteRange(byte[] value, int offset, int count)
    {
      try
      {
        // value, offset and count are passed as given to BufferHelper.F, and its result is handed
        // to K.
        this.state.Source.GetCertificate().K(BufferHelper.F(value, offset, count));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetResultText(string value)
    {
      try
      {
        // The string passes through BufferHelper.Ux before K, the same target the two byte setters
        // above use.
        this.state.Source.GetCertificate().K(BufferHelper.Ux(value));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetResultChars()
    {
      return this.state.Source.GetCertificate().Wo();
    }

    public string GetResultObject()
    {
      return this.state.Source.GetCertificate().WB();
    }

    public void SetResultIdentifier(string value)
    {
      try
      {
        this.state.Source.GetCertificate().l(value);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetResultName()
    {
      return this.state.Source.GetCertificate().Tg();
    }

    public string GetResultCopy()
    {
      return this.state.Source.GetCertificate().WP();
    }

    public string GetResultValue()
    {
      return this.state.Source.GetCertificate().TQ();
    }

    public bool GetResultFlag()
    {
      return this.state.Source.GetCertificate().Wz();
    }

    public string GetResultLabel()
    {
      return this.state.Source.GetCertificate().WF();
    }

    public string GetResultEnumerable()
    {
      return this.state.Source.GetCertificate().TW();
    }

    public string GetResultTextValue()
    {
      return this.state.Source.GetCertificate().TB();
    }

    public void AppendResultText(string value)
    {
      try
      {
        this.state.Source.GetCertificate().J(value);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public int GetResultCount()
    {
      return this.state.Source.GetCertificate().Tm();
    }

    public string GetResultTag()
    {
      return this.state.Source.GetCertificate().Ta();
    }

    public string GetResultAlias()
    {
      return this.state.Source.GetCertificate().Tc();
    }

    public byte[] GetResultBuffer()
    {
      return this.state.Source.GetCertificate().c();
    }

    /// <summary>
    /// AppendResultBytes, AppendResultByteRange and AppendResultText2 all feed the holder's c
    /// overload that takes a byte array, just as the SetResult methods feed K.
    /// </summary>
    public void AppendResultBytes(byte[] value)
    {
      try
      {
        this.state.Source.GetCertificate().c(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 326, 257) : null);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void AppendResultByteRange(byte[] value, int offset, int count)
    {
      try
      {
        this.state.Source.GetCertificate().c(BufferHelper.F(value, offset, count));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void AppendResultText2(string value)
    {
      try
      {
        this.state.Source.GetCertificate().c(BufferHelper.Ux(value));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetResultComparable()
    {
      return this.state.Source.GetCertificate().o();
    }

    public void SetKeyText(string value)
    {
      try
      {
        this.state.Source.GetCertificate().F(value);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// Returns the raw code unwrapped; GetStoreKindName maps it to text.
    /// </summary>
    public int GetStoreKind()
    {
      return this.state.Source.GetCertificate().r();
    }

    public string GetStoreKindName()
    {
      try
      {
        int num = GetStoreKind();

        // Example: 6 returns "PEMKEY_FILE" and 13 returns "SSHPUBLIC_KEY_FILE"; codes outside 0 to
        // 17 throw and are wrapped below.
        switch (num)
        {
          case 0:
            return "USER";
          case 1:
            return "MACHINE";

          case 2:
            return "PFXFILE";

          case 3:
            return "PFXBLOB";

          case 4:
            return "JKSFILE";

          case 5:
            return "JKSBLOB";

          case 6:
            return "PEMKEY_FILE";

          case 7:
            return "PEMKEY_BLOB";

          case 8:
            return "PUBLIC_KEY_FILE";

          case 9:
            return "PUBLIC_KEY_BLOB";

          case 10:
            return "SSHPUBLIC_KEY_BLOB";

          case 11:
            return "P7BFILE";

          case 12:
            return "P7BBLOB";

          case 13:
            return "SSHPUBLIC_KEY_FILE";

          case 14:
            return "PPKFILE";

          case 15:
            return "PPKBLOB";

          case 16:
            return "XMLFILE";

          case 17:
            return "XMLBLOB";

          default:
            throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)num, "' is invalid.", '\u0347', '\u034E'));
        }
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetStoreKind(int value)
    {
      try
      {
        // The code goes to the holder as given, with no range check here; SetStoreKindByName only
        // ever passes codes from its table.
        this.state.Source.GetCertificate().a(value);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetStoreKindByName(string value)
    {
      try
      {
        if (value == null)
        {
          throw new OpmlException("The Enum string value can't be null.");
        }

        object normalized = MelmeTro.unauth_rst.NormalizeName<string>(value, 427, 509);
        if (normalized is string)
        {
          // This table is built once into the static EnumCache.Tz, separate from the algorithm
          // table. Its 18 entries give codes 0 to 17, matching GetStoreKindName.
          if (EnumCache.Tz == null)
          {
            var dictionary = new System.Collections.Generic.Dictionary<string, int>(18)
            {
                {"USER", 0},
                {"MACHINE", 1},
                {"PFXFILE", 2},
                {"PFXBLOB", 3},
                {"JKSFILE", 4},
                {"JKSBLOB", 5},
                {"PEMKEY_FILE", 6},
                {"PEMKEY_BLOB", 7},
                {"PUBLIC_KEY_FILE", 8},
                {"PUBLIC_KEY_BLOB", 9},
                {"SSHPUBLIC_KEY_BLOB", 10},
                {"P7BFILE", 11},
                {"P7BBLOB", 12},
                {"SSHPUBLIC_KEY_FILE", 13},
                {"PPKFILE", 14},
                {"PPKBLOB", 15},
                {"XMLFILE", 16},
                {"XMLBLOB", 17}
            };
            EnumCache.Tz = dictionary;
          }
          int num;

          // Example: "PFXBLOB" finds 3 and SetStoreKind(3) runs, but "pfxblob" finds nothing
          // unless NormalizeName changed its case.
          if (EnumCache.Tz.TryGetValue(((string) normalized), out num))
          {
            switch (num)
            {
              case 0:
                SetStoreKind(0);
                return;

              case 1:
                SetStoreKind(1);
                return;

              case 2:
                SetStoreKind(2);
                return;

              case 3:
                SetStoreKind(3);
                return;

              case 4:
                SetStoreKind(4);
                return;

              case 5:
                SetStoreKind(5);
                return;

              case 6:
                SetStoreKind(6);
                return;

              case 7:
                SetStoreKind(7);
                return;

              case 8:
                SetStoreKind(8);
                return;

              case 9:
                SetStoreKind(9);
                return;

              case 10:
                SetStoreKind(10);
                return;

              case 11:
                SetStoreKind(11);
                return;

              case 12:
                SetStoreKind(12);
                return;

              case 13:
                SetStoreKind(13);
                return;

              case 14:
                SetStoreKind(14);
                return;

              case 15:
                SetStoreKind(15);
                return;

              case 16:
                SetStoreKind(16);
                return;

              case 17:
                SetStoreKind(17);
                return;
            }
          }
        }
        // As with algorithms, the error quotes the value the caller supplied.
        throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", value, "' is invalid.", '\u02A0', 652));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetStoreValue()
    {
      return this.state.Source.GetCertificate().Wx();
    }

    /// <summary>
    /// Like the result setters, the store setters change the current holder rather than replace it,
    /// and they wrap OpmlException.
    /// </summary>
    public void SetStoreValue(string value)
    {
      try
      {
        this.state.Source.GetCertificate().Y(value);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetStoreEnumerable()
    {
      return this.state.Source.GetCertificate().WT();
    }

    public string GetStoreText()
    {
      return this.state.Source.GetCertificate().TE();
    }

    public string GetStoreObject()
    {
      return this.state.Source.GetCertificate().TD();
    }

    public string GetStoreComparable()
    {
      return this.state.Source.GetCertificate().To();
    }

    public string GetStoreData()
    {
      return this.state.Source.GetCertificate().Tr();
    }

    public void SetStoreText(string value)
    {
      try
      {
        this.state.Source.GetCertificate().o(value);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public int GetStoreHandle()
    {
      return this.state.Source.GetCertificate().TH();
    }

    public void SetStoreHandle(int value)
    {
      try
      {
        this.state.Source.GetCertificate().P(value);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetStoreLabel()
    {
      return this.state.Source.GetCertificate().Tu();
    }

    /// <summary>
    /// The list methods work on the ArrayList from GetLogEntries. The Add methods put StringPair
    /// entries into it, and the item accessors cast entries back to StringPair, so an entry of
    /// another type gives InvalidCastException. Removal, clearing, adding and counting are not
    /// wrapped.
    /// </summary>
    public void RemoveListItem(int Index)
    {
      MelmeTro.includes.signup_rst.RemoveEntryAt<System.Collections.ArrayList>(this.state.Source.GetLogEntries(), Index, 'ˢ', 717);
    }

    public void ClearList()
    {
      TableInfoCollection.ClearList<System.Collections.ArrayList>(this.state.Source.GetLogEntries(), 526, 553);
    }

    /// <summary>
    /// Adds a StringPair made with its parameterless constructor; the next two methods pass their
    /// arguments to the other constructors in the order given.
    /// </summary>
    public void AddEmptyListItem()
    {
      EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.state.Source.GetLogEntries(), new StringPair(), 647, 'ʑ');
    }

    public void AddListItem(string TypeTag, string Name)
    {
      EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.state.Source.GetLogEntries(), new StringPair(TypeTag, Name), 891, '\u036D');
    }

    public void AddListItemWithIndex(string TypeTag, string Name, int IsTop)
    {
      EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.state.Source.GetLogEntries(), new StringPair(TypeTag, Name, IsTop), 97, 'w');
    }

    public int GetListCount()
    {
      return ColumnVisitor.CountItems<System.Collections.ArrayList>(this.state.Source.GetLogEntries(), 'ȅ', 'ɪ');
    }

    public int GetListItemIndex(int Index)
    {
      // The list getters return StringPair values unwrapped; only the list setters below turn
      // OpmlException into CryptoWrapperException.
      return ((StringPair)FileAttachment.GetListItem<System.Collections.ArrayList>(this.state.Source.GetLogEntries(), Index, 'ā', 356)).GetCount();
    }

    public void SetListItemIndex(int Index, int paramInfo)
    {
      try
      {
        ((StringPair)FileAttachment.GetListItem<System.Collections.ArrayList>(this.state.Source.GetLogEntries(), Index, '\u00AD', 200)).SetCount(paramInfo);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetListItemValue(int Index)
    {
      return ((StringPair)FileAttachment.GetListItem<System.Collections.ArrayList>(this.state.Source.GetLogEntries(), Index, '\u0016', 115)).GetRoot();
    }

    public void SetListItemValue(int Index, string paramInfo)
    {
      try
      {
        ((StringPair)FileAttachment.GetListItem<System.Collections.ArrayList>(this.state.Source.GetLogEntries(), Index, 'ͻ', 798)).SetFirstValue(paramInfo);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetListItemText(int Index)
    {
      return ((StringPair)FileAttachment.GetListItem<System.Collections.ArrayList>(this.state.Source.GetLogEntries(), Index, 'Ų', 279)).GetSecondValue();
    }

    public void SetListItemText(int Index, string paramInfo)
    {
      try
      {
        ((StringPair)FileAttachment.GetListItem<System.Collections.ArrayList>(this.state.Source.GetLogEntries(), Index, '˃', 678)).SetSecondValue(paramInfo);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetDataValue()
    {
      // Returns the string from the signer's IsSecurityBypassed; SetDataText writes through
      // SetCompact instead.
      return this.state.Source.IsSecurityBypassed();
    }

    public void SetDataText(string value)
    {
      try
      {
        this.state.Source.SetCompact(value);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public byte[] GetDataBytes()
    {
      // Returns the bytes from IsWindowsPlatform; the three setters below all write through
      // SetPayload.
      return this.state.Source.IsWindowsPlatform();
    }

    public void SetDataBytes(byte[] value)
    {
      try
      {
        this.state.Source.SetPayload(value);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetDataByteRange(byte[] value, int offset, int count)
    {
      try
      {
        this.state.Source.SetPayload(BufferHelper.F(value, offset, count));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetDataEncoded(string value)
    {
      try
      {
        // The signer's charset is read at call time and passed to TextBytes.F along with the
        // string, so a payload already set keeps its bytes even if the charset changes later.
        this.state.Source.SetPayload(TextBytes.F(value, this.state.Source.GetCharset()));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public byte[] GetDataBuffer()
    {
      // Returns the bytes from GetTimeout2; the matching setters below write through SetKey.
      return this.state.Source.GetTimeout2();
    }

    public void SetDataBuffer(byte[] value)
    {
      try
      {
        this.state.Source.SetKey(value);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetDataBufferRange(byte[] value, int offset, int count)
    {
      try
      {
        this.state.Source.SetKey(BufferHelper.F(value, offset, count));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetDataBufferEncoded(string value)
    {
      try
      {
        // Works like SetDataEncoded, but the bytes become the key instead of the payload.
        this.state.Source.SetKey(TextBytes.F(value, this.state.Source.GetCharset()));
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetDataString()
    {
      return this.state.Source.GetHeaderValue();
    }

    public void SetDataString(string value)
    {
      try
      {
        this.state.Source.SetHeaderValue(value);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetDataName()
    {
      // GetOutputFile is read here, while SetDataName writes through ToCharSequence.
      return this.state.Source.GetOutputFile();
    }

    public void SetDataName(string value)
    {
      try
      {
        this.state.Source.ToCharSequence(value);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public byte[] GetDataObject()
    {
      return this.state.Source.GetOutputBuffer();
    }

    public bool GetDataFlag()
    {
      return this.state.Source.GetOverwrite();
    }

    public void SetDataFlag(bool value)
    {
      try
      {
        this.state.Source.SetOverwrite(value);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetDataPair(string UniversalResourceId, string CertEffectiveDate, int CertExpirationDate)
    {
      try
      {
        // Passes the three arguments unchanged to AddLogEntry, in the order given.
        this.state.Source.AddLogEntry(UniversalResourceId, CertEffectiveDate, CertExpirationDate);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetDataComparable(string Keyname)
    {
      string sy;

      try
      {
        // Unlike most getters this lookup is wrapped, so a failed query for Keyname reaches
        // callers as CryptoWrapperException.
        sy = this.state.Source.QueryProperty(Keyname);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
      return sy;
    }

    public void ResetSigner()
    {
      try
      {
        // Calls the signer's Deserialize; any OpmlException surfaces as CryptoWrapperException.
        this.state.Source.Deserialize();
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void FinalizeSigning()
    {
      try
      {
        // GetSyncRoot is called only for its effect, and any result is discarded.
        this.state.Source.GetSyncRoot();
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetDataStream(System.IO.Stream stream)
    {
      try
      {
        // The cast needs a StreamAdapter. A plain Stream gives InvalidCastException, which this
        // catch does not handle, while null casts to null and is passed on.
        this.state.Source.SetOutputStream((StreamAdapter) stream);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetDataStreamAsync(System.IO.Stream stream)
    {
      try
      {
        // Same cast rule as SetDataStream, but this stream goes to SetInputStream.
        this.state.Source.SetInputStream((StreamAdapter) stream);
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void ApplySigning()
    {
      try
      {
        // Runs the signer's Sign with the settings made through the setters above.
        this.state.Source.Sign();
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    public void ResetSigningState()
    {
      try
      {
        // Calls the signer's Verify; an OpmlException from it surfaces as CryptoWrapperException.
        this.state.Source.Verify();
      }
      catch (OpmlException ex1)
      {
        OpmlException ex = ex1;
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// Virtual so a subclass can intercept the event. This base version forwards it to the sink in
    /// state.Template and drops it when no sink is set.
    /// </summary>
    public virtual void OnLogMessage(int StatusCode, string Description)
    {
      if (state.Template != null)
      {
        state.Template.OnLogMessage(StatusCode, Description);
      }
    }

    public virtual void OnStatusChanged(string Description, string TypeName, int ErrorCode)
    {
      // Same forwarding rule: no sink means the event is dropped.
      if (state.Template != null)
      {
        state.Template.OnStatusChanged(Description, TypeName, ErrorCode);
      }
    }

    public virtual void OnNotify(string EventName, string EventMessage)
    {
      // Same forwarding rule, for notifications.
      if (state.Template != null)
      {
        state.Template.OnNotify(EventName, EventMessage);
      }
    }
    #endregion
  }
  #endregion
}
