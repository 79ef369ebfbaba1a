using System.Data.SqlTypes;

namespace kwo170n
{
	internal sealed class RvS : Asn1Codec.KeyBase
	{
		/// <summary>
		/// The value starts as empty, never null.
		/// </summary>
		public RvS()
		{
			this.data = new EdY.SharedText();
			this.data.F = "";
		}

		public RvS(string value)
		{
			this.data = new EdY.SharedText();
			this.data.F = "";
			this.data.F = value;
		}

		public string r()
		{
			return this.data.F;
		}

		/// <summary>
		/// Null is stored as an empty string so the getter never returns null.
		/// </summary>
		public void S(string value)
		{
			this.data.F = ((value == null) ? "" : value);
		}

		/// <summary>
		/// A shallow copy; both copies share the same backing holder.
		/// </summary>
		public override object Clone()
		{
			return base.MemberwiseClone();
		}

		private EdY.SharedText data;
	}
}
