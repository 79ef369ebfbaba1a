/*
 * Encodes and decodes the ASN.1 parts of certificate extensions. Each Encode writes its children
 * into a fresh BerStream, sets its own tag (48 for SEQUENCE) and appends the built segment to the
 * caller's stream. Each ReadValue reads its children in a fixed order. A reader stops at the first
 * child whose IsDone is false and returns the position reached. SubjectAltNameExtension hands
 * form-0 values to ContentTypeExtension, which picks an inner element by the object identifier it
 * reads.
 */
namespace Ciphers {
	internal sealed partial class ExtensionSequence : Asn1Element {
		internal CertificateExtensionEncoder Prefix = new CertificateExtensionEncoder();
		internal SignedDataBody Body = new SignedDataBody();

		public ExtensionSequence() {
			Tag = 48;
		}

		/// <summary>
		/// Prefix and Body are encoded into a private stream so the finished content can be wrapped
		/// under this element's tag as one segment; their order must match the order ReadValue
		/// reads them.
		/// </summary>
		public override void Encode(BerStream g) {
			BerStream i = new BerStream();
			Prefix.Encode(i);
			Body.Encode(i);
			i.SetTag(Tag);
			g.WriteSegment(i.BuildEncoded());
		}

		/// <summary>
		/// Reads Prefix and then Body from offset i. If either is incomplete, it returns where that
		/// child stopped; the end marker is passed only when both are done.
		/// </summary>
		protected internal override int ReadValue(byte[] g, int i) {
			i = Prefix.ReadElement(g, i);
			int k;
			bool l = Prefix.IsDone;
			if (!l) {
				k = i;
			} else {
				i = Body.ReadElement(g, i);
				l = Body.IsDone;
				if (!l) {
					k = i;
				} else {
					i = this.SkipEndMarker(g, i);
					k = i;
				}
			}

			return k;
		}
	}

	internal sealed class RawExtension : PssSignatureEncoder {
		public RawExtension() {
		}
	}

	internal sealed class OptionalExtensionSequence : Asn1Element {
		internal Asn1ObjectIdElement NameField;
		internal Asn1Element OptionalPart;
		internal NumericTextSegment TrailingPart;
		private ListAccess.fs.HeaderState headerState = new ListAccess.fs.HeaderState();

		public OptionalExtensionSequence() {
			NameField = new Asn1ObjectIdElement();
			this.OptionalPart = new Asn1Element();
			this.TrailingPart = new NumericTextSegment();
			bool g = false;
			this.headerState.h = g;
			Tag = 48;
			// OptionalPart carries tag 1, the universal BOOLEAN tag, and is only encoded or read
			// when marked present.
			this.OptionalPart.SetTag(1);
		}

		public override void Encode(BerStream g) {
			BerStream i = new BerStream();
			NameField.Encode(i);
			// The optional part is written only when GetBer() reports it present, which
			// MarkOptionalPart sets through SetBer during decoding.
			bool k = !this.OptionalPart.GetBer();
			if (!k) {
				this.OptionalPart.Encode(i);
			}

			this.TrailingPart.Encode(i);
			i.SetTag(Tag);
			g.WriteSegment(i.BuildEncoded());
		}

		protected internal override int ReadValue(byte[] g, int i) {
			i = NameField.ReadElement(g, i);
			int k;
			bool l = NameField.IsDone;
			if (!l) {
				k = i;
			} else {
				// The presence check runs once per instance, because MarkOptionalPart leaves the
				// header flag set. With no bytes left after the name, decoding ends here and
				// returns i.
				l = this.headerState.h;
				if (!l) {
					l = i < g.Length;
					if (!l) {
						return i;
					}

					MarkOptionalPart(g, i);
				}

				l = !this.OptionalPart.GetBer();
				if (!l) {
					i = this.OptionalPart.ReadElement(g, i);
				}

				i = this.TrailingPart.ReadElement(g, i);
				l = this.TrailingPart.IsDone;
				if (!l) {
					k = i;
				} else {
					i = this.SkipEndMarker(g, i);
					k = i;
				}
			}

			return k;
		}

		private void MarkOptionalPart(byte[] g, int i) {
			// Peeks at the next tag byte without moving i. A byte of 1 marks the optional element
			// present and anything else marks it absent, so a byte of 4 goes straight to
			// TrailingPart.
			bool k = !(ReadUnsignedByte(g, i) == 1);
			if (!k) {
				this.OptionalPart.SetBer(true);
			} else {
				this.OptionalPart.SetBer(false);
			}

			OptionalExtensionSequence m = this;
			bool l = true;
			m.headerState.h = l;
		}

		internal sealed class LockHolder {
			internal System.Threading.ReaderWriterLock Lock;
			internal LockHolder() {
			}
		}
	}

	internal sealed class ExtensionCollection : SegmentGroup {
		public ExtensionCollection() {
			Tag = 48;
		}

