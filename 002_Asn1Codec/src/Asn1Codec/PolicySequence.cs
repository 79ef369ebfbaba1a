/*
 * Defines ASN.1 structures built on AsnValue and NodeListBase: policy entries, subject alternative
 * names, extended key usage identifiers, private key attributes, a ten-part private key layout
 * with optional extra primes, and several fixed integer sequences. Most Encode methods encode
 * their children in declaration order into a scratch BerStream, tag that stream with expectedTag,
 * and pass its value to the caller's stream as one element. Most DecodeValue methods read children
 * in the same order. Each child starts at the offset the previous one returned, and the first
 * child whose complete flag is false ends the method at the offset reached, before
 * DecodeEndOfContents. List types check each element's runtime type before encoding anything and
 * return a new element from CreateNextNode.
 */
namespace Asn1Codec
{
    /// <summary>
    /// A SEQUENCE of an object identifier, an optional element tagged 0x01, and a byte string body.
    /// Marker's flag records whether Marker is present. CheckMarker sets the flag while decoding,
    /// and Encode writes Marker only when the flag is set, so a value built in code includes Marker
    /// only if its flag was set first.
    /// </summary>
    internal sealed class PolicySequence : AsnValue
    {
        internal AsnObjectIdentifier Preamble;
        internal AsnValue Marker;
        internal ByteStringField Body;

        public PolicySequence()
        {
            Preamble = new AsnObjectIdentifier();
            Marker = new AsnValue();

            this.Body = new ByteStringField();
            // hasContents is reused here as a one-time guard: false means the byte after Preamble
            // has not yet been inspected for Marker.
            hasContents = false;

            expectedTag = 48; //0x30

            // Tag 0x01 is the universal BOOLEAN tag, and CheckMarker compares the next byte
            // against the same value.
            Marker.SetExpectedTag(1);
        }

        public override void Encode(BerStream d)
        {
            // Children go into this scratch stream first, so the whole sequence can be tagged and
            // handed to d as one element.
            BerStream n = new BerStream();

            Preamble.Encode(n);

            // Preamble and Body are always written, but Marker only when its flag is set.
            if (Marker.GetFlag() == true)
            {
                Marker.Encode(n);
            }

            this.Body.Encode(n);

            n.SetTag(expectedTag);

            d.WriteEncoded(n.ReadValue());
        }

        /// <summary>
        /// Reads Preamble, then Marker if present, then Body, starting at offset n, and returns the
        /// offset reached. Each child must report complete before the next is read. An incomplete
        /// child ends the method with the offset it returned and no end-of-contents handling.
        /// </summary>
        protected internal override int DecodeValue(byte[] d, int n)
        {
            n = Preamble.DecodeContents(d, n);

            int @as;

            if (Preamble.complete == false)
            {
                @as = n;
            }
            else
            {
                if (hasContents == false)
                {
                    // When input ends right after Preamble, the method returns without deciding on
                    // Marker and without reading end-of-contents. hasContents stays false, so the
                    // Marker check is still pending.
                    if (n >= d.Length)
                    {
                        return n;
                    }

                    // This is a peek only: CheckMarker does not move n, so Marker or Body still
                    // reads from the same byte.
                    this.CheckMarker(d, n);
                }

                if (Marker.GetFlag() == true)
                {
                    n = Marker.DecodeContents(d, n);
                    if (Marker.complete == false)
                    {
                        return n;
                    }
                }

                // Body is read whether or not Marker was present; when Marker is absent, Body
                // starts at the byte CheckMarker peeked.
                n = this.Body.DecodeContents(d, n);

                if (this.Body.complete == false)
                {
                    @as = n;
                }
                else
                {
                    n = this.DecodeEndOfContents(d, n);

                    @as = n;
                }
            }

            return @as;
        }

        /// <summary>
        /// Compares the single byte at n with 0x01: for example, 0x01 marks Marker present, while
        /// 0x04 leaves it absent and lets Body claim that byte. The flag is assigned in both cases,
        /// so a value left from earlier decoding is overwritten.
        /// </summary>
        private void CheckMarker(byte[] d, int n)
        {
            if (ReadByteAt(d, n) == 1)
            {
                Marker.SetFlag(true);
            }
            else
            {
                Marker.SetFlag(false);
            }
            hasContents = true; //Don't read again.
        }
    }

