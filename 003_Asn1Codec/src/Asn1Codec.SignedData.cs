#pragma warning disable 1591

using System;
using System.Runtime.InteropServices;


namespace Asn1Codec {

/// <summary>
/// ContentInfo is a SEQUENCE (tag 48, the BER universal constructed SEQUENCE) of three members,
/// always written and read in the fixed order type OID, value, explicit part. No member is optional
/// here.
/// </summary>
internal sealed class ContentInfo : Asn1Reader {
    internal SignedDataElement ContentTypeOid = new SignedDataElement();
    internal FileStreamCodec ContentValue = new FileStreamCodec();
    internal Asn1IPAddressReader ContentExplicit = new Asn1IPAddressReader();

    public ContentInfo() {
        // 48 is 0x30, the constructed SEQUENCE tag; the decoder base checks incoming data against
        // it.
        ExpectedTag = 48;
    }

    /// <summary>
    /// The members are encoded into a scratch BerCodec first, so the total content length is known.
    /// The scratch codec is then tagged and written to output as one complete TLV.
    /// </summary>
    public override void Encode( BerCodec output ) {
        Object content = (Object)( new BerCodec() );
        this.ContentTypeOid.Encode( content as BerCodec );
        this.ContentValue.Encode( content as BerCodec );
        this.ContentExplicit.Encode( content as BerCodec );
        ( content as BerCodec ).SetTag( this.ExpectedTag );
        output.WriteEncoded( ( content as BerCodec ).EncodeValue() );
    }

    /// <summary>
    /// Each member advances the shared offset. As soon as one member reports it is not complete,
    /// the offset reached so far is returned, and the later members are left untouched.
    /// </summary>
    protected internal override int DecodeContent(byte[] data, int offset) {
        offset = this.ContentTypeOid.Decode( data, offset );
        if ( !this.ContentTypeOid.IsComplete ) {
            return offset;
        }
        offset = this.ContentValue.Decode( data, offset );
        if ( !this.ContentValue.IsComplete ) {
            return offset;
        }
        offset = this.ContentExplicit.Decode( data, offset );
        if ( !this.ContentExplicit.IsComplete ) {
            return offset;
        }
        // SkipEndOfContents runs only after all three members are complete; it steps past whatever
        // closes this constructed element.
        offset = this.SkipEndOfContents( data, offset );
        return offset;
    }
}

/// <summary>
/// CertificateChoice is a CHOICE between two alternatives, picked from the first tag byte on
/// decode. Once picked, its position, length and completion are copied from whichever alternative
/// was chosen.
/// </summary>
internal sealed class CertificateChoice : Asn1DateTimeReader {
    /// <summary>
    /// The error code for encoding with no alternative set; an unrecognised tag on decode raises
    /// code 222 instead.
    /// </summary>
    public const int ChoiceErrorCode = 226;

    internal EncryptedContentCodec Certificate;
    internal ContentInfo ExtendedCertificate;
    /// <summary>
    /// Holds whether the alternative has been picked yet; the constructor starts it at false.
    /// </summary>
    private ProxySettings.ProxyHolder choiceState;

    public CertificateChoice() {
        this.choiceState = new ProxySettings.ProxyHolder();
        this.Certificate = null;
        this.ExtendedCertificate = null;
        bool resolved = false;
        this.choiceState.Value = resolved;
    }

    /// <summary>
    /// Certificate takes precedence: if both fields are set, only Certificate is written and
    /// ExtendedCertificate is ignored.
    /// </summary>
    public override void Encode( BerCodec output ) {
        // A choice with neither alternative has nothing to emit, so encoding refuses rather than
        // writing an empty element.
        if ( this.Certificate == null && this.ExtendedCertificate == null ) {
            throw new OpmlException( Asn1Codec.CertificateChoice.ChoiceErrorCode, "None of the choices were specified in ExtendedCertificateOrCertificate." );
         }
         if ( this.Certificate != null ) {
             this.Certificate.Encode( output );
         } else {
             if ( this.ExtendedCertificate != null ) {
                 this.ExtendedCertificate.Encode( output );
             }
        }
    }

