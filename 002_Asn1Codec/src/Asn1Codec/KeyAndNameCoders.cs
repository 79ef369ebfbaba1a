/*
 * Encodes and decodes nested BER structures by composing small coder objects. Each composite coder
 * writes its children into a fresh BerCodec, stamps that buffer with its own tag and appends the
 * built content to the caller's codec as one part. Reading runs the other way: ReadContent hands
 * each child the same byte array and the running offset, and returns at once with the current
 * offset when a child is not complete, leaving later children unread. Collection coders derive
 * from Asn1SetCodec and supply their element objects through CreateItem. SubjectPublicKeyCoder
 * chooses its payload type from the identifier it has just read, and PrivateKeyInfoCoder chooses
 * its optional field from the version number.
 */
namespace Asn1Codec {
    
    /// <summary>
    /// Collection of PrivateKeyInfoCoder elements written under tag 49 (0x31), the universal
    /// constructed SET tag in BER.
    /// </summary>
    internal sealed class PrivateKeyInfoSequenceCoder : Asn1SetCodec {
        
        public override void WriteTo(BerCodec c) {
            object obj0 = new BerCodec();
            int num0 = 0;
            // Every item is type-checked before it is written; a foreign item throws with code
            // 222, and because c is only written after the loop, nothing reaches the caller's
            // codec in that case.
            while (num0 < Items.GetCount()) {
                if (Items.PeekItem(num0) is PrivateKeyInfoCoder == false) {
                    throw new OpmlException(222, "Type validation error in RDNSequence.");
                }
                ((PrivateKeyInfoCoder)Items.PeekItem(num0)).WriteTo((BerCodec)obj0);
                num0 = num0 + 1;
            }
            ((BerCodec)obj0).SetIdentifier(this.expectedTag);
            c.WriteContentPart(((BerCodec)obj0).BuildContentPart());
        }
        
        /// <summary>
        /// Supplies a new PrivateKeyInfoCoder as the element object for this collection.
        /// </summary>
        protected internal override BerReader CreateItem() {
            object obj0 = new PrivateKeyInfoCoder();
            return (BerReader)obj0;
        }
        
        public PrivateKeyInfoSequenceCoder() {
            this.expectedTag = 49;
        }
    }
    
    internal sealed class TimerConfigurer : AsnSequenceBase {
        
        public TimerConfigurer() {
        }
    }
    
    /// <summary>
    /// SEQUENCE (tag 48) of three parts that are always written and read in the same order:
    /// TimerOptions, ValueOptions, then Extension.
    /// </summary>
    internal sealed class CertExtensionsCoder : BerReader {
        
        internal StreamingOctetString Extension;
        
        internal TimerConfigurer TimerOptions = new TimerConfigurer();
        
        internal ValueHelper ValueOptions = new ValueHelper();
        
        /// <summary>
        /// Without a sink, Extension uses tag 128 (0x80, context-specific primitive [0]).
        /// </summary>
        public CertExtensionsCoder() {
            this.expectedTag = 48;
            this.Extension = new StreamingOctetString();
            this.Extension.SetTagNumber(128);
        }
        
        /// <summary>
        /// With a sink, Extension is built on it and uses tag 160 (0xA0, context-specific
        /// constructed [0]), so the two constructors produce different encodings of the same field.
        /// </summary>
        public CertExtensionsCoder(IRawSink c) {
            this.expectedTag = 48;
            this.Extension = new StreamingOctetString(c);
            this.Extension.SetTagNumber(160);
        }
        
        public override void WriteTo(BerCodec c) {
            object obj0 = new BerCodec();
            this.TimerOptions.WriteTo((BerCodec)obj0);
            this.ValueOptions.WriteTo((BerCodec)obj0);
            this.Extension.WriteTo((BerCodec)obj0);
            ((BerCodec)obj0).SetIdentifier(this.expectedTag);
            c.WriteContentPart(((BerCodec)obj0).BuildContentPart());
        }
        
