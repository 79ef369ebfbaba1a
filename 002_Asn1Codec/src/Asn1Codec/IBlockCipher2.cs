/*
 * Declares a public two-member contract: an int code with a message, then a long byte count with
 * an int percent, as in CipherConfig.
 */
namespace Asn1Codec
{
  public interface IBlockCipher2
  {
    void NotifyStatus(int code, string message);

    void NotifyProgress(long bytes, int percent);
  }
}