    /// <summary>
    /// Decode is overridden, not DecodeContent, because a CHOICE has no tag of its own. The first
    /// byte belongs to the chosen alternative, which reads it as its own tag.
    /// </summary>
    public override int Decode( byte[] data, int offset ) {
        // An already complete choice consumes nothing and hands back the offset unchanged.
        if ( this.IsComplete ) {
            return offset;
        }
        this.Certificate = null;
        this.ExtendedCertificate = null;
        if ( !this.choiceState.Value ) {
            // With no byte left to peek, the choice cannot be made yet. The offset is returned
            // unchanged and choiceState stays false.
            if ( offset >= data.Length ) {
                return offset;
            }
            // 160 (0xA0, context-specific [0] constructed) selects ContentInfo, and 48 (0x30,
            // SEQUENCE) selects EncryptedContentCodec. For example, data starting 0x30 0x82
            // creates a Certificate, which then decodes from that same 0x30.
            if ( this.ReadByte( data, offset ) == 160 ) {
                this.ExtendedCertificate = ( new ContentInfo() );
                bool resolved = true;
                this.choiceState.Value = resolved;
            } else {
                if ( this.ReadByte( data, offset ) == 48 ) {
                    this.Certificate = ( new EncryptedContentCodec() );
                    bool resolved = true;
                    this.choiceState.Value = resolved;
                } else {
                    // Any first byte other than 160 or 48 is rejected with code 222.
                    throw new OpmlException( 222, "Unrecognized ASN type found in ExtendedCertificateOrCertificate." );
                }
            }
        }
        if ( this.ExtendedCertificate != null ) {
            offset = this.ExtendedCertificate.Decode( data, offset );
            // Mirroring the inner element's Offset, Length and IsComplete lets a containing list
            // treat this wrapper as if it were the chosen element itself.
            base.Offset = ExtendedCertificate.Offset;
            this.Length = ExtendedCertificate.Length;
            this.IsComplete = ExtendedCertificate.IsComplete;
        } else {
            if ( this.Certificate != null ) {
                offset = this.Certificate.Decode( data, offset );
                base.Offset = Certificate.Offset;
                this.Length = Certificate.Length;
                this.IsComplete = Certificate.IsComplete;
            }
        }
        return offset;
    }
}

/// <summary>
/// CertificateSet is a list of CertificateChoice entries. It is tagged 49 (0x31, SET) by default,
/// though SignedData retags it as [0].
/// </summary>
internal sealed class CertificateSet : NodeListBase {
    public CertificateSet() {
        this.ExpectedTag = 49;
    }

    /// <summary>
    /// Every item is encoded into one scratch codec in list order, then wrapped with the set's tag.
    /// An empty list produces a tag with zero-length content.
    /// </summary>
    public override void Encode( BerCodec output ) {
        Object content = (Object)( new BerCodec() );
        for ( int i = 0 ; i < this.Items.Count() ; i++ ) {
            // Items that are not Asn1Reader instances fail with code 222 before anything reaches
            // output.
            if (!(( this.Items.Get( i ) ) is Asn1Reader )) {
                throw new OpmlException( 222, "Type validation error in ExtendedCertificatesAndCertificates." );
            }
            ( ( CertificateChoice) this.Items.Get( i ) ).Encode( ( BerCodec ) content );
        }
        ( content as BerCodec ).SetTag( base.ExpectedTag );
        output.WriteEncoded( ( content as BerCodec ).EncodeValue() );
    }