    internal sealed partial class PolicySequenceOf : NodeListBase
    {
        /// <summary>
        /// A SEQUENCE under tag 0x30 whose elements are PolicySequence nodes.
        /// </summary>
        public PolicySequenceOf()
        {
            expectedTag = 48; //0x30
        }

        /// <summary>
        /// Every element must be a PolicySequence. The first one that is not throws code 222, and
        /// since elements go to the scratch stream n first, nothing reaches d. An empty list still
        /// yields an empty 0x30 element.
        /// </summary>
        public override void Encode(BerStream d)
        {
            BerStream n = new BerStream();

            for (int p = 0; p < Elements.GetCount(); p++)
            {
                if ((Elements.ReadAt(p) is PolicySequence) == false)
                {
                    throw new MimeCodecException(222, "Type validation error in Extensions.");
                }
                ((PolicySequence)Elements.ReadAt(p)).Encode(n);
            }

            n.SetTag(expectedTag);

            d.WriteEncoded(n.ReadValue());
        }

        /// <summary>
        /// Returns a new PolicySequence on every call, so elements created this way share no
        /// fields.
        /// </summary>
        protected internal override AsnValue CreateNextNode()
        {
            return new PolicySequence();
        }
    }//end class PolicySequenceOf

    internal sealed partial class SubjectAltNameSequence : NodeListBase
    {
        /// <summary>
        /// A SEQUENCE under tag 0x30 whose elements are SubjectAltName nodes.
        /// </summary>
        public SubjectAltNameSequence()
        {
            expectedTag = 48; //0x30
        }

        /// <summary>
        /// Any element that is not a SubjectAltName throws code 222 before anything is written to
        /// d. Each element's Encode also depends on its own expectedTag, so an element still
        /// holding the constructor default 160 throws as well.
        /// </summary>
        public override void Encode(BerStream d)
        {
            BerStream n = new BerStream();

            for (int p = 0; p < Elements.GetCount(); p++)
            {
                if ((Elements.ReadAt(p) is SubjectAltName) == false)
                {
                    throw new MimeCodecException(222, "Type validation error in Extensions.");
                }
                ((SubjectAltName)Elements.ReadAt(p)).Encode(n);
            }

            n.SetTag(expectedTag);

            d.WriteEncoded(n.ReadValue());
        }

        protected internal override AsnValue CreateNextNode()
        {
            return new SubjectAltName();
        }
    }

    // SubjectAlternativeName, RFC5280 section 4.2.1.7.
    internal sealed class SubjectAltName : AsnValue
    {
        /// <summary>
        /// Holds the decoded name. This is text for the email, DNS and URI choices, dotted decimal
        /// for an IP address, or the text before the first zero byte for a matching otherName.
        /// Encode reads it back in the same forms.
        /// </summary>
        internal string Text = "";
        /// <summary>
        /// The low four bits of the tag, set by both Encode and DecodeContents from the tag;
        /// neither method reads it back.
        /// </summary>
        internal int Kind = 0;

        public SubjectAltName()
        {
            // 160 is 0xA0, whose low four bits are 0, a case Encode rejects. expectedTag has to be
            // replaced, as DecodeContents does, before this node can be encoded.
            expectedTag = 160;
        }

        public override void Encode(BerStream d)
        {
            BerStream n = new BerStream();

            // The tag is set before any content is written, and the case is then chosen from its
            // low four bits: 0x82 gives 2, and 0x87 gives 7.
            n.SetTag(expectedTag);
            this.Kind = expectedTag & 0xf;
            switch (expectedTag & 0xf)
            {
                case 1: //rfc822Name (email)
                case 2: //dNSName
                case 6: //uri
                    {
                        n.WriteRawBytes(PemEncodingHelper.EncodeDefault(Text));
                        break;
                    }
                case 7: //iPAddress
                    {
                        // The text must split on '.' into exactly four parts; anything else, such
                        // as text with colons and no dots, throws.
                        string[] p = (string[])PemEncodingHelper.SplitDefault(Text, ".");

                        if (p.Length != 4)
                        {
                            throw new MimeCodecException(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(Text, " not supported", 239, 'Ö'));
                        }

                        byte[] s = new byte[4];
                        // Each parsed part keeps only its low eight bits through the mask, so a
                        // parsed 300 would be stored as 44 (300 & 255).
                        s[0] = (byte)(IntParser.Parse<string>(p[0], '~', 65) & (byte.MaxValue));
                        s[1] = (byte)(IntParser.Parse<string>(p[1], 'y', 70) & (byte.MaxValue));
                        s[2] = (byte)(IntParser.Parse<string>(p[2], '̨', 791) & (byte.MaxValue));
                        s[3] = (byte)(IntParser.Parse<string>(p[3], 'ͽ', 834) & (byte.MaxValue));

                        n.WriteRawBytes(s);

                        break;
                    }
                // Cases 0 and 8 fall through to default, so only choices 1, 2, 6 and 7 can be
                // encoded.
                case 0: //otherName
                case 8: //registeredID
                default:
                    throw new MimeCodecException("SubjectAltName:" + expectedTag + " not supported.");
            }

            d.WriteEncoded(n.ReadValue());
        }

