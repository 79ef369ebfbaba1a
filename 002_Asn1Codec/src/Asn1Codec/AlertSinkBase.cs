/*
 * Declares an internal two-member contract; Authorize's bool array is shared with the caller, so
 * writes an implementation makes to its elements remain visible after the call. IHttpEventSink and
 * ISocketEventSink extend it.
 */
using System.Data.Common;
using MelmeTro;

namespace Asn1Codec
{
  internal interface AlertSinkBase
  {
    void AddCookies (string name);

    void Authorize (byte[] certificate, string subject, string issuer, string status, bool[] accept);
  }
}
