/*
 * Reads and writes ASN.1 BER encodings held in byte arrays. For decoding, Position walks Buffer up
 * to Length, and ReadHeader loads Identifier, ContentLength and IsIndefinite before each read.
 * SeekToIndex skips whole elements to reach the n-th one, and the sub-codec methods wrap an
 * element's content in a new BerCodec, either copied or, through OpenConstructed, sharing the
 * parent's array. For encoding, the Write methods append identifier-length-content triples to
 * output, and EncodeValue wraps that output in this codec's tag using a definite or indefinite
 * length. Only the parameterless constructor and Reset create output, so the byte-array
 * constructors give codecs meant for reading.
 */
using System;using System.Collections;using System.IO;using System.Text;
namespace Asn1Codec
{
	internal sealed class BerCodec
	{
		/// <summary>
		/// Codes carried by every PgpException thrown here; HasMoreElements and the Try methods
		/// turn a chosen code, usually NoDataCode, into "nothing left" instead of an error.
		/// </summary>
		public const int ErrorEncodingCode = 445;

		public const int ErrorDecodingCode = 446;

		public const int NoDataCode = 447;

		/// <summary>
		/// ReadHeader raises this code with the literal 305 when it meets a multi-byte tag number.
		/// </summary>
		public const int UnsupportedVersionCode = 305;

		public const int BooleanTag = 1;

		public const int IntegerTag = 2;

		public const int BitStringTag = 3;

		public const int OctetStringTag = 4;

		public const int NullTag = 5;

		public const int ObjectIdentifierTag = 6;

		public const int EnumeratedTag = 10;

		public const int Utf8StringTag = 12;

		/// <summary>
		/// BeginSequence and BeginSet write 48 and 49, which are SequenceTag 16 and SetOfTag 17
		/// with ConstructedBit 32 added.
		/// </summary>
		public const int SequenceTag = 16;

		public const int SetOfTag = 17;

		public const int PrintableStringTag = 19;

		public const int Ia5StringTag = 22;

		public const int UtcTimeTag = 23;

		public const int GeneralizedTimeTag = 24;

		/// <summary>
		/// ReadLength treats identifier 0 followed by length 0 as the end-of-content pair that
		/// closes an indefinite-length element; bit 0x20 is ignored in both bytes.
		/// </summary>
		public const int EndOfContentTag = 0;

		public const int ApplicationClassBits = 64;

		public const int ContextClassBits = 128;

		public const int PrivateClassBits = 192;

		public const int UniversalClassBits = 0;

		public const int ConstructedBit = 32;

		public const int ContinuationBit = 128;

		public const int LongTagMarker = 30;

		/// <summary>
		/// If all five low bits of an identifier are set, the tag number continues in later bytes;
		/// ReadHeader rejects that form.
		/// </summary>
		public const int TagNumberMask = 31;

		public const int LongFormFlag = 128;

		internal const int NotFoundValue = -1;

		internal const int ByteMask = 255;

		private const int IntSize = 4;

		private const int LengthSize = 4;

		private const int LongSize = 8;

		/// <summary>
		/// Reads are bounded by Length, not Buffer.Length, so a child from OpenConstructed can
		/// share this array and still stop at its own content end.
		/// </summary>
		protected internal byte[] Buffer = BufferDefaults.v;

		protected internal int Position = 0;

		/// <summary>
		/// Start of the element reached by the last SeekToIndex, so a later seek to the same or a
		/// higher index resumes from here instead of rescanning from byte 0.
		/// </summary>
		private int indexStart = 0;

		protected internal int Length = 0;

		protected internal int Identifier = 0;

		/// <summary>
		/// Content byte count from the last definite-length header; it keeps its old value after an
		/// indefinite or end-of-content header.
		/// </summary>
		protected internal int ContentLength = 0;

		protected internal bool IsIndefinite = false;

		/// <summary>
		/// Copied from the parent's IsIndefinite when a child is made. It lets HasMoreElements skip
		/// its bounds check and makes SkipIndefiniteTerminator step over the closing 00 00.
		/// </summary>
		protected internal bool IsNested = false;

		protected internal bool IsEndOfContent = false;

		/// <summary>
		/// Identifier written in front of output by EncodeValue and WriteDecoderContent; 0 means
		/// the output is emitted without a wrapper.
		/// </summary>
		private int tag = 0;

		/// <summary>
		/// Null in codecs built from a byte array, so the Write methods need a codec from the
		/// parameterless constructor or one that has been Reset.
		/// </summary>
		private StreamHelper output = null;

		protected internal BerCodec Parent = null;

		internal bool LengthDefinite = true;

		/// <summary>
		/// Set only by WriteEncoded, and only to a positive value; any positive value makes
		/// EncodeValue choose the indefinite-length form.
		/// </summary>
		internal int HeaderOffset = 0;

		private Support.ParseState indexState = new Support.ParseState();

		/// <summary>
		/// Used by OpenConstructed, which narrows Length afterwards for definite-length content.
		/// </summary>
		internal BerCodec(byte[] f, int n, BerCodec p) {
			this.Buffer = f;
			this.tag = n;
			this.IsNested = p.IsIndefinite;
			this.Length = f.Length;
			this.Parent = p;
		}

