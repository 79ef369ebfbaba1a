/*
 * Reads and writes ASN.1 BER. As a reader, the codec walks a byte buffer one element at a time.
 * ReadHeader and ReadLength decode each tag and length into the shared tag, contentLength and
 * isIndefinite fields, and the typed Read methods then use those fields. SeekTag skips whole
 * elements and caches how far it got. Nested readers are built either over a copied content array
 * or, through OpenConstructed, over the parent's own array. As a writer, the Write methods append
 * tag-length-content triples to an output stream, BuildContentPart or ToBytes wraps that output in
 * the codec's identifier, and AppendReader nests one writer's result inside another.
 */
namespace Asn1Codec
{
  using System;
  using System.IO;
  using System.Text;

  internal sealed partial class BerCodec {

    /// <summary>
    /// Error codes carried by the OpmlException instances this class throws. Code 447 means the
    /// bytes ran out, and HasMoreData treats it as a normal end rather than a failure.
    /// </summary>
    public const int EncodeErrorCode = 445;
    public const int DecodeErrorCode = 446;
    public const int EndOfDataCode = 447;
    private const int IntSize = 4;
    private const int IpAddressSize = 4;
    private const int LongSize = 8;
    public const int UnsupportedVersionCode = 305;
    public const int BooleanTag = 1;
    public const int IntegerTag = 2;
    public const int BitStringTag = 3;
    public const int OctetStringTag = 4;
    public const int NullTag = 5;
    public const int ObjectIdentifierTag = 6;
    public const int EnumeratedTag = 10;
    public const int Utf8StringTag = 12;
    public const int SequenceTag = 16;
    public const int SetTag = 17;
    public const int PrintableStringTag = 19;
    public const int IA5StringTag = 22;
    public const int UtcTimeTag = 23;
    public const int ByteShift = 24;
    public const int UniversalClass = 0;
    public const int ApplicationClass = 64;
    public const int ContextSpecificClass = 128;
    public const int PrivateClass = 192;
    public const int PrimitiveFlag = 0;
    public const int ConstructedFlag = 32;
    public const int HighBitFlag = 128;
    public const int TagNumberMask = 30;
    /// <summary>
    /// A tag byte whose low five bits are all set (mask 31) is rejected by ReadHeader with code
    /// 305, so only single-byte tags are decoded.
    /// </summary>
    public const int VersionMask = 31;
    public const int ContinuationFlag = 128;
    internal const int NoTag = -1;
    internal const int ByteMask = 255;

    /// <summary>
    /// Reader state: buffer and bufferLength bound the bytes being read, and position is the next
    /// byte. tag, contentLength, isIndefinite and isEndMarker hold the last header ReadHeader
    /// decoded, and nearly every Read method overwrites them.
    /// </summary>
    internal protected byte[] buffer = SessionBase.EmptyBytes;
    internal protected int position = 0;
    internal protected int bufferLength = 0;
    internal protected int tag = 0;
    internal protected int contentLength = 0;
    internal protected bool isIndefinite = false;
    /// <summary>
    /// Copied from the constructing codec's isIndefinite. Through OpenConstructed that is the
    /// length form of the element the child reads, so true means the child's content ends with an
    /// end-of-contents marker that SkipEndOfContents steps over.
    /// </summary>
    internal protected bool isNested = false;
    internal protected bool isEndMarker = false;

    /// <summary>
    /// The tag byte a writer puts in front of its output in BuildContentPart and AppendReader,
    /// where zero means no wrapper. For nested readers it is the tag of the element whose content
    /// they hold.
    /// </summary>
    private int identifier = 0x0;
    /// <summary>
    /// Collects encoded bytes for the Write methods. The reader constructors leave it null, so only
    /// the parameterless constructor or Reset make a codec ready to write.
    /// </summary>
    private StreamBuffer output = null;
    internal protected BerCodec parent = null;
    /// <summary>
    /// A false isLenient, or a nonzero lengthOffset, makes BuildContentPart use indefinite-length
    /// framing.
    /// </summary>
    internal bool isLenient = true;
    internal int lengthOffset = 0x0;
    /// <summary>
    /// Caches SeekTag progress: Offset is the position reached after skipping Count elements from
    /// the start of the buffer.
    /// </summary>
    private SafeBag.ParseState seekState;

    /// <summary>
    /// Builds a child reader over p with identifier z. The child inherits whether ac last read an
    /// indefinite length, and keeps ac as parent so SkipEndOfContents can hand its position back.
    /// </summary>
    internal BerCodec(byte[] p, int z, BerCodec ac) {
	   seekState = new SafeBag.ParseState();

	   buffer = p;
	   position = 0;
	   identifier = z;
	   isNested = ac.isIndefinite;
	   bufferLength = p.Length;
	   parent = ac;

	   isLenient = true;
	   lengthOffset = 0;

	   seekState.Offset = 0;
	   seekState.Count = 0;
    }

    /// <summary>
    /// Builds a reader over p that starts at 0 with identifier z and has no parent. The
    /// nested-reader methods use it with the tag of the element whose content p holds.
    /// </summary>
    internal BerCodec(byte[] p, int z) {
	   seekState = new SafeBag.ParseState();

	   buffer = p;
	   position = 0;
	   identifier = z;
	   bufferLength = p.Length;

	   isLenient = true;
	   lengthOffset = 0;

	   seekState.Offset = 0;
	   seekState.Count = 0;
    }