        /// <summary>
        /// Overrides DecodeContents rather than DecodeValue because the tag itself selects the node
        /// type: the low four bits of the byte at n pick which AsnValue reads the element. Returns
        /// n unchanged when n is already past the end of d.
        /// </summary>
        public override int DecodeContents(byte[] d, int n)
        {
            if (n >= d.Length)
            {
                return n;
            }

            int s = n;
            AsnValue t = null;

            // For example, 0x82 gives v = 2 and a HashDigestField, and 0xA0 gives 0 and a
            // ContentTypeAttribute. An unlisted choice such as 4 is still read, as a plain
            // AsnValue.
            int v = ReadByteAt(d, n) & 15;
            this.Kind = v;
            switch (v)
            {
                case 0: //otherName
                    t = new ContentTypeAttribute();
                    break;

                case 1: //rfc822Name (email)
                case 2: //dNSName
                case 6: //uri
                    t = new HashDigestField();
                    break;

                case 7: //iPAddress
                    t = new ByteStringField();
                    break;

                default:
                    t = new AsnValue();
                    break;
            }

            // Stores the choice as a context-specific tag so Encode can reproduce it: 0x82 stays
            // 0x82. The 0x20 bit is not kept, so a read 0xA0 is stored as 0x80.
            expectedTag = v | 128;
            // The child is told to expect the very byte found at n, whatever its type would expect
            // by default.
            t.SetExpectedTag(ReadByteAt(d, n));
            n = t.DecodeContents(d, n);

            // Unlike the sequence types, an incomplete child makes this return the starting offset
            // s, so none of the element counts as consumed.
            if (t.complete == false)
            {
                return s;
            }

            // Text is taken from the inner bytes only when the otherName carries this OID, and
            // those bytes are cut at the first zero byte or at the end of the array. For example,
            // bytes 41 42 00 43 give x = 2, and only the first two bytes are decoded. An otherName
            // with any other OID reaches the last branch instead.
            if (v == 0 && MelmeTro.unauth_rst.StringsEqual<string, string>(((ContentTypeAttribute)t).Oid.oid, "1.3.6.1.4.1.311.20.2.3", 764, 641) == true)
            {
                byte[] w = ((ContentTypeAttribute)t).Content.Inner.contents;
                int x;
                for (x = 0; x < w.Length && w[x] != 0; x++)
                {
                    //iterate until next null
                }
                Text = PemEncodingHelper.DecodeRangeDefault(w, 0, x);
            }
            else if (v == 7)
            {
                // Only four-byte addresses are accepted, and a 16-byte address throws code 446.
                // Bytes 1, 2, 3, 4 become the text 1.2.3.4.
                if (t.contents.Length != 4)
                {
                    throw new MimeCodecException(446, "Error decoding.");
                }

                Text = (t.contents[0] & 0xff) + "." + (t.contents[1] & 0xff) + "." + (t.contents[2] & 0xff) + "." + (t.contents[3] & 255);
            }
            else
            {
                Text = PemEncodingHelper.DecodeDefault(t.contents);
            }

            // The sizes reported by this node are the child's, since the child read the whole
            // element.
            headerSize = t.headerSize;
            contentLength = t.contentLength;

            n = DecodeEndOfContents(d, n);

            return n;
        }
    }

