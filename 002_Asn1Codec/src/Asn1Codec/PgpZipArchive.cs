using MelmeTro;
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;

namespace Asn1Codec {
    /// <summary>
    /// Exposes the processor's settings and three key lists plus a name/value list. It also relays
    /// processor events to an optional listener. Members other than Dispose need the processor, so
    /// they fail once Dispose has run.
    /// </summary>
    public class ZipArchive2 : IPgpEventSink, IDisposable { 
        /// <summary>
        /// Same as passing a null listener. Events are then dropped until SetListener is called.
        /// </summary>
        public ZipArchive2() : this(null) { }
        private PgpProcessor processor = null;

        private IArchiveListener listener = null;

        /// <summary>
        /// The listener is stored before the processor is built. The processor gets this object as
        /// its event sink, so any event raised during construction already sees the listener.
        /// </summary>
        public ZipArchive2(IArchiveListener inEventNotifier) {
            listener = inEventNotifier;
            // Each default is applied in turn. If any setter throws, the remaining defaults are
            // skipped.
            try {
                // This object is passed twice, serving both of the processor's constructor roles.
                processor = new PgpProcessor(this, this);
                processor.SetBinaryOutput(false);
                processor.SetProcessingFlags(0);
                processor.SetClearSigned(false);
                processor.ParseNumber("zip");
                processor.BooleanToDigit(false);
                processor.SetSymmetricAlgorithm("AES128");
                processor.SetTempFile("");
                // The input and output messages start as empty arrays, not null. Getters therefore
                // return an array until a caller stores something else.
                processor.SetInputMessage((byte[])new byte[0]);
                processor.SetOutputFile("");
                processor.SetOutputMessage((byte[])new byte[0]);
                processor.SetOverwrite(false);
                processor.SetHashAlgorithm("SHA256");
            }
            catch (OpmlException) {
            }
        }
        public void Dispose() {
            // The field is nulled after disposal, so a second Dispose call does nothing.
            if (processor != null) { processor.Dispose(); processor = null; }
        }

        /// <summary>
        /// Replacing the listener takes effect for the next event. Passing null silences all
        /// forwarding.
        /// </summary>
        public void SetListener(IArchiveListener inEventNotifier) {
            listener = inEventNotifier;
        }