		public override void Encode(BerStream g) {
			BerStream i = new BerStream();
			// The first child that is not an OptionalExtensionSequence aborts with error 222, and
			// g is left unwritten because only the private stream has been filled.
			for (int k = 0; k < Children.Y(); k++) {
				bool l = Children.x(k) is OptionalExtensionSequence;
				if (!l) {
					throw new CodecException(222, "Type validation error in Extensions.");
				}

				((OptionalExtensionSequence)Children.x(k)).Encode(i);
			}

			i.SetTag(Tag);
			g.WriteSegment(i.BuildEncoded());
		}

		/// <summary>
		/// Returns the same element type that Encode insists on for every child.
		/// </summary>
		protected internal override Asn1Element CreateItem() {
			return new OptionalExtensionSequence();
		}
		internal static bool IsDigitChar(char c, int key1, int key2)
		{
			return char.IsDigit(c);
		}
	}

	internal sealed class SubjectAltNameCollection : SegmentGroup {
		public SubjectAltNameCollection() {
			Tag = 48;
		}

		public override void Encode(BerStream g) {
			BerStream i = new BerStream();
			// As in ExtensionCollection, a child of any other type throws error 222 before
			// anything reaches g.
			for (int k = 0; k < Children.Y(); k++) {
				bool l = Children.x(k) is SubjectAltNameExtension;
				if (!l) {
					throw new CodecException(222, "Type validation error in Extensions.");
				}

				((SubjectAltNameExtension)Children.x(k)).Encode(i);
			}

			i.SetTag(Tag);
			g.WriteSegment(i.BuildEncoded());
		}

		protected internal override Asn1Element CreateItem() {
			return new SubjectAltNameExtension();
		}
	}

	internal sealed partial class SubjectAltNameExtension : Asn1Element {
		internal string Text = "";
		internal int TagType = 0;
		public SubjectAltNameExtension() {
			Tag = 160;
		}

		public override void Encode(BerStream g) {
			BerStream i = new BerStream();
			i.SetTag(Tag);
			// Only the low four bits of the tag select the form. Tag 135 (0x87) gives 7; the
			// constructor's tag 160 gives 0, which Encode rejects.
			this.TagType = Tag & 15;
			string[] k;
			byte[] l;
			int m = Tag & 15;
			switch (m) {
			case 1:
			case 2:
			case 6:
				i.WriteRawBytes(EncodingUtilities.EncodeUtf8(Text));
				break;
			case 7:
				// Form 7 needs exactly four dot-separated parts, each reduced to one byte by
				// masking with 255; any other count throws.
				k = Asn1Codec.PemEncodingHelper.SplitDefault(Text, ".");
				bool n = k.Length == 4;
				if (!n) {
					throw new CodecException(Text + " not supported");
				}

				l = new byte[4];
				l[0] = (byte)(GcmState.w<string>(k[0], 780, 800) & 255);
				l[1] = (byte)(GcmState.w<string>(k[1], 445, 401) & 255);
				l[2] = (byte)(GcmState.w<string>(k[2], 903, 939) & 255);
				l[3] = (byte)(GcmState.w<string>(k[3], 100, 72) & 255);
				i.WriteRawBytes(l);
				break;
			case 0:
			case 8:
			default:
				throw new CodecException("SubjectAltName:" + Tag + " not supported.");
			}

			g.WriteSegment(i.BuildEncoded());
		}

		/// <summary>
		/// The first byte's low four bits choose a helper element, which reads the whole element;
		/// this object then copies the helper's text and lengths. If i is past the end or the
		/// helper is incomplete, the starting position is returned, so nothing counts as consumed.
		/// </summary>
		public override int ReadElement(byte[] g, int i) {
			int k;
			Asn1Element l;
			int m;
			byte[] n;
			int o, q;
			bool s = i < g.Length;
			if (!s) {
				q = i;
			} else {
				k = i;
				l = null;
				m = ReadUnsignedByte(g, i) & 15;
				this.TagType = m;
				int u = m;
				switch (u) {
				case 0:
					l = new ContentTypeExtension();
					break;
				case 1:
					l = new LongSegment();
					break;
				case 2:
					l = new LongSegment();
					break;
				case 6:
					l = new LongSegment();
					break;
				case 7:
					l = new NumericTextSegment();
					break;
				default:
					throw new CodecException("SubjectAltName:" + m + " not supported.");
				}

				// Keeps the form number plus the 128 class bit, so a read byte of 0xA0 leaves Tag
				// as 128, while the helper gets the full byte as its tag.
				Tag = m | 128;
				l.SetTag(ReadUnsignedByte(g, i));
				i = l.ReadElement(g, i);
				s = l.IsDone;
				if (!s) {
					q = k;
				} else {
					// The m != 0 test comes first so the cast to ContentTypeExtension happens only
					// for form 0. A form-0 value with this identifier keeps inner bytes up to the
					// first zero, so bytes 61 62 00 give two characters; other form-0 values fall
					// to plain text decoding.
					s = m != 0 || !ObjectStack.AreStringsEqual<string, string>(((ContentTypeExtension)l).ObjectIdentifier.OidText, "1.3.6.1.4.1.311.20.2.3", 794, 868);
					if (!s) {
						n = ((ContentTypeExtension)l).Content.Inner.Value;
						o = 0;
						while (o < n.Length && n[o] != 0) {
							o++;
						}

						Text = Asn1Codec.PemEncodingHelper.DecodeRangeDefault(n, 0, o);
					} else {
						s = !(m == 7);
						if (!s) {
							// An address must be exactly four bytes; each is masked to 0–255 and
							// joined with dots, so bytes 10 0 0 1 give the text 10.0.0.1.
							s = l.Value.Length == 4;
							if (!s) {
								throw new CodecException(446, "Error decoding.");
							}

							SubjectAltNameExtension ag = this;
							object[] v = new object[7];
							v[0] = l.Value[0] & 255;
							v[1] = ".";
							v[2] = l.Value[1] & 255;
							v[3] = ".";
							v[4] = l.Value[2] & 255;
							v[5] = ".";
							v[6] = l.Value[3] & 255;
							ag.Text = BreakException2.JoinParts(v, 2, 'V');
						} else {
							Text = Asn1Codec.PemEncodingHelper.DecodeDefault(l.Value);
						}
					}

					// The lengths come from the helper, since this method reads no header itself.
					HeaderLength = l.HeaderLength;
					Length = l.Length;
					i = this.SkipEndMarker(g, i);
					q = i;
				}
			}

			return q;
		}
	}