    /// <summary>
    /// The list base calls CreateLink to make a fresh element for each entry it decodes, so every
    /// entry here is read as a CertificateChoice.
    /// </summary>
    protected internal override Asn1Reader CreateLink() {
        Object link = (Object)( new CertificateChoice() );
        return ( Asn1Reader) link;
    }
}

/// <summary>
/// DigestAlgorithmIdentifier adds nothing to PrivateKeyInfo; it is a separate type so that
/// DigestAlgorithmIdentifierSet can check item types against it.
/// </summary>
internal sealed class DigestAlgorithmIdentifier : PrivateKeyInfo {
    public DigestAlgorithmIdentifier() {
    }
}

/// <summary>
/// DigestAlgorithmIdentifierSet is a SET (49) of DigestAlgorithmIdentifier, built the same way as
/// CertificateSet.
/// </summary>
internal sealed class DigestAlgorithmIdentifierSet : NodeListBase {
    public DigestAlgorithmIdentifierSet() {
        this.ExpectedTag = 49;
    }

    public override void Encode( BerCodec output ) {
        Object content = (Object)( new BerCodec() );
        for ( int i = 0 ; i < this.Items.Count() ; i++ ) {
            // Only DigestAlgorithmIdentifier items are accepted. Any other item type throws code
            // 222 partway through encoding, before output is written.
            if (!(( this.Items.Get( i ) ) is DigestAlgorithmIdentifier )) {
                throw new OpmlException( 222, "Type validation error in DigestAlgorithmIdentifiers." );
            }
            ( ( DigestAlgorithmIdentifier) this.Items.Get( i ) ).Encode( content as BerCodec );
        }
        ( content as BerCodec ).SetTag( base.ExpectedTag );
        output.WriteEncoded( ( content as BerCodec ).EncodeValue() );
    }

    protected internal override Asn1Reader CreateLink() {
        Object link = (Object)( new DigestAlgorithmIdentifier() );
        return ( Asn1Reader) link;
    }
}
/// <summary>
/// TextLogger inherits all of Asn1BytesReader unchanged. SignerInfo uses it for the signature
/// bytes.
/// </summary>
internal sealed class TextLogger : Asn1BytesReader {
    public TextLogger() {
    }
}

/// <summary>
/// SignerInfo is a SEQUENCE of seven fields. SignedAttributes ([0], tag 160) and UnsignedAttributes
/// ([1], tag 161) are optional, and their presence is found by peeking one byte at their position
/// during decode.
/// </summary>
internal sealed class SignerInfo : Asn1Reader {
    internal EmptyField Version;
    internal SignedDataEncoder2 SignerIdentifier;
    internal DigestAlgorithmIdentifier DigestAlgorithm;
    internal SetOfWriter SignedAttributes;
    internal PrivateKeyInfo SignatureAlgorithm;
    internal TextLogger Signature;
    /// <summary>
    /// SignatureAlgorithm is declared as PrivateKeyInfo but is given a DigestAlgorithmIdentifier
    /// instance in the constructor.
    /// </summary>
    internal Asn1DeferredReader UnsignedAttributes;

    public SignerInfo() {
        this.Version = new EmptyField();
        this.SignerIdentifier = new SignedDataEncoder2();
        this.DigestAlgorithm = new DigestAlgorithmIdentifier();
        this.SignedAttributes = new SetOfWriter();
        this.SignatureAlgorithm = new DigestAlgorithmIdentifier();
        this.Signature = new TextLogger();
        this.UnsignedAttributes = new Asn1DeferredReader();
        // IsExpectingContent and IsDone act here as "already peeked" flags for the first and
        // second optional field. Both start false so each peek happens once.
        base.IsExpectingContent = false;
        this.IsDone = false;
        base.ExpectedTag = 48;
        // Both optional fields start absent; only a decode peek or a caller calling
        // SetIsValid(true) makes them encode.
        this.SignedAttributes.SetIsValid( false );
        this.UnsignedAttributes.SetIsValid( false );
        this.SignedAttributes.ExpectedTag = 160;
        this.UnsignedAttributes.ExpectedTag = 161;
    }

