using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>The names MailClientSettings.SetAuthenticationName takes.</summary>
		internal static Dictionary<string, int> AuthenticationMechanisms;

		/// <summary>The certificate store type names MailClientSettings.SetCertificateStoreTypeName takes.</summary>
		internal static Dictionary<string, int> CertificateStoreTypes;

		/// <summary>The certificate store type names MailClientSettings.SetStoreTypeByName takes.</summary>
		internal static Dictionary<string, int> SslCertificateStoreTypes;

		/// <summary>The certificate store type names MailClientSettings.SetCertificateStoreName takes.</summary>
		internal static Dictionary<string, int> ServerCertificateStoreTypes;
	}
}
