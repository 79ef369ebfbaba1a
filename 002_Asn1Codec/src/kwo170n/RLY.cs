/*
 * Holds three mutable strings with a getter and a setter for each; nothing here validates or links
 * them, and the parameterless constructor starts all three empty.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using MelmeTro.AppOps;

namespace kwo170n
{
	internal class RLY : Asn1Codec.KeyBase
	{
		protected internal string j;

		protected internal string t;

		protected internal string M;

		public RLY()
			: this("", "", "")
		{
		}

		public RLY(string first, string second, string third)
		{
			j = first;
			t = second;
			M = third;
		}

		public string S()
		{
			return j;
		}

		public string B()
		{
			return t;
		}

		public string E()
		{
			return M;
		}

		public void N(string value)
		{
			j = value;
		}

		public void u(string value)
		{
			t = value;
		}

		public void w(string value)
		{
			M = value;
		}

		/// <summary>
		/// A shallow copy is enough here because every field is an immutable string.
		/// </summary>
		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
