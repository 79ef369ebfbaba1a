using System;

namespace Asn1Codec
{
    /// <summary>
    /// Every write and action method turns OpmlException into CryptoWrapperException. The reads
    /// keep the library exception as it is.
    /// </summary>
    public partial class CertificateStore2 : CertificateLogger, IDisposable
    {
        private CertificateManager keystore = null;
        private CipherEventSource _events;

        public CertificateStore2() : this(null) { }
        public CertificateStore2(CipherEventSource events)
        {
            // The field is reset to null before the try block. If the manager cannot be created,
            // the OpmlException is swallowed and the object is left without a manager.
            keystore = null;
            _events = events;
            try
            {
                // This object is passed twice, and the manager reports back through it. Creation
                // happens first so that the three setters below all act on the new instance.
                this.keystore = new CertificateManager(this, this);
                // These are the initial store settings: data is the text "MY" converted by
                // BufferHelper.Ux, the name is empty, and the type is 0, which the type-name
                // tables read as "USER".
                this.keystore.SetStoreData(BufferHelper.Ux("MY"));
                this.keystore.SetStoreName("");
                this.keystore.SetStoreType(0);
            }
            catch (OpmlException) { }
        }

        /// <summary>
        /// Disposing twice is harmless because the field is nulled after the first call. After
        /// disposal, every other member dereferences a null manager.
        /// </summary>
        public void Dispose()
        {
            if (this.keystore != null)
            {
                this.keystore.Dispose();
                this.keystore = null;
            }
        }

        /// <summary>
        /// The listener can be replaced or cleared with null at any time, and each event handler
        /// checks it again when it fires.
        /// </summary>
        public void SetListener(CipherEventSource events)
        {
            _events = events;
        }