    internal BerCodec(byte[] p) {
	   seekState = new SafeBag.ParseState();

	   buffer = p;
	   position = 0;
	   bufferLength = p.Length;

	   isLenient = true;
	   lengthOffset = 0;

	   seekState.Offset = 0;
	   seekState.Count = 0;
    }

    /// <summary>
    /// Returns the codec to an empty writer with a new output stream. isIndefinite, isNested,
    /// isEndMarker, isLenient and lengthOffset keep their current values.
    /// </summary>
    internal void Reset()
    {
	   output = new StreamBuffer();
	   buffer = SessionBase.EmptyBytes;
	   identifier = 0;
	   parent = null;
	   position = 0;
	   seekState.Offset = 0;
	   seekState.Count = 0;
	   bufferLength = 0;
	   tag = 0;
	   contentLength = 0;
    }

    internal int GetIdentifier()
    {
	   return identifier;
    }

    internal int GetTag()
    {
	   return tag;
    }

    /// <summary>
    /// Concatenates p after the current bytes into a new array sized bufferLength plus p.Length. A
    /// null p adds nothing, and position is kept so reading continues where it stopped.
    /// </summary>
    internal void AppendBytes(byte[] p)
    {
        if (p == null)
          p = new byte[0];

	   byte[] byteArray = buffer;

	   bufferLength += p.Length;

	   buffer = new byte[bufferLength];

	   ArrayCopier2.CopyArray(byteArray, 0, buffer, 0, byteArray.Length);
	   ArrayCopier2.CopyArray(p, 0, buffer, byteArray.Length, p.Length);
    }

    internal bool IsAtEnd()
    {
	   return HasMoreData() == false;
    }

    /// <summary>
    /// Peeks at the next header without consuming it: position, contentLength and tag are saved and
    /// restored, while isIndefinite and isEndMarker keep what the peek set.
    /// </summary>
    protected internal bool HasMoreData()
    {
	   int num1 = position;
	   int num2 = contentLength;
	   int num3 = tag;
	   bool result;
	   try
	   {
		  if (position >= bufferLength)
			 result = false;
		  else
		  {
			 ReadHeader();
			 // An end-of-contents marker ends the data, and inside an indefinite element any other
			 // header counts as more data. Otherwise the content must fit in the array; for
			 // example, position 2 with length 3 needs at least 5 bytes.
			 result = isEndMarker ?
			   false :
			   isNested ?
				true :
				position + contentLength - 1 < buffer.Length;
		  }
	   }
	   catch (OpmlException ex)
	   {
		  // Only running out of bytes (code 447) means there is no more data; other errors, such
		  // as the code 305 tag rejection, propagate.
		  if (ex.GetCode() != 447)
			 throw;
		  result = false;
	   }
	   position = num1;
	   contentLength = num2;
	   tag = num3;
	   return result;
    }

    /// <summary>
    /// Discards the bytes before position so the unread part starts at index 0. seekState is not
    /// adjusted, so callers reset it afterwards, as ReadOctets does.
    /// </summary>
    internal void Compact()
    {

	   bufferLength -= position;

	   byte[] byteArray = buffer;
	   buffer = new byte[bufferLength];
	   ArrayCopier2.CopyArray(byteArray, position, buffer, 0, bufferLength);
	   position = 0;
    }

    /// <summary>
    /// Replaces the buffer with only the content of the element at position, dropping its header
    /// and anything after it. Reading and seeking then restart at 0.
    /// </summary>
    internal void TrimToContent()
    {

	   ReadHeader();

	   if (position + contentLength > buffer.Length)
		  throw new OpmlException(447, "No more data.");

	   byte[] byteArray = new byte[contentLength];
	   ArrayCopier2.CopyArray(buffer, position, byteArray, 0, contentLength);
	   buffer = byteArray;
	   bufferLength = contentLength;
	   seekState.Count = 0;
	   seekState.Offset = position = 0;
    }

    /// <summary>
    /// Joins the arcs with dots, reading each int as unsigned 32-bit, so {1, -1} becomes
    /// "1.4294967295".
    /// </summary>
    internal static string FormatObjectId(int[] p)
    {
	   int num1 = p.Length;

	   StringBuilder stringBuilder = new StringBuilder();
	   for (int index = 0; index < num1; ++index)
	   {
		  stringBuilder.Append(4294967295L & (long)p[index]);
		  if (index < num1 - 1)
			 stringBuilder.Append('.');
	   }
	   return stringBuilder.ToString();
    }

    /// <summary>
    /// Removes and returns the full encoding of the next element, header included. With seekState
    /// at 0, SeekTag(1) leaves Offset at that element's end. The bytes from index 0 up to there are
    /// copied out, and Compact shifts the rest down. Returns null when HasMoreData finds nothing.
    /// </summary>
    internal byte[] ReadOctets()
    {
	   byte[] byteArray;
	   if (HasMoreData())
	   {

		  SeekTag(1);

		  byteArray = new byte[seekState.Offset];

		  ArrayCopier2.CopyArray(buffer, 0, byteArray, 0, byteArray.Length);
		  Compact();
		  seekState.Offset = position;
		  seekState.Count = 0;

		  // Header state is cleared so that no field still describes the removed element.
		  tag = 0;
		  contentLength = 0;
		  identifier = 0;
	   }
	   else
		  byteArray = null;
	   return byteArray;
    }

    internal BerCodec TryReadNested()
    {
	   // C# evaluates arguments left to right, so ReadContent runs before tag is read. The new
	   // reader therefore gets the tag of the element just consumed, not the value HasMoreData
	   // restored.
	   return HasMoreData() ? new BerCodec(ReadContent(), tag) : null;
    }

