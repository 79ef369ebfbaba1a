/*
 * Wraps two stream-backed cipher engines, PlainStream in BlockCipher and SignStream in
 * SymmetricCipher2, behind a getter/setter API, and adds listener base classes whose callbacks do
 * nothing by default. Each wrapper owns one engine in its impl field and pushes a fixed list of
 * defaults into it at construction. After that, every member forwards to one engine property or
 * operation. Setters and operations turn an OpmlException from the engine into a
 * CryptoWrapperException, while most getters pass engine values straight through. Mode and padding
 * are exposed both as integer indexes and as names, converted by switch tables and name lookups.
 * The Notify methods pass status and progress to the listener only when one is set.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Asn1Codec {

    public abstract partial class SymmetricCipherBase2 : CipherListener {
		/// <summary>
		/// Empty default, so a subclass overrides only the callbacks it needs.
		/// </summary>
		public virtual void OnStatusReport(int statusCode, string description) { }

		/// <summary>
		/// Receives a byte count and a percentage; it does nothing unless overridden.
		/// </summary>
		public virtual void OnCountReport(long bytesTransferred, int percentDone) { }

		/// <summary>
		/// Protected, so only subclasses can construct this base.
		/// </summary>
		protected SymmetricCipherBase2() { }

		/// <summary>
		/// Passes certContext, propertyId, data and dataLength to the WinSSL certificate-context
		/// property call and returns its result unchanged. dataLength is passed by ref, so after
		/// the call it holds whatever the callee wrote back.
		/// </summary>
		internal static bool GetCertificateProperty(IntPtr certContext, int propertyId, IntPtr data, ref int dataLength, char seed, int key) {
			return nsoftware.Sys.Internal.Public.WinSSL.CertGetCertificateContextProperty(certContext, propertyId, data, ref dataLength);
		}
  }

  /// <summary>
  /// All state lives in the PlainStream held in impl plus the listener. Every public member reads
  /// or writes one engine property or runs one engine operation.
  /// </summary>
  public class BlockCipher : CipherEngineBase, IBlockCipher2, IDisposable {
      /// <summary>
      /// Indexes taken by SetModeIndex and returned by GetModeIndex. GetModeName and SetModeName
      /// translate them to and from CBC, ECB, OFB, CFB, CTS, 8OFB, GCM and 8CFB, in that order.
      /// </summary>
      public const int
        ModeCbc = 0,
        ModeEcb = 1,
        ModeOfb = 2,
        ModeCfb = 3,
        ModeCts = 4,
        Mode8Ofb = 5,
        ModeGcm = 6,
        Mode8Cfb = 7;

      /// <summary>
      /// Indexes stored by SetPaddingIndex. GetPaddingName and SetPaddingName map 0 to 4 to PKCS7,
      /// ZEROS, NONE, ANSIX923 and ISO10126, and back.
      /// </summary>
      public const int
        PaddingPkcs7 = 0,
        PaddingZeros = 1,
        PaddingNone = 2,
        PaddingAnsiX923 = 3,
        PaddingIso10126 = 4;

    /// <summary>
    /// Chains to the listener constructor with no listener, so Notify calls do nothing until
    /// SetListener supplies one.
    /// </summary>
    public BlockCipher() : this((CipherListener)null) {}
	/// <summary>
	/// Engine that does all the work; it is set to null by Dispose.
	/// </summary>
	private PlainStream impl = null;
      /// <summary>
      /// Target of NotifyStatus and NotifyProgress; it may be null.
      /// </summary>
      private CipherListener listener = null;

      public BlockCipher(CipherListener eventSink) {
        listener = eventSink;

        // Defaults are written in a fixed order: mode 0 (CBC), then empty text, key, IV and
        // buffer, empty label and alias, Authenticated false, padding 0 (PKCS7) and Final false.
        // These match the wrapper setters one for one. An OpmlException from any step is
        // swallowed, so the constructor does not throw it, but the defaults after the failing step
        // are not written.
        try {
          impl = new PlainStream(this,this);
          impl.SetCipherMode(0);
          impl.ParseInteger("");
          impl.SetKeyMaterial(new byte[0]);
          impl.SetResult(new byte[0]);
          impl.SetKey(new byte[0]);
          impl.SetSalt("");
          impl.QueryProperty("");
          impl.SetOverwrite(false);
          impl.SetPaddingIndex(0);
          impl.SetBufferedMode(false);
        } catch(OpmlException) {
        }
      }

    /// <summary>
    /// Releases the engine and clears the reference, so a second Dispose does nothing. Members that
    /// use impl have no engine afterwards, so this call comes last.
    /// </summary>
    public void Dispose()  {
      if(impl != null) {
        impl.Dispose();
        impl = null;
      }
    }

      /// <summary>
      /// Can be called at any time to swap listeners; passing null stops event delivery.
      /// </summary>
      public void SetListener(CipherListener eventSink) {
        listener = eventSink;
      }

      /// <summary>
      /// Reads the mode index straight from the engine. Unlike the setters, it does not convert an
      /// OpmlException.
      /// </summary>
      public int GetModeIndex() {
        return impl.ThrowPendingErrors();
      }

      /// <summary>
      /// Converts the index to a name through the switch; for example, index 6 gives "GCM". An
      /// index outside 0 to 7 raises an OpmlException, which the catch below rewraps.
      /// </summary>
      public string GetModeName() {
        string ret;
        try {
          int i = GetModeIndex();
          switch (i) {
            case 0: { ret = "CBC"; break; }
            case 1: { ret = "ECB"; break; }
            case 2: { ret = "OFB"; break; }
            case 3: { ret = "CFB"; break; }
            case 4: { ret = "CTS"; break; }
            case 5: { ret = "8OFB"; break; }
            case 6: { ret = "GCM"; break; }
            case 7: { ret = "8CFB"; break; }
            default: { throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)i, "' is invalid.", 'Ɂ', 'Ɉ')); }
          }
        }
        catch(OpmlException ex) {
          // The original exception is handed to the wrapper's constructor rather than dropped.
          throw new CryptoWrapperException(ex);
        }
        return ret;
      }

      /// <summary>
      /// The index is passed unchanged; any range check belongs to the engine, and its
      /// OpmlException is rewrapped here.
      /// </summary>
      public void SetModeIndex(int val) {
        try {
          impl.SetCipherMode(val);
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      public void SetModeName(string val) {
        try {
          // Null is rejected before normalization, with its own message.
          if (val == null) { 
            throw new OpmlException("The Enum string value can't be null.");
          }
          // Only a string result from NormalizeName goes on to the lookup; any other result falls
          // through to the invalid-value throw.
          object enumVal = MelmeTro.unauth_rst.NormalizeName<string>(val,139,221);
          if (enumVal is string) {
            // The name table is built on the first call, stored in EnumCache.TA and reused on
            // every later call from both the getter side and this setter.
            if (EnumCache.TA==null) {
                Dictionary<string, int> dictsdf = new Dictionary<string, int>(8);
                dictsdf["CBC"]=0;
                dictsdf["ECB"]=1;
                dictsdf["OFB"]=2;
                dictsdf["CFB"]=3;
                dictsdf["CTS"]=4;
                dictsdf["8OFB"]=5;
                dictsdf["GCM"]=6;
                dictsdf["8CFB"]=7;
            EnumCache.TA=dictsdf;}
            Dictionary<string, int> dict = EnumCache.TA;
            int _enumval;
            // Exact key lookup on the normalized value; a miss falls through to the throw below.
            // Example: "GCM" finds 6, case 6 calls SetModeIndex(ModeGcm), and the engine receives
            // 6.
            if (dict.TryGetValue(enumVal as string, out _enumval)) {
              switch (_enumval) {
                case 0: { SetModeIndex(ModeCbc); return; }
                case 1: { SetModeIndex(ModeEcb); return; }
                case 2: { SetModeIndex(ModeOfb); return; }
                case 3: { SetModeIndex(ModeCfb); return; }
                case 4: { SetModeIndex(ModeCts); return; }
                case 5: { SetModeIndex(Mode8Ofb); return; }
                case 6: { SetModeIndex(ModeGcm); return; }
                case 7: { SetModeIndex(Mode8Cfb); return; }
              }
            }
          }
          // The message quotes the caller's original val, not the normalized value.
          throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", val, "' is invalid.", 'ʹ', 661));
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// The as conversion makes a non-string engine value come back as null instead of throwing.
      /// </summary>
      public string GetText() {
        object ret = impl.GetTimeout2();
        return ret as string;
      }

      /// <summary>
      /// The text is given to the engine's ParseInteger, the same call the constructor uses with ""
      /// as the default.
      /// </summary>
      public void SetText(string val) {
        try {
          impl.ParseInteger(val);
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Returns the engine's key material without catching anything.
      /// </summary>
      public byte[] GetKey() {
        return impl.GetKeyMaterial();
      }

      public void SetKey(byte[] val) {
        try {
          impl.SetKeyMaterial(val);
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Passes val, offset and count through BufferHelper.F and hands the result to the same
      /// engine setter as SetKey.
      /// </summary>
      public void SetKeySegment(byte[] val, int offset, int count) {
        try {
          impl.SetKeyMaterial(BufferHelper.F(val,offset,count));
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Passes val together with the engine's current charset to TextBytes.F, so the charset in
      /// effect at call time decides the argument. The result goes to the same engine setter as
      /// SetKey.
      /// </summary>
      public void SetKeyFromText(string val) {
        try {
          impl.SetKeyMaterial(TextBytes.F(val,impl.GetCharset()));
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// The IV is kept through the engine's GetResult/SetResult pair, not through the key calls.
      /// </summary>
      public byte[] GetIv() {
        return impl.GetResult();
      }

      public void SetIv(byte[] val) {
        try {
          impl.SetResult(val);
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Segment form of SetIv, with the same BufferHelper.F step as SetKeySegment.
      /// </summary>
      public void SetIvSegment(byte[] val, int offset, int count) {
        try {
          impl.SetResult(BufferHelper.F(val,offset,count));
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Text form of SetIv, using the engine's current charset as SetKeyFromText does.
      /// </summary>
      public void SetIvFromText(string val) {
        try {
          impl.SetResult(TextBytes.F(val,impl.GetCharset()));
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Buffer maps to the engine's GetKey/SetKey. The wrapper's own GetKey/SetKey use
      /// GetKeyMaterial/SetKeyMaterial instead, so the two must not be mixed up when editing.
      /// </summary>
      public byte[] GetBuffer() {
        return impl.GetKey();
      }

      public void SetBuffer(byte[] val) {
        try {
          impl.SetKey(val);
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Segment form of SetBuffer, writing through the engine's SetKey.
      /// </summary>
      public void SetBufferSegment(byte[] val, int offset, int count) {
        try {
          impl.SetKey(BufferHelper.F(val,offset,count));
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Text form of SetBuffer, encoded with the engine's current charset.
      /// </summary>
      public void SetBufferFromText(string val) {
        try {
          impl.SetKey(TextBytes.F(val,impl.GetCharset()));
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Label is stored as the engine's salt string.
      /// </summary>
      public string GetLabel() {
        return impl.GetSalt();
      }

      public void SetLabel(string val) {
        try {
          impl.SetSalt(val);
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// The getter reads GetOutputFileName while SetAlias writes through QueryProperty(val); the
      /// two engine calls have unrelated names.
      /// </summary>
      public string GetAlias() {
        return impl.GetOutputFileName();
      }

      public void SetAlias(string val) {
        try {
          impl.QueryProperty(val);
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Read-only: the value comes from the engine's GetIvBytes, and no setter exists.
      /// </summary>
      public byte[] GetOutput() {
        return impl.GetIvBytes();
      }

      /// <summary>
      /// Authenticated maps to the engine's overwrite flag, which defaults to false.
      /// </summary>
      public bool IsAuthenticated() {
        return impl.GetOverwrite();
      }

      public void SetAuthenticated(bool val) {
        try {
          impl.SetOverwrite(val);
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Returns the engine's padding index, the same value GetPaddingName turns into a name.
      /// </summary>
      public int GetBlockSize() {
        return impl.GetPaddingIndex();
      }

      /// <summary>
      /// For example, index 3 gives "ANSIX923"; any value outside 0 to 4 is rewrapped as a
      /// CryptoWrapperException.
      /// </summary>
      public string GetPaddingName() {
        string ret;
        try {
          int i = this.GetBlockSize();
          switch (i) {
            case 0: { ret = "PKCS7"; break; }
            case 1: { ret = "ZEROS"; break; }
            case 2: { ret = "NONE"; break; }
            case 3: { ret = "ANSIX923"; break; }
            case 4: { ret = "ISO10126"; break; }
            default: { throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)i, "' is invalid.", 'ʧ', 'ʮ')); }
          }
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
        return ret;
      }

      public void SetPaddingIndex(int val) {
        try {
          impl.SetPaddingIndex(val);
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// The normalized value is compared with each padding name in index order using StringsEqual,
      /// and the first match sets that index. A non-string result or no match reaches the throw.
      /// </summary>
      public void SetPaddingName(string val) {
        try {
          if (val == null) { 
            throw new OpmlException("The Enum string value can't be null.");
          }
          object enumVal = MelmeTro.unauth_rst.NormalizeName<string>(val,525,603);
          if (enumVal is string) {
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(enumVal as string, "PKCS7", 98, 28)) {
              SetPaddingIndex(0); return;
            } else if (MelmeTro.unauth_rst.StringsEqual<string, string>(enumVal as string, "ZEROS", 88, 38)) {
              SetPaddingIndex(1); return;
            } else if (MelmeTro.unauth_rst.StringsEqual<string, string>(enumVal as string, "NONE", 761, 647)) {
              SetPaddingIndex(2); return;
            } else if (MelmeTro.unauth_rst.StringsEqual<string, string>(enumVal as string, "ANSIX923", 414, 480)) {
              SetPaddingIndex(3); return;
            } else if (MelmeTro.unauth_rst.StringsEqual<string, string>(enumVal as string, "ISO10126", 532, 618)) {
              SetPaddingIndex(4); return;
            }
          }
          // This message is built by plain concatenation and quotes the original val; it is still
          // rewrapped by the catch.
          throw new OpmlException("The Enum string value '" + val + "' is invalid.");
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Final maps to the engine's buffered-mode flag, which defaults to false.
      /// </summary>
      public bool IsFinal() {
        return impl.GetBufferedMode();
      }

      public void SetFinal(bool val) {
        try {
          impl.SetBufferedMode(val);
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// The cast to SessionBase binds the call to SessionBase's QueryProperty, whose result is
      /// returned, while SetAlias calls impl.QueryProperty directly. The (string) cast throws
      /// InvalidCastException, outside the catch, if the result is not a string.
      /// </summary>
      public string Transform(string prop) {
        object ret;
        try {
          ret = ((SessionBase)impl).QueryProperty(prop);
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
        return (string)ret;
      }

      /// <summary>
      /// Runs the engine's DecryptStream on whatever streams are set; an engine failure comes back
      /// as CryptoWrapperException.
      /// </summary>
      public void Flush() {
        try {
          impl.DecryptStream();
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Returns the engine's DecryptBytes(input, avoidPaddingError) result, cast with (byte[]) so
      /// a non-array result throws InvalidCastException.
      /// </summary>
      public byte[] Encrypt(byte[] input, bool avoidPaddingError) {
        object ret;
        try {
          ret = impl.DecryptBytes(input,avoidPaddingError);
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
        return (byte[])ret;
      }

      /// <summary>
      /// Runs the engine's EncryptStream, with the same exception handling as Flush.
      /// </summary>
      public void CommitState() {
        try {
          impl.EncryptStream();
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Returns the engine's EncryptBytes(input, usePadding) result; the as conversion yields null
      /// rather than throwing if the result is not a byte array.
      /// </summary>
      public byte[] Decrypt(byte[] input, bool usePadding) {
        object ret;
        try {
          ret = impl.EncryptBytes(input,usePadding);
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
        return ret as byte[];
      }

      /// <summary>
      /// Runs the engine's ResetSession.
      /// </summary>
      public void ResetState() {
        try {
          impl.ResetSession();
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// The direct cast means only a StreamAdapter is accepted. Any other Stream throws
      /// InvalidCastException, which the catch does not handle, so the caller sees it unwrapped.
      /// </summary>
      public void SetInputStream(Stream input) {

        try {
          impl.SetInputStream((StreamAdapter)input);
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Same StreamAdapter precondition as SetInputStream; the stream is handed to
      /// SetOutputStreamTarget.
      /// </summary>
      public void SetOutputStream(Stream output) {

        try {
          impl.SetOutputStreamTarget((StreamAdapter)output);
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

    /// <summary>
    /// Virtual so a subclass can intercept; with no listener the event is dropped.
    /// </summary>
    public virtual void NotifyStatus(int statusCode, string description) {
      if(listener != null) {
        listener.OnStatusReport(statusCode, description);
      }
    }

    /// <summary>
    /// Forwards progress as OnCountReport, with the same null check as NotifyStatus.
    /// </summary>
    public virtual void NotifyProgress(long bytesTransferred, int percentDone) {
      if(listener != null) {
        listener.OnCountReport(bytesTransferred, percentDone);
      }
    }
  }

    /// <summary>
    /// Listener base whose OnStatusSignal and OnCountSignal defaults do nothing, matching the
    /// callbacks SymmetricCipher2 invokes.
    /// </summary>
    public abstract class CipherSinkBaseAlt : CipherListenerBase {
      public virtual void OnStatusSignal(int statusCode, string description) { }
      public virtual void OnCountSignal(long bytesTransferred, int percentDone) { }

      protected CipherSinkBaseAlt() { }
    }

  public partial class SymmetricCipher2 : CipherEngineBaseAlt, IBlockCipher2, IDisposable {
      /// <summary>
      /// Same numbering as BlockCipher, but with no GCM entry, so index 6 has no constant here.
      /// </summary>
      public const int
        ModeCbc = 0,
        ModeEcb = 1,
        ModeOfb = 2,
        ModeCfb = 3,
        ModeCts = 4,
        Mode8Ofb = 5,
        Mode8Cfb = 7;

      /// <summary>
      /// Identical padding numbering to BlockCipher.
      /// </summary>
      public const int
        PaddingPkcs7 = 0,
        PaddingZeros = 1,
        PaddingNone = 2,
        PaddingAnsiX923 = 3,
        PaddingIso10126 = 4;

    /// <summary>
    /// Starts without a listener, like BlockCipher's parameterless constructor.
    /// </summary>
    public SymmetricCipher2() : this((CipherListenerBase)null) {}
	/// <summary>
	/// SignStream engine backing every member of this class; it is set to null by Dispose.
	/// </summary>
	private SignStream impl = null;
      private CipherListenerBase listener = null;

      public SymmetricCipher2(CipherListenerBase eventSink) {
        listener = eventSink;

        // Same default sequence as BlockCipher's constructor. Any OpmlException is swallowed, and
        // the steps after the failing one are skipped.
        try {
          impl = new SignStream(this,this);
          impl.SetCipherMode(0);
          impl.ParseInteger("");
          impl.SetKeyMaterial(new byte[0]);
          impl.SetResult(new byte[0]);
          impl.SetKey(new byte[0]);
          impl.SetSalt("");
          impl.QueryProperty("");
          impl.SetOverwrite(false);
          impl.SetPaddingIndex(0);
          impl.SetBufferedMode(false);
        } catch(OpmlException) {
        }
      }

    /// <summary>
    /// Clears impl after disposing it, so a repeated Dispose does nothing.
    /// </summary>
    public void Dispose()  {
      if(impl != null) {
        impl.Dispose();
        impl = null;
      }
    }

      public void SetListener(CipherListenerBase eventSink) {
        listener = eventSink;
      }

      /// <summary>
      /// Returns the engine's mode index without converting OpmlException.
      /// </summary>
      public int GetModeIndex() {
        return impl.ThrowPendingErrors();
      }

      /// <summary>
      /// No case 6 exists, so an engine mode of 6 is reported as an invalid value.
      /// </summary>
      public string GetModeName() {
        string ret;
        try {
          int i = GetModeIndex();
          switch (i) {
            case 0: { ret = "CBC"; break; }
            case 1: { ret = "ECB"; break; }
            case 2: { ret = "OFB"; break; }
            case 3: { ret = "CFB"; break; }
            case 4: { ret = "CTS"; break; }
            case 5: { ret = "8OFB"; break; }
            case 7: { ret = "8CFB"; break; }
            default: { throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)i, "' is invalid.", 'ͱ', '\u0378')); }
          }
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
        return ret;
      }

      public void SetModeIndex(int val) {
        try {
          impl.SetCipherMode(val);
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Same flow as BlockCipher.SetModeName, but with its own seven-entry table.
      /// </summary>
      public void SetModeName(string val) {
        try {
          if (val == null) { 
            throw new OpmlException("The Enum string value can't be null.");
          }
          object enumVal = MelmeTro.unauth_rst.NormalizeName<string>(val,695,737);
          if (enumVal is string) {
            // The table is built once into EnumCache.ljv. Here "8CFB" maps to 6, not 7, because
            // the dictionary values are positions in this table rather than mode constants.
            if (EnumCache.ljv==null) {
                Dictionary<string, int> dictsdf = new Dictionary<string, int>(7);
                dictsdf["CBC"]=0;
                dictsdf["ECB"]=1;
                dictsdf["OFB"]=2;
                dictsdf["CFB"]=3;
                dictsdf["CTS"]=4;
                dictsdf["8OFB"]=5;
                dictsdf["8CFB"]=6;
            EnumCache.ljv=dictsdf;}
            Dictionary<string, int> dict = EnumCache.ljv;
            int _enumval;
            // Example: "8CFB" finds 6, case 6 calls SetModeIndex(Mode8Cfb), and the engine
            // receives 7. "GCM" has no key here and ends at the throw.
            if (dict.TryGetValue(enumVal as string, out _enumval)) {
              switch (_enumval) {
                case 0: { SetModeIndex(ModeCbc); return;}
                case 1: { SetModeIndex(ModeEcb); return;}
                case 2: { SetModeIndex(ModeOfb); return;}
                case 3: { SetModeIndex(ModeCfb); return;}
                case 4: { SetModeIndex(ModeCts); return;}
                case 5: { SetModeIndex(Mode8Ofb); return;}
                case 6: { SetModeIndex(Mode8Cfb); return;}
              }
            }
          }
          throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", val, "' is invalid.", 'Ō', 352));
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// The engine's string is returned directly, without the as conversion BlockCipher uses.
      /// </summary>
      public string GetText() {
        return impl.GetTimeout2();
      }

      public void SetText(string val) {
        try {
          impl.ParseInteger(val);
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      public byte[] GetKey() {
        return impl.GetKeyMaterial();
      }

      public void SetKey(byte[] val) {
        try {
          impl.SetKeyMaterial(val);
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Segment form of SetKey via BufferHelper.F.
      /// </summary>
      public void SetKeySegment(byte[] val, int offset, int count) {
        try {
          impl.SetKeyMaterial(BufferHelper.F(val,offset,count));
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Encodes with the engine's current charset, like BlockCipher.SetKeyFromText.
      /// </summary>
      public void SetKeyFromText(string val) {
        try {
          impl.SetKeyMaterial(TextBytes.F(val,impl.GetCharset()));
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      public byte[] GetIv() {
        return impl.GetResult();
      }

      public void SetIv(byte[] val) {
        try {
          impl.SetResult(val);
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      public void SetIvSegment(byte[] val, int offset, int count) {
        try {
          impl.SetResult(BufferHelper.F(val,offset,count));
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      public void SetIvFromText(string val) {
        try {
          impl.SetResult(TextBytes.F(val,impl.GetCharset()));
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Buffer uses the engine's GetKey/SetKey, separate from the wrapper's key properties.
      /// </summary>
      public byte[] GetBuffer() {
        return impl.GetKey();
      }

      public void SetBuffer(byte[] val) {
        try {
          impl.SetKey(val);
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      public void SetBufferSegment(byte[] val, int offset, int count) {
        try {
          impl.SetKey(BufferHelper.F(val,offset,count));
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      public void SetBufferFromText(string val) {
        try {
          impl.SetKey(TextBytes.F(val,impl.GetCharset()));
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      public string GetLabel() {
        return impl.GetSalt();
      }

      public void SetLabel(string val) {
        try {
          impl.SetSalt(val);
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Getter and setter use different engine calls, GetOutputFileName and QueryProperty.
      /// </summary>
      public string GetAlias() {
        return impl.GetOutputFileName();
      }

      public void SetAlias(string val) {
        try {
          impl.QueryProperty(val);
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Read-only value from the engine's GetIvBytes.
      /// </summary>
      public byte[] GetOutput() {
        return impl.GetIvBytes();
      }
      
      public bool IsAuthenticated() {
        return impl.GetOverwrite();
      }

      public void SetAuthenticated(bool val) {
        try {
          impl.SetOverwrite(val);
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Returns the engine's padding index.
      /// </summary>
      public int GetBlockSize() {
        return impl.GetPaddingIndex();
      }

      public string GetPaddingName() {
        string ret;
        try {
          int i = this.GetBlockSize();
          switch (i) {
            case 0: { ret = "PKCS7"; break; }
            case 1: { ret = "ZEROS"; break; }
            case 2: { ret = "NONE"; break; }
            case 3: { ret = "ANSIX923"; break; }
            case 4: { ret = "ISO10126"; break; }
            default: { throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)i, "' is invalid.", '¥', '¬')); }
          }
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
        return ret;
      }

      public void SetPaddingIndex(int val) {
        try {
          impl.SetPaddingIndex(val);
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Names are checked in index order; the first StringsEqual match sets the padding.
      /// </summary>
      public void SetPaddingName(string val) {
        try {
          if (val == null) { 
            throw new OpmlException("The Enum string value can't be null.");
          }
          object enumVal = MelmeTro.unauth_rst.NormalizeName<string>(val,66,20);
          if (enumVal is string) {
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(enumVal as string, "PKCS7", 889, 775)) {
              SetPaddingIndex(0); return;
            } else if (MelmeTro.unauth_rst.StringsEqual<string, string>(enumVal as string, "ZEROS", 697, 711)) {
              SetPaddingIndex(1); return;
            } else if (MelmeTro.unauth_rst.StringsEqual<string, string>(enumVal as string, "NONE", 174, 208)) {
              SetPaddingIndex(2); return;
            } else if (MelmeTro.unauth_rst.StringsEqual<string, string>(enumVal as string, "ANSIX923", 42, 84)) {
              SetPaddingIndex(3); return;
            } else if (MelmeTro.unauth_rst.StringsEqual<string, string>(enumVal as string, "ISO10126", 392, 502)) {
              SetPaddingIndex(4); return;
            }
          }
          throw new OpmlException("The Enum string value '" + val + "' is invalid.");
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      public bool IsFinal() {
        return impl.GetBufferedMode();
      }

      public void SetFinal(bool val) {
        try {
          impl.SetBufferedMode(val);
        } 
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Returns SessionBase.QueryProperty's result cast to string; a non-string result throws
      /// InvalidCastException unwrapped.
      /// </summary>
      public string Transform(string prop) {
        object ret;
        try {
          ret = ((SessionBase)impl).QueryProperty(prop);
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
        return (string)ret;
      }

      public void Flush() {
        try {
          impl.DecryptStream();
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Returns the engine's DecryptBytes result, cast with (byte[]).
      /// </summary>
      public byte[] Encrypt(byte[] input, bool avoidPaddingError) {
        object ret;
        try {
          ret = impl.DecryptBytes(input,avoidPaddingError);
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
        return (byte[])ret;
      }

      public void CommitState() {
        try {
          impl.EncryptStream();
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Unlike BlockCipher.Decrypt, the (byte[]) cast here throws InvalidCastException instead of
      /// returning null for a non-array result.
      /// </summary>
      public byte[] Decrypt(byte[] input, bool usePadding) {
        object ret;
        try {
          ret = impl.EncryptBytes(input,usePadding);
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
        return (byte[])ret;
      }

      public void ResetState() {
        try {
          impl.ResetSession();
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      /// <summary>
      /// Accepts only a StreamAdapter; any other Stream fails the cast outside the catch.
      /// </summary>
      public void SetInputStream(Stream input) {

        try {
          impl.SetInputStream((StreamAdapter)input);
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

      public void SetOutputStream(Stream output) {

        try {
          impl.SetOutputStreamTarget((StreamAdapter)output);
        }
        catch(OpmlException ex) {
          throw new CryptoWrapperException(ex);
        }
      }

    /// <summary>
    /// Delivers as OnStatusSignal; nothing happens without a listener.
    /// </summary>
    public virtual void NotifyStatus(int statusCode, string description) {
      if(listener != null) {
        listener.OnStatusSignal(statusCode, description);
      }
    }

    /// <summary>
    /// Delivers as OnCountSignal, with the same null check.
    /// </summary>
    public virtual void NotifyProgress(long bytesTransferred, int percentDone) {
      if(listener != null) {
        listener.OnCountSignal(bytesTransferred, percentDone);
      }
    }

  }

    /// <summary>
    /// A third listener base, for OnStatusNotice and OnCountNotice, whose defaults do nothing;
    /// neither wrapper in this file calls these callbacks.
    /// </summary>
    public abstract class CipherNoticeBase : CipherNoticeSource {
      public virtual void OnStatusNotice(int statusCode, string description) { }
      public virtual void OnCountNotice(long bytesTransferred, int percentDone) { }

      protected CipherNoticeBase() { }
    }
}
