/*
 * Wraps one XmlEncryptionProcessor behind a flat set of methods that load keys, read and write
 * certificate fields, manage a list of EncryptionEntry items and choose input and output targets.
 * The constructor builds the processor with this object as both its listener and its options,
 * selects "3DES" through SetAlgorithm and turns overwrite off. Every other member reads or writes
 * through that processor, or through the two objects returned by processor.IsPreserveWhitespace()
 * and processor.GetWriter(). Setters catch OpmlException and rethrow it wrapped in
 * CryptoWrapperException, while most getters let errors pass unwrapped. Processor callbacks arrive
 * through the listener methods at the end and are forwarded to the current IStoreEvents, if any.
 */
using System;
using System.IO;
using System.Drawing.Design;
using MelmeTro;

namespace Asn1Codec
{
    /// <summary>
    /// Acts as the IEncryptionListener and IEncryptionOptions handed to its own processor, so the
    /// processor calls back into this instance; one wrapper owns exactly one processor until
    /// Dispose.
    /// </summary>
    public class KeyStoreWrapper3 : IEncryptionListener, IEncryptionOptions, IDisposable
    {
        /// <summary>
        /// Parameterless form chains to the main constructor with no event sink, so all
        /// notifications are dropped until SetCallback supplies one.
        /// </summary>
        public KeyStoreWrapper3() : this((IStoreEvents)null)
        {
        }

        /// <summary>
        /// The single processor every member works through; it stays null if construction fails and
        /// is set back to null by Dispose, and almost no member checks for null before using it.
        /// </summary>
        private XmlEncryptionProcessor processor = null;

        /// <summary>
        /// Target for forwarded callbacks; may be null, in which case each listener method returns
        /// without doing anything.
        /// </summary>
        private IStoreEvents events = null;
        /// <summary>
        /// Stores the sink before building the processor, so callbacks raised during processor
        /// setup can already reach it.
        /// </summary>
        public KeyStoreWrapper3(IStoreEvents events) : base()
        {
            this.events = events;
            // An OpmlException thrown during setup is caught and ignored, so this constructor
            // never throws it; any step that did not run leaves its setting unapplied, and
            // processor stays null if its own construction failed.
            try 
            {

               // The same instance is passed twice because this class implements both
               // IEncryptionListener and IEncryptionOptions.
               this.processor = new XmlEncryptionProcessor(this, this);
               // Sets the starting algorithm value; LoadKeyFile later replaces it through the same
               // SetAlgorithm call.
               this.processor.SetAlgorithm("3DES");
               // Starts with overwrite off; WriteKeyFlag changes it and ReadKeyFlag reads it back
               // through CanOverwrite.
               this.processor.SetOverwrite(false);
            } 
            catch (OpmlException) 
            {
            }
        }

        /// <summary>
        /// Can be called more than once: the null check makes every call after the first a no-op,
        /// and afterwards the wrapper is no longer usable for key or entry operations.
        /// </summary>
        public void Dispose()
        {
            if (this.processor != null)
            {
                this.processor.Dispose();
                // Clearing the field is what makes a repeated Dispose skip the second
                // processor.Dispose call.
                this.processor = null;
            }   
        }
        
        /// <summary>
        /// Replaces the event sink at any time; passing null silences all four forwarding methods
        /// from then on.
        /// </summary>
        public void SetCallback(IStoreEvents events)
        {
            this.events = events;
        }