    internal BerCodec CloneReader()
    {
	   return new BerCodec(ReadContent(), tag);
    }

    internal BerCodec ReadTaggedNested(int p)
    {
	   return new BerCodec(ReadTaggedBytes(p), tag);
    }

    /// <summary>
    /// z is an error code to tolerate. TryReadBytes returns null when the seek lands at the end or
    /// an OpmlException with that code occurs, and this method maps both cases to null.
    /// </summary>
    internal BerCodec TryReadTagged(int p, int z)
    {
	   try
	   {
		  byte[] byteArray = TryReadBytes(p, z);
		  if (byteArray == null)
			 return null;
		  return new BerCodec(byteArray, tag);
	   }
	   catch (OpmlException ex)
	   {
		  if (ex.GetCode() != z)
			 throw;
		  else
			 return null;
	   }
    }

    /// <summary>
    /// Positions at the element with zero-based index p and returns a reader over its content. It
    /// returns null when the seek lands exactly at the end of the array; seeking further throws
    /// code 447 from ReadByte.
    /// </summary>
    internal BerCodec ReadOptionalNested(int p)
    {
        SeekTag(p);
	   return position >= buffer.Length ?
         null : 
         new BerCodec(ReadContent(), tag);
    }

    internal int ReadTaggedInt(int p)
    {
        SeekTag(p);
        return ReadIntValue();
    }

    /// <summary>
    /// Decodes a two's-complement INTEGER into an int. Any leading bytes beyond four must be zero,
    /// the first remaining byte's top bit sets the sign, and bytes are shifted in big-endian; for
    /// example, content FF gives -1 and 00 80 gives 128.
    /// </summary>
    internal int ReadIntValue()
    {
	   ReadHeader();

	   if (contentLength > 4)
	   {
		  for (int index = 0; index < contentLength - 4; ++index)
		  {
			 if (ReadByte() != 0)
				throw new OpmlException(DecodeErrorCode, "Error decoding.");
		  }
	   }

	   int num = (PeekByte() & 128) != 0 ? -1 : 0;
	   for (int index = 0; index < Math.Min(contentLength, 4); ++index)
		  num = num << 8 | ReadByte();
	   return num;
    }

    /// <summary>
    /// Reads an INTEGER as unsigned 32-bit from up to five content bytes, where five are allowed
    /// only with a leading zero. The bytes are sign-extended in an int and then masked into the
    /// long, so both 00 FF FF FF FF and FF give 4294967295.
    /// </summary>
    internal long ReadTaggedLong(int p)
    {
        SeekTag(p);
        ReadHeader();

	   int num1 = PeekByte();
	   if (contentLength > 5 || contentLength == 5 && num1 != 0)
		  throw new OpmlException(DecodeErrorCode, "Error decoding.");

	   int num2 = (num1 & 128) != 0 ? -1 : 0;
	   for (int index = 0; index < contentLength; ++index)
		  num2 = num2 << 8 | ReadByte();
	   return 0xffffffffL & (long)num2;
    }

    /// <summary>
    /// Same decoding as ReadTaggedLong but without the length check. With more than four content
    /// bytes, the earliest ones are shifted out of the int.
    /// </summary>
    internal long ReadTaggedUnsigned(int p)
    {
        SeekTag(p);
        ReadHeader();

	   int num = (PeekByte() & 128) != 0 ? -1 : 0;
	   for (int index = 0; index < contentLength; ++index)
		  num = num << 8 | ReadByte();
	   return 0xffffffffL & (long)num;
    }

    /// <summary>
    /// Decodes a signed 64-bit INTEGER of up to nine bytes, where nine are allowed only with a
    /// leading zero byte. Sign extension from the first byte means content FF FF gives -1.
    /// </summary>
    internal long ReadTaggedInt64(int p)
    {
        SeekTag(p);
        ReadHeader();

	   if (contentLength > 9 || contentLength == 9 && PeekByte() != 0)
		  throw new OpmlException(DecodeErrorCode, "Error decoding.");

	   long num = (PeekByte() & 128) != 0 ? -1L : 0L;
	   for (int index = 0; index < contentLength; ++index)
          num = (num << 8 | (long)ReadByte());

	   return num;
    }

    /// <summary>
    /// Returns the content bytes of the element at zero-based index p.
    /// </summary>
    internal byte[] ReadTaggedBytes(int p)
    {
        SeekTag(p);
        return ReadContent();
    }

    internal byte[] TryReadBytes(int p, int z)
    {
	   try
	   {
		  SeekTag(p);
		  return position >= bufferLength ? 
               null : ReadContent();
	   }
	   catch (OpmlException ex)
	   {
		  if (ex.GetCode() != z)
			 throw;
		  else
			 return null;
	   }
    }

    /// <summary>
    /// Starts a child reader on the next element's content. The child is handed the same array,
    /// begins right after the header, and for a definite length stops at the content end. For an
    /// indefinite length it may read up to the array's end and depends on the end marker instead.
    /// </summary>
    protected internal BerCodec OpenConstructed()
    {
	   ReadHeader();

	   BerCodec cdj = new BerCodec(buffer, tag, this);
	   cdj.position = position;
	   if (!isIndefinite)
		  cdj.bufferLength = position + contentLength;
	   return cdj;
    }

    /// <summary>
    /// Called on an OpenConstructed child once it is exhausted, and fails if elements remain. For
    /// an indefinite element it steps over the two end-of-contents bytes. It then moves the parent
    /// to the child's position, which is valid because both index the same array.
    /// </summary>
    protected internal void SkipEndOfContents()
    {
	   if (!IsAtEnd())
		  throw new OpmlException(DecodeErrorCode, "Error decoding.");
	   if (isNested)
		  position += 2;
	   if (parent == null)
		  return;
	   parent.position = position;
    }

