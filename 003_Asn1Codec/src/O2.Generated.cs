/*
 * Defines the shared authenticator base, where a mode of -1 means subclasses skip their extra
 * coding step. Also defines an authenticator that returns authzid, user and password joined by NUL
 * characters, passed through PemEncodingHelper.X when mode is set.
 */
using System.Runtime.InteropServices;

namespace Asn1Codec
{
	internal abstract class AuthenticatorBase : object
	{
		protected internal int mode = -1;

		internal string Method;

		internal string Realm;

		internal string Opaque;

		internal string Qop;

		internal int NonceCount;

		protected AuthenticatorBase()
		{
		}

		/// <summary>
		/// Each subclass gives the third argument its own role, such as a bearer token or an
		/// authzid.
		/// </summary>
		public abstract string BuildAuthorization(string user, string password, string extra);

		public int GetMode()
		{
			return this.mode;
		}

		public void SetMode(int value)
		{
			this.mode = value;
		}
	}

	internal sealed class NullSeparatedAuthenticator : AuthenticatorBase
	{
		public override string BuildAuthorization(string user, string password, string authzid)
		{
			string text = string.Concat(new object[] { authzid, '\0', user, '\0', password });
			if (this.mode != -1)
			{
				text = PemEncodingHelper.X(this.mode, text);
			}
			return text;
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct PackedEntry
		{
			internal int Count;

			internal EncodingStream Payload;
		}
	}
}