		  /// <summary>
		  /// Passes null to SetDataKey rather than a CertificateHolder; what the processor does
		  /// with a null key is left to it, and any OpmlException comes back as
		  /// CryptoWrapperException.
		  /// </summary>
		  public void LoadNull() 
        {
            try
            {
               this.processor.SetDataKey(null);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// The Load family all build a CertificateHolder from the arguments and pass it to
        /// processor.SetDataKey; they differ only in which CertificateHolder constructor is used.
        /// This one uses the no-argument form.
        /// </summary>
        public void LoadDefault() 
        {
            try
            {
               this.processor.SetDataKey(new CertificateHolder());
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Same as LoadDefault but passes the flag through to the CertificateHolder constructor
        /// unchanged.
        /// </summary>
        public void LoadWithFlag(bool flag) 
        {
            try
            {
               this.processor.SetDataKey(new CertificateHolder(flag));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// The file name is handed to CertificateHolder as given; no check for null or for the
        /// file's existence is made here.
        /// </summary>
        public void LoadFromFile(String fileName) 
        {
            try
            {
               this.processor.SetDataKey(new CertificateHolder(fileName));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Combines the file-name form with the flag; both values go to CertificateHolder
        /// unchanged.
        /// </summary>
        public void LoadFromFileWithFlag(String fileName, bool flag)
        {
            try
            {
               this.processor.SetDataKey(new CertificateHolder(fileName, flag));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// The byte array is cloned before use, so changes the caller makes to data afterwards do
        /// not reach the holder; a null array is passed on as null instead of failing on Clone.
        /// </summary>
        public void LoadFromBytes(Byte[] data) 
        {
            try
            {
               this.processor.SetDataKey(new CertificateHolder(data != null ? (Byte[])data.Clone() : (Byte[])null));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Same cloning rule as LoadFromBytes, with the flag added; for example, a 16-byte array
        /// becomes a separate 16-byte copy and the caller's array is untouched.
        /// </summary>
        public void LoadFromBytesWithFlag(Byte[] data, bool flag)
        {
            try
            {
               this.processor.SetDataKey(new CertificateHolder(data != null ? (Byte[])data.Clone() : (Byte[])null, flag));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// The four store values go to the holder unchanged; storeType is an integer code whose
        /// meaning is decided by CertificateHolder, not checked here.
        /// </summary>
        public void LoadFromParts(Int32 storeType, String store, String password, String subject) 
        {
            try
            {
               this.processor.SetDataKey(new CertificateHolder(storeType, store, password, subject));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Same as LoadFromParts with the flag appended as the last constructor argument.
        /// </summary>
        public void LoadFromPartsWithFlag(Int32 storeType, String store, String password, String subject , bool flag) 
        {
            try
            {
               this.processor.SetDataKey(new CertificateHolder(storeType, store, password, subject, flag));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Here only subject is a byte array, so only subject is cloned; store and password are
        /// strings and are passed as they are.
        /// </summary>
        public void LoadFromPartsBytes(Int32 storeType, String store, String password, Byte[] subject) 
        {
            try
            {
               this.processor.SetDataKey(new CertificateHolder(storeType, store, password, subject != null ? (Byte[])subject.Clone() : (Byte[])null));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }


        /// <summary>
        /// Byte-subject form with the flag; the subject copy rule matches LoadFromPartsBytes.
        /// </summary>
        public void LoadFromPartsBytesWithFlag(Int32 storeType, String store, String password, Byte[] subject , bool flag) 
        {
            try
            {
               this.processor.SetDataKey(new CertificateHolder(storeType, store, password, subject != null ? (Byte[])subject.Clone() : (Byte[])null, flag));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }


 
        /// <summary>
        /// In this form store is the byte array, so store is cloned and subject is passed as a
        /// string.
        /// </summary>
        public void LoadFromBytesParts(Int32 storeType, Byte[] store, String password, String subject) 
        {
            try
            {
               this.processor.SetDataKey(new CertificateHolder(storeType, store != null ? (Byte[])store.Clone() : (Byte[])null, password, subject));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Byte-store form with the flag; only store is copied.
        /// </summary>
        public void LoadFromBytesPartsWithFlag(Int32 storeType, Byte[] store, String password, String subject , bool flag) 
        {
            try
            {
               this.processor.SetDataKey(new CertificateHolder(storeType, store != null ? (Byte[])store.Clone() : (Byte[])null, password, subject, flag));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Both store and subject are byte arrays here and each is cloned separately, with null
        /// kept as null for either one.
        /// </summary>
        public void LoadFromDualBytes(Int32 storeType, Byte[] store, String password, Byte[] subject) 
        {
            try
            {
               this.processor.SetDataKey(new CertificateHolder(storeType, store != null ? (Byte[])store.Clone() : (Byte[])null, password, subject != null ? (Byte[])subject.Clone() : (Byte[])null));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }


        /// <summary>
        /// Both arrays are cloned as in LoadFromDualBytes, and the flag is passed last.
        /// </summary>
        public void LoadFromDualBytesWithFlag(Int32 storeType, Byte[] store, String password, Byte[] subject , bool flag) 
        {
            try
            {
               this.processor.SetDataKey(new CertificateHolder(storeType, store != null ? (Byte[])store.Clone() : (Byte[])null, password, subject != null ? (Byte[])subject.Clone() : (Byte[])null, flag));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Getters from here down read from the object returned by
        /// processor.IsPreserveWhitespace(); they have no try block, so any exception, including an
        /// OpmlException, reaches the caller unwrapped.
        /// </summary>
        public String GetSubjectName() 
        {
            return this.processor.IsPreserveWhitespace().Wc();
        }



        /// <summary>
        /// Returns whatever array the underlying P() call gives; no copy is made here.
        /// </summary>
        public Byte[] GetRawData() 
        {
            return this.processor.IsPreserveWhitespace().P();
        }



        /// <summary>
        /// Writes through K with a clone of data, so the stored bytes are independent of the
        /// caller's array; null is passed through as null.
        /// </summary>
        public void SetRawData(Byte[] data) 
        {
            try
            {
               this.processor.IsPreserveWhitespace().K(data != null ? (Byte[])data.Clone() : (Byte[])null);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }


        /// <summary>
        /// Passes data, offset and length to BufferHelper.F and sends its result to the same K
        /// setter as SetRawData; the range is not checked here, so bad offsets fail inside
        /// BufferHelper.F.
        /// </summary>
        public void SetRawSegment(Byte[] data, Int32 offset, Int32 length) 
        {
            try
            {
               this.processor.IsPreserveWhitespace().K(BufferHelper.F(data, offset, length));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }


        /// <summary>
        /// Text form of the same K setter: the string is first turned into bytes by BufferHelper.Ux
        /// and then stored.
        /// </summary>
        public void SetRawText(String value) 
        {
            try
            {
               this.processor.IsPreserveWhitespace().K(BufferHelper.Ux(value));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Read-only text value from the IsPreserveWhitespace() object; no setter for it is shown
        /// in this class.
        /// </summary>
        public String GetEnumerableText() 
        {
            return this.processor.IsPreserveWhitespace().Wo();
        }



        public String GetCloneText() 
        {
            return this.processor.IsPreserveWhitespace().WB();
        }



        /// <summary>
        /// Sets a text value through l; wrapping follows the same pattern as the other setters.
        /// </summary>
        public void SetText(String value) 
        {
            try
            {
               this.processor.IsPreserveWhitespace().l(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        public String GetEquatableText() 
        {
            return this.processor.IsPreserveWhitespace().Tg();
        }



        public String GetCloneableText() 
        {
            return this.processor.IsPreserveWhitespace().WP();
        }



        public String GetComparableText() 
        {
            return this.processor.IsPreserveWhitespace().TQ();
        }



        /// <summary>
        /// Boolean read straight from Wz on the IsPreserveWhitespace() object, with no caching in
        /// the wrapper.
        /// </summary>
        public Boolean HasPrivateKey() 
        {
            return this.processor.IsPreserveWhitespace().Wz();
        }



        public String GetObjectText() 
        {
            return this.processor.IsPreserveWhitespace().WF();
        }



        public String GetKeyText() 
        {
            return this.processor.IsPreserveWhitespace().TW();
        }



        public String GetComparableOrNull() 
        {
            return this.processor.IsPreserveWhitespace().TB();
        }



        /// <summary>
        /// Sets a text value through J; an OpmlException comes back as CryptoWrapperException.
        /// </summary>
        public void SetKeyText(String value) 
        {
            try
            {
               this.processor.IsPreserveWhitespace().J(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Integer read straight from Tm; the wrapper adds no range check.
        /// </summary>
        public Int32 GetSize() 
        {
            return this.processor.IsPreserveWhitespace().Tm();
        }



        public String GetConvertibleText() 
        {
            return this.processor.IsPreserveWhitespace().Ta();
        }



        public String GetGenericComparableText() 
        {
            return this.processor.IsPreserveWhitespace().Tc();
        }



        /// <summary>
        /// Byte getter paired with the three c setters below; like GetRawData it returns the array
        /// without copying.
        /// </summary>
        public Byte[] GetKeyBytes() 
        {
            return this.processor.IsPreserveWhitespace().c();
        }



        /// <summary>
        /// The c setter receives a clone of data, following the same copy-and-null rule as
        /// SetRawData.
        /// </summary>
        public void SetKeyBytes(Byte[] data) 
        {
            try
            {
               this.processor.IsPreserveWhitespace().c(data != null ? (Byte[])data.Clone() : (Byte[])null);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }


        /// <summary>
        /// Segment form of the c setter; BufferHelper.F receives data, offset and length unchanged.
        /// </summary>
        public void SetKeySegment(Byte[] data, Int32 offset, Int32 length) 
        {
            try
            {
               this.processor.IsPreserveWhitespace().c(BufferHelper.F(data, offset, length));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }


        /// <summary>
        /// Text form of the c setter, converting the string to bytes with BufferHelper.Ux first.
        /// </summary>
        public void SetKeyFromText(String value) 
        {
            try
            {
               this.processor.IsPreserveWhitespace().c(BufferHelper.Ux(value));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        public String GetGenericText() 
        {
            return this.processor.IsPreserveWhitespace().o();
        }



        /// <summary>
        /// Sets a text value through F on the IsPreserveWhitespace() object.
        /// </summary>
        public void SetFormatText(String value) 
        {
            try
            {
               this.processor.IsPreserveWhitespace().F(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Returns the raw integer kind; GetKeyKindName turns it into one of the 18 names, and
        /// SetKeyKind writes it.
        /// </summary>
        public Int32 GetKeyKind() 
        {
            return this.processor.IsPreserveWhitespace().r();
        }



        /// <summary>
        /// Maps the integer from GetKeyKind to its name; for example, a kind of 3 returns "PFXBLOB"
        /// and 13 returns "SSHPUBLIC_KEY_FILE". The table must stay in step with the dictionary
        /// built in SetKeyKindFromName.
        /// </summary>
        public String GetKeyKindName()
        {
            try 
            {
               // GetKeyKind is called inside the try, so an OpmlException from it is wrapped as
               // well.
               int kind = this.GetKeyKind();
               switch (kind)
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
                   // Any value outside 0 to 17, such as -1 or 18, throws here and is caught at
                   // once by the catch below, so callers only ever see CryptoWrapperException.
                   default: throw new OpmlException("The Enum value '" + kind + "' is invalid.");
               }
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Passes kind to a on the IsPreserveWhitespace() object without checking its range here.
        /// </summary>
        public void SetKeyKind(Int32 kind) 
        {
            try
            {
               this.processor.IsPreserveWhitespace().a(kind);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Turns a name such as "PEMKEY_BLOB" into its integer (7) and applies it through
        /// SetKeyKind. The lookup is case-sensitive, so "pemkey_blob" is rejected.
        /// </summary>
        public void SetKeyKindFromName(String value) 
        {
           try
           {
               // A null name is rejected explicitly before the dictionary lookup, which would
               // otherwise throw ArgumentNullException; the OpmlException thrown here is wrapped
               // by the catch below.
               if (value == null)
                   throw new OpmlException("The Enum string value can't be null.");
               // Since value is a non-null string at this point, the is string test below always
               // succeeds.
               object enumMember = value;
               if (enumMember is string)
               { 
                   // The name table is built lazily on first use and kept in EnumCache.lkm; the is
                   // test is also false while the field is still null, so that case triggers the
                   // build.
                   if ((!(EnumCache.lkm is System.Collections.Generic.Dictionary<string, Int32>)))
                   { 
                        // Capacity 19 leaves room for the 18 names added below.
                        System.Collections.Generic.Dictionary<string, Int32> enumValues = new System.Collections.Generic.Dictionary<string, Int32>((18 + 1));
                        enumValues.Add("USER", 0);
                        enumValues.Add("MACHINE", 1);
                        enumValues.Add("PFXFILE", 2);
                        enumValues.Add("PFXBLOB", 3);
                        enumValues.Add("JKSFILE", 4);
                        enumValues.Add("JKSBLOB", 5);
                        enumValues.Add("PEMKEY_FILE", 6);
                        enumValues.Add("PEMKEY_BLOB", 7);
                        enumValues.Add("PUBLIC_KEY_FILE", 8);
                        enumValues.Add("PUBLIC_KEY_BLOB", 9);
                        enumValues.Add("SSHPUBLIC_KEY_BLOB", 10);
                        enumValues.Add("P7BFILE", 11);
                        enumValues.Add("P7BBLOB", 12);
                        enumValues.Add("SSHPUBLIC_KEY_FILE", 13);
                        enumValues.Add("PPKFILE", 14);
                        enumValues.Add("PPKBLOB", 15);
                        enumValues.Add("XMLFILE", 16);
                        enumValues.Add("XMLBLOB", 17);
                        // Assigned only after all 18 entries are in, so a reader of EnumCache.lkm
                        // never sees a partly filled table from this method.
                        EnumCache.lkm = enumValues;
                   }
                   int kind;
                   // TryGetValue avoids an exception for unknown names; those go to the else
                   // branch and its OpmlException.
                   if (EnumCache.lkm.TryGetValue((string)enumMember, out kind))
                   { 
                       // Each case passes the same number it matches, so the switch has the same
                       // effect as SetKeyKind(kind) for 0 to 17.
                       switch (kind)
                       {
                            case 0: this.SetKeyKind(0); break;
                            case 1: this.SetKeyKind(1); break;
                            case 2: this.SetKeyKind(2); break;
                            case 3: this.SetKeyKind(3); break;
                            case 4: this.SetKeyKind(4); break;
                            case 5: this.SetKeyKind(5); break;
                            case 6: this.SetKeyKind(6); break;
                            case 7: this.SetKeyKind(7); break;
                            case 8: this.SetKeyKind(8); break;
                            case 9: this.SetKeyKind(9); break;
                            case 10: this.SetKeyKind(10); break;
                            case 11: this.SetKeyKind(11); break;
                            case 12: this.SetKeyKind(12); break;
                            case 13: this.SetKeyKind(13); break;
                            case 14: this.SetKeyKind(14); break;
                            case 15: this.SetKeyKind(15); break;
                            case 16: this.SetKeyKind(16); break;
                            case 17: this.SetKeyKind(17); break;
                       }
                   }
                   else 
                   {
                       // The rejected name is quoted in the message; this exception is also
                       // rewrapped as CryptoWrapperException.
                       throw new OpmlException("The Enum string value '" + value + "' is invalid.");
                   }
               }
           }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Remaining IsPreserveWhitespace() members continue the pattern: getters return directly
        /// and setters wrap OpmlException.
        /// </summary>
        public String GetConvertibleValue() 
        {
            return this.processor.IsPreserveWhitespace().Wx();
        }



        /// <summary>
        /// Sets a text value through Y.
        /// </summary>
        public void SetAltText(String value) 
        {
            try
            {
               this.processor.IsPreserveWhitespace().Y(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        public String GetAltConvertibleText() 
        {
            return this.processor.IsPreserveWhitespace().WT();
        }



        public String GetAltEnumerableText() 
        {
            return this.processor.IsPreserveWhitespace().TE();
        }



        public String GetAltComparableText() 
        {
            return this.processor.IsPreserveWhitespace().TD();
        }



        public String GetCharSequence() 
        {
            return this.processor.IsPreserveWhitespace().To();
        }



        public String GetAltObject() 
        {
            return this.processor.IsPreserveWhitespace().Tr();
        }



        /// <summary>
        /// Sets a text value through o; the no-argument o() is what GetGenericText reads.
        /// </summary>
        public void SetAltValue(String value) 
        {
            try
            {
               this.processor.IsPreserveWhitespace().o(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }

        /// <summary>
        /// Integer read from TH; SetAltInt writes an integer through P(int).
        /// </summary>
        public Int32 GetAltCount() 
        {
            return this.processor.IsPreserveWhitespace().TH();
        }



        /// <summary>
        /// Uses the int overload P(value), which is distinct from the byte-array getter P() used by
        /// GetRawData.
        /// </summary>
        public void SetAltInt(Int32 value) 
        {
            try
            {
               this.processor.IsPreserveWhitespace().P(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        public String GetAltEquatable() 
        {
            return this.processor.IsPreserveWhitespace().Tu();
        }



		  /// <summary>
		  /// Entry methods work on the list returned by processor.GetIndentLevel(); an index out of
		  /// range throws from the list itself and is not wrapped.
		  /// </summary>
		  public void RemoveEntry(Int32 index) 
        {
            this.processor.GetIndentLevel().RemoveAt(index);
        }



        /// <summary>
        /// Empties the list; CountEntries then returns 0.
        /// </summary>
        public void ClearEntries() 
        {
            this.processor.GetIndentLevel().Clear();
        }



        /// <summary>
        /// Appends one default-constructed EncryptionEntry; existing entries are kept, so calling
        /// it twice on an empty list gives a count of 2.
        /// </summary>
        public void ResetEntries() 
        {
            this.processor.GetIndentLevel().Add(new EncryptionEntry());
        }



        /// <summary>
        /// Appends a new entry built from the four values in the order given; EncryptionEntry
        /// decides which value becomes which field.
        /// </summary>
        public void AddEntry(String value1, String value2, Int32 value3, String value4) 
        {
            this.processor.GetIndentLevel().Add(new EncryptionEntry(value1, value2, value3, value4));
        }



        /// <summary>
        /// Count of the list, which also gives the valid index range 0 to Count - 1 for the methods
        /// below.
        /// </summary>
        public Int32 CountEntries() 
        {
            return this.processor.GetIndentLevel().Count;
        }



        /// <summary>
        /// Each item is cast to EncryptionEntry, so an item of another type in the list throws
        /// InvalidCastException.
        /// </summary>
        public String GetEntryName(Int32 index) 
        {
            return ((EncryptionEntry)this.processor.GetIndentLevel()[index]).GetName();
        }



        /// <summary>
        /// Only the SetName call is inside the try, so an OpmlException from it is wrapped, while a
        /// bad index or cast still throws unwrapped.
        /// </summary>
        public void SetEntryName(Int32 index, String value) 
        {
            try
            {
               ((EncryptionEntry)this.processor.GetIndentLevel()[index]).SetName(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Reads the entry's namespace through GetNamespace; SetEntryValue writes the same field.
        /// </summary>
        public String GetEntryValue(Int32 index) 
        {
            return ((EncryptionEntry)this.processor.GetIndentLevel()[index]).GetNamespace();
        }



        public void SetEntryValue(Int32 index, String value) 
        {
            try
            {
               ((EncryptionEntry)this.processor.GetIndentLevel()[index]).SetNamespace(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Reads the entry's integer position through GetPosition; SetEntryCode writes it.
        /// </summary>
        public Int32 GetEntryCode(Int32 index) 
        {
            return ((EncryptionEntry)this.processor.GetIndentLevel()[index]).GetPosition();
        }



        public void SetEntryCode(Int32 index, Int32 value) 
        {
            try
            {
               ((EncryptionEntry)this.processor.GetIndentLevel()[index]).SetPosition(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Reads the entry's path through GetPath; SetEntryText writes it.
        /// </summary>
        public String GetEntryText(Int32 index) 
        {
            return ((EncryptionEntry)this.processor.GetIndentLevel()[index]).GetPath();
        }



        public void SetEntryText(Int32 index, String value) 
        {
            try
            {
               ((EncryptionEntry)this.processor.GetIndentLevel()[index]).SetPath(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Returns processor.GetName() directly, with no conversion.
        /// </summary>
        public String GetKeyChars() 
        {
            return this.processor.GetName();
        }



        /// <summary>
        /// Passes value to processor.SetAlgorithm, replacing the "3DES" set by the constructor.
        /// </summary>
        public void LoadKeyFile(String value) 
        {
            try
            {
               this.processor.SetAlgorithm(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// GetKeyFormat and SetKeyFormat read and write the processor's namespace URI.
        /// </summary>
        public String GetKeyFormat() 
        {
            return this.processor.GetNamespaceUri();
        }



        public void SetKeyFormat(String value) 
        {
            try
            {
               this.processor.SetNamespaceUri(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Returns the string from processor.IsRunningOnMono() unchanged.
        /// </summary>
        public String GetKeyContainer() 
        {
            return this.processor.IsRunningOnMono();
        }



        /// <summary>
        /// Passes value to processor.GetLength; any result it returns is discarded.
        /// </summary>
        public void SetKeyContainer(String value) 
        {
            try
            {
               this.processor.GetLength(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }

        /// <summary>
        /// Reads through the processor viewed as XmlOutputWriter; the cast throws
        /// InvalidCastException if the processor is not one.
        /// </summary>
        public String ReadKeyText() 
        {
            return ((XmlOutputWriter)this.processor).ThrowPendingErrors();
        }



        /// <summary>
        /// Passes value to processor.SetOutputFile.
        /// </summary>
        public void WriteKeyText(String value) 
        {
            try
            {
               this.processor.SetOutputFile(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }

        /// <summary>
        /// Reads content through the XmlOutputWriter view; WriteKeyFormat sets it through
        /// SetContent.
        /// </summary>
        public String ReadKeyFormat() 
        {
            return ((XmlOutputWriter)this.processor).GetContent();
        }



        public void WriteKeyFormat(String value) 
        {
            try
            {
               this.processor.SetContent(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }

        /// <summary>
        /// Reports the overwrite setting, which is false right after construction unless
        /// WriteKeyFlag has changed it.
        /// </summary>
        public Boolean ReadKeyFlag() 
        {
            return ((XmlOutputWriter)this.processor).CanOverwrite();
        }



        /// <summary>
        /// Changes the overwrite setting the constructor set to false.
        /// </summary>
        public void WriteKeyFlag(bool value) 
        {
            try
            {
               this.processor.SetOverwrite(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// The Export family mirrors the Load family but passes the holder to
        /// processor.SetEncryptionKey instead of SetDataKey; this form passes null.
        /// </summary>
        public void ExportNull() 
        {
            try
            {
               this.processor.SetEncryptionKey(null);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// No-argument CertificateHolder for the encryption key, as LoadDefault does for the data
        /// key.
        /// </summary>
        public void ExportDefault() 
        {
            try
            {
               this.processor.SetEncryptionKey(new CertificateHolder());
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Flag-only holder for the encryption key.
        /// </summary>
        public void ExportWithFlag(bool flag) 
        {
            try
            {
               this.processor.SetEncryptionKey(new CertificateHolder(flag));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// The file name goes to CertificateHolder unchanged.
        /// </summary>
        public void ExportToFile(String fileName) 
        {
            try
            {
               this.processor.SetEncryptionKey(new CertificateHolder(fileName));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        public void ExportToFileWithFlag(String fileName, bool flag)
        {
            try
            {
               this.processor.SetEncryptionKey(new CertificateHolder(fileName, flag));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// The array is cloned before it reaches the holder, and null is kept as null, as in
        /// LoadFromBytes.
        /// </summary>
        public void ExportBytes(Byte[] data) 
        {
            try
            {
               this.processor.SetEncryptionKey(new CertificateHolder(data != null ? (Byte[])data.Clone() : (Byte[])null));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Byte form with the flag; same copy rule.
        /// </summary>
        public void ExportBytesWithFlag(Byte[] data, bool flag)
        {
            try
            {
               this.processor.SetEncryptionKey(new CertificateHolder(data != null ? (Byte[])data.Clone() : (Byte[])null, flag));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Store values pass through unchanged, as in LoadFromParts.
        /// </summary>
        public void ExportParts(Int32 storeType, String store, String password, String subject) 
        {
            try
            {
               this.processor.SetEncryptionKey(new CertificateHolder(storeType, store, password, subject));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        public void ExportPartsWithFlag(Int32 storeType, String store, String password, String subject , bool flag) 
        {
            try
            {
               this.processor.SetEncryptionKey(new CertificateHolder(storeType, store, password, subject, flag));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Only the byte-array subject is cloned.
        /// </summary>
        public void ExportPartsBytes(Int32 storeType, String store, String password, Byte[] subject) 
        {
            try
            {
               this.processor.SetEncryptionKey(new CertificateHolder(storeType, store, password, subject != null ? (Byte[])subject.Clone() : (Byte[])null));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }


        public void ExportPartsBytesWithFlag(Int32 storeType, String store, String password, Byte[] subject , bool flag) 
        {
            try
            {
               this.processor.SetEncryptionKey(new CertificateHolder(storeType, store, password, subject != null ? (Byte[])subject.Clone() : (Byte[])null, flag));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Only the byte-array store is cloned.
        /// </summary>
        public void ExportBytesParts(Int32 storeType, Byte[] store, String password, String subject) 
        {
            try
            {
               this.processor.SetEncryptionKey(new CertificateHolder(storeType, store != null ? (Byte[])store.Clone() : (Byte[])null, password, subject));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        public void ExportBytesPartsWithFlag(Int32 storeType, Byte[] store, String password, String subject , bool flag) 
        {
            try
            {
               this.processor.SetEncryptionKey(new CertificateHolder(storeType, store != null ? (Byte[])store.Clone() : (Byte[])null, password, subject, flag));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Store and subject are each cloned separately.
        /// </summary>
        public void ExportDualBytes(Int32 storeType, Byte[] store, String password, Byte[] subject) 
        {
            try
            {
               this.processor.SetEncryptionKey(new CertificateHolder(storeType, store != null ? (Byte[])store.Clone() : (Byte[])null, password, subject != null ? (Byte[])subject.Clone() : (Byte[])null));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }


        /// <summary>
        /// Both arrays are cloned and the flag comes last.
        /// </summary>
        public void ExportDualBytesWithFlag(Int32 storeType, Byte[] store, String password, Byte[] subject , bool flag) 
        {
            try
            {
               this.processor.SetEncryptionKey(new CertificateHolder(storeType, store != null ? (Byte[])store.Clone() : (Byte[])null, password, subject != null ? (Byte[])subject.Clone() : (Byte[])null, flag));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// The Exported getters and setters match the IsPreserveWhitespace() group member for
        /// member, but act on the object returned by processor.GetWriter(); for example, this uses
        /// Wc just as GetSubjectName does.
        /// </summary>
        public String GetExportedSubject() 
        {
            return this.processor.GetWriter().Wc();
        }



        /// <summary>
        /// Returns the P() array from the writer object without copying.
        /// </summary>
        public Byte[] GetExportedBytes() 
        {
            return this.processor.GetWriter().P();
        }



        /// <summary>
        /// Clones data before passing it to K on the writer object.
        /// </summary>
        public void SetExportedBytes(Byte[] data) 
        {
            try
            {
               this.processor.GetWriter().K(data != null ? (Byte[])data.Clone() : (Byte[])null);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }


        /// <summary>
        /// Segment form: BufferHelper.F receives data, offset and length unchanged before K is
        /// called.
        /// </summary>
        public void SetExportedSegment(Byte[] data, Int32 offset, Int32 length) 
        {
            try
            {
               this.processor.GetWriter().K(BufferHelper.F(data, offset, length));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }


        /// <summary>
        /// Converts text with BufferHelper.Ux before passing it to K.
        /// </summary>
        public void SetExportedText(String value) 
        {
            try
            {
               this.processor.GetWriter().K(BufferHelper.Ux(value));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        public String GetExportedEnumerable() 
        {
            return this.processor.GetWriter().Wo();
        }



        public String GetExportedComparable() 
        {
            return this.processor.GetWriter().WB();
        }



        public void SetExportedValue(String value) 
        {
            try
            {
               this.processor.GetWriter().l(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        public String GetExportedEquatable() 
        {
            return this.processor.GetWriter().Tg();
        }



        public String GetExportedCloneable() 
        {
            return this.processor.GetWriter().WP();
        }



        public String GetExportedOrdering() 
        {
            return this.processor.GetWriter().TQ();
        }



        /// <summary>
        /// Boolean from Wz on the writer object, the counterpart of HasPrivateKey.
        /// </summary>
        public Boolean HasExportedKey() 
        {
            return this.processor.GetWriter().Wz();
        }



        public String GetExportedObject() 
        {
            return this.processor.GetWriter().WF();
        }



        public String GetExportedKeyText() 
        {
            return this.processor.GetWriter().TW();
        }



        public String GetExportedConvertible() 
        {
            return this.processor.GetWriter().TB();
        }



        public void SetExportedKeyText(String value) 
        {
            try
            {
               this.processor.GetWriter().J(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        public Int32 GetExportedSize() 
        {
            return this.processor.GetWriter().Tm();
        }



        public String GetExportedKeyEquatable() 
        {
            return this.processor.GetWriter().Ta();
        }



        public String GetExportedKeyConvertible() 
        {
            return this.processor.GetWriter().Tc();
        }



        /// <summary>
        /// Byte getter paired with the three c setters that follow; no copy is made.
        /// </summary>
        public Byte[] GetExportedKeyArray() 
        {
            return this.processor.GetWriter().c();
        }



        /// <summary>
        /// Clones data before passing it to c on the writer object.
        /// </summary>
        public void SetExportedKeyBytes(Byte[] data) 
        {
            try
            {
               this.processor.GetWriter().c(data != null ? (Byte[])data.Clone() : (Byte[])null);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }


        public void SetExportedKeySegment(Byte[] data, Int32 offset, Int32 length) 
        {
            try
            {
               this.processor.GetWriter().c(BufferHelper.F(data, offset, length));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }


        public void SetExportedKeyFromText(String value) 
        {
            try
            {
               this.processor.GetWriter().c(BufferHelper.Ux(value));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        public String GetExportedKeyGeneric() 
        {
            return this.processor.GetWriter().o();
        }



        public void SetExportedKeyFormat(String value) 
        {
            try
            {
               this.processor.GetWriter().F(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Integer kind from the writer object, named by GetExportedKeyKindName.
        /// </summary>
        public Int32 GetExportedKeyKind() 
        {
            return this.processor.GetWriter().r();
        }



        /// <summary>
        /// Same 0 to 17 name table as GetKeyKindName but fed by GetExportedKeyKind; for example, 16
        /// gives "XMLFILE".
        /// </summary>
        public String GetExportedKeyKindName()
        {
            try 
            {
               int kind = this.GetExportedKeyKind();
               switch (kind)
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
                   // Out-of-range kinds throw here and leave as CryptoWrapperException through the
                   // catch below.
                   default: throw new OpmlException("The Enum value '" + kind + "' is invalid.");
               }
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Writes kind through a on the writer object without a range check.
        /// </summary>
        public void SetExportedKeyKind(Int32 kind) 
        {
            try
            {
               this.processor.GetWriter().a(kind);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Name-to-kind conversion for the exported key, identical to SetKeyKindFromName except
        /// that it uses its own cache and applies the result through SetExportedKeyKind.
        /// </summary>
        public void SetExportedKeyKindFromName(String value) 
        {
           try
           {
               if (value == null)
                   throw new OpmlException("The Enum string value can't be null.");
               object enumMember = value;
               if (enumMember is string)
               { 
                   // Uses EnumCache.ir, a separate cache from the lkm field used for the data key,
                   // with the same 18 entries.
                   if ((!(EnumCache.ir is System.Collections.Generic.Dictionary<string, Int32>)))
                   { 
                        System.Collections.Generic.Dictionary<string, Int32> enumValues = new System.Collections.Generic.Dictionary<string, Int32>((18 + 1));
                        enumValues.Add("USER", 0);
                        enumValues.Add("MACHINE", 1);
                        enumValues.Add("PFXFILE", 2);
                        enumValues.Add("PFXBLOB", 3);
                        enumValues.Add("JKSFILE", 4);
                        enumValues.Add("JKSBLOB", 5);
                        enumValues.Add("PEMKEY_FILE", 6);
                        enumValues.Add("PEMKEY_BLOB", 7);
                        enumValues.Add("PUBLIC_KEY_FILE", 8);
                        enumValues.Add("PUBLIC_KEY_BLOB", 9);
                        enumValues.Add("SSHPUBLIC_KEY_BLOB", 10);
                        enumValues.Add("P7BFILE", 11);
                        enumValues.Add("P7BBLOB", 12);
                        enumValues.Add("SSHPUBLIC_KEY_FILE", 13);
                        enumValues.Add("PPKFILE", 14);
                        enumValues.Add("PPKBLOB", 15);
                        enumValues.Add("XMLFILE", 16);
                        enumValues.Add("XMLBLOB", 17);
                        EnumCache.ir = enumValues;
                   }
                   int kind;
                   if (EnumCache.ir.TryGetValue((string)enumMember, out kind))
                   { 
                       // Passes the matched number straight through, so "JKSBLOB" ends as
                       // SetExportedKeyKind(5).
                       switch (kind)
                       {
                            case 0: this.SetExportedKeyKind(0); break;
                            case 1: this.SetExportedKeyKind(1); break;
                            case 2: this.SetExportedKeyKind(2); break;
                            case 3: this.SetExportedKeyKind(3); break;
                            case 4: this.SetExportedKeyKind(4); break;
                            case 5: this.SetExportedKeyKind(5); break;
                            case 6: this.SetExportedKeyKind(6); break;
                            case 7: this.SetExportedKeyKind(7); break;
                            case 8: this.SetExportedKeyKind(8); break;
                            case 9: this.SetExportedKeyKind(9); break;
                            case 10: this.SetExportedKeyKind(10); break;
                            case 11: this.SetExportedKeyKind(11); break;
                            case 12: this.SetExportedKeyKind(12); break;
                            case 13: this.SetExportedKeyKind(13); break;
                            case 14: this.SetExportedKeyKind(14); break;
                            case 15: this.SetExportedKeyKind(15); break;
                            case 16: this.SetExportedKeyKind(16); break;
                            case 17: this.SetExportedKeyKind(17); break;
                       }
                   }
                   else 
                   {
                       // Names not in the table, including ones that differ only in letter case,
                       // end up here.
                       throw new OpmlException("The Enum string value '" + value + "' is invalid.");
                   }
               }
           }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        public String GetExportedKeyValue() 
        {
            return this.processor.GetWriter().Wx();
        }



        public void SetExportedKeyValue(String value) 
        {
            try
            {
               this.processor.GetWriter().Y(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        public String GetExportedKeyText2() 
        {
            return this.processor.GetWriter().WT();
        }



        public String GetExportedKeyEnumerable() 
        {
            return this.processor.GetWriter().TE();
        }



        public String GetExportedKeyCloneable() 
        {
            return this.processor.GetWriter().TD();
        }



        public String GetExportedKeyCharSequence() 
        {
            return this.processor.GetWriter().To();
        }



        public String GetExportedKeyComparable2() 
        {
            return this.processor.GetWriter().Tr();
        }



        public void SetExportedKeyContainer(String value) 
        {
            try
            {
               this.processor.GetWriter().o(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }

        /// <summary>
        /// Integer from TH on the writer object; SetExportedKeyInt writes through P(int).
        /// </summary>
        public Int32 GetExportedKeyCount() 
        {
            return this.processor.GetWriter().TH();
        }



        public void SetExportedKeyInt(Int32 value) 
        {
            try
            {
               this.processor.GetWriter().P(value);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        public String GetExportedKeyObject() 
        {
            return this.processor.GetWriter().Tu();
        }



        /// <summary>
        /// Reads processor.GetDigestBytes(); the three setters below all write through
        /// SetDigestBytes.
        /// </summary>
        public Byte[] GetExportedKeyArray2() 
        {
            return this.processor.GetDigestBytes();
        }



        /// <summary>
        /// Unlike the other byte setters, this passes the caller's array without cloning it here.
        /// </summary>
        public void SetKeyBytesDirect(Byte[] data) 
        {
            try
            {
               this.processor.SetDigestBytes(data);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }


        /// <summary>
        /// Segment form: BufferHelper.F receives data, offset and length and its result goes to
        /// SetDigestBytes.
        /// </summary>
        public void SetKeySegmentDirect(Byte[] data, Int32 offset, Int32 length) 
        {
            try
            {
               this.processor.SetDigestBytes(BufferHelper.F(data, offset, length));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }


        /// <summary>
        /// Encodes the string with TextBytes.F using the charset read from the processor as
        /// TextProcessorBase, so the resulting bytes depend on that charset; the cast throws
        /// InvalidCastException if the processor is not one.
        /// </summary>
        public void SetKeyFromPath(String value) 
        {
            try
            {
               this.processor.SetDigestBytes(TextBytes.F(value, ((TextProcessorBase)this.processor).GetCharset()));
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// One of the few getters wrapped in try: an OpmlException from ReadProperty reaches the
        /// caller as CryptoWrapperException.
        /// </summary>
        public String GetKeyByName(String fileName) 
        {
            try
            {
               return this.processor.ReadProperty(fileName);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Calls processor.IsWindowsPlatform and discards its result; only the OpmlException
        /// wrapping is added here.
        /// </summary>
        public void ResetKey() 
        {
            try
            {
               this.processor.IsWindowsPlatform();
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Calls processor.Flush2, wrapping any OpmlException.
        /// </summary>
        public void ClearKey() 
        {
            try
            {
               this.processor.Flush2();
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Calls processor.GetCurrentName2 and ignores any returned value.
        /// </summary>
        public void ReleaseKey() 
        {
            try
            {
               this.processor.GetCurrentName2();
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Calls processor.ResetDocument, wrapping any OpmlException.
        /// </summary>
        public void FinishKey() 
        {
            try
            {
               this.processor.ResetDocument();
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// The stream is cast to StreamAdapter, so a plain Stream of another type throws
        /// InvalidCastException before the processor is reached, and that exception is not wrapped.
        /// </summary>
        public void LoadKeyStream(Stream stream) 
        {
            try
            {
               this.processor.SetSourceStream((StreamAdapter)stream);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Same cast rule as LoadKeyStream, but the adapter becomes the processor's target stream.
        /// </summary>
        public void SaveKeyStream(Stream stream) 
        {
            try
            {
               this.processor.SetTargetStream((StreamAdapter)stream);
            }
            catch (OpmlException e)
            {
                throw new CryptoWrapperException(e);
            }
        }



        /// <summary>
        /// Listener callback forwarded to events.OnStatus with its three arguments in the same
        /// order; it is virtual so a subclass can handle it without a sink.
        /// </summary>
        public virtual void NotifyStoreText(String p_o_StackTrace, Int32 p_V_Number, String p_T_StackTrace)
        {
            if (this.events != null)
                this.events.OnStatus(p_o_StackTrace, p_V_Number, p_T_StackTrace);
        }


        /// <summary>
        /// Forwards the level and message to events.OnError, dropping them when no sink is set.
        /// </summary>
        public virtual void OnErrorReported(Int32 p_V_LogLevel, String p_o_Message)
        {
            if (this.events != null)
                this.events.OnError(p_V_LogLevel, p_o_Message);
        }


        /// <summary>
        /// Passes the count, two integer codes and the flag array to events.OnTransfer as received;
        /// the array is not copied.
        /// </summary>
        public virtual void NotifyStoreArray(long p_V_AffectedRows, Int32 p_V_RequestType, Int32 p_V_SqlType, bool[] p_o_Flags)
        {
            if (this.events != null)
                this.events.OnTransfer(p_V_AffectedRows, p_V_RequestType, p_V_SqlType, p_o_Flags);
        }


        /// <summary>
        /// Forwards the single string to events.OnLog when a sink is present.
        /// </summary>
        public virtual void NotifyStoreName(String p_o_Error)
        {
            if (this.events != null)
                this.events.OnLog(p_o_Error);
        }
    }
}
