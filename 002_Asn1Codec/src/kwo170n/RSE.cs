/*
 * Holds six strings, one of them inside the extra object, with a setter and a getter for each. It
 * also offers a reset that blanks them all, a field-by-field copy and a field-by-field equality
 * test. The constructor creates extra before writing its field and then calls K(), so every field
 * of a new instance reads as empty.
 */
namespace kwo170n
{
	internal sealed class RSE
	{
		private string first;
		private string second;
		private string third;
		private string fourth;
		private string fifth;
		private EdY.SharedText extra;

		public RSE()
		{
			extra = new EdY.SharedText();
			first = "";
			extra.F = "";
			second = "";
			third = "";
			fourth = "";
			fifth = "";
			K();
		}

		public void K()
		{
			first = "";
			second = "";
			extra.F = "";
			third = "";
			fourth = "";
			fifth = "";
		}

		public void S(string value)
		{
			first = value;
		}

		public void D(string value)
		{
			extra.F = value;
		}

		public void v(string value)
		{
			second = value;
		}

		public void T(string value)
		{
			third = value;
		}

		public void X(string value)
		{
			fourth = value;
		}

		public void y(string value)
		{
			fifth = value;
		}

		public string H()
		{
			return first as string;
		}

		public string O()
		{
			return extra.F as string;
		}

		public string g()
		{
			return second as string;
		}

		public string J()
		{
			return third as string;
		}

		public string a()
		{
			return (string)fourth;
		}

		public string i()
		{
			return fifth as string;
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns></returns>
		public object D()
		{
			object clone = MemberwiseClone();
			return clone;
		}

		public static RSE N(object source)
		{
			// A null source gives null; a source of any other type gives a fresh instance with
			// every field empty.
			if (source == null)
				return null;

			var copy = new RSE();

			var original = source as RSE;
			if (original != null)
			{
				copy.first = original.first;
				copy.extra.F = original.extra.F;
				copy.second = original.second;
				copy.third = original.third;
				copy.fourth = original.fourth;
				copy.fifth = original.fifth;
			}

			return copy;
		}

		public static bool P(object first, object second)
		{
			// A null argument is compared as a new, all-empty instance, while a non-null argument
			// that is not an RSE makes the cast throw InvalidCastException. The result is true
			// only when every one of the six comparisons succeeds; they run in order and stop at
			// the first failure.
			var left = first == null ? new RSE() : (RSE)first;
			var right = second == null ? new RSE() : (RSE)second;
			return
				StringEqualsProxy.Q((string)left.first, right.first, 493, 471) &&
				StringEqualsProxy.Q((string)left.extra.F, right.extra.F, 823, 781) &&
				StringEqualsProxy.Q((string)left.second, right.second, 201, 243) &&
				StringEqualsProxy.Q((string)left.third, right.third, 956, 902) &&
				StringEqualsProxy.Q((string)left.fourth, right.fourth, 669, 679) &&
				left.fifth.Equals(right.fifth);
		}
	}
}
