namespace Asn1Codec
{
	internal sealed partial class SecureServerHolders
	{
		/// <summary>SecureServer's settings: J whether it listens, y the connection timeout, f the allowed clients ("*" all).</summary>
		internal sealed class ConnectionSettings
		{
			internal bool J;
			internal int y;
			internal string f;
		}
	}
}