    /// <summary>
    /// A SEQUENCE of an object identifier and an explicit 0xA0 element whose inner type depends on
    /// that identifier. SubjectAltName decodes its choice 0 into this type.
    /// </summary>
    internal sealed class ContentTypeAttribute : AsnValue
    {
        internal AsnObjectIdentifier Oid = new AsnObjectIdentifier();
        /// <summary>
        /// ExplicitElement(160) wraps the value in a 0xA0 tag, and decoding chooses the wrapped
        /// type through DecodeWith.
        /// </summary>
        internal ExplicitElement Content = new ExplicitElement(160);

        public ContentTypeAttribute()
        {
            expectedTag = 48; //0x30
        }

        public override void Encode(BerStream d)
        {
            BerStream n = new BerStream();

            Oid.Encode(n);
            Content.Encode(n);

            n.SetTag(expectedTag);

            d.WriteEncoded(n.ReadValue());
        }

        /// <summary>
        /// Reads Oid, then lets it choose the type read inside Content: the first listed OID uses
        /// SymmetricKeyField, the second ByteStringField, and any other a ByteStringField with
        /// SetDefinite(false). An incomplete Oid or Content returns the offset reached without
        /// end-of-contents.
        /// </summary>
        protected internal override int DecodeValue(byte[] d, int n)
        {
            n = Oid.DecodeContents(d, n);

            int t;

            if (Oid.complete == false)
            {
                t = n;
            }
            else
            {
                // SubjectAltName compares the same OID string before it casts and reads
                // Content.Inner, so the two checks must stay in step.
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(Oid.oid, "1.3.6.1.4.1.311.20.2.3", 435, 462) == true)
                {
                    n = Content.DecodeWith(d, n, new SymmetricKeyField());
                    if (Content.complete == false)
                    {
                        return n;
                    }
                }
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>(Oid.oid, "1.3.6.1.4.1.311.25.1", 442, 455) == true)
                {
                    n = Content.DecodeWith(d, n, new ByteStringField());
                    if (Content.complete == false)
                    {
                        return n;
                    }
                }
                else
                {
                    // Any other OID has its [0] value read as it stands, so decoding goes on
                    // after it.
                    var other = new ByteStringField();
                    other.SetDefinite(false);
                    n = Content.DecodeWith(d, n, other);
                    if (Content.complete == false)
                    {
                        return n;
                    }
                }

                n = DecodeEndOfContents(d, n);

                t = n;
            }

