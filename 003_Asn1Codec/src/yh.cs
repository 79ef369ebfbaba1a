namespace Asn1Codec
{
	/// <summary>The SSH public key blob of an EC key (RFC 5656 3.1), written from SshSession's call.</summary>
	internal static class yh
	{
		/// <summary>Writes the key's blob: "ecdsa-sha2-" and the curve name, the curve name, the uncompressed point (the engine keeps x in PointY, y in PrivateScalar).</summary>
		internal static void S(EccParameters key, ByteBuffer blob)
		{
			string curve = key.CurveType == 0 ? "nistp256" : (key.CurveType == 1 ? "nistp384" : "nistp521");
			blob.WriteString("ecdsa-sha2-" + curve);
			blob.WriteString(curve);
			blob.WriteByteArray(CryptoEngine.EncodePoint(false, key.PointY, key.PrivateScalar));
		}
	}
}
