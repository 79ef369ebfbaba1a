/*
 * Maps friendly algorithm names to dotted object identifiers and back through one static table,
 * and also exposes the identifiers as constants. GetOid and GetName both scan the table in order
 * with case-sensitive string equality and stop at the first match. Both return their argument
 * unchanged when it is null, empty or not in the table. Several names share one identifier, so the
 * mapping is not symmetric: a name finds its entry's OID, but an OID maps back only to the
 * earliest name that lists it.
 */
namespace kwo170n
{
    internal sealed class AlgorithmOid
    {
      public const string RsaEncryption = "1.2.840.113549.1.1.1";
      public const string Md2WithRsa = "1.2.840.113549.1.1.2";
      public const string Md4WithRsa = "1.2.840.113549.1.1.3";
      public const string Md5WithRsa = "1.2.840.113549.1.1.4";
      public const string Sha1WithRsa = "1.2.840.113549.1.1.5";
      public const string RsaOaepEncryptionSet = "1.2.840.113549.1.1.6";
      public const string Mgf1 = "1.2.840.113549.1.1.8";
      public const string Md2 = "1.2.840.113549.2.2";
      public const string Md4 = "1.2.840.113549.2.4";
      public const string Md5 = "1.2.840.113549.2.5";
      public const string Rc2Cbc = "1.2.840.113549.3.2";
      public const string Rc4 = "1.2.840.113549.3.4";
      public const string DesEde3Cbc = "1.2.840.113549.3.7";
      public const string Rc5CbcPad = "1.2.840.113549.3.9";
      public const string Sha1 = "1.3.14.3.2.26";
      public const string DesCbc = "1.3.14.3.2.7";
      public const string Aes = "2.16.840.1.101.3.4.1";
      public const string Aes128Gcm = "2.16.840.1.101.3.4.1.6";
      public const string Aes192Gcm = "2.16.840.1.101.3.4.1.26";
      public const string Aes256Gcm = "2.16.840.1.101.3.4.1.46";
      public const string Aes128Cbc = "2.16.840.1.101.3.4.1.2";
      public const string Aes192Cbc = "2.16.840.1.101.3.4.1.22";
      public const string Aes256Cbc = "2.16.840.1.101.3.4.1.42";
      public const string Sha256 = "2.16.840.1.101.3.4.2.1";
      public const string Sha384 = "2.16.840.1.101.3.4.2.2";
      public const string Sha512 = "2.16.840.1.101.3.4.2.3";
      public const string Sha224 = "2.16.840.1.101.3.4.2.4";
      /// <summary>
      /// Order matters for GetName: for 1.2.840.113549.3.2 the first entry is RC2, so RC2CBC40,
      /// RC2CBC64, RC2CBC128 and RC2CBC are never returned by it, and the SHA-2 identifiers return
      /// the unhyphenated names such as SHA256. AES maps to the AES-128-CBC identifier rather than
      /// to the bare Aes arc. The GCM, Md4, Mgf1, RsaEncryption, RsaOaepEncryptionSet and Rc5CbcPad
      /// constants have no entry here.
      /// </summary>
      private static AlgorithmOid[] table = new AlgorithmOid[]
			{
				new AlgorithmOid("RC2", "1.2.840.113549.3.2"),
				new AlgorithmOid("RC2CBC40", "1.2.840.113549.3.2"),
				new AlgorithmOid("RC2CBC64", "1.2.840.113549.3.2"),
				new AlgorithmOid("RC2CBC128", "1.2.840.113549.3.2"),
				new AlgorithmOid("SHA1", "1.3.14.3.2.26"),
				new AlgorithmOid("MD2", "1.2.840.113549.2.2"),
				new AlgorithmOid("MD5", "1.2.840.113549.2.5"),
				new AlgorithmOid("MD2RSA", "1.2.840.113549.1.1.2"),
				new AlgorithmOid("MD4RSA", "1.2.840.113549.1.1.3"),
				new AlgorithmOid("MD5RSA", "1.2.840.113549.1.1.4"),
				new AlgorithmOid("SHA1RSA", "1.2.840.113549.1.1.5"),
				new AlgorithmOid("RC2CBC", "1.2.840.113549.3.2"),
				new AlgorithmOid("RC4", "1.2.840.113549.3.4"),
				new AlgorithmOid("DES", "1.3.14.3.2.7"),
				new AlgorithmOid("3DES", "1.2.840.113549.3.7"),
				new AlgorithmOid("DESCBC", "1.3.14.3.2.7"),
				new AlgorithmOid("3DESCBC", "1.2.840.113549.3.7"),
				new AlgorithmOid("DES_EDE3_CBC", "1.2.840.113549.3.7"),
				new AlgorithmOid("AES", "2.16.840.1.101.3.4.1.2"),
				new AlgorithmOid("AESCBC128", "2.16.840.1.101.3.4.1.2"),
				new AlgorithmOid("AESCBC192", "2.16.840.1.101.3.4.1.22"),
				new AlgorithmOid("AESCBC256", "2.16.840.1.101.3.4.1.42"),
				new AlgorithmOid("SHA256", "2.16.840.1.101.3.4.2.1"),
				new AlgorithmOid("SHA-256", "2.16.840.1.101.3.4.2.1"),
				new AlgorithmOid("SHA384", "2.16.840.1.101.3.4.2.2"),
				new AlgorithmOid("SHA-384", "2.16.840.1.101.3.4.2.2"),
				new AlgorithmOid("SHA512", "2.16.840.1.101.3.4.2.3"),
				new AlgorithmOid("SHA-512", "2.16.840.1.101.3.4.2.3"),
				new AlgorithmOid("SHA224", "2.16.840.1.101.3.4.2.4"),
				new AlgorithmOid("SHA-224", "2.16.840.1.101.3.4.2.4")
			};
      public string Name = "";
      public string Oid = "";
      public AlgorithmOid(string name, string oid)
      {
        this.Name = name;
        this.Oid = oid;
      }
      /// <summary>
      /// Matches Name exactly and case-sensitively: "SHA-256" and "SHA256" both give
      /// 2.16.840.1.101.3.4.2.1, while "sha256" matches nothing and comes back as "sha256". A
      /// dotted OID passed in falls through the same way and is returned as is.
      /// </summary>
      internal static string GetOid(string name)
      {
        bool hasName = name != null && name.Length > 0;
        string result;
        if (hasName)
        {
          for (int index = 0; index < AlgorithmOid.table.Length; index++)
          {
            bool matches = name.Equals(AlgorithmOid.table[index].Name);
            if (matches)
            {
              result = AlgorithmOid.table[index].Oid;
              return result;
            }
          }
        }
        // Null, empty and unmatched names all end here and are echoed back, so a null argument
        // yields null rather than an exception.
        result = name;
        return result;
      }
      /// <summary>
      /// Returns the first name whose Oid equals the argument, e.g. 1.2.840.113549.3.7 gives 3DES,
      /// not DES_EDE3_CBC. An identifier with no entry, such as the AES-128-GCM one, comes back
      /// unchanged.
      /// </summary>
      internal static string GetName(string oid)
      {
        bool hasOid = oid != null && oid.Length > 0;
        string result;
        if (hasOid)
        {
          for (int index = 0; index < AlgorithmOid.table.Length; index++)
          {
            bool matches = oid.Equals(AlgorithmOid.table[index].Oid);
            if (matches)
            {
              result = AlgorithmOid.table[index].Name;
              return result;
            }
          }
        }
        result = oid;
        return result;
      }
    }
}
