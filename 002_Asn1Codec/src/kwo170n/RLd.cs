/*
 * Represents a form-data field with a name and a string value. The constructor passes the name to
 * jW, stores the value in valueInfo and passes "form-data" to B.
 */
using TextByteUtil = MelmeTro.ReadData.StreamReadHeaders;
using MelmeTro;

namespace kwo170n
{
	internal sealed class RLd : RLk
	{
		/// <summary>
		/// Only the jU override sets this; T bypasses it, so H keeps the result of the last jU
		/// call.
		/// </summary>
		private bool contentTypeFlag = false;

		private EdY.SharedText valueInfo = new EdY.SharedText();

		public RLd() : this("", "")
		{
		}

		public RLd(string name, string value) : base()
		{
			this.jW(name);
			this.Q(value);
			this.B("form-data");
		}

		protected internal override string sG()
		{
			return "";
		}

		public string K()
		{
			return (string)this.valueInfo.F;
		}

		public void Q(string value)
		{
			this.valueInfo.F = value;
		}

		/// <summary>
		/// Unlike T, this setter also records the result of TextByteUtil.ca for H and applies RXH.a to A.
		/// </summary>
		public override void jU(string contentType)
		{
			this.contentTypeFlag = TextByteUtil.ca(contentType);
			base.jU(contentType);
			RXH.a<System.Collections.ArrayList>(this.A, 267, 375);
		}

		public void T(string contentType)
		{
			base.jU(contentType);
		}

		public bool H()
		{
			bool flag = this.contentTypeFlag;
			return flag;
		}

		public override object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
