namespace Asn1Codec
{
	internal partial class EmptyByteArrays
	{
		/// <summary>Set when TLS 1.3 is asked for, which only the internal TLS speaks.</summary>
		protected internal bool InternalTlsRequired = false;

		public void U(bool value)
		{
			InternalTlsRequired = value;
		}

		/// <summary>The internal TLS is used: asked for, or the platform's security API is off.</summary>
		public bool i()
		{
			return InternalTlsRequired || !UsePlatformSecurityApi;
		}
	}
}
