/*
 * Parses enveloped content from a byte stream and reports each recipient found in it. Fdd.r reads
 * input in 4096-byte blocks; if FdR.H accepts the first block, every block goes through one FdF,
 * which packs groups of four table values into up to three bytes. Feed then hands the bytes to the
 * parser in context.x and keeps any bytes it did not consume for the next call. Once context.x.o.b
 * is a ROX whose t.P is true, ReadRecipientInfos builds serial and subject text for each recipient
 * and passes them to the handler. Fdg separately copies every write to an inner stream and to a
 * listener.
 */
using System;
using System.Collections;
using System.IO;

namespace kwo170n {
	internal sealed class FdF {
		private static sbyte[] decodeTable;
		private static int decodeTableLength;
		static FdF() {
			// Indexed by input byte value; negative entries mark bytes to skip, and 99 marks the
			// padding position used in the byte-count choice.
			decodeTable = new sbyte[128] {
				-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
				-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
				-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 62, -1, -1, -1, 63,
				52, 53, 54, 55, 56, 57, 58, 59, 60, 61, -1, -1, -1, 99, -1, -1,
				-1, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14,
				15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, -1, -1, -1, -1, -1,
				-1, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40,
				41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 0, 0, 0, 0, 0
			};
			decodeTableLength = decodeTable.Length;
		}
		/// <summary>
		/// quad and quadCount persist between calls to v, so a group split across two input blocks
		/// is completed on the next call.
		/// </summary>
		private sbyte[] quad = new sbyte[4];
		private int quadCount = 0;
		public FdF() {
		}
		public byte[] v(byte[] data, int offset, int end) {
			ByteArrayBuilder output = new ByteArrayBuilder();
			int index = offset;
			while (index < end) {
				while (quadCount < 4) {
					if (index >= end) {
						// Input ran out mid-group: the partial group stays in quad for the next
						// call and only the bytes of complete groups are returned.
						return output.D();
					}
					// Bytes at or above the table length, or with a negative entry, are skipped
					// without filling a slot.
					if (data[index] < decodeTableLength && decodeTable[data[index]] >= 0) {
						quad[quadCount++] = decodeTable[data[index]];
					}
					index++;
				}
				// If quad[3] is 99 and quad[2] is 99, one byte is written; if only quad[3] is 99,
				// two bytes; otherwise three.
				int byteCount = quad[3] == 99 ? quad[2] == 99 ? 1 : 2 : 3;
				switch (byteCount) {
				case 1:
					output.r((byte)((quad[0] << 2 | quad[1] >> 4) & 255));
					break;
				case 2:
					output.r((byte)((quad[0] << 2 | quad[1] >> 4) & 255));
					output.r((byte)((quad[1] << 4 | quad[2] >> 2) & 255));
					break;
				case 3:
					// Worked example: quad {19,22,5,46} gives (76|1)=77, (352|1)&255=97 and
					// (320|46)&255=110.
					output.r((byte)((quad[0] << 2 | quad[1] >> 4) & 255));
					output.r((byte)((quad[1] << 4 | quad[2] >> 2) & 255));
					output.r((byte)((quad[2] << 6 | (byte)quad[3]) & 255));
					break;
				}
				quadCount = 0;
			}
			return output.D();
		}
	}
	internal sealed class Fdg : StreamWrapperBase {
		private StreamWrapperBase inner;
		private Hw.aai target;
		public Fdg(StreamWrapperBase inner, FdB listener, string name) {
			target = new Hw.aai();
			// One-byte scratch buffer reused by every single-byte write, so the listener gets the
			// same array on each call.
			e = new byte[1];
			target.Q = listener;
			w = name;
			this.inner = inner;
		}
		public override void jY(int value) {
			if (inner != null) {
				inner.jY(value);
			}
			if (target.Q != null) {
				// Only the low 8 bits of value are forwarded, so 300 reaches the listener as 44.
				e[0] = (byte)(value & 255);
				target.Q.a(w, e, 0, 1);
			}
		}
		public override void jY(byte[] buffer) {
			// Routes whole-array writes through ck so the inner stream and the listener see the
			// same bytes.
			ck(buffer, 0, buffer.Length);
		}
		public override void ck(byte[] buffer, int offset, int count) {
			if (inner != null) {
				inner.ck(buffer, offset, count);
			}
			if (target.Q != null) {
				target.Q.a(w, buffer, offset, count);
			}
		}
		/// <summary>
		/// Flush and close reach only the inner stream; the listener is not told.
		/// </summary>
		public override void bV() {
			if (inner != null) {
				inner.bV();
			}
		}
		public override void bF() {
			if (inner != null) {
				inner.bF();
			}
		}
	}
	internal sealed class Fdd {
		private byte[] pending;
		protected internal Hashtable t;
		private RSj.ahz context;
		internal Fdd(Fdp handler) {
			pending = new byte[0];
			// Maps attribute identifiers to the short labels used when building subject text;
			// identifiers not listed here keep their dotted form.
			t = new Hashtable();
			context.K = handler;
			context.x = new ROi();
			HashtableProxy.w(t, "1.2.840.113549.1.9.1", "E");
			HashtableProxy.w(t, "2.5.4.3", "CN");
			HashtableProxy.w(t, "2.5.4.6", "C");
			HashtableProxy.w(t, "2.5.4.7", "L");
			HashtableProxy.w(t, "2.5.4.8", "S");
			HashtableProxy.w(t, "2.5.4.9", "STREET");
			HashtableProxy.w(t, "2.5.4.10", "O");
			HashtableProxy.w(t, "2.5.4.11", "OU");
			HashtableProxy.w(t, "2.5.4.12", "T");
			HashtableProxy.w(t, "2.5.4.17", "PostalCode");
		}
		public void r(string name, StreamWrapperBase input) {
			FdF decoder = null;
			bool firstBlock = true;
			int count;
			byte[] buffer = new byte[4096];
			try {
				while ((count = input.jR(buffer)) > 0) {
					if (firstBlock) {
						// Only the first block decides whether decoding applies; later blocks are
						// never checked again.
						if (FdR.H(buffer, 0, count)) {
							decoder = new FdF();
						}
						firstBlock = false;
					}
					byte[] data = buffer;
					if (decoder != null) {
						data = decoder.v(buffer, 0, count);
						count = data.Length;
					}
					Feed(data, 0, count);
					// Stops reading as soon as the parsed object reaches this state, so input
					// after that point is left unread.
					if (context.x.o.b is ROX && ((ROX)context.x.o.b).t.P) {
						ReadRecipientInfos();
						break;
					}
				}
			} catch (IOException ex) {
				// Only IOException is wrapped here; other exceptions pass through unchanged.
				throw new CodedException(ex);
			}
		}
		private void ReadRecipientInfos() {
			try {
				ROX envelope = (ROX)context.x.o.b;
				// Any content type other than this identifier is rejected with code 193.
				if (!StringEqualsProxy.Q<string, string>(((ObjectIdentifierElement)envelope.K.R).R, "1.2.840.113549.1.7.1", 581, 639)) {
					throw new CodedException(193, "Unrecognized encrypted content type.");
				}
				if (envelope.t.f() == 0) {
					throw new CodedException(192, "No RecipientInfos specified!");
				}
				for (int i = 0; i < envelope.t.f(); i++) {
					ROa recipient = (ROa)envelope.t.L(i);
					byte[] serialBytes = recipient.j.A.t as byte[];
					string serial = ResultColumn.F<string>(new Asn1Codec.BigNumber(1, serialBytes).vi(16), 8, '5');
					// When aR.h gives an odd result for serial, a "0" is added in front through
					// TwoPartConcatProxy.B.
					serial = aR.h<string>(serial, '\u0381', 'Ϥ') % 2 == 1 ? TwoPartConcatProxy.B<string, string>("0", serial, 'ē', 259) : serial;
					ObjectVector issuer = recipient.j.h.v.K as ObjectVector;
					string subject = "";
					for (int n = 0; n < issuer.v(); n++) {
						ObjectVector attributes = ((RelativeDistinguishedNameElement)issuer.r(n)).K as ObjectVector;
						for (int s = 0; s < attributes.v(); s++) {
							AttributeTypeAndValueElement attribute = (AttributeTypeAndValueElement)attributes.r(s);
							string oid = attribute.q.R;
							string value;
							// Universal tag 30 (BMPString) values are read as UTF-16 big-endian;
							// any other tag is read with TextByteUtil.Hi.
							if (attribute.V.x == 30) {
								value = TextByteUtil.BO(attribute.V.t, "UTF-16BE");
							} else {
								value = TextByteUtil.Hi(attribute.V.t);
							}
							if (HashtableProxy.i(t, oid) != null) {
								oid = (string)HashtableProxy.i(t, oid);
							}
							// The new attribute text is passed to FL.t together with the earlier
							// subject, which gets a "\r\n" prefix when aR.h on it is above zero.
							subject = FL.t<string, string, string, string>(oid, "=", value, aR.h<string>(subject, 'ȕ', 'ɰ') > 0 ? TwoPartConcatProxy.B<string, string>("\r\n", subject, 'ͧ', 887) : subject, 669, 'ˉ');
						}
					}
					context.K.YR(subject, serial, envelope.K.K.x.R);
				}
			} catch (Exception ex) {
				string message = TwoPartConcatProxy.B<string, string>("Unable to decrypt message: get recipient info - ", CodedException.P(ex), 'ˀ', 720);
				// Every failure becomes an Fdw with code 192; an inner CodedException's own code
				// is added to the message.
				if (ex is CodedException) {
					message = string.Concat(new object[] { message, " (Code ", ((CodedException)ex).T(), ")" });
				}
				throw new Fdw(192, message);
			}
		}
		private int Feed(byte[] data, int offset, int count) {
			byte[] combined = new byte[pending.Length + count];
			RMO.y(pending, 0, combined, 0, pending.Length);
			RMO.y(data, offset, combined, pending.Length, count);
			// Ye parses from offset 0 and returns how many bytes it used. Example: 3 pending and
			// 10 new bytes give 13; if 8 are used, 5 become the new pending.
			int consumed = context.x.Ye(combined, 0);
			pending = new byte[combined.Length - consumed];
			RMO.y(combined, consumed, pending, 0, combined.Length - consumed);
			return consumed;
		}
	}
}
