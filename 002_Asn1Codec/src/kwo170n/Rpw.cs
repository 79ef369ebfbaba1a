/*
 * Holds three strings, the first in the shared fields object and the other two in its own fields,
 * read back by y, P and a. The default constructor sets all three to empty.
 */
namespace kwo170n
{
	internal sealed class Rpw : Asn1Codec.KeyBase
	{
		private string thirdPart;
		private string secondPart;
		private EdY.SharedText fields = new EdY.SharedText();
		public Rpw()
		{
			this.fields.F = "";
			this.secondPart = "";
			this.thirdPart = "";
		}
		public Rpw(string first, string second, string third)
		{
			this.fields.F = first;
			this.secondPart = second;
			this.thirdPart = third;
		}
		public string y()
		{
			return this.fields.F;
		}
		public string P()
		{
			return this.secondPart;
		}
		public string a()
		{
			return this.thirdPart;
		}
		public override object Clone()
		{
			object result = base.MemberwiseClone();
			return result;
		}
	}
}
