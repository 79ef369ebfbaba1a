/*
 * Declares a public three-member contract; NotifyBytes pairs a byte array with a property name and
 * an int row id.
 */
using System.Data.Common;
using MelmeTro;
namespace Asn1Codec
{
  public interface ConnectionHandle
  {
    void NotifyBytes(byte[] data, string property, int rowId);
    void NotifyText(int code, string text);
    void NotifyComplete();
  }
}