		internal BerCodec(byte[] f, int n) {
			this.Buffer = f;
			this.tag = n;
			this.Length = f.Length;
		}

		internal BerCodec(byte[] f) {
			this.Buffer = f;
			this.Length = f.Length;
		}

		/// <summary>
		/// Clears read and write state. LengthDefinite, HeaderOffset, IsIndefinite, IsNested and
		/// IsEndOfContent keep their values.
		/// </summary>
		internal void Reset() {
			this.output = new StreamHelper();
			this.Buffer = BufferDefaults.v;
			this.tag = 0;
			this.Parent = null;
			this.Position = 0;
			this.indexStart = 0;
			this.indexState.k = 0;
			this.Length = 0;
			this.Identifier = 0;
			this.ContentLength = 0;
		}

		internal int GetTag() {
			return this.tag;
		}

		internal int GetIdentifier() {
			return this.Identifier;
		}

		/// <summary>
		/// Grows the buffer by copying. Position is left alone, so reading continues where it
		/// stopped. For example, Length 3 plus 2 new bytes gives a 5-byte array. Null counts as
		/// empty.
		/// </summary>
		internal void AppendBytes(byte[] f) {
			if (f == null) {
				f = new byte[0];
			}
			byte[] array = this.Buffer;
			this.Length += f.Length;
			this.Buffer = new byte[this.Length];
			Array.Copy(array, this.Buffer, array.Length);
			Array.Copy(f, 0, this.Buffer, array.Length, f.Length);
		}

		internal bool IsAtEnd() {
			return !this.HasMoreElements();
		}

		/// <summary>
		/// Peeks by parsing the next header and then restoring Position, ContentLength and
		/// Identifier; IsIndefinite and IsEndOfContent stay as the peek left them. For a definite
		/// element it is true only if the whole content is present: with Position 2 after the
		/// header, ContentLength 3 and a 5-byte buffer, 2+3-1=4&lt;5 gives true.
		/// </summary>
		protected internal bool HasMoreElements() {
			int num = this.Position;
			int num2 = this.ContentLength;
			int num3 = this.Identifier;
			bool result;
			try {
				if (this.Position >= this.Length) {
					result = false;
				}
				else {
					this.ReadHeader();
					if (this.IsEndOfContent) {
						result = false;
					}
					else {
						if (this.IsNested) {
							result = true;
						}
						else {
							result = (this.Position + this.ContentLength - 1 < this.Buffer.Length);
						}
					}
				}
			}
			catch (PgpException ex) {
				// Running out of bytes mid-header means no further element; every other decoding
				// error is rethrown.
				if (ex.r() == NoDataCode) {
					result = false;
				}
				else {
					throw ex;
				}
			}
			this.Position = num;
			this.ContentLength = num2;
			this.Identifier = num3;
			return result;
		}

		/// <summary>
		/// Drops the bytes already read. For example, Length 10 at Position 4 leaves a 6-byte
		/// buffer with Position 0. indexStart is not adjusted.
		/// </summary>
		internal void DiscardConsumed() {
			this.Length -= this.Position;
			byte[] array = this.Buffer;
			this.Buffer = new byte[this.Length];
			Array.Copy(array, this.Position, this.Buffer, 0, this.Length);
			this.Position = 0;
		}

		/// <summary>
		/// Replaces the buffer with the content of the next element and clears the seek cache, so
		/// indexes then count the element's children.
		/// </summary>
		internal void ExtractContent() {
			this.ReadHeader();
			if (this.Position + this.ContentLength > this.Buffer.Length) {
				throw new PgpException(NoDataCode, "No more data.");
			}
			byte[] array = new byte[this.ContentLength];
			Array.Copy(this.Buffer, this.Position, array, 0, this.ContentLength);
			this.Buffer = array;
			this.Length = this.ContentLength;
			this.Position = (this.indexStart = (this.indexState.k = 0));
		}

		/// <summary>
		/// Each arc is masked to 32 unsigned bits, so an arc stored as -1 prints as 4294967295.
		/// </summary>
		internal static string FormatObjectId(int[] f) {
			StringBuilder stringBuilder = new StringBuilder();
			int num = f.Length;
			for (int i = 0; i < num; i++) {
				stringBuilder.Append(4294967295L & (long)f[i]);
				if (i != num - 1) {
					stringBuilder.Append('.');
				}
			}
			string result = stringBuilder.ToString();
			return result;
		}