        public void WriteNull()
        {
            try
            {
                this.keystore.SetCertificate(null);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void WriteEmpty()
        {
            try
            {
                this.keystore.SetCertificate(new CertificateHolder());
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void WriteBool(bool ex)
        {
            try
            {
                this.keystore.SetCertificate(new CertificateHolder(ex));
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteString(string ex)
        {
            try
            {
                this.keystore.SetCertificate(new CertificateHolder(ex));
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteStringFlagged(string ex, bool exx)
        {
            try
            {
                this.keystore.SetCertificate(new CertificateHolder(ex, exx));
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteBytes(System.Byte[] ex)
        {
            try
            {
                // The array is cloned so later changes by the caller do not reach the stored
                // certificate. A null array passes through as null.
                this.keystore.SetCertificate(new CertificateHolder(ex != null ? (System.Byte[])ex.Clone() : null));
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteBytesFlagged(System.Byte[] ex, bool exx)
        {
            try
            {
                this.keystore.SetCertificate(new CertificateHolder(ex != null ? (System.Byte[])ex.Clone() : null, exx));
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteEntry(System.Int32 ex, string exx, string exxx, string exxxx)
        {
            try
            {
                this.keystore.SetCertificate(new CertificateHolder(ex, exx, exxx, exxxx));
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteEntryFlagged(System.Int32 ex, string exx, string exxx, string exxxx, bool exxxxx)
        {
            try
            {
                this.keystore.SetCertificate(new CertificateHolder(ex, exx, exxx, exxxx, exxxxx));
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteEntryBytes(System.Int32 ex, string exx, string exxx, System.Byte[] exxxx)
        {
            try
            {
                // Only the byte argument is cloned. The strings are immutable and are passed as
                // they are.
                this.keystore.SetCertificate(new CertificateHolder(ex, exx, exxx, exxxx != null ? (System.Byte[])exxxx.Clone() : null));
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteEntryBytesFlagged(System.Int32 ex, string exx, string exxx, System.Byte[] exxxx, bool exxxxx)
        {
            try
            {
                this.keystore.SetCertificate(new CertificateHolder(ex, exx, exxx, exxxx != null ? (System.Byte[])exxxx.Clone() : null, exxxxx));
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteEntryByteFirst(System.Int32 ex, System.Byte[] exx, string exxx, string exxxx)
        {
            try
            {
                this.keystore.SetCertificate(new CertificateHolder(ex, exx != null ? (System.Byte[])exx.Clone() : null, exxx, exxxx));
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteEntryByteFirstFlagged(System.Int32 ex, System.Byte[] exx, string exxx, string exxxx, bool exxxxx)
        {
            try
            {
                this.keystore.SetCertificate(new CertificateHolder(ex, exx != null ? (System.Byte[])exx.Clone() : null, exxx, exxxx, exxxxx));
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteBytePair(System.Int32 ex, System.Byte[] exx, string exxx, System.Byte[] exxxx)
        {
            try
            {
                // Both byte arrays are cloned independently, and each may be null on its own.
                this.keystore.SetCertificate(new CertificateHolder(ex, exx != null ? (System.Byte[])exx.Clone() : null, exxx, exxxx != null ? (System.Byte[])exxxx.Clone() : null));
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteBytePairFlagged(System.Int32 ex, System.Byte[] exx, string exxx, System.Byte[] exxxx, bool exxxxx)
        {
            try
            {
                this.keystore.SetCertificate(new CertificateHolder(ex, exx != null ? (System.Byte[])exx.Clone() : null, exxx, exxxx != null ? (System.Byte[])exxxx.Clone() : null, exxxxx));
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public System.String ReadText()
        {
            // The read methods have no try/catch, so an OpmlException from the certificate
            // accessors reaches the caller unwrapped.
            return this.keystore.GetCertificate().Wc();
        }

        public System.Byte[] ReadBytes()
        {
            return this.keystore.GetCertificate().P();
        }

        public void WriteRaw(System.Byte[] ex)
        {
            try
            {
                // This writes to the certificate returned by GetCertificate. It does not replace
                // that certificate, so any earlier SetCertificate call determines which object
                // changes.
                this.keystore.GetCertificate().K(ex != null ? (System.Byte[])ex.Clone() : null);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteRawSegment(System.Byte[] ex, System.Int32 exx, System.Int32 exxx)
        {
            try
            {
                // BufferHelper.F receives the array together with the two ints, so the range
                // checks for the segment rest with that helper.
                this.keystore.GetCertificate().K(BufferHelper.F(ex, exx, exxx));
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteRawText(System.String ex)
        {
            try
            {
                this.keystore.GetCertificate().K(BufferHelper.Ux(ex));
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public System.String ReadChars()
        {
            return this.keystore.GetCertificate().Wo();
        }

        public System.String ReadCharSequence()
        {
            return this.keystore.GetCertificate().WB();
        }

        public void WriteLabel(System.String ex)
        {
            try
            {
                this.keystore.GetCertificate().l(ex);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public System.String ReadEnumerableText()
        {
            return this.keystore.GetCertificate().Tg();
        }

        public System.String ReadObjectText()
        {
            return this.keystore.GetCertificate().WP();
        }

        public System.String ReadEquatableText()
        {
            return this.keystore.GetCertificate().TQ();
        }

        public System.Boolean HasData()
        {
            return this.keystore.GetCertificate().Wz();
        }

        public System.String ReadKeyText()
        {
            return this.keystore.GetCertificate().WF();
        }

        public System.String ReadCloneableText()
        {
            return this.keystore.GetCertificate().TW();
        }

        public System.String ReadComparableText()
        {
            return this.keystore.GetCertificate().TB();
        }

        public void WriteTag(System.String ex)
        {
            try
            {
                this.keystore.GetCertificate().J(ex);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public System.Int32 ReadCount()
        {
            return this.keystore.GetCertificate().Tm();
        }

        public System.String ReadSortableName()
        {
            return this.keystore.GetCertificate().Ta();
        }

        public System.String ReadIdentity()
        {
            return this.keystore.GetCertificate().Tc();
        }

        public System.Byte[] ReadBlob()
        {
            return this.keystore.GetCertificate().c();
        }

        public void WriteBlob(System.Byte[] ex)
        {
            try
            {
                this.keystore.GetCertificate().c(ex != null ? (System.Byte[])ex.Clone() : null);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteBlobSegment(System.Byte[] ex, System.Int32 exx, System.Int32 exxx)
        {
            try
            {
                this.keystore.GetCertificate().c(BufferHelper.F(ex, exx, exxx));
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteBlobText(System.String ex)
        {
            try
            {
                this.keystore.GetCertificate().c(BufferHelper.Ux(ex));
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public System.String ReadTextValue()
        {
            return this.keystore.GetCertificate().o();
        }

        public void WriteIdentity(System.String ex)
        {
            try
            {
                this.keystore.GetCertificate().F(ex);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public System.Int32 ReadEnumIndex()
        {
            return this.keystore.GetCertificate().r();
        }

        /// <summary>
        /// Maps the certificate's type code to its name. The table must stay identical to the one
        /// in SetKeyTypeByName, so that a name written there reads back unchanged: for example
        /// "PEMKEY_FILE" is written as 6 and 6 reads back as "PEMKEY_FILE".
        /// </summary>
        public System.String ReadKeyTypeName()
        {
            try
            {
                System.Int32 kasName = this.ReadEnumIndex();
                switch (kasName)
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
                        // Codes outside 0 to 17 become an OpmlException here, which the catch
                        // below rewraps, so callers only ever see CryptoWrapperException.
                        throw new OpmlException("The Enum value '" + kasName + "' is invalid.");
                }
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void WriteKeyType(System.Int32 ex)
        {
            try
            {
                this.keystore.GetCertificate().a(ex);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void SetKeyTypeByName(System.String ex)
        {
            try
            {
                // A null name is rejected before normalization, so the library call never receives
                // null.
                if (ex == null)
                {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                // The input is normalized by the library call before matching, so the cases below
                // compare against its result rather than the raw text. A null result falls through
                // to the invalid-value exception.
                System.String eof = MelmeTro.unauth_rst.NormalizeName<System.String>(ex, 168, 254);
                if (eof != null)
                {
                    switch (eof)
                    {
                        case "USER": { this.WriteKeyType(0); return; }

                        case "MACHINE": { this.WriteKeyType(1); return; }

                        case "PFXFILE": { this.WriteKeyType(2); return; }

                        case "PFXBLOB": { this.WriteKeyType(3); return; }

                        case "JKSFILE": { this.WriteKeyType(4); return; }

                        case "JKSBLOB": { this.WriteKeyType(5); return; }

                        case "PEMKEY_FILE": { this.WriteKeyType(6); return; }

                        case "PEMKEY_BLOB": { this.WriteKeyType(7); return; }

                        case "PUBLIC_KEY_FILE": { this.WriteKeyType(8); return; }

                        case "PUBLIC_KEY_BLOB": { this.WriteKeyType(9); return; }

                        case "SSHPUBLIC_KEY_BLOB": { this.WriteKeyType(10); return; }

                        case "P7BFILE": { this.WriteKeyType(11); return; }

                        case "P7BBLOB": { this.WriteKeyType(12); return; }

                        case "SSHPUBLIC_KEY_FILE": { this.WriteKeyType(13); return; }

                        case "PPKFILE": { this.WriteKeyType(14); return; }

                        case "PPKBLOB": { this.WriteKeyType(15); return; }

                        case "XMLFILE": { this.WriteKeyType(16); return; }

                        case "XMLBLOB": { this.WriteKeyType(17); return; }
                    }
                }
                // Reached both when normalization returns null and when the normalized text
                // matches no case. The message quotes the caller's original string, not the
                // normalized one.
                throw new OpmlException("The Enum string value '" + ex + "' is invalid.");
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public System.String ReadFormatName()
        {
            return this.keystore.GetCertificate().Wx();
        }

        public void WriteFormat(System.String ex)
        {
            try
            {
                this.keystore.GetCertificate().Y(ex);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public System.String ReadTextList()
        {
            return this.keystore.GetCertificate().WT();
        }

        public System.String ReadSignature()
        {
            return this.keystore.GetCertificate().TE();
        }

        public System.String ReadIssuer()
        {
            return this.keystore.GetCertificate().TD();
        }

        public System.String ReadDisplayName()
        {
            return this.keystore.GetCertificate().To();
        }

        public System.String ReadSerialText()
        {
            return this.keystore.GetCertificate().Tr();
        }

        public void WriteTitle(System.String ex)
        {
            try
            {
                this.keystore.GetCertificate().o(ex);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public System.Int32 ReadFlags()
        {
            return this.keystore.GetCertificate().TH();
        }

        public void WriteFlags(System.Int32 ex)
        {
            try
            {
                this.keystore.GetCertificate().P(ex);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public System.String ReadLabel()
        {
            return this.keystore.GetCertificate().Tu();
        }

        public void RemoveItem(System.Int32 ex)
        {
            // The index goes straight to the list, so an index out of range raises the list's own
            // exception, not a CryptoWrapperException, because there is no catch here.
            this.keystore.IsSecurityBypassed().RemoveAt(ex);
        }

        public void ClearItems()
        {
            this.keystore.IsSecurityBypassed().Clear();
        }

        public void AddItem(System.String ex, System.Byte[] exx, bool exxx)
        {
            // The data is cloned so that the stored Attachment does not share the caller's buffer.
            // A null array stays null.
            this.keystore.IsSecurityBypassed().Add((System.Object)(new Attachment(ex, exx != null ? (System.Byte[])exx.Clone() : null, exxx)));
        }

        public System.Int32 CountItems()
        {
            return this.keystore.IsSecurityBypassed().Count;
        }

        public System.Boolean GetItemFlag(System.Int32 ex)
        {
            // The element is cast to Attachment. This holds for items added through AddItem, which
            // adds only Attachment objects.
            return (System.Boolean)((Attachment)this.keystore.IsSecurityBypassed()[(System.Int32)ex]).IsInline();
        }

        public System.String GetItemName(System.Int32 ex)
        {
            return ((Attachment)this.keystore.IsSecurityBypassed()[ex]).GetDivFlag();
        }

        public System.Byte[] GetItemData(System.Int32 ex)
        {
            return ((Attachment)this.keystore.IsSecurityBypassed()[ex]).GetContent();
        }

        public System.String GetItemText(System.Int32 ex)
        {
            try
            {
                // The item bytes are decoded with the manager's current charset, so changing the
                // charset changes the text read back for bytes that are already stored.
                return TextBytes.B(((Attachment)this.keystore.IsSecurityBypassed()[ex]).GetContent(), this.keystore.GetCharset());
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public System.Byte[] ReadStoredBytes()
        {
            // The store data is read back through GetError. The bytes come back without a clone,
            // unlike the write paths.
            return (System.Byte[])this.keystore.GetError();
        }

        public void WriteStored(System.Byte[] ex)
        {
            try
            {
                this.keystore.SetStoreData(ex);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteStoredSegment(System.Byte[] ex, System.Int32 exx, System.Int32 exxx)
        {
            try
            {
                this.keystore.SetStoreData(BufferHelper.F(ex, exx, exxx));
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteStoredText(System.String ex)
        {
            try
            {
                // The text is encoded with the manager's current charset before it is stored, so
                // GetItemText and this method depend on the same charset setting.
                this.keystore.SetStoreData(TextBytes.F(ex, this.keystore.GetCharset()));
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public System.String ReadStoredName()
        {
            return this.keystore.GetStoreName();
        }

        public void WriteNamed(System.String ex)
        {
            try
            {
                this.keystore.SetStoreName(ex);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        /// <summary>
        /// This returns the store type code that SetKeyType writes, the same value that
        /// ReadStoredKeyTypeName turns into a name.
        /// </summary>
        public System.Int32 ReadStoredCount()
        {
            return this.keystore.GetStoreType();
        }

        /// <summary>
        /// The same 0 to 17 table as ReadKeyTypeName, applied to the store type instead of the
        /// certificate's own type. SetKeyTypeByNameAlt writes with this table, so change both
        /// together.
        /// </summary>
        public System.String ReadStoredKeyTypeName()
        {
            try
            {
                System.Int32 kasName = ReadStoredCount();
                switch (kasName)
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
                        // Store type codes outside 0 to 17 end up as CryptoWrapperException
                        // through the catch below.
                        throw new OpmlException("The Enum value '" + kasName + "' is invalid.");
                }
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetKeyType(System.Int32 ex)
        {
            try
            {
                this.keystore.SetStoreType(ex);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void SetKeyTypeByNameAlt(System.String ex)
        {
            try
            {
                // A null name is rejected here, before the normalization call.
                if (ex == null)
                {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                // This normalizes the same way as SetKeyTypeByName but with different numeric
                // arguments, so keep the two calls in step only if both must accept the same
                // spellings.
                System.String eof = MelmeTro.unauth_rst.NormalizeName<System.String>(ex, 328, 286) as System.String;
                if (eof != null)
                {
                    switch (eof)
                    {
                        case "USER": { SetKeyType(0); return; }

                        case "MACHINE": { SetKeyType(1); return; }

                        case "PFXFILE": { SetKeyType(2); return; }

                        case "PFXBLOB": { SetKeyType(3); return; }

                        case "JKSFILE": { SetKeyType(4); return; }

                        case "JKSBLOB": { SetKeyType(5); return; }

                        case "PEMKEY_FILE": { SetKeyType(6); return; }

                        case "PEMKEY_BLOB": { SetKeyType(7); return; }

                        case "PUBLIC_KEY_FILE": { SetKeyType(8); return; }

                        case "PUBLIC_KEY_BLOB": { SetKeyType(9); return; }

                        case "SSHPUBLIC_KEY_BLOB": { SetKeyType(10); return; }

                        case "P7BFILE": { SetKeyType(11); return; }

                        case "P7BBLOB": { SetKeyType(12); return; }

                        case "SSHPUBLIC_KEY_FILE": { SetKeyType(13); return; }

                        case "PPKFILE": { SetKeyType(14); return; }

                        case "PPKBLOB": { SetKeyType(15); return; }

                        case "XMLFILE": { SetKeyType(16); return; }

                        case "XMLBLOB": { SetKeyType(17); return; }
                    }
                }
                // Reached both when normalization returns null and when no case matches. The
                // message shows the string as the caller passed it.
                throw new OpmlException("The Enum string value '" + ex + "' is invalid.");
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public System.String ReadItemByName(System.String ex)
        {
            try
            {
                return this.keystore.QueryProperty(ex);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteIndexed(System.String ex, System.Int32 exx)
        {
            try
            {
                this.keystore.SaveCertificate(ex, exx);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void ImportItem(System.String ex)
        {
            try
            {
                this.keystore.CreateKeyContainer(ex);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void Finish()
        {
            try
            {
                this.keystore.ReleaseCertificate();
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void OpenStore(System.String ex)
        {
            try
            {
                // This forwards to DeleteKeyContainer with the given name.
                this.keystore.DeleteKeyContainer(ex);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WritePair(System.String ex, System.String exx)
        {
            try
            {
                this.keystore.WriteExportFile(ex, exx);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public System.String ReadPair(System.String ex, System.String exx)
        {
            try
            {
                return this.keystore.CreateCertificateRequest(ex, exx);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteTriple(System.String ex, System.String exx, System.String exxx)
        {
            try
            {
                this.keystore.WriteKeyFile(ex, exx, exxx);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteBytesNamed(System.Byte[] ex, System.String exx)
        {
            try
            {
                this.keystore.ImportPkcs7Data(ex, exx);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void WriteNamedIndex(System.String ex, System.Int32 exx)
        {
            try
            {
                this.keystore.ImportCertificate(ex, exx);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public System.String ReadPrimary()
        {
            try
            {
                return this.keystore.EnumerateCurrentUserStores();
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public System.String ReadSecondary()
        {
            try
            {
                return this.keystore.ReadProviderInfo();
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public System.String ReadTertiary()
        {
            try
            {
                return this.keystore.EnumerateLocalMachineStores();
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public System.String ReadQuaternary()
        {
            try
            {
                return this.keystore.SerializeCertificateChain();
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void Load(System.String ex)
        {
            try
            {
                this.keystore.LoadCertificate(ex);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public System.String ReadLookup(System.String ex)
        {
            try
            {
                return this.keystore.ReadCertificateFromPath(ex);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public void Commit()
        {
            try
            {
                // This forwards to the manager's Reset.
                this.keystore.Reset();
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void Remove(System.String ex)
        {
            try
            {
                // This forwards to ExportCertificate with the given path or name.
                this.keystore.ExportCertificate(ex);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        public System.String ReadKeyName()
        {
            try
            {
                return this.keystore.BuildCertificateChain();
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public System.String ReadDecoded(System.Byte[] ex, System.Int32 exx)
        {
            try
            {
                return this.keystore.EncodeCertificateData(ex, exx);
            }
            catch (OpmlException ex1)
            {
                throw new CryptoWrapperException(ex1);
            }
        }

        // Events

        public virtual void OnItemChangedWithIndex(System.Byte[] p_data, System.String p_user_name, System.String p_password, System.String p_alias, System.Int32 p_mode, System.Int32 p_format)
        {
            // A listener is optional. With none set, each event is dropped without any error.
            if (_events != null)
            {
                _events.OnItemChangedWithIndex(p_data, p_user_name, p_password, p_alias, p_mode, p_format);
            }
        }

        public virtual void OnItemChanged(System.Byte[] p_data, System.String p_user_name, System.String p_password, System.String p_alias, System.Boolean p_success)
        {
            if (_events != null)
            {
                _events.OnItemChanged(p_data, p_user_name, p_password, p_alias, p_success);
            }
        }

        public virtual void OnCodeChanged(System.Int32 p_type, System.String p_message)
        {
            if (_events != null)
            {
                _events.OnCodeChanged(p_type, p_message);
            }
        }

        public virtual void OnNamedChanged(System.String p_type, System.Int32 p_offset, System.String p_JavaName, System.Int32 p_JavaVM)
        {
            if (_events != null)
            {
                _events.OnNamedChanged(p_type, p_offset, p_JavaName, p_JavaVM);
            }
        }

        public virtual void OnNameChanged(System.String message)
        {
            if (_events != null)
            {
                _events.OnNameChanged(message);
            }
        }
    }

    /// <summary>
    /// This is a base class whose handlers do nothing, so a subclass overrides only the
    /// notifications it needs.
    /// </summary>
    public abstract class StoreNotifier : ICipherListener2
    {
        public virtual void OnStatusChanged(System.Int32 eventType, System.String message)
        {
        }
        public virtual void OnTransferProgress(System.Int64 record, System.Int32 code)
        {
        }
    }
}
