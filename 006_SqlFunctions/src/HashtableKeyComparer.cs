/*
 * Orders the string keys of a hashtable by the integer each key maps to, and exposes those keys as
 * the searchable items.
 */
using System.Collections;

namespace SqlFunctions {
	sealed class HashtableKeyComparer : SearchableList<string> {
		System.Collections.Hashtable order = null;

		public HashtableKeyComparer(Hashtable order) : base(new string[0]) {
			foreach (string key in order.Keys) {
				base.items.Add(key);
			}
			this.order = order;
		}

		public override int Compare(string left, string right) {
			// Both keys must be in the table with int values; unboxing the null of a missing key
			// throws.
			int leftRank = (int)this.order[left];
			int rightRank = (int)this.order[right];
			bool greater = leftRank > rightRank;
			int result;
			if (greater) {
				result = 1;
			} else {
				bool less = leftRank < rightRank;
				if (less) {
					result = -1;
				} else {
					result = 0;
				}
			}
			return result;
		}

		protected internal override string GetKey(string key) {
			string result = null;
			return result;
		}
	}
}
