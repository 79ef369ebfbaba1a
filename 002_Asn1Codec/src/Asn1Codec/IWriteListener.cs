/*
 * Declares an internal two-member contract that passes a code with a message onward, or a code
 * alone.
 */
namespace Asn1Codec
{
  internal interface IWriteListener
  {
    void PassToNext (int code, string message);

    void PassEmptyToNext (int code);

  }
}