    /// <summary>
    /// Returns the content of the next element and moves past it. For an indefinite length, the two
    /// header bytes are rewound so OpenConstructed can read them again. Each inner element's
    /// content is then appended recursively, and SkipEndOfContents moves this reader past the end
    /// marker.
    /// </summary>
    internal byte[] ReadContent()
    {

	   ReadHeader();

	   if (isIndefinite)
	   {
		  if ((tag | ConstructedFlag) == 0)
			 throw new OpmlException(DecodeErrorCode, "Error decoding.");
		  // An indefinite header here is always exactly two bytes: one tag byte (multi-byte tags
		  // are rejected) and the 0x80 length byte. Stepping back two therefore returns to the
		  // tag.
		  position -= 2;

		  BerCodec p = this.OpenConstructed();
		  ByteBuilder crZ = new ByteBuilder();
		  while (!p.IsAtEnd())
			 crZ.Append(p.ReadContent());
		  p.SkipEndOfContents();
		  return crZ.ToArray();
	   }
	   else
	   {

		  // Definite content is copied out; running past the array raises code 447, which callers
		  // treat as end of data.
		  if (position + contentLength > buffer.Length)
			 throw new OpmlException(447, "No more data.");

		  byte[] byteArray = new byte[contentLength];
		  ArrayCopier2.CopyArray(buffer, position, byteArray, 0, contentLength);
		  position += contentLength;
		  return byteArray;
	   }
    }

    internal string ReadIpAddressTagged(int p)
    {
	   byte[] data = ReadTaggedBytes(p);

      if (data.Length != 4)
		  throw new OpmlException(DecodeErrorCode, "Error decoding.");
	   return (data[0] & ByteMask) + "." + (data[1] & ByteMask) + "." + (data[2] & ByteMask) + "." + (data[3] & ByteMask);
    }

    /// <summary>
    /// The first content byte counts the unused bits in the last byte and must be 0 to 7. The array
    /// is returned with that byte still at index 0.
    /// </summary>
    internal byte[] ReadBitString()
    {
	   byte[] byteArray = ReadContent();
	   if (contentLength == 0 || byteArray[0] > 7)
		  throw new OpmlException(DecodeErrorCode, "Error decoding.");
	   return byteArray;
    }

    internal int[] ReadTaggedObjectId(int p)
    {
        SeekTag(p);
        return ReadObjectIdValue();
    }

    internal string ReadTaggedOidString()
    {
        return FormatObjectId(ReadObjectIdValue());
    }

    internal int[] ReadObjectIdValue()
    {
	   int index1 = 1;
	   int num1;
	   int[] numArray1 = new int[ByteMask];
	   ReadHeader();
	   if (contentLength == 0)
	   {
		  return new int[1];
	   }
	   int num2 = contentLength;
	   while (num2 > 0)
	   {
		  num1 = 0;
		  int num3;
		  do
		  {
			 num3 = ReadByte();
			 // Before each seven-bit shift the top seven bits must be clear; otherwise the value
			 // would overflow 32 bits.
			 if ((num1 & 4261412864L) != 0L)
				throw new OpmlException(DecodeErrorCode, "Error decoding: subidentifier too long.");
			 num1 = (num1 << 7) + (num3 & -129);
			 --num2;
		  }
		  while ((num3 & 128) != 0);
		  // Slots 1 to 254 hold subidentifiers, so at most 254 are accepted, giving up to 255
		  // arcs.
		  if (index1 == ByteMask)
			 throw new OpmlException(DecodeErrorCode, "Error decoding: MaxObjID value (" + ByteMask + ") has been reached.");
		  numArray1[index1++] = num1;
	   }
	   int[] numArray3 = new int[index1];
	   ArrayCopier2.CopyArray(numArray1, 0, numArray3, 0, index1);
	   int num4 = numArray3[1];
	   // The first subidentifier is always split by 40; for example, 43 gives 1 and 3, and 88
	   // gives 2 and 8.
	   numArray3[0] = num4 / 40;
	   numArray3[1] = num4 % 40;
	   return numArray3;
    }

    internal string ReadTaggedOidText(int p)
    {
        return FormatObjectId(ReadTaggedObjectId(p));
    }

    /// <summary>
    /// A NULL must have empty content.
    /// </summary>
    internal void ReadNull()
    {

	   ReadHeader();

	   if (contentLength != 0)
		  throw new OpmlException(DecodeErrorCode, "Error decoding: malformed NULL.");
    }

    /// <summary>
    /// Returns the byte at the start of element p, which is its tag byte, without moving position.
    /// </summary>
    internal int ReadTaggedEnum(int p)
    {
        SeekTag(p);
        return PeekByte();
    }

    /// <summary>
    /// Peeks at the next byte, returning -1 instead of throwing when none is left.
    /// </summary>
    internal int TryReadInt()
    {
	   try
	   {
		  return PeekByte();
	   }
	   catch (OpmlException)
	   {
		  return -1;
	   }
    }

    /// <summary>
    /// Decodes one element header into tag and the length fields.
    /// </summary>
    internal void ReadHeader()
    {

	   tag = ReadByte();
	   if ((tag & VersionMask) == VersionMask)
		  throw new OpmlException(305, "Unsupported version.");

	   ReadLength();
    }

