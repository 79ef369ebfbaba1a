using System.Collections.Generic;

namespace Asn1Codec
{
	/// <summary>The names the S/MIME signature check gives to attribute and algorithm OIDs.</summary>
	internal static partial class CertificateKeyExtractor
	{
		// The distinguished-name attributes, named as the S/MIME decryptors name them.
		private static readonly Dictionary<string, string> NameAttributes = new Dictionary<string, string>
		{
			{ "1.2.840.113549.1.9.1", "E" }, { "2.5.4.3", "CN" }, { "2.5.4.6", "C" }, { "2.5.4.7", "L" },
			{ "2.5.4.8", "S" }, { "2.5.4.9", "STREET" }, { "2.5.4.10", "O" }, { "2.5.4.11", "OU" },
			{ "2.5.4.12", "T" }, { "2.5.4.17", "PostalCode" }
		};

		/// <summary>The short name of a distinguished-name attribute OID, or null for another OID.</summary>
		internal static string F(string oid)
		{
			string name;
			return oid != null && NameAttributes.TryGetValue(oid, out name) ? name : null;
		}

		/// <summary>An OID's name as the platform knows it (e.g. "3des"), or the OID itself.</summary>
		internal static string ho(string oid)
		{
			string name = oid == null ? null : new System.Security.Cryptography.Oid(oid).FriendlyName;
			return string.IsNullOrEmpty(name) ? oid : name;
		}
	}
}