            return t;
        }
    }

    /// <summary>
    /// A SEQUENCE under 0x30 of object identifiers, encoded in list order. Any other element type
    /// throws code 222 before anything is written to d.
    /// </summary>
    internal sealed class ExtKeyUsageSequence : NodeListBase
    {
        public ExtKeyUsageSequence()
        {
            expectedTag = 48; //0x30
        }

        public override void Encode(BerStream d)
        {
            BerStream n = new BerStream();

            for (int p = 0; p < Elements.GetCount(); p++)
            {
                if ((Elements.ReadAt(p) is AsnObjectIdentifier) == false)
                {
                    throw new MimeCodecException(222, "Type validation error in ExtKeyUsage.");
                }
                ((AsnObjectIdentifier)Elements.ReadAt(p)).Encode(n);
            }

            n.SetTag(expectedTag);

            d.WriteEncoded(n.ReadValue());
        }

        protected internal override AsnValue CreateNextNode()
        {
            return new AsnObjectIdentifier();
        }
    }

    /// <summary>
    /// Adds no members and behaves exactly as ByteStringField.
    /// </summary>
    internal sealed class DefaultNode : ByteStringField
    {
        public DefaultNode()
        {
        }
    }

    /// <summary>
    /// Adds no members and behaves exactly as OptionalElement.
    /// </summary>
    internal sealed class DefaultBlock : OptionalElement
    {
        public DefaultBlock()
        {
        }
    }

    /// <summary>
    /// A SEQUENCE under 0x30 whose elements must all be BagAttributeSequence; other element types
    /// throw code 222 on Encode. CreateNextNode returns a new BagAttributeSequence on each call.
    /// </summary>
    internal sealed class PrivateKeyAttributesSequence : NodeListBase
    {
        public PrivateKeyAttributesSequence()
        {
            expectedTag = 48; //0x30
        }

        public override void Encode(BerStream d)
        {
            BerStream n = new BerStream(); //temp encoder for attributes

            for (int p = 0; p < Elements.GetCount(); p++)
            {
                if ((Elements.ReadAt(p) is BagAttributeSequence) == false)
                {
                    throw new MimeCodecException(222, "Type validation error in PrivateKeyAttributes.");
                }
                ((BagAttributeSequence)Elements.ReadAt(p)).Encode(n);
            }

            n.SetTag(expectedTag);

            d.WriteEncoded(n.ReadValue());
        }

        protected internal override AsnValue CreateNextNode()
        {
            return new BagAttributeSequence();
        }

    }


    //
    // Summary:
    //     RSAPrivateKey ::= SEQUENCE {
    //     version           Version,
    //     modulus           INTEGER,  -- n
    //     publicExponent    INTEGER,  -- e
    //     privateExponent   INTEGER,  -- d
    //     prime1            INTEGER,  -- p
    //     prime2            INTEGER,  -- q
    //     exponent1         INTEGER,  -- d mod (p-1)
    //     exponent2         INTEGER,  -- d mod (q-1)
    //     coefficient       INTEGER,  -- (inverse of q) mod p
    //     otherPrimeInfos   OtherPrimeInfos OPTIONAL
    // }
    internal sealed partial class PrivateKeyInfo : AsnValue
    {
        /// <summary>
        /// Nine leading fields, read and written in this declaration order. The first has a
        /// different element type from the eight AsnBigInteger fields that follow it.
        /// </summary>
        internal UriPathElement Version = new UriPathElement();
        internal AsnBigInteger Algorithm = new AsnBigInteger();
        internal AsnBigInteger PrivateKey = new AsnBigInteger();
        internal AsnBigInteger Attributes = new AsnBigInteger();
        internal AsnBigInteger PublicKey = new AsnBigInteger();
        internal AsnBigInteger Parameters = new AsnBigInteger();
        internal AsnBigInteger Extras = new AsnBigInteger();
        internal AsnBigInteger Checksum = new AsnBigInteger();
        internal AsnBigInteger Trailer = new AsnBigInteger();
        /// <summary>
        /// Optional tail, handled only when its flag is set, either by CheckOtherPrimes during
        /// decoding or by the caller before encoding.
        /// </summary>
        internal OtherPrimeInfoSequence OtherPrimes = new OtherPrimeInfoSequence();

        /// <summary>
        /// Makes the peek for OtherPrimes happen once. CheckOtherPrimes sets it whether or not the
        /// tail is found.
        /// </summary>
        private bool otherPrimesChecked = false;

        public PrivateKeyInfo()
        {
            expectedTag = 48; //0x30
        }

        /// <summary>
        /// Always writes the nine fields in order, and the tail follows only if its flag is set.
        /// </summary>
        public override void Encode(BerStream d)
        {
            BerStream p = new BerStream();

            this.Version.Encode(p);
            this.Algorithm.Encode(p);
            PrivateKey.Encode(p);
            this.Attributes.Encode(p);
            this.PublicKey.Encode(p);
            Parameters.Encode(p);
            Extras.Encode(p);
            Checksum.Encode(p);
            this.Trailer.Encode(p);

            if (OtherPrimes.GetFlag() == true)
            {
                // The prime list is written with its own 0x30 tag.
                OtherPrimes.SetExpectedTag(48);
                OtherPrimes.Encode(p);
            }

            p.SetTag(expectedTag);

            d.WriteEncoded(p.ReadValue());
        }

        /// <summary>
        /// Reads the nine fields in order, each starting where the previous one ended, and the
        /// first incomplete field ends the method with the offset it returned. The optional tail is
        /// considered only after Trailer completes.
        /// </summary>
        protected internal override int DecodeValue(byte[] d, int p)
        {
            p = this.Version.DecodeContents(d, p);

            int s;

            if (this.Version.complete == false)
            {
                s = p;
            }
            else
            {
                p = this.Algorithm.DecodeContents(d, p);
                if (this.Algorithm.complete == false)
                {
                    s = p;
                }
                else
                {
                    p = PrivateKey.DecodeContents(d, p);
                    if (PrivateKey.complete == false)
                    {
                        s = p;
                    }
                    else
                    {
                        p = this.Attributes.DecodeContents(d, p);
                        if (this.Attributes.complete == false)
                        {
                            s = p;
                        }
                        else
                        {
                            p = this.PublicKey.DecodeContents(d, p);
                            if (this.PublicKey.complete == false)
                            {
                                s = p;
                            }
                            else
                            {
                                p = Parameters.DecodeContents(d, p);
                                if (Parameters.complete == false)
                                {
                                    s = p;
                                }
                                else
                                {
                                    p = Extras.DecodeContents(d, p);
                                    if (Extras.complete == false)
                                    {
                                        s = p;
                                    }
                                    else
                                    {
                                        p = Checksum.DecodeContents(d, p);
                                        if (Checksum.complete == false)
                                        {
                                            s = p;
                                        }
                                        else
                                        {
                                            p = this.Trailer.DecodeContents(d, p);
                                            if (this.Trailer.complete == false)
                                            {
                                                s = p;
                                            }
                                            else
                                            {
                                                if (this.otherPrimesChecked == false)
                                                {
                                                    // When no bytes follow Trailer, the sequence ends
                                                    // here with OtherPrimes absent. The peek is skipped,
                                                    // so otherPrimesChecked stays false.
                                                    if (p >= d.Length)
                                                    {
                                                        return DecodeEndOfContents(d, p);
                                                    }
                                                    this.CheckOtherPrimes(d, p);
                                                }

                                                if (OtherPrimes.GetFlag() == true)
                                                {
                                                    p = OtherPrimes.DecodeContents(d, p);
                                                }
                                                p = DecodeEndOfContents(d, p);
                                                s = p;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return s;
        }

        /// <summary>
        /// Peeks the byte at p without moving it: 0x30, a SEQUENCE tag, marks the tail as present.
        /// Any other byte leaves the flag as it was rather than clearing it.
        /// </summary>
        private void CheckOtherPrimes(byte[] d, int p)
        {
            if (ReadByteAt(d, p) == 48)
            {
                OtherPrimes.SetFlag(true);
            }
            this.otherPrimesChecked = true;
        }
    }

    /// <summary>
    /// A SEQUENCE of OtherPrimeInfo entries under 0x30. A non-OtherPrimeInfo element throws code
    /// 222 before anything reaches d.
    /// </summary>
    internal sealed class OtherPrimeInfoSequence : NodeListBase
    {
        public OtherPrimeInfoSequence()
        {
            expectedTag = 48; //0x30
        }

        public override void Encode(BerStream d)
        {
            BerStream n = new BerStream();

            for (int p = 0; p < Elements.GetCount(); p++)
            {
                if ((Elements.ReadAt(p) is OtherPrimeInfo) == false)
                {
                    throw new MimeCodecException(222, "Type validation error in OtherPrimeInfos.");
                }

                ((OtherPrimeInfo)Elements.ReadAt(p)).Encode(n);
            }

            n.SetTag(expectedTag);

            d.WriteEncoded(n.ReadValue());

        }

        protected internal override AsnValue CreateNextNode()
        {
            return new OtherPrimeInfo();
        }
    }

    /// <summary>
    /// A SEQUENCE of three AsnInteger values, read and written as Prime, Exponent, Coefficient.
    /// </summary>
    internal sealed class OtherPrimeInfo : AsnValue
    {
        internal AsnInteger Prime = new AsnInteger(); //prime
        internal AsnInteger Exponent = new AsnInteger(); //exponent
        internal AsnInteger Coefficient = new AsnInteger(); //coefficient

        public OtherPrimeInfo()
        {
            expectedTag = 48; //0x30
        }

        public override void Encode(BerStream d)
        {
            BerStream n = new BerStream();

            Prime.Encode(n);
            Exponent.Encode(n);
            Coefficient.Encode(n);

            n.SetTag(expectedTag);

            d.WriteEncoded(n.ReadValue());
        }

        /// <summary>
        /// Each integer starts where the previous one ended, and the first incomplete one returns
        /// its offset and skips end-of-contents.
        /// </summary>
        protected internal override int DecodeValue(byte[] d, int n)
        {
            n = Prime.DecodeContents(d, n);

            int p;

            if (Prime.complete == false)
            {
                p = n;
            }
            else
            {
                n = Exponent.DecodeContents(d, n);
                if (Exponent.complete == false)
                {
                    p = n;
                }
                else
                {
                    n = Coefficient.DecodeContents(d, n);
                    if (Coefficient.complete == false)
                    {
                        p = n;
                    }
                    else
                    {
                        n = DecodeEndOfContents(d, n);
                        p = n;
                    }
                }
            }

            return p;
        }
    }

    internal sealed partial class ShortParser : AsnBigInteger
    {
        /// <summary>
        /// Adds nothing to AsnBigInteger.
        /// </summary>
        public ShortParser()
        {
        }
    }

    /// <summary>
    /// A SEQUENCE of two AsnBigInteger values, First then Second.
    /// </summary>
    internal sealed class IntegerPair : AsnValue
    {
        internal AsnBigInteger First = new AsnBigInteger();
        internal AsnBigInteger Second = new AsnBigInteger();

        public IntegerPair()
        {
            expectedTag = 48; //0x30
        }

        public override void Encode(BerStream d)
        {
            BerStream n = new BerStream();

            this.First.Encode(n);
            Second.Encode(n);

            n.SetTag(expectedTag);

            d.WriteEncoded(n.ReadValue());
        }

        /// <summary>
        /// Second is read only once First is complete, and end-of-contents only once both are.
        /// </summary>
        protected internal override int DecodeValue(byte[] d, int n)
        {
            n = this.First.DecodeContents(d, n);

            int p;

            if (this.First.complete == false)
            {
                p = n;
            }
            else
            {
                n = Second.DecodeContents(d, n);
                if (Second.complete == false)
                {
                    p = n;
                }
                else
                {
                    n = DecodeEndOfContents(d, n);
                    p = n;
                }
            }

            return p;
        }
    }

    /// <summary>
    /// A SEQUENCE of three AsnBigInteger values in the order Left, Middle, Right. Encode and
    /// DecodeValue both fix this order, so reordering one requires the same change in the other.
    /// </summary>
    internal sealed class RequestBody : AsnValue
    {
        internal AsnBigInteger Left = new AsnBigInteger();

        internal AsnBigInteger Middle = new AsnBigInteger();

        internal AsnBigInteger Right = new AsnBigInteger();

        public RequestBody()
        {
            expectedTag = 48; //0x30
        }

        public override void Encode(BerStream d)
        {
            BerStream n = new BerStream();

            Left.Encode(n);
            Middle.Encode(n);
            Right.Encode(n);

            n.SetTag(expectedTag);

            d.WriteEncoded(n.ReadValue());
        }

        /// <summary>
        /// Stops at the first incomplete integer and returns its offset; end-of-contents is read
        /// only after Right completes.
        /// </summary>
        protected internal override int DecodeValue(byte[] d, int n)
        {
            n = Left.DecodeContents(d, n);

            int p;

            if (Left.complete == false)
            {
                p = n;
            }
            else
            {
                n = Middle.DecodeContents(d, n);
                if (Middle.complete == false)
                {
                    p = n;
                }
                else
                {
                    n = Right.DecodeContents(d, n);
                    if (Right.complete == false)
                    {
                        p = n;
                    }
                    else
                    {
                        n = DecodeEndOfContents(d, n);
                        p = n;
                    }
                }
            }

            return p;
        }
    }

    /// <summary>
    /// A RawByteField with no added members; the array constructor passes its bytes straight to the
    /// base constructor.
    /// </summary>
    internal sealed class RawBytesNode : RawByteField
    {
        public RawBytesNode()
        {
        }

        public RawBytesNode(byte[] d) : base(d)
        {
        }
    }

    /// <summary>
    /// A SEQUENCE of two AsnBigInteger values, Alpha then Beta.
    /// </summary>
    internal sealed class TwoIntegerSequence : AsnValue
    {
        internal AsnBigInteger Alpha = new AsnBigInteger();
        internal AsnBigInteger Beta = new AsnBigInteger();

        public TwoIntegerSequence()
        {
            expectedTag = 48; //0x30
        }

        public override void Encode(BerStream d)
        {
            BerStream n = new BerStream();

            this.Alpha.Encode(n);
            Beta.Encode(n);

            n.SetTag(expectedTag);

            d.WriteEncoded(n.ReadValue());
        }

        /// <summary>
        /// Beta is read only once Alpha is complete, and end-of-contents only once both are.
        /// </summary>
        protected internal override int DecodeValue(byte[] d, int n)
        {
            n = this.Alpha.DecodeContents(d, n);

            int p;

            if (this.Alpha.complete == false)
            {
                p = n;
            }
            else
            {
                n = Beta.DecodeContents(d, n);
                if (Beta.complete == false)
                {
                    p = n;
                }
                else
                {
                    n = DecodeEndOfContents(d, n);
                    p = n;
                }
            }

            return p;
        }
    }

    /// <summary>
    /// A SEQUENCE of a TbsCertificate, then an OptionalElement, then a RawByteField, decoded in
    /// that order, each required to complete before the next.
    /// </summary>
    internal sealed class PublicKeyInfo : AsnValue
    {
        internal TbsCertificate Subject = new TbsCertificate();
        internal OptionalElement Issuer = new OptionalElement();
        internal RawByteField Signature = new RawByteField();

        public PublicKeyInfo()
        {
            expectedTag = 48; //0x30
        }

        public override void Encode(BerStream d)
        {
            BerStream n = new BerStream();

            this.Subject.Encode(n);
            Issuer.Encode(n);
            Signature.Encode(n);

            n.SetTag(expectedTag);

            d.WriteEncoded(n.ReadValue());

        }

        /// <summary>
        /// Each part starts at the offset the previous one returned; an incomplete part returns
        /// that offset without reading end-of-contents.
        /// </summary>
        protected internal override int DecodeValue(byte[] d, int n)
        {
            n = this.Subject.DecodeContents(d, n);

            int p;

            if (this.Subject.complete == false)
            {
                p = n;
            }
            else
            {
                n = Issuer.DecodeContents(d, n);
                if (Issuer.complete == false)
                {
                    p = n;
                }
                else
                {
                    n = Signature.DecodeContents(d, n);
                    if (Signature.complete == false)
                    {
                        p = n;
                    }
                    else
                    {
                        n = DecodeEndOfContents(d, n);
                        p = n;
                    }
                }
            }

            return p;
        }
    }

    internal sealed partial class TbsCertificate : AsnValue
    {
        /// <summary>
        /// Four parts read and written in declaration order, with SubjectName last under tag 0xA0.
        /// </summary>
        internal UriPathElement SerialNumber = new UriPathElement();
        internal DistinguishedNameWrapper AlgorithmId = new DistinguishedNameWrapper();
        internal SubjectPublicKeyElement Validity = new SubjectPublicKeyElement();
        internal SetOfAttributeValuesEncoder SubjectName = new SetOfAttributeValuesEncoder();

        public TbsCertificate()
        {
            expectedTag = 48; //0x30
            // Sets the tag SubjectName uses for both encoding and decoding, so this fourth part is
            // read and written as context tag 0xA0 rather than under its type's default.
            SubjectName.expectedTag = 160;
        }

        public override void Encode(BerStream d)
        {
            BerStream n = new BerStream();

            this.SerialNumber.Encode(n);
            this.AlgorithmId.Encode(n);
            Validity.Encode(n);
            SubjectName.Encode(n);

            n.SetTag(expectedTag);

            d.WriteEncoded(n.ReadValue());
        }

        /// <summary>
        /// Each part needs complete before the next is read, and end-of-contents is read only after
        /// SubjectName.
        /// </summary>
        protected internal override int DecodeValue(byte[] d, int n)
        {
            n = this.SerialNumber.DecodeContents(d, n);

            int p;

            if (this.SerialNumber.complete == false)
            {
                p = n;
            }
            else
            {
                n = this.AlgorithmId.DecodeContents(d, n);
                if (this.AlgorithmId.complete == false)
                {
                    p = n;
                }
                else
                {
                    n = Validity.DecodeContents(d, n);
                    if (Validity.complete == false)
                    {
                        p = n;
                    }
                    else
                    {
                        n = SubjectName.DecodeContents(d, n);
                        if (SubjectName.complete == false)
                        {
                            p = n;
                        }
                        else
                        {
                            n = DecodeEndOfContents(d, n);
                            p = n;
                        }
                    }
                }
            }

            return p;
        }

        /// <summary>
        /// Auto layout lets the runtime reorder these fields, so this struct cannot be used where a
        /// fixed memory layout is required, such as marshaling to unmanaged code.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct ExtensionRecord
        {
            internal IStatSink Owner;
            internal int Index;
            internal MimeMultipartWriter Data;
            internal string Label;
            internal bool IsCritical;
            internal bool IsPresent;
        }//end struct ExtensionRecord
    }//end class TbsCertificate
}
