/*
 * Pairs a UTF-8 byte buffer with a slot string kept in a holder and a tag kept in the base field
 * d. Constructors fill all three from text or from a byte prefix. Clone gives the copy its own
 * holder and buffer, so later changes to either object stay separate.
 */
using System;

namespace Asn1Codec
{
	internal sealed class TextPayload : KeyBase
	{
		private ByteBuilder buffer;

		private FtpSession.ScratchHolder holder;

		public TextPayload() : this("", "", "")
		{
		}

		public TextPayload(string slotText, string text) : this(slotText, text, "")
		{
		}

		public TextPayload(string slotText, string text, string tag)
		{
			holder = new FtpSession.ScratchHolder();
			buffer = new ByteBuilder();
			object value = slotText;
			holder.Payload = (string)value;
			buffer.SetEncoding("UTF-8");
			buffer.AssignText(text);
			base.d = tag;
		}

		/// <summary>
		/// Takes the first count bytes of data as content. This overload does not assign the tag.
		/// </summary>
		public TextPayload(string slotText, byte[] data, int count)
		{
			holder = new FtpSession.ScratchHolder();
			buffer = new ByteBuilder();
			System.IComparable<string> value = slotText;
			holder.Payload = value as string;
			buffer.SetEncoding("UTF-8");
			buffer.AssignPrefix(data, count);
		}

		public string GetDivFlag()
		{
			return holder.Payload;
		}

		public string GetEncodedText()
		{
			return buffer.ToText();
		}

		public byte[] GetBytes(int offset, int count)
		{
			// Slice takes an end index, so offset 2 and count 3 request Slice(2, 5).
			System.Array bytes = buffer.Slice(offset, offset + count);
			return (byte[])bytes;
		}

		public int GetLength()
		{
			return buffer.GetLength();
		}

		public string ContributorUri()
		{
			return base.d;
		}

		public void SetSlotText(string text)
		{
			TextPayload self = this;
			object value = text;
			self.holder.Payload = value as string;
		}

		public void AppendText(string text)
		{
			buffer.AssignText(text);
		}

		public void AppendBytes(byte[] data)
		{
			buffer.Assign(data);
		}

		public void SetTag(string tag)
		{
			base.d = tag;
		}

		public override object Clone()
		{
			// MemberwiseClone copies the tag. Holder and buffer are replaced because the shallow
			// copy would still share them.
			TextPayload copy = (TextPayload)base.MemberwiseClone();
			int length = GetLength();
			copy.holder = new FtpSession.ScratchHolder();
			copy.holder.Payload = holder.Payload;
			copy.buffer = new ByteBuilder();
			copy.buffer.SetEncoding("UTF-8");
			copy.buffer.AssignPrefix(GetBytes(0, length), length);
			return copy;
		}
	}
}
