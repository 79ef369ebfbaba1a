namespace Asn1Codec
{
  internal sealed partial class CipherDecryptor
  {
    /// <summary>
    /// Col's state: bba is its MimeMessageBuilder engine, d the writer its events go to (may be
    /// null).
    /// </summary>
    internal sealed class J
    {
      internal MimeMessageBuilder bba;
      internal IRecordWriter d;

      internal J()
      {
      }
    }
  }
}