    public override void Encode( BerCodec output ) {
        Object content = (Object)( new BerCodec() );
        this.Version.Encode( content as BerCodec );
        this.SignerIdentifier.Encode( content as BerCodec );
        this.DigestAlgorithm.Encode( content as BerCodec );
        // Optional fields are written only when marked valid. The tag is forced to its context
        // value just before writing, whatever ExpectedTag was changed to.
        if ( this.SignedAttributes.ReadIsValid() ) {
            this.SignedAttributes.SetTag( 160 );
            this.SignedAttributes.Encode( content as BerCodec );
        }
        this.SignatureAlgorithm.Encode( content as BerCodec );
        this.Signature.Encode( content as BerCodec );
        if ( this.UnsignedAttributes.ReadIsValid() ) {
            this.UnsignedAttributes.SetTag( 161 );
            this.UnsignedAttributes.Encode( content as BerCodec );
        }
        ( content as BerCodec ).SetTag( this.ExpectedTag );
        output.WriteEncoded( ( content as BerCodec ).EncodeValue() );
    }

    /// <summary>
    /// Fields decode in declaration order, returning early while a required field is incomplete.
    /// SignedAttributes has no completeness check, so decoding continues to SignatureAlgorithm
    /// regardless of its state.
    /// </summary>
    protected internal override int DecodeContent(byte[] data, int offset) {
        offset = this.Version.Decode( data, offset );
        if ( !this.Version.IsComplete ) {
            return offset;
        }
        offset = this.SignerIdentifier.Decode( data, offset );
        if ( !this.SignerIdentifier.IsComplete ) {
            return offset;
        }
        offset = this.DigestAlgorithm.Decode( data, offset );
        if ( !this.DigestAlgorithm.IsComplete ) {
            return offset;
        }
        // Without a byte to peek, whether SignedAttributes is present cannot be told, so the
        // method stops here and leaves the flag unset.
        if ( !base.IsExpectingContent ) {
            if ( offset >= data.Length ) {
                return offset;
            }
            this.ReadFirstOptional( data, offset );
        }
        if ( this.SignedAttributes.ReadIsValid() ) {
            offset = this.SignedAttributes.Decode( data, offset );
        }
        offset = this.SignatureAlgorithm.Decode( data, offset );
        if ( !this.SignatureAlgorithm.IsComplete ) {
            return offset;
        }
        offset = this.Signature.Decode( data, offset );
        if ( !this.Signature.IsComplete ) {
            return offset;
        }
        // UnsignedAttributes is considered only if bytes remain after the signature. With none
        // left, it keeps its previous validity (false unless set earlier) and decoding goes
        // straight to the end-of-contents step.
        if ( offset < data.Length ) {
            if ( !this.IsDone ) {
                this.ReadSecondOptional( data, offset );
            }
            if ( this.UnsignedAttributes.ReadIsValid() ) {
                offset = this.UnsignedAttributes.Decode( data, offset );
            }
        }
        offset = this.SkipEndOfContents( data, offset );
        return offset;
    }

    /// <summary>
    /// An exact match on 160 means [0] SignedAttributes is present. Either way the peek is recorded
    /// through IsExpectingContent.
    /// </summary>
    protected internal void ReadFirstOptional( byte[] data, int offset ) {
        if ( this.ReadByte( data, offset ) == 160 ) {
                this.SignedAttributes.SetIsValid( true );
            } else {
                this.SignedAttributes.SetIsValid( false );
            }
            base.IsExpectingContent = true;
    }

    protected internal void ReadSecondOptional( byte[] data, int offset ) {
        // This test is a bit mask, not an equality check: any byte with bits 0x80 and 0x20 set
        // counts as present. For example, 0xA1 & 0xA0 = 0xA0 marks it valid, and 0x30 & 0xA0 =
        // 0x20 does not.
        if ( ( this.ReadByte( data, offset ) & 160 ) == 160 ) {
               this.UnsignedAttributes.SetIsValid( true );
            } else {
               this.UnsignedAttributes.SetIsValid( false );
            }
            this.IsDone = true;
    }
}

/// <summary>
/// SignerInfoSet is a SET (49) of SignerInfo, encoded in list order. Each decoded entry comes from
/// CreateLink as a new SignerInfo.
/// </summary>
internal sealed class SignerInfoSet : NodeListBase {
    public SignerInfoSet() {
        this.ExpectedTag = 49;
    }

