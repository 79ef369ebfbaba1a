using System.Globalization;
using kwo170n;
namespace kwo170n
{
	/// <summary>
	/// Time value: tag 23 for the two-digit-year form, 24 for the four-digit-year form.
	/// </summary>
	internal sealed class TimeElement : BerElement
	{
		internal string e = "";

		public TimeElement()
		{
			x = 23;
			B(false);
		}

		public TimeElement(string n)
		{
			x = 23;
			e = n;
			B(false);
		}

		public void f()
		{
			e = K();
			// Twelve digits plus "Z" make 13 characters, which is the short form; any other length
			// uses tag 24.
			if (((e != null) ? e.Length : 0) == 13)
			{
				x = 23;
			}
			else
			{
				x = 24;
			}
		}

		private static string K()
		{
			// Years before 2050 use the yyMMddHHmmss form, and later years use the four-digit-year
			// form.
			if (MelmeTro.AppOps.UpdateUser.W(361, 358).Year < 2050)
			{
				return MelmeTro.AppOps.UpdateUser.W(542, 529).ToString("yyMMddHHmmss", CultureInfo.InvariantCulture) + "Z";
			}
			return MelmeTro.AppOps.UpdateUser.W(630, 633).ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + "Z";
		}

		public override void GF(BerEncodingBuffer _)
		{
			_.O(TextByteUtil.HP(e), x);
		}

		protected internal override void jM()
		{
			e = TextByteUtil.Hi(t);
			// The tag is taken from the decoded header, so both time forms keep their tag on a
			// round trip.
			x = h;
		}
	}
}
