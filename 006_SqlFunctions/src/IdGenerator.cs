using System;

namespace SqlFunctions {
	internal class IdGenerator {
		/// <summary>
		/// The hash of a GUID is only 32 bits of hex, so two ids can collide.
		/// </summary>
		public static string NewId() {
			string s = Guid.NewGuid().GetHashCode().ToString("x");
			return s;
		}
	}
}
