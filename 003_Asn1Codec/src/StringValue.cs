/*
 * Wraps one string kept in the base-class Fingerprint property; it is empty by default and can be
 * replaced through SetValue.
 */
namespace Asn1Codec {
  /// <summary>
  /// A single string value.
  /// </summary>
  internal sealed class StringValue : ConnectionBase {
    public StringValue(string s) {
	    Fingerprint = s;
    }

    public StringValue() {
	    Fingerprint = "";
    }

    public string GetValue() {
      string s = Fingerprint;
      return s;
    }

    public void SetValue(string s) {
      Fingerprint = s;
    }

		public override object Clone() {
			object o = MemberwiseClone();
			return o;
		}
  }
}