    internal void ReadLength()
    {
	   int num = ReadByte();

	   // The end-of-contents marker is a zero tag byte followed by a zero length byte. The 0x20
	   // bit is masked out of both, so 20 00 also matches. On a match, contentLength keeps its
	   // previous value.
	   this.isEndMarker = (tag & -33) == 0 && (num & -33) == 0;

	   if (this.isEndMarker)

		  return;

	   // Long form: the low seven bits count the length bytes, with 0 meaning indefinite length,
	   // and at most four are allowed; for example, 82 01 00 gives 256. An indefinite header
	   // leaves contentLength unchanged.
	   if ((num & ContinuationFlag) > 0)
	   {
		  int index;

		  isIndefinite = ((byte)(num &= -129)) == 0;

		  if (isIndefinite)
			 return;
		  if (num > 4)
			 throw new OpmlException(DecodeErrorCode, "Error decoding.");

		  contentLength = 0;

		  for (index = 0; index < num; ++index)
			 contentLength = contentLength << 8 | ReadByte();

	   }
	   else
	   {
		  isIndefinite = false;
		  contentLength = num;
	   }

	   // A four-byte length with its top bit set becomes negative in the int and is rejected here.
	   if (contentLength < 0)
		  throw new OpmlException(DecodeErrorCode, "Error decoding.");
    }

    /// <summary>
    /// PeekByte and ReadByte return values from 0 to 255 and raise code 447 at bufferLength rather
    /// than at the array end. This keeps child readers from OpenConstructed inside their element.
    /// </summary>
    protected internal int PeekByte()
    {
	   return position < bufferLength ? 
            buffer[position] & ByteMask : 
            throw new OpmlException(447, "No more data.");
    }

    internal int GetPosition()
    {
	   return position;
    }

    internal int ReadByte()
    {
	   return position < bufferLength ?
            buffer[position++] & ByteMask :
            throw new OpmlException(447, "No more data.");
    }

    /// <summary>
    /// Moves position to the start of the element with zero-based index p by skipping whole
    /// elements from the cached seekState. So SeekTag(2) followed by SeekTag(3) skips only one more
    /// element, and a smaller p restarts from offset 0.
    /// </summary>
    internal void SeekTag(int p)
    {

	   if (p < seekState.Count)
	   {
          seekState.Offset = 0;
          seekState.Count = 0;
	   }
	   position = seekState.Offset;
	   while (seekState.Count < p)
	   {
		  ReadHeader();
		  position += contentLength;
          seekState.Count = seekState.Count + 1;
	   }
	   seekState.Offset = position;
    }

    /// <summary>
    /// Starts an empty writer with no input bytes and a fresh output stream.
    /// </summary>
    internal BerCodec()
    {
	   seekState = new SafeBag.ParseState();

	   buffer = SessionBase.EmptyBytes;
	   position = 0;
	   seekState.Offset = 0;
	   seekState.Count = 0;
	   bufferLength = 0;
	   tag = 0;
	   contentLength = 0;
	   isIndefinite = false;
	   isNested = false;
	   isEndMarker = false;
	   identifier = 0;
	   output = null;
	   parent = null;

	   isLenient = true;
	   lengthOffset = 0;
	   output = new StreamBuffer();
    }

    internal static int[] ParseObjectId(string p)
    {
	   int[] numArray1 = new int[ByteMask];
	   int index1 = 0;
	   int index2 = 0;
	   int index3 = 0;
	   int length = p.Length;
	   while (index3 < length)
	   {
		  index2 = index3;

		  while (index2 < length && !char.IsDigit(p[index2]))
			 ++index2;

		  index3 = index2;

		  while (index3 < length && char.IsDigit(p[index3]))
			 ++index3;

		  if (index2 != index3)
			 numArray1[index1++] = (int) long.Parse(BufferHelper.o(p, index2, index3));
	   }
	   int[] numArray2 = new int[index1];
	   ArrayCopier2.CopyArray(numArray1, 0, numArray2, 0, index1);
	   return numArray2;
    }
    internal void SetIdentifier(int p)
    {
	   identifier = p;
    }

    /// <summary>
    /// Appends an already built part to the output. A nonzero part position becomes an offset in
    /// this writer's output by adding the bytes written before it. That nonzero lengthOffset later
    /// makes BuildContentPart choose indefinite framing.
    /// </summary>
    internal void WriteContentPart(ByteCursor p)
    {
	   if (p.Position > 0)
		  lengthOffset = p.Position + (int) output.StreamLength2();
	   try
	   {
		  output.WriteBytes(p.Bytes);
	   }
	   catch (IOException ex)
	   {
		  throw new OpmlException(ex);
	   }
    }

    /// <summary>
    /// Appends bytes with no header; IO errors are rethrown wrapped in OpmlException, as in the
    /// other writers.
    /// </summary>
    internal void WriteRaw(byte[] p)
    {
	   try
	   {
		  output.WriteBytes(p);
	   }
	   catch (IOException ex)
	   {
		  throw new OpmlException(ex);
	   }
    }

    internal void WriteTaggedOctetsDefault(byte[] p)
    {
	   WriteTaggedRaw(p, 4);
    }

    /// <summary>
    /// WriteInt emits the minimal signed form and WriteTaggedInt the unsigned form, both under tag
    /// 2.
    /// </summary>
    internal void WriteInt(int p)
    {
        WriteTaggedInteger(p, 2);
    }

    internal void WriteTaggedInt(int p)
    {
        WriteTaggedUnsigned(p, 2);
    }

    internal void WriteTaggedLong(long p)
    {
	   WriteTaggedLongValue(p, 2);
    }

