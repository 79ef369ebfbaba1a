/*
 * Keyed MD5 hashing built on HmacCore. The constructor obtains an MD5 algorithm, wrapping any
 * creation failure in MimeCodecException, and normalizes the key once so that every ComputeHash
 * call reuses it.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec 
{

	internal sealed class HmacMd52 : HmacCore 
	{
        internal byte[] keyBytes;
		internal HashAlgorithm hashAlgorithm;

		internal HmacMd52(byte[] key) 
		{
			try
			{
				hashAlgorithm = ThisQuarterRange.CreateHashAlgorithm<string>("MD5", 'ɏ', 'Ȱ');
			}
			catch (System.Exception e)
			{
				throw new MimeCodecException(e);
			}
			this.keyBytes = HmacCore.NormalizeKey(hashAlgorithm, key);
		}

        public byte[] ComputeHash(byte[] data) 
        {
            return HmacCore.ComputeHmac(hashAlgorithm, keyBytes, data);
        }

	}
}
