namespace Asn1Codec {
	#region Imports

	using System.Data.Common;
	using System.Runtime.CompilerServices;

	#endregion
	
	#region SessionHandle2

	/// <summary>
	/// SessionHandle2
	/// </summary>
	internal sealed class SessionHandle2 : TarHeader {

		#region Constructors

		/// <summary>
		/// Create a new instance of the SessionHandle2 class.  This is a sealed class.
		/// </summary>
		public SessionHandle2() : base() {
		}

		/// <summary>
		/// Create a new instance of the SessionHandle2 class.  This is a sealed class.
		/// </summary>
		public SessionHandle2(string p) : base(p) {
		}

		/// <summary>
		/// Create a new instance of the SessionHandle2 class.  This is a sealed class.
		/// </summary>
		public SessionHandle2(string p, string ac) : base(p, ac) {
		}

        /// <summary>
        /// Create a new instance of the SessionHandle2 class.  This is a sealed class.
        /// </summary>
        public SessionHandle2(string p, StreamAdapter ac)
            : base(p, ac)
        {
        }

		#endregion
	}

	#endregion
}