        /// <summary>
        /// Each child starts at the offset the previous one returned. If TimerOptions stops at
        /// offset 12 without completing, 12 is returned and ValueOptions and Extension are not
        /// touched.
        /// </summary>
        protected internal override int ReadContent(byte[] c, int d) {
            int num0 = this.TimerOptions.ReadFrom(c, d);
            if (this.TimerOptions.complete == false) {
                return num0;
            } else {
                num0 = this.ValueOptions.ReadFrom(c, num0);
                if (this.ValueOptions.complete == false) {
                    return num0;
                } else {
                    num0 = this.Extension.ReadFrom(c, num0);
                    if (this.Extension.complete == false) {
                        return num0;
                    } else {
                        // End-of-contents is checked only after all three children completed.
                        num0 = this.ReadEndOfContents(c, num0);
                        return num0;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// SEQUENCE of an integer and a trailing primitive, where the integer holds a code for the key
    /// size rather than the size itself.
    /// </summary>
    internal sealed class Rc2ParameterCoder : BerReader {
        
        public const int ErrorCode = 223;
        
        internal AsnIntegerEncoder Parameters = new AsnIntegerEncoder();
        
        internal AsnPrimitive Tail = new AsnPrimitive();
        
        public Rc2ParameterCoder() {
            this.expectedTag = 48;
        }
        
        /// <summary>
        /// Maps a key size in bits to its stored code: 40 gives 160, 64 gives 120, 128 gives 58.
        /// Any other size throws with code 223 and leaves Parameters unchanged.
        /// </summary>
        public void SetKeySize(int c) {
            int num0 = c;
            switch (num0) {
                case 40: {
                    this.Parameters.Value = 160;
                    break;
                }
                case 64: {
                    this.Parameters.Value = 120;
                    break;
                }
                case 128: {
                    this.Parameters.Value = 58;
                    break;
                }
                default: {
                    throw new OpmlException(223, "Unsupported key size for RC2.");
                }
            }
        }
        
        /// <summary>
        /// Inverse of SetKeySize: a stored 120 returns 64. A value decoded from input that is not
        /// one of the three codes throws with code 223.
        /// </summary>
        public int GetKeySize() {
            switch (this.Parameters.Value) {
                case 160: {
                    return 40;
                }
                case 120: {
                    return 64;
                }
                case 58: {
                    return 128;
                }
            }
            throw new OpmlException(223, "Unsupported key size for RC2.");
        }
        
        public override void WriteTo(BerCodec c) {
            object obj0 = new BerCodec();
            this.Parameters.WriteTo((BerCodec)obj0);
            this.Tail.WriteTo((BerCodec)obj0);
            ((BerCodec)obj0).SetIdentifier(this.expectedTag);
            c.WriteContentPart(((BerCodec)obj0).BuildContentPart());
        }
        
        protected internal override int ReadContent(byte[] c, int d) {
            int num0 = this.Parameters.ReadFrom(c, d);
            if (this.Parameters.complete == false) {
                return num0;
            } else {
                num0 = this.Tail.ReadFrom(c, num0);
                if (this.Tail.complete == false) {
                    return num0;
                } else {
                    num0 = this.ReadEndOfContents(c, num0);
                    return num0;
                }
            }
        }
    }
    
    /// <summary>
    /// SEQUENCE of three optional fields wrapped in explicit context tags [0], [1] and [2] (bytes
    /// 160, 161 and 162). The constructor gives Algorithm the SHA-1 identifier as its default.
    /// </summary>
    internal sealed class HashAlgorithmCoder : AsnSequenceBase {
        
        internal SubjectPublicKeyCoder Algorithm = new SubjectPublicKeyCoder();
        
        internal MaskGenAlgorithm Curve = new MaskGenAlgorithm();
        
        internal SubjectPublicKeyCoder Digest = new SubjectPublicKeyCoder();
        
        public HashAlgorithmCoder() {
            this.expectedTag = 48;
            this.Algorithm.Oid.Value = "1.3.14.3.2.26";
        }
        
        protected internal override void OnContentRead() {
        }
        
        /// <summary>
        /// Each field is present only if the byte at the current offset is its tag, and the fields
        /// must come in order. Input starting with 161 skips [0], so Algorithm keeps its default.
        /// This method marks itself complete after the three checks and does not call
        /// ReadEndOfContents.
        /// </summary>
        protected internal override int ReadContent(byte[] c, int d) {
            if (this.ReadByte(c, d) == 160) {
                // A plain BerReader set to tag 160 consumes the whole explicit wrapper and
                // advances d; its inner content is then decoded in one step by ReadComplete.
                BerReader obj0 = new BerReader();
                obj0.SetTagNumber(160);
                d = obj0.ReadFrom(c, d);
                // A fresh coder replaces the default, so state from the constructor default does
                // not mix with the decoded field.
                this.Algorithm = new SubjectPublicKeyCoder();
                this.Algorithm.ReadComplete(obj0.content);
            }
            if (this.ReadByte(c, d) == 161) {
                BerReader obj1 = new BerReader();
                obj1.SetTagNumber(161);
                d = obj1.ReadFrom(c, d);
                this.Curve = new MaskGenAlgorithm();
                this.Curve.ReadComplete(obj1.content);
            }
            if (this.ReadByte(c, d) == 162) {
                BerReader obj2 = new BerReader();
                obj2.SetTagNumber(162);
                d = obj2.ReadFrom(c, d);
                this.Digest = new SubjectPublicKeyCoder();
                this.Digest.ReadComplete(obj2.content);
            }
            this.complete = true;
            return d;
        }
        
        /// <summary>
        /// Fields equal to the default SHA-1 identifier are left out when writing, matching DER's
        /// rule of omitting default values. The third field is written only when it names an
        /// algorithm.
        /// </summary>
        public override void WriteTo(BerCodec c) {
            object obj0 = new BerCodec();
            // Algorithm is wrapped in [0] only when the comparison with the default identifier
            // returns false.
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.Algorithm.Oid.Value, "1.3.14.3.2.26", 786, 879) == false) {
                BerCodec obj1 = new BerCodec();
                this.Algorithm.WriteTo(obj1);
                obj1.SetIdentifier(160);
                ((BerCodec)obj0).WriteContentPart(obj1.BuildContentPart());
            }
            // The check for the [1] field looks at the identifier inside Curve.Digest, not at
            // Curve itself.
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.Curve.Digest.Oid.Value, "1.3.14.3.2.26", 868, 793) == false) {
                BerCodec obj2 = new BerCodec();
                this.Curve.WriteTo(obj2);
                obj2.SetIdentifier(161);
                ((BerCodec)obj0).WriteContentPart(obj2.BuildContentPart());
            }
            // A null or empty identifier on Digest skips the [2] field.
            if (!string.IsNullOrEmpty(this.Digest.Oid.Value)) {
                BerCodec obj3 = new BerCodec();
                this.Digest.WriteTo(obj3);
                obj3.SetIdentifier(162);
                ((BerCodec)obj0).WriteContentPart(obj3.BuildContentPart());
            }
            ((BerCodec)obj0).SetIdentifier(this.expectedTag);
            c.WriteContentPart(((BerCodec)obj0).BuildContentPart());
        }
    }
    
