using System;
using System.Data.SqlTypes;

using kwo170n;

namespace kwo170n
{
	/// <summary>
	/// A single node of a parsed xpath.
	/// </summary>
	internal sealed class XPathStep
	{
        /**
         * Constants that used to representing the type of a key.
         */
        public const int G = 0; // Element type.
        public const int h = 1; // Attribute type.

		/// <summary>
		/// The type of the key.
		/// </summary>
        public int L = XPathStep.G;

		/// <summary>
		/// The value of the key.
		/// </summary>
		public string KeyText = null; // Key value

        /// <summary>
        /// The probes that used to locate the key.
        /// </summary>
		public T<string> T = null;
	}
}
