/*
 * Builds a public-only DSA-style key from one buffer holding P, Q, G and Y in that order; no
 * private value is read.
 */
using System;
using System.Data.SqlTypes;
using System.Xml.Schema;
using System.Web;
using System.Timers;
using Microsoft.Win32;
using nsoftware.Sys.Internal.Public;
using nsoftware.Sys.Internal;
using System.Security.Cryptography;
using Ciphers;
using PacketBuffer = Asn1Codec.PacketBuffer;

#pragma warning disable 1591

namespace Ciphers
{
	internal sealed class SecretKeyReader : DsaKeyBase
	{
		public SecretKeyReader(PacketBuffer dHpubKey, string comment)
		{
			try
			{
				// Any read failure, including a buffer that runs short, surfaces as the password
				// error.
				PrimeP = new CipherKey(1, dHpubKey.ReadBlock());
				PrimeQ = new CipherKey(1, dHpubKey.ReadBlock());
				Generator = new CipherKey(1, dHpubKey.ReadBlock());
				PublicValue = new CipherKey(1, dHpubKey.ReadBlock());
			}
			catch (Exception)
			{
				throw new CodecException(280, "Error decoding key: password was incorrect.");
			}
			ValidateDsaKeyData(comment);
		}
	}
}
