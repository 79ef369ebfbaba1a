namespace Asn1Codec
{
	internal sealed partial class SessionOptions
	{
		/// <summary>The auth token of the call running (mirorel:call authtoken=); the call puts the one before it back.</summary>
		public string AuthToken = null;
	}
}
