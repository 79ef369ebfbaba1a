/*
 * Pairs a name with an array of values, both fixed at construction.
 */
namespace SqlFunctions {
	internal sealed class NamedValues {
		public NamedValues(string s, string[] ss2) {
			this.name = s;
			values = ss2;
		}

		public string GetName() {
			return name;
		}

		public string[] GetValues() {
			return values;
		}

		string name;
		string[] values;
	}
}
