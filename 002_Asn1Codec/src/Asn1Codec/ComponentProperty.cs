/*
 * Holds a named string value with an optional group, with the value kept in the `Payload` of a
 * `FtpSession.ScratchHolder`. The constructors chain down to the three-argument one, using "" for
 * any value not given. `CopyOf` builds a new holder and copies each value into it. `AreEqual`
 * compares all three strings and treats null as an empty property.
 */
#pragma warning disable 1591

namespace Asn1Codec
{
	internal sealed class ComponentProperty
	{
		private string name;
		private string group;
		private FtpSession.ScratchHolder
			value = new FtpSession.ScratchHolder();

		public ComponentProperty() : this("", "", "")
		{
		}

		/// <summary>
		/// Second argument is the value, not the group; the group defaults to "".
		/// </summary>
		public ComponentProperty(string a, string c) : this(a, c, "")
		{
		}

		public ComponentProperty(string a, string c, string q)
		{
			this.name = a;
			this.value.Payload = c;
			this.group = q;
		}

		public string Name()
		{
			return name;
		}

		public string Value()
		{
			return this.value.Payload;
		}

		public string Group()
		{
			return group;
		}

		public void SetName(string a)
		{
			name = a;
		}

		public void SetValue(string a)
		{
			this.value.Payload = a;
		}

		public void SetGroup(string a)
		{
			group = a;
		}

		public object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// Null gives null, a non-`ComponentProperty` object gives an empty property, and otherwise
		/// the copy gets its own holder with the payload copied into it.
		/// </summary>
		public static ComponentProperty CopyOf(object c)
		{
			ComponentProperty
				a,
				a_;

			if (c == null)
			{
				a_ = null;
			}
			else
			{
				a = new ComponentProperty();

				if (c is ComponentProperty)
				{
					ComponentProperty source = (ComponentProperty)c;
					a.name = source.name;
					a.value.Payload = source.value.Payload;
					a.group = source.group;
				}

				a_ = a;
			}

			return a_;
		}

		/// <summary>
		/// A null argument counts as an empty property, so null equals a property whose three
		/// strings match ""; any other type makes the cast throw.
		/// </summary>
		public static bool AreEqual(object c, object q)
		{
			ComponentProperty
				a = c == null ? new ComponentProperty() : (ComponentProperty)c,
				c_ = q == null ? new ComponentProperty() : (ComponentProperty)q;

			return MelmeTro.unauth_rst.StringsEqual<string, string>(a.name, c_.name, 41, 84) &&
				MelmeTro.unauth_rst.StringsEqual<string, string>(a.value.Payload, c_.value.Payload, 676, 729) &&
				MelmeTro.unauth_rst.StringsEqual<string, string>(a.group, c_.group, 449, 444);
		}
	}
}

#pragma warning restore 1591
