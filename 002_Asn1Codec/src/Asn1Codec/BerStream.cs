/*
 * Decodes and encodes ASN.1 BER data, with one class acting both as a reader over a byte array and
 * as a writer that collects octets in scan.Node. Reading goes through ReadHeader and ReadLength,
 * which parse one identifier and length at Position. SeekElement skips whole elements to reach an
 * indexed child, and the Read methods turn content octets into integers, object identifiers, bit
 * strings, byte arrays or nested BerStream readers. Indefinite-length content is read through
 * OpenSubReader and SkipEndOfContents, which hand Position back to the parent reader. Writing
 * passes tags, lengths and content to the node, and ReadValue wraps the result in the tag held in
 * scan.Level.
 */
using System.Collections;
using System.IO;
using System;
using System.Text;
using System.Net;
using System.Security;
using Microsoft.Win32;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Data.SqlClient;
using System.Data.Common;
using System.Security.Principal;
using System.Web;
using System.Security.AccessControl;
using System.Web.Security;
using System.Web.UI;

namespace Asn1Codec {
	internal sealed class BerStream
	{
		/// <summary>
		/// Builds a reader over a nested element. The tag becomes scan.Level, and ParentIndefinite
		/// copies parent.IsIndefinite so that SkipEndOfContents knows whether a two-byte
		/// end-of-contents marker follows this reader's data. Position starts at 0; OpenSubReader
		/// moves it and Limit afterwards.
		/// </summary>
		internal BerStream(byte[] data, int tag, BerStream parent)
		{
			this.scan = new XmlAlgorithmMapper.ScanState();
			this.Buffer = EmptyByteArrays.bcg;
			this.Position = 0;
			this.scan.Position = 0;
			this.scan.Length = 0;
			this.Limit = 0;
			this.Identifier = 0;
			this.ContentLength = 0;
			this.IsIndefinite = false;
			this.ParentIndefinite = false;
			this.IsValidHeader = false;
			this.scan.Level = 0;
			this.scan.Node = null;
			this.Parent = null;
			this.UseDefiniteLength = true;
			this.ExtraLength = 0;
			this.Buffer = data;
			this.scan.Level = tag;
			this.ParentIndefinite = parent.IsIndefinite;
			this.Limit = data.Length;
			this.Parent = parent;
		}

		/// <summary>
		/// Builds a reader whose scan.Level carries the identifier of the element the bytes came
		/// from. Limit covers the whole array, so data must not be null.
		/// </summary>
		internal BerStream(byte[] data, int tag)
		{
			this.scan = new XmlAlgorithmMapper.ScanState();
			this.Buffer = EmptyByteArrays.bcg;
			this.Position = 0;
			this.scan.Position = 0;
			this.scan.Length = 0;
			this.Limit = 0;
			this.Identifier = 0;
			this.ContentLength = 0;
			this.IsIndefinite = false;
			this.ParentIndefinite = false;
			this.IsValidHeader = false;
			this.scan.Level = 0;
			this.scan.Node = null;
			this.Parent = null;
			this.UseDefiniteLength = true;
			this.ExtraLength = 0;
			this.Buffer = data;
			this.scan.Level = tag;
			this.Limit = data.Length;
		}

		/// <summary>
		/// Builds a reader over a whole array with no tag, as IsValidEncoding uses.
		/// </summary>
		internal BerStream(byte[] data)
		{
			this.scan = new XmlAlgorithmMapper.ScanState();
			this.Buffer = EmptyByteArrays.bcg;
			this.Position = 0;
			this.scan.Position = 0;
			this.scan.Length = 0;
			this.Limit = 0;
			this.Identifier = 0;
			this.ContentLength = 0;
			this.IsIndefinite = false;
			this.ParentIndefinite = false;
			this.IsValidHeader = false;
			this.scan.Level = 0;
			this.scan.Node = null;
			this.Parent = null;
			this.UseDefiniteLength = true;
			this.ExtraLength = 0;
			this.Buffer = data;
			this.Limit = data.Length;
		}

		/// <summary>
		/// Only this writer constructor and Reset create the ContextState in scan.Node, so the
		/// Write methods and ReadValue need one of them to have run first.
		/// </summary>
		internal BerStream()
		{
			this.scan = new XmlAlgorithmMapper.ScanState();
			this.Buffer = EmptyByteArrays.bcg;
			this.Position = 0;
			this.scan.Position = 0;
			this.scan.Length = 0;
			this.Limit = 0;
			this.Identifier = 0;
			this.ContentLength = 0;
			this.IsIndefinite = false;
			this.ParentIndefinite = false;
			this.IsValidHeader = false;
			this.scan.Level = 0;
			this.scan.Node = null;
			this.Parent = null;
			this.UseDefiniteLength = true;
			this.ExtraLength = 0;
			this.scan.Node = new ContextState();
		}

		/// <summary>
		/// Returns the stream to an empty writer with a fresh node and no tag. ExtraLength,
		/// UseDefiniteLength and the header flags keep their values.
		/// </summary>
		internal void Reset()
		{
			this.scan.Node = new ContextState();
			this.Buffer = EmptyByteArrays.bcg;
			this.scan.Level = 0;
			this.Parent = null;
			this.Position = 0;
			this.scan.Position = 0;
			this.scan.Length = 0;
			this.Limit = 0;
			this.Identifier = 0;
			this.ContentLength = 0;
		}

		internal int GetTag()
		{
			return this.scan.Level;
		}

		internal int GetIdentifier()
		{
			return this.Identifier;
		}

		/// <summary>
		/// Grows the readable data by copying the old and new bytes into a fresh array; a null
		/// argument appends nothing. Position and the seek cache are kept, so reading continues
		/// where it stopped.
		/// </summary>
		internal void AppendBytes(byte[] data)
		{
			bool flag = data == null;
			if (flag)
			{
				data = new byte[0];
			}
			byte[] array = this.Buffer;
			this.Limit += data.Length;
			this.Buffer = new byte[this.Limit];
			Array.Copy(array, 0, this.Buffer, 0, array.Length);
			Array.Copy(data, 0, this.Buffer, array.Length, data.Length);
		}

		internal bool IsAtEnd()
		{
			return !this.HasMoreData();
		}

