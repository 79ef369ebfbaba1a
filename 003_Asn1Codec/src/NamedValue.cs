/*
 * Holds three strings, kept in a field, the base-class Salt property and a settings record, and
 * exposes each through a getter.
 */
using System;

namespace Asn1Codec {
  internal sealed class NamedValue : ConnectionBase 
  {
    private string primary;
    private hl.HashSettings settings = new hl.HashSettings();

    internal struct MatchTable
    {
      internal int[] indexes;
      internal int[] offsets;
    }

    public NamedValue() {
      primary = "";
      Salt = "";

      NamedValue self = this;
      // Casting "" with 'as string' yields the empty string, so the tertiary value starts empty
      // like the other two.
      object value = "";
      self.settings.M = value as string;
    }

    public NamedValue(string first, string second, string third) {
      primary = first;
      Salt = second;

      NamedValue self = this;
      string value = third;
      self.settings.M = value;
    }

    public string GetPrimary() {
	    string text = primary;
	    return text;
    }

    public string GetSecondary() {
      string text = Salt;
      return text;
    }

    public string GetTertiary() {
      string text = settings.M;
	    return text;
    }

		public override object Clone() {
			object o = MemberwiseClone();
			return o;
		}

    /// <summary>
    /// Delegates to Math.Round; e.g. 2.5 with 0 digits gives 3 under AwayFromZero and 2 under
    /// ToEven.
    /// </summary>
    internal static double RoundValue(double value, int digits, MidpointRounding mode, int key1, int key2)
    {
      return Math.Round(value, digits, mode);
    }
  }
}