    /// <summary>
    /// Writes a one-byte BOOLEAN under tag byte z: 255 for true and 0 for false.
    /// </summary>
    internal void WriteBoolean(bool p, int z)
    {
	   try
	   {
		  WriteHeader(output, z, 1);
		  output.WriteByte(p ? ByteMask : 0);
	   }
	   catch (IOException ex)
	   {
		  throw new OpmlException(ex);
	   }
    }

    internal void WriteBool(bool p)
    {
	   WriteBoolean(p, 1);
    }

    internal void WriteTag(int p, int z)
    {
        WriteTaggedInteger(p, z);
    }

    internal void WriteEnumerated(int p)
    {
	   WriteTaggedUnsigned(p, 10);
    }

    internal void WriteTaggedOctets(byte[] p, int z)
    {
	   WriteTaggedRaw(p, z);
    }

    internal void WriteOctets(byte[] p)
    {
	   WriteTaggedRaw(p, 4);
    }

    internal void WriteIpAddress(string p)
    {
        WriteIpAddressTagged(p, 4);
    }

    internal void WriteNullValue()
    {
        WriteTagOnly(5);
    }

    internal void WriteTaggedObjectId(string p, int z)
    {
	   WriteObjectIdValue(ParseObjectId(p), z);
    }

    internal void WriteObjectId(string p)
    {
	   WriteObjectIdValue(ParseObjectId(p), 6);
    }

    /// <summary>
    /// 48 and 49 are SequenceTag and SetTag combined with ConstructedFlag (16+32 and 17+32).
    /// BuildContentPart writes this value as the writer's wrapper tag.
    /// </summary>
    internal void BeginSequence()
    {
	   identifier = 48;
    }

    internal void BeginSet()
    {
	   identifier = 49;
    }

    /// <summary>
    /// Emits p as minimal two's complement. While the top nine bits are all equal, the leading byte
    /// adds nothing, so it is dropped by shifting left, keeping at least one byte. Then the top
    /// byte is written and shifted out each round; for example, 127 gives 7F, 128 gives 00 80, and
    /// -1 gives FF.
    /// </summary>
    internal void WriteTaggedInteger(int p, int z)
    {
	   uint num1 = 4286578688u;
	   int num2 = 4;
	   while (((p & num1) == 0L || (p & num1) == num1) && num2 > 1)
	   {
		  --num2;
		  p <<= 8;
	   }
	   try
	   {
		  WriteHeader(output, z, num2);
	   }
	   catch (IOException ex)
	   {
		  throw new OpmlException(ex);
	   }
	   uint num3 = 4278190080u;
	   while (num2 > 0)
	   {
		  output.WriteByte((int) (byte) ((p & num3) >> ByteShift));
		  p <<= 8;
		  --num2;
	   }
    }

    /// <summary>
    /// Treats p as unsigned. When the top byte's high bit is set, a 00 is written first so the
    /// value stays non-negative, making five bytes. Otherwise leading bytes are dropped while the
    /// top nine bits are zero. For example, 200 gives 00 C8 and -1 gives 00 FF FF FF FF.
    /// </summary>
    internal void WriteTaggedUnsigned(int p, int z)
    {
	   int num1 = 0;
	   int num2 = 4;
	   uint num3 = 4278190080u;
	   if ((((p & num3) >> ByteShift) & 128L) != 0L)
	   {
		  num1 = 1;
		  ++num2;
	   }
	   uint num4 = 4286578688u;
	   while ((p & num4) == 0L && num2 > 1)
	   {
		  --num2;
		  p <<= 8;
	   }
	   try
	   {
		  WriteHeader(output, z, num2);
	   }
	   catch (IOException ex)
	   {
		  throw new OpmlException(ex);
	   }
	   if (num1 != 0)
	   {
		  output.WriteByte(0);
		  --num2;
	   }
	   for (; num2 > 0; p <<= 8)
	   {
		  output.WriteByte((int) (byte) ((p & num3) >> ByteShift));
		  --num2;
	   }
    }

    /// <summary>
    /// Writes all eight bytes of p with no trimming, plus a leading 00 when the top bit is set, so
    /// 1 gives seven 00 bytes then 01. The value is held as high and low 32-bit halves shifted as a
    /// pair, with the low half's top byte moving into the high half each round.
    /// </summary>
    internal void WriteTaggedLongValue(long p, int z)
    {
        int num1 = 0;
        int num2 = 8;
        uint num3 = (uint) p;
        uint num4 = (uint) (p >> 32);
        uint num5 = 4278190080u;
        if ((((num4 & num5) >> ByteShift) & 128u) != 0u)
        {
          num1 = 1;
          ++num2;
        }
        try
        {
          WriteHeader(output, z, num2);
        }
        catch (IOException ex)
        {
          throw new OpmlException(ex);
        }
        if (num1 != 0)
        {
          output.WriteByte(0);
          --num2;
        }
        for (; num2 > 0; --num2)
        {
          output.WriteByte((int) (byte) ((num4 & num5) >> ByteShift));
          num4 = num4 << 8 | (num3 & num5) >> ByteShift;
          num3 <<= 8;
        }
    }

    /// <summary>
    /// Writes tag z, the length of p, and then p unchanged; a null p is an encoding error (445).
    /// </summary>
    internal void WriteTaggedRaw(byte[] p, int z)
    {
	   if (p == null)
          throw new OpmlException(EncodeErrorCode, "Error encoding.");
	   try
	   {
		  WriteHeader(output, z, p.Length);
		  output.WriteBytes(p);
	   }
	   catch (IOException ex)
	   {
		  throw new OpmlException(ex);
	   }
    }