		/// <summary>
		/// Peeks at the next header without consuming it. Position, ContentLength and Identifier
		/// are saved and restored in finally, while IsIndefinite and IsValidHeader keep what the
		/// peeked header set.
		/// </summary>
		protected internal bool HasMoreData()
		{
			int num = this.Position;
			int num2 = this.ContentLength;
			int num3 = this.Identifier;
			bool result;
			try
			{
				bool flag = this.Position >= this.Limit;
				if (flag)
				{
					result = false;
				}
				else
				{
					this.ReadHeader();
					// An end-of-contents pair (identifier and length both zero apart from bit
					// 0x20) ends the data.
					bool flag2 = this.IsValidHeader;
					if (flag2)
					{
						result = false;
					}
					else
					{
						// Inside an indefinite-length parent the content end can't be checked yet,
						// so any other header counts as more data.
						bool flag3 = this.ParentIndefinite;
						if (flag3)
						{
							result = true;
						}
						else
						{
							// For a definite length the last content byte must lie in the buffer;
							// for example, Position 2 and ContentLength 3 need a Buffer.Length of
							// at least 5.
							result = (this.Position + this.ContentLength - 1 < this.Buffer.Length);
						}
					}
				}
			}
			catch (MimeCodecException ex)
			{
				// Only running out of bytes means "no more data"; other decoding errors reach the
				// caller.
				bool flag4 = ex.GetErrorCode() == BerStream.EndOfData;
				if (!flag4)
				{
					throw;
				}
				result = false;
			}
			finally
			{
				this.Position = num;
				this.ContentLength = num2;
				this.Identifier = num3;
			}
			return result;
		}

		/// <summary>
		/// Drops the bytes before Position so the next element starts at index 0; Limit shrinks by
		/// the same amount.
		/// </summary>
		internal void Compact()
		{
			this.Limit -= this.Position;
			byte[] array = this.Buffer;
			this.Buffer = new byte[this.Limit];
			Array.Copy(array, this.Position, this.Buffer, 0, this.Limit);
			this.Position = 0;
		}

		/// <summary>
		/// Replaces the buffer with just the content of the element at Position and clears the seek
		/// cache, so later indexes count children of that element.
		/// </summary>
		internal void TrimToContent()
		{
			this.ReadHeader();
			bool flag = this.Position + this.ContentLength > this.Buffer.Length;
			if (flag)
			{
				throw new MimeCodecException(BerStream.EndOfData, "No more data.");
			}
			byte[] array = new byte[this.ContentLength];
			Array.Copy(this.Buffer, this.Position, array, 0, this.ContentLength);
			this.Buffer = array;
			this.Limit = this.ContentLength;
			this.Position = (this.scan.Position = (this.scan.Length = 0));
		}

