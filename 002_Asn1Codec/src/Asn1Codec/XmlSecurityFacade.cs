/*
 * Exposes a SignedXmlProcessor through a flat set of get and set methods, and passes its
 * notifications on to an optional IBufferOwner listener. The facade's only state is the processor
 * and the listener. Every setting goes to one of four places: the processor itself, the object
 * returned by its IsRunningOnMono, the object returned by its GetSyncRoot, or the ArrayList
 * returned by its ThrowPendingErrors. Integer codes are turned into names and back through lookup
 * tables in EnumCache, each built on first use. Callers set everything up and then call Flush to
 * sign or Finish to verify. Setters and actions rethrow OpmlException as CryptoWrapperException;
 * plain getters and the signup list helpers let exceptions pass unchanged.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using MelmeTro;
using EvdeFen.Functions;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace Asn1Codec{
  /// <summary>
  /// Facade over XML signing and verification operations.
  /// </summary>
  public class XmlSecurityFacade : XmlSecurityBase, IDisposable {
    /// <summary>
    /// These four explicit XmlSecurityBase implementations do no work of their own. Each forwards
    /// to a public virtual Notify method, and that method reaches the listener only when one is
    /// set. OnTransfer changes name on the way: it arrives at the listener as OnProgress, with the
    /// same four arguments in the same order.
    /// </summary>
    void XmlSecurityBase.OnError(int errorCode, string description) { this.NotifyItem(errorCode, description); }
    void XmlSecurityBase.OnNotify(string text, bool isFinal) { this.NotifyFlag(text, isFinal); }
    void XmlSecurityBase.OnLog(string message) { this.NotifyText(message); }
    /// <summary>
    /// The cancel array is passed by reference through NotifyBlock to the listener. An element the
    /// listener writes is therefore visible to whoever raised OnTransfer, once the call returns.
    /// </summary>
    void XmlSecurityBase.OnTransfer(long bytesProcessed, int percentDone, int direction, bool[] cancel) { this.NotifyBlock(bytesProcessed, percentDone, direction, cancel); }

    /// <summary>
    /// The Canonicalization method for canonicalizing the XML.
    /// </summary>
    public const int CanonicalC14N = 0;

    /// <summary>
    /// The Canonicalization method for canonicalizing the XML, including comments.
    /// </summary>
    public const int CanonicalC14NComments = 1;

    /// <summary>
    /// The Canonicalization method for canonicalizing the XML (XML Signature 1.1).
    /// </summary>
    public const int CanonicalC14N11 = 2;

    /// <summary>
    /// The Canonicalization method for canonicalizing the XML, including comments (XML Signature 1.1).
    /// </summary>
    public const int CanonicalC14N11Comments = 3;

    /// <summary>
    /// The Canonicalization method for exclusively canonicalizing the XML.
    /// </summary>
    public const int CanonicalExclusiveC14N = 4;

    /// <summary>
    /// The Canonicalization method for exclusively canonicalizing the XML, including comments.
    /// </summary>
    public const int CanonicalExclusiveC14NComments = 5;

    /// <summary>
    /// Initializes a new instance without a listener.
    /// </summary>
    public XmlSecurityFacade() : this(null) {
    }

    /// <summary>
    /// Every configuration and action method goes through this processor. It is created in the
    /// constructor and set to null by Dispose. No member except Dispose checks it for null, so any
    /// call after Dispose throws NullReferenceException.
    /// </summary>
    private SignedXmlProcessor signer = null;

    /// <summary>
    /// This is the target of the four Notify methods and may be null, in which case notifications
    /// are dropped. SetListener can replace it at any time, and the next notification goes to the
    /// new value.
    /// </summary>
    private IBufferOwner listener = null;

    /// <summary>
    /// Initializes a new instance with a specific listener.
    /// </summary>
    /// <param name="owner">receives the notifications.</param>
    public XmlSecurityFacade(IBufferOwner owner) {
      // The listener is assigned first, so it is already in place when this instance is handed to
      // the processor on the next lines.
      this.listener = owner;
      try {
        // The facade passes itself as both constructor arguments. An OpmlException from this line
        // or the next is caught and dropped, so construction does not fail on it; if the
        // constructor itself threw, signer stays null.
        signer = new SignedXmlProcessor(this, this);
        // The overwrite flag starts off. GetBaseStoreFlag reads this value back through
        // CanOverwrite until SetBaseStoreFlag changes it.
        signer.SetOverwrite(false);
      } catch (OpmlException) {
      }
    }

    /// <summary>
    /// Releases the resources used by the instance.
    /// </summary>
    public void Dispose() {
      // The null check makes a second Dispose call do nothing. Clearing the field drops the
      // reference to the processor once it has been disposed.
      if (signer != null) {
        signer.Dispose();
        signer = null;
      }
    }

    /// <summary>
    /// Registers the listener that receives the notifications.
    /// </summary>
    /// <param name="owner">receives the notifications.</param>
    public void SetListener(IBufferOwner owner) {
      // There is no null check here. Passing null silences all notifications, because each Notify
      // method tests the field before using it.
      this.listener = owner;
    }

    /// <summary>
    /// Gets the canonicalization method.
    /// </summary>
    public int GetCanonicalization() {
      // The processor reports the method through GetNamespaceUri, and the result is returned as it
      // is. It is not checked against the six Canonical constants; GetCanonicalizationName is
      // where an unknown code becomes an error.
      int value = signer.GetNamespaceUri();
		  return value;
    }

    /// <summary>
    /// Gets the name of the canonicalization method.
    /// </summary>
    public string GetCanonicalizationName() {
      try {
        int value = this.GetCanonicalization();
		    // Codes 0 to 5 have the same values as the Canonical constants and map to names. For
		    // example, a processor value of 4 gives "EXC_C14N". Any other value throws
		    // OpmlException, which the catch below turns into CryptoWrapperException, so callers
		    // only ever see the wrapper.
		    switch (value) {
          case 0: return "C14N";
          case 1: return "C14NCOMMENTS";
          case 2: return "C14N11";
          case 3: return "C14N11COMMENTS";
          case 4: return "EXC_C14N";
          case 5: return "EXC_C14NCOMMENTS";
          default: throw new OpmlException(System.String.Concat("The Enum value '", value, "' is invalid."));
        }
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// Sets the canonicalization method.
    /// </summary>
    public void SetCanonicalization(int value) {
      try {
        // The code reaches SetPercent without a check. Any range check is the processor's, and an
        // OpmlException it raises comes back as CryptoWrapperException.
        signer.SetPercent(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// Sets the canonicalization method by its name.
    /// </summary>
    public void SetCanonicalizationName(string value) {
      try {
        // A null name is rejected at once with OpmlException, which the catch wraps like any other
        // failure.
        if (value == null)
          throw new OpmlException("The Enum string value can't be null.");
        // The lookup below uses the normalized string s. The error message at the end still quotes
        // the caller's original value.
        string s = unauth_rst.NormalizeName<string>(value, 467, 389);
        if (s is string) {
                // The name table is built on first use and kept in the shared EnumCache, so later
                // calls from any instance reuse it. Its six names are the same ones
                // GetCanonicalizationName returns.
                if (EnumCache.io == null) {
                  EnumCache.io = new Dictionary<string, int>(6);
                  EnumCache.io.Add("C14N", 0);
                  EnumCache.io.Add("C14NCOMMENTS", 1);
                  EnumCache.io.Add("C14N11", 2);
                  EnumCache.io.Add("C14N11COMMENTS", 3);
                  EnumCache.io.Add("EXC_C14N", 4);
                  EnumCache.io.Add("EXC_C14NCOMMENTS", 5);
                }
                // The dictionary uses the default string comparer, which is ordinal and
                // case-sensitive, so the normalized string must match exactly. For example,
                // "EXC_C14N" finds code 4 and calls SetCanonicalization(4). A name not in the
                // table skips the switch and falls through to the throw.
                if (EnumCache.io.TryGetValue(s, out int code)) {
          // Each case passes its own code on and returns. The throw below is therefore reached
          // only when the name is not in the table.
          switch (code) {
            case 0: { SetCanonicalization(0); return; }
            case 1: { SetCanonicalization(1); return; }
            case 2: { SetCanonicalization(2); return; }
            case 3: { SetCanonicalization(3); return; }
            case 4: { SetCanonicalization(4); return; }
            case 5: { SetCanonicalization(5); return; }
          }
        }}
        // This is reached for an unknown name. The message holds the caller's text as given, not
        // the normalized form.
        throw new OpmlException(System.String.Concat("The Enum string value '", value, "' is invalid."));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// This method passes null to SetReferenceEvent, while each Add method below passes a newly
    /// built CertificateHolder. Whether a call adds to or replaces earlier input is decided by the
    /// processor, not here.
    /// </summary>
    public void ClearTransforms() {
      try {
        signer.SetReferenceEvent(null);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// The Add...Transform methods differ only in which CertificateHolder constructor they call.
    /// The constructor is chosen by the argument types: a bool flag, a name, byte arrays, and an
    /// int kind with three further values.
    /// </summary>
    public void AddEmptyTransform() {
      try {
        signer.SetReferenceEvent(new CertificateHolder());
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddFlagTransform(bool flag) {
      try {
        signer.SetReferenceEvent(new CertificateHolder(flag));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddNamedTransform(string name) {
      try {
        signer.SetReferenceEvent(new CertificateHolder(name));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddNamedFlagTransform(string name, bool flag) {
      try {
        signer.SetReferenceEvent(new CertificateHolder(name, flag));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// A null array is passed on as null; any other array is handed over as a clone. Changing the
    /// caller's array afterwards therefore does not alter what the holder received. Most byte-array
    /// setters here use this pattern; SetStoreBytes and the segment setters do not.
    /// </summary>
    public void AddBinaryTransform(byte[] data) {
      try {
        signer.SetReferenceEvent(new CertificateHolder(data == null ? null : ((byte[])(data ?? new byte[0]).Clone())));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddBinaryFlagTransform(byte[] data, bool flag) {
      try {
        signer.SetReferenceEvent(new CertificateHolder(data == null ? null : ((byte[])(data ?? new byte[0]).Clone()), flag));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// The kind and the three strings go to CertificateHolder in the order given. This method
    /// checks none of them.
    /// </summary>
    public void AddIdTransform(int kind, string first, string second, string third) {
      try {
        signer.SetReferenceEvent(new CertificateHolder(kind, first, second, third));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddIdFlagTransform(int kind, string first, string second, string third, bool flag) {
      try {
        signer.SetReferenceEvent(new CertificateHolder(kind, first, second, third, flag));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// Only the byte-array argument is copied. Strings are immutable, so they are passed on as they
    /// are.
    /// </summary>
    public void AddIdBinaryTransform(int kind, string first, string second, byte[] third) {
      try {
        signer.SetReferenceEvent(new CertificateHolder(kind, first, second, third == null ? null : ((byte[])(third ?? new byte[0]).Clone())));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddIdBinaryFlagTransform(int kind, string first, string second, byte[] third, bool flag) {
      try {
        signer.SetReferenceEvent(new CertificateHolder(kind, first, second, third == null ? null : ((byte[])(third ?? new byte[0]).Clone()), flag));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// Here the byte array is the second holder argument instead of the last. It is cloned under
    /// the same null rule.
    /// </summary>
    public void AddBinaryIdTransform(int kind, byte[] first, string second, string third) {
      try {
        signer.SetReferenceEvent(new CertificateHolder(kind, first == null ? null : ((byte[])(first ?? new byte[0]).Clone()), second, third));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddBinaryIdFlagTransform(int kind, byte[] first, string second, string third, bool flag) {
      try {
        signer.SetReferenceEvent(new CertificateHolder(kind, first == null ? null : ((byte[])(first ?? new byte[0]).Clone()), second, third, flag));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// Each array is copied on its own, so one can be null while the other is cloned.
    /// </summary>
    public void AddDualBinaryTransform(int kind, byte[] first, string second, byte[] third) {
      try {
        signer.SetReferenceEvent(new CertificateHolder(kind, first == null ? null : ((byte[])(first ?? new byte[0]).Clone()), second, third == null ? null : ((byte[])(third ?? new byte[0]).Clone())));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddDualBinaryFlagTransform(int kind, byte[] first, string second, byte[] third, bool flag) {
      try {
        signer.SetReferenceEvent(new CertificateHolder(kind, first == null ? null : ((byte[])(first ?? new byte[0]).Clone()), second, third == null ? null : ((byte[])(third ?? new byte[0]).Clone()), flag));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// The stored-item methods from here to GetStoreItems all act on the object returned by
    /// signer.IsRunningOnMono(). That object is fetched again on every call, never cached. The as
    /// cast gives null instead of throwing when Wc returns something other than a string.
    /// </summary>
    public string GetStoredText() {
      return signer.IsRunningOnMono().Wc() as string;
    }

    /// <summary>
    /// The array is returned as P gives it; the facade adds no copy of its own.
    /// </summary>
    public byte[] GetStoredBytes() {
      return signer.IsRunningOnMono().P();
    }

    /// <summary>
    /// Null is passed on as null; any other array is cloned before K receives it.
    /// </summary>
    public void SetStoredBytes(byte[] value) {
      try {
        signer.IsRunningOnMono().K(value == null ? null : ((byte[])(value ?? new byte[0]).Clone()));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// The array, offset and length go to BufferHelper.F, and its result goes to K. This method
    /// does no range checks of its own.
    /// </summary>
    public void SetStoredSegment(byte[] value, int offset, int length) {
      try {
        signer.IsRunningOnMono().K(BufferHelper.F(value, offset, length));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// The string goes through BufferHelper.Ux and then to the same K member that SetStoredBytes
    /// uses. Text input and byte input therefore end up in one place.
    /// </summary>
    public void SetStoredTextValue(string value) {
      try {
        signer.IsRunningOnMono().K(BufferHelper.Ux(value));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetStoredSubject() {
      return signer.IsRunningOnMono().Wo();
    }

    public string GetStoredHash() {
      return signer.IsRunningOnMono().WB();
    }

    /// <summary>
    /// The name is passed to l without change. A null or empty value is left for the stored object
    /// to handle.
    /// </summary>
    public void SetStoredName(string value) {
      try {
        signer.IsRunningOnMono().l(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetStoredIssuer() {
      return signer.IsRunningOnMono().Tg();
    }

    public string GetStoredSerial() {
      return signer.IsRunningOnMono().WP();
    }

    public string GetStoredThumbprint() {
      return signer.IsRunningOnMono().TQ();
    }

    public bool IsStoredFlagSet() {
      return signer.IsRunningOnMono().Wz();
    }

    public string GetStoredLabel() {
      return signer.IsRunningOnMono().WF();
    }

    public string GetStoredAlias() {
      return signer.IsRunningOnMono().TW();
    }

    public string GetStoredFormat() {
      return signer.IsRunningOnMono().TB();
    }

    public void SetStoredFormat(string value) {
      try {
        signer.IsRunningOnMono().J(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public int GetStoredKeyType() {
      return signer.IsRunningOnMono().Tm();
    }

    public string GetStoredPassword() {
      return signer.IsRunningOnMono().Ta();
    }

    public string GetStoredContainer() {
      return signer.IsRunningOnMono().Tc();
    }

    public byte[] GetStoredBlob() {
      return signer.IsRunningOnMono().c();
    }

    /// <summary>
    /// The write goes through c, the same member name the getter above reads. The clone keeps later
    /// changes to the caller's array out of the stored value.
    /// </summary>
    public void SetStoredBlob(byte[] value) {
      try {
        signer.IsRunningOnMono().c(value == null ? null : ((byte[])(value ?? new byte[0]).Clone()));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// As with SetStoredSegment, the result of BufferHelper.F is what reaches c. The caller's array
    /// is not passed on directly.
    /// </summary>
    public void SetStoredBlobSegment(byte[] value, int offset, int length) {
      try {
        signer.IsRunningOnMono().c(BufferHelper.F(value, offset, length));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// Text is passed through BufferHelper.Ux, so it ends up in the same c member as the byte-array
    /// setters.
    /// </summary>
    public void SetStoredBlobText(string value) {
      try {
        signer.IsRunningOnMono().c(BufferHelper.Ux(value));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetStoredDescription() {
      return signer.IsRunningOnMono().o();
    }

    public void SetStoredDescription(string value) {
      try {
        signer.IsRunningOnMono().F(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// Gets a value indicating the kind of key store.
    /// </summary>
    public int GetStoreType() {
      // The raw code from r is returned without a range check. GetStoreTypeName is where an
      // out-of-range value becomes an error.
      int value = signer.IsRunningOnMono().r();
		  return value;
    }

    /// <summary>
    /// Gets the name of the kind of key store.
    /// </summary>
    public string GetStoreTypeName() {
      try {
        int value = this.GetStoreType();
		    // Codes 0 to 17 map to eighteen names; for example, 2 gives "PFXFILE" and 17 gives
		    // "XMLBLOB". Any other code throws OpmlException, which the catch below rewraps as
		    // CryptoWrapperException.
		    switch (value) {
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
          default: throw new OpmlException(System.String.Concat("The Enum value '", value, "' is invalid."));
        }
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// Sets a value indicating the kind of key store.
    /// </summary>
    public void SetStoreType(int value) {
      try {
        // There is no range check here either. A code outside 0 to 17 reaches a without any
        // complaint from this method.
        signer.IsRunningOnMono().a(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// Sets the kind of key store by its name.
    /// </summary>
    public void SetStoreTypeName(string value) {
      try {
        // This follows the same steps as SetCanonicalizationName: reject null, normalize, look the
        // result up in a shared table built on first use, then call the int setter.
        if (value == null)
          throw new OpmlException("The Enum string value can't be null.");
        string s = unauth_rst.NormalizeName<string>(value, 811, 893);
        if (s is string) {
                // This table lives in EnumCache.lkn and holds the eighteen names GetStoreTypeName
                // produces. For example, "PPKFILE" finds 14 and calls SetStoreType(14).
                if (EnumCache.lkn == null) {
                  EnumCache.lkn = new Dictionary<string, int>(18);
                  EnumCache.lkn.Add("USER", 0);
                  EnumCache.lkn.Add("MACHINE", 1);
                  EnumCache.lkn.Add("PFXFILE", 2);
                  EnumCache.lkn.Add("PFXBLOB", 3);
                  EnumCache.lkn.Add("JKSFILE", 4);
                  EnumCache.lkn.Add("JKSBLOB", 5);
                  EnumCache.lkn.Add("PEMKEY_FILE", 6);
                  EnumCache.lkn.Add("PEMKEY_BLOB", 7);
                  EnumCache.lkn.Add("PUBLIC_KEY_FILE", 8);
                  EnumCache.lkn.Add("PUBLIC_KEY_BLOB", 9);
                  EnumCache.lkn.Add("SSHPUBLIC_KEY_BLOB", 10);
                  EnumCache.lkn.Add("P7BFILE", 11);
                  EnumCache.lkn.Add("P7BBLOB", 12);
                  EnumCache.lkn.Add("SSHPUBLIC_KEY_FILE", 13);
                  EnumCache.lkn.Add("PPKFILE", 14);
                  EnumCache.lkn.Add("PPKBLOB", 15);
                  EnumCache.lkn.Add("XMLFILE", 16);
                  EnumCache.lkn.Add("XMLBLOB", 17);
                }
                if (EnumCache.lkn.TryGetValue(s, out int code)) {
          switch (code) {
            case 0: { SetStoreType(0); return; }
            case 1: { SetStoreType(1); return; }
            case 2: { SetStoreType(2); return; }
            case 3: { SetStoreType(3); return; }
            case 4: { SetStoreType(4); return; }
            case 5: { SetStoreType(5); return; }
            case 6: { SetStoreType(6); return; }
            case 7: { SetStoreType(7); return; }
            case 8: { SetStoreType(8); return; }
            case 9: { SetStoreType(9); return; }
            case 10: { SetStoreType(10); return; }
            case 11: { SetStoreType(11); return; }
            case 12: { SetStoreType(12); return; }
            case 13: { SetStoreType(13); return; }
            case 14: { SetStoreType(14); return; }
            case 15: { SetStoreType(15); return; }
            case 16: { SetStoreType(16); return; }
            case 17: { SetStoreType(17); return; }
          }
        }}
        // Any name missing from the table, including one the normalization changed into an unknown
        // form, ends here. It is rethrown as CryptoWrapperException.
        throw new OpmlException(System.String.Concat("The Enum string value '", value, "' is invalid."));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetStoreLocation() {
      return signer.IsRunningOnMono().Wx();
    }

    public void SetStoreLocation(string value) {
      try {
        signer.IsRunningOnMono().Y(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetStoreAddress() {
      return signer.IsRunningOnMono().WT();
    }

    public string GetStorePath() {
      return signer.IsRunningOnMono().TE();
    }

    public string GetStoreUser() {
      return signer.IsRunningOnMono().TD();
    }

    public string GetStoreDomain() {
      return signer.IsRunningOnMono().To();
    }

    public string GetStoreSecret() {
      return signer.IsRunningOnMono().Tr();
    }

    public void SetStoreSecret(string value) {
      try {
        signer.IsRunningOnMono().o(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// The flags are kept as a raw int. This method neither checks nor combines any bits.
    /// </summary>
    public int GetStoreFlags() {
      return signer.IsRunningOnMono().TH();
    }

    public void SetStoreFlags(int value) {
      try {
        signer.IsRunningOnMono().P(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetStoreItems() {
      return signer.IsRunningOnMono().Tu();
    }

    /// <summary>
    /// Unlike the stored-item methods, the store-bytes group talks to signer directly. The as cast
    /// gives null when GetCurrentName2 returns anything other than a byte array.
    /// </summary>
    public byte[] GetStoreBytes() {
      return signer.GetCurrentName2() as byte[];
    }

    /// <summary>
    /// This setter hands over the caller's array without the clone the other byte-array setters
    /// make.
    /// </summary>
    public void SetStoreBytes(byte[] value) {
      try {
        signer.SetContentBytes(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetStoreBytesSegment(byte[] value, int offset, int length) {
      try {
        // The result of BufferHelper.F goes to SetContentBytes, which is the same target that
        // SetStoreBytes uses.
        signer.SetContentBytes(BufferHelper.F(value, offset, length));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// The text is encoded with the charset the processor reports at the time of the call. The same
    /// string can therefore give different bytes before and after a charset change. If the cast to
    /// TextProcessorBase fails, it throws InvalidCastException, which the catch does not wrap.
    /// </summary>
    public void SetStoreTextEncoded(string value) {
      try {
        signer.SetContentBytes(TextBytes.F(value, ((TextProcessorBase)signer).GetCharset()));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// GetNamespaceUri is called through an XmlOutputWriter cast and its result is cast to string.
    /// GetCanonicalization, by contrast, calls GetNamespaceUri on signer directly and uses the
    /// result as an int. A non-string result throws InvalidCastException here.
    /// </summary>
    public string GetBaseStoreText() {
      return (string)((XmlOutputWriter)signer).GetNamespaceUri();
    }

    public void SetBaseStoreText(string value) {
      // The setter uses the same XmlOutputWriter view as the getter. Only OpmlException is
      // wrapped, so a failed cast surfaces as InvalidCastException.
      try {
        ((XmlOutputWriter)signer).SetNamespaceUri(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// On the XmlOutputWriter view, IsRunningOnMono returns a string. The stored-item methods
    /// instead call IsRunningOnMono on signer and use the object it returns.
    /// </summary>
    public string GetBaseStoreValue() {
      return ((XmlOutputWriter)signer).IsRunningOnMono();
    }

    public void SetBaseStoreValue(string value) {
      try {
        // The setting is written through GetLength on signer, while its getter reads
        // IsRunningOnMono through the XmlOutputWriter view.
        signer.GetLength(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// On the XmlOutputWriter view, ThrowPendingErrors gives a string. The signup methods call
    /// ThrowPendingErrors on signer and treat the result as an ArrayList.
    /// </summary>
    public string GetBaseStoreName() {
      return ((XmlOutputWriter)signer).ThrowPendingErrors();
    }

    public void SetBaseStoreName(string value) {
      try {
        signer.SetOutputFile(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetBaseStoreLabel() {
      return ((XmlOutputWriter)signer).GetContent();
    }

    public void SetBaseStoreLabel(string value) {
      try {
        signer.SetContent(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// This reads the overwrite flag, which is false until SetBaseStoreFlag changes it, because the
    /// constructor sets it that way.
    /// </summary>
    public bool GetBaseStoreFlag() {
      return signer.CanOverwrite();
    }

    public void SetBaseStoreFlag(bool value) {
      try {
        signer.SetOverwrite(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// All signup methods work on the ArrayList from signer.ThrowPendingErrors(), fetched again on
    /// each call. This method passes index to RemoveEntryAt. Like the other list helpers and the
    /// index getters, it has no try block, so its exceptions reach the caller unwrapped.
    /// </summary>
    public void RegisterSignup(int index) {
      MelmeTro.includes.signup_rst.RemoveEntryAt<ArrayList>(signer.ThrowPendingErrors(), index, '\u00F9', 214);
    }

    public void ClearSignups() {
      TableInfoCollection.ClearList<ArrayList>(signer.ThrowPendingErrors(), 483, 452);
    }

    /// <summary>
    /// A new SignatureInfoBuilder with no arguments goes to AddToList. The index-based setters
    /// below can fill in its fields afterwards.
    /// </summary>
    public void AddSignupList() {
      SIGN.AddToList<ArrayList, object>(signer.ThrowPendingErrors(), new SignatureInfoBuilder(), 117, 'c');
    }

    /// <summary>
    /// The five strings go to the SignatureInfoBuilder constructor in the order received. This
    /// method validates none of them.
    /// </summary>
    public void AddSignupEntry(string id, string xmlData, string xmlFile, string xmlURI, string xmlDelegate) {
      SIGN.AddToList<ArrayList, object>(signer.ThrowPendingErrors(), new SignatureInfoBuilder(id, xmlData, xmlFile, xmlURI, xmlDelegate), 242, '\u00E4');
    }

    public int GetSignupCount() {
      return ColumnVisitor.CountItems<ArrayList>(signer.ThrowPendingErrors(), '\u0224', '\u024B');
    }

    /// <summary>
    /// Each index getter and setter fetches the item through FileAttachment.GetListItem and casts
    /// it to SignatureInfoBuilder, so an entry of any other type throws InvalidCastException. This
    /// getter also applies as string, which gives null when GetDigestAlgorithm returns a
    /// non-string.
    /// </summary>
    public string GetSignupValue(int index) {
      return ((SignatureInfoBuilder)FileAttachment.GetListItem<ArrayList>(signer.ThrowPendingErrors(), index, '\u02EC', 649)).GetDigestAlgorithm() as string;
    }

    public void SetSignupValue(int index, string v) {
      // This writes the digest algorithm field that GetSignupValue reads. The cast happens inside
      // the try, but only OpmlException is rewrapped.
      try {
        ((SignatureInfoBuilder)FileAttachment.GetListItem<ArrayList>(signer.ThrowPendingErrors(), index, '\u00C6', 163)).SetDigestAlgorithm(v);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// This reads the signature header. No setter in this class writes that field.
    /// </summary>
    public string GetSignupName(int index) {
      return ((SignatureInfoBuilder)FileAttachment.GetListItem<ArrayList>(signer.ThrowPendingErrors(), index, '\u014D', 296)).GetSignatureHeader();
    }

    /// <summary>
    /// This reads the canonicalization method field, which SetSignupName writes.
    /// </summary>
    public string GetSignupLabel(int index) {
      return ((SignatureInfoBuilder)FileAttachment.GetListItem<ArrayList>(signer.ThrowPendingErrors(), index, '\u01C2', 423)).GetCanonicalizationMethod();
    }

    public void SetSignupName(int index, string v) {
      // The value written here is read back by GetSignupLabel, which uses the same
      // canonicalization method field.
      try {
        ((SignatureInfoBuilder)FileAttachment.GetListItem<ArrayList>(signer.ThrowPendingErrors(), index, 'I', 44)).SetCanonicalizationMethod(v);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// This reads the reference id, which SetSignupKey writes at the same index.
    /// </summary>
    public string GetSignupKey(int index) {
      return ((SignatureInfoBuilder)FileAttachment.GetListItem<ArrayList>(signer.ThrowPendingErrors(), index, '\u0182', 487)).GetReferenceId();
    }

    public void SetSignupKey(int index, string v) {
      try {
        ((SignatureInfoBuilder)FileAttachment.GetListItem<ArrayList>(signer.ThrowPendingErrors(), index, '\u030B', 878)).SetReferenceId(v);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// This reads the base path, which SetSignupTag writes at the same index.
    /// </summary>
    public string GetSignupTag(int index) {
      return ((SignatureInfoBuilder)FileAttachment.GetListItem<ArrayList>(signer.ThrowPendingErrors(), index, '\u0158', 317)).GetBasePath();
    }

    public void SetSignupTag(int index, string v) {
      try {
        ((SignatureInfoBuilder)FileAttachment.GetListItem<ArrayList>(signer.ThrowPendingErrors(), index, 'X', 61)).SetBasePath(v);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// GetSignupText and SetSignupText use GetValueSegment and ReportError on signer. They do not
    /// touch the signup list.
    /// </summary>
    public string GetSignupText() {
      return signer.GetValueSegment();
    }

    public void SetSignupText(string value) {
      try {
        signer.ReportError(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// The transform-set methods mirror the transform methods above, with the same argument shapes
    /// and the same copy rule for arrays. Each of them calls SetSignatureEvent instead of
    /// SetReferenceEvent, and clearing passes null here too.
    /// </summary>
    public void ClearTransformSet() {
      try {
        signer.SetSignatureEvent(null);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddEmptyTransformSet() {
      try {
        signer.SetSignatureEvent(new CertificateHolder());
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddFlagTransformSet(bool flag) {
      try {
        signer.SetSignatureEvent(new CertificateHolder(flag));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddNamedTransformSet(string name) {
      try {
        signer.SetSignatureEvent(new CertificateHolder(name));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddNamedFlagTransformSet(string name, bool flag) {
      try {
        signer.SetSignatureEvent(new CertificateHolder(name, flag));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// A null array stays null; any other array is cloned before the holder gets it.
    /// </summary>
    public void AddBinaryTransformSet(byte[] data) {
      try {
        signer.SetSignatureEvent(new CertificateHolder(data == null ? null : ((byte[])(data ?? new byte[0]).Clone())));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddBinaryFlagTransformSet(byte[] data, bool flag) {
      try {
        signer.SetSignatureEvent(new CertificateHolder(data == null ? null : ((byte[])(data ?? new byte[0]).Clone()), flag));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddIdTransformSet(int kind, string first, string second, string third) {
      try {
        signer.SetSignatureEvent(new CertificateHolder(kind, first, second, third));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddIdFlagTransformSet(int kind, string first, string second, string third, bool flag) {
      try {
        signer.SetSignatureEvent(new CertificateHolder(kind, first, second, third, flag));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddIdBinaryTransformSet(int kind, string first, string second, byte[] third) {
      try {
        signer.SetSignatureEvent(new CertificateHolder(kind, first, second, third == null ? null : ((byte[])(third ?? new byte[0]).Clone())));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddIdBinaryFlagTransformSet(int kind, string first, string second, byte[] third, bool flag) {
      try {
        signer.SetSignatureEvent(new CertificateHolder(kind, first, second, third == null ? null : ((byte[])(third ?? new byte[0]).Clone()), flag));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddBinaryIdTransformSet(int kind, byte[] first, string second, string third) {
      try {
        signer.SetSignatureEvent(new CertificateHolder(kind, first == null ? null : ((byte[])(first ?? new byte[0]).Clone()), second, third));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddBinaryIdFlagTransformSet(int kind, byte[] first, string second, string third, bool flag) {
      try {
        signer.SetSignatureEvent(new CertificateHolder(kind, first == null ? null : ((byte[])(first ?? new byte[0]).Clone()), second, third, flag));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddDualBinaryTransformSet(int kind, byte[] first, string second, byte[] third) {
      try {
        signer.SetSignatureEvent(new CertificateHolder(kind, first == null ? null : ((byte[])(first ?? new byte[0]).Clone()), second, third == null ? null : ((byte[])(third ?? new byte[0]).Clone())));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddDualBinaryFlagTransformSet(int kind, byte[] first, string second, byte[] third, bool flag) {
      try {
        signer.SetSignatureEvent(new CertificateHolder(kind, first == null ? null : ((byte[])(first ?? new byte[0]).Clone()), second, third == null ? null : ((byte[])(third ?? new byte[0]).Clone()), flag));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// The digest-item group, from here to GetDigestItems, calls the same member names as the
    /// stored-item group, but on the object returned by signer.GetSyncRoot(), fetched again on each
    /// call. The facade names line up differently in the two groups. For example, GetDigestSubject
    /// calls Tg, which GetStoredIssuer calls on the other object.
    /// </summary>
    public string GetDigestText() {
      return signer.GetSyncRoot().Wc();
    }

    public byte[] GetDigestBytes() {
      return signer.GetSyncRoot().P();
    }

    /// <summary>
    /// Null is passed on as null; any other array is cloned before K receives it.
    /// </summary>
    public void SetDigestBytes(byte[] value) {
      try {
        signer.GetSyncRoot().K(value == null ? null : ((byte[])(value ?? new byte[0]).Clone()));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetDigestBytesSegment(byte[] value, int offset, int length) {
      try {
        signer.GetSyncRoot().K(BufferHelper.F(value, offset, length));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// As in SetStoredTextValue, the text goes through BufferHelper.Ux and then to K.
    /// </summary>
    public void SetDigestText(string value) {
      try {
        signer.GetSyncRoot().K(BufferHelper.Ux(value));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetDigestValue() {
      return signer.GetSyncRoot().Wo();
    }

    public string GetDigestHash() {
      return signer.GetSyncRoot().WB();
    }

    /// <summary>
    /// The value goes to l, the same member name that SetStoredName calls on the stored object.
    /// </summary>
    public void SetDigestHash(string value) {
      try {
        signer.GetSyncRoot().l(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetDigestSubject() {
      return signer.GetSyncRoot().Tg();
    }

    public string GetDigestIssuer() {
      return signer.GetSyncRoot().WP();
    }

    public string GetDigestSerial() {
      return signer.GetSyncRoot().TQ();
    }

    public bool IsDigestFlagSet() {
      return signer.GetSyncRoot().Wz();
    }

    public string GetDigestLabel() {
      return signer.GetSyncRoot().WF();
    }

    public string GetDigestAlias() {
      return signer.GetSyncRoot().TW();
    }

    public string GetDigestFormat() {
      return signer.GetSyncRoot().TB();
    }

    public void SetDigestFormat(string value) {
      try {
        signer.GetSyncRoot().J(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public int GetDigestKeyType() {
      return signer.GetSyncRoot().Tm();
    }

    public string GetDigestPassword() {
      return signer.GetSyncRoot().Ta();
    }

    public string GetDigestContainer() {
      return signer.GetSyncRoot().Tc();
    }

    public byte[] GetDigestBlob() {
      return signer.GetSyncRoot().c();
    }

    public void SetDigestBlob(byte[] value) {
      try {
        // Null is passed on as null; any other array is cloned before c receives it.
        signer.GetSyncRoot().c(value == null ? null : ((byte[])(value ?? new byte[0]).Clone()));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetDigestBlobSegment(byte[] value, int offset, int length) {
      try {
        signer.GetSyncRoot().c(BufferHelper.F(value, offset, length));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetDigestBlobText(string value) {
      try {
        signer.GetSyncRoot().c(BufferHelper.Ux(value));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetDigestDescription() {
      return signer.GetSyncRoot().o();
    }

    public void SetDigestDescription(string value) {
      try {
        signer.GetSyncRoot().F(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// Gets a value indicating the kind of key store.
    /// </summary>
    public int GetDigestType() {
      // This returns the raw code. GetDigestTypeName and SetDigestTypeName use the same 0-to-17
      // code list as the store type.
      return signer.GetSyncRoot().r();
    }

    /// <summary>
    /// Gets the name of the kind of key store.
    /// </summary>
    public string GetDigestTypeName() {
      try {
        int value = this.GetDigestType();
		    // These are the same eighteen names and codes as in GetStoreTypeName; for example, 16
		    // gives "XMLFILE". Unknown codes are rethrown as CryptoWrapperException.
		    switch (value) {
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
          default: throw new OpmlException(System.String.Concat("The Enum value '", value, "' is invalid."));
        }
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// Sets a value indicating the kind of key store.
    /// </summary>
    public void SetDigestType(int value) {
      try {
        // There is no range check here. The code goes straight to a on the digest object.
        signer.GetSyncRoot().a(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// Sets the kind of key store by its name.
    /// </summary>
    public void SetDigestTypeName(string value) {
      try {
        if (value == null)
          throw new OpmlException("The Enum string value can't be null.");
        string s = unauth_rst.NormalizeName<string>(value, 774, 848);
        // This variant tests s != null where the others test s is string. For a string variable
        // both tests fail only on null, so the behavior is the same.
        if (s != null) {
                // This method uses its own table, EnumCache.iw, filled with the same eighteen
                // pairs as EnumCache.lkn. For example, "MACHINE" finds 1 and calls
                // SetDigestType(1).
                if (EnumCache.iw == null) {
                  EnumCache.iw = new Dictionary<string, int>(18);
                  EnumCache.iw.Add("USER", 0);
                  EnumCache.iw.Add("MACHINE", 1);
                  EnumCache.iw.Add("PFXFILE", 2);
                  EnumCache.iw.Add("PFXBLOB", 3);
                  EnumCache.iw.Add("JKSFILE", 4);
                  EnumCache.iw.Add("JKSBLOB", 5);
                  EnumCache.iw.Add("PEMKEY_FILE", 6);
                  EnumCache.iw.Add("PEMKEY_BLOB", 7);
                  EnumCache.iw.Add("PUBLIC_KEY_FILE", 8);
                  EnumCache.iw.Add("PUBLIC_KEY_BLOB", 9);
                  EnumCache.iw.Add("SSHPUBLIC_KEY_BLOB", 10);
                  EnumCache.iw.Add("P7BFILE", 11);
                  EnumCache.iw.Add("P7BBLOB", 12);
                  EnumCache.iw.Add("SSHPUBLIC_KEY_FILE", 13);
                  EnumCache.iw.Add("PPKFILE", 14);
                  EnumCache.iw.Add("PPKBLOB", 15);
                  EnumCache.iw.Add("XMLFILE", 16);
                  EnumCache.iw.Add("XMLBLOB", 17);
                }
                if (EnumCache.iw.TryGetValue(s, out int code)) {
          switch (code) {
            case 0: { SetDigestType(0); return; }
            case 1: { SetDigestType(1); return; }
            case 2: { SetDigestType(2); return; }
            case 3: { SetDigestType(3); return; }
            case 4: { SetDigestType(4); return; }
            case 5: { SetDigestType(5); return; }
            case 6: { SetDigestType(6); return; }
            case 7: { SetDigestType(7); return; }
            case 8: { SetDigestType(8); return; }
            case 9: { SetDigestType(9); return; }
            case 10: { SetDigestType(10); return; }
            case 11: { SetDigestType(11); return; }
            case 12: { SetDigestType(12); return; }
            case 13: { SetDigestType(13); return; }
            case 14: { SetDigestType(14); return; }
            case 15: { SetDigestType(15); return; }
            case 16: { SetDigestType(16); return; }
            case 17: { SetDigestType(17); return; }
          }
        }}
        throw new OpmlException(System.String.Concat("The Enum string value '", value, "' is invalid."));
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetDigestLocation() {
      return signer.GetSyncRoot().Wx();
    }

    public void SetDigestLocation(string value) {
      try {
        signer.GetSyncRoot().Y(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetDigestAddress() {
      return signer.GetSyncRoot().WT();
    }

    public string GetDigestPath() {
      return signer.GetSyncRoot().TE();
    }

    public string GetDigestUser() {
      return signer.GetSyncRoot().TD();
    }

    public string GetDigestDomain() {
      return signer.GetSyncRoot().To();
    }

    public string GetDigestSecret() {
      return signer.GetSyncRoot().Tr();
    }

    public void SetDigestSecret(string value) {
      try {
        signer.GetSyncRoot().o(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public int GetDigestFlags() {
      return signer.GetSyncRoot().TH();
    }

    public void SetDigestFlags(int value) {
      try {
        signer.GetSyncRoot().P(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public string GetDigestItems() {
      return signer.GetSyncRoot().Tu();
    }

    /// <summary>
    /// GetWriter's result is returned only if it is a string; anything else becomes null through
    /// the as cast.
    /// </summary>
    public string GetReportText() {
      return signer.GetWriter() as string;
    }

    /// <summary>
    /// This pairs with GetReportText. The value is written through QueryProperty, while it is read
    /// back through GetWriter.
    /// </summary>
    public void SetReportText(string value) {
      try {
        signer.QueryProperty(value);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public string ResolveName(string namevalue) {
      object result;
      try {
        // The processor reads the setting through its config reader.
        result = signer.ReadProperty(namevalue);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
      // The cast to string is outside the try. A non-string result therefore throws an unwrapped
      // InvalidCastException, while a null result returns null.
      return (string)result;
    }

    public void Reset() {
      try {
        // Reset and Commit map to Flush2 and ResetDocument on the processor.
        signer.Flush2();
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// Nothing in the facade itself is cleared here; the listener and the processor reference stay
    /// as they are.
    /// </summary>
    public void Commit() {
      try {
        signer.ResetDocument();
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void AddStream(Stream s) {
      try {
        // The source stream goes to SetSourceStream, and SetStream's stream goes to
        // SetTargetStream. Both are cast to StreamAdapter first, and only OpmlException from the
        // call is rewrapped.
        signer.SetSourceStream((StreamAdapter)s);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    public void SetStream(Stream s) {
      try {
        signer.SetTargetStream((StreamAdapter)s);
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// Runs the signing operation.
    /// </summary>
    public void Flush() {
      try {
        // Sign runs on whatever the earlier setters left on the processor. The facade keeps no
        // inputs of its own, so every source, key and transform setting has to be made before this
        // call.
        signer.Sign();
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// Runs the verification operation.
    /// </summary>
    public void Finish() {
      try {
        // Verify runs on the same processor state that Sign uses. The facade resets nothing
        // between calls, so settings made for signing are still present here.
        signer.Verify();
      } catch (OpmlException ex) {
        throw new CryptoWrapperException(ex);
      }
    }

    /// <summary>
    /// The four Notify methods are virtual, so a subclass can intercept notifications. An override
    /// that does not call the base version stops the listener from receiving that notification.
    /// With no listener set, the notification is dropped.
    /// </summary>
    public virtual void NotifyItem(int noname, string URI){
			if (this.listener != null) {
				this.listener.OnError(noname, URI);
			}
    }

    /// <summary>
    /// The parameter names differ from the callback's: size is bytesProcessed, index is
    /// percentDone, mode is direction, and ret is the cancel array, which is passed on unchanged.
    /// </summary>
    public virtual void NotifyBlock(long size, int index, int mode, bool[] ret){
			if (this.listener != null) {
				this.listener.OnProgress(size, index, mode, ret);
			}
    }

    /// <summary>
    /// The text and the flag from OnNotify reach the listener's OnNotify unchanged.
    /// </summary>
    public virtual void NotifyFlag(string element, bool selection){
			if (this.listener != null) {
				this.listener.OnNotify(element, selection);
			}
    }

    /// <summary>
    /// This is the end of the route from OnLog. The message arrives at the listener's OnLog as it
    /// was received.
    /// </summary>
    public virtual void NotifyText(string Description){
			if (this.listener != null) {
				this.listener.OnLog(Description);
			}
    }

  }
}