    public override void Encode( BerCodec output ) {
        Object content = (Object)( new BerCodec() );
        for ( int i = 0 ; i < this.Items.Count() ; i++ ) {
            // Items of any other type stop encoding with code 222.
            if (!(( this.Items.Get( i ) ) is SignerInfo )) {
                throw new OpmlException( 222, "Type validation error in SignerInfos." );
            }
            ( ( SignerInfo) this.Items.Get( i ) ).Encode( content as BerCodec );
        }
        ( content as BerCodec ).SetTag( base.ExpectedTag );
        output.WriteEncoded( ( content as BerCodec ).EncodeValue() );
    }

    protected internal override Asn1Reader CreateLink() {
        Object link = (Object)( new SignerInfo() );
        return ( ( Asn1Reader) link );
    }
}

/// <summary>
/// SignedData is a SEQUENCE of Version, DigestAlgorithms, EncapsulatedContentInfo, optional
/// Certificates [0] (160), optional Crls [1] (161), then SignerInfos. Each optional field is
/// detected by peeking its first byte once.
/// </summary>
internal sealed class SignedData : Asn1Reader {
    internal EmptyField Version;
    internal DigestAlgorithmIdentifierSet DigestAlgorithms;
    internal ContentTypeDispatcher EncapsulatedContentInfo;
    internal CertificateSet Certificates;
    internal Asn1DeferredReader Crls;
    internal SignerInfoSet SignerInfos;
    /// <summary>
    /// Records that the byte at the Certificates position has been peeked. The Crls peek reuses the
    /// inherited IsTagged flag for the same purpose.
    /// </summary>
    private bool certificatesChecked;

    public SignedData() {
        this.Version = new EmptyField();
        this.DigestAlgorithms = new DigestAlgorithmIdentifierSet();
        this.EncapsulatedContentInfo = new ContentTypeDispatcher();
        this.Certificates = new CertificateSet();
        this.Crls = new Asn1DeferredReader();
        this.SignerInfos = new SignerInfoSet();
        this.certificatesChecked = false;
        this.IsTagged = false;
        base.ExpectedTag = 48;
        // Certificates takes the [0] tag (160) instead of its own SET tag 49. Its validity is left
        // to the decode peek or the caller.
        this.Certificates.ExpectedTag = 160;
        this.Crls.SetIsValid( false );
    }

    /// <summary>
    /// This constructor matches the default one except that EncapsulatedContentInfo is replaced by
    /// a dispatcher built with the given handler. That replacement discards the instance created a
    /// few lines earlier.
    /// </summary>
    public SignedData( IBlockHandler handler ) {
        this.Version = new EmptyField();
        this.DigestAlgorithms = new DigestAlgorithmIdentifierSet();
        this.EncapsulatedContentInfo = new ContentTypeDispatcher();
        this.Certificates = new CertificateSet();
        this.Crls = new Asn1DeferredReader();
        this.SignerInfos = new SignerInfoSet();
        this.certificatesChecked = false;
        this.IsTagged = false;
        this.EncapsulatedContentInfo = new ContentTypeDispatcher( handler );
        base.ExpectedTag = 48;
        this.Certificates.ExpectedTag = 160;
        this.Crls.SetIsValid( false );
    }

