using System;
namespace kwo170n {
	internal sealed class RTv : Asn1Codec.KeyBase {
		private string key;
		private bool enabled;

		public RTv()
			: this("", "", true) {
		}

		public RTv(string name, string value)
			: this(name, value, true) {
		}

		private EdY.SharedText valueHolder = new EdY.SharedText();

		/// <summary>
		/// The value lives in a separate holder rather than a plain field.
		/// </summary>
		public RTv(string name, string value, bool isEnabled) {
			key = name;
			RTv self = this;
			IComparable text = value;
			self.valueHolder.F = (string) text;
			enabled = isEnabled;
		}

		public string T() {
			return key;
		}

		public string B() {
			return valueHolder.F;
		}

		public bool L() {
			return enabled;
		}

		public void u(string name) {
			key = name;
		}

		public void E(string value) {
			RTv self = this;
			ICloneable text = value;
			self.valueHolder.F = (string) text;
		}

		public void P(bool isEnabled) {
			enabled = isEnabled;
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the copy is then given its own value holder
		/// holding the same value as this one.
		/// </summary>
		public override object Clone() {
			RTv copy = (RTv) MemberwiseClone();
			copy.valueHolder = new EdY.SharedText();
			copy.valueHolder.F = valueHolder.F;
			return copy;
		}
	}
}
