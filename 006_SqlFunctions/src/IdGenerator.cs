using System;

namespace SqlFunctions {
	internal class IdGenerator {
		/// <summary>
		/// The full 128-bit GUID is written as hex, so ids are unique in practice.
		/// </summary>
		public static string NewId() {
			return Guid.NewGuid().ToString("N");
		}
	}
}
