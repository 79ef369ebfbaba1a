using MelmeTro;
namespace Asn1Codec
{
	internal sealed class EncodedBuffer : ResourceInfo
	{
		protected internal byte[] Payload;
		public EncodedBuffer()
			: this("", "", "")
		{
		}
		public EncodedBuffer(string p)
			: this(p, "", "")
		{
		}
		public EncodedBuffer(string p, string z, string ac)
			: base(p, z, ac)
		{
		}
		public string ReadText()
		{
			return this.GetTitle();
		}
		public void SetText(string p)
		{
			base.SetTitle(p);
		}
		public string ReadString()
		{
			return base.GetPassword();
		}
		/// <summary>
		/// This writes the source name; the title is set through SetText.
		/// </summary>
		public void SetTitle(string p)
		{
			base.SetSourceName(p);
		}
		public byte[] GetBuffer()
		{
			return this.Payload;
		}
		/// <summary>
		/// Input passing the check is converted before being stored.
		/// </summary>
		public void SetBuffer(byte[] p)
		{
			if (BufferHelper.UO(p))
			{
				p = BufferHelper.g(8, p);
			}
			this.Payload = BufferHelper.e(p);
		}
		public void LoadSegment(byte[] p, int z, int ac)
		{
			this.Payload = BufferHelper.F(p, z, ac);
		}
		/// <summary>
		/// MemberwiseClone is shallow, so a clone shares the same Payload array with this instance
		/// until SetBuffer or LoadSegment replaces it.
		/// </summary>
		public override object Clone()
		{
			return base.MemberwiseClone();
		}
	}
}
