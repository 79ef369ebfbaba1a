using System;
using System.Collections;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class HashComputer
	{
		public static byte[] ComputeSha1(byte[] data)
		{
			// Any failure, including the FIPS refusal below, yields an empty array rather than an
			// exception, so callers cannot tell a failure from an empty hash.
			object result = new byte[0];
			try
			{
				result = ComputeHash2("sha1", data);
			}
			catch (Exception)
			{
			}
			return (byte[])result;
		}

		public static byte[] ComputeHash2(string name, byte[] data)
		{
			byte[] result;
			// A null or empty algorithm name returns null instead of throwing.
			bool hasName = name != null && name.Length > 0;
			if (!hasName)
			{
				result = null;
			}
			else
			{
				name = MelmeTro.unauth_rst.NormalizeName<string>(name, 207, 153);
				// In FIPS mode any name starting with "MD" after normalizing is refused before an
				// algorithm is created.
				bool blocked = SessionBase.FipsCompliant && MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(name, "MD", 148, 188);
				if (blocked)
				{
					throw new CryptographicException("Hash algorithm \"" + name + "\" is not supported in FIPS compliance mode.");
				}
				result = CryptoHelper.ComputeHash(name, data);
			}
			return result;
		}

		public static byte[] ComputeHashFromStream(string name, StreamAdapter stream)
		{
			byte[] result;
			bool hasName = name != null && name.Length > 0;
			if (!hasName)
			{
				result = null;
			}
			else
			{
				name = MelmeTro.unauth_rst.NormalizeName<string>(name, 9, 95);
				bool blocked = SessionBase.FipsCompliant && MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(name, "MD", 39, 15);
				if (blocked)
				{
					throw new CryptographicException("Hash algorithm \"" + name + "\" is not supported in FIPS compliance mode.");
				}
				try
				{
					result = CryptoHelper.CreateHashAlgorithm(name).ComputeHash((Stream)stream);
				}
				catch (IOException error)
				{
					throw new OpmlException(error);
				}
			}
			return result;
		}

		internal HashAlgorithm algorithm = null;

		public HashComputer(string name)
		{
			algorithm = CryptoHelper.CreateHashAlgorithm(name);
			InitializeAlgorithm();
		}

		public void InitializeAlgorithm()
		{
			try
			{
				algorithm.Initialize();
			}
			catch (CryptographicException error)
			{
				throw new OpmlException(error);
			}
		}

		public void AppendData(byte[] data)
		{
			try
			{
				// The output buffer is the input itself at offset 0; input bytes are only fed into
				// the running hash.
				algorithm.TransformBlock(data, 0, data.Length, data, 0);
			}
			catch (CryptographicException error)
			{
				throw new OpmlException(error);
			}
		}

		public void AppendRange(byte[] data, int offset, int count)
		{
			try
			{
				algorithm.TransformBlock(data, offset, count, data, 0);
			}
			catch (CryptographicException error)
			{
				throw new OpmlException(error);
			}
		}

		public byte[] FinalizeHash()
		{
			byte[] hash;
			try
			{
				byte[] empty = new byte[0];
				// The hash is finished with an empty final block, so all data must come through
				// AppendData or AppendRange first, and FinalizeHash is meant to be called once.
				algorithm.TransformFinalBlock(empty, 0, 0);
				hash = algorithm.Hash;
			}
			catch (CryptographicException error)
			{
				throw new OpmlException(error);
			}
			return hash;
		}

	}
}