    internal void WriteBitString(byte[] p)
    {
	   WriteBitStringTagged(p, 2);
    }

    /// <summary>
    /// A 00 is written first only when p has more than one byte and its first byte is 128 or more,
    /// and the length counts that extra byte.
    /// </summary>
    internal void WriteBitStringTagged(byte[] p, int z)
    {
	   if (p == null)
          throw new OpmlException(EncodeErrorCode, "Error encoding.");

	   bool flag = p.Length > 1 && p[0] >= 128;
	   try
	   {
		  WriteHeader(output, z, p.Length + (flag ? 1 : 0));
		  if (flag)
	         output.WriteByte(0);
		  output.WriteBytes(p);
	   }
	   catch (IOException ex)
	   {
		  throw new OpmlException(ex);
	   }
    }

    /// <summary>
    /// Writes a zero unused-bits byte first, so all bits of p are used; empty input is rejected.
    /// </summary>
    internal void WriteBitStringPadded(byte[] p, int z)
    {
	   if (p == null || p.Length == 0)
		  throw new OpmlException(EncodeErrorCode, "Error encoding.");
	   byte[] numArray = new byte[p.Length + 1];
	   numArray[0] = 0;
	   ArrayCopier2.CopyArray(p, 0, numArray, 1, p.Length);
        WriteTaggedRaw(numArray, z);
    }

    /// <summary>
    /// The caller supplies the unused-bits count as p[0], which must be 0 to 7.
    /// </summary>
    internal void WriteBitStringValue(byte[] p, int z)
    {
	   if (p == null || p.Length == 0 || p[0] > 7)
		  throw new OpmlException(EncodeErrorCode, "Error encoding.");
	   WriteTaggedRaw(p, z);
    }

    /// <summary>
    /// Resolves p through IpAddressResolver and writes the resulting address bytes as raw content;
    /// an unknown host becomes encode error 445.
    /// </summary>
    internal void WriteIpAddressTagged(string p, int z)
    {
	   try
	   {
		  WriteTaggedRaw(IpAddressResolver.GetAddressBytes(IpAddressResolver.ResolveHost(p)), z);
	   }
	   catch (UnknownHostException)
	   {
		  throw new OpmlException(EncodeErrorCode, "Error encoding: IPAddress not known.");
	   }
    }

    /// <summary>
    /// Writes tag p with a zero length and no content, as NULL uses.
    /// </summary>
    internal void WriteTagOnly(int p)
    {
	   try
	   {
		  WriteHeader(output, p, 0);
	   }
	   catch (IOException ex)
	   {
		  throw new OpmlException(ex);
	   }
    }

    /// <summary>
    /// Encodes arcs as OBJECT IDENTIFIER content. The first byte combines the first two arcs as
    /// 40*p[0]+p[1], or is a lone 0 when there are fewer than two arcs. Each later arc is written
    /// base-128 with bit 7 set on every byte except the last; for example, 200 becomes 81 48.
    /// </summary>
    private void WriteObjectIdValue(int[] p, int z)
    {

      int length = p.Length;
	   int index1 = 0;
	   StreamAdapter cfx = new StreamBuffer();

	   if (length < 2)
	   {
		  ((StreamBuffer) cfx).WriteByte(0);
		  ++index1;
	   }
	   else
	   {
		  ((StreamBuffer) cfx).WriteByte(40 * p[0] + p[1]);
		  index1 += 2;
	   }
	   for (; index1 < length; ++index1)
	   {
		  uint num1 = (uint) p[index1];
		  if (num1 < 127U)
		  {
			 ((StreamBuffer) cfx).WriteLong((long) num1);
		  }
		  else
		  {
			 // Finds the highest seven-bit group that holds a set bit. The masks step up by seven
			 // bits from bit 0, and num2 and index2 keep the last mask that matched and its shift.
			 uint num2 = 127U;
			 int index2 = 0;
			 uint num3 = 127U;
			 for (int index3 = 0; num3 != 0U; num3 <<= 7)
			 {
				if ((num1 & num3) != 0U)
				{
				    num2 = num3;
				    index2 = index3;
				}
				index3 += 7;
			 }
			 while (num2 != 127U)
			 {
				// The mask at shift 28 covers only the top four bits, and shifting it right by
				// seven gives 31457280. That value is widened here to a full seven-bit mask at
				// shift 21 (266338304 = 127 << 21), so no bits are lost.
				if (num2 == 31457280U)
				    num2 = 266338304U;
				((StreamBuffer) cfx).WriteLong((long) ((num1 & num2) >> index2 | 128U));
				num2 >>= 7;
				index2 -= 7;
			 }
			 ((StreamBuffer) cfx).WriteLong((long) (num1 & num2));
		  }
	   }
	   byte[] byteArray = ((StreamBuffer) cfx).ToBytes();
	   try
	   {
		  WriteHeader(output, z, byteArray.Length);
		  output.WriteBytes(byteArray);
	   }
	   catch (IOException ex)
	   {
		  throw new OpmlException(ex);
	   }
    }

    /// <summary>
    /// Nests another writer's output. With a nonzero identifier, the output is wrapped in that tag
    /// with a definite length taken from p's output size; otherwise its bytes are appended
    /// unchanged. p's lengthOffset and isLenient are not consulted.
    /// </summary>
    internal void AppendReader(BerCodec p)
    {
	   try
	   {
		  if (p.identifier != 0)
			 WriteHeader(output, p.identifier, (int) p.output.StreamLength2());
		  output.WriteBytes(p.output.ToBytes());
	   }
	   catch (IOException ex)
	   {
		  throw new OpmlException(ex);
	   }
    }

