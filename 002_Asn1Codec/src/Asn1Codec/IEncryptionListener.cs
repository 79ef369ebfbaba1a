/*
 * Declares a public IEncryptionOptions extension adding an error report, a store name callback and
 * a store array callback.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface IEncryptionListener : IEncryptionOptions
  {
    void OnErrorReported(int id, string data);

    void NotifyStoreName (string name);

    void NotifyStoreArray(long offset, int index, int count, bool[] flags);
  }
}
