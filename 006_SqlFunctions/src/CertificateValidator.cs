/*
 * Decides whether a server certificate is accepted by comparing it with a configured value, and
 * logs every decision. ValidateWithConfig reads the configured value and the log file from an
 * ElementFactory and hands off to ValidateCertificate. ValidateCertificate tries, in order, a
 * wildcard, two fingerprint matches, an RSA public key in text form, PEM certificate text, and
 * finally a byte-for-byte comparison with a certificate parsed from the configured value. Each
 * outcome, early exits included, goes through LogAcceptance, which swallows its own errors so
 * logging never changes the result.
 */
using System;
using System.Text;

namespace SqlFunctions
{
	internal class CertificateValidator
	{
		/// <summary>
		/// Writes at level 4 only when a log file is named and LogChannel.Find returns a channel
		/// for it, with the server certificate written Base64-encoded. Any exception is swallowed.
		/// </summary>
		public static void LogAcceptance(string logFile, string configuredCert, byte[] serverCert, bool accepted)
		{
			try
			{
				bool noLog = Utilities.IsNullOrEmpty(logFile);
				if (!noLog)
				{
					LogChannel channel = LogChannel.Find(logFile);
					bool found = channel != null;
					if (found)
					{
						int level = 4;
						string format = "User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}";
						string[] args = new string[3];
						args[0] = configuredCert;
						args[1] = Utilities.EncodeBase642(serverCert);
						args[2] = Utilities.ToTrueFalseString(accepted);
						channel.LogFormatted(level, format, args);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// A null context returns defaultResult unchanged, without logging.
		/// </summary>
		public static bool ValidateWithConfig(ElementFactory context, byte[] serverCert, bool defaultResult)
		{
			bool fallback = defaultResult;
			bool result;
			bool noContext = context == null;
			if (noContext)
			{
				result = fallback;
			}
			else
			{
				string configuredCert = context.GetInput("sslcert");
				string logFile = context.GetInput("logfile");
				result = CertificateValidator.ValidateCertificate(configuredCert, logFile, serverCert, defaultResult);
			}
			return result;
		}

		public static bool ValidateCertificate(string configuredCert, string logFile, byte[] serverCert, bool defaultResult)
		{
			bool accepted = defaultResult;
			string expected = "";
			try
			{
				expected = configuredCert;
				// A null, empty or "trusted" value (any case) skips all matching and returns the
				// caller's default.
				bool check = expected != null && expected.Length > 0 && !expected.ToLower().Equals("trusted");
				if (!check)
				{
					CertificateValidator.LogAcceptance(logFile, expected, serverCert, accepted);
					return accepted;
				}
				bool anyCert = expected.Equals("*");
				if (anyCert)
				{
					CertificateValidator.LogAcceptance(logFile, expected, serverCert, true);
					return true;
				}
				Asn1Codec.CertificateHolder body = new Asn1Codec.CertificateHolder(serverCert != null ? (byte[])serverCert.Clone() : null);
				string fingerprint = "";
				// Fingerprint text loses its spaces and colons, so "AB:CD EF" becomes "ABCDEF".
				// The comparison with body.TE() and then body.TD() ignores case.
				fingerprint = expected.Replace(" ", "").Replace(":", "");
				if (StringUtil.EqualsIgnoreCase(fingerprint, body.TE()))
				{
					accepted = true;
				}
				else if (StringUtil.EqualsIgnoreCase(fingerprint, body.TD()))
				{
					accepted = true;
				}
				else if (expected.StartsWith("-----BEGIN RSA PUBLIC KEY-----"))
				{
					// Spaces become CRLF breaks and the header words are then rejoined, so
					// "-----BEGIN RSA PUBLIC KEY----- ..." keeps its header on one line while each
					// later space-separated chunk gets its own line. The result must equal
					// body.TW() exactly, including the trailing CRLF ensured below.
					string publicKey = expected.Replace(" ", "\r\n");
					publicKey = publicKey.Replace("\r\nRSA\r\nPUBLIC\r\n", " RSA PUBLIC ");
					if (publicKey.StartsWith("\r"))
					{
						publicKey = StringUtil.TailOf(publicKey, 1);
					}
					if (publicKey.StartsWith("\n"))
					{
						publicKey = StringUtil.TailOf(publicKey, 1);
					}
					if (!publicKey.EndsWith("\r\n"))
					{
						publicKey += "\r\n";
					}
					accepted = body.TW().Equals(publicKey);
				}
				else if (expected.StartsWith("-----BEGIN CERTIFICATE-----"))
				{
					// Both sides are compared as ASCII text with spaces and CRLFs removed, the
					// server bytes being read as UTF-8 first. The lengths must match before the
					// byte loop runs.
					byte[] expectedBytes = new ASCIIEncoding().GetBytes(expected.Replace(" ", "").Replace("\r\n", ""));
					byte[] actualBytes = new ASCIIEncoding().GetBytes(Utilities.BytesToUtf8(serverCert).Replace(" ", "").Replace("\r\n", ""));
					accepted = true;
					bool sameLength = expectedBytes.Length == actualBytes.Length;
					if (sameLength)
					{
						for (int index = 0; index < actualBytes.Length; index++)
						{
							bool differs = actualBytes[index] != expectedBytes[index];
							if (differs)
							{
								accepted = false;
								break;
							}
						}
					}
					else
					{
						accepted = false;
					}
				}
				else
				{
					// Any other value is parsed as a certificate, and its P() bytes must equal the
					// server bytes exactly. A null serverCert throws here, and the catch turns
					// that into rejection.
					accepted = true;
					Asn1Codec.CertificateHolder certificate = new Asn1Codec.CertificateHolder(expected);
					bool sameLength = certificate.P().Length == serverCert.Length;
					if (sameLength)
					{
						for (int index = 0; index < serverCert.Length; index++)
						{
							bool differs = serverCert[index] != certificate.P()[index];
							if (differs)
							{
								accepted = false;
								break;
							}
						}
					}
					else
					{
						accepted = false;
					}
				}
			}
			catch (Exception)
			{
				// Any failure during matching rejects the certificate, whatever defaultResult was.
				accepted = false;
			}
			CertificateValidator.LogAcceptance(logFile, expected, serverCert, accepted);
			return accepted;
		}

		protected virtual void OnConfigure(ElementFactory context)
		{
		}

		protected internal ObjectList Chain = new ObjectList();

		protected internal ElementFactory Settings = null;

		protected internal byte[] ServerCertificate = null;

		protected internal ObjectList Messages = new ObjectList();

		protected internal bool IsEnabled = true;

		private string certificateHost = null;

		private string certificateSubject = null;

		private string certificateIssuer = null;

		private string certificateThumbprint = null;

		private string logFile = null;

		private bool acceptByDefault = true;
	}
}
