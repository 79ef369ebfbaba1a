namespace Asn1Codec
{
	internal sealed partial class DsaKeyData
	{
		/// <summary>
		/// A holder of 003's DsaKeyWrapper (the twin of DsaKeyData), moved here unchanged: the SSH
		/// client keeps its CA key, host key fingerprint settings and flags in it.
		/// </summary>
		internal sealed class PemSection
		{
			internal string Header;
			internal string Footer;
			internal bool IsPrivate;
			internal string Content;
			internal bool IsEncrypted;
		}
	}
}
