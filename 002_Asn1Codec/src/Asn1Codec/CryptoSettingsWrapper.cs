/*
 * Wraps one SmimeMessage so that callers can set it up and run its operations (sign, verify,
 * encrypt, decrypt, forward) through flat methods, and routes three kinds of callback to an
 * optional CryptoHostBase sink. The constructor creates the shared context, then the message with
 * this wrapper as both constructor arguments, then applies default settings. Every later member
 * reaches the message through context.Detail. The signing identity, the envelope identity and four
 * lists (message headers, transfer headers, recipient certificates, result certificates) are
 * exposed by index. Setters and operations rethrow OpmlException as CryptoWrapperException, while
 * most getters let exceptions through unwrapped.
 */
namespace Asn1Codec
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.SqlTypes;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Each instance owns the SmimeMessage it creates and releases it in Dispose. The three virtual
    /// forwarding methods can be overridden to handle events without a sink. Every other public
    /// member depends on context.Detail being non-null, so none of them may be used after Dispose
    /// or after a constructor whose message creation failed.
    /// </summary>
    public class CryptoSettingsWrapper : AttributeCollector, IDisposable
    {
        // Fields
        private PkcsAttributeSequence.AttributeContext context = null;

        // Methods
        public CryptoSettingsWrapper() : this(null)
        {
        }

        /// <summary>
        /// sink may be null. In that case the forwarding methods drop every event until
        /// SetEventSink supplies a sink. The parameterless constructor chains here with null, so it
        /// behaves exactly like new CryptoSettingsWrapper(null).
        /// </summary>
        public CryptoSettingsWrapper(CryptoHostBase sink)
        {
            // A new context is created for every instance, so this wrapper's message and sink are
            // never reached through another wrapper's context.
            this.context = new PkcsAttributeSequence.AttributeContext();
            // Set to null explicitly so that, if the SmimeMessage constructor below throws, Detail
            // stays null instead of pointing at a partly built message.
            this.context.Detail = null;
            // Stored before the message exists. The forwarding methods read Source each time they
            // run, so a later SetEventSink takes effect for the next event without rebuilding
            // anything.
            this.context.Source = sink;
            // If any step in this block throws OpmlException, the steps after it are skipped and
            // the exception is swallowed, so the constructor never fails on it. Detail is then
            // null if the message constructor threw, or set with only the defaults applied before
            // the failing call.
            try
            {
                // This instance is passed for both constructor arguments, which links the message
                // back to the wrapper. Dispose is the only member that releases the message again.
                this.context.Detail = new SmimeMessage(this, this);
                // The first four defaults are: include the signing certificate, cipher 3DES,
                // process in parts, and not partial. SetSecurityFlag, SetSecurityText,
                // SetSecurityFlagTwo and SetSecurityFlagThree change them later, and the matching
                // Get members read them back.
                this.context.Detail.SetIncludeSigningCertificate(true);
                this.context.Detail.SetCipherAlgorithm("3DES");
                this.context.Detail.SetProcessInParts(true);
                this.context.Detail.SetIsPartial(false);
                // The passphrase, raw content, message header and file path are set up here as
                // well. SetSecurityName, SetSecurityBytes, SetWHText and SetRPText later write the
                // same four settings through the same message calls.
                this.context.Detail.SetPassphrase("");
                this.context.Detail.SetRawContent(new byte[0]);
                this.context.Detail.AddMessageHeader("");
                this.context.Detail.SetFilePath("");
                // The digest defaults to SHA256. GetTertiaryText and SetTertiaryText read and
                // replace it after construction.
                this.context.Detail.SetDigestAlgorithm("SHA256");
            }
            catch (OpmlException)
            {
            }
        }

        /// <summary>
        /// Forwards an error code and its description to the sink's OX. When no sink is set, the
        /// report is dropped without any error. The method is virtual, so a subclass can handle
        /// errors itself whether or not a sink is present.
        /// </summary>
        public virtual void OnErrorReported(int code, string description)
        {
            if (this.context.Source != null)
            {
                this.context.Source.OX(code, description);
            }
        }

        /// <summary>
        /// Forwards three strings to the sink's XE, in the same order they were received. The rule
        /// is the same as for OnErrorReported: a null Source silently drops the call. Because
        /// Source is read on each call, a sink attached later only sees events raised after it was
        /// attached.
        /// </summary>
        public virtual void NotifyItemsAdded(string name, string value, string detail)
        {
            if (this.context.Source != null)
            {
                this.context.Source.XE(name, value, detail);
            }
        }

        /// <summary>
        /// Forwards a name and value pair to the sink's Om. The same null-sink rule applies as for
        /// the other two forwarders.
        /// </summary>
        public virtual void NotifyValueSet(string name, string value)
        {
            if (this.context.Source != null)
            {
                this.context.Source.Om(name, value);
            }
        }

        /// <summary>
        /// Releases the message and clears Detail. The null check turns a second Dispose into a
        /// no-op. Afterwards, every member that dereferences Detail throws NullReferenceException.
        /// The forwarders and SetEventSink keep working, because they touch only Source.
        /// </summary>
        public void Dispose()
        {
            if (this.context.Detail != null)
            {
                this.context.Detail.Dispose();
                // Cleared right after disposal so that the null check above stops the same message
                // from being disposed twice.
                this.context.Detail = null;
            }
        }

        /// <summary>
        /// Replaces the sink, or removes it when given null, for all three forwarding methods. The
        /// message and its settings are left untouched.
        /// </summary>
        public void SetEventSink(CryptoHostBase sink)
        {
            this.context.Source = sink;
        }

        /// <summary>
        /// Clears the signing identity by passing null. Like every setter in this class, it catches
        /// OpmlException from the message and throws CryptoWrapperException built from the caught
        /// exception, so callers only need to catch the wrapper type.
        /// </summary>
        public void ApplyNull()
        {
            try
            {
                this.context.Detail.SetSigningIdentity(null);
            }
            catch (OpmlException ex)
            {
                // The detour through object and back cannot fail: error still refers to the caught
                // OpmlException, so the cast on the next line always succeeds.
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Installs a CertificateHolder made by its parameterless constructor as the signing
        /// identity, replacing whatever identity was installed before.
        /// </summary>
        public void ApplyDefault()
        {
            try
            {
                this.context.Detail.SetSigningIdentity(new CertificateHolder());
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// The Apply methods from ApplyDefault through ApplyBytePairFlag differ only in which
        /// CertificateHolder constructor they call. C# overload resolution picks it from the static
        /// argument types, which is why each mix of string or byte[] store and subject, with or
        /// without a flag, needs its own method.
        /// </summary>
        public void ApplyFlag(bool flag)
        {
            try
            {
                this.context.Detail.SetSigningIdentity(new CertificateHolder(flag));
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// text goes to the CertificateHolder(string) overload unchanged. This class does not check
        /// it for null or empty.
        /// </summary>
        public void ApplyText(string text)
        {
            try
            {
                this.context.Detail.SetSigningIdentity(new CertificateHolder(text));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Same as ApplyText, but the extra flag selects the two-argument string overload.
        /// </summary>
        public void ApplyTextFlag(string text, bool flag)
        {
            try
            {
                this.context.Detail.SetSigningIdentity(new CertificateHolder(text, flag));
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Copies the caller's bytes before building the identity. This keeps later edits to the
        /// caller's array from reaching the stored identity.
        /// </summary>
        public void ApplyBytes(byte[] data)
        {
            try
            {
                // Array.Clone on a byte[] copies every element. A null argument stays null.
                // Because buffer is typed byte[], even null selects the byte[] overload and not
                // the string one, so ApplyBytes(null) builds CertificateHolder((byte[])null).
                byte[] buffer = (data != null) ? ((byte[]) ((data)).Clone()) : null;
                this.context.Detail.SetSigningIdentity(new CertificateHolder(buffer));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Same as ApplyBytes with the flag added. The clone sits inside the try, but only the
        /// CertificateHolder or SetSigningIdentity calls can raise the OpmlException that gets
        /// wrapped.
        /// </summary>
        public void ApplyBytesFlag(byte[] data, bool flag)
        {
            try
            {
                byte[] buffer = (data != null) ? ((byte[]) ((data)).Clone()) : null;
                this.context.Detail.SetSigningIdentity(new CertificateHolder(buffer, flag));
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Four-argument form: store type, store, store password and subject, all passed through.
        /// storeType is handed on without any range check in this class, so its valid values are
        /// decided by CertificateHolder.
        /// </summary>
        public void ApplyIdentity(int storeType, string store, string storePassword, string subject)
        {
            try
            {
                this.context.Detail.SetSigningIdentity(new CertificateHolder(storeType, store, storePassword, subject));
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Same as ApplyIdentity, but the trailing flag selects the five-argument overload.
        /// </summary>
        public void ApplyIdentityFlag(int storeType, string store, string storePassword, string subject, bool flag)
        {
            try
            {
                this.context.Detail.SetSigningIdentity(new CertificateHolder(storeType, store, storePassword, subject, flag));
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Here the subject arrives as bytes and is cloned. The store and password strings are
        /// passed as they are.
        /// </summary>
        public void ApplyIdentityBytes(int storeType, string store, string storePassword, byte[] subject)
        {
            try
            {
                byte[] buffer = (subject != null) ? ((byte[]) ((subject)).Clone()) : null;
                this.context.Detail.SetSigningIdentity(new CertificateHolder(storeType, store, storePassword, buffer));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Same as ApplyIdentityBytes plus the flag. Only the subject bytes are copied.
        /// </summary>
        public void ApplyIdentityBytesFlag(int storeType, string store, string storePassword, byte[] subject, bool flag)
        {
            try
            {
                byte[] buffer = (subject != null) ? ((byte[]) ((subject)).Clone()) : null;
                this.context.Detail.SetSigningIdentity(new CertificateHolder(storeType, store, storePassword, buffer, flag));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Here the store is the byte array that gets cloned, while the subject stays a string.
        /// This is the mirror image of ApplyIdentityBytes.
        /// </summary>
        public void ApplyBytesIdentity(int storeType, byte[] store, string storePassword, string subject)
        {
            try
            {
                byte[] buffer = (store != null) ? ((byte[]) ((store)).Clone()) : null;
                this.context.Detail.SetSigningIdentity(new CertificateHolder(storeType, buffer, storePassword, subject));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Same as ApplyBytesIdentity plus the flag.
        /// </summary>
        public void ApplyBytesIdentityFlag(int storeType, byte[] store, string storePassword, string subject, bool flag)
        {
            try
            {
                byte[] buffer = (store != null) ? ((byte[]) ((store)).Clone()) : null;
                this.context.Detail.SetSigningIdentity(new CertificateHolder(storeType, buffer, storePassword, subject, flag));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// The store and the subject are cloned independently. Either one may be null without
        /// affecting the copy of the other.
        /// </summary>
        public void ApplyBytePair(int storeType, byte[] store, string storePassword, byte[] subject)
        {
            try
            {
                byte[] buffer = (store != null) ? ((byte[]) ((store)).Clone()) : null;
                byte[] buffer2 = (subject != null) ? ((byte[]) ((subject)).Clone()) : null;
                this.context.Detail.SetSigningIdentity(new CertificateHolder(storeType, buffer, storePassword, buffer2));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Same as ApplyBytePair with the flag, which selects the five-argument overload.
        /// </summary>
        public void ApplyBytePairFlag(int storeType, byte[] store, string storePassword, byte[] subject, bool flag)
        {
            try
            {
                byte[] buffer = (store != null) ? ((byte[]) ((store)).Clone()) : null;
                byte[] buffer2 = (subject != null) ? ((byte[]) ((subject)).Clone()) : null;
                this.context.Detail.SetSigningIdentity(new CertificateHolder(storeType, buffer, storePassword, buffer2, flag));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Every signing-identity accessor calls GetSigningIdentity afresh, so it always works on
        /// the identity installed most recently by an Apply method. The hard cast lets null through
        /// but throws InvalidCastException for any non-string result of Wc. That exception is not
        /// wrapped here.
        /// </summary>
        public string GetPrimaryText()
        {
            object value = this.context.Detail.GetSigningIdentity().Wc();
            return (string) value;
        }

        /// <summary>
        /// No copy is made here, unlike the byte setters below, which clone their input. A non-null
        /// Array that is not a byte[] makes the cast throw.
        /// </summary>
        public byte[] GetPrimaryBytes()
        {
            Array array = this.context.Detail.GetSigningIdentity().P();
            return (byte[]) array;
        }

        /// <summary>
        /// Clones data and stores the copy through K on the current signing identity. Failures come
        /// back as CryptoWrapperException.
        /// </summary>
        public void SetPrimaryBytes(byte[] data)
        {
            try
            {
                byte[] buffer = (data != null) ? ((byte[]) ((data)).Clone()) : null;
                this.context.Detail.GetSigningIdentity().K(buffer);
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// data, offset and length are handed unchanged to BufferHelper.F, and its result goes to
        /// K. This class performs no bounds checking of its own on the slice.
        /// </summary>
        public void SetPrimarySlice(byte[] data, int offset, int length)
        {
            try
            {
                this.context.Detail.GetSigningIdentity().K(BufferHelper.F(data, offset, length));
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Passes text through BufferHelper.Ux and stores the result through K. This is the same
        /// entry point the byte and slice setters use, so the three setters overwrite one another.
        /// </summary>
        public void SetPrimaryString(string text)
        {
            try
            {
                this.context.Detail.GetSigningIdentity().K(BufferHelper.Ux(text));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// The result is declared as IEquatable&lt;string&gt; but returned through a hard cast.
        /// Only a string or null is accepted; anything else throws InvalidCastException.
        /// </summary>
        public string GetPrimaryAltText()
        {
            IEquatable<string> value = this.context.Detail.GetSigningIdentity().Wo();
            return (string) value;
        }

        /// <summary>
        /// Uses as instead of a cast, so a result of any other type comes back as null instead of
        /// throwing.
        /// </summary>
        public string GetPrimaryHashText()
        {
            IEquatable<string> value = this.context.Detail.GetSigningIdentity().WB();
            return (value as string);
        }

        /// <summary>
        /// Writes value through l on the signing identity. SetPrimaryName below writes through J, a
        /// different member, so the two setters are not interchangeable.
        /// </summary>
        public void SetPrimaryValue(string value)
        {
            try
            {
                this.context.Detail.GetSigningIdentity().l(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Tg's IEnumerable&lt;char&gt; result is hard-cast to string, so a char sequence that is
        /// not a string throws.
        /// </summary>
        public string GetPrimaryChars()
        {
            IEnumerable<char> enumerable = this.context.Detail.GetSigningIdentity().Tg();
            return (string) enumerable;
        }

        /// <summary>
        /// Tolerant conversion with as: a non-string result gives null.
        /// </summary>
        public string GetPrimaryCloneText()
        {
            ICloneable cloneable = this.context.Detail.GetSigningIdentity().WP();
            return (cloneable as string);
        }

        public string GetPrimaryEnumerable()
        {
            IEnumerable<char> enumerable = this.context.Detail.GetSigningIdentity().TQ();
            return (string) enumerable;
        }

        /// <summary>
        /// Returns the bool from Wz directly; no conversion or wrapping is involved.
        /// </summary>
        public bool GetPrimaryFlag()
        {
            bool flag = this.context.Detail.GetSigningIdentity().Wz();
            return flag;
        }

        public string GetPrimaryEnumText()
        {
            IEnumerable enumerable = this.context.Detail.GetSigningIdentity().WF();
            return (enumerable as string);
        }

        /// <summary>
        /// Hard cast from IComparable, so a non-string comparable value throws
        /// InvalidCastException.
        /// </summary>
        public string GetPrimaryComparable()
        {
            IComparable value = this.context.Detail.GetSigningIdentity().TW();
            return (string) value;
        }

        public string GetPrimaryObjectText()
        {
            object value = this.context.Detail.GetSigningIdentity().TB();
            return (string) value;
        }

        /// <summary>
        /// Writes through J. OpmlException is wrapped as in every other setter.
        /// </summary>
        public void SetPrimaryName(string name)
        {
            try
            {
                this.context.Detail.GetSigningIdentity().J(name);
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Returns Tm's int unchanged.
        /// </summary>
        public int GetPrimaryInt()
        {
            int num = this.context.Detail.GetSigningIdentity().Tm();
            return num;
        }

        public string GetPrimaryConvertible()
        {
            IConvertible convertible = this.context.Detail.GetSigningIdentity().Ta();
            return (convertible as string);
        }

        public string GetPrimaryAsText()
        {
            object value = this.context.Detail.GetSigningIdentity().Tc();
            return (value as string);
        }

        /// <summary>
        /// c() with no arguments reads, and c(byte[]) writes. The raw getters and setters that
        /// follow use this pair the same way GetPrimaryBytes and SetPrimaryBytes use P and K. The
        /// returned array is hard-cast and not copied.
        /// </summary>
        public byte[] GetPrimaryRawBytes()
        {
            object value = this.context.Detail.GetSigningIdentity().c();
            return (byte[]) value;
        }

        /// <summary>
        /// Clones data before storing it through c, for the same reason the Apply byte methods
        /// clone.
        /// </summary>
        public void SetPrimaryRawBytes(byte[] data)
        {
            try
            {
                byte[] buffer = (data != null) ? ((byte[]) ((data)).Clone()) : null;
                this.context.Detail.GetSigningIdentity().c(buffer);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Slice form of SetPrimaryRawBytes. The arguments go to BufferHelper.F exactly as in
        /// SetPrimarySlice.
        /// </summary>
        public void SetPrimaryRawSlice(byte[] data, int offset, int length)
        {
            try
            {
                this.context.Detail.GetSigningIdentity().c(BufferHelper.F(data, offset, length));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Text form that stores BufferHelper.Ux(text) through c.
        /// </summary>
        public void SetPrimaryRawText(string text)
        {
            try
            {
                this.context.Detail.GetSigningIdentity().c(BufferHelper.Ux(text));
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Reads o(). Writing is asymmetric: SetPrimaryRawString writes through F, and a separate
        /// o(string) overload is used by SetPrimaryOText.
        /// </summary>
        public string GetPrimaryRawText()
        {
            object value = this.context.Detail.GetSigningIdentity().o();
            return (string) value;
        }

        /// <summary>
        /// Writes value through F on the signing identity. The matching read is GetPrimaryRawText
        /// through o().
        /// </summary>
        public void SetPrimaryRawString(string value)
        {
            try
            {
                this.context.Detail.GetSigningIdentity().F(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Returns the raw code from r. GetKeyStoreName turns it into text, and SetKeyStoreCode
        /// writes a code back through a.
        /// </summary>
        public int GetKeyStoreCode()
        {
            int num = this.context.Detail.GetSigningIdentity().r();
            return num;
        }

        /// <summary>
        /// Maps the code to a name with a switch that must stay in step with the dictionary in
        /// SetKeyStoreName, so that names round-trip. For example, 0 gives USER, 3 gives PFXBLOB
        /// and 17 gives XMLBLOB. Any other value, such as 18 or -1, falls out of the switch and
        /// throws OpmlException, which the surrounding catch turns into CryptoWrapperException.
        /// </summary>
        public string GetKeyStoreName()
        {
            // Declared before the try so that the error text after the switch can quote it. It is
            // always assigned before the switch reads it.
            int code = 0;
            try
            {
                // Called inside the try. GetKeyStoreCode has no wrapper of its own, so an
                // OpmlException from it is wrapped here too.
                code = this.GetKeyStoreCode();
                switch (code)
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
                }
                // Reached only when no case matched. This throw lands in the catch just below, so
                // callers see CryptoWrapperException and never a bare OpmlException.
                throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", code, "' is invalid.", 'í', 'ä'));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException(error);
            }
        }

        /// <summary>
        /// Stores the code through a without checking its range. Only SetKeyStoreName limits input,
        /// by accepting the listed names alone.
        /// </summary>
        public void SetKeyStoreCode(int code)
        {
            try
            {
                this.context.Detail.GetSigningIdentity().a(code);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Turns a key store name into its code and stores it through SetKeyStoreCode. The name
        /// first goes through MelmeTro.unauth_rst.NormalizeName, and the result is looked up in a
        /// map built on first use. For example, PFXFILE finds 2 and ends in SetKeyStoreCode(2). A
        /// null normalized result, or text with no entry, reaches the final throw. Every
        /// OpmlException raised in the body is wrapped.
        /// </summary>
        public void SetKeyStoreName(string name)
        {
            try
            {
                if (name == null)
                {
                    // Checked first so that null never reaches NormalizeName or the dictionary. It
                    // throws OpmlException, which is then wrapped like any other failure.
                    throw new OpmlException("The Enum string value can't be null.");
                }
                // The lookup uses this result and not name. The error message at the end still
                // quotes the caller's original name.
                IComparable<string> normalized = MelmeTro.unauth_rst.NormalizeName<string>(name, 132, 210);
                if (normalized != null)
                {
                    // Built once and kept in the static EnumCache.lki, so all instances share it.
                    // Every later call skips straight to the lookup.
                    if (EnumCache.lki == null)
                    {
                        // The capacity 0x12 (18) equals the number of entries, codes 0 through
                        // 0x11 (17). The dictionary uses the default string comparer, so matching
                        // is ordinal and case-sensitive on the normalized text. Entries must
                        // mirror the switch in GetKeyStoreName.
                        Dictionary<string, int> dictionary = new Dictionary<string, int>(0x12) {
                            { 
                                "USER",
                                0
                            },
                            { 
                                "MACHINE",
                                1
                            },
                            { 
                                "PFXFILE",
                                2
                            },
                            { 
                                "PFXBLOB",
                                3
                            },
                            { 
                                "JKSFILE",
                                4
                            },
                            { 
                                "JKSBLOB",
                                5
                            },
                            { 
                                "PEMKEY_FILE",
                                6
                            },
                            { 
                                "PEMKEY_BLOB",
                                7
                            },
                            { 
                                "PUBLIC_KEY_FILE",
                                8
                            },
                            { 
                                "PUBLIC_KEY_BLOB",
                                9
                            },
                            { 
                                "SSHPUBLIC_KEY_BLOB",
                                10
                            },
                            { 
                                "P7BFILE",
                                11
                            },
                            { 
                                "P7BBLOB",
                                12
                            },
                            { 
                                "SSHPUBLIC_KEY_FILE",
                                13
                            },
                            { 
                                "PPKFILE",
                                14
                            },
                            { 
                                "PPKBLOB",
                                15
                            },
                            { 
                                "XMLFILE",
                                0x10
                            },
                            { 
                                "XMLBLOB",
                                0x11
                            }
                        };
                        // Assigned only after the initializer has added every entry, so the field
                        // never holds a partly filled map.
                        EnumCache.lki = dictionary;
                    }
                    // A miss leaves code at 0, but that value is never used: control then falls
                    // through to the throw.
                    int code = 0;
                    if (EnumCache.lki.TryGetValue(normalized as string, out code))
                    {
                        // SetKeyStoreCode does its own wrapping. The return skips the invalid-name
                        // throw below.
                        this.SetKeyStoreCode(code);
                        return;
                    }
                }
                // Reached when normalization gave null or the key was absent. The message quotes
                // the name as the caller passed it.
                throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", name, "' is invalid.", 'ʥ', 649));
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Wx reads and Y writes. This getter and SetPrimaryWxText expose that pair on the signing
        /// identity.
        /// </summary>
        public string GetPrimaryWxText()
        {
            IEquatable<string> value = this.context.Detail.GetSigningIdentity().Wx();
            return (string) value;
        }

        /// <summary>
        /// Passes value through Y. Errors are wrapped.
        /// </summary>
        public void SetPrimaryWxText(string value)
        {
            try
            {
                this.context.Detail.GetSigningIdentity().Y(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// WT's result is converted with as, so a non-string value gives null. GetPrimaryConvText2
        /// does the same with TE.
        /// </summary>
        public string GetPrimaryConvText1()
        {
            IConvertible convertible = this.context.Detail.GetSigningIdentity().WT();
            return (convertible as string);
        }

        public string GetPrimaryConvText2()
        {
            IConvertible convertible = this.context.Detail.GetSigningIdentity().TE();
            return (convertible as string);
        }

        /// <summary>
        /// TD's result converted with as. No exception is raised for a non-string value.
        /// </summary>
        public string GetPrimaryEqText()
        {
            IEquatable<string> value = this.context.Detail.GetSigningIdentity().TD();
            return (value as string);
        }

        public string GetPrimaryEnumText2()
        {
            IEnumerable enumerable = this.context.Detail.GetSigningIdentity().To();
            return (enumerable as string);
        }

        /// <summary>
        /// Tr's result is hard-cast and may throw InvalidCastException, unlike the as-based
        /// neighbours.
        /// </summary>
        public string GetPrimaryCompText()
        {
            IComparable value = this.context.Detail.GetSigningIdentity().Tr();
            return (string) value;
        }

        /// <summary>
        /// Uses the o(string) overload on the signing identity. This write is separate from the o()
        /// read in GetPrimaryRawText.
        /// </summary>
        public void SetPrimaryOText(string value)
        {
            try
            {
                this.context.Detail.GetSigningIdentity().o(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Int from TH. SetPrimaryIntValue writes an int through the P(int) overload, which is a
        /// different call from the parameterless P() read by GetPrimaryBytes.
        /// </summary>
        public int GetPrimaryIntTwo()
        {
            int num = this.context.Detail.GetSigningIdentity().TH();
            return num;
        }

        /// <summary>
        /// Writes the int through P(int). Errors are wrapped.
        /// </summary>
        public void SetPrimaryIntValue(int value)
        {
            try
            {
                this.context.Detail.GetSigningIdentity().P(value);
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Tu's result converted with as.
        /// </summary>
        public string GetPrimaryConvText3()
        {
            IConvertible convertible = this.context.Detail.GetSigningIdentity().Tu();
            return (convertible as string);
        }

        /// <summary>
        /// Include-signing-certificate setting, true by default from the constructor.
        /// </summary>
        public bool GetSecurityFlag()
        {
            bool flag = this.context.Detail.IsIncludeSigningCertificate();
            return flag;
        }

        /// <summary>
        /// Replaces the include-signing-certificate setting chosen in the constructor.
        /// </summary>
        public void SetSecurityFlag(bool flag)
        {
            try
            {
                this.context.Detail.SetIncludeSigningCertificate(flag);
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Cipher algorithm name, 3DES by default. The hard cast throws for a non-string value.
        /// </summary>
        public string GetSecurityText()
        {
            IComparable<string> value = this.context.Detail.GetCipherAlgorithm();
            return (string) value;
        }

        /// <summary>
        /// The value is not validated here. Any rejection comes back from SetCipherAlgorithm as
        /// OpmlException and is wrapped.
        /// </summary>
        public void SetSecurityText(string value)
        {
            try
            {
                this.context.Detail.SetCipherAlgorithm(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Process-in-parts setting, true by default.
        /// </summary>
        public bool GetSecurityFlagTwo()
        {
            bool flag = this.context.Detail.GetProcessInParts();
            return flag;
        }

        /// <summary>
        /// Replaces the process-in-parts setting.
        /// </summary>
        public void SetSecurityFlagTwo(bool flag)
        {
            try
            {
                this.context.Detail.SetProcessInParts(flag);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Partial setting, false by default.
        /// </summary>
        public bool GetSecurityFlagThree()
        {
            bool flag = this.context.Detail.GetIsPartial();
            return flag;
        }

        /// <summary>
        /// Replaces the partial setting.
        /// </summary>
        public void SetSecurityFlagThree(bool flag)
        {
            try
            {
                this.context.Detail.SetIsPartial(flag);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Passphrase, returned through a hard cast.
        /// </summary>
        public string GetSecurityName()
        {
            IComparable<string> value = this.context.Detail.GetPassphrase();
            return (string) value;
        }

        /// <summary>
        /// Passes the passphrase to the message unchanged.
        /// </summary>
        public void SetSecurityName(string value)
        {
            try
            {
                this.context.Detail.SetPassphrase(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Raw content converted with as, so an Array that is not a byte[] comes back null.
        /// </summary>
        public byte[] GetSecurityBytes()
        {
            Array array = this.context.Detail.GetRawContent();
            return (array as byte[]);
        }

        /// <summary>
        /// Unlike the identity byte setters, this one passes data on without cloning it here.
        /// </summary>
        public void SetSecurityBytes(byte[] data)
        {
            try
            {
                this.context.Detail.SetRawContent(data);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Slice form of SetSecurityBytes. The arguments go to BufferHelper.F without checks in
        /// this class.
        /// </summary>
        public void SetSecuritySlice(byte[] data, int offset, int length)
        {
            try
            {
                this.context.Detail.SetRawContent(BufferHelper.F(data, offset, length));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Encodes text with TextBytes.F and the message's current charset, then stores the result
        /// as raw content. The charset is read at call time, so changing it later does not
        /// re-encode content already set.
        /// </summary>
        public void SetSecurityEncoded(string text)
        {
            try
            {
                this.context.Detail.SetRawContent(TextBytes.F(text, this.context.Detail.GetCharset()));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Removes the message header entry at index from the ArrayList that GetMessageHeaders
        /// returns. This and the other header list helpers have no try, so their errors reach the
        /// caller unwrapped.
        /// </summary>
        public void RemoveStringAt(int index)
        {
            MelmeTro.includes.signup_rst.RemoveEntryAt<ArrayList>(this.context.Detail.GetMessageHeaders(), index, 'Ɋ', 613);
        }

        /// <summary>
        /// Empties the message header list in place. The list object itself stays the same.
        /// </summary>
        public void ClearStringItems()
        {
            TableInfoCollection.ClearList<ArrayList>(this.context.Detail.GetMessageHeaders(), 714, 749);
        }

        /// <summary>
        /// Appends an entry built with no arguments. SetStringItemValue and SetStringItemText can
        /// then fill it in by index.
        /// </summary>
        public void AddStringItem()
        {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.context.Detail.GetMessageHeaders(), new TextAccumulator(), 73, '_');
        }

        /// <summary>
        /// Appends an entry built from name and value through the same AddToList helper used by
        /// AddStringItem.
        /// </summary>
        public void AddStringPair(string name, string value)
        {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.context.Detail.GetMessageHeaders(), new TextAccumulator(name, value), 167, '±');
        }

        /// <summary>
        /// Number of message header entries, counted by ColumnVisitor.CountItems.
        /// </summary>
        public int CountStringItems()
        {
            int num = ColumnVisitor.CountItems<ArrayList>(this.context.Detail.GetMessageHeaders(), '\u0019', 'v');
            return num;
        }

        /// <summary>
        /// Casts the entry to TextAccumulator and returns its GetName. This getter pairs with
        /// SetStringItemValue (SetName), and GetStringItemText pairs with SetStringItemText
        /// (GetValue and SetValue).
        /// </summary>
        public string GetStringItemValue(int index)
        {
            IComparable value = ((TextAccumulator) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetMessageHeaders(), index, 'Ʃ', 460)).GetName();
            return (string) value;
        }

        /// <summary>
        /// Changes the name of the existing entry at index; it never adds one. A cast failure is
        /// not an OpmlException and so is not wrapped.
        /// </summary>
        public void SetStringItemValue(int index, string value)
        {
            try
            {
                ((TextAccumulator) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetMessageHeaders(), index, '¨', 205)).SetName(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Returns the entry's GetValue through a hard cast.
        /// </summary>
        public string GetStringItemText(int index)
        {
            object value = ((TextAccumulator) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetMessageHeaders(), index, 'O', 42)).GetValue();
            return (string) value;
        }

        /// <summary>
        /// Changes the value of the existing entry at index.
        /// </summary>
        public void SetStringItemText(int index, string value)
        {
            try
            {
                ((TextAccumulator) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetMessageHeaders(), index, 'ϳ', 918)).SetValue(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Header text from GetMessageHeaderText, converted with as.
        /// </summary>
        public string GetWHText()
        {
            object value = this.context.Detail.GetMessageHeaderText();
            return (value as string);
        }

        /// <summary>
        /// Passes value to AddMessageHeader, the same call the constructor makes for its initial
        /// header.
        /// </summary>
        public void SetWHText(string value)
        {
            try
            {
                this.context.Detail.AddMessageHeader(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Content header, hard-cast from IEnumerable&lt;char&gt;. SetPrimaryWlText writes it.
        /// </summary>
        public string GetPrimaryCharText()
        {
            IEnumerable<char> enumerable = this.context.Detail.GetContentHeader();
            return (string) enumerable;
        }

        /// <summary>
        /// Writes the content header through SetContentHeader.
        /// </summary>
        public void SetPrimaryWlText(string value)
        {
            try
            {
                this.context.Detail.SetContentHeader(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Plain bool from HasEnvelopedDataType. Like GetFlagE with HasSignedTransferType, it has
        /// no wrapping.
        /// </summary>
        public bool GetFlagJ()
        {
            bool flag = this.context.Detail.HasEnvelopedDataType();
            return flag;
        }

        public bool GetFlagE()
        {
            bool flag = this.context.Detail.HasSignedTransferType();
            return flag;
        }

        /// <summary>
        /// File path converted with as. SetRPText writes it through SetFilePath.
        /// </summary>
        public string GetFDText()
        {
            IEnumerable enumerable = this.context.Detail.GetFilePath();
            return (enumerable as string);
        }

        /// <summary>
        /// Replaces the file path set in the constructor.
        /// </summary>
        public void SetRPText(string value)
        {
            try
            {
                this.context.Detail.SetFilePath(value);
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Result data, hard-cast to byte[] and not copied here. A non-null value of another type
        /// throws InvalidCastException.
        /// </summary>
        public byte[] GetFIBytes()
        {
            object value = this.context.Detail.GetResultData();
            return (byte[]) value;
        }

        /// <summary>
        /// Transfer headers form a second TextAccumulator list, read through GetTransferHeaders.
        /// This class exposes only count, read and update by index for it, with no add or remove.
        /// </summary>
        public int CountSecondaryItems()
        {
            int num = ColumnVisitor.CountItems<ArrayList>(this.context.Detail.GetTransferHeaders(), 'Ȃ', 'ɭ');
            return num;
        }

        /// <summary>
        /// Returns the transfer header entry's GetName, converted with as.
        /// </summary>
        public string GetSecondaryItemValue(int index)
        {
            IConvertible convertible = ((TextAccumulator) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetTransferHeaders(), index, 'ċ', 366)).GetName();
            return (convertible as string);
        }

        /// <summary>
        /// Renames the existing transfer header entry at index.
        /// </summary>
        public void SetSecondaryItemValue(int index, string value)
        {
            try
            {
                ((TextAccumulator) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetTransferHeaders(), index, '\u030D', 872)).SetName(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Returns the transfer header entry's GetValue through a hard cast.
        /// </summary>
        public string GetSecondaryItemText(int index)
        {
            IComparable value = ((TextAccumulator) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetTransferHeaders(), index, 'Ȋ', 623)).GetValue();
            return (string) value;
        }

        /// <summary>
        /// Changes the value of the existing transfer header entry.
        /// </summary>
        public void SetSecondaryItemText(int index, string value)
        {
            try
            {
                ((TextAccumulator) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetTransferHeaders(), index, 'ư', 469)).SetValue(value);
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Transfer header text from GetTransferHeaderText, converted with as.
        /// </summary>
        public string GetWxText2()
        {
            object value = this.context.Detail.GetTransferHeaderText();
            return (value as string);
        }

        /// <summary>
        /// The recipient certificate list from GetRecipientCertificates holds CertificateHolder
        /// entries. This removes the entry at index through the same remove helper as
        /// RemoveStringAt, unwrapped.
        /// </summary>
        public void RemoveFileItemAt(int index)
        {
            MelmeTro.includes.signup_rst.RemoveEntryAt<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'Ì', 227);
        }

        /// <summary>
        /// Empties the recipient certificate list in place.
        /// </summary>
        public void ClearFileItems()
        {
            TableInfoCollection.ClearList<ArrayList>(this.context.Detail.GetRecipientCertificates(), 379, 348);
        }

        /// <summary>
        /// The Add members mirror the Apply family but append to the list instead of replacing an
        /// identity. None of them has a try, so an OpmlException from a CertificateHolder
        /// constructor reaches the caller unwrapped.
        /// </summary>
        public void AddFileItem()
        {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.context.Detail.GetRecipientCertificates(), new CertificateHolder(), 447, 'Ʃ');
        }

        public void AddFileItemFlag(bool flag)
        {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.context.Detail.GetRecipientCertificates(), new CertificateHolder(flag), 376, 'Ů');
        }

        public void AddFileItemText(string text)
        {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.context.Detail.GetRecipientCertificates(), new CertificateHolder(text), 592, 'Ɇ');
        }

        public void AddFileItemTextFlag(string text, bool flag)
        {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.context.Detail.GetRecipientCertificates(), new CertificateHolder(text, flag), 708, '˒');
        }

        /// <summary>
        /// The byte-array overloads clone their input and append with ArrayList.Add directly
        /// instead of through AddToList.
        /// </summary>
        public void AddFileItemBytes(byte[] data)
        {
            byte[] buffer = (data != null) ? ((byte[]) ((data)).Clone()) : null;
            this.context.Detail.GetRecipientCertificates().Add(new CertificateHolder(buffer));
        }

        public void AddFileItemBytesFlag(byte[] data, bool flag)
        {
            byte[] buffer = (data != null) ? ((byte[]) ((data)).Clone()) : null;
            this.context.Detail.GetRecipientCertificates().Add(new CertificateHolder(buffer, flag));
        }

        /// <summary>
        /// Store type, store, password and subject are all passed through; storeType is unchecked
        /// here.
        /// </summary>
        public void AddFileIdentity(int storeType, string store, string storePassword, string subject)
        {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.context.Detail.GetRecipientCertificates(), new CertificateHolder(storeType, store, storePassword, subject), 744, '˾');
        }

        public void AddFileIdentityFlag(int storeType, string store, string storePassword, string subject, bool flag)
        {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.context.Detail.GetRecipientCertificates(), new CertificateHolder(storeType, store, storePassword, subject, flag), 67, 'U');
        }

        /// <summary>
        /// Only the subject bytes are cloned; the store strings are passed as they are.
        /// </summary>
        public void AddFileIdentityBytes(int storeType, string store, string storePassword, byte[] subject)
        {
            byte[] buffer = (subject != null) ? ((byte[]) ((subject)).Clone()) : null;
            this.context.Detail.GetRecipientCertificates().Add(new CertificateHolder(storeType, store, storePassword, buffer));
        }

        public void AddFileIdentityBytesFlag(int storeType, string store, string storePassword, byte[] subject, bool flag)
        {
            byte[] buffer = (subject != null) ? ((byte[]) ((subject)).Clone()) : null;
            this.context.Detail.GetRecipientCertificates().Add(new CertificateHolder(storeType, store, storePassword, buffer, flag));
        }

        /// <summary>
        /// Only the store bytes are cloned; the subject stays a string.
        /// </summary>
        public void AddFileBytesIdentity(int storeType, byte[] store, string storePassword, string subject)
        {
            byte[] buffer = (store != null) ? ((byte[]) ((store)).Clone()) : null;
            this.context.Detail.GetRecipientCertificates().Add(new CertificateHolder(storeType, buffer, storePassword, subject));
        }

        public void AddFileBytesIdentityFlag(int storeType, byte[] store, string storePassword, string subject, bool flag)
        {
            byte[] buffer = (store != null) ? ((byte[]) ((store)).Clone()) : null;
            this.context.Detail.GetRecipientCertificates().Add(new CertificateHolder(storeType, buffer, storePassword, subject, flag));
        }

        /// <summary>
        /// The store and subject are cloned separately, and each may be null.
        /// </summary>
        public void AddFileBytePair(int storeType, byte[] store, string storePassword, byte[] subject)
        {
            byte[] buffer = (store != null) ? ((byte[]) ((store)).Clone()) : null;
            byte[] buffer2 = (subject != null) ? ((byte[]) ((subject)).Clone()) : null;
            this.context.Detail.GetRecipientCertificates().Add(new CertificateHolder(storeType, buffer, storePassword, buffer2));
        }

        public void AddFileBytePairFlag(int storeType, byte[] store, string storePassword, byte[] subject, bool flag)
        {
            byte[] buffer = (store != null) ? ((byte[]) ((store)).Clone()) : null;
            byte[] buffer2 = (subject != null) ? ((byte[]) ((subject)).Clone()) : null;
            this.context.Detail.GetRecipientCertificates().Add(new CertificateHolder(storeType, buffer, storePassword, buffer2, flag));
        }

        /// <summary>
        /// Number of recipient certificate entries.
        /// </summary>
        public int CountFileItems()
        {
            int num = ColumnVisitor.CountItems<ArrayList>(this.context.Detail.GetRecipientCertificates(), 'ʚ', '˵');
            return num;
        }

        /// <summary>
        /// Every indexed getter fetches the entry with FileAttachment.GetListItem and casts it to
        /// CertificateHolder. An entry of another type in the list throws InvalidCastException.
        /// </summary>
        public string GetFileItemText(int index)
        {
            IEnumerable enumerable = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'ǳ', 406)).Wc();
            return (enumerable as string);
        }

        /// <summary>
        /// Returns the entry's P bytes without copying them.
        /// </summary>
        public byte[] GetFileItemBytes(int index)
        {
            Array array = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'ǘ', 445)).P();
            return (array as byte[]);
        }

        /// <summary>
        /// Decodes the entry's P bytes to text with TextBytes.B and the message's charset, read at
        /// call time. Unlike its plain neighbours, this getter wraps OpmlException.
        /// </summary>
        public string GetFileItemDecoded(int index)
        {
            try
            {
                object value = TextBytes.B(((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'Ķ', 339)).P(), this.context.Detail.GetCharset());
                return (value as string);
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException(error as OpmlException);
            }
        }

        /// <summary>
        /// Clones data and stores it in the existing entry through K.
        /// </summary>
        public void SetFileItemBytes(int index, byte[] data)
        {
            try
            {
                byte[] buffer = (data != null) ? ((byte[]) ((data)).Clone()) : null;
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'Ǣ', 391)).K(buffer);
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Slice form: BufferHelper.F's result goes to the entry's K.
        /// </summary>
        public void SetFileItemSlice(int index, byte[] data, int offset, int length)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'ȸ', 605)).K(BufferHelper.F(data, offset, length));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Text form: BufferHelper.Ux's result goes to the entry's K.
        /// </summary>
        public void SetFileItemString(int index, string text)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, '®', 203)).K(BufferHelper.Ux(text));
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Returns the entry's Wo through a hard cast.
        /// </summary>
        public string GetFileItemValue(int index)
        {
            object value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'ϕ', 944)).Wo();
            return (string) value;
        }

        public string GetFileItemConvText(int index)
        {
            IConvertible convertible = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'õ', 144)).WB();
            return (convertible as string);
        }

        /// <summary>
        /// Writes through the entry's l. SetFileItemNameAlt uses J, a different member.
        /// </summary>
        public void SetFileItemName(int index, string value)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, '·', 210)).l(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Returns the entry's Tg through a hard cast.
        /// </summary>
        public string GetFileItemName(int index)
        {
            object value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'ǁ', 420)).Tg();
            return (string) value;
        }

        public string GetFileItemComp(int index)
        {
            IComparable value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, '\u0089', 236)).WP();
            return (value as string);
        }

        public string GetFileItemConv2(int index)
        {
            IConvertible convertible = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'Ơ', 453)).TQ();
            return (convertible as string);
        }

        /// <summary>
        /// Returns the entry's Wz bool.
        /// </summary>
        public bool GetFileItemFlag(int index)
        {
            bool flag = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'Ę', 381)).Wz();
            return flag;
        }

        public string GetFileItemEnum(int index)
        {
            IComparable value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'Ǥ', 385)).WF();
            return (string) value;
        }

        public string GetFileItemClone(int index)
        {
            IComparable value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, '\u0324', 833)).TW();
            return (value as string);
        }

        public string GetFileItemObject(int index)
        {
            object value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'Ć', 355)).TB();
            return (value as string);
        }

        public void SetFileItemNameAlt(int index, string value)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'ɻ', 542)).J(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Returns the entry's Tm value for that one entry. The size of the list comes from
        /// CountFileItems.
        /// </summary>
        public int GetFileItemCount(int index)
        {
            int num = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'Κ', 1023)).Tm();
            return num;
        }

        public string GetFileItemConv3(int index)
        {
            IComparable value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, '˶', 659)).Ta();
            return (value as string);
        }

        public string GetFileItemCloneText(int index)
        {
            IComparable value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'ƥ', 448)).Tc();
            return (value as string);
        }

        /// <summary>
        /// Returns the entry's c() bytes, converted with as.
        /// </summary>
        public byte[] GetFileItemBytes2(int index)
        {
            Array array = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'À', 165)).c();
            return (array as byte[]);
        }

        /// <summary>
        /// Decodes the entry's c() bytes with the current charset. OpmlException is wrapped.
        /// </summary>
        public string GetFileItemDecoded2(int index)
        {
            try
            {
                object value = TextBytes.B(((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'ʩ', 716)).c(), this.context.Detail.GetCharset());
                return (value as string);
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException(error as OpmlException);
            }
        }

        /// <summary>
        /// Clones data and stores it through the entry's c(byte[]).
        /// </summary>
        public void SetFileItemBytes2(int index, byte[] data)
        {
            try
            {
                byte[] buffer = (data != null) ? ((byte[]) ((data)).Clone()) : null;
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'a', 4)).c(buffer);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Slice form, stored through the entry's c.
        /// </summary>
        public void SetFileItemSlice2(int index, byte[] data, int offset, int length)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'ƅ', 480)).c(BufferHelper.F(data, offset, length));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Text form, stored through the entry's c.
        /// </summary>
        public void SetFileItemString2(int index, string text)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, '˗', 690)).c(BufferHelper.Ux(text));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Returns the entry's o() with as. SetFileItemText3 writes through F.
        /// </summary>
        public string GetFileItemText2(int index)
        {
            IComparable value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'Ɔ', 483)).o();
            return (value as string);
        }

        public void SetFileItemText3(int index, string value)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'ƛ', 510)).F(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Returns the entry's raw code from r.
        /// </summary>
        public int GetFileItemCode(int index)
        {
            int num = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, '\u0082', 231)).r();
            return num;
        }

        /// <summary>
        /// Writes the entry's code through a without a range check. The per-entry list has no
        /// name-based setter.
        /// </summary>
        public void SetFileItemCode(int index, int code)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, '\u0359', 828)).a(code);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Returns the entry's Wx through a hard cast. SetFileItemWx writes through Y.
        /// </summary>
        public string GetFileItemWx(int index)
        {
            IComparable value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'ά', 969)).Wx();
            return (string) value;
        }

        public void SetFileItemWx(int index, string value)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'I', 44)).Y(value);
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public string GetFileItemWt(int index)
        {
            IComparable value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, '\u0017', 114)).WT();
            return (string) value;
        }

        public string GetFileItemTe(int index)
        {
            IConvertible convertible = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, '¼', 217)).TE();
            return (convertible as string);
        }

        public string GetFileItemTd(int index)
        {
            IConvertible convertible = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'r', 23)).TD();
            return (convertible as string);
        }

        public string GetFileItemTo(int index)
        {
            IEnumerable enumerable = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'ϵ', 912)).To();
            return (enumerable as string);
        }

        public string GetFileItemTr(int index)
        {
            IComparable value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'ΰ', 981)).Tr();
            return (value as string);
        }

        /// <summary>
        /// Writes through the entry's o(string) overload.
        /// </summary>
        public void SetFileItemO(int index, string value)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'Ǚ', 444)).o(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Returns the entry's TH int. SetFileItemP writes through P(int).
        /// </summary>
        public int GetFileItemTh(int index)
        {
            int num = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, ';', 795)).TH();
            return num;
        }

        public void SetFileItemP(int index, int value)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'Ǡ', 389)).P(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public string GetFileItemTu(int index)
        {
            IComparable value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetRecipientCertificates(), index, 'Ͷ', 787)).Tu();
            return (value as string);
        }

        /// <summary>
        /// The Secondary Apply methods install identities through SetDecryptionIdentity, while the
        /// Secondary getters and setters from GetSecondaryText onward work on the object returned
        /// by GetEnvelopeIdentity. This method clears the decryption identity by passing null.
        /// </summary>
        public void ApplyNullSecondary()
        {
            try
            {
                this.context.Detail.SetDecryptionIdentity(null);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException(error);
            }
        }

        /// <summary>
        /// Installs a default CertificateHolder as the decryption identity.
        /// </summary>
        public void ApplySecondary()
        {
            try
            {
                this.context.Detail.SetDecryptionIdentity(new CertificateHolder());
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// The flag overload, installed as the decryption identity.
        /// </summary>
        public void ApplySecondaryFlag(bool flag)
        {
            try
            {
                this.context.Detail.SetDecryptionIdentity(new CertificateHolder(flag));
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// String overload, with text passed unchanged.
        /// </summary>
        public void ApplySecondaryText(string text)
        {
            try
            {
                this.context.Detail.SetDecryptionIdentity(new CertificateHolder(text));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public void ApplySecondaryTextFlag(string text, bool flag)
        {
            try
            {
                this.context.Detail.SetDecryptionIdentity(new CertificateHolder(text, flag));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Clones data, so later edits by the caller do not reach the decryption identity.
        /// </summary>
        public void ApplySecondaryBytes(byte[] data)
        {
            try
            {
                byte[] buffer = (data != null) ? ((byte[]) ((data)).Clone()) : null;
                this.context.Detail.SetDecryptionIdentity(new CertificateHolder(buffer));
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public void ApplySecondaryBytesFlag(byte[] data, bool flag)
        {
            try
            {
                byte[] buffer = (data != null) ? ((byte[]) ((data)).Clone()) : null;
                this.context.Detail.SetDecryptionIdentity(new CertificateHolder(buffer, flag));
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Store type, store, password and subject passed through to the decryption identity.
        /// </summary>
        public void ApplySecondaryIdentity(int storeType, string store, string storePassword, string subject)
        {
            try
            {
                this.context.Detail.SetDecryptionIdentity(new CertificateHolder(storeType, store, storePassword, subject));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public void ApplySecondaryIdentityFlag(int storeType, string store, string storePassword, string subject, bool flag)
        {
            try
            {
                this.context.Detail.SetDecryptionIdentity(new CertificateHolder(storeType, store, storePassword, subject, flag));
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Only the subject bytes are cloned.
        /// </summary>
        public void ApplySecondaryIdentityBytes(int storeType, string store, string storePassword, byte[] subject)
        {
            try
            {
                byte[] buffer = (subject != null) ? ((byte[]) ((subject)).Clone()) : null;
                this.context.Detail.SetDecryptionIdentity(new CertificateHolder(storeType, store, storePassword, buffer));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public void ApplySecondaryIdentityBytesFlag(int storeType, string store, string storePassword, byte[] subject, bool flag)
        {
            try
            {
                byte[] buffer = (subject != null) ? ((byte[]) ((subject)).Clone()) : null;
                this.context.Detail.SetDecryptionIdentity(new CertificateHolder(storeType, store, storePassword, buffer, flag));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Only the store bytes are cloned.
        /// </summary>
        public void ApplySecondaryBytesIdentity(int storeType, byte[] store, string storePassword, string subject)
        {
            try
            {
                byte[] buffer = (store != null) ? ((byte[]) ((store)).Clone()) : null;
                this.context.Detail.SetDecryptionIdentity(new CertificateHolder(storeType, buffer, storePassword, subject));
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public void ApplySecondaryBytesIdentityFlag(int storeType, byte[] store, string storePassword, string subject, bool flag)
        {
            try
            {
                byte[] buffer = (store != null) ? ((byte[]) ((store)).Clone()) : null;
                this.context.Detail.SetDecryptionIdentity(new CertificateHolder(storeType, buffer, storePassword, subject, flag));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// The store and subject are cloned independently.
        /// </summary>
        public void ApplySecondaryBytePair(int storeType, byte[] store, string storePassword, byte[] subject)
        {
            try
            {
                byte[] buffer = (store != null) ? ((byte[]) ((store)).Clone()) : null;
                byte[] buffer2 = (subject != null) ? ((byte[]) ((subject)).Clone()) : null;
                this.context.Detail.SetDecryptionIdentity(new CertificateHolder(storeType, buffer, storePassword, buffer2));
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public void ApplySecondaryBytePairFlag(int storeType, byte[] store, string storePassword, byte[] subject, bool flag)
        {
            try
            {
                byte[] buffer = (store != null) ? ((byte[]) ((store)).Clone()) : null;
                byte[] buffer2 = (subject != null) ? ((byte[]) ((subject)).Clone()) : null;
                this.context.Detail.SetDecryptionIdentity(new CertificateHolder(storeType, buffer, storePassword, buffer2, flag));
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Every envelope-identity accessor calls GetEnvelopeIdentity afresh. This one returns Wc
        /// converted with as.
        /// </summary>
        public string GetSecondaryText()
        {
            IConvertible convertible = this.context.Detail.GetEnvelopeIdentity().Wc();
            return (convertible as string);
        }

        /// <summary>
        /// Returns P's bytes through a hard cast, without copying.
        /// </summary>
        public byte[] GetSecondaryBytes()
        {
            object value = this.context.Detail.GetEnvelopeIdentity().P();
            return (byte[]) value;
        }

        /// <summary>
        /// Clones data and stores it through K on the envelope identity.
        /// </summary>
        public void SetSecondaryBytes(byte[] data)
        {
            try
            {
                byte[] buffer = (data != null) ? ((byte[]) ((data)).Clone()) : null;
                this.context.Detail.GetEnvelopeIdentity().K(buffer);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Slice form through BufferHelper.F and K.
        /// </summary>
        public void SetSecondarySlice(byte[] data, int offset, int length)
        {
            try
            {
                this.context.Detail.GetEnvelopeIdentity().K(BufferHelper.F(data, offset, length));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Text form through BufferHelper.Ux and K.
        /// </summary>
        public void SetSecondaryString(string text)
        {
            try
            {
                this.context.Detail.GetEnvelopeIdentity().K(BufferHelper.Ux(text));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public string GetSecondaryValue()
        {
            IConvertible convertible = this.context.Detail.GetEnvelopeIdentity().Wo();
            return (convertible as string);
        }

        public string GetSecondaryAlt()
        {
            IComparable value = this.context.Detail.GetEnvelopeIdentity().WB();
            return (value as string);
        }

        /// <summary>
        /// Writes through l on the envelope identity. SetSecondaryText2 uses J instead.
        /// </summary>
        public void SetSecondaryName(string value)
        {
            try
            {
                this.context.Detail.GetEnvelopeIdentity().l(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public string GetSecondaryTag()
        {
            IEquatable<string> value = this.context.Detail.GetEnvelopeIdentity().Tg();
            return (value as string);
        }

        public string GetSecondaryClone()
        {
            IComparable value = this.context.Detail.GetEnvelopeIdentity().WP();
            return (value as string);
        }

        public string GetSecondaryConv()
        {
            IConvertible convertible = this.context.Detail.GetEnvelopeIdentity().TQ();
            return (convertible as string);
        }

        /// <summary>
        /// Returns Wz's bool from the envelope identity.
        /// </summary>
        public bool GetSecondaryFlag()
        {
            bool flag = this.context.Detail.GetEnvelopeIdentity().Wz();
            return flag;
        }

        public string GetSecondaryEnum()
        {
            IEnumerable enumerable = this.context.Detail.GetEnvelopeIdentity().WF();
            return (enumerable as string);
        }

        public string GetSecondaryConv2()
        {
            IConvertible convertible = this.context.Detail.GetEnvelopeIdentity().TW();
            return (convertible as string);
        }

        public string GetSecondaryText2()
        {
            IComparable value = this.context.Detail.GetEnvelopeIdentity().TB();
            return (value as string);
        }

        public void SetSecondaryText2(string value)
        {
            try
            {
                this.context.Detail.GetEnvelopeIdentity().J(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Returns Tm's int unchanged.
        /// </summary>
        public int GetSecondaryCount()
        {
            int num = this.context.Detail.GetEnvelopeIdentity().Tm();
            return num;
        }

        public string GetSecondaryClone2()
        {
            ICloneable cloneable = this.context.Detail.GetEnvelopeIdentity().Ta();
            return (cloneable as string);
        }

        public string GetSecondaryTag2()
        {
            IEquatable<string> value = this.context.Detail.GetEnvelopeIdentity().Tc();
            return (value as string);
        }

        /// <summary>
        /// c() read with as. SetSecondaryBytes2 writes through c(byte[]) after cloning.
        /// </summary>
        public byte[] GetSecondaryBytes2()
        {
            object value = this.context.Detail.GetEnvelopeIdentity().c();
            return (value as byte[]);
        }

        public void SetSecondaryBytes2(byte[] data)
        {
            try
            {
                byte[] buffer = (data != null) ? ((byte[]) ((data)).Clone()) : null;
                this.context.Detail.GetEnvelopeIdentity().c(buffer);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public void SetSecondarySlice2(byte[] data, int offset, int length)
        {
            try
            {
                this.context.Detail.GetEnvelopeIdentity().c(BufferHelper.F(data, offset, length));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public void SetSecondaryString2(string text)
        {
            try
            {
                this.context.Detail.GetEnvelopeIdentity().c(BufferHelper.Ux(text));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// o() read with as. SetSecondaryText3 writes through F.
        /// </summary>
        public string GetSecondaryEnum2()
        {
            IEnumerable enumerable = this.context.Detail.GetEnvelopeIdentity().o();
            return (enumerable as string);
        }

        public void SetSecondaryText3(string value)
        {
            try
            {
                this.context.Detail.GetEnvelopeIdentity().F(value);
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Raw code from the envelope identity's r, mapped to text by GetSecondaryKeyName.
        /// </summary>
        public int GetSecondaryCode()
        {
            int num = this.context.Detail.GetEnvelopeIdentity().r();
            return num;
        }

        /// <summary>
        /// Same mapping as GetKeyStoreName, applied to the envelope identity's code. Both switches
        /// and both dictionaries must list the same 18 names in the same order. For example, 13
        /// gives SSHPUBLIC_KEY_FILE, while 18 reaches the throw and comes back as
        /// CryptoWrapperException.
        /// </summary>
        public string GetSecondaryKeyName()
        {
            int code = 0;
            try
            {
                // Inside the try, so an OpmlException from GetSecondaryCode is wrapped as well.
                code = this.GetSecondaryCode();
                switch (code)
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
                }
                // Reached only for an unmapped code, and caught by the handler just below.
                throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", code, "' is invalid.", 'ļ', 'ĵ'));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Writes the code through a on the envelope identity, without a range check.
        /// </summary>
        public void SetSecondaryCode(int code)
        {
            try
            {
                this.context.Detail.GetEnvelopeIdentity().a(code);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Same steps as SetKeyStoreName, but the map is cached in EnumCache.lkj and the code is
        /// stored through SetSecondaryCode. The two caches are built and held independently, so
        /// editing one table does not change the other.
        /// </summary>
        public void SetSecondaryKeyName(string name)
        {
            try
            {
                if (name == null)
                {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                // The lookup uses the normalized result. The error message quotes the original
                // name.
                IEquatable<string> normalized = MelmeTro.unauth_rst.NormalizeName<string>(name, 240, 166);
                if (normalized != null)
                {
                    if (EnumCache.lkj == null)
                    {
                        // Same 18 entries and capacity as the map in SetKeyStoreName. The two must
                        // stay identical for names to mean the same code on both identities.
                        Dictionary<string, int> dictionary = new Dictionary<string, int>(0x12) {
                            { 
                                "USER",
                                0
                            },
                            { 
                                "MACHINE",
                                1
                            },
                            { 
                                "PFXFILE",
                                2
                            },
                            { 
                                "PFXBLOB",
                                3
                            },
                            { 
                                "JKSFILE",
                                4
                            },
                            { 
                                "JKSBLOB",
                                5
                            },
                            { 
                                "PEMKEY_FILE",
                                6
                            },
                            { 
                                "PEMKEY_BLOB",
                                7
                            },
                            { 
                                "PUBLIC_KEY_FILE",
                                8
                            },
                            { 
                                "PUBLIC_KEY_BLOB",
                                9
                            },
                            { 
                                "SSHPUBLIC_KEY_BLOB",
                                10
                            },
                            { 
                                "P7BFILE",
                                11
                            },
                            { 
                                "P7BBLOB",
                                12
                            },
                            { 
                                "SSHPUBLIC_KEY_FILE",
                                13
                            },
                            { 
                                "PPKFILE",
                                14
                            },
                            { 
                                "PPKBLOB",
                                15
                            },
                            { 
                                "XMLFILE",
                                0x10
                            },
                            { 
                                "XMLBLOB",
                                0x11
                            }
                        };
                        EnumCache.lkj = dictionary;
                    }
                    int code = 0;
                    // Hard cast here where SetKeyStoreName uses as. For a string result the two
                    // behave the same.
                    if (EnumCache.lkj.TryGetValue((string) normalized, out code))
                    {
                        this.SetSecondaryCode(code);
                        return;
                    }
                }
                // Reached when normalization gave null or the name has no entry.
                throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", name, "' is invalid.", '˰', 732));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Wx read with as. SetSecondaryWx writes through Y.
        /// </summary>
        public string GetSecondaryWx()
        {
            IComparable value = this.context.Detail.GetEnvelopeIdentity().Wx();
            return (value as string);
        }

        public void SetSecondaryWx(string value)
        {
            try
            {
                this.context.Detail.GetEnvelopeIdentity().Y(value);
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public string GetSecondaryWt()
        {
            object value = this.context.Detail.GetEnvelopeIdentity().WT();
            return (string) value;
        }

        public string GetSecondaryTe()
        {
            IEnumerable enumerable = this.context.Detail.GetEnvelopeIdentity().TE();
            return (string) enumerable;
        }

        public string GetSecondaryTd()
        {
            IEquatable<string> value = this.context.Detail.GetEnvelopeIdentity().TD();
            return (value as string);
        }

        public string GetSecondaryTo()
        {
            ICloneable cloneable = this.context.Detail.GetEnvelopeIdentity().To();
            return (cloneable as string);
        }

        public string GetSecondaryTr()
        {
            IEquatable<string> value = this.context.Detail.GetEnvelopeIdentity().Tr();
            return (value as string);
        }

        /// <summary>
        /// Writes through the o(string) overload on the envelope identity.
        /// </summary>
        public void SetSecondaryO(string value)
        {
            try
            {
                this.context.Detail.GetEnvelopeIdentity().o(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// TH read. SetSecondaryP writes through P(int).
        /// </summary>
        public int GetSecondaryTh()
        {
            int num = this.context.Detail.GetEnvelopeIdentity().TH();
            return num;
        }

        public void SetSecondaryP(int value)
        {
            try
            {
                this.context.Detail.GetEnvelopeIdentity().P(value);
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public string GetSecondaryTu()
        {
            IEnumerable enumerable = this.context.Detail.GetEnvelopeIdentity().Tu();
            return (enumerable as string);
        }

        /// <summary>
        /// Result certificates form another CertificateHolder list, from GetResultCertificates.
        /// This class exposes count, read and per-entry update for it, with no add or remove.
        /// </summary>
        public int CountSecondaryStrings()
        {
            int num = ColumnVisitor.CountItems<ArrayList>(this.context.Detail.GetResultCertificates(), 'ġ', 'Ŏ');
            return num;
        }

        /// <summary>
        /// Fetches the entry by index, casts it to CertificateHolder and returns Wc with as.
        /// </summary>
        public string GetSecondaryStringItem(int index)
        {
            IEnumerable<char> enumerable = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'Ǥ', 385)).Wc();
            return (enumerable as string);
        }

        public byte[] GetSecondaryStringBytes(int index)
        {
            Array array = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'ɇ', 546)).P();
            return (array as byte[]);
        }

        /// <summary>
        /// Decodes the entry's P bytes with the message's charset at call time. OpmlException is
        /// wrapped.
        /// </summary>
        public string GetSecondaryStringDecoded(int index)
        {
            try
            {
                IComparable value = TextBytes.B(((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'Ϗ', 938)).P(), this.context.Detail.GetCharset());
                return (value as string);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Clones data and stores it in the result entry through K.
        /// </summary>
        public void SetSecondaryStringBytes(int index, byte[] data)
        {
            try
            {
                byte[] buffer = (data != null) ? ((byte[]) ((data)).Clone()) : null;
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'ʂ', 743)).K(buffer);
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public void SetSecondaryStringSlice(int index, byte[] data, int offset, int length)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'ό', 937)).K(BufferHelper.F(data, offset, length));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public void SetSecondaryStringText(int index, string text)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'ǰ', 405)).K(BufferHelper.Ux(text));
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public string GetSecondaryStringValue(int index)
        {
            object value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'ƿ', 474)).Wo();
            return (string) value;
        }

        public string GetSecondaryStringConv(int index)
        {
            IComparable value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'Ú', 191)).WB();
            return (value as string);
        }

        /// <summary>
        /// Writes through l on the result entry.
        /// </summary>
        public void SetSecondaryStringName(int index, string value)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'Ķ', 339)).l(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public string GetSecondaryStringName(int index)
        {
            object value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'Æ', 163)).Tg();
            return (string) value;
        }

        public string GetSecondaryStringComp(int index)
        {
            object value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'Č', 361)).WP();
            return (string) value;
        }

        public string GetSecondaryStringConv2(int index)
        {
            object value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'ϔ', 945)).TQ();
            return (string) value;
        }

        public bool GetSecondaryStringFlag(int index)
        {
            bool flag = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'ǫ', 398)).Wz();
            return flag;
        }

        public string GetSecondaryStringEnum(int index)
        {
            IEnumerable enumerable = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, '\u0007', 98)).WF();
            return (enumerable as string);
        }

        public string GetSecondaryStringConv3(int index)
        {
            IComparable value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, '\u0081', 228)).TW();
            return (value as string);
        }

        public string GetSecondaryStringClone(int index)
        {
            object value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'ū', 270)).TB();
            return (value as string);
        }

        public void SetSecondaryStringText2(int index, string value)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'ˈ', 685)).J(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Returns the entry's Tm value, not the list size; CountSecondaryStrings gives the size.
        /// </summary>
        public int GetSecondaryStringCode(int index)
        {
            int num = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, '\u0350', 821)).Tm();
            return num;
        }

        public string GetSecondaryStringConv4(int index)
        {
            IComparable value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'c', 6)).Ta();
            return (value as string);
        }

        public string GetSecondaryStringObject(int index)
        {
            object value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'ʥ', 704)).Tc();
            return (value as string);
        }

        public byte[] GetSecondaryStringBytes2(int index)
        {
            Array array = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'Ë', 174)).c();
            return (array as byte[]);
        }

        /// <summary>
        /// Decodes the entry's c() bytes with the current charset. OpmlException is wrapped.
        /// </summary>
        public string GetSecondaryStringDecoded2(int index)
        {
            try
            {
                object value = TextBytes.B(((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, '\u0085', 224)).c(), this.context.Detail.GetCharset());
                return (value as string);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Clones data and stores it through the entry's c(byte[]).
        /// </summary>
        public void SetSecondaryStringBytes2(int index, byte[] data)
        {
            try
            {
                byte[] buffer = (data != null) ? ((byte[]) ((data)).Clone()) : null;
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'ȉ', 620)).c(buffer);
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public void SetSecondaryStringSlice2(int index, byte[] data, int offset, int length)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'ȕ', 624)).c(BufferHelper.F(data, offset, length));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public void SetSecondaryStringText3(int index, string text)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, '\u0362', 775)).c(BufferHelper.Ux(text));
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public string GetSecondaryStringText(int index)
        {
            object value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'ť', 256)).o();
            return (string) value;
        }

        public void SetSecondaryStringText4(int index, string value)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'Ń', 294)).F(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Raw code from the entry's r. SetSecondaryStringCode2 writes through a.
        /// </summary>
        public int GetSecondaryStringCode2(int index)
        {
            int num = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'ě', 382)).r();
            return num;
        }

        public void SetSecondaryStringCode2(int index, int code)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, '\u0358', 829)).a(code);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public string GetSecondaryStringWx(int index)
        {
            IEnumerable<char> enumerable = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'Ό', 1001)).Wx();
            return (enumerable as string);
        }

        public void SetSecondaryStringWx2(int index, string value)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'ł', 295)).Y(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public string GetSecondaryStringWt2(int index)
        {
            IComparable value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'Ȥ', 577)).WT();
            return (value as string);
        }

        public string GetSecondaryStringTe2(int index)
        {
            object value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'ȱ', 596)).TE();
            return (value as string);
        }

        public string GetSecondaryStringTd2(int index)
        {
            object value = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'Ͽ', 922)).TD();
            return (value as string);
        }

        public string GetSecondaryStringTo2(int index)
        {
            IConvertible convertible = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, '\u0315', 880)).To();
            return (convertible as string);
        }

        public string GetSecondaryStringTr2(int index)
        {
            ICloneable cloneable = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, '˻', 670)).Tr();
            return (cloneable as string);
        }

        public void SetSecondaryStringO2(int index, string value)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'Ą', 353)).o(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// The entry's TH. SetSecondaryStringP2 writes through P(int).
        /// </summary>
        public int GetSecondaryStringTh2(int index)
        {
            int num = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'ƣ', 454)).TH();
            return num;
        }

        public void SetSecondaryStringP2(int index, int value)
        {
            try
            {
                ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, 'ŕ', 304)).P(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        public string GetSecondaryStringTu2(int index)
        {
            IConvertible convertible = ((CertificateHolder) FileAttachment.GetListItem<ArrayList>(this.context.Detail.GetResultCertificates(), index, '\u030C', 873)).Tu();
            return (convertible as string);
        }

        /// <summary>
        /// Digest algorithm, SHA256 by default, converted with as.
        /// </summary>
        public string GetTertiaryText()
        {
            IConvertible convertible = this.context.Detail.GetDigestAlgorithm();
            return (convertible as string);
        }

        /// <summary>
        /// Replaces the digest algorithm without validating it here.
        /// </summary>
        public void SetTertiaryText(string value)
        {
            try
            {
                this.context.Detail.SetDigestAlgorithm(value);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Passes data to AddRecipientCertificate without cloning. This is a separate path from the
        /// recipient list's Add members.
        /// </summary>
        public void SetTertiaryBytes(byte[] data)
        {
            try
            {
                this.context.Detail.AddRecipientCertificate(data);
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Looks up a named property. Only the QueryProperty call sits in the try; the as
        /// conversion after it gives null for non-string results instead of throwing.
        /// </summary>
        public string GetTertiaryDecoded(string name)
        {
            IEnumerable enumerable;
            try
            {
                enumerable = this.context.Detail.QueryProperty(name);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
            return (enumerable as string);
        }

        /// <summary>
        /// Each of the following members runs one message operation and wraps OpmlException. They
        /// take no arguments, so they act on whatever settings, identities, lists and streams the
        /// message already holds. This one runs Decrypt.
        /// </summary>
        public void ResetPrimary()
        {
            try
            {
                this.context.Detail.Decrypt();
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException(error as OpmlException);
            }
        }

        /// <summary>
        /// Runs DecryptAndVerify on the message.
        /// </summary>
        public void ResetSecondary()
        {
            try
            {
                this.context.Detail.DecryptAndVerify();
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Runs EncryptStream2 on the message.
        /// </summary>
        public void ResetTertiary()
        {
            try
            {
                this.context.Detail.EncryptStream2();
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Runs ForwardMessage on the message.
        /// </summary>
        public void ResetQuaternary()
        {
            try
            {
                this.context.Detail.ForwardMessage();
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException(error as OpmlException);
            }
        }

        /// <summary>
        /// Runs Reset2 on the message.
        /// </summary>
        public void ResetQuinary()
        {
            try
            {
                this.context.Detail.Reset2();
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException(error as OpmlException);
            }
        }

        /// <summary>
        /// Converts the stream with an explicit cast to StreamAdapter before SetInputStream
        /// receives it. Only OpmlException from that call is wrapped.
        /// </summary>
        public void ReadStream(Stream stream)
        {
            try
            {
                this.context.Detail.SetInputStream((StreamAdapter) stream);
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Same for the output side, through SetOutputStream.
        /// </summary>
        public void WriteStream(Stream stream)
        {
            try
            {
                this.context.Detail.SetOutputStream((StreamAdapter) stream);
            }
            catch (OpmlException ex)
            {
                object error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Runs SignAndEncrypt on the message, with the signing identity and recipient settings it
        /// already holds.
        /// </summary>
        public void LoadKeyFile()
        {
            try
            {
                this.context.Detail.SignAndEncrypt();
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Runs Sign on the message.
        /// </summary>
        public void SaveKeyFile()
        {
            try
            {
                this.context.Detail.Sign();
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }

        /// <summary>
        /// Runs Verify on the message.
        /// </summary>
        public void ExportKey()
        {
            try
            {
                this.context.Detail.Verify();
            }
            catch (OpmlException ex)
            {
                OpmlException error = ex;
                throw new CryptoWrapperException((OpmlException) error);
            }
        }
    }
}