    /// <summary>
    /// SEQUENCE of an object identifier followed by an optional payload. The payload starts as a
    /// generic BerReader that may be empty and does not require an end. During decoding it is
    /// replaced by a type chosen from the identifier.
    /// </summary>
    internal class SubjectPublicKeyCoder : BerReader {
        
        internal AsnSequenceBase Oid;
        
        public BerReader Payload;
        
        public SubjectPublicKeyCoder() {
            this.Oid = new AsnSequenceBase();
            this.Payload = new BerReader();
            // A false value means RecordLength has not yet run for the element being decoded.
            this.hasExplicitLength = false;
            this.expectedTag = 48;
            this.Payload.SetRequireEnd(false);
            this.Payload.SetEmptyAllowed(true);
        }
        
        public override void WriteTo(BerCodec c) {
            object obj0 = new BerCodec();
            this.Oid.WriteTo((BerCodec)obj0);
            // The payload is written only while its empty-allowed flag is set. RecordLength clears
            // that flag when decoding finds nothing after the identifier, so an element read
            // without a payload is written back without one.
            if (this.Payload.IsEmptyAllowed()) {
                this.Payload.WriteTo((BerCodec)obj0);
            }
            ((BerCodec)obj0).SetIdentifier(this.expectedTag);
            c.WriteContentPart(((BerCodec)obj0).BuildContentPart());
        }
        
