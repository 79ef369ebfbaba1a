namespace Asn1Codec
{
	/// <summary>
	/// The key material an SSH cipher or MAC takes, by its SSH algorithm name (the names
	/// SshAlgorithms offers): the session derives that many bytes of IV and key (RFC 4253 7.2).
	/// </summary>
	internal static class SshKeyLengths
	{
		/// <summary>The IV length in bytes of the cipher (0 for a stream cipher or none).</summary>
		internal static int Y(string cipherName)
		{
			if (cipherName.StartsWith("aes", System.StringComparison.Ordinal))
			{
				return cipherName.EndsWith("-gcm@openssh.com", System.StringComparison.Ordinal) ? 12 : 16;
			}
			if (cipherName.StartsWith("3des", System.StringComparison.Ordinal) || cipherName == "blowfish-cbc" || cipherName == "cast128-cbc")
			{
				return 8;
			}
			return 0;
		}

		/// <summary>The key length in bytes of the cipher (0 for none).</summary>
		internal static int Q(string cipherName)
		{
			if (cipherName.StartsWith("aes256", System.StringComparison.Ordinal) || cipherName == "arcfour256")
			{
				return 32;
			}
			if (cipherName.StartsWith("aes192", System.StringComparison.Ordinal) || cipherName.StartsWith("3des", System.StringComparison.Ordinal))
			{
				return 24;
			}
			if (cipherName == "none")
			{
				return 0;
			}
			return 16;
		}

		/// <summary>
		/// The key length in bytes of the MAC (0 for none): its hash's output length; with the old
		/// servers' HMAC bug kept (bugCompatible), 16 bytes whatever the hash.
		/// </summary>
		internal static int O(string macName, bool bugCompatible)
		{
			if (macName == null || macName == "none")
			{
				return 0;
			}
			if (bugCompatible)
			{
				return 16;
			}
			if (macName.StartsWith("hmac-sha2-512", System.StringComparison.Ordinal))
			{
				return 64;
			}
			if (macName.StartsWith("hmac-sha2-256", System.StringComparison.Ordinal))
			{
				return 32;
			}
			if (macName.StartsWith("hmac-md5", System.StringComparison.Ordinal))
			{
				return 16;
			}
			return 20;
		}
	}
}
