/*
 * Declares a public three-value enum, Begin 0 to End 2, that StreamBase.Seek takes as its origin.
 */
namespace Asn1Codec
{
  public enum SeekDirection
  {
    Begin,
    Current,
    End
  }
}