		/// <summary>
		/// Each component is masked to 32 bits so that negative ints print as unsigned: {1, -1}
		/// becomes "1.4294967295". An empty array gives "".
		/// </summary>
		internal static string FormatObjectId(int[] components)
		{
			StringBuilder stringBuilder = new StringBuilder();
			int num = components.Length;
			for (int i = 0; i < num; i++)
			{
				stringBuilder.Append(4294967295L & components[i]);
				bool flag = i >= num - 1;
				if (!flag)
				{
					stringBuilder.Append('.');
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Takes one complete element, header included, off the front of the data. SeekElement(1)
		/// advances past it from the cached position, the copy covers Buffer from index 0 to that
		/// end, and Compact discards those bytes. The seek cache and header state are then cleared
		/// so the next call starts at the new front. Returns null when HasMoreData finds nothing.
		/// </summary>
		internal byte[] ReadBuffer()
		{
			bool flag = this.HasMoreData();
			byte[] result;
			if (flag)
			{
				this.SeekElement(1);
				byte[] array = new byte[this.scan.Position];
				Array.Copy(this.Buffer, 0, array, 0, array.Length);
				this.Compact();
				this.scan.Position = this.Position;
				this.scan.Length = 0;
				this.Identifier = 0;
				this.ContentLength = 0;
				this.scan.Level = 0;
				result = array;
			}
			else
			{
				result = null;
			}
			return result;
		}

		internal BerStream ReadNested()
		{
			// The nested reader gets the content octets and this element's identifier as its tag;
			// the result is null when nothing is left.
			return this.HasMoreData() ? new BerStream(this.ReadContentBytes(), this.Identifier) : null;
		}

		internal BerStream ReadNestedRequired()
		{
			return new BerStream(this.ReadContentBytes(), this.Identifier);
		}

		internal BerStream ReadNestedAt(int index)
		{
			return new BerStream(this.ReadBytesAt(index), this.Identifier);
		}

		/// <summary>
		/// Works like ReadNestedAt, but a missing element, or a MimeCodecException whose code
		/// equals ignoredCode, yields null instead of an error.
		/// </summary>
		internal BerStream TryReadNested(int index, int ignoredCode)
		{
			BerStream result;
			try
			{
				byte[] array = this.TryReadBytes(index, ignoredCode);
				bool flag = array == null;
				if (flag)
				{
					result = null;
				}
				else
				{
					result = new BerStream(array, this.Identifier);
				}
			}
			catch (MimeCodecException ex)
			{
				bool flag2 = ex.GetErrorCode() != ignoredCode;
				if (!flag2)
				{
					result = null;
				}
				else
				{
					throw;
				}
			}
			return result;
		}

		internal BerStream ReadSkippable(int index)
		{
			// Returns null when the index lies at or beyond the end of the buffer.
			this.SeekElement(index);
			bool flag = this.Position >= this.Buffer.Length;
			BerStream result;
			if (flag)
			{
				result = null;
			}
			else
			{
				result = new BerStream(this.ReadContentBytes(), this.Identifier);
			}
			return result;
		}

		internal int ReadIntegerAt(int index)
		{
			this.SeekElement(index);
			return this.ReadInteger();
		}

		/// <summary>
		/// Decodes the element at Position as a big-endian two's-complement int. Content longer
		/// than four bytes is accepted only if the extra leading bytes are zero, and the sign comes
		/// from the first remaining byte. Example: content FF 7F starts at -1, stays -1 after FF
		/// and becomes 0xFFFFFF7F = -129 after 7F.
		/// </summary>
		internal int ReadInteger()
		{
			this.ReadHeader();
			bool flag = this.ContentLength > 4;
			if (flag)
			{
				for (int i = 0; i < this.ContentLength - 4; i++)
				{
					bool flag2 = this.ReadByte() != 0;
					if (flag2)
					{
						throw new MimeCodecException(BerStream.DecodingError, "Error decoding.");
					}
				}
			}
			int num = ((this.PeekByte() & 128) != 0) ? -1 : 0;
			for (int j = 0; j < Math.Min(this.ContentLength, 4); j++)
			{
				num = (num << 8 | this.ReadByte());
			}
			return num;
		}

		/// <summary>
		/// Accepts up to four content bytes, or five when the first is a zero pad, and returns the
		/// value as an unsigned 32-bit long. For example, 00 FF FF FF FF folds to the int -1, and
		/// the mask turns it into 4294967295.
		/// </summary>
		internal long ReadUnsignedInt(int index)
		{
			this.SeekElement(index);
			this.ReadHeader();
			int num = this.PeekByte();
			bool flag = this.ContentLength > 5 || (this.ContentLength == 5 && num != 0);
			if (flag)
			{
				throw new MimeCodecException(BerStream.DecodingError, "Error decoding.");
			}
			int num2 = ((num & 128) != 0) ? -1 : 0;
			for (int i = 0; i < this.ContentLength; i++)
			{
				num2 = (num2 << 8 | this.ReadByte());
			}
			return num2 & 4294967295L;
		}

		/// <summary>
		/// Uses the same sign-extended fold and 32-bit mask as ReadUnsignedInt but with no limit on
		/// length; bytes before the last four are shifted out of the int.
		/// </summary>
		internal long ReadUInt32(int index)
		{
			this.SeekElement(index);
			this.ReadHeader();
			int num = this.PeekByte();
			int num2 = ((num & 128) != 0) ? -1 : 0;
			for (int i = 0; i < this.ContentLength; i++)
			{
				num2 = (num2 << 8 | this.ReadByte());
			}
			return num2 & 4294967295L;
		}

		/// <summary>
		/// Sign-extends up to eight content bytes, or nine with a zero pad byte, into a long; a
		/// single byte 80 gives -128.
		/// </summary>
		internal long ReadInt64(int index)
		{
			this.SeekElement(index);
			this.ReadHeader();
			int num = this.PeekByte();
			bool flag = this.ContentLength > 9 || (this.ContentLength == 9 && num != 0);
			if (flag)
			{
				throw new MimeCodecException(BerStream.DecodingError, "Error decoding.");
			}
			long num2 = ((num & 128) != 0) ? -1L : 0L;
			for (int i = 0; i < this.ContentLength; i++)
			{
				num2 = (num2 << 8 | (long)this.ReadByte());
			}
			return num2;
		}

		internal byte[] ReadBytesAt(int index)
		{
			this.SeekElement(index);
			return this.ReadContentBytes();
		}

		internal byte[] TryReadBytes(int index, int ignoredCode)
		{
			byte[] result;
			try
			{
				this.SeekElement(index);
				bool flag = this.Position >= this.Limit;
				if (flag)
				{
					result = null;
				}
				else
				{
					result = this.ReadContentBytes();
				}
			}
			catch (MimeCodecException ex)
			{
				bool flag2 = ex.GetErrorCode() != ignoredCode;
				if (!flag2)
				{
					result = null;
				}
				else
				{
					throw;
				}
			}
			return result;
		}

		/// <summary>
		/// Reads the header at Position and returns a reader over the same buffer, starting at the
		/// content. A definite length bounds it at the content end. For an indefinite length its
		/// Limit stays at the buffer end, and it relies on the end-of-contents pair to stop. Its
		/// ParentIndefinite is this element's IsIndefinite.
		/// </summary>
		protected internal BerStream OpenSubReader()
		{
			this.ReadHeader();
			BerStream berStream = new BerStream(this.Buffer, this.Identifier, this);
			berStream.Position = this.Position;
			bool flag = !this.IsIndefinite;
			if (flag)
			{
				berStream.Limit = this.Position + this.ContentLength;
			}
			return berStream;
		}

		/// <summary>
		/// Finishes a sub-reader, which must be exhausted. The two marker bytes are stepped over
		/// when its element used indefinite length, and the parent's Position moves to the same
		/// point so the parent continues after the element.
		/// </summary>
		protected internal void SkipEndOfContents()
		{
			bool flag = !this.IsAtEnd();
			if (flag)
			{
				throw new MimeCodecException(BerStream.DecodingError, "Error decoding.");
			}
			bool flag2 = this.ParentIndefinite;
			if (flag2)
			{
				this.Position += 2;
			}
			bool flag3 = this.Parent != null;
			if (flag3)
			{
				this.Parent.Position = this.Position;
			}
		}

		/// <summary>
		/// Returns the content octets and moves Position past them; a definite length copies the
		/// bytes directly. An indefinite length is read as a constructed string: the reader steps
		/// back over the header, opens a sub-reader and concatenates the content of each inner
		/// element, recursively, up to the end-of-contents pair. SkipEndOfContents then carries
		/// Position back to this reader.
		/// </summary>
		internal byte[] ReadContentBytes()
		{
			this.ReadHeader();
			bool flag = !this.IsIndefinite;
			byte[] result;
			if (flag)
			{
				bool flag2 = this.Position + this.ContentLength > this.Buffer.Length;
				if (flag2)
				{
					throw new MimeCodecException(BerStream.EndOfData, "No more data.");
				}
				byte[] array = new byte[this.ContentLength];
				Array.Copy(this.Buffer, this.Position, array, 0, this.ContentLength);
				this.Position += this.ContentLength;
				result = array;
			}
			else
			{
				bool flag3 = (this.Identifier | BerStream.ConstructedForm) == 0;
				if (flag3)
				{
					throw new MimeCodecException(BerStream.DecodingError, "Error decoding.");
				}
				// An indefinite header always takes two bytes here, since ReadHeader rejects tag
				// number 31 and the indefinite length is the single byte 0x80.
				this.Position -= 2;
				BerStream berStream = this.OpenSubReader();
				ByteBuffer6 byteBuffer = new ByteBuffer6();
				while (!berStream.IsAtEnd())
				{
					byteBuffer.AppendBytes(berStream.ReadContentBytes());
				}
				berStream.SkipEndOfContents();
				result = byteBuffer.ToArray();
			}
			return result;
		}

		internal string ReadIpAddress(int index)
		{
			byte[] array = this.ReadBytesAt(index);
			bool flag = array.Length != 4;
			if (flag)
			{
				throw new MimeCodecException(BerStream.DecodingError, "Error decoding.");
			}
			return (array[0] & byte.MaxValue) + "." + (array[1] & byte.MaxValue) + "." + (array[2] & byte.MaxValue) + "." + (array[3] & byte.MaxValue);
		}

		/// <summary>
		/// The first content byte is the count of unused bits in the last byte and must be 0 to 7;
		/// empty content is rejected. The array is returned with that byte included.
		/// </summary>
		internal byte[] ReadBitStringBytes()
		{
			byte[] array = this.ReadContentBytes();
			bool flag = this.ContentLength == 0 || array[0] > 7;
			if (flag)
			{
				throw new MimeCodecException(BerStream.DecodingError, "Error decoding.");
			}
			return array;
		}

		internal int[] ReadObjectId(int index)
		{
			this.SeekElement(index);
			return this.ReadObjectIdComponents();
		}

		internal string ReadObjectIdText()
		{
			return BerStream.FormatObjectId(this.ReadObjectIdComponents());
		}

		/// <summary>
		/// Decodes base-128 subidentifiers, each a run of bytes with bit 7 set on every byte except
		/// the last. Components are stored from index 1 so that the first subidentifier can later
		/// be split into the first two arcs, as value / 40 and value % 40. Example: 2A 86 48 gives
		/// 42 and 6*128+72 = 840, producing {1, 2, 840}. Empty content returns {0}, and at most 254
		/// subidentifiers fit.
		/// </summary>
		internal int[] ReadObjectIdComponents()
		{
			int num = 1;
			int[] array = new int[BerStream.ByteMask];
			this.ReadHeader();
			bool flag = this.ContentLength == 0;
			int[] result;
			if (flag)
			{
				result = new int[1];
			}
			else
			{
				int num2 = this.ContentLength;
				while (num2 > 0)
				{
					int num3 = 0;
					int num4;
					do
					{
						num4 = this.ReadByte();
						// The mask tests the top seven bits, so a subidentifier that another 7-bit
						// shift would overflow is rejected.
						bool flag2 = (num3 & 4261412864L) != 0L;
						if (flag2)
						{
							throw new MimeCodecException(BerStream.DecodingError, "Error decoding: subidentifier too long.");
						}
						num3 = (num3 << 7) + (num4 & -129);
						num2--;
					}
					while ((num4 & 128) != 0);
					bool flag3 = num == BerStream.ByteMask;
					if (flag3)
					{
						throw new MimeCodecException(BerStream.DecodingError, "Error decoding: MaxObjID value (" + BerStream.ByteMask + ") has been reached.");
					}
					array[num++] = num3;
				}
				int[] array2 = new int[num];
				Array.Copy(array, 0, array2, 0, num);
				int num5 = array2[1];
				array2[0] = num5 / 40;
				array2[1] = num5 % 40;
				result = array2;
			}
			return result;
		}

		internal string ReadObjectIdString(int index)
		{
			return BerStream.FormatObjectId(this.ReadObjectId(index));
		}

		/// <summary>
		/// A NULL must have zero content length. Position stops right after the length byte.
		/// </summary>
		internal void ReadNull()
		{
			this.ReadHeader();
			bool flag = this.ContentLength != 0;
			if (flag)
			{
				throw new MimeCodecException(BerStream.DecodingError, "Error decoding: malformed NULL.");
			}
		}

		/// <summary>
		/// Returns the identifier byte of the element at index without consuming it.
		/// </summary>
		internal int ReadTaggedInteger(int index)
		{
			this.SeekElement(index);
			return this.PeekByte();
		}

		/// <summary>
		/// Returns the byte at Position without consuming it, or -1 (the value of NoValue) when the
		/// data has run out.
		/// </summary>
		internal int TryReadInteger()
		{
			int result;
			try
			{
				result = this.PeekByte();
			}
			catch (MimeCodecException)
			{
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// Only single-byte identifiers are supported: tag number 31 signals the multi-byte form
		/// and raises UnsupportedVersion.
		/// </summary>
		internal void ReadHeader()
		{
			this.Identifier = this.ReadByte();
			bool flag = (this.Identifier & BerStream.TagNumberMask) == BerStream.TagNumberMask;
			if (flag)
			{
				throw new MimeCodecException(BerStream.UnsupportedVersion, "Unsupported version.");
			}
			this.ReadLength();
		}

		/// <summary>
		/// Decodes the length octets. An identifier and length byte that are both zero apart from
		/// bit 0x20 set IsValidHeader and leave ContentLength untouched. A byte under 128 is the
		/// length itself. Otherwise its low seven bits count the big-endian length bytes that
		/// follow: a count of 0 means indefinite length and keeps the old ContentLength, and a
		/// count above 4 is rejected. Example: 82 01 2C gives 300.
		/// </summary>
		internal void ReadLength()
		{
			int value = this.ReadByte();
			this.IsValidHeader = ((this.Identifier & -33) == 0 && (value & -33) == 0);
			bool flag = this.IsValidHeader;
			if (!flag)
			{
				bool flag2 = (value & 128) > 0;
				if (flag2)
				{
					value = (byte)(value & -129);
					this.IsIndefinite = (value == 0);
					bool flag3 = this.IsIndefinite;
					if (flag3)
					{
						return;
					}
					bool flag4 = value > 4;
					if (flag4)
					{
						throw new MimeCodecException(BerStream.DecodingError, "Error decoding.");
					}
					this.ContentLength = 0;
					for (int i = 0; i < value; i++)
					{
						this.ContentLength = (this.ContentLength << 8 | this.ReadByte());
					}
				}
				else
				{
					this.ContentLength = value;
					this.IsIndefinite = false;
				}
				// Four length bytes with the top bit set come out as a negative int and are
				// rejected here.
				bool flag5 = this.ContentLength < 0;
				if (flag5)
				{
					throw new MimeCodecException(BerStream.DecodingError, "Error decoding.");
				}
			}
		}

		/// <summary>
		/// Returns the byte at Position as 0 to 255 without advancing; Limit, not Buffer.Length,
		/// marks the end.
		/// </summary>
		protected internal int PeekByte()
		{
			bool flag = this.Position >= this.Limit;
			if (flag)
			{
				throw new MimeCodecException(BerStream.EndOfData, "No more data.");
			}
			return (this.Buffer[this.Position] & byte.MaxValue);
		}

		internal int GetPosition()
		{
			return this.Position;
		}

		internal int ReadByte()
		{
			bool flag = this.Position >= this.Limit;
			if (flag)
			{
				throw new MimeCodecException(BerStream.EndOfData, "No more data.");
			}
			return (this.Buffer[this.Position++] & byte.MaxValue);
		}

		/// <summary>
		/// Moves Position to the start of the child at index. scan.Length and scan.Position cache
		/// the last index reached and its offset, so seeking forward continues from there while a
		/// smaller index restarts from offset 0. Each skipped element costs one header read plus
		/// its content length; for example, index 2 from a fresh cache skips elements 0 and 1.
		/// </summary>
		internal void SeekElement(int index)
		{
			bool flag = index < this.scan.Length;
			if (flag)
			{
				this.scan.Position = (this.scan.Length = 0);
			}
			for (this.Position = this.scan.Position; this.scan.Length < index; this.scan.Length++)
			{
				this.ReadHeader();
				this.Position += this.ContentLength;
			}
			this.scan.Position = this.Position;
		}

		/// <summary>
		/// Splits text into runs of characters for which CharClassifier.P holds, skipping the
		/// characters between runs, and converts each non-empty run with ParseLong into an int
		/// component. The work array holds 255 slots, and the result is trimmed to the count found.
		/// </summary>
		internal static int[] ParseObjectId(string text)
		{
			int[] array = new int[BerStream.ByteMask];
			int num = 0;
			int start = 0;
			int end = 0;
			int length = ValueHelper.MeasureStringLength<string>(text, 467, 454);
			while (end < length)
			{
				start = end;
				while (start < length && !CharClassifier.P(ColumnVisitor.ReadCharAt<string>(text, start, '\u008C', '\u00E3'), '\u00DB', 168))
				{
					start++;
				}
				end = start;
				while (end < length && CharClassifier.P(ColumnVisitor.ReadCharAt<string>(text, end, 'u', '\u001A'), '\u0369', 794))
				{
					end++;
				}
				bool flag = start != end;
				if (flag)
				{
					array[num++] = (int)global::EvdeFen.Functions.TOSTRING.ParseLong<string>(ByteConverter.Substring(text, start, end), 817, '\u0334');
				}
			}
			int[] array2 = new int[num];
			Array.Copy(array, 0, array2, 0, num);
			return array2;
		}

		internal void SetTag(int tag)
		{
			this.scan.Level = tag;
		}

		/// <summary>
		/// Passes value.Content to the node. A positive Overhead also sets ExtraLength to that
		/// overhead plus the node's S() result, which makes ReadValue choose an indefinite-length
		/// header.
		/// </summary>
		internal void WriteEncoded(EncodedValue value)
		{
			bool flag = value.Overhead > 0;
			if (flag)
			{
				this.ExtraLength = value.Overhead + (int)this.scan.Node.S();
			}
			try
			{
				this.scan.Node.u(value.Content);
			}
			catch (IOException ex)
			{
				throw new MimeCodecException(ex);
			}
		}

		internal void WriteRawBytes(byte[] data)
		{
			try
			{
				this.scan.Node.u(data);
			}
			catch (IOException ex)
			{
				throw new MimeCodecException(ex);
			}
		}

		internal void WriteOctetString(byte[] data)
		{
			this.WriteSizedBytes(data, 4);
		}

		internal void WriteInteger(int value)
		{
			this.WriteSizedInteger(value, 2);
		}

		internal void WriteSignedInteger(int value)
		{
			this.WriteSignedSized(value, 2);
		}

		internal void WriteLongInteger(long value)
		{
			this.WriteSizedLong(value, 2);
		}

		/// <summary>
		/// Hands the tag, a length of 1, then 255 for true or 0 for false to the node.
		/// </summary>
		internal void WriteBoolean(bool value, int tag)
		{
			try
			{
				BerStream.WriteTagAndLength(this.scan.Node, tag, 1);
				this.scan.Node.u(value ? BerStream.ByteMask : 0);
			}
			catch (IOException ex)
			{
				throw new MimeCodecException(ex);
			}
		}

		internal void WriteBooleanValue(bool value)
		{
			this.WriteBoolean(value, 1);
		}

		internal void WriteIntegerTagged(int value, int tag)
		{
			this.WriteSizedInteger(value, tag);
		}

		internal void WriteEnumerated(int value)
		{
			this.WriteSignedSized(value, BerStream.EnumeratedTag);
		}

		internal void WriteTaggedBytes(byte[] data, int tag)
		{
			this.WriteSizedBytes(data, tag);
		}

		internal void WriteOctetBytes(byte[] data)
		{
			this.WriteSizedBytes(data, 4);
		}

		internal void WriteIpAddress(string address)
		{
			this.WriteIpAddressTagged(address, 4);
		}

		internal void WriteNullValue()
		{
			this.WriteEmpty(5);
		}

		/// <summary>
		/// The object identifier is written with the given tag.
		/// </summary>
		internal void WriteObjectIdentifierTagged(string objectId, int tag)
		{
			this.WriteObjectIdComponents(BerStream.ParseObjectId(objectId), tag);
		}

		internal void WriteObjectIdentifier(string objectId)
		{
			this.WriteObjectIdComponents(BerStream.ParseObjectId(objectId), 6);
		}

		/// <summary>
		/// 48 is SequenceTag combined with ConstructedForm (16 | 32); ReadValue uses scan.Level as
		/// the outer tag.
		/// </summary>
		internal void BeginSequence()
		{
			this.scan.Level = 48;
		}

		/// <summary>
		/// 49 is SetTag2 combined with ConstructedForm (17 | 32).
		/// </summary>
		internal void BeginSet()
		{
			this.scan.Level = 49;
		}

		/// <summary>
		/// Encodes value as minimal two's complement. While the top nine bits are all 0 or all 1
		/// the top byte is redundant, so it is dropped by shifting left, keeping at least one byte.
		/// Example: 127 ends as the single byte 7F, 128 keeps two bytes 00 80, and -1 ends as FF.
		/// The bytes are then taken from the top of the shifted value.
		/// </summary>
		internal void WriteSizedInteger(int value, int tag)
		{
			uint num = 4286578688U;
			int num2 = 4;
			while ((((long)value & (long)((ulong)num)) == 0L || ((long)value & (long)((ulong)num)) == (long)((ulong)num)) && num2 > 1)
			{
				num2--;
				value <<= 8;
			}
			try
			{
				BerStream.WriteTagAndLength(this.scan.Node, tag, num2);
			}
			catch (IOException ex)
			{
				throw new MimeCodecException(ex);
			}
			num = 4278190080U;
			while (num2 > 0)
			{
				this.scan.Node.u((int)(byte)((value & (int)num) >> BerStream.TopByteShift));
				value <<= 8;
				num2--;
			}
		}

		/// <summary>
		/// Treats value as unsigned 32 bits. When the top bit is set, a zero byte goes in front and
		/// the length grows to five, and leading bytes are dropped only while the top nine bits are
		/// zero. Example: -1 becomes 00 FF FF FF FF, 128 becomes 00 80, and 5 becomes 05.
		/// </summary>
		internal void WriteSignedSized(int value, int tag)
		{
			bool flag = false;
			int num2 = 4;
			uint num4 = 4278190080U;
			bool flag2 = ((value & (int)num4) >> BerStream.TopByteShift & 128) != 0;
			if (flag2)
			{
				flag = true;
				num2++;
			}
			num4 = 4286578688U;
			while (((long)value & (long)((ulong)num4)) == 0L && num2 > 1)
			{
				num2--;
				value <<= 8;
			}
			try
			{
				BerStream.WriteTagAndLength(this.scan.Node, tag, num2);
			}
			catch (IOException ex)
			{
				throw new MimeCodecException(ex);
			}
			bool flag3 = flag;
			if (flag3)
			{
				this.scan.Node.u(0);
				num2--;
			}
			num4 = 4278190080U;
			while (num2 > 0)
			{
				this.scan.Node.u((int)(byte)((value & (int)num4) >> BerStream.TopByteShift));
				value <<= 8;
				num2--;
			}
		}

		/// <summary>
		/// Always writes all eight bytes of value, plus a leading zero byte when the top bit is
		/// set: 1 becomes seven 00 bytes then 01, and -1 becomes 00 followed by eight FF bytes.
		/// Each pass hands over the high word's top byte and shifts the low word's top byte into
		/// the high word.
		/// </summary>
		internal void WriteSizedLong(long value, int tag)
		{
			bool flag = false;
			int num2 = 8;
			uint num3 = (uint)(value & 4294967295L);
			uint num4 = (uint)(value >> 32);
			uint num5 = 4278190080U;
			bool flag2 = ((num4 & num5) >> BerStream.TopByteShift & 128U) != 0U;
			if (flag2)
			{
				flag = true;
				num2++;
			}
			try
			{
				BerStream.WriteTagAndLength(this.scan.Node, tag, num2);
			}
			catch (IOException ex)
			{
				throw new MimeCodecException(ex);
			}
			bool flag3 = flag;
			if (flag3)
			{
				this.scan.Node.u(0);
				num2--;
			}
			while (num2 > 0)
			{
				this.scan.Node.u((int)((num4 & num5) >> BerStream.TopByteShift));
				num4 = (num4 << 8 | ((num3 & num5) >> BerStream.TopByteShift));
				num3 <<= 8;
				num2--;
			}
		}

		/// <summary>
		/// Builds a primitive element from the tag, data.Length as the length and then data; null
		/// data raises EncodingError. An IOException from the node is rethrown as
		/// MimeCodecException here, as in the other Write methods.
		/// </summary>
		internal void WriteSizedBytes(byte[] data, int tag)
		{
			bool flag = data == null;
			if (flag)
			{
				throw new MimeCodecException(BerStream.EncodingError, "Error encoding.");
			}
			try
			{
				BerStream.WriteTagAndLength(this.scan.Node, tag, data.Length);
				this.scan.Node.u(data);
			}
			catch (IOException ex)
			{
				throw new MimeCodecException(ex);
			}
		}

		internal void WriteBitString(byte[] data)
		{
			this.WriteBitStringTagged(data, 2);
		}

		internal void WriteBitStringTagged(byte[] data, int tag)
		{
			bool flag = data == null;
			if (flag)
			{
				throw new MimeCodecException(BerStream.EncodingError, "Error encoding.");
			}
			// A zero byte goes in front of data when it has more than one byte and the first is
			// 128 or more, and the length counts that byte.
			bool flag2 = data.Length > 1 && data[0] >= 128;
			try
			{
				BerStream.WriteTagAndLength(this.scan.Node, tag, data.Length + (flag2 ? 1 : 0));
				bool flag3 = flag2;
				if (flag3)
				{
					this.scan.Node.u(0);
				}
				this.scan.Node.u(data);
			}
			catch (IOException ex)
			{
				throw new MimeCodecException(ex);
			}
		}

		internal void WriteBitStringChecked(byte[] data, int tag)
		{
			// Demands a valid unused-bits count (0 to 7) in data[0] before writing data unchanged.
			bool flag = data == null || data.Length == 0 || data[0] > 7;
			if (flag)
			{
				throw new MimeCodecException(BerStream.EncodingError, "Error encoding.");
			}
			this.WriteSizedBytes(data, tag);
		}

		internal void WriteIpAddressTagged(string address, int tag)
		{
			try
			{
				// A HostUnknownException from the address lookup becomes EncodingError;
				// WriteIpAddress passes tag 4.
				this.WriteSizedBytes(IpAddressHelper.ToBytes(IpAddressHelper.GetAddress(address)), tag);
			}
			catch (HostUnknownException)
			{
				throw new MimeCodecException(BerStream.EncodingError, "Error encoding: IPAddress not known.");
			}
		}

		internal void WriteEmpty(int tag)
		{
			try
			{
				BerStream.WriteTagAndLength(this.scan.Node, tag, 0);
			}
			catch (IOException ex)
			{
				throw new MimeCodecException(ex);
			}
		}

		/// <summary>
		/// Builds the content in a temporary ContextState, then writes the tag, the resulting
		/// array's length and the array itself. The first two arcs merge into 40 * first + second,
		/// and fewer than two components give a single 0. Later components under 127 go out as one
		/// value. Larger ones are split into 7-bit groups, highest first, with bit 7 set on every
		/// group but the last. Example: 840 gives 86 48, so "1.2.840" encodes as 2A 86 48.
		/// </summary>
		private void WriteObjectIdComponents(int[] components, int tag)
		{
			int num = components.Length;
			int num2 = 0;
			ContextState stream = new ContextState();
			bool flag = num < 2;
			if (flag)
			{
				stream.u(0);
				num2++;
			}
			else
			{
				stream.u(40 * components[0] + components[1]);
				num2 += 2;
			}
			while (num2 < num)
			{
				uint value = (uint)components[num2++];
				bool flag2 = value < 127U;
				if (flag2)
				{
					stream.u((int)value);
				}
				else
				{
					uint num4 = 127U;
					int num5 = 0;
					uint num6 = 127U;
					// Finds the highest non-zero 7-bit group: num4 ends as its mask and num5 as
					// its shift.
					for (int i = 0; num6 != 0U; i += 7)
					{
						bool flag3 = (value & num6) != 0U;
						if (flag3)
						{
							num4 = num6;
							num5 = i;
						}
						num6 <<= 7;
					}
					while (num4 != 127U)
					{
						// The group mask at shift 28 keeps only four bits in a uint, so once
						// shifted right it is replaced with the full seven-bit mask at shift 21.
						bool flag4 = num4 == 31457280U;
						if (flag4)
						{
							num4 = 266338304U;
						}
						stream.u((int)((value & num4) >> num5 | 128U));
						num4 >>= 7;
						num5 -= 7;
					}
					stream.u((int)(value & num4));
				}
			}
			byte[] encoded = stream.O();
			try
			{
				BerStream.WriteTagAndLength(this.scan.Node, tag, encoded.Length);
				this.scan.Node.u(encoded);
			}
			catch (IOException ex)
			{
				throw new MimeCodecException(ex);
			}
		}

		/// <summary>
		/// Appends another writer's output. When other.scan.Level holds a tag, the output gets a
		/// definite-length header sized by other's node S(); otherwise the bytes are added bare.
		/// </summary>
		internal void WriteSubEncoding(BerStream other)
		{
			try
			{
				bool flag = other.scan.Level != 0;
				if (flag)
				{
					BerStream.WriteTagAndLength(this.scan.Node, other.scan.Level, (int)other.scan.Node.S());
				}
				this.scan.Node.u(other.scan.Node.O());
			}
			catch (IOException ex)
			{
				throw new MimeCodecException(ex);
			}
		}

		private static void WriteTagAndLength(OutputStream stream, int tag, int length)
		{
			stream.u(tag);
			BerStream.WriteLength(stream, length);
		}

		/// <summary>
		/// The length byte 128 alone marks indefinite length; the content must then end with two
		/// zero bytes, which ReadValue adds.
		/// </summary>
		private static void WriteIndefiniteHeader(OutputStream stream, int tag)
		{
			stream.u(tag);
			stream.u(128);
		}

		/// <summary>
		/// Lengths below 128 take one byte. Larger ones take 0x80 plus the count of bytes needed,
		/// then those bytes, most significant first; 300 needs two bytes, giving 82 01 2C.
		/// </summary>
		private static void WriteLength(OutputStream stream, int length)
		{
			bool flag = length < 128;
			if (flag)
			{
				stream.u(length);
			}
			else
			{
				int num = 0;
				for (int i = 0; i < 4; i++)
				{
					bool flag2 = length >> 8 * i != 0;
					if (flag2)
					{
						num = i + 1;
					}
				}
				stream.u(num | 128);
				for (int i = num; i > 0; i--)
				{
					stream.u((length >> 8 * i - 8 & BerStream.ByteMask));
				}
			}
		}

		internal bool GetUseDefiniteLength()
		{
			return this.UseDefiniteLength;
		}

		internal void SetUseDefiniteLength(bool value)
		{
			this.UseDefiniteLength = value;
		}

		internal byte[] ReadValueBytes()
		{
			EncodedValue encodedValue = this.ReadValue();
			return encodedValue.Content;
		}

		/// <summary>
		/// Produces the final encoding. With a tag in scan.Level the node's octets are wrapped. If
		/// ExtraLength is positive or UseDefiniteLength is off, the wrapper is an indefinite header
		/// plus trailing 00 00, and Overhead becomes ExtraLength + 2. Otherwise the wrapper is a
		/// definite header sized by S(). Without a tag the raw octets are returned with Overhead
		/// equal to ExtraLength.
		/// </summary>
		internal EncodedValue ReadValue()
		{
			EncodedValue encodedValue = new EncodedValue();
			bool flag = this.scan.Level != 0;
			if (flag)
			{
				ContextState stream = new ContextState();
				try
				{
					bool flag2 = this.ExtraLength > 0 || !this.UseDefiniteLength;
					if (flag2)
					{
						BerStream.WriteIndefiniteHeader(stream, this.scan.Level);
						encodedValue.Overhead = this.ExtraLength + 2;
					}
					else
					{
						BerStream.WriteTagAndLength(stream, this.scan.Level, (int)this.scan.Node.S());
					}
					stream.u(this.scan.Node.O());
					bool flag3 = encodedValue.Overhead != 0;
					if (flag3)
					{
						stream.u(new byte[2]);
					}
					encodedValue.Content = stream.O();
				}
				catch (IOException ex)
				{
					throw new MimeCodecException(ex);
				}
			}
			else
			{
				encodedValue.Content = this.scan.Node.O();
				encodedValue.Overhead = this.ExtraLength;
			}
			return encodedValue;
		}

		/// <summary>
		/// Checks, through a worklist that starts with data, that data splits into well-formed
		/// elements. The first header of each item is read; the content of a constructed element is
		/// added to the list, and any bytes after the element are added as its siblings. It returns
		/// false when a definite length overruns its data, when an indefinite element has no zero
		/// pair, or on any exception.
		/// </summary>
		public static bool IsValidEncoding(byte[] data)
		{
			ObjectStack2 pending = new ObjectStack2();
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(pending, data, 38, '0');
			while (pending.GetCount() > 0)
			{
				byte[] bytes = (byte[])pending.ReadAt(0);
				pending.DeleteAt(0);
				try
				{
					BerStream ne = new BerStream(bytes);
					ne.ReadHeader();
					int contentLength = ne.ContentLength;
					byte[] array = null;
					byte[] array2 = null;
					bool flag = ne.IsIndefinite;
					if (flag)
					{
						bool flag2 = false;
						// For indefinite length, the first pair of bytes that are zero apart from
						// bit 0x20 is taken as the end marker. The bytes before it are the
						// content, and the bytes after it are the next sibling.
						for (int i = ne.Position; i < ne.Limit - 1; i++)
						{
							byte b = ne.Buffer[i];
							byte b2 = ne.Buffer[i + 1];
							bool flag3 = (b & -33) == 0 && (b2 & -33) == 0;
							if (flag3)
							{
								flag2 = true;
								bool flag4 = (ne.Identifier & BerStream.ConstructedForm) == BerStream.ConstructedForm;
								if (flag4)
								{
									array = PemEncodingHelper.CopyRange(ne.Buffer, ne.Position, i - ne.Position);
								}
								bool flag5 = i + 2 < ne.Limit;
								if (flag5)
								{
									array2 = PemEncodingHelper.CopyRange(ne.Buffer, i + 2, ne.Limit - i - 2);
								}
								break;
							}
						}
						bool flag6 = !flag2;
						if (flag6)
						{
							return false;
						}
					}
					else
					{
						bool flag7 = ne.Position + contentLength <= ne.Limit;
						if (flag7)
						{
							bool flag8 = (ne.Identifier & BerStream.ConstructedForm) == BerStream.ConstructedForm;
							if (flag8)
							{
								array = PemEncodingHelper.CopyRange(ne.Buffer, ne.Position, contentLength);
							}
							bool flag9 = ne.Position + contentLength < ne.Limit;
							if (flag9)
							{
								array2 = PemEncodingHelper.CopyRange(ne.Buffer, ne.Position + contentLength, ne.Limit - ne.Position - contentLength);
							}
						}
						else
						{
							return false;
						}
					}
					bool flag10 = array != null;
					if (flag10)
					{
						EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(pending, array, 500, '\u01E2');
					}
					bool flag11 = array2 != null;
					if (flag11)
					{
						EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(pending, array2, 538, '\u020C');
					}
				}
				catch (Exception)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Holds the data being decoded; readers from OpenSubReader share it with their parent.
		/// </summary>
		protected internal byte[] Buffer;

		protected internal int Position;

		/// <summary>
		/// Exclusive end for reads; a definite-length sub-reader sets it below Buffer.Length.
		/// </summary>
		protected internal int Limit;

		/// <summary>
		/// Identifier octet of the last header read.
		/// </summary>
		protected internal int Identifier;

		/// <summary>
		/// Content length from the last definite-length header.
		/// </summary>
		protected internal int ContentLength;

		protected internal bool IsIndefinite;

		/// <summary>
		/// True when this reader covers an indefinite-length element whose end-of-contents pair
		/// must be skipped.
		/// </summary>
		protected internal bool ParentIndefinite;

		/// <summary>
		/// Set when the last header read was an end-of-contents pair.
		/// </summary>
		protected internal bool IsValidHeader;

		/// <summary>
		/// Reader whose Position SkipEndOfContents updates; null for top-level readers.
		/// </summary>
		protected internal BerStream Parent;

		/// <summary>
		/// When false, ReadValue uses indefinite length even without extra overhead.
		/// </summary>
		internal bool UseDefiniteLength;

		/// <summary>
		/// Overhead carried from WriteEncoded into ReadValue.
		/// </summary>
		internal int ExtraLength;

		/// <summary>
		/// Holds the tag (Level), the SeekElement cache (Length as the element index, Position as
		/// its offset) and the output node.
		/// </summary>
		private XmlAlgorithmMapper.ScanState scan;

		/// <summary>
		/// Error codes carried by MimeCodecException.
		/// </summary>
		public const int EncodingError = 445;

		public const int DecodingError = 446;

		public const int EndOfData = 447;

		public const int UnsupportedVersion = 305;

		/// <summary>
		/// Universal tag numbers.
		/// </summary>
		public const int BooleanTag = 1;

		public const int IntegerTag = 2;

		public const int BitStringTag = 3;

		public const int OctetStringTag = 4;

		public const int NullTag = 5;

		public const int ObjectIdentifierTag = 6;

		public const int EnumeratedTag = 10;

		public const int Utf8StringTag = 12;

		public const int SequenceTag = 16;

		public const int SetTag2 = 17;

		public const int PrintableStringTag = 19;

		public const int Ia5StringTag = 22;

		public const int UtcTimeTag = 23;

		/// <summary>
		/// Shift that brings the top byte of an int down to the low byte.
		/// </summary>
		public const int TopByteShift = 24;

		/// <summary>
		/// Class bits of an identifier octet.
		/// </summary>
		public const int UniversalClass = 0;

		public const int ApplicationClass = 64;

		public const int ContextClass = 128;

		public const int PrivateClass = 192;

		public const int PrimitiveForm = 0;

		/// <summary>
		/// Form bit 0x20, which separates constructed from primitive encodings.
		/// </summary>
		public const int ConstructedForm = 32;

		public const int LongFormBit = 128;

		public const int LongTagNumber = 30;

		/// <summary>
		/// Tag-number bits; the value 31 marks a multi-byte tag, which ReadHeader rejects.
		/// </summary>
		public const int TagNumberMask = 31;

		public const int LongLengthBit = 128;

		internal const int NoValue = -1;

		/// <summary>
		/// 255 also sizes the object-identifier work arrays and serves as the octet for boolean
		/// true.
		/// </summary>
		internal const int ByteMask = 255;

		private const int IntegerSize = 4;

		private const int LengthSize = 4;

		private const int LongSize = 8;
	}
}