	internal sealed class ContentTypeExtension : Asn1Element {
		internal Asn1ObjectIdElement ObjectIdentifier = new Asn1ObjectIdElement();
		/// <summary>
		/// Content always uses tag 160; its inner element type is chosen only while reading.
		/// </summary>
		internal ContentWrapper Content = new ContentWrapper(160);

		public ContentTypeExtension() {
			Tag = 48;
		}

		public override void Encode(BerStream g) {
			BerStream i = new BerStream();
			ObjectIdentifier.Encode(i);
			this.Content.Encode(i);
			i.SetTag(Tag);
			g.WriteSegment(i.BuildEncoded());
		}

		protected internal override int ReadValue(byte[] g, int i) {
			i = ObjectIdentifier.ReadElement(g, i);
			int m;
			bool n = ObjectIdentifier.IsDone;
			if (!n) {
				m = i;
			} else {
				// The identifier read first decides the inner element. On this match the content
				// is read as a TaggedSegment, whose value SubjectAltNameExtension later cuts at
				// the first zero byte.
				n = !ObjectStack.AreStringsEqual<string, string>(ObjectIdentifier.OidText, "1.3.6.1.4.1.311.20.2.3", 858, 804);
				if (!n) {
					i = this.Content.ReadWithContext(g, i, new TaggedSegment());
					n = this.Content.IsDone;
					if (!n) {
						return i;
					}
				} else {
					// The second recognised identifier reads its content as a NumericTextSegment.
					n = !ObjectStack.AreStringsEqual<string, string>(ObjectIdentifier.OidText, "1.3.6.1.4.1.311.25.1", 400, 494);
					if (!n) {
						i = this.Content.ReadWithContext(g, i, new NumericTextSegment());
						n = this.Content.IsDone;
						if (!n) {
							return i;
						}
					} else {
						// Any other identifier has its value read as it stands, so decoding goes on
						// after it; SubjectAltNameExtension decodes it as plain text.
						i = this.Content.ReadWithContext(g, i, new Asn1ConstructedElement());
						n = this.Content.IsDone;
						if (!n) {
							return i;
						}
					}
				}

				// An identifier whose content is still incomplete returns early and skips the
				// end-marker step.
				i = this.SkipEndMarker(g, i);
				m = i;
			}

			return m;
		}
	}

	internal sealed class ExtKeyUsageCollection : SegmentGroup {
		public ExtKeyUsageCollection() {
			Tag = 48;
		}

		public override void Encode(BerStream g) {
			BerStream i = new BerStream();
			// Only object identifiers are accepted; any other child throws error 222 before g is
			// written.
			for (int k = 0; k < Children.Y(); k++) {
				bool l = Children.x(k) is Asn1ObjectIdElement;
				if (!l) {
					throw new CodecException(222, "Type validation error in ExtKeyUsage.");
				}

				((Asn1ObjectIdElement)Children.x(k)).Encode(i);
			}

			i.SetTag(Tag);
			g.WriteSegment(i.BuildEncoded());
		}

		/// <summary>
		/// Returns an object identifier element, the only child type Encode accepts.
		/// </summary>
		protected internal override Asn1Element CreateItem() {
			return new Asn1ObjectIdElement();
		}
	}

	/// <summary>
	/// Adds nothing to NumericTextSegment and differs from it only by type.
	/// </summary>
	internal sealed class ReaderExtension : NumericTextSegment {
		public ReaderExtension() {
		}
	}

	/// <summary>
	/// Like RawExtension, an empty subclass of PssSignatureEncoder with no behaviour of its own.
	/// </summary>
	internal sealed class PlainExtension : PssSignatureEncoder {
		public PlainExtension() {
		}
	}
}
