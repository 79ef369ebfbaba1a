namespace Asn1Codec {
 using System;

 internal sealed class TokenUtilities {
 #region internal const Methods

  /// <summary>
  /// 131072 bytes (128 KiB) per read when copying a stream.
  /// </summary>
  public const int BufferSize = 131072;

  /// <summary>Splits the given one with the given splitter.</summary>
  /// <remarks>In String.Split() some edge cases may have wrong responses.</remarks>
  public static void SplitInto(string s, StringList xbb) {
   object ret = new Tokenizer2();
   (ret as Tokenizer2).v(s, ".");
   (ret as Tokenizer2).x(false);

   while ((ret as Tokenizer2).r()) {
    xbb.P((ret as Tokenizer2).c());
   }
  }

  /// Reads all bytes from a Stream to an array.
  public static void CopyStreamTo(StreamAdapter cFX, ByteBuffer3 xbt) {
   int i = 0;
   Array ret = new byte[BufferSize];
   SystemException kEx2;
   try {
    // Reads until the stream returns 0 and appends only the bytes actually read, so a short final
    // read adds no stale bytes.
    while ((i = cFX.Read((byte[])ret)) > 0) {
     xbt.S(ret as byte[], i);
    }
   } catch (System.IO.IOException ex) {
    kEx2 = ex;
    // I/O failures are rethrown with code 113 so callers handle one exception type.
    throw new OpmlException(113, "An I/O exception has occurred: " + OpmlException.GetErrorText((System.IO.IOException) kEx2));
   }
  }

  /// Converts a Certificate holder from another class to the Json Web Encryption one.
  public static EcKeyMaterial CreatePayload(CertificateHolder cFb) {
   object ret;
   object ret2 = new EcKeyMaterial();

   ret = SecureMessageProcessor.GetKeyFromCertificate(cFb);
   (ret2 as EcKeyMaterial).ImportParams(ret as EccParameters);

   return ret2 as EcKeyMaterial;
  }
 #endregion
 }
}