    public override void Encode( BerCodec output ) {
        Object content = (Object)( new BerCodec() );
        // Encoding always writes version 1, overwriting any value set on Version beforehand.
        this.Version.IntegerValue = 1;
        this.Version.Encode( content as BerCodec );
        this.DigestAlgorithms.Encode( content as BerCodec );
        this.EncapsulatedContentInfo.Encode( content as BerCodec );
        // Certificates and Crls are written only when valid, each retagged to 160 and 161
        // respectively. This keeps their order between EncapsulatedContentInfo and SignerInfos.
        if ( this.Certificates.ReadIsValid() ) {
            this.Certificates.SetTag( 160 );
            this.Certificates.Encode( content as BerCodec );
        }
        if ( this.Crls.ReadIsValid() ) {
            this.Crls.SetTag( 161 );
            this.Crls.Encode( content as BerCodec );
        }
        this.SignerInfos.Encode( content as BerCodec );
        ( content as BerCodec ).SetTag( base.ExpectedTag );
        output.WriteEncoded( ( content as BerCodec ).EncodeValue() );
    }

    /// <summary>
    /// Required fields return early while incomplete. The two optional fields are each gated on a
    /// one-time tag peek, and their own completeness is not checked before SignerInfos is read.
    /// </summary>
    protected internal override int DecodeContent(byte[] data, int offset) {
        offset = this.Version.Decode( data, offset );
        if ( !this.Version.IsComplete ) {
            return offset;
        }
        offset = this.DigestAlgorithms.Decode( data, offset );
        if ( !this.DigestAlgorithms.IsComplete ) {
            return offset;
        }
        offset = this.EncapsulatedContentInfo.Decode( data, offset );
        if ( !this.EncapsulatedContentInfo.IsComplete ) {
            return offset;
        }
        // If no byte is available at the Certificates position, the method stops without deciding,
        // so the peek is tried again on the next call.
        if ( !this.certificatesChecked ) {
            if ( offset >= data.Length ) {
                return offset;
            }
            this.ReadCertificatesTag( data, offset );
        }
        if ( this.Certificates.ReadIsValid() ) {
            offset = this.Certificates.Decode( data, offset );
        }
        if ( !this.IsTagged ) {
            if ( offset >= data.Length ) {
                return offset;
            }
            this.ReadCrlsTag( data, offset );
        }
        if ( this.Crls.ReadIsValid() ) {
            offset = this.Crls.Decode( data, offset );
        }
        // SignerInfos is required and is read at whatever offset remains after any optional fields
        // were consumed.
        offset = this.SignerInfos.Decode( data, offset );
        if ( !this.SignerInfos.IsComplete ) {
            return offset;
        }
        offset = this.SkipEndOfContents( data, offset );
        return offset;
    }

    /// <summary>
    /// Only an exact 160 marks Certificates present. The peek is then recorded so it is not
    /// repeated.
    /// </summary>
    private void ReadCertificatesTag( byte[] data, int offset ) {
        if ( this.ReadByte( data, offset ) == 160 ) {
                this.Certificates.SetIsValid( true );
            } else {
                this.Certificates.SetIsValid( false );
            }
            this.certificatesChecked = true;
    }

    /// <summary>
    /// Only an exact 161 marks Crls present; setting IsTagged records that this peek has been done.
    /// </summary>
    private void ReadCrlsTag( byte[] data, int offset ) {
        if ( this.ReadByte( data, offset ) == 161 ) {
              this.Crls.SetIsValid( true );
           } else {
              this.Crls.SetIsValid( false );
            }
            this.IsTagged = true;
    }
}

/// <summary>
/// UnusedAsn1Type inherits Asn1BytesReader unchanged and adds only the nested ScratchBuffer type.
/// </summary>
internal sealed class UnusedAsn1Type : Asn1BytesReader {
    public UnusedAsn1Type() {
    }

    /// <summary>
    /// LayoutKind.Auto lets the runtime order these fields freely, so the struct has no fixed
    /// memory layout for interop.
    /// </summary>
    [StructLayout( LayoutKind.Auto )]
    internal struct ScratchBuffer {
        internal int Offset;
        internal int Count;
        internal char[] Buffer;
        internal string Name;
    }
}
}

#pragma warning restore 1591