		/// <summary>
		/// With the seek cache at 0, as this method leaves it, SeekToIndex(1) stops just past the
		/// first element. Bytes 0 up to indexStart are then that element's full encoding.
		/// DiscardConsumed removes them, so the next call returns the following element.
		/// </summary>
		internal byte[] ReadEncodedBytes() {
			byte[] result;
			if (this.HasMoreElements()) {
				this.SeekToIndex(1);
				byte[] array = new byte[this.indexStart];
				Array.Copy(this.Buffer, 0, array, 0, array.Length);
				this.DiscardConsumed();
				this.indexStart = this.Position;
				this.indexState.k = 0;
				this.Identifier = 0;
				this.ContentLength = 0;
				this.tag = 0;
				result = array;
			}
			else {
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Returns null when no complete element remains; otherwise returns a child over a copy of
		/// the next element's content, tagged with its identifier.
		/// </summary>
		internal BerCodec TryOpenSub() {
			BerCodec codec;
			if (!this.HasMoreElements()) {
				codec = null;
			}
			else {
				codec = new BerCodec(this.ReadContent(), this.Identifier);
			}
			return codec;
		}

		internal BerCodec OpenSub() {
			BerCodec result = new BerCodec(this.ReadContent(), this.Identifier);
			return result;
		}

		internal BerCodec OpenSubAt(int f) {
			BerCodec result = new BerCodec(this.ReadContentAt(f), this.Identifier);
			return result;
		}

		/// <summary>
		/// n is an error code that means "absent": a PgpException with that code gives null, and
		/// any other propagates.
		/// </summary>
		internal BerCodec TryOpenSubAt(int f, int n) {
			try {
				byte[] array = this.TryReadContentAt(f, n);
				if (array == null) {
					return null;
				}
				return new BerCodec(array, this.Identifier);
			}
			catch (PgpException ex) {
				if (ex.r() != n) {
					throw ex;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null when the index lies at or past the end of the buffer.
		/// </summary>
		internal BerCodec GetSubAt(int f) {
			this.SeekToIndex(f);
			BerCodec result;
			if (this.Position >= this.Buffer.Length) {
				result = null;
			}
			else {
				result = new BerCodec(this.ReadContent(), this.Identifier);
			}
			return result;
		}

		internal int ReadIntAt(int f) {
			this.SeekToIndex(f);
			return this.ReadInteger();
		}

		/// <summary>
		/// Decodes big-endian two's complement. Extra leading bytes beyond four must be zero and
		/// are skipped. The sign comes from the first remaining byte: FF 7F starts at -1, and
		/// (-1&lt;&lt;8|0xFF)&lt;&lt;8|0x7F gives -129.
		/// </summary>
		internal int ReadInteger() {
			this.ReadHeader();
			if (this.ContentLength > 4) {
				for (int i = 0; i < this.ContentLength - 4; i++) {
					if (this.ReadByte() != 0) {
						throw new PgpException(ErrorDecodingCode, "Error decoding.");
					}
				}
			}
			int num = ((this.PeekByte() & 128) == 0) ? 0 : -1;
			for (int j = 0; j < Math.Min(this.ContentLength, 4); j++) {
				num = (num << 8 | this.ReadByte());
			}
			return num;
		}

		/// <summary>
		/// Accepts up to five bytes only when the first is a zero pad. 00 FF FF FF FF builds int
		/// -1, which the mask turns into 4294967295.
		/// </summary>
		internal long ReadUInt32At(int f) {
			this.SeekToIndex(f);
			this.ReadHeader();
			int num = this.PeekByte();
			if (this.ContentLength > 5 || (this.ContentLength == 5 && num != 0)) {
				throw new PgpException(ErrorDecodingCode, "Error decoding.");
			}
			int num2 = ((num & 128) == 0) ? 0 : -1;
			for (int i = 0; i < this.ContentLength; i++) {
				num2 = (num2 << 8 | this.ReadByte());
			}
			return (long)num2 & 4294967295L;
		}

		/// <summary>
		/// Has no length check. With more than four bytes the earlier ones shift out, and only the
		/// low 32 bits survive the mask.
		/// </summary>
		internal long ReadUInt32Lenient(int f) {
			this.SeekToIndex(f);
			this.ReadHeader();
			int num = this.PeekByte();
			int num2 = ((num & 128) == 0) ? 0 : -1;
			for (int i = 0; i < this.ContentLength; i++) {
				num2 = (num2 << 8 | this.ReadByte());
			}
			return (long)num2 & 4294967295L;
		}

		/// <summary>
		/// Same rule as ReadUInt32At at 64 bits: up to nine bytes, the ninth allowed only as a
		/// leading zero.
		/// </summary>
		internal long ReadInt64(int f) {
			this.SeekToIndex(f);
			this.ReadHeader();
			int num = this.PeekByte();
			if (this.ContentLength > 9 || (this.ContentLength == 9 && num != 0)) {
				throw new PgpException(ErrorDecodingCode, "Error decoding.");
			}
			long num2 = ((num & 128) == 0) ? 0L : -1L;
			for (int i = 0; i < this.ContentLength; i++) {
				num2 = (num2 << 8 | (long)this.ReadByte());
			}
			return num2;
		}

		internal byte[] ReadContentAt(int f) {
			this.SeekToIndex(f);
			byte[] array = this.ReadContent();
			return array;
		}

		/// <summary>
		/// Returns null when the index is past Length or when decoding fails with code n.
		/// </summary>
		internal byte[] TryReadContentAt(int f, int n) {
			try {
				this.SeekToIndex(f);
				if (this.Position >= this.Length) {
					return null;
				}
				return this.ReadContent();
			}
			catch (PgpException ex) {
				if (ex.r() != n) {
					throw ex;
				}
			}
			return null;
		}

		/// <summary>
		/// The child shares Buffer and starts at this element's content. A definite length caps the
		/// child's Length at the content end. An indefinite child keeps the full length and stops
		/// at the end-of-content pair.
		/// </summary>
		protected internal BerCodec OpenConstructed() {
			this.ReadHeader();
			BerCodec codec = new BerCodec(this.Buffer, this.Identifier, this);
			codec.Position = this.Position;
			if (!this.IsIndefinite) {
				codec.Length = this.Position + this.ContentLength;
			}
			return codec;
		}

		/// <summary>
		/// Requires the child to have no elements left. A nested child then skips the two
		/// terminator bytes and hands its Position to the parent, so the parent continues after the
		/// whole constructed element.
		/// </summary>
		protected internal void SkipIndefiniteTerminator() {
			if (!this.IsAtEnd()) {
				throw new PgpException(ErrorDecodingCode, "Error decoding.");
			}
			if (this.IsNested) {
				this.Position += 2;
			}
			if (this.Parent != null) {
				this.Parent.Position = this.Position;
			}
		}

		/// <summary>
		/// Definite content is copied out and consumed. Indefinite content is accepted only for
		/// constructed elements, and is rebuilt by concatenating the contents of the inner
		/// elements.
		/// </summary>
		internal byte[] ReadContent() {
			this.ReadHeader();
			byte[] result;
			if (!this.IsIndefinite) {
				if (this.Position + this.ContentLength > this.Buffer.Length) {
					throw new PgpException(NoDataCode, "No more data.");
				}
				byte[] array = new byte[this.ContentLength];
				Array.Copy(this.Buffer, this.Position, array, 0, this.ContentLength);
				this.Position += this.ContentLength;
				result = array;
			}
			else {
				if ((this.Identifier & 32) == 0) {
					throw new PgpException(ErrorDecodingCode, "Error decoding.");
				}
				// An indefinite header is exactly two bytes (identifier, 0x80), so stepping back 2
				// lets OpenConstructed re-read it and learn the identifier.
				this.Position -= 2;
				BerCodec codec = this.OpenConstructed();
				ByteBuffer3 buffer = new ByteBuffer3();
				while (!codec.IsAtEnd()) {
					buffer.K(codec.ReadContent());
				}
				codec.SkipIndefiniteTerminator();
				result = buffer.r();
			}
			return result;
		}

		/// <summary>
		/// Needs exactly four content bytes; each is masked to 0..255 and joined with dots.
		/// </summary>
		internal string ReadIpAddressAt(int f) {
			byte[] array = this.ReadContentAt(f);
			if (array.Length != 4) {
				throw new PgpException(ErrorDecodingCode, "Error decoding.");
			}
			return (string)TextValue2.JoinStrings(new object[] {
				array[0] & 255, ".",
				array[1] & 255, ".",
				array[2] & 255, ".",
				array[3] & 255
			}, 152, '\u0089');
		}

		/// <summary>
		/// The first content byte holds the count of unused bits and must be 0..7; it stays in the
		/// returned array.
		/// </summary>
		internal byte[] ReadBitString() {
			byte[] array = this.ReadContent();
			if (array.Length == 0 || array[0] > 7) {
				throw new PgpException(ErrorDecodingCode, "Error decoding.");
			}
			return array;
		}

		internal int[] ReadObjectIdAt(int f) {
			this.SeekToIndex(f);
			return this.DecodeObjectIdArray();
		}

		internal string ReadObjectIdString() {
			return BerCodec.FormatObjectId(this.DecodeObjectIdArray());
		}

		/// <summary>
		/// Reads base-128 subidentifiers whose high bit marks continuation; slot 0 is kept for
		/// splitting the first one by 40. Content 2A 86 48 yields 42 → 1 and 2, then
		/// (6&lt;&lt;7)+0x48 = 840, giving [1,2,840]. Empty content returns [0]. At most 254
		/// subidentifiers fit.
		/// </summary>
		internal int[] DecodeObjectIdArray() {
			int num = 1;
			int num2 = 255;
			int[] array = new int[num2];
			this.ReadHeader();
			if (this.ContentLength == 0) {
				int[] array2 = new int[1];
				return array2;
			}
			int num3;
			int i = this.ContentLength;
			while (i > 0) {
				num3 = 0;
				int num4;
				do {
					if (i <= 0) {
						throw new PgpException(ErrorDecodingCode, "Error decoding.");
					}
					num4 = this.ReadByte();
					// Mask 0xFE000000: any of the top seven bits set would overflow on the next
					// 7-bit shift.
					if ((num3 & 4261412864L) != 0L) {
						throw new PgpException(ErrorDecodingCode, "Error decoding: subidentifier too long.");
					}
					// Clearing bit 7 keeps just the seven payload bits of the byte.
					num3 = (num3 << 7) + (num4 & -129);
					i--;
				}
				while ((num4 & 128) != 0);
				if (num == num2) {
					throw new PgpException(ErrorDecodingCode, "Error decoding: MaxObjID value (" + num2 + ") has been reached.");
				}
				array[num++] = num3;
			}
			int[] array3 = new int[num];
			Array.Copy(array, 0, array3, 0, num);
			num3 = array3[1];
			array3[0] = num3 / 40;
			array3[1] = num3 % 40;
			return array3;
		}

		internal string ReadOidStringAt(int f) {
			string result = BerCodec.FormatObjectId(this.ReadObjectIdAt(f));
			return result;
		}

		internal void ReadNull() {
			this.ReadHeader();
			if (this.ContentLength != 0) {
				throw new PgpException(ErrorDecodingCode, "Error decoding: malformed NULL.");
			}
		}

		/// <summary>
		/// Peeks at the byte where element f starts, which is its identifier, without consuming
		/// anything.
		/// </summary>
		internal int ReadEnumeratedAt(int f) {
			this.SeekToIndex(f);
			int result = this.PeekByte();
			return result;
		}

		/// <summary>
		/// Turns any PgpException, not only a lack of data, into -1.
		/// </summary>
		internal int TryReadInt() {
			int result;
			try {
				result = this.PeekByte();
			}
			catch (PgpException) {
				result = -1;
			}
			return result;
		}

		internal void ReadHeader() {
			this.Identifier = this.ReadByte();
			if ((this.Identifier & 31) == 31) {
				throw new PgpException(305, "Unsupported version.");
			}
			this.ReadLength();
		}

		/// <summary>
		/// The short form is one byte below 0x80. In the long form, 0x8n is followed by n
		/// big-endian bytes, with n at most 4; 82 01 00 means 256. 0x80 alone marks indefinite
		/// length.
		/// </summary>
		internal void ReadLength() {
			this.IsIndefinite = false;
			int num = this.ReadByte();
			this.IsEndOfContent = ((this.Identifier & -33) == 0 && (num & -33) == 0);
			if (this.IsEndOfContent) {
				return;
			}
			if ((num & 128) > 0) {
				num = (byte)(num & -129);
				this.IsIndefinite = (num == 0);
				if (this.IsIndefinite) {
					return;
				}
				if (num > 4) {
					throw new PgpException(ErrorDecodingCode, "Error decoding.");
				}
				this.ContentLength = 0;
				for (int i = 0; i < num; i++) {
					this.ContentLength = (this.ContentLength << 8 | this.ReadByte());
				}
			}
			else {
				this.IsIndefinite = false;
				this.ContentLength = num;
			}
			// A four-byte length with its top bit set, such as 84 80 00 00 00, overflows to a
			// negative value and is rejected.
			if (this.ContentLength < 0) {
				throw new PgpException(ErrorDecodingCode, "Error decoding.");
			}
		}

		protected internal int PeekByte() {
			int result;
			if (this.Position < this.Length) {
				result = (this.Buffer[this.Position] & 255);
			}
			else {
				throw new PgpException(NoDataCode, "No more data.");
			}
			return result;
		}

		internal int GetPosition() {
			int position = this.Position;
			return position;
		}

		internal int ReadByte() {
			int result;
			if (this.Position < this.Length) {
				result = (this.Buffer[this.Position++] & 255);
			}
			else {
				throw new PgpException(NoDataCode, "No more data.");
			}
			return result;
		}

		/// <summary>
		/// Indexes count elements from 0. A backward seek restarts at byte 0. Each skipped element
		/// advances by its header plus ContentLength. Position ends on the target's identifier
		/// byte.
		/// </summary>
		internal void SeekToIndex(int f) {
			if (f < this.indexState.k) {
				this.indexState.k = (this.indexStart = 0);
			}
			this.Position = this.indexStart;
			while (this.indexState.k < f) {
				this.ReadHeader();
				this.Position += this.ContentLength;
				this.indexState.k++;
			}
			this.indexStart = this.Position;
		}

		/// <summary>
		/// Empty codec for encoding; output is ready for the Write methods.
		/// </summary>
		internal BerCodec() {
			this.output = new StreamHelper();
			this.Buffer = BufferDefaults.v;
			this.tag = 0;
			this.Parent = null;
			this.Position = 0;
			this.indexStart = 0;
			this.indexState.k = 0;
			this.Length = 0;
			this.Identifier = 0;
			this.ContentLength = 0;
			this.output = new StreamHelper();
		}

		/// <summary>
		/// One inner loop skips characters that fail one CharClassifier.j test; the next extends a
		/// run while another test holds. Each non-empty run becomes one arc through ExponentPart.F.
		/// A 256th arc overruns the array and throws IndexOutOfRangeException.
		/// </summary>
		internal static int[] ParseOidString(string f) {
			int[] array = new int[255];
			int num = 0;
			int i = 0;
			int num2 = 0;
			int num3 = (int)StringLengthHelper.J<string>(f, 671, 700);
			while (num2 < num3) {
				i = num2;
				while (i < num3 && !CharClassifier.j(CryptoHelpers.GetCharAt<string>(f, i, 724, 767), 'ɴ', 515)) {
					i++;
				}
				num2 = i;
				while (num2 < num3 && CharClassifier.j(CryptoHelpers.GetCharAt<string>(f, num2, 616, 579), 'Ȓ', 613)) {
					num2++;
				}
				if (i != num2) {
					array[num++] = (int)ExponentPart.F<string>(TextCodec3.SubstringRange(f, i, num2), 250, 'Ì');
				}
			}
			int[] array2 = new int[num];
			Array.Copy(array, 0, array2, 0, num);
			return array2;
		}

		internal void SetTag(int f) {
			this.tag = f;
		}

		/// <summary>
		/// Appends an already encoded value. A positive f.A is recorded in HeaderOffset, shifted by
		/// the bytes already in output.
		/// </summary>
		internal void WriteEncoded(EncodedValue f) {
			if (f.A > 0) {
				this.HeaderOffset = f.A + (int)this.output.GetStreamLength();
			}
			try {
				this.output.Write(f.v);
			}
			catch (IOException ex) {
				throw new PgpException(ex);
			}
		}

		internal void WriteRawBytes(byte[] f) {
			try {
				this.output.Write(f);
			}
			catch (IOException ex) {
				throw new PgpException(ex);
			}
		}

		internal void WriteOctetString(byte[] f) {
			this.WriteContent(f, 4);
		}

		internal void WriteInteger(int f) {
			this.WriteInt32WithTag(f, 2);
		}

		/// <summary>
		/// Writes the universal INTEGER tag 2 with the unsigned encoding of WriteUInt32;
		/// WriteEnumValue uses tag 10 instead.
		/// </summary>
		internal void WriteEnumerated(int f) {
			this.WriteUInt32(f, 2);
		}

		internal void WriteInt64(long f) {
			this.WriteUInt64(f, 2);
		}

		/// <summary>
		/// BOOLEAN content is a single byte, 0xFF for true and 0x00 for false.
		/// </summary>
		internal void WriteBoolWithTag(bool f, int n) {
			try {
				BerCodec.WriteTagAndLength(this.output, n, 1);
				this.output.Write(f ? 255 : 0);
			}
			catch (IOException ex) {
				throw new PgpException(ex);
			}
		}

		internal void WriteBool(bool f) {
			this.WriteBoolWithTag(f, 1);
		}

		internal void WriteTag(int f, int n) {
			this.WriteInt32WithTag(f, n);
		}

		internal void WriteEnumValue(int f) {
			this.WriteUInt32(f, 10);
		}

		internal void WriteBytesWithTag(byte[] f, int n) {
			this.WriteContent(f, n);
		}

		internal void WriteOctetStringValue(byte[] f) {
			this.WriteContent(f, 4);
		}

		internal void WriteIpAddress(string f) {
			this.WriteIpAddressWithTag(f, 4);
		}

		internal void WriteNullValue() {
			this.WriteTagOnly(5);
		}

		internal void WriteObjectIdWithTag(string f, int n) {
			this.WriteObjectIdentifierValue(BerCodec.ParseOidString(f), n);
		}

		internal void WriteObjectIdentifier(string f) {
			this.WriteObjectIdentifierValue(BerCodec.ParseOidString(f), 6);
		}

		internal void BeginSequence() {
			this.tag = 48;
		}

		internal void BeginSet() {
			this.tag = 49;
		}

		/// <summary>
		/// Minimal two's complement. Leading bytes are dropped while the top nine bits are all 0 or
		/// all 1. 127 shrinks to 7F, 128 stops at two bytes (00 80), and -1 becomes FF.
		/// </summary>
		internal void WriteInt32WithTag(int f, int n) {
			uint num = 4286578688u;
			int num2 = 4;
			while ((((long)f & (long)((ulong)num)) == 0L || ((long)f & (long)((ulong)num)) == (long)((ulong)num)) && num2 > 1) {
				num2--;
				f <<= 8;
			}
			try {
				BerCodec.WriteTagAndLength(this.output, n, num2);
			}
			catch (IOException ex) {
				throw new PgpException(ex);
			}
			num = 4278190080u;
			while (num2 > 0) {
				this.output.Write((int)((byte)(((uint)f & num) >> 24)));
				f <<= 8;
				num2--;
			}
		}

		/// <summary>
		/// Treats f as unsigned. If the top bit is set, a zero pad byte is added, so -1 becomes
		/// length 5 and 00 FF FF FF FF. Smaller values drop zero leading bytes: 100 becomes 64.
		/// </summary>
		internal void WriteUInt32(int f, int n) {
			bool flag = false;
			int num = 4;
			uint num2 = 4278190080u;
			if (((((uint)f & num2) >> 24) & 128u) != 0u) {
				flag = true;
				num++;
			}
			num2 = 4286578688u;
			while (((long)f & (long)((ulong)num2)) == 0L && num > 1) {
				num--;
				f <<= 8;
			}
			try {
				BerCodec.WriteTagAndLength(this.output, n, num);
			}
			catch (IOException ex) {
				throw new PgpException(ex);
			}
			if (flag) {
				this.output.Write(0);
				num--;
			}
			num2 = 4278190080u;
			while (num > 0) {
				this.output.Write((int)((byte)(((uint)f & num2) >> 24)));
				f <<= 8;
				num--;
			}
		}

		/// <summary>
		/// Always writes eight bytes, or nine with a zero pad when the top bit is set, and does no
		/// trimming. The value is split into 32-bit halves.
		/// </summary>
		internal void WriteUInt64(long f, int n) {
			bool flag = false;
			int num = 8;
			uint num2 = (uint)(f & 4294967295L);
			uint num3 = (uint)((ulong)f >> 32);
			uint num4 = 4278190080u;
			if (((num3 & num4) >> 24 & 128u) != 0u) {
				flag = true;
				num++;
			}
			try {
				BerCodec.WriteTagAndLength(this.output, n, num);
			}
			catch (IOException ex) {
				throw new PgpException(ex);
			}
			if (flag) {
				this.output.Write(0);
				num--;
			}
			while (num > 0) {
				this.output.Write((int)((byte)((num3 & num4) >> 24)));
				// Moves the top byte of the low half into the high half, so each pass emits the
				// next most significant byte.
				num3 = (num3 << 8 | (num2 & num4) >> 24);
				num2 <<= 8;
				num--;
			}
		}

		internal void WriteContent(byte[] f, int n) {
			if (f == null) {
				throw new PgpException(445, "Error encoding.");
			}
			try {
				BerCodec.WriteTagAndLength(this.output, n, f.Length);
				this.output.Write(f);
			}
			catch (IOException ex) {
				throw new PgpException(ex);
			}
		}

		internal void WriteIntegerBytesValue(byte[] f) {
			this.WriteIntegerBytes(f, 2);
		}

		/// <summary>
		/// A zero byte is prefixed only when there are at least two bytes and the first is 0x80 or
		/// more. {0x80,0x01} is written as length 3: 00 80 01.
		/// </summary>
		internal void WriteIntegerBytes(byte[] f, int n) {
			if (f == null) {
				throw new PgpException(445, "Error encoding.");
			}
			bool flag = (f.Length > 1 && f[0] >= 128);
			try {
				BerCodec.WriteTagAndLength(this.output, n, f.Length + (flag ? 1 : 0));
				if (flag) {
					this.output.Write(0);
				}
				this.output.Write(f);
			}
			catch (IOException ex) {
				throw new PgpException(ex);
			}
		}

		/// <summary>
		/// Always prefixes a zero byte, so {0xAB} is written as content 00 AB.
		/// </summary>
		internal void WriteUnsignedBytes(byte[] f, int n) {
			if (f == null || f.Length == 0) {
				throw new PgpException(445, "Error encoding.");
			}
			byte[] array = new byte[f.Length + 1];
			array[0] = 0;
			Array.Copy(f, 0, array, 1, f.Length);
			this.WriteContent(array, n);
		}

		internal void WriteBitStringWithTag(byte[] f, int n) {
			if (f == null || f.Length == 0 || f[0] > 7) {
				throw new PgpException(445, "Error encoding.");
			}
			this.WriteContent(f, n);
		}

		/// <summary>
		/// An IpAddressException from parsing f is reported as encoding error 445.
		/// </summary>
		internal void WriteIpAddressWithTag(string f, int n) {
			try {
				this.WriteContent(IpAddressParser.m(IpAddressParser.X(f)), n);
			}
			catch (IpAddressException) {
				throw new PgpException(445, "Error encoding: IPAddress not known.");
			}
		}

		internal void WriteTagOnly(int f) {
			try {
				BerCodec.WriteTagAndLength(this.output, f, 0);
			}
			catch (IOException ex) {
				throw new PgpException(ex);
			}
		}

		/// <summary>
		/// The first two arcs combine into 40*a+b. Arcs below 127 take one byte, and larger ones
		/// take base-128 groups. For 840 the highest non-empty group is bits 7–13, giving 0x86 (6
		/// with the continuation bit), then 0x48. Fewer than two arcs yield a single 0.
		/// </summary>
		private void WriteObjectIdentifierValue(int[] f, int n) {
			int num = f.Length;
			int num2 = 0;
			BufferedStreamBase stream = new StreamHelper();
			if (num < 2) {
				stream.Write(0);
				num2++;
			}
			else {
				stream.Write(40 * f[0] + f[1]);
				num2 += 2;
			}
			while (num2 < num) {
				uint num3 = (uint)f[num2++];
				if (0u <= num3 && num3 < 127u) {
					stream.Write((long)((ulong)num3));
				}
				else {
					uint num4 = 127u;
					int num5 = 0;
					int num7 = 0;
					// Finds the highest 7-bit group holding set bits; num4 is its mask and num5
					// its shift.
					for (uint num6 = 127u; num6 != 0u; num6 <<= 7) {
						if ((num3 & num6) != 0u) {
							num4 = num6;
							num5 = num7;
						}
						num7 += 7;
					}
					while (num4 != 127u) {
						// 127 shifted to bit 28 keeps only 0xF0000000 in a uint. Shifting that
						// right by 7 gives 0x01E00000, so the full mask 0x0FE00000 for bits 21–27
						// is restored.
						if (num4 == 31457280u) {
							num4 = 266338304u;
						}
						stream.Write((long)(((ulong)num3 & (ulong)num4) >> num5 | 128u));
						num4 >>= 7;
						num5 -= 7;
					}
					stream.Write((long)((ulong)num3 & (ulong)num4));
				}
			}
			byte[] array = ((StreamHelper)stream).ToByteArray();
			try {
				BerCodec.WriteTagAndLength(this.output, n, array.Length);
				this.output.Write(array);
			}
			catch (IOException ex) {
				throw new PgpException(ex);
			}
		}

		/// <summary>
		/// Nests another codec's output. If that codec has a tag, its tag and definite length are
		/// written first.
		/// </summary>
		internal void WriteDecoderContent(BerCodec f) {
			try {
				if (f.tag != 0) {
					BerCodec.WriteTagAndLength(this.output, f.tag, (int)f.output.GetStreamLength());
				}
				this.output.Write(f.output.ToByteArray());
			}
			catch (IOException ex) {
				throw new PgpException(ex);
			}
		}

		private static void WriteTagAndLength(BufferedStreamBase f, int n, int p) {
			f.Write(n);
			BerCodec.WriteLength(f, p);
		}

		private static void WriteIndefiniteHeader(BufferedStreamBase f, int n) {
			f.Write(n);
			f.Write(128);
		}

		/// <summary>
		/// 300 (0x012C) has highest non-zero byte index 1, so it is written as 82 01 2C.
		/// </summary>
		private static void WriteLength(BufferedStreamBase f, int n) {
			if (n < 128) {
				f.Write(n);
				return;
			}
			int num = 0;
			for (int i = 0; i < 4; i++) {
				if ((long)(n >> 8 * i) != 0L) {
					num = i + 1;
				}
			}
			f.Write(num | 128);
			for (int j = num; j > 0; j--) {
				f.Write((long)(((uint)n >> (8 * j - 8)) & 255u));
			}
		}

		internal bool GetLengthDefinite() {
			bool result = this.LengthDefinite;
			return result;
		}

		internal void SetLengthDefinite(bool f) {
			this.LengthDefinite = f;
		}

		internal byte[] GetEncodedBytes() {
			EncodedValue value = this.EncodeValue();
			byte[] result = value.v;
			return result;
		}

		/// <summary>
		/// With a tag and HeaderOffset&gt;0 or LengthDefinite false, the result is an indefinite
		/// header, the output, and a closing 00 00; A becomes HeaderOffset+2. Otherwise the tag is
		/// written with a definite length. Without a tag, the raw output and HeaderOffset pass
		/// through.
		/// </summary>
		internal EncodedValue EncodeValue() {
			EncodedValue ef = new EncodedValue();
			if (this.tag != 0) {
				StreamHelper stream = new StreamHelper();
				try {
					if (this.HeaderOffset > 0 || !this.LengthDefinite) {
						BerCodec.WriteIndefiniteHeader(stream, this.tag);
						ef.A = this.HeaderOffset + 2;
					}
					else {
						BerCodec.WriteTagAndLength(stream, this.tag, (int)this.output.GetStreamLength());
					}
					stream.Write(this.output.ToByteArray());
					// HeaderOffset is never negative, so A is at least 2 after the indefinite
					// branch and 0 otherwise; that is how the zero terminator is limited to the
					// indefinite form.
					if (ef.A != 0) {
						stream.Write(new byte[2]);
					}
					ef.v = stream.ToByteArray();
				}
				catch (IOException ex) {
					throw new PgpException(ex);
				}
			}
			else {
				ef.v = this.output.ToByteArray();
				ef.A = this.HeaderOffset;
			}
			return ef;
		}

		/// <summary>
		/// Walks a worklist that starts with f. The first element of each item is parsed, and its
		/// constructed content and any bytes after it are queued as new items. A length that runs
		/// past the data, a missing terminator, or any exception gives false.
		/// </summary>
		public static bool IsValidBerEncoding(byte[] f) {
			NamespaceList list = new NamespaceList();
			DavLockEntry.AddAndGetIndex<ArrayList, object>(list, f, '\u0083', 147);
			while (list.ItemCount() > 0) {
				byte[] array = (byte[])list.GetItemAt(0);
				list.RemoveAtIndex(0);
				try {
					BerCodec codec = new BerCodec(array);
					codec.ReadHeader();
					int num = codec.ContentLength;
					byte[] array2 = null;
					byte[] array3 = null;
					if (codec.IsIndefinite) {
						bool flag = false;
						// For indefinite length, the first 00 00 pair (ignoring bit 0x20) is taken
						// as the end. The bytes before it are queued if constructed, and those
						// after it are queued as siblings.
						for (int i = codec.Position; i < codec.Length - 1; i++) {
							byte b = codec.Buffer[i];
							byte b2 = codec.Buffer[i + 1];
							flag = ((b & -33) == 0 && (b2 & -33) == 0);
							if (flag) {
								if ((codec.Identifier & 32) == 32) {
									array2 = new byte[i - codec.Position];
									Array.Copy(codec.Buffer, codec.Position, array2, 0, array2.Length);
								}
								if (i + 2 < codec.Length) {
									array3 = new byte[codec.Length - i - 2];
									Array.Copy(codec.Buffer, i + 2, array3, 0, array3.Length);
								}
								break;
							}
						}
						if (!flag) {
							return false;
						}
					}
					else {
						// For definite length, the content must fit inside the item; the content
						// is queued if constructed, and any trailing bytes are queued.
						if (codec.Position + num <= codec.Length) {
							if ((codec.Identifier & 32) == 32) {
								array2 = new byte[num];
								Array.Copy(codec.Buffer, codec.Position, array2, 0, num);
							}
							if (codec.Position + num < codec.Length) {
								array3 = new byte[codec.Length - codec.Position - num];
								Array.Copy(codec.Buffer, codec.Position + num, array3, 0, array3.Length);
							}
						}
						else {
							return false;
						}
					}
					if (array2 != null) {
						DavLockEntry.AddAndGetIndex<ArrayList, object>(list, array2, 'Ϊ', 954);
					}
					if (array3 != null) {
						DavLockEntry.AddAndGetIndex<ArrayList, object>(list, array3, 'Ϟ', 974);
					}
				}
				catch (Exception) {
					return false;
				}
			}
			return true;
		}
	}
}
