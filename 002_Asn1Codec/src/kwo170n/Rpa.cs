/*
 * Holds eight strings and one long, given in one constructor call and read back through nine
 * getters. The long lives in base.S, and the first and fifth strings live in the fields object.
 * The parameterless constructor sets every string to empty and the long to 0.
 */
namespace kwo170n
{
	internal sealed class Rpa : Asn1Codec.KeyBase
	{
		private string thirdText;
		private string fourthText;
		private string seventhText;
		private string sixthText;
		private string eighthText;
		private string ninthText;
		private Lv.TextPair fields = new Lv.TextPair();
		public Rpa(string first, long second, string third, string fourth, string fifth, string sixth, string seventh, string eighth, string ninth)
		{
			// Getter map: Q first, f second, P third, w fourth, v fifth, i sixth, N seventh, K
			// eighth, S ninth.
			this.fields.j = fifth;
			this.thirdText = third;
			this.fourthText = fourth;
			this.fields.t = first;
			this.seventhText = seventh;
			this.sixthText = sixth;
			base.S = second;
			this.eighthText = eighth;
			this.ninthText = ninth;
		}
		public Rpa()
		{
			this.fields.j = "";
			this.thirdText = "";
			this.fourthText = "";
			this.fields.t = "";
			this.seventhText = "";
			this.sixthText = "";
			base.S = 0L;
			this.eighthText = "";
			this.ninthText = "";
		}
		public string v()
		{
			return this.fields.j;
		}
		public string P()
		{
			return this.thirdText;
		}
		public string w()
		{
			return this.fourthText;
		}
		public string Q()
		{
			return this.fields.t;
		}
		public string N()
		{
			return this.seventhText;
		}
		public string i()
		{
			return this.sixthText;
		}
		public long f()
		{
			long result = base.S;
			return result;
		}
		public string K()
		{
			return this.eighthText;
		}
		public string S()
		{
			return this.ninthText;
		}
		public override object Clone()
		{
			object result = base.MemberwiseClone();
			return result;
		}
	}
}
