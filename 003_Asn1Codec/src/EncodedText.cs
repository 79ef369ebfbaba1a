/*
 * Keeps a text value, a label and a byte buffer in one holder object, with the buffer set up by
 * passing it "UTF-8". The constructors fill the holder, and the accessors read or extend it. Clone
 * rebuilds the holder so the copy does not keep this instance's holder.
 */
using System.Runtime.InteropServices;

namespace Asn1Codec
{
	internal sealed class EncodedText : ConnectionBase
	{
		[StructLayout(LayoutKind.Auto)]
		internal struct Envelope
		{
			internal string Label;

			internal string Source;

			internal byte[] Payload;
		}

		private CertificateHeader.StringHolder holder;

		public EncodedText() : this("", "", "")
		{
		}

		public EncodedText(string text, string value) : this(text, value, "")
		{
		}

		public EncodedText(string text, string value, string label)
		{
			holder = new CertificateHeader.StringHolder();
			holder.Owner = new ByteBuffer3();
			holder.Text = text;
			holder.Owner.f("UTF-8");
			holder.Owner.G(value);
			holder.Label = label;
		}

		/// <summary>
		/// Unlike the other constructors, this one never assigns the holder's Label. It also fills
		/// the buffer from bytes and count instead of from a string.
		/// </summary>
		public EncodedText(string text, byte[] bytes, int count)
		{
			holder = new CertificateHeader.StringHolder();
			holder.Owner = new ByteBuffer3();
			holder.Text = text;
			holder.Owner.f("UTF-8");
			holder.Owner.r(bytes, count);
		}

		public string GetText()
		{
			return holder.Text;
		}

		public string CloneText()
		{
			return holder.Owner.a() as string;
		}

		public byte[] GetBytes(int offset, int count)
		{
			// The buffer gets start and end positions, not a length: offset 2 and count 3 pass 2
			// and 5.
			return holder.Owner.d(offset, offset + count) as byte[];
		}

		public int GetLength()
		{
			return holder.Owner.j();
		}

		public string GetLabel()
		{
			return holder.Label;
		}

		public void SetText(string text)
		{
			holder.Text = text;
		}

		public void AppendText(string text)
		{
			holder.Owner.G(text);
		}

		public void AppendBytes(byte[] bytes)
		{
			holder.Owner.Y(bytes);
		}

		public void SetLabel(string label)
		{
			holder.Label = label;
		}

		public override object Clone()
		{
			// MemberwiseClone leaves the copy pointing at this holder. So the copy gets a fresh
			// holder and buffer, refilled with the GetLength() bytes read from this one.
			EncodedText copy = (EncodedText)MemberwiseClone();
			int length = GetLength();
			copy.holder = new CertificateHeader.StringHolder();
			copy.holder.Owner = new ByteBuffer3();
			copy.holder.Text = holder.Text;
			copy.holder.Owner.f("UTF-8");
			copy.holder.Owner.r(GetBytes(0, length), length);
			copy.holder.Label = holder.Label;
			return copy;
		}
	}
}
