/*
 * Declares an internal three-callback contract: a packet with a code, a type, bytes, an int length
 * and a description; an error; and completion.
 */
using System.Data.Common;
using System.Security.Cryptography;

namespace Asn1Codec
{
  internal interface PacketSink
  {
    void OnPacket(int code, int type, byte[] data, int length, string description);

    void OnError(int code, string description);

    void OnComplete();
  }
}