        protected internal override int ReadContent(byte[] c, int d) {
            int num0 = this.Oid.ReadFrom(c, d);
            // Also stops when the encoding is indefinite-length and fewer than two bytes remain
            // after the identifier. With c.Length 10 and num0 9, 9 + 1 >= 10 holds, so the method
            // returns 9.
            if (this.Oid.complete == false || (this.indefinite && num0 + 1 >= c.Length)) {
                return num0;
            }
            // RecordLength runs once per element and receives the identifier's full size, header
            // plus content length.
            if (this.hasExplicitLength == false) {
                this.RecordLength(this.Oid.headerLength + this.Oid.length, c, num0);
            }
            // Four identifiers pick a specific payload type. Any other identifier keeps the
            // current Payload object, which is the generic BerReader from the constructor.
            if (this.Payload.IsEmptyAllowed()) {
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.Oid.Value, "1.2.840.113549.1.1.10", 29, 96)) {
                    this.Payload = new OaepParameters();
                } else if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.Oid.Value, "1.2.840.10045.2.1", 25, 100)) {
                    this.Payload = new AsnSequenceBase();
                } else if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.Oid.Value, "1.2.840.113549.1.1.7", 186, 199)) {
                    this.Payload = new HashAlgorithmCoder();
                } else if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.Oid.Value, "1.2.840.113549.1.1.9", 743, 666)) {
                    this.Payload = new AsnPrimitive();
                }
                num0 = this.Payload.ReadFrom(c, num0);
                if (this.Payload.complete == false) {
                    return num0;
                }
                this.Payload.CaptureTag();
            }
            num0 = this.ReadEndOfContents(c, num0);
            return num0;
        }
        
        /// <summary>
        /// Decides whether a payload follows the identifier. In indefinite form, two zero bytes at
        /// f (an end-of-contents marker) mean there is none. In definite form, there is none when
        /// the identifier's size c reaches this element's length: with length 11 and an identifier
        /// of 2 header bytes plus 9 content bytes, c is 11, so the payload flag is cleared.
        /// </summary>
        protected internal void RecordLength(int c, byte[] d, int f) {
            if (this.indefinite) {
                if (this.ReadByte(d, f) == 0 && this.ReadByte(d, f + 1) == 0) {
                    this.Payload.SetEmptyAllowed(false);
                }
            } else {
                if (c >= this.length) {
                    this.Payload.SetEmptyAllowed(false);
                }
            }
            this.hasExplicitLength = true;
        }
        
        internal sealed class DecodeContext {
            
            internal int Start;
            
            internal int Limit;
            
            internal ByteBuffer3 Reader;
            
            internal ByteBuffer4 Writer;
            
            internal int Depth;
            
            internal DecodeContext() {
            }
        }
    }
    
    internal sealed partial class RdnSetCoder : BerReader {
        
        /// <summary>
        /// All encoding and decoding is delegated to this RdnSequenceCoder; RdnSetCoder adds no tag
        /// or wrapper of its own.
        /// </summary>
        internal RdnSequenceCoder ItemEncoder = new RdnSequenceCoder();
        
        public override void WriteTo(BerCodec c) {
            this.ItemEncoder.WriteTo(c);
        }
        
        /// <summary>
        /// Replaces the base read entirely. Once complete, further calls return d without consuming
        /// bytes; otherwise completeness is copied from the inner coder.
        /// </summary>
        public override int ReadFrom(byte[] c, int d) {
            int num0;
            if (this.complete) {
                num0 = d;
                return num0;
            } else {
                d = this.ItemEncoder.ReadFrom(c, d);
                this.complete = this.ItemEncoder.complete;
                num0 = d;
                return num0;
            }
        }
        
        public RdnSetCoder() {
        }
    }
    
    internal sealed class DbReaderHelper : CoderBase {
        
        public DbReaderHelper() {
        }
    }
    
    internal sealed partial class AlgorithmParser : BerReader {
        
        /// <summary>
        /// AlgorithmParser is a SEQUENCE of Header then Body, read in that order with the same
        /// early return when a child is incomplete.
        /// </summary>
        internal RdnSetCoder Header = new RdnSetCoder();
        
        internal DbReaderHelper Body = new DbReaderHelper();
        
        public AlgorithmParser() {
            this.expectedTag = 48;
        }
        
        public override void WriteTo(BerCodec c) {
            object obj0 = new BerCodec();
            this.Header.WriteTo((BerCodec)obj0);
            this.Body.WriteTo((BerCodec)obj0);
            ((BerCodec)obj0).SetIdentifier(this.expectedTag);
            c.WriteContentPart(((BerCodec)obj0).BuildContentPart());
        }
        
        protected internal override int ReadContent(byte[] c, int d) {
            int num0 = this.Header.ReadFrom(c, d);
            if (this.Header.complete == false) {
                return num0;
            } else {
                num0 = this.Body.ReadFrom(c, num0);
                if (this.Body.complete == false) {
                    return num0;
                } else {
                    num0 = this.ReadEndOfContents(c, num0);
                    return num0;
                }
            }
        }
        
    }
    
    /// <summary>
    /// SEQUENCE whose layout depends on Version. Version 0 adds KeyAlgorithm, version 2 adds
    /// ContextTag, and other versions add neither. Attributes and Extensions always follow.
    /// </summary>
    internal sealed class PrivateKeyInfoCoder : BerReader {
        
        internal VersionCoder Version = new VersionCoder();
        
        internal AlgorithmParser KeyAlgorithm = new AlgorithmParser();
        
        internal ContextTagCoder ContextTag = new ContextTagCoder();
        
        internal CommonHelper Attributes = new CommonHelper();
        
        internal KeyPairCoder Extensions = new KeyPairCoder();
        
        public PrivateKeyInfoCoder() {
            this.expectedTag = 48;
        }
        
        /// <summary>
        /// WriteTo uses the version number to select the optional field, as ReadContent does.
        /// </summary>
        public override void WriteTo(BerCodec c) {
            object obj0 = new BerCodec();
            this.Version.WriteTo((BerCodec)obj0);
            if (this.Version.Value == 0) {
                this.KeyAlgorithm.WriteTo((BerCodec)obj0);
            }
            if (this.Version.Value == 2) {
                this.ContextTag.WriteTo((BerCodec)obj0);
            }
            this.Attributes.WriteTo((BerCodec)obj0);
            this.Extensions.WriteTo((BerCodec)obj0);
            ((BerCodec)obj0).SetIdentifier(this.expectedTag);
            c.WriteContentPart(((BerCodec)obj0).BuildContentPart());
        }
        
        protected internal override int ReadContent(byte[] c, int d) {
            int num0 = this.Version.ReadFrom(c, d);
            if (this.Version.complete == false) {
                return num0;
            } else {
                // Version must be complete before its value is tested. For version 1 only Version,
                // Attributes and Extensions are read, and KeyAlgorithm and ContextTag stay at
                // their constructor defaults.
                if (this.Version.Value == 0) {
                    num0 = this.KeyAlgorithm.ReadFrom(c, num0);
                    if (this.KeyAlgorithm.complete == false) {
                        return num0;
                    }
                }
                if (this.Version.Value == 2) {
                    num0 = this.ContextTag.ReadFrom(c, num0);
                    if (this.ContextTag.complete == false) {
                        return num0;
                    }
                }
                num0 = this.Attributes.ReadFrom(c, num0);
                if (this.Attributes.complete == false) {
                    return num0;
                }
                num0 = this.Extensions.ReadFrom(c, num0);
                if (this.Extensions.complete == false) {
                    return num0;
                } else {
                    num0 = this.ReadEndOfContents(c, num0);
                    return num0;
                }
            }
        }
    }
    
    internal sealed partial class KeyPairCoder : AsnPrimitive {
        
        public KeyPairCoder() {
        }
    }

    internal sealed partial class RdnSequenceCoder : Asn1SetCodec {
        
        /// <summary>
        /// Tag 48 makes this collection a SEQUENCE OF, unlike the SET tag 49 used by
        /// PrivateKeyInfoSequenceCoder.
        /// </summary>
        public RdnSequenceCoder() {
            this.expectedTag = 48;
        }
        
        public override void WriteTo(BerCodec c) {
            object obj0 = new BerCodec();
            int num0 = 0;
            while (num0 < Items.GetCount()) {
                // Each element must be an RdnSequence; any other item throws with code 222 before
                // anything is appended to c.
                if (Items.PeekItem(num0) is RdnSequence == false) {
                    throw new OpmlException(222, "Type validation error in RDNSequence.");
                }
                ((RdnSequence)Items.PeekItem(num0)).WriteTo((BerCodec)obj0);
                num0 = num0 + 1;
            }
            ((BerCodec)obj0).SetIdentifier(this.expectedTag);
            c.WriteContentPart(((BerCodec)obj0).BuildContentPart());
        }
        
        /// <summary>
        /// Supplies a new RdnSequence as the element object for this collection.
        /// </summary>
        protected internal override BerReader CreateItem() {
            object obj0 = new RdnSequence();
            return (BerReader)obj0;
        }
    }
    
    internal sealed class VersionCoder : AsnIntegerEncoder {
        
        public VersionCoder() {
        }
    }
    
    internal sealed class ContextTagCoder : AsnPrimitive {
        
        public ContextTagCoder() {
            // Tag 160 is the context-specific constructed [0] tag, which PrivateKeyInfoCoder reads
            // and writes only for version 2.
            this.expectedTag = 160;
        }
    }
    
    internal sealed partial class ValueHelper : SubjectPublicKeyCoder {
        
        public ValueHelper() {
        }
    }
    
    internal sealed partial class CommonHelper : SubjectPublicKeyCoder {
        
        public CommonHelper() {
        }
        
        /// <summary>
        /// LayoutKind.Auto lets the runtime choose field order and packing, so this struct has no
        /// fixed memory layout for unmanaged code.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct ExtensionHeader {
            
            internal IntStack Owner;
            
            internal StringStack Kind;
            
            internal int Length;
            
            internal string Name;
            
            internal string Alias;
            
            internal int Port;
            
            internal bool IsActive;
            
            internal bool IsValid;
            
            internal bool IsLocal;
            
            internal bool IsRemote;
            
            internal bool IsSecure;
            
            internal bool IsCached;
            
            internal bool IsDirty;
            
            internal bool IsLocked;
        }
    }
}