        /// <summary>
        /// Getters call the processor directly and let its exceptions through unwrapped. Setters
        /// wrap OpmlException in CryptoWrapperException, so callers catch a different type
        /// depending on direction.
        /// </summary>
        public bool IsZip64Enabled() { return processor.IsRunningOnMono(); }
        public void SetZip64Enabled(bool value) { try { processor.SetBinaryOutput(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public int GetCompressionLevel() { return processor.GetProcessingFlags(); }
        public void SetCompressionLevel(int value) { try { processor.SetProcessingFlags(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public bool IsStreamingEnabled() { return processor.IsWindowsPlatform(); }
        public void SetStreamingEnabled(bool value) { try { processor.SetClearSigned(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public string GetArchiveName() { return processor.GetSyncRoot(); }
        public void SetArchiveName(string value) { try { processor.ParseNumber(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public bool IsReadOnly() { return processor.GetTimeout2(); }
        public void SetReadOnly(bool value) { try { processor.BooleanToDigit(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public string GetArchiveComment() { return processor.GetSymmetricAlgorithm(); }
        public void SetEncryptionAlgorithm(string value) { try { processor.SetSymmetricAlgorithm(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public string GetHashAlgorithm() { return processor.GetTempFile(); }
        public void SetPassword(string value) { try { processor.SetTempFile(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public byte[] GetEncryptionKey() { return processor.GetInputMessage(); }
        public void SetEncryptionKey(byte[] value) { try { processor.SetInputMessage(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        /// <summary>
        /// Only the part of buff chosen by offset and len is stored, not the whole array.
        /// </summary>
        public void SetEncryptionKeyRange(byte[] buff, int offset, int len) { try { processor.SetInputMessage(BufferHelper.Slice(buff, offset, len)); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        /// <summary>
        /// The string is encoded with the processor's current charset. Changing the charset later
        /// does not re-encode a stored message.
        /// </summary>
        public void SetPasswordFromText(string str) { try { processor.SetInputMessage(TextBytes.Encode(str, processor.GetCharset())); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        /// <summary>
        /// Index-based members take a zero-based position in the signing-key list. Removing an
        /// entry moves the later entries down one position.
        /// </summary>
        public void RemoveEntryAt(int DataIndex) { MelmeTro.includes.signup_rst.RemoveEntryAt<ArrayList>(processor.GetSigningKeys(), DataIndex, 'ȼ', 531); }
        public void ClearEntries() { TableInfoCollection.ClearList<ArrayList>(processor.GetSigningKeys(), 155, 188); }
        public void AddEntryPath(string value) { EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(processor.GetSigningKeys(), new PgpKey2(value), 363, 'Ž'); }
        /// <summary>
        /// A non-null array goes through CloneValue before it is stored. Null is passed on to
        /// PgpKey2 as null. This overload calls ArrayList.Add directly instead of going through
        /// AddToList.
        /// </summary>
        public void AddEntryBytes(byte[] value) { processor.GetSigningKeys().Add(new PgpKey2((value != null) ? (byte[]) EncryptingStream.CloneValue<Array>(value, 481, 422) : (byte[])null)); }
        public void AddEntryNamed(string value, string Column) { EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(processor.GetSigningKeys(), new PgpKey2(value, Column), 79, 'Y'); }
        public void AddEntryWithPaths(string value, string Column, string auxInf1, string auxInf2) { EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(processor.GetSigningKeys(), new PgpKey2(value, Column, auxInf1, auxInf2), 488, 'Ǿ'); }
        public void AddEntryBytesNamed(byte[] value, string Column) { processor.GetSigningKeys().Add(new PgpKey2((value != null) ? (byte[]) EncryptingStream.CloneValue<Array>(value, 712, 655) : (byte[])null, Column)); }
        /// <summary>
        /// The count is read from the live list every time, so it reflects adds and removes made
        /// through any member.
        /// </summary>
        public int GetEntryCount() { return ColumnVisitor.CountItems<ArrayList>(processor.GetSigningKeys(), 'ƹ', 'ǖ'); }
        /// <summary>
        /// Every per-entry accessor casts the list item to PgpKey2. An item of any other type
        /// throws InvalidCastException.
        /// </summary>
        public string GetEntryName(int id) { return (string) ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, 'ŀ', 293)).GetUserIdText(); }
        public byte[] GetEntryBytes(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, 'Ͳ', 791)).ExportPublicBlock() as byte[]; }
        /// <summary>
        /// Decoding uses the processor's current charset. This matches the charset that the Text
        /// setters for messages encode with.
        /// </summary>
        public string GetEntryText(int id) { try { return TextBytes.Decode(((PgpKey2) FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, '\u008C', 233)).ExportPublicBlock(), processor.GetCharset()); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public void SetEntryBytes(int id, byte[] value) { try { ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, 'ʌ', 745)).LoadBytes((value != null) ? (byte[]) EncryptingStream.CloneValue<Array>(value, 984, 927) : (byte[])null); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public void SetEntryRange(int id, byte[] buff, int offset, int len) { try { ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, '͓', 822)).LoadBytes(BufferHelper.Slice(buff, offset, len)); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        /// <summary>
        /// The text is converted with BufferHelper.FromString, not with the processor charset that
        /// GetEntryText decodes with. A round trip can therefore differ for characters outside the
        /// common range of the two.
        /// </summary>
        public void SetEntryText(int id, string str) { try { ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, 'ĥ', 320)).LoadBytes(BufferHelper.FromString(str)); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public string GetEntryDisplay(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, 'ȷ', 594)).GetFingerprint(); }
        public string GetEntryValue(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, 'ϓ', 950)).GetKeyIdentity(); }
        public string GetEntryTag(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, 'ʹ', 732)).GetKeyId(); }
        public string GetEntrySource(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, '̊', 879)).GetRevokerList(); }
        public string GetEntryAlias(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, '\u000F', 106)).GetKeyIdText(); }
        public void SetEntryAlias(int id, string value) { try { ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, 'Ȟ', 635)).SetUserIdText(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public string GetEntryLabel(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, 'ǧ', 386)).GetOwnerTrust(); }
        public string GetEntryKey(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, 'ʟ', 762)).GetVersion(); }
        public int GetEntryWeight(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, '7', 82)).GetCreationDays(); }
        public bool IsEntryActive(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, 'ʕ', 752)).IsExpired(); }
        public string GetEntryRemark(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, 'ʨ', 717)).GetKeyFingerprint(); }
        public bool IsEntryLocked(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, '̽', 856)).HasSecretKey(); }
        public string GetEntryCode(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, 'ŕ', 304)).GetCreationTime(); }
        public int GetEntryRank(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, 'ŵ', 272)).GetKeyFlags(); }
        public string GetEntryNote(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, 'ͳ', 790)).GetUserIdInfo(); }
        /// <summary>
        /// Each call passes the value to AddSignature on the key.
        /// </summary>
        public void SetEntryNote(int id, string value) { try { ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetSigningKeys(), id, '@', 37)).AddSignature(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        /// <summary>
        /// The packet list holds TextAccumulator items, so the name/value accessors below cast to
        /// that type instead of PgpKey2.
        /// </summary>
        public void RemoveDirectoryAt(int DataIndex) { MelmeTro.includes.signup_rst.RemoveEntryAt<ArrayList>(processor.GetPacketList(), DataIndex, 'Ġ', 271); }
        public void ClearDirectories() { TableInfoCollection.ClearList<ArrayList>(processor.GetPacketList(), 552, 527); }



        /// <summary>
        /// Adds a TextAccumulator built with no arguments. Its name and value can be filled in
        /// later by index.
        /// </summary>
        public void AddDirectoryDefault() { EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(processor.GetPacketList(), new TextAccumulator(), 991, 'ω'); }
        public void AddDirectory(string Name, string value) { EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(processor.GetPacketList(), new TextAccumulator(Name, value), 28, '\n'); }
        public int GetDirectoryCount() { return ColumnVisitor.CountItems<ArrayList>(processor.GetPacketList(), 'Ƙ', 'Ƿ'); }
        public string GetDirectoryName(int id) { return ((TextAccumulator)FileAttachment.GetListItem<ArrayList>(processor.GetPacketList(), id, '\u001C', 121)).GetName(); }
        public void SetDirectoryName(int id, string value) { try { ((TextAccumulator)FileAttachment.GetListItem<ArrayList>(processor.GetPacketList(), id, 'ʣ', 710)).SetName(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public string GetDirectoryPath(int id) { return ((TextAccumulator)FileAttachment.GetListItem<ArrayList>(processor.GetPacketList(), id, 'Ϯ', 907)).GetValue(); }
        public void SetDirectoryPath(int id, string value) { try { ((TextAccumulator)FileAttachment.GetListItem<ArrayList>(processor.GetPacketList(), id, '̽', 856)).SetValue(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public string GetCommentText() { return processor.GetOutputFile(); }
        public void SetExtractFolder(string value) { try { processor.SetOutputFile(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public byte[] GetExtractedBytes() { return processor.GetOutputMessage(); }
        public void SetExtractBytes(byte[] value) { try { processor.SetOutputMessage(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        /// <summary>
        /// Same slicing rule as SetEncryptionKeyRange, applied to the output message.
        /// </summary>
        public void SetExtractRange(byte[] buff, int offset, int len) { try { processor.SetOutputMessage(BufferHelper.Slice(buff, offset, len)); } catch (OpmlException e) { throw new CryptoWrapperException((OpmlException) e); } }
        public void SetExtractText(string str) { try { processor.SetOutputMessage(TextBytes.Encode(str, processor.GetCharset())); } catch (OpmlException e) { throw new CryptoWrapperException(e as OpmlException); } }
        public bool IsExtractReady() { return processor.GetOverwrite(); }
        public void SetExtractReady(bool value) { try { processor.SetOverwrite(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }



        /// <summary>
        /// The encryption-key list follows the same index, clone and cast rules as the signing-key
        /// list above. Only the backing list differs.
        /// </summary>
        public void RemoveSelectionAt(int DataIndex) { MelmeTro.includes.signup_rst.RemoveEntryAt<ArrayList>(processor.GetEncryptionKeys(), DataIndex, '\u0004', 43); }
        public void ClearSelections() { TableInfoCollection.ClearList<ArrayList>(processor.GetEncryptionKeys(), 616, 591); }
        public void AddSelectionPath(string value) { EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(processor.GetEncryptionKeys(), new PgpKey2(value), 609, 'ɷ'); }
        /// <summary>
        /// The arguments passed to CloneValue here are the same as in AddEntryBytes.
        /// </summary>
        public void AddSelectionBytes(byte[] value) { processor.GetEncryptionKeys().Add(new PgpKey2((value != null) ? (byte[]) EncryptingStream.CloneValue<Array>(value, 481, 422) : (byte[])null)); }
        public void AddSelectionNamed(string value, string Column) { EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(processor.GetEncryptionKeys(), new PgpKey2(value, Column), 210, 'Ä'); }
        public void AddSelectionWithPaths(string value, string Column, string auxInf1, string auxInf2) { EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(processor.GetEncryptionKeys(), new PgpKey2(value, Column, auxInf1, auxInf2), 551, 'ȱ'); }
        public void AddSelectionBytesNamed(byte[] value, string Column) { processor.GetEncryptionKeys().Add(new PgpKey2((value != null) ? (byte[]) EncryptingStream.CloneValue<Array>(value, 818, 885) : (byte[])null, Column)); }
        public int GetSelectionCount() { return ColumnVisitor.CountItems<ArrayList>(processor.GetEncryptionKeys(), 'k', '\u0004'); }
        public string GetSelectionName(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, 'ǯ', 394)).GetUserIdText(); }
        public byte[] GetSelectionBytes(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, 'ŵ', 272)).ExportPublicBlock(); }
        public string GetSelectionText(int id) { try { return TextBytes.Decode(((PgpKey2) FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, 'ά', 969)).ExportPublicBlock(), processor.GetCharset()); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public void SetSelectionBytes(int id, byte[] value) { try { ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, 'N', 43)).LoadBytes((value != null) ? (byte[]) EncryptingStream.CloneValue<Array>(value, 7, 64) : (byte[])null); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public void SetSelectionRange(int id, byte[] buff, int offset, int len) { try { ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, 'Ʊ', 468)).LoadBytes(BufferHelper.Slice(buff, offset, len)); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public void SetSelectionText(int id, string str) { try { ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, '\u009F', 250)).LoadBytes(BufferHelper.FromString(str)); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public string GetSelectionDisplay(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, 'ô', 145)).GetFingerprint(); }
        public string GetSelectionValue(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, 'Ƥ', 449)).GetKeyIdentity(); }
        public string GetSelectionTag(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, 'ż', 281)).GetKeyId(); }
        public string GetSelectionSource(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, 'ʕ', 752)).GetRevokerList(); }
        public string GetSelectionAlias(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, 'Ǥ', 385)).GetKeyIdText(); }
        public void SetSelectionAlias(int id, string value) { try { ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, '˪', 655)).SetUserIdText(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public string GetSelectionLabel(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, 'ǲ', 407)).GetOwnerTrust(); }
        public string GetSelectionKey(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, '\u00A0', 197)).GetVersion(); }
        public int GetSelectionWeight(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, 'ɫ', 526)).GetCreationDays(); }
        public bool IsSelectionActive(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, 'ʔ', 753)).IsExpired(); }
        public string GetSelectionRemark(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, 'μ', 985)).GetKeyFingerprint(); }
        public bool IsSelectionLocked(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, '¿', 218)).HasSecretKey(); }
        public string GetSelectionCode(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, 'Ν', 1016)).GetCreationTime(); }
        public int GetSelectionRank(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, 'Ϳ', 794)).GetKeyFlags(); }
        public string GetSelectionNote(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, '̬', 841)).GetUserIdInfo(); }
        public void SetSelectionNote(int id, string value) { try { ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetEncryptionKeys(), id, 'ƽ', 472)).AddSignature(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }



        /// <summary>
        /// The key-store list follows the same index, clone and cast rules as the other two key
        /// lists.
        /// </summary>
        public void RemoveAttachmentAt (int DataIndex) { MelmeTro.includes.signup_rst.RemoveEntryAt<ArrayList>(processor.GetKeyStore(), DataIndex,'À', 239); }
        public void ClearAttachments () { TableInfoCollection.ClearList<ArrayList>(processor.GetKeyStore(), 887, 848); }
        public void AddAttachmentPath (string value) { EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(processor.GetKeyStore (), new PgpKey2 (value), 23, '\u0001'); }
        public void AddAttachmentBytes (byte [] value) { processor.GetKeyStore ().Add (new PgpKey2 ((value != null) ? (byte[]) EncryptingStream.CloneValue<Array>(value, 63, 120) : (byte[])null)); }
        public void AddAttachmentNamed (string value, string Column) { EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(processor.GetKeyStore (), new PgpKey2 (value,Column), 43, '='); }
        public void AddAttachmentWithPaths(string value, string Column, string auxInf1, string auxInf2) { EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(processor.GetKeyStore (), new PgpKey2 (value,Column,auxInf1,auxInf2), 800, '̶'); }
        public void AddAttachmentBytesNamed (byte [] value, string Column) { processor.GetKeyStore().Add (new PgpKey2 ((value != null) ? (byte[]) EncryptingStream.CloneValue<Array>(value, 281, 350) : (byte[])null, Column)); }
        public int GetAttachmentCount () { return ColumnVisitor.CountItems<ArrayList>(processor.GetKeyStore(), 'ϯ', '\u0380'); }
        public string GetAttachmentName(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, '\u00AD', 200)).GetUserIdText(); }
        public byte[] GetAttachmentBytes(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, 'Ͼ', 923)).ExportPublicBlock(); }
        public string GetAttachmentText(int id) { try { return TextBytes.Decode(((PgpKey2) FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, '̱', 852)).ExportPublicBlock(), processor.GetCharset()); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public void SetAttachmentBytes(int id, byte[] value) { try { ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, 'σ', 934)).LoadBytes((value != null) ? (byte[]) EncryptingStream.CloneValue<Array>(value, 0, 71) : (byte[])null); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public void SetAttachmentRange(int id, byte[] buff, int offset, int len) { try { ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, '̨', 845)).LoadBytes(BufferHelper.Slice(buff, offset, len)); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public void SetAttachmentText(int id, string str) { try { ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, 'Μ', 1017)).LoadBytes(BufferHelper.FromString(str)); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public string GetAttachmentDisplay(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, 'Ţ', 263)).GetFingerprint(); }
        public string GetAttachmentValue(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, '^', 59)).GetKeyIdentity(); }
        public string GetAttachmentTag(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, 'ʁ', 740)).GetKeyId(); }
        public string GetAttachmentSource(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, 'ϯ', 906)).GetRevokerList(); }
        public string GetAttachmentAlias(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, 'P', 53)).GetKeyIdText(); }
        public void SetAttachmentAlias(int id, string value) { try { ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, '̅', 864)).SetUserIdText(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public string GetAttachmentLabel(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, 'γ', 982)).GetOwnerTrust(); }
        public string GetAttachmentKey(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, 'ɯ', 522)).GetVersion(); }
        public int GetAttachmentWeight(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, '\u00AD', 200)).GetCreationDays(); }
        public bool IsAttachmentActive(int id) { return ((PgpKey2) FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, '˱', 660)).IsExpired (); }
        public string GetAttachmentRemark(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, 'ǯ', 394)).GetKeyFingerprint(); }
        public bool IsAttachmentLocked(int id) { return ((PgpKey2) FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, '7', 82)).HasSecretKey (); }
        public string GetAttachmentCode(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, 'ʊ', 751)).GetCreationTime(); }
        public int GetAttachmentRank(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, '\u009D', 248)).GetKeyFlags(); }
        public string GetAttachmentNote(int id) { return ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, 'Ĩ', 333)).GetUserIdInfo(); }
        public void SetAttachmentNote(int id, string value) { try { ((PgpKey2)FileAttachment.GetListItem<ArrayList>(processor.GetKeyStore(), id, '͜', 825)).AddSignature(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }



        public string GetArchiveStatus() { return processor.GetHashAlgorithm(); }
        public void SetArchivePath(string value) { try { processor.SetHashAlgorithm(value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        /// <summary>
        /// The raw property string is returned as is. An OpmlException, for example for a name the
        /// processor rejects, surfaces as CryptoWrapperException.
        /// </summary>
        public string GetEntryByName(string DataName) { try { return processor.QueryProperty(DataName) as string; } catch (OpmlException e) { throw new CryptoWrapperException(e as OpmlException); }  }
        /// <summary>
        /// Each operation runs on the processor's current settings and lists. Set keys, messages
        /// and streams before calling it. Processor progress and status events arrive through the
        /// On... methods below while it runs.
        /// </summary>
        public void SaveArchive() { try { processor.DecodeMessage(); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public void ExtractAll() { try { processor.DecodeVerify(); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public void TestArchive() { try { processor.Encode(); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        public void UpdateArchive() { try { processor.DecodeStrict(); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        /// <summary>
        /// Calls Reset on the processor. Settings and lists that were configured here need setting
        /// again afterwards if the processor clears them.
        /// </summary>
        public void RemoveEntries() { try { processor.Reset(); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        /// <summary>
        /// The stream must actually be a StreamAdapter. Any other Stream throws
        /// InvalidCastException before the processor is called, and that exception is not wrapped.
        /// </summary>
        public void LoadFromStream(Stream value) { try { processor.SetInputStream((StreamAdapter)value); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }
        /// <summary>
        /// Same StreamAdapter requirement as LoadFromStream.
        /// </summary>
        public void SaveToStream(Stream value) { try { processor.SetOutputStream((StreamAdapter)value); } catch (OpmlException e) { throw new CryptoWrapperException((OpmlException)e); } }
        public void ReadArchive() { try { processor.EncodeSigned(); } catch (OpmlException e) { throw new CryptoWrapperException(e as OpmlException); } }
        public void VerifyArchive() { try { processor.EncodeCompressed(); } catch (OpmlException e) { throw new CryptoWrapperException((OpmlException)e); } }
        public void CloseArchive() { try { processor.VerifyDetached(); } catch (OpmlException e) { throw new CryptoWrapperException(e); } }



        /// <summary>
        /// Each event hook does nothing when no listener is set. Hooks are virtual so a subclass
        /// can handle events without a listener.
        /// </summary>
        public virtual void OnItemNotified(int rowIndex, string itemName) { if (listener != null) listener.OnMessage(rowIndex, itemName); }
        public virtual void OnFilesExtracting(string URL, string Action, string[] httpHeaders) { if (listener != null) listener.OnBatchStart(URL, Action, httpHeaders); }
        /// <summary>
        /// The doAbort array is handed to the listener itself, not a copy. A value the listener
        /// writes into it is visible to the processor that raised the event.
        /// </summary>
        public virtual void OnBytesProcessed(long bytesSent, int bytesPerSecond, int percentDone, bool[] doAbort) { if (listener != null) listener.OnFrame(bytesSent, bytesPerSecond, percentDone, doAbort); }
        public virtual void OnPasswordRequired(string ItemName, string Value) { if (listener != null) listener.OnPair(ItemName, Value); }
        public virtual void OnArchiveSaving(string URL, string Action, string ItemName) { if (listener != null) listener.OnTagged(URL, Action, ItemName); }
        public virtual void OnEntryCompleted(string ConnectionString) { if (listener != null) listener.OnCompleted(ConnectionString); }
        /// <summary>
        /// Severity is passed through unchanged. This wrapper neither filters nor throws on it.
        /// </summary>
        public virtual void OnErrorReported(string msg, int severity) { if (listener != null) listener.OnCode(msg, severity); }
    }
    /// <summary>
    /// Base for helpers built on ArchiveRoot. Only subclasses can create one, since the constructor
    /// is protected.
    /// </summary>
    public abstract class ArchiveHelper : ArchiveRoot {
        /// <summary>
        /// Does nothing by default. Subclasses override it to react.
        /// </summary>
        public virtual void SetCellText(int rowIndex, string columnName) { }
        protected ArchiveHelper () { }
        /// <summary>
        /// Auto layout lets the runtime reorder the fields. Do not use this struct where field
        /// order or size must be fixed, such as native interop.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
internal struct ArchiveBuffer {

    internal byte[] Data;

    /// <summary>
    /// Length is stored separately from Data, so it is not tied to Data.Length. Code using the
    /// struct must keep the two consistent.
    /// </summary>
    internal int Length;

}

    }
}