    private static void WriteHeader(StreamAdapter p, int z, int ac)
    {
        p.WriteByte(z);
        WriteLengthBytes(p, ac);
    }

    private static void WriteIndefiniteHeader(StreamAdapter p, int z)
    {
	   p.WriteByte(z);
	   p.WriteByte(128);
    }

    /// <summary>
    /// Uses the short form for lengths under 128. Otherwise it writes 0x80 plus the count of
    /// significant bytes, then those bytes big-endian; for example, 300 gives 82 01 2C.
    /// </summary>
    private static void WriteLengthBytes(StreamAdapter p, int z)
    {
	   if (z < 128)
	   {
          p.WriteByte(z);
	   }
	   else
	   {
		  int index1 = 0;

		  for (int index2 = 0; index2 < 4; ++index2)
			 if (z >> 8 * index2 != 0)
				index1 = index2 + 1;

		  p.WriteByte(index1 | 128);
		  for (int index3 = index1; index3 > 0; --index3)
			 p.WriteLong((long) (((uint) z >> (8 * index3 - 8)) & ByteMask));
	   }
    }

    internal bool IsLenient()
    {
	   return isLenient;
    }

    internal void SetLenient(bool p)
    {
        isLenient = p;
    }

    internal byte[] ToBytes()
    {
        return BuildContentPart().Bytes;
    }

    /// <summary>
    /// Returns this writer's encoding together with a cursor position. With an identifier and
    /// indefinite framing, it writes the tag, 0x80, the content and a 00 00 end marker, and the
    /// position is lengthOffset plus the two header bytes. With an identifier and definite framing,
    /// it writes the tag, the length and the content. Without an identifier, the content is
    /// returned bare with lengthOffset as the position.
    /// </summary>
    internal ByteCursor BuildContentPart()
    {
	   ByteCursor cdt = new ByteCursor();
	   if (identifier != 0)
	   {
		  StreamBuffer crb = new StreamBuffer();

		  try
		  {
			 if (lengthOffset > 0 || !isLenient)
			 {
				 WriteIndefiniteHeader(crb, identifier);
				 cdt.Position = lengthOffset + 2;
			 }
			 else
				WriteHeader(crb, identifier, (int) output.StreamLength2());

			 crb.WriteBytes(output.ToBytes());

			 // In the indefinite branch Position is at least 2, so this adds the end marker
			 // exactly when 0x80 was written.
			 if (cdt.Position != 0)
				crb.WriteBytes(new byte[2]);

			 cdt.Bytes = crb.ToBytes();
		  }
		  catch (IOException ex)
		  {
			 throw new OpmlException(ex);
		  }
	   }
	   else
	   {
		  cdt.Bytes = output.ToBytes();
		  cdt.Position = lengthOffset;
	   }
	   return cdt;
    }

    /// <summary>
    /// Checks structure only, working through a queue. Each queued array must start with a readable
    /// header whose content fits. For constructed elements the content range is queued, and any
    /// bytes after the element are queued too; primitive content is never inspected. Any exception,
    /// including running out of bytes on an empty array, returns false.
    /// </summary>
    public static bool IsValidBer(byte[] p)
    {
	   EntryList arrayList = new EntryList();
	   arrayList.Add(p);
       while (arrayList.GetCount() > 0)
	   {
		  byte[] byteArray = (byte[]) arrayList.PeekItem(0);
		  arrayList.RemoveAtIndex(0);
		  try
		  {
			  BerCodec cdj = new BerCodec(byteArray);
			  cdj.ReadHeader();
			  int num1 = cdj.contentLength;
			  byte[] byteArray1 = null;
			  byte[] byteArray2 = null;
			  if (cdj.isIndefinite)
			  {
			      bool flag1 = false;
			      // For an indefinite length, the first later pair of bytes that are both zero,
			      // with the 0x20 bit ignored, is taken as the end marker; if no such pair exists,
			      // the method returns false.
			      for (int index = cdj.position; index < cdj.bufferLength - 1; ++index)
			      {
			          bool flag2 = (cdj.buffer[index] & 223) == 0;
			          bool flag3 = (cdj.buffer[index + 1] & 223) == 0;
			          if (flag2 && flag3)
			          {
			              flag1 = true;
			              if ((cdj.tag & ConstructedFlag) == ConstructedFlag)
			                  byteArray1 = BufferHelper.F(cdj.buffer, cdj.position, index - cdj.position);
			              if (index + 2 < cdj.bufferLength)
			                  byteArray2 = BufferHelper.F(cdj.buffer, index + 2, cdj.bufferLength - index - 2);
			              break;
			          }
			      }
			      if (!flag1)
			          return false;
			  }
			  else
			  {
			      if (cdj.position + num1 > cdj.bufferLength)
			          return false;
			      if ((cdj.tag & ConstructedFlag) == ConstructedFlag)
			          byteArray1 = BufferHelper.F(cdj.buffer, cdj.position, num1);
			      if (cdj.position + num1 < cdj.bufferLength)
			          byteArray2 = BufferHelper.F(cdj.buffer, cdj.position + num1, cdj.bufferLength - cdj.position - num1);
			  }
			  if (byteArray1 != null)
			      arrayList.Add(byteArray1);
			  if (byteArray2 != null)
			      arrayList.Add(byteArray2);
		  }
		  catch (Exception)
		  {
		      return false;
		  }
	   }
	   return true;
    }
  }

}
